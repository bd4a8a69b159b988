// Stands in for the Vungle SDK (Vungle, AdFinishedEventArgs).
// A plain stand-in: after init it caches an ad on the first frame the internet is reachable;
// playing uses up the cached ad, which is watched to the end and finishes on a later frame (held
// while the app is paused), and then the next ad is cached, as the SDK does by itself.
using System;
using StandIns;

public class AdFinishedEventArgs
{
    public bool WasCallToActionClicked { get; set; }
}

public class Vungle
{
    private const string LogChannel = "VUNGLE";

    private static string appId;
    private static bool adAvailable;
    private static bool paused;
    private static bool logEnabled;

    public static event Action<AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string androidAppId, string iosAppId, string winAppId)
    {
        appId = androidAppId;
        Cache();
    }

    public static bool isAdvertAvailable()
    {
        return adAvailable;
    }

    public static void playAd(bool incentivized, string user, int orientation)
    {
        if (!adAvailable)
        {
            Log("No ad available to play");
            return;
        }
        adAvailable = false;
        Log(string.Format("Playing {0} ad for {1}", incentivized ? "incentivized" : "plain", appId));
        Later.Run(Finish);
    }

    public static void setLogEnable(bool enable)
    {
        logEnabled = enable;
    }

    public static void onPause()
    {
        paused = true;
    }

    public static void onResume()
    {
        paused = false;
    }

    private static void Finish()
    {
        if (paused)
        {
            Later.Run(Finish);
            return;
        }
        var handler = onAdFinishedEvent;
        if (handler != null) handler(new AdFinishedEventArgs { WasCallToActionClicked = false });
        Cache();
    }

    private static void Cache()
    {
        Later.WhenReachable(() =>
        {
            adAvailable = true;
            Log("Ad cached");
        });
    }

    private static void Log(string message)
    {
        if (logEnabled)
        {
            Logger.Log(message, LogChannel);
        }
    }
}
