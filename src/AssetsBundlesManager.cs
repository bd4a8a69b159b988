/*
 * Downloads Unity AssetBundles by name, keeps the loaded ones in a dictionary, and serves assets
 * from them. Initialize builds an AssetBundlesMap and starts Preload, which waits until the cache,
 * game logic, game flow and offers are ready. Preload then fetches bundles into the cache one at a
 * time, as the player's diamonds level reaches each entry's threshold. LoadAssetBundle starts a
 * Download coroutine, which takes over the loader of an in-flight preload of the same bundle.
 * Download raises progress events every frame and AssetBundleLoaded at the end. Language changes
 * from LocalizationManager are forwarded to the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Controllers.AssetBundles;
using Assets.Scripts.Controllers.AssetBundles.Entities;
using Offers;
using Slots.GameFlow;
using UnityEngine;
using Application = UnityEngine.Application;
using GameFlow = Slots.GameFlow.GameFlow;
using Object = UnityEngine.Object;

public class AssetBundlesToPreload {
    public string assetBundleName;
    /// <summary>
    /// The diamonds.CurrentLevel at or above which Preload may fetch this bundle.
    /// </summary>
    public int level;
}

/// <summary>
/// Shared between Preload and GetLoaderForDownloadBundle. needToLoad is set when Download takes
/// over the loader, which tells Preload not to dispose it.
/// </summary>
public class PreloadBundleInformation
{
    public string assetBundleName;
    public bool needToLoad;
    public Loader www;
}

public class AssetsBundlesManager : MonoBehaviour
{
    public static string ServerURL { get { return Configuration.Instance.assetBundlesServer; } }

    private AssetBundlesMap assetBundlesMap;

    public AssetBundlesMap AssetBundlesMap
    {
        get { return assetBundlesMap; }
    }

    /// <summary>
    /// Preload waits while this is false.
    /// </summary>
    public bool CanPreload { get; set; }

    private PreloadBundleInformation preloadBundleInformation;

    /// <summary>
    /// Names with a Download in progress. This prevents duplicate downloads and holds Preload back
    /// while the list is not empty.
    /// </summary>
    private readonly List<string> loadingBundles = new List<string>();
    private readonly Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();
    private AssetBundlesConfigData assetBundlesConfig;

    public event EventHandler<LoadAssetBundleEventArgs> AssetBundleLoaded;
    public event EventHandler<LoadAssetBundleProgressEventArgs> AssetBundleLoadProgress;

    protected void Awake()
    {
        CanPreload = true;
    }

    protected void Start()
    {
        var localizationManager = BaseGenericSingleton<LocalizationManager>.Instance;

        // The map is null until Initialize runs, so this call does nothing before then; Initialize
        // applies the current language itself.
        SetLanguage(localizationManager.CurrentLanguage);
        localizationManager.Localize += LocalizationManager_Localize;
    }

    /// <summary>
    /// Must run before the load methods, which use the map and config. Calling it again rebuilds
    /// the map and starts another Preload coroutine.
    /// </summary>
    public void Initialize(AssetBundlesConfigData config)
    {
        assetBundlesMap = new AssetBundlesMap(config);
        assetBundlesConfig = config;
        var localizationManager = BaseGenericSingleton<LocalizationManager>.Instance;
        
        if (localizationManager != null)
        {
            SetLanguage(localizationManager.CurrentLanguage);
        }

        StartCoroutine(Preload());
    }

    private void LocalizationManager_Localize(object sender, LocalizationManager.LocalizationArgs e)
    {
        SetLanguage(e.Language);
    }

    public bool IsAssetBundleNeedToBeLoaded(string assetBundleName)
    {
        bool needCheckLocalization = false;
        // Returns true only for a bundle that isn't loaded and is either not a localization bundle
        // or supports the current language. An unknown name throws from FindBundleByName.
        if (!IsAssetBundleLoaded(assetBundleName))
        {
            AssetBundleData assetBundleData = assetBundlesMap.FindBundleByName(assetBundleName);

            LocalizationAssetBundleData locAssetBundleData = assetBundleData as LocalizationAssetBundleData;
            if (locAssetBundleData != null)
            {
                string language = BaseGenericSingleton<LocalizationManager>.Instance.CurrentLanguage.ToString();
                needCheckLocalization = locAssetBundleData.IsSupportLanguage(language);
            }
            else
            {
                needCheckLocalization = true;
            }
        }
        return needCheckLocalization;
    }

    public bool IsNeedToPreloadAssetBundle(string assetBundleName)
    {
        if (IsAssetBundleNeedToBeLoaded(assetBundleName))
        {
            var bundle = assetBundlesMap.FindBundleByName(assetBundleName);
            // Also skips bundles whose URL and version are already in Cache.
            return !Cache.IsVersionCached(bundle.GetUrl(), bundle.Version);
        }
        return false;
    }

    public void LoadAssetBundle(string assetBundleName)
    {
        // An already loaded bundle raises AssetBundleLoaded synchronously. A repeat request while
        // a download runs returns silently, and the running download raises the event when it
        // finishes.
        if (IsAssetBundleLoaded(assetBundleName))
        {
            OnAssetBundleLoaded(new LoadAssetBundleEventArgs {AssetBundleName = assetBundleName});
            return;
        }
        
        if (!loadingBundles.Contains(assetBundleName))
        {
            loadingBundles.Add(assetBundleName);
            var bundle = AssetBundlesMap.FindBundleByName(assetBundleName);
            StartCoroutine(Download(bundle));
        } 
    }

    public UnityEngine.Object LoadAssetFromAssetBundle(string assetName)
    {
        string s;
        // The path resolves to a bundle and to the asset's path inside it. The result is null if
        // no configured path matches or that bundle isn't loaded.
        var assetBundle = GetAssetBundleByPath(assetName, out s);
        if (assetBundle != null)
        {
            return assetBundle.Load(s);
        } 
        return null;
    }

    public AssetBundleRequest LoadAssetFromAssetBundleAsync(string assetName, string assetBundleName, Type type)
    {
        AssetBundle assetBundle;
        // Looks up by bundle name directly and returns null if the bundle isn't loaded.
        if (assetBundles.TryGetValue(assetBundleName, out assetBundle))
        {
            return assetBundle.LoadAsync(assetName, type);
        }

        return null;
    }

    public void UnloadBundle(string bundleName)
    {
        if (assetBundles.ContainsKey(bundleName))
        {
            // Unload(true) also destroys objects already loaded from the bundle.
            assetBundles[bundleName].Unload(true);
            assetBundles.Remove(bundleName);
        }
        UpdateDebugBundles();
    }

    public void UnloadBundles()
    {
        // Names are collected first because removing entries while enumerating the dictionary
        // would throw. Every loaded name must be in the map, or FindBundleByName throws.
        var list = new List<AssetBundleData>();
        foreach (var assetBundle in assetBundles)
        {
            string key = assetBundle.Key;
            AssetBundleData data = AssetBundlesMap.FindBundleByName(key);
            list.Add(data);
        }
        foreach (AssetBundleData bundleData in list)
        {
            AssetBundle assetBundle = assetBundles[bundleData.Name];
            assetBundle.Unload(true);
            assetBundles.Remove(bundleData.Name);
        }
        
        UpdateDebugBundles();
    }

    public string GetAssetBundleNameByUrl(string url, int version)
    {
        return AssetBundlesMap.CreateAssetBundleDataByUrl(url, version);
    }

    public bool TryGetLocalUrl(string url, out string localUrl)
    {
        var uri = new Uri(url);
        // The URL counts as local only when its file name equals a configured bundle's Path and
        // that bundle's Name is listed in localAssetBundles. The result is then the file under
        // StreamingAssets.
        var fileName = System.IO.Path.GetFileName(uri.AbsolutePath);
        
        for (int i = 0; i < assetBundlesConfig.AssetBundles.Count; i++)
        {
            var data = assetBundlesConfig.AssetBundles[i];
            if (data.Path == fileName)
            {
                for (int j = 0; j < Configuration.Instance.localAssetBundles.Length; j++)
                {
                    var localAB = Configuration.Instance.localAssetBundles[j];
                    if (localAB == data.Name)
                    {
                        localUrl = GetAssetBundleLocalPath(fileName);
                        return true;
                    }
                }
            }
        }

        localUrl = string.Empty;
        return false;
    }

    private IEnumerator Download(AssetBundleData assetBundleData)
    {
        var www = GetLoaderForDownloadBundle(assetBundleData);
        var bundleName = assetBundleData.Name;
        string error;
   
        using (www)
        {
            // Stops polling on completion or on the first error. A final progress event reports
            // the end state.
            while (!www.IsDone && string.IsNullOrEmpty(www.Error))
            {
                OnAssetBundleLoadProgress(new LoadAssetBundleProgressEventArgs(www.Progress, bundleName));
                yield return null;
            }

            OnAssetBundleLoadProgress(new LoadAssetBundleProgressEventArgs(www.Progress, bundleName));
            // Removed before the result is known, so a LoadAssetBundle call after a failure starts
            // a fresh download.
            loadingBundles.Remove(bundleName);

            error = www.Error;
            
            if (string.IsNullOrEmpty(error))
            {
                var bundle = www.AssetBundle;
                assetBundles[bundleName] = bundle;
                UpdateDebugBundles();
            }
            else
            {
                // A failed bundle isn't stored. Listeners receive the error text in
                // AssetBundleLoaded, and on success Error is null.
                RaldanoBridge.SendEvent("Failed to load asset bundle", 120);
            }
        }

        OnAssetBundleLoaded(new LoadAssetBundleEventArgs {AssetBundleName = bundleName, Error = error});
    }

    private IEnumerator WaitGameInitialization()
    {
        // The three waits run in sequence, each polling once per frame.
        while (!Cache.IsReady || GameContext.GameLogic == null)
        {
            yield return null;
        }

        while (GameContext.GameFlow == null || !GameContext.GameFlow.IsGamesInitialized)
        {
            yield return null;
        }

        while (!OffersManager.Instance.Initialized)
        {
            yield return null;
        }
    }

    private IEnumerator Preload()
    {
        yield return StartCoroutine(WaitGameInitialization());

        // Entries are handled in list order, so an entry with a high level stalls every entry
        // after it.
        IList<AssetBundlesToPreload> preloadBundles = GetPreloadList();
        var diamonds = GameContext.GameLogic.Diamonds;
        
        for (int i = 0; i < preloadBundles.Count; ++i)
        {
            var assetBundleToPreload = preloadBundles[i];
            
            while (diamonds.CurrentLevel < assetBundleToPreload.level)
            {
                yield return null;
            }
            
            // Loader isn't support preload during download other files
            while (loadingBundles.Count > 0 || Application.internetReachability == NetworkReachability.NotReachable || !CanPreload)
            {
                yield return null;
            }

            if (IsNeedToPreloadAssetBundle(assetBundleToPreload.assetBundleName))
            {
                DebugPanel.Print("Start preload asset bundle " + assetBundleToPreload.assetBundleName, DebugPanelGroup.AssetBundles);
                preloadBundleInformation = new PreloadBundleInformation { assetBundleName = assetBundleToPreload.assetBundleName };
                var assetBundle = assetBundlesMap.FindBundleByName(assetBundleToPreload.assetBundleName);
                var www = CreateLoader(assetBundle.GetUrl(), assetBundle.Version);

                preloadBundleInformation.www = www;

                // Only completion is polled here, not errors as in Download.
                while (!www.IsDone)
                {
                    yield return null;
                }

                var error = www.Error;

                // If Download took over this loader, its using block disposes it, so Preload must
                // not.
                if (!preloadBundleInformation.needToLoad)
                {
                    www.Dispose();
                }
             
                preloadBundleInformation = null;


                if (!string.IsNullOrEmpty(error))
                {
                    DebugPanel.Print(string.Format("Preload finish {0} with error {1}", assetBundleToPreload.assetBundleName, error), DebugPanelGroup.AssetBundles);
                    yield return new WaitForSeconds(60);
                    // On error the loop waits 60 seconds and then repeats the same entry by
                    // stepping i back. This retry continues for as long as the error persists.
                    i--;
                } 
                else
                {
                    DebugPanel.Print(string.Format("Preload finish {0} cache: spaceOccupied {1}  spaceFree {2}", assetBundleToPreload.assetBundleName, Caching.spaceOccupied, Caching.spaceFree), DebugPanelGroup.AssetBundles);
                }
            }
        }
    }

    private Loader CreateLoader(string url, int version)
    {
        // In debug the URL is first rewritten to the StreamingAssets path. A local URL gets a
        // plain Loader with no version, and anything else goes through Cache with the version.
        if (Configuration.Instance.debug)
        {
            url = GetAssetBundleLocalPath(url);
        }

        string localPath;
        Loader loader;
        if (TryGetLocalUrl(url, out localPath))
        {
            loader = new Loader(localPath);
        }
        else
        {
            loader = Cache.GetLoader(url, version);
        }

        return loader;
    }

    private AssetBundle GetAssetBundleByPath(string assetName, out string relativeAssetPath)
    {
        AssetBundleData value = AssetBundlesMap.FindBundleByPath(assetName, out relativeAssetPath);

        if (value != null && assetBundles != null && assetBundles.ContainsKey(value.Name))
        {
            AssetBundle result = assetBundles[value.Name];
            return result;
        }

        return null;
    }

    private string GetAssetBundleLocalPath(string url)
    {
        string streamingAssetsPath = Application.streamingAssetsPath;
        // Only the file name is kept, appended to streamingAssetsPath with '/'.
        var fileName = System.IO.Path.GetFileName(url);
        return streamingAssetsPath + "/" + fileName;
    }

    private void AddLobbiesToPreload(GameFlow gameflow, List<AssetBundlesToPreload> toPreload)
    {
        foreach (Lobby lobby in gameflow.Lobbies)
        {
            if (!string.IsNullOrEmpty(lobby.Scene.AssetBundleContainer))
            {
                // Level 1 lets lobby bundles preload as soon as the level reaches 1.
                var bundleToPreload = new AssetBundlesToPreload() { assetBundleName = lobby.Scene.AssetBundleContainer, level = 1};
                toPreload.Add(bundleToPreload);
            }
        }
    }

    private void AddMinigamesToPreload(GameFlow gameflow, List<AssetBundlesToPreload> toPreload)
    {
        foreach (Minigame minigame in gameflow.Minigames)
        {
            if (!string.IsNullOrEmpty(minigame.Scene.AssetBundleContainer))
            {
                var bundleToPreload = new AssetBundlesToPreload() { assetBundleName = minigame.Scene.AssetBundleContainer, level = 1};
                toPreload.Add(bundleToPreload);
            }
        }
    }

    private void AddOffersToPreload(OffersManager manager, List<AssetBundlesToPreload> toPreload)
    {
        var offersBundles = manager.AssetBundles;
  
        foreach (var offersBundle in offersBundles)
        {
            toPreload.Add(new AssetBundlesToPreload() { assetBundleName = offersBundle, level = 1 });
        }
    }

    private void AddGamesToPreload(Slots.GameFlow.GameFlow gameflow, List<AssetBundlesToPreload> toPreload)
    {
        foreach (Game game in gameflow.Games)
        {
            if (game.Scene != null && !string.IsNullOrEmpty(game.Scene.AssetBundleContainer))
            {
                // Games preload three levels before their own level: a game at level 10 gets
                // threshold 7, and any game at level 4 or below gets a threshold of 1 or less.
                toPreload.Add(new AssetBundlesToPreload() { assetBundleName = game.Scene.AssetBundleContainer, level = game.Level - 3});
            }
            if (game.Splash != null && !string.IsNullOrEmpty(game.Splash.AssetBundle))
            {
                toPreload.Add(new AssetBundlesToPreload() { assetBundleName = game.Splash.AssetBundle, level = game.Level - 3});
            }
        }
    }

    private IList<AssetBundlesToPreload> GetPreloadList()
    {
        var toPreload = new List<AssetBundlesToPreload>() { };
        var gameflow = GameContext.GameFlow;
        // Order is offers, lobbies, minigames, games. Duplicates stay in the list, but
        // IsNeedToPreloadAssetBundle skips any that are already cached.
        AddOffersToPreload(OffersManager.Instance, toPreload);
        AddLobbiesToPreload(gameflow, toPreload);
        AddMinigamesToPreload(gameflow, toPreload);
        AddGamesToPreload(gameflow, toPreload);
        
        return toPreload;
    }

    private Loader GetLoaderForDownloadBundle(AssetBundleData assetBundleData)
    {
        Loader www;
        // The in-flight preload loader is reused only when the names match. Setting needToLoad
        // hands ownership of the loader to Download.
        if (preloadBundleInformation != null && preloadBundleInformation.assetBundleName.Equals(assetBundleData.Name))
        {
            PreloadBundleInformation preloadbundle = preloadBundleInformation;
            www = preloadbundle.www;
            preloadbundle.needToLoad = true;
        }
        else
        {
            www = CreateLoader(assetBundleData.GetUrl(), assetBundleData.Version);
        }
   
        return www;
    }

    private bool IsAssetBundleLoaded(string assetBundleName)
    {
        return assetBundles.ContainsKey(assetBundleName);
    }

    private void OnAssetBundleLoaded(LoadAssetBundleEventArgs e)
    {
        var handler = AssetBundleLoaded;
        if (handler != null)
        {
            handler(this, e);
        }
    }


    private void OnAssetBundleLoadProgress(LoadAssetBundleProgressEventArgs e)
    {
        var handler = AssetBundleLoadProgress;
        if (handler != null)
        {
            handler(this, e);
        }
    }

    private void SetLanguage(Language language)
    {
        if (AssetBundlesMap != null)
        {
            AssetBundlesMap.SetLanguage(language);
        }
    }

    private void UpdateDebugBundles()
    {
    }
}

/// <summary>
/// Carries the bundle name and a progress value; Error is left unset.
/// </summary>
public class LoadAssetBundleProgressEventArgs : LoadAssetBundleEventArgs
{
    public LoadAssetBundleProgressEventArgs(float progress, string bundleName)
    {
        Progress = progress;
        AssetBundleName = bundleName;
    }

    public float Progress { get; private set; }
}

public class LoadAssetBundleEventArgs : EventArgs
{
    public LoadAssetBundleEventArgs ()
    {
    }

    public string AssetBundleName { get; set; }
    public string Error { get; set; }
}
