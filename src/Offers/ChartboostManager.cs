/*
 * Connects the Chartboost SDK to the game's IAdProvider interface for interstitials and rewarded
 * videos at the default location. Initialize must run first: it creates a persistent Chartboost
 * component, subscribes to the SDK's static click, close, cache and load-failure events, and
 * starts caching both ad types. The show methods clear the click flag and block quitting on pause.
 * The click handlers set the flag, and the close handlers re-enable quitting, raise the matching
 * close event carrying the flag, and cache the next ad. A load failure starts a coroutine on the
 * listener component that caches again once the device is reachable or after a fixed delay.
 */
namespace Offers
{
	using System;
	using System.Collections;
	using ChartboostSDK;
	using UnityEngine;

	public class ChartboostManager : IAdProvider
	{
		#region Constants

		/// <summary>
		/// Name given to the GameObject that hosts the SDK component.
		/// </summary>
		private const string LISTENER_NAME = "Chartboost";

		#endregion

		#region Fields

		/// <summary>
		/// Set by CreateListener during Initialize; the load-failure handlers start their retry
		/// coroutines on this component, so it must exist before any failure arrives.
		/// </summary>
		private Chartboost listener;

		/// <summary>
		/// One flag serves both ad types: Reset clears it before each show, either click handler
		/// sets it, and the close handlers pass it on.
		/// </summary>
		private bool wasClick;

		#endregion

		#region  Events

		public event EventHandler<AdClosedEventArgs> CloseInterstitial;

		public event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

		#endregion

		#region Properties

		public bool IsSupported
		{
			get
			{
				// For an Android platform other than Amazon or Google these getters throw, so the
				// property throws rather than returning false.
				var appId = this.GetAppId();
				var appSecret = this.GetAppSecret();

				return !string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appSecret);
			}
		}

		#endregion

		#region Implementation of IAdProvider

		public bool CanShowInterstitial()
		{
			var result = Chartboost.hasInterstitial(CBLocation.Default);
			Logger.LogFormat("Chartboost: hasInterstitial {0}", Logger.Filter.AD_PLUGINS, result);

			return result;
		}

		public bool CanShowRewardedVideo()
		{
			var result = Chartboost.hasRewardedVideo(CBLocation.Default);
			Logger.LogFormat("Chartboost: hasRewardedVideo {0}", Logger.Filter.AD_PLUGINS, result);

			return result;
		}

		public void Initialize()
		{
			// Created before subscribing, because the failure handlers depend on this listener for
			// their coroutines.
			this.CreateListener(ChartboostManager.LISTENER_NAME);

			// Listen to all impression-related events
			Chartboost.didClickRewardedVideo += this.Chartboost_DidClickRewardedVideo;
			Chartboost.didCloseRewardedVideo += this.Chartboost_DidCloseRewardedVideo;
			Chartboost.didClickInterstitial += this.Chartboost_DidClickInterstitial;
			Chartboost.didCloseInterstitial += this.Chartboost_DidCloseInterstitial;

			// Listen to all cache-related events
			// Interstitials
			Chartboost.didCacheInterstitial += this.ChartboostOnDidCacheInterstitial;
			// didFailToLoadInterstitial can be called if the uses has no internet for example
			Chartboost.didFailToLoadInterstitial += this.ChartboostOnDidFailToLoadInterstitial;

			// RewardedVideo
			Chartboost.didCacheRewardedVideo += this.ChartboostOnDidCacheRewardedVideo;
			// cbDidFailToLoadRewardedVideo can be called if the uses has no internet for example
			Chartboost.didFailToLoadRewardedVideo += this.ChartboostOnDidFailToLoadRewardedVideo;


			// auto-caching
			Chartboost.cacheRewardedVideo(CBLocation.Default);
			// These are the first cache requests; after this, the close and failure handlers
			// request each new ad.
			Chartboost.cacheInterstitial(CBLocation.Default);
		}

		public void ShowInterstitial()
		{
			this.Reset();
			// Stays false while the ad is up; only the matching close handler sets it back to
			// true.
			ApplicationManager.Instance.CanQuitOnPause = false;
			Chartboost.showInterstitial(CBLocation.Default);
		}

		public void ShowRewardedVideo()
		{
			this.Reset();
			ApplicationManager.Instance.CanQuitOnPause = false;
			Chartboost.showRewardedVideo(CBLocation.Default);
		}

		#endregion

		#region Private Methods

		private void Reset()
		{
			this.wasClick = false;
		}

		private void Chartboost_DidClickInterstitial(CBLocation obj)
		{
			Logger.Log("Chartboost: DidClickInterstitial", Logger.Filter.AD_PLUGINS);

			this.wasClick = true;
		}

		private void Chartboost_DidClickRewardedVideo(CBLocation obj)
		{
			Logger.Log("Chartboost: DidClickRewardedVideo", Logger.Filter.AD_PLUGINS);

			this.wasClick = true;
		}

