using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Offers;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets an empty engine world with a fresh data folder, and the screen helpers that
/// reach the example's objects by name.
/// </summary>
public abstract class WorldTest : IDisposable
{
    protected readonly string DataPath;

    protected WorldTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
        Engine.DataPath = DataPath;
        Engine.Reset();
        GameContext.GameLogic = null;
        GameContext.GameFlow = null;
        com.unitybridge.android.Bridge.Events.Clear();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        GameContext.GameLogic = null;
        GameContext.GameFlow = null;
        if (Environment.GetEnvironmentVariable("PROGRAM_BRIDGE_SETTINGS") != null)
        {
            Environment.SetEnvironmentVariable("PROGRAM_BRIDGE_SETTINGS", null);
            ForgetBridgeSettings();
        }
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
    }

    /// <summary>
    /// The program's own start, as the host does it.
    /// </summary>
    protected static void Launch()
    {
        Example.Scenes.Register();
        Example.Scenes.BuildFirstScene();
    }

    /// <summary>
    /// The start, then frames until the game scene is loaded and the offers are initialized with
    /// their bundles preloaded.
    /// </summary>
    protected static void StartGame()
    {
        Launch();
        WaitFor(() => ScenesManager.Instance.IsGame && OffersManager.Instance.Initialized
            && OffersManager.Instance.AssetBundles.All(b => !ResourcesManager.Instance.assetsBundlesManager.IsNeedToPreloadAssetBundle(b))
            && RaldanoBridge.Instance.IsSyncDataReady(false, true) && PaymentManager.Instance.IsInitialized, 30f);
    }

    /// <summary>
    /// A new process over the same data folder.
    /// </summary>
    protected static void Restart()
    {
        Engine.Reset();
        GameContext.GameLogic = null;
        GameContext.GameFlow = null;
        StartGame();
    }

    /// <summary>
    /// The native side's settings of the test's own: the shipped bridge.json with another
    /// remote config (the stand-in keeps the settings it read first).
    /// </summary>
    protected void UseAdditionalConfig(string config)
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Program.csproj")))
            dir = dir.Parent;
        var settings = JObject.Parse(File.ReadAllText(Path.Combine(dir.FullName, "stubs", "Bridge", "bridge.json")));
        settings["GetAdditionalConfig"] = JObject.Parse(config);
        var path = Path.Combine(DataPath, "bridge.json");
        File.WriteAllText(path, settings.ToString());
        Environment.SetEnvironmentVariable("PROGRAM_BRIDGE_SETTINGS", path);
        ForgetBridgeSettings();
    }

    private static void ForgetBridgeSettings()
    {
        typeof(com.unitybridge.android.Bridge).GetField("settings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    protected static void WaitFor(Func<bool> condition, float seconds = 20f)
    {
        for (var frames = (int)(seconds * 30); !condition(); frames--)
        {
            Assert.True(frames > 0, "timed out");
            Engine.Frame();
        }
    }

    /// <summary>
    /// The last active object of that name.
    /// </summary>
    protected static GameObject Find(string name)
    {
        return Engine.Objects.LastOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    /// <summary>
    /// The component of the last object of that name, shown or not.
    /// </summary>
    protected static T Get<T>(string name) where T : Component
    {
        return Engine.Objects.Last(go => go.name == name).GetComponent<T>();
    }

    protected static bool IsShown(string name)
    {
        return Find(name) != null;
    }

    protected static bool IsEnabled(string name)
    {
        return Find(name).GetComponent<UIButton>().isEnabled;
    }

    /// <summary>
    /// A frame first, as no one clicks in the frame a button appears.
    /// </summary>
    protected static void Click(string name)
    {
        Engine.Frame();
        Find(name).GetComponent<UIButton>().OnClick();
        Engine.Frame();
    }

    protected static string Label(string name)
    {
        return Find(name).GetComponent<UILabel>().text;
    }

    protected static void Spin()
    {
        Click("SpinButton");
        WaitFor(() => IsEnabled("SpinButton"));
    }

    /// <summary>
    /// Closes each offer of the open queue in turn until the game runs again.
    /// </summary>
    protected static void CloseOffers()
    {
        var popup = Get<AnimatedPopup>("PopupTemplate");
        do
        {
            WaitFor(() => IsShown("CloseButton"));
            var view = popup.view;
            Click("CloseButton");
            WaitFor(() => Time.timeScale == 1f || (popup.view != null && popup.view != view));
        }
        while (Time.timeScale == 0f);
    }

    protected static void Set(object target, params object[] fields)
    {
        Example.Scenes.Set(target, fields);
    }

    /// <summary>
    /// The "result" column of a query on the game's database.
    /// </summary>
    protected static int Scalar(string sql)
    {
        var db = new SQLiteDB();
        db.Open(Path.Combine(Application.persistentDataPath, "data6.db"));
        try
        {
            var query = new SQLiteQuery(db, sql);
            query.Step();
            var result = query.GetInteger("result");
            query.Release();
            return result;
        }
        finally
        {
            db.Close();
        }
    }
}
