using System;
using Offers;
using UnityEngine;

/// <summary>
/// The scene object the AppLovin SDK sends its results to by name (ApplovinManager names it).
/// The SDK sends onAppLovinEventReceived with one event name at a time; the listener keeps what happened
/// to the ad on screen and turns the closing of an ad, and the failure to load one, into events.
/// </summary>
public class ApplovinListener : MonoBehaviour
{
    private bool wasClick;

    public event EventHandler<AdClosedEventArgs> CloseInterstitital;

    public event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

    public event EventHandler FailedToLoadInterstitital;

    public event EventHandler FailedToLoadRewardedVideo;

    /// <summary>
    /// Forgets a click on the previous ad.
    /// </summary>
    public void Reset()
    {
        wasClick = false;
    }

    /// <summary>
    /// LOADINTERFAILED and LOADREWARDEDFAILED: an ad could not be loaded; CLICKED: the ad on
    /// screen was clicked; HIDDENINTER and HIDDENREWARDED: the ad closed, reported with the click.
    /// </summary>
    public void onAppLovinEventReceived(string eventName)
    {
        Logger.LogFormat("Applovin: {0}", Logger.Filter.AD_PLUGINS, eventName);
        switch (eventName)
        {
        case "LOADINTERFAILED":
            Raise(FailedToLoadInterstitital);
            break;
        case "LOADREWARDEDFAILED":
            Raise(FailedToLoadRewardedVideo);
            break;
        case "CLICKED":
            wasClick = true;
            break;
        case "HIDDENINTER":
            Raise(CloseInterstitital, new AdClosedEventArgs { WasClick = wasClick });
            break;
        case "HIDDENREWARDED":
            Raise(CloseRewardedVideo, new AdClosedEventArgs { WasClick = wasClick });
            break;
        }
    }

    private void Raise(EventHandler handler)
    {
        if (handler != null)
        {
            handler(this, EventArgs.Empty);
        }
    }

    private void Raise(EventHandler<AdClosedEventArgs> handler, AdClosedEventArgs e)
    {
        if (handler != null)
        {
            handler(this, e);
        }
    }
}
