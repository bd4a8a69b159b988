/*
 * A ScriptableObject that carries build settings and is loaded once from Resources under a fixed
 * path. The result is cached in a static field and handed out through Instance. defaultLanguage
 * ignores the asset and always returns EN.
 */
using UnityEngine;

public class Configuration : ScriptableObject
{
    private const string ASSET_NAME = "Configuration/Configuration";

    private static Configuration instance;

    public AndroidPlatform androidPlatform;
    public string applicationNameForDialogs;
    public string applovinSdkKey1;
    public string applovinSdkKey2;
    public string applovinSdkKey3;
    public string assetBundlesServer;
    public string bundleIdentifier;
    public string bundleVersion;
    public bool debug;
    public bool debugPanel;
    public string gaIdForWeb;
    public TextAsset gameFlow;
    public GameType gameType;
    public string[] localAssetBundles;
    public string packageId;
    public string productName;
    public string unityAdsId;
    public string vungleId;

    public Language defaultLanguage
    {
        get { return Language.EN; }
    }

    public static Configuration Instance
    {
        get
        {
            // Resources.Load returns null when the asset is missing, so every access retries the
            // load until it succeeds. Unity's overloaded == also treats a destroyed asset as null,
            // which triggers a reload.
            if (instance == null)
            {
                instance = (Configuration)Resources.Load(ASSET_NAME);
            }

            return instance;
        }
    }
}
