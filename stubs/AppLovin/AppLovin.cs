// Stands in for the AppLovin SDK's Unity class (AppLovin). A plain stand-in: results reach the
// listener GameObject named by SetUnityAdListener as the message onAppLovinEventReceived(string),
// sent by name to its components as Unity's SendMessage does. Loading succeeds on the next frame
// while the SDK is initialized and the internet is reachable ("LOADEDINTER", "LOADEDREWARDED"),
// else fails ("LOADINTERFAILED", "LOADREWARDEDFAILED"); showing uses up the loaded ad, which is
// watched to the end and closes on the next frame ("HIDDENINTER"; "REWARDAPPROVED" then
// "HIDDENREWARDED").
using System.Reflection;
using StandIns;
using UnityEngine;

public class AppLovin
{
    private const string LogChannel = "APPLOVIN";
    private const string ListenerMessage = "onAppLovinEventReceived";

    private static string listenerName;
    private static string sdkKey;
    private static bool initialized;
    private static bool interstitialLoaded;
    private static bool rewardedLoaded;

    public static void SetUnityAdListener(string objectName)
    {
        listenerName = objectName;
    }

    public static void SetSdkKey(string key)
    {
        sdkKey = key;
    }

    public static void InitializeSdk()
    {
        initialized = !string.IsNullOrEmpty(sdkKey);
        if (!initialized)
        {
            Logger.LogError("No SDK key set", LogChannel);
        }
    }

    public static bool HasPreloadedInterstitial()
    {
        return interstitialLoaded;
    }

    public static bool IsIncentInterstitialReady()
    {
        return rewardedLoaded;
    }

    public static void PreloadInterstitial()
    {
        Later.Run(() =>
        {
            interstitialLoaded = CanLoad();
            Send(interstitialLoaded ? "LOADEDINTER" : "LOADINTERFAILED");
        });
    }

    public static void LoadRewardedInterstitial()
    {
        Later.Run(() =>
        {
            rewardedLoaded = CanLoad();
            Send(rewardedLoaded ? "LOADEDREWARDED" : "LOADREWARDEDFAILED");
        });
    }

    public static void ShowInterstitial()
    {
        if (!interstitialLoaded)
        {
            Logger.Log("No interstitial loaded to show", LogChannel);
            return;
        }
        interstitialLoaded = false;
        Later.Run(() => Send("HIDDENINTER"));
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedLoaded)
        {
            Logger.Log("No rewarded video loaded to show", LogChannel);
            return;
        }
        rewardedLoaded = false;
        Later.Run(() =>
        {
            Send("REWARDAPPROVED");
            Send("HIDDENREWARDED");
        });
    }

    private static bool CanLoad()
    {
        return initialized && Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Sends the event to every component of the live GameObject named as the listener that has
    /// the message, as Unity's SendMessage does.
    /// </summary>
    private static void Send(string appLovinEvent)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        var received = false;
        foreach (var go in Engine.Objects)
        {
            if (go.name != listenerName)
            {
                continue;
            }
            foreach (var component in go.GetComponents<MonoBehaviour>())
            {
                var method = component.GetType().GetMethod(ListenerMessage, flags, null, new[] { typeof(string) }, null);
                if (method != null)
                {
                    method.Invoke(component, new object[] { appLovinEvent });
                    received = true;
                }
            }
            break;
        }
        if (!received)
        {
            Logger.LogErrorFormat("{0} has no receiver for {1}", LogChannel, listenerName, appLovinEvent);
        }
    }
}
