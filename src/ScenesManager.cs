using System;
using System.Collections;
using Slots.GameFlow;
using UnityEngine;

/// <summary>
/// Loads the Loading scene, the lobby and the games by name, each after the asset bundles its
/// scene needs. LevelStartLoading is raised before and LevelLoaded after every load; the game
/// model is created at the start of a load when there is none.
/// </summary>
public class ScenesManager : BaseGenericSingleton<ScenesManager>
{
    private const string LOADING_SCENE_NAME = "Loading";

    public event Action LevelStartLoading;
    public event Action LevelLoaded;

    /// <summary>
    /// True from the start of a load until its scene is loaded.
    /// </summary>
    public bool IsLoading { get; private set; }

    public bool IsLobby { get; private set; }

    public bool IsGame { get; private set; }

    /// <summary>
    /// The first scene's managers read the game model in their Start, so it is created here.
    /// </summary>
    protected override void UniqueAwake()
    {
        CreateGameLogic();
    }

    public void LoadLoading()
    {
        StartCoroutine(Load(LOADING_SCENE_NAME, null, false, false));
    }

    /// <summary>
    /// Loads the first lobby of the game flow, through the Loading scene when showLoading is set.
    /// Without force nothing happens while the lobby is already the current scene.
    /// </summary>
    public void LoadLobby(bool showLoading, bool force)
    {
        if (IsLobby && !force)
        {
            return;
        }

        StartCoroutine(LoadLobbyScene(GameContext.GameFlow.Lobbies[0].Scene, showLoading));
    }

    public void LoadGame(Game game)
    {
        var resourcesManager = ResourcesManager.Instance;
        StartCoroutine(Load(game.Scene.Name, () => new LoadAssetBundlesAction(game, resourcesManager), false, true));
    }

    private IEnumerator LoadLobbyScene(Scene scene, bool showLoading)
    {
        if (showLoading)
        {
            yield return StartCoroutine(Load(LOADING_SCENE_NAME, null, false, false));
        }

        var resourcesManager = ResourcesManager.Instance;
        yield return StartCoroutine(Load(scene.Name, () => new LoadAssetBundlesAction(scene, resourcesManager), true, false));
    }

    /// <summary>
    /// The bundles action is built once the load has started, when the bundles manager knows
    /// which bundles are already loaded.
    /// </summary>
    private IEnumerator Load(string sceneName, Func<LoadAssetBundlesAction> createAssetBundlesAction, bool isLobby, bool isGame)
    {
        IsLoading = true;
        IsLobby = false;
        IsGame = false;

        CreateGameLogic();
        OnLevelStartLoading();

        if (createAssetBundlesAction != null)
        {
            var assetBundlesLoaded = false;
            var assetBundlesAction = createAssetBundlesAction();
            assetBundlesAction.NextActions = new ExecutingAction[] { new FunctionalityAction(() => assetBundlesLoaded = true) };
            assetBundlesAction.Execute();

            while (!assetBundlesLoaded)
            {
                yield return null;
            }
        }

        Logger.Log("Load level " + sceneName, "SCENES");
        Application.LoadLevel(sceneName);

        // The new scene's objects start on the next frame.
        yield return null;

        IsLobby = isLobby;
        IsGame = isGame;
        IsLoading = false;

        OnLevelLoaded();
    }

    private static void CreateGameLogic()
    {
        if (GameContext.GameLogic == null)
        {
            GameContext.GameLogic = new GameLogicWrapper();
        }
    }

    private void OnLevelStartLoading()
    {
        var handler = LevelStartLoading;
        if (handler != null)
        {
            handler();
        }
    }

    private void OnLevelLoaded()
    {
        var handler = LevelLoaded;
        if (handler != null)
        {
            handler();
        }
    }
}
