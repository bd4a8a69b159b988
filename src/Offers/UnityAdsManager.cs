/*
 * Adapts Unity Ads to the ad-provider interface, with one placement zone for interstitials and
 * another for rewarded videos. Initialize starts the SDK with the configured id and builds the
 * show options whose result callbacks report back here; it does nothing when the platform lacks
 * support. Each show turns quit-on-pause off. The result callback turns it back on and raises the
 * matching close event, with WasClick set from the outcome.
 */
using System;
using UnityEngine.Advertisements;

namespace Offers
{
    public class UnityAdsManager : IAdProvider
    {
        /// <summary>
        /// The zone ids are passed both to IsReady and to Show, so readiness checks and playback
        /// target the same placement.
        /// </summary>
        private const string INTERSTITIAL_VIDEO_ZONE = "defaultZone";
        private const string REWARDED_VIDEO_ZONE = "rewardedVideoZone";

        /// <summary>
        /// Built only in Initialize, and only when Advertisement.isSupported is true; until then
        /// both stay null.
        /// </summary>
        private ShowOptions interstitialOption;
        private ShowOptions rewardedOption;

        public event EventHandler<AdClosedEventArgs> CloseInterstitial;
        public event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

        public bool IsSupported
        {
            get
            {
                // Online player does not support Unity Ads for Web
                // Waiting Unity Ads disable for Web support
                // Note: Must been fixed on Unity Ads 1.3.x version but it returns always true also in offline build with WebPlayer Build Target
                return Advertisement.isSupported && !string.IsNullOrEmpty(Configuration.Instance.unityAdsId);
            }
        }

        public bool CanShowInterstitial()
        {
            return Advertisement.isSupported && Advertisement.IsReady(INTERSTITIAL_VIDEO_ZONE);
        }

        public bool CanShowRewardedVideo()
        {
            return Advertisement.isSupported && Advertisement.IsReady(REWARDED_VIDEO_ZONE);
        }

        public void Initialize()
        {
            // Online player does not support Unity Ads for Web
            // Waiting Unity Ads disable for Web support
            // Note: Must been fixed on Unity Ads 1.3.x version but it returns always true also in offline build with WebPlayer Build Target
            if (Advertisement.isSupported)
            {
                // The second argument is test mode, which is off here.
                Advertisement.Initialize(Configuration.Instance.unityAdsId, false);
                this.interstitialOption = new ShowOptions { resultCallback = this.InterstitialResult };
                this.rewardedOption = new ShowOptions { resultCallback = this.RewardedResult };
            }
        }

        public void ShowInterstitial()
        {
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
            // Passing interstitialOption ties this show to InterstitialResult, which later ends
            // the quit block.
            Advertisement.Show(INTERSTITIAL_VIDEO_ZONE, this.interstitialOption);
        }

        public void ShowRewardedVideo()
        {
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
            Advertisement.Show(REWARDED_VIDEO_ZONE, this.rewardedOption);
        }

        /// <summary>
        /// Virtual, so a subclass can intercept or extend the close notification; the delegate is
        /// copied before the null check.
        /// </summary>
        protected virtual void OnCloseInterstitial(AdClosedEventArgs e)
        {
            var handler = this.CloseInterstitial;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected virtual void OnCloseRewardedVideo(AdClosedEventArgs e)
        {
            var handler = this.CloseRewardedVideo;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Maps the SDK outcome to WasClick: only Finished gives true, while Failed and Skipped
        /// give false. Any other value throws, so neither the quit block is lifted nor the event
        /// raised.
        /// </summary>
        private void InterstitialResult(ShowResult result)
        {
            bool isClick;
            switch (result)
            {
                case ShowResult.Failed:
                    isClick = false;
                    break;
                case ShowResult.Skipped:
                    isClick = false;
                    break;
                case ShowResult.Finished:
                    isClick = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }

            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
            this.OnCloseInterstitial(new AdClosedEventArgs { WasClick = isClick });
        }

        /// <summary>
        /// Uses the same mapping as InterstitialResult but raises CloseRewardedVideo, so a finished
        /// rewarded video reports WasClick true.
        /// </summary>
        private void RewardedResult(ShowResult result)
        {
            bool isClick;
            switch (result)
            {
                case ShowResult.Failed:
                    isClick = false;
                    break;
                case ShowResult.Skipped:
                    isClick = false;
                    break;
                case ShowResult.Finished:
                    isClick = true;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }

            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
            this.OnCloseRewardedVideo(new AdClosedEventArgs { WasClick = isClick });
        }
    }
}
