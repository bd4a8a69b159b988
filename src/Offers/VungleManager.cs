/*
 * Adapts the Vungle SDK to the ad-provider interface. Vungle reports every finished ad through one
 * event, so the class remembers which kind it last started and uses that to raise either
 * CloseInterstitial or CloseRewardedVideo. Initialize must run first to subscribe to that event.
 * Support depends only on a non-empty vungleId.
 */
using System;

namespace Offers
{
    public class VungleManager : IAdProvider
    {
        /// <summary>
        /// Defaults to Interstitial, the enum's first member, so a finished event before any show
        /// is reported as an interstitial close.
        /// </summary>
        private AdTypes lastAdType;
        public event EventHandler<AdClosedEventArgs> CloseInterstitial;
        public event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

        public bool IsSupported
        {
            get
            {
                return !string.IsNullOrEmpty(Configuration.Instance.vungleId);
            }
        }

        public bool CanShowInterstitial()
        {
            // The SDK exposes one availability check, so both ad kinds report the same readiness.
            return Vungle.isAdvertAvailable();
        }

        public bool CanShowRewardedVideo()
        {
            return Vungle.isAdvertAvailable();
        }

        public void Initialize()
        {
            string appId = Configuration.Instance.vungleId;
            // The same id is passed for all three arguments, and SDK logging is turned on just
            // after subscribing.
            Vungle.init(appId, appId, appId);
            Vungle.onAdFinishedEvent += this.Vungle_OnAdFinishedEvent;
            Vungle.setLogEnable(true);
        }

        public void ShowInterstitial()
        {
            // The first argument is true only for rewarded plays; lastAdType is set right after it
            // so the finish event can be routed.
            Vungle.playAd(false, string.Empty, 6);
            this.lastAdType = AdTypes.Interstitial;
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
        }

        public void ShowRewardedVideo()
        {
            Vungle.playAd(true, string.Empty, 6);
            this.lastAdType = AdTypes.RewardedVideo;
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
        }

        protected void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                Vungle.onPause();
            }
            else
            {
                Vungle.onResume();
            }
        }

        /// <summary>
        /// Unlike the other providers here, quit-on-pause is restored only after subscribers have
        /// run. An unknown lastAdType throws before it is restored.
        /// </summary>
        private void Vungle_OnAdFinishedEvent(AdFinishedEventArgs e)
        {
            AdClosedEventArgs eventArgs = new AdClosedEventArgs {WasClick = e.WasCallToActionClicked};
            switch (this.lastAdType)
            {
                case AdTypes.Interstitial:
                    this.OnCloseInterstitial(eventArgs);
                    break;
                case AdTypes.RewardedVideo:
                    this.OnCloseRewardedVideo(eventArgs);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
        }

        protected void OnCloseInterstitial(AdClosedEventArgs e)
        {
            var handler = this.CloseInterstitial;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected void OnCloseRewardedVideo(AdClosedEventArgs e)
        {
            var handler = this.CloseRewardedVideo;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private enum AdTypes
        {
            Interstitial,
            RewardedVideo
        }
    }
}
