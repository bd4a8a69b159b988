/*
 * Wraps the AppLovin SDK as an ad provider for interstitials and rewarded videos. Initialize
 * creates a persistent listener object and hooks its close and load-failure events. It then
 * configures the SDK and requests one ad of each kind, so it must run before any Show call. Show
 * methods block quit-on-pause and hand off to the SDK. When the listener reports a close, the
 * matching handler lifts the block, requests the next ad and re-raises the close to this class's
 * subscribers, while a load failure schedules a retry coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Offers
{
    public class ApplovinManager : IAdProvider
    {
        /// <summary>
        /// Name given to the listener GameObject; the same string is passed to SetUnityAdListener,
        /// so the two must match.
        /// </summary>
        private const string LISTENER_NAME = "ApplovinListener";
        private ApplovinListener listener;

        public void Initialize()
        {
            // Create and initialize listener
            this.CreateListener(LISTENER_NAME);

            // Registered after CreateListener, so the named object already exists when the SDK is
            // told about it.
            AppLovin.SetUnityAdListener(LISTENER_NAME);

            // Initialize AppLovin SDK
            Configuration configuration = Configuration.Instance;
            // The SDK key is the three configuration parts joined in order: key1, key2, key3.
            AppLovin.SetSdkKey(configuration.applovinSdkKey1 + configuration.applovinSdkKey2 +
                               configuration.applovinSdkKey3);
            AppLovin.InitializeSdk();

            // Requests the first ad of each kind; later requests come from the close handlers and
            // the retry coroutines.
            AppLovin.PreloadInterstitial();
            AppLovin.LoadRewardedInterstitial();
        }

        public bool IsSupported
        {
            get { return true; }
        }
        public void ShowInterstitial()
        {
            // Quit-on-pause stays off while the ad covers the app; only the listener's close
            // handlers turn it back on.
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
            this.listener.Reset();
            AppLovin.ShowInterstitial();
            Logger.Log("Applovin: ShowInterstitial", "AD_PLUGINS");
        }
        
        public void ShowRewardedVideo()
        {
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = false;
            this.listener.Reset();
            AppLovin.ShowRewardedInterstitial();
            Logger.Log("Applovin: ShowRewardedVideo", "AD_PLUGINS");
        }

        public event EventHandler<AdClosedEventArgs> CloseInterstitial;
        public event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

        public bool CanShowInterstitial()
        {
            bool result = AppLovin.HasPreloadedInterstitial();
            Logger.LogFormat("Applovin: CanShowInterstitial {0}", "AD_PLUGINS", result);
            return result;
        }

        public bool CanShowRewardedVideo()
        {
            bool result = AppLovin.IsIncentInterstitialReady();
            Logger.LogFormat("Applovin: CanShowRewardedVideo {0}", "AD_PLUGINS", result);
            return result;
        }

        /// <summary>
        /// Lifts the quit block and requests the next interstitial before notifying subscribers, so
        /// a replacement is already being loaded when they run.
        /// </summary>
        private void Listener_CloseInterstitital(object sender, AdClosedEventArgs e)
        {
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
            AppLovin.PreloadInterstitial();
            this.OnCloseInterstitital(e);
        }

        private void Listener_CloseRewardedVideo(object sender, AdClosedEventArgs e)
        {
            BaseGenericSingleton<ApplicationManager>.Instance.CanQuitOnPause = true;
            AppLovin.LoadRewardedInterstitial();
            this.OnCloseRewardedVideo(e);
        }

        /// <summary>
        /// StartCoroutine needs a MonoBehaviour, so retries run on the listener component rather
        /// than on this class.
        /// </summary>
        private void Listener_FailedToLoadInterstitital(object sender, EventArgs e)
        {
            this.listener.StartCoroutine(this.ReloadInterstitital());
        }

        private void Listener_FailedToLoadRewardedVideo(object sender, EventArgs e)
        {
            this.listener.StartCoroutine(this.ReloadRewardedVideo());
        }

        private void CreateListener(string name)
        {
            GameObject go = new GameObject
            {
                name = name
            };
            // DontDestroyOnLoad keeps the listener, and the subscriptions added below, alive
            // across scene changes.
            UnityEngine.Object.DontDestroyOnLoad(go);
            this.listener = go.AddComponent<ApplovinListener>();
            this.listener.CloseInterstitital += Listener_CloseInterstitital;
            this.listener.CloseRewardedVideo += Listener_CloseRewardedVideo;
            this.listener.FailedToLoadInterstitital += Listener_FailedToLoadInterstitital;
            this.listener.FailedToLoadRewardedVideo += Listener_FailedToLoadRewardedVideo;
        }

        private void OnCloseInterstitital(AdClosedEventArgs e)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.CloseInterstitial;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCloseRewardedVideo(AdClosedEventArgs e)
        {
            var handler = this.CloseRewardedVideo;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private IEnumerator ReloadInterstitital()
        {
            // Offline, this polls every frame until the network returns and then preloads at once;
            // online, it waits 30 seconds before retrying.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return null;
                }

                AppLovin.PreloadInterstitial();
            }
            else
            {
                yield return new WaitForSeconds(30.0f);

                AppLovin.PreloadInterstitial();
            }
        }

        /// <summary>
        /// Uses the same retry pattern as ReloadInterstitital, but the online wait is 60 seconds
        /// and it calls LoadRewardedInterstitial.
        /// </summary>
        private IEnumerator ReloadRewardedVideo()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                while (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    yield return null;
                }

                AppLovin.LoadRewardedInterstitial();
            }
            else
            {
                yield return new WaitForSeconds(60.0f);

                AppLovin.LoadRewardedInterstitial();
            }
        }
    }
}
