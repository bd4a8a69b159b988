// Stands in for the Google Analytics plug-in's GoogleAnalyticsV3 component.
// A plain stand-in: it holds the settings RaldanoBridge gives it before switching it on.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public string otherTrackingCode;
    public string productName;
    public string bundleIdentifier;
    public string bundleVersion;
}
