using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers.AssetBundles;
using Assets.Scripts.Controllers.AssetBundles.Entities;
using Offers;
using UnityEngine;
using Xunit;

/// <summary>
/// The native bridge's sync info, the asset bundles from the CDN stand-in, the scene loads, and the
/// rules of the asset bundle lists and maps.
/// </summary>
public class ResourcesTests : WorldTest
{
    private const string MissingBundleUrl = "http://cdn.local/bundles/missing.data";

    /// <summary>
    /// Filled only by the handler that StartBundles adds, so only loads after the start are
    /// recorded.
    /// </summary>
    private readonly List<LoadAssetBundleEventArgs> loaded = new List<LoadAssetBundleEventArgs>();

    [Fact]
    public void BridgePreloadsTheSyncInfoWithIconAndSplash()
    {
        StartGame();

        // The bridge is asked to preload at start, and the sync info it returns is ready by the
        // time the game is up.
        Assert.Contains("PreloadSync()", com.unitybridge.android.Bridge.Events);
        Assert.True(RaldanoBridge.Instance.IsSyncDataReady(true, true));
        Assert.Equal("Sync Game", RaldanoBridge.Instance.LastSyncInfo.name);
    }

    [Fact]
    public void BundleLoadsFromTheCdnAndUnloads()
    {
        var manager = StartBundles();

        manager.LoadAssetBundle("lobby");
        Engine.Run(0.5f);

        // A single load event for lobby arrives, with no error.
        Assert.Null(loaded.Single(e => e.AssetBundleName == "lobby").Error);
        Assert.False(manager.IsAssetBundleNeedToBeLoaded("lobby"));

        // A loaded bundle answers at once.
        manager.LoadAssetBundle("lobby");
        // A second request for a bundle that is already loaded raises its event without running
        // the engine.
        Assert.Equal(2, loaded.Count(e => e.AssetBundleName == "lobby"));

        manager.UnloadBundle("lobby");
        // Unloading makes the bundle count as needing a load again.
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("lobby"));
    }

    [Fact]
    public void BundlesPreloadIntoTheCacheOnceTheGameAndOffersAreUp()
    {
        Launch();
        var manager = ResourcesManager.Instance.assetsBundlesManager;
        // One frame lets the manager set up its map before it is queried.
        Engine.Frame();
        var lobby = manager.AssetBundlesMap.FindBundleByName("lobby");
        Assert.True(manager.IsNeedToPreloadAssetBundle("lobby"));

        // This waits up to 30 s for the game, for the offers, and for the preloading of lobby and
        // of every bundle the offers name.
        WaitFor(() => ScenesManager.Instance.IsGame && OffersManager.Instance.Initialized
            && OffersManager.Instance.AssetBundles.Concat(new[] { "lobby" }).All(name => !manager.IsNeedToPreloadAssetBundle(name)), 30f);

        // The lobby bundle is in the cache at its URL and version.
        Assert.True(Cache.IsVersionCached(lobby.GetUrl(), lobby.Version));
        Assert.False(manager.IsNeedToPreloadAssetBundle("mythic_maiden"));
        // Preloading only fills the cache: the bundle still has to be loaded.
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("lobby"));
    }

    [Fact]
    public void MissingBundleReportsItsErrorAndStaysUnloaded()
    {
        var manager = StartBundles();
        // The map test below shows that a bundle made from a URL is named by the URL itself, here
        // with version 1.
        var name = manager.GetAssetBundleNameByUrl(MissingBundleUrl, 1);

        manager.LoadAssetBundle(name);
        Engine.Run(0.5f);

        // The only recorded load carries a non-empty error.
        Assert.False(string.IsNullOrEmpty(loaded.Single().Error));
        Assert.True(manager.IsAssetBundleNeedToBeLoaded(name));
        // The failure is also reported through the bridge.
        Assert.Contains("SendEvent(Failed to load asset bundle, 120)", com.unitybridge.android.Bridge.Events);
    }

    [Fact]
    public void GameLoadsAfterItsBundlesAndRaisesItsEvents()
    {
        var log = new List<string>();
        Launch();
        // This runs when the game scene is loaded. It records whether mythic_maiden was already
        // loaded and whether the download popup was showing, then builds the game.
        Engine.RegisterScene(Example.Scenes.GameScene, () =>
        {
            log.Add("scene, bundle loaded: " + !ResourcesManager.Instance.IsAssetBundleNeedToBeLoaded("mythic_maiden")
                + ", popup shown: " + PopupsManager.Instance.gameIsBeingDownloadedPopup.IsShowing);
            Example.Scenes.BuildGame();
        });
        ScenesManager.Instance.LevelStartLoading += () => log.Add("start");
        ScenesManager.Instance.LevelLoaded += () => log.Add("loaded");

        WaitFor(() => ScenesManager.Instance.IsGame);

        // The Loading scene first, then the game.
        Assert.Equal(new[] { "start", "loaded", "start", "scene, bundle loaded: True, popup shown: False", "loaded" }, log);
        Assert.False(ScenesManager.Instance.IsLoading);
        // The common bundle is loaded too by the time the game is up.
        Assert.False(ResourcesManager.Instance.IsAssetBundleNeedToBeLoaded("common"));
        Assert.True(IsShown("SpinButton"));
    }

    [Fact]
    public void LobbyLoadsOnlyWhenNotShownOrForcedAndCanGoThroughLoading()
    {
        StartGame();
        var scenes = ScenesManager.Instance;
        var log = new List<string>();
        // Every loaded level records which screen it shows.
        scenes.LevelLoaded += () => log.Add(IsShown("LobbyLabel") ? "Lobby" : IsShown("LoadingLabel") ? "Loading" : "other");

        scenes.LoadLobby(false, false);
        Engine.Run(0.5f);
        // The lobby is already shown, so this call loads nothing; the log keeps a single entry.
        scenes.LoadLobby(false, false);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "Lobby" }, log);
        Assert.True(scenes.IsLobby);

        // With both flags true, the lobby is loaded again, going through the Loading scene first.
        scenes.LoadLobby(true, true);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "Lobby", "Loading", "Lobby" }, log);
        Assert.True(scenes.IsLobby);
    }

    [Theory]
    [InlineData("ui/menus/shop.prefab", "menus", "shop.prefab")]
    [InlineData("UI\\Menu\\Button", "menu", "button")]
    [InlineData("ui/menu/", "menu", "ui\\menu")]
    [InlineData("Shop", "shop", "shop")]
    [InlineData("ui/other", null, null)]
    [InlineData("ui/icons/gem", "icons", "ui\\icons\\gem")]
    public void MapFindsTheMostSpecificBundleForAPath(string assetPath, string bundleName, string relativePath)
    {
        // Bundles: two folder prefixes ("ui/menu" and "UI/Menus/"), a file without a directory
        // ("Shop.prefab") and two listed files for icons.
        var map = new AssetBundlesMap(Config(
            Bundle("menu", "ui/menu"),
            Bundle("menus", "UI/Menus/"),
            Bundle("shop", "Shop.prefab"),
            Bundle("icons", "ui/icons/coin.png", "ui/icons/gem.png")));

        string relative;
        // The cases show the rules. Matching ignores case and slash direction, and prefers "menus"
        // over the shorter prefix "ui/menu" for a path under menus. A path inside a folder comes
        // back relative and lowercase, such as "UI\\Menu\\Button" becoming "button". An exact
        // match or a listed file comes back as the whole path with backslashes, such as
        // "ui\\icons\\gem". "Shop" matches Shop.prefab without its extension, and "ui/other"
        // matches nothing.
        var bundle = map.FindBundleByPath(assetPath, out relative);

        Assert.Equal(bundleName, bundle == null ? null : bundle.Name);
        Assert.Equal(relativePath, relative);
    }

    [Fact]
    public void MapRejectsUnknownNamesAndBundlesNamedTwiceAndKeepsTheFirstUrlVersion()
    {
        var map = new AssetBundlesMap(Config(Bundle("menu", "ui/menu")));

        // An unknown name throws instead of returning null.
        Assert.Throws<InvalidOperationException>(() => map.FindBundleByName("shop"));
        // A name used twice in one config is rejected when the map is built.
        Assert.Throws<InvalidOperationException>(() => new AssetBundlesMap(Config(Bundle("menu", "ui/menu"), Bundle("menu", "ui/shop"))));

        Assert.Equal("http://cdn.local/x.data", map.CreateAssetBundleDataByUrl("http://cdn.local/x.data", 1));
        // The bundle made from this URL already exists, so version 2 is ignored and version 1
        // stays.
        map.CreateAssetBundleDataByUrl("http://cdn.local/x.data", 2);
        Assert.Equal(1, map.FindBundleByName("http://cdn.local/x.data").Version);
    }

    [Theory]
    [InlineData("a;b", false, "c;a", "a;b;c")]
    [InlineData("a;b", true, "c;a", "c;a")]
    [InlineData(null, false, " a; b ;;c ", "a; b ;c")]
    public void ListPutsParentBundlesFirstWithoutRepeats(string parent, bool skipParent, string own, string expected)
    {
        // The cases: the parent's "a;b" comes first, then only the new "c". With skipParent, only
        // the own list "c;a" is used. A null parent adds nothing, the empty entry is dropped, the
        // outer spaces go and the spaces inside " b " stay.
        var list = new AssetBundleList(own, skipParent, new AssetBundleList(parent, false, null));

        Assert.Equal(expected, string.Join(";", list.GetAll()));
    }

    [Fact]
    public void ConfigCleanupKeepsTheFirstOfEachNameAndSortIsOrdinal()
    {
        // "b" appears twice, and "B" differs from "b" only in case.
        var config = Config(Bundle("b", "1"), Bundle("a", "2"), Bundle("b", "3"), Bundle("B", "4"));
        config.SceneBundles.Add(new SceneAssetBundleData { Name = "s", SceneName = "first" });
        config.SceneBundles.Add(new SceneAssetBundleData { Name = "s", SceneName = "second" });

        config.Cleanup();
        config.Sort();

        // Cleanup keeps the first "b" (b/1) and keeps "B" as a separate name. The ordinal sort
        // puts the capital "B" before "a" and "b".
        Assert.Equal(new[] { "B/4", "a/2", "b/1" }, config.AssetBundles.Select(b => b.Name + "/" + b.IncludeAssets[0]));
        // Scene bundles are also cleaned up by name, keeping the first one.
        Assert.Equal("first", config.SceneBundles.Single().SceneName);
    }

    [Fact]
    public void LocalizedBundleHasAPathOnlyForItsLanguageAndLoadsOnlyInLanguagesItSupports()
    {
        var bundle = new LocalizationAssetBundleData { Name = "texts", Path = "texts_{0}.data", Languages = "DE;FR", IncludeAssets = new[] { "Texts" } };
        // Before the manager is initialized, the language is not filled into the path, so asking
        // for the path throws.
        Assert.Throws<InvalidOperationException>(() => bundle.GetBundlePath());

        var config = Config();
        config.LocalizationAssetBundles.Add(bundle);
        config.LocalizationAssetBundles.Add(new LocalizationAssetBundleData { Name = "help", Path = "help_{0}.data", Languages = "DE;EN", IncludeAssets = new[] { "Help" } });
        var manager = CreateObject("Managers").AddComponent<AssetsBundlesManager>();
        // The localization manager supplies the language that Initialize fills in.
        CreateObject("Localization").AddComponent<LocalizationManager>();
        manager.Initialize(config);

        // After initialization, the path is built with EN.
        Assert.Equal("texts_EN.data", bundle.GetBundlePath());
        // texts lists only DE and FR, so in EN it needs no load; help lists EN, so it does.
        Assert.False(manager.IsAssetBundleNeedToBeLoaded("texts"));
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("help"));
    }

    private static GameObject CreateObject(string name)
    {
        var gameObject = new GameObject(name);
        // DontDestroyOnLoad keeps the object and its managers alive when scenes load.
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        return gameObject;
    }

    /// <summary>
    /// The bundles manager after the start, its loads from now on kept in loaded.
    /// </summary>
    private AssetsBundlesManager StartBundles()
    {
        StartGame();
        var manager = ResourcesManager.Instance.assetsBundlesManager;
        // Subscribing after the start means the loads made during startup are not recorded.
        manager.AssetBundleLoaded += (sender, e) => loaded.Add(e);
        return manager;
    }

    private static AssetBundlesConfigData Config(params AssetBundleData[] bundles)
    {
        var config = new AssetBundlesConfigData();
        config.AssetBundles.AddRange(bundles);
        return config;
    }

    private static AssetBundleData Bundle(string name, params string[] includeAssets)
    {
        return new AssetBundleData { Name = name, Path = name + ".data", Version = 1, IncludeAssets = includeAssets };
    }
}