		private void Chartboost_DidCloseInterstitial(CBLocation obj)
		{
			Logger.Log("Chartboost: DidCloseInterstitial", Logger.Filter.AD_PLUGINS);
			ApplicationManager.Instance.CanQuitOnPause = true;
			// The event is raised before the next ad is cached, with WasClick telling whether a
			// click came after the last show.
			this.OnCloseInterstitital(new AdClosedEventArgs { WasClick = this.wasClick });
			Chartboost.cacheInterstitial(CBLocation.Default);
		}

		private void Chartboost_DidCloseRewardedVideo(CBLocation obj)
		{
			Logger.Log("Chartboost: DidCloseRewardedVideo", Logger.Filter.AD_PLUGINS);
			ApplicationManager.Instance.CanQuitOnPause = true;
			this.OnCloseRewardedVideo(new AdClosedEventArgs { WasClick = this.wasClick });
			Chartboost.cacheRewardedVideo(CBLocation.Default);
		}

		void ChartboostOnDidCacheInterstitial(CBLocation cbLocation)
		{
			Logger.Log("Chartboost: DidCacheInterstitial", Logger.Filter.AD_PLUGINS);
		}

		void ChartboostOnDidCacheRewardedVideo(CBLocation cbLocation)
		{
			Logger.Log("Chartboost: DidCacheRewardedVideo", Logger.Filter.AD_PLUGINS);
		}

		void ChartboostOnDidFailToLoadInterstitial(CBLocation cbLocation, CBImpressionError cbImpressionError)
		{
			Logger.LogFormat("Chartboost: DidFailToLoadInterstitial {0}", Logger.Filter.AD_PLUGINS, cbImpressionError);

			// This plain class can't run coroutines itself, so the retry runs on the listener's
			// MonoBehaviour.
			this.listener.StartCoroutine(this.ReloadInterstitital());
		}

		void ChartboostOnDidFailToLoadRewardedVideo(CBLocation cbLocation, CBImpressionError cbImpressionError)
		{
			Logger.LogFormat("Chartboost: DidFailToLoadRewardedVideo {0}", Logger.Filter.AD_PLUGINS, cbImpressionError);

			this.listener.StartCoroutine(this.ReloadRewardedVideo());
		}

		void CreateListener(string name)
		{
			var listenerObject = new GameObject { name = name };
			// Keeps the SDK component, and any retry coroutines running on it, alive across scene
			// loads.
			UnityEngine.Object.DontDestroyOnLoad(listenerObject);
			this.listener = listenerObject.AddComponent<Chartboost>();
		}

		/// <summary>
		/// Gets the app id.
		/// </summary>
		/// <returns>The app identifier.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Unsupported Android platorm.</exception>
		private string GetAppId()
		{
			switch (Configuration.Instance.androidPlatform)
			{
				case AndroidPlatform.Amazon:
					return CBSettings.getAmazonAppId();

				case AndroidPlatform.Google:
					return CBSettings.getAndroidAppId();

				default:
					// Thrown for any platform not handled above, including from IsSupported.
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Gets the application secret.
		/// </summary>
		/// <returns>The app secret.</returns>
		/// <exception cref="ArgumentOutOfRangeException">Unsupported Android platorm.</exception>
		private string GetAppSecret()
		{
			switch (Configuration.Instance.androidPlatform)
			{
				case AndroidPlatform.Amazon:
					return CBSettings.getAmazonAppSecret();

				case AndroidPlatform.Google:
					return CBSettings.getAndroidAppSecret();

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		void OnCloseInterstitital(AdClosedEventArgs e)
		{
			var handler = this.CloseInterstitial;
			// Copying the delegate to a local first means an unsubscribe between the read and the
			// call can't change what gets invoked.
			handler.SafeInvoke(this, e);
		}

		void OnCloseRewardedVideo(AdClosedEventArgs e)
		{
			var handler = this.CloseRewardedVideo;
			handler.SafeInvoke(this, e);
		}

		IEnumerator ReloadInterstitital()
		{
			// When offline, this checks once per frame until reachability changes, then caches
			// right away. When online, it waits 180 seconds and then makes a single retry.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				while (Application.internetReachability == NetworkReachability.NotReachable)
				{
					yield return null;
				}

				Chartboost.cacheInterstitial(CBLocation.Default);
			}
			else
			{
				yield return new WaitForSeconds(180f);
				Chartboost.cacheInterstitial(CBLocation.Default);
			}
		}

		IEnumerator ReloadRewardedVideo()
		{
			// Same retry rule as the interstitial version, applied to rewarded video.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				while (Application.internetReachability == NetworkReachability.NotReachable)
				{
					yield return null;
				}

				Chartboost.cacheRewardedVideo(CBLocation.Default);
			}
			else
			{
				yield return new WaitForSeconds(180f);
				Chartboost.cacheRewardedVideo(CBLocation.Default);
			}
		}

		#endregion
	}
}
