// Stands in for the Chartboost SDK (ChartboostSDK: Chartboost, CBLocation, CBImpressionError).
// A plain stand-in: caching an ad succeeds on the next frame while the internet is reachable and
// fails otherwise; showing uses up the cached ad, which is watched to the end and closes on the
// next frame.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        private readonly string name;

        private CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public enum CBImpressionError
    {
        InternetUnavailable,
        NoAdFound
    }

    public class Chartboost : MonoBehaviour
    {
        private static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>();
        private static readonly HashSet<CBLocation> rewardedVideos = new HashSet<CBLocation>();

        public static event Action<CBLocation> didCacheInterstitial;
        /// <summary>
        /// No code in this stub raises this event or didClickRewardedVideo, since nothing is shown
        /// that could be clicked; in the Chartboost SDK they fire when the user clicks the ad.
        /// </summary>
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

        public static bool hasInterstitial(CBLocation location)
        {
            return interstitials.Contains(location);
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return rewardedVideos.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Later.Run(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    FailInterstitial(location, CBImpressionError.InternetUnavailable);
                    return;
                }
                interstitials.Add(location);
                var handler = didCacheInterstitial;
                if (handler != null) handler(location);
            });
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Later.Run(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    FailRewardedVideo(location, CBImpressionError.InternetUnavailable);
                    return;
                }
                rewardedVideos.Add(location);
                var handler = didCacheRewardedVideo;
                if (handler != null) handler(location);
            });
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!interstitials.Remove(location))
            {
                Later.Run(() => FailInterstitial(location, CBImpressionError.NoAdFound));
                return;
            }
            Later.Run(() =>
            {
                var handler = didCloseInterstitial;
                if (handler != null) handler(location);
            });
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!rewardedVideos.Remove(location))
            {
                Later.Run(() => FailRewardedVideo(location, CBImpressionError.NoAdFound));
                return;
            }
            Later.Run(() =>
            {
                var handler = didCloseRewardedVideo;
                if (handler != null) handler(location);
            });
        }

        private static void FailInterstitial(CBLocation location, CBImpressionError error)
        {
            var handler = didFailToLoadInterstitial;
            if (handler != null) handler(location, error);
        }

        private static void FailRewardedVideo(CBLocation location, CBImpressionError error)
        {
            var handler = didFailToLoadRewardedVideo;
            if (handler != null) handler(location, error);
        }
    }
}
