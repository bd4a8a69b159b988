// Stands in for Unity Ads (UnityEngine.Advertisements: Advertisement, ShowOptions, ShowResult).
// A plain stand-in: supported on the device (not in the editor). After Initialize each zone has an
// ad cached on the first frame the internet is reachable; showing uses up the zone's ad, which is
// watched to the end (Finished) on the next frame, and then the zone caches its next ad. Showing a
// zone with no ad ready answers Failed.
using System;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        private static bool initialized;
        private static readonly HashSet<string> spentZones = new HashSet<string>();

        public static bool isSupported
        {
            get { return !Application.isEditor; }
        }

        public static void Initialize(string appId, bool testMode)
        {
            Logger.LogFormat("Initialize {0} (test mode {1})", "UNITY_ADS", appId, testMode);
            Later.WhenReachable(() => initialized = true);
        }

        public static bool IsReady(string zoneId)
        {
            return initialized && !spentZones.Contains(zoneId);
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            var result = ShowResult.Failed;
            if (IsReady(zoneId))
            {
                spentZones.Add(zoneId);
                result = ShowResult.Finished;
            }
            Later.Run(() =>
            {
                if (options != null && options.resultCallback != null) options.resultCallback(result);
                Later.WhenReachable(() => spentZones.Remove(zoneId));
            });
        }
    }
}
