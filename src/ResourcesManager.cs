/*
 * In Start it parses the game flow text from Configuration into GameContext, then loads the bundle
 * config from Resources and deserializes it. Only a successful read initializes the bundle manager
 * and sets IsInitialized; on failure that flag stays false.
 */
using System;
using UnityEngine;
using GameFlow = Slots.GameFlow.GameFlow;

/// <summary>
/// Reads the game flow and the asset bundles configuration and initializes the asset bundles
/// manager with it; IsInitialized once both are read.
/// </summary>
public class ResourcesManager : BaseGenericSingleton<ResourcesManager>
{
    private const string ASSET_BUNDLES_CONFIG_NAME = "AssetBundles/AssetBundlesConfig";

    public AssetsBundlesManager assetsBundlesManager;

    public bool IsInitialized { get; private set; }

    public bool IsAssetBundleNeedToBeLoaded(string assetBundleName)
    {
        return assetsBundlesManager.IsAssetBundleNeedToBeLoaded(assetBundleName);
    }

    protected void Start()
    {
        GameContext.GameFlow = GameFlow.Read(Configuration.Instance.gameFlow.text);

        var config = ReadAssetBundlesConfig();
        if (config != null)
        {
            assetsBundlesManager.Initialize(config);
            IsInitialized = true;
        }
    }

    private AssetBundlesConfigData ReadAssetBundlesConfig()
    {
        // A missing resource makes textAsset null, so reading its text throws; a wrong asset type
        // fails the cast and bad JSON throws. Each case reports error 118 to the bridge, logs it
        // on ASSET_BUNDLES and returns null.
        try
        {
            var textAsset = (TextAsset)Resources.Load(ASSET_BUNDLES_CONFIG_NAME);
            return new JSONSerializer().Deserialize<AssetBundlesConfigData>(textAsset.text);
        }
        catch (Exception e)
        {
            RaldanoBridge.SendEvent(Constants.Errors.E_118, 118);
            Logger.LogError(Constants.Errors.E_118 + ": " + e.Message, "ASSET_BUNDLES");
            return null;
        }
    }
}
