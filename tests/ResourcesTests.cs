using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

    private readonly List<LoadAssetBundleEventArgs> loaded = new List<LoadAssetBundleEventArgs>();

    [Fact]
    public void BridgePreloadsTheSyncInfoWithIconAndSplash()
    {
        var managers = CreateObject("Managers");
        managers.AddComponent<ScenesManager>();
        var bridge = managers.AddComponent<RaldanoBridge>();

        Engine.Run(3f);

        Assert.True(bridge.IsSyncDataReady(true, true));
        Assert.Equal("Sync Game", bridge.LastSyncInfo.name);
    }

    [Fact]
    public void BundleLoadsFromTheCdnAndUnloads()
    {
        var manager = CreateResources().assetsBundlesManager;

        manager.LoadAssetBundle("lobby");
        Engine.Run(0.5f);

        Assert.Null(loaded.Single(e => e.AssetBundleName == "lobby").Error);
        Assert.False(manager.IsAssetBundleNeedToBeLoaded("lobby"));

        // A loaded bundle answers at once.
        manager.LoadAssetBundle("lobby");
        Assert.Equal(2, loaded.Count(e => e.AssetBundleName == "lobby"));

        manager.UnloadBundle("lobby");
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("lobby"));
    }

    [Fact]
    public void BundlesPreloadIntoTheCacheOnceTheGameAndOffersAreUp()
    {
        var resources = CreateResources();
        var managers = resources.gameObject;
        GameContext.GameLogic = new GameLogicWrapper();
        managers.AddComponent<ApplicationManager>();
        managers.AddComponent<PaymentManager>();
        managers.AddComponent<ScenesManager>();
        managers.AddComponent<RaldanoBridge>();
        var offersManager = managers.AddComponent<OffersManager>();
        typeof(OffersManager).GetField("timerIcon", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(offersManager, CreateObject("TimerIcon").AddComponent<TimerView>());
        var manager = resources.assetsBundlesManager;
        var lobby = manager.AssetBundlesMap.FindBundleByName("lobby");
        Assert.True(manager.IsNeedToPreloadAssetBundle("lobby"));

        Engine.Run(5f);

        Assert.True(offersManager.Initialized);
        Assert.All(offersManager.AssetBundles, name => Assert.False(manager.IsNeedToPreloadAssetBundle(name)));
        Assert.True(Cache.IsVersionCached(lobby.GetUrl(), lobby.Version));
        Assert.False(manager.IsNeedToPreloadAssetBundle("mythic_maiden"));
        // Preloading only fills the cache: the bundle still has to be loaded.
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("lobby"));
        Assert.Empty(loaded);
    }

    [Fact]
    public void MissingBundleReportsItsErrorAndStaysUnloaded()
    {
        var manager = CreateResources().assetsBundlesManager;
        var name = manager.GetAssetBundleNameByUrl(MissingBundleUrl, 1);
        var events = com.unitybridge.android.Bridge.Events.Count;

        manager.LoadAssetBundle(name);
        Engine.Run(0.5f);

        Assert.False(string.IsNullOrEmpty(loaded.Single().Error));
        Assert.True(manager.IsAssetBundleNeedToBeLoaded(name));
        Assert.Contains("SendEvent(Failed to load asset bundle, 120)", com.unitybridge.android.Bridge.Events.Skip(events));
    }

    [Fact]
    public void EveryOfferBundleHoldsTheElementsItsActionsName()
    {
        var resources = CreateResources();
        var offers = new StaticOffersConfigurationProvider();
        var serializer = new JSONSerializer();

        foreach (var offerId in serializer.Deserialize<string[]>(offers.GetOffersPool()))
        {
            var ui = serializer.Deserialize<OfferData>(offers.GetOfferData(offerId)).ui_data;
            for (; ui != null && ui.prefabData != null; ui = ui.confirmPopup)
            {
                var elements = LoadOfferView(resources, ui.prefabData).GetComponentsInChildren<UIElement>(true);
                foreach (var context in ui.actionsData.Where(a => a.context != null).SelectMany(a => a.context))
                {
                    if (!context.Key.EndsWith("Id"))
                        continue;
                    var element = elements.SingleOrDefault(e => e.id == (string)context.Value);
                    Assert.True(element != null, offerId + " has no " + context.Value);
                    if (context.Key.EndsWith("ButtonId"))
                        Assert.NotNull(element.GetComponent<UIButton>());
                    if (context.Key.EndsWith("LabelId"))
                        Assert.NotEmpty(element.GetComponentsInChildren<UILabel>(true));
                }
            }
        }
    }

    [Fact]
    public void GameLoadsAfterItsBundlesAndRaisesItsEvents()
    {
        var resources = CreateResources();
        var popupsManager = CreateObject("Popups").AddComponent<PopupsManager>();
        popupsManager.gameIsBeingDownloadedPopup = CreateObject("Downloading").AddComponent<Popup>();
        var scenes = resources.gameObject.AddComponent<ScenesManager>();
        var log = new List<string>();
        scenes.LevelStartLoading += () => log.Add("start");
        scenes.LevelLoaded += () => log.Add("loaded");
        Engine.RegisterScene("MythicMaiden", () => log.Add("scene, bundle loaded: " + !resources.IsAssetBundleNeedToBeLoaded("mythic_maiden")
            + ", popup shown: " + popupsManager.gameIsBeingDownloadedPopup.IsShowing));
        Engine.Frame();

        scenes.LoadGame(GameContext.GameFlow.Games[0]);
        Assert.True(scenes.IsLoading);
        Assert.NotNull(GameContext.GameLogic);
        Engine.Run(0.5f);

        Assert.Equal(new[] { "start", "scene, bundle loaded: True, popup shown: False", "loaded" }, log);
        Assert.True(scenes.IsGame);
        Assert.False(scenes.IsLoading);
        Assert.False(resources.IsAssetBundleNeedToBeLoaded("common"));
    }

    [Fact]
    public void LobbyLoadsOnlyWhenNotShownOrForcedAndCanGoThroughLoading()
    {
        var resources = CreateResources();
        var scenes = resources.gameObject.AddComponent<ScenesManager>();
        var log = new List<string>();
        Engine.RegisterScene("Loading", () => log.Add("Loading"));
        Engine.RegisterScene("Lobby", () => log.Add("Lobby"));
        Engine.Frame();

        scenes.LoadLobby(false, false);
        Engine.Run(0.5f);
        scenes.LoadLobby(false, false);
        Engine.Run(0.5f);
        Assert.Equal(new[] { "Lobby" }, log);
        Assert.True(scenes.IsLobby);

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
    public void MapFindsTheMostSpecificBundleForAPath(string assetPath, string bundleName, string relativePath)
    {
        var map = new AssetBundlesMap(Config(
            Bundle("menu", "ui/menu"),
            Bundle("menus", "UI/Menus/"),
            Bundle("shop", "Shop.prefab")));

        string relative;
        var bundle = map.FindBundleByPath(assetPath, out relative);

        Assert.Equal(bundleName, bundle == null ? null : bundle.Name);
        Assert.Equal(relativePath, relative);
    }

    [Fact]
    public void MapRejectsUnknownNamesAndBundlesNamedTwiceAndKeepsTheFirstUrlVersion()
    {
        var map = new AssetBundlesMap(Config(Bundle("menu", "ui/menu")));

        Assert.Throws<InvalidOperationException>(() => map.FindBundleByName("shop"));
        Assert.Throws<InvalidOperationException>(() => new AssetBundlesMap(Config(Bundle("menu", "ui/menu", "ui/shop"))));

        Assert.Equal("http://cdn.local/x.data", map.CreateAssetBundleDataByUrl("http://cdn.local/x.data", 1));
        map.CreateAssetBundleDataByUrl("http://cdn.local/x.data", 2);
        Assert.Equal(1, map.FindBundleByName("http://cdn.local/x.data").Version);
    }

    [Theory]
    [InlineData("a;b", false, "c;a", "a;b;c")]
    [InlineData("a;b", true, "c;a", "c;a")]
    [InlineData(null, false, " a; b ;;c ", "a; b ;c")]
    public void ListPutsParentBundlesFirstWithoutRepeats(string parent, bool skipParent, string own, string expected)
    {
        var list = new AssetBundleList(own, skipParent, new AssetBundleList(parent, false, null));

        Assert.Equal(expected, string.Join(";", list.GetAll()));
    }

    [Fact]
    public void ConfigCleanupKeepsTheFirstOfEachNameAndSortIsOrdinal()
    {
        var config = Config(Bundle("b", "1"), Bundle("a", "2"), Bundle("b", "3"), Bundle("B", "4"));
        config.SceneBundles.Add(new SceneAssetBundleData { Name = "s", SceneName = "first" });
        config.SceneBundles.Add(new SceneAssetBundleData { Name = "s", SceneName = "second" });

        config.Cleanup();
        config.Sort();

        Assert.Equal(new[] { "B/4", "a/2", "b/1" }, config.AssetBundles.Select(b => b.Name + "/" + b.IncludeAssets[0]));
        Assert.Equal("first", config.SceneBundles.Single().SceneName);
    }

    [Fact]
    public void LocalizedBundleHasAPathOnlyForItsLanguageAndLoadsOnlyInLanguagesItSupports()
    {
        var bundle = new LocalizationAssetBundleData { Name = "texts", Path = "texts_{0}.data", Languages = "DE;FR", IncludeAssets = new[] { "Texts" } };
        Assert.Throws<InvalidOperationException>(() => bundle.GetBundlePath());

        var config = Config();
        config.LocalizationAssetBundles.Add(bundle);
        config.LocalizationAssetBundles.Add(new LocalizationAssetBundleData { Name = "help", Path = "help_{0}.data", Languages = "DE;EN", IncludeAssets = new[] { "Help" } });
        var manager = CreateObject("Managers").AddComponent<AssetsBundlesManager>();
        CreateObject("Localization").AddComponent<LocalizationManager>();
        manager.Initialize(config);

        Assert.Equal("texts_EN.data", bundle.GetBundlePath());
        Assert.False(manager.IsAssetBundleNeedToBeLoaded("texts"));
        Assert.True(manager.IsAssetBundleNeedToBeLoaded("help"));
    }

    private static GameObject CreateObject(string name)
    {
        var gameObject = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        return gameObject;
    }

    /// <summary>
    /// The resources as the first scene holds them, after their Start.
    /// </summary>
    private ResourcesManager CreateResources()
    {
        var managers = CreateObject("Managers");
        managers.AddComponent<LocalizationManager>();
        var resources = managers.AddComponent<ResourcesManager>();
        resources.assetsBundlesManager = managers.AddComponent<AssetsBundlesManager>();
        resources.assetsBundlesManager.AssetBundleLoaded += (sender, e) => loaded.Add(e);
        Engine.Frame();
        Assert.True(resources.IsInitialized);
        return resources;
    }

    private static GameObject LoadOfferView(ResourcesManager resources, PrefabData prefabData)
    {
        var manager = resources.assetsBundlesManager;
        var name = manager.GetAssetBundleNameByUrl(prefabData.aseetBundleUrl, prefabData.aseetBundleVersion);
        var check = new CheckAssetBundleAction(name, resources);
        check.Execute();
        Engine.Run(0.2f);
        Assert.True(check.Finished && check.Error == null, name + ": " + check.Error);

        var request = manager.LoadAssetFromAssetBundleAsync(prefabData.prefabName, name, typeof(GameObject));
        Engine.Frame();
        Assert.True(request.asset != null, prefabData.prefabName + " is not in " + name);
        return (GameObject)request.asset;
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
