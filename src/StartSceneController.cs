/*
 * Boot object for the first scene: it keeps the screen awake, then waits for a hybrid
 * configuration (hybrid builds only), resource initialization and any scene load, staying alive
 * across scene changes. It then records a first-launch event, opens the lobby or the first normal
 * game, destroys itself and enters the app-launch offer location. In test mode it destroys itself
 * in Awake, and Start does not run.
 */
using System.Collections;
using Slots.GameFlow;
using UnityEngine;

public class StartSceneController : MonoBehaviour
{
    private ResourcesManager resourcesManager;
    private ScenesManager scenesManager;

    protected void Awake()
    {
        Screen.sleepTimeout = (int)SleepTimeout.NeverSleep;

        if (RaldanoBridge.IsTestMode())
        {
            DestroyImmediate(gameObject);
            return;
        }
    }

    protected IEnumerator Start()
    {
        scenesManager = ScenesManager.Instance;
        resourcesManager = ResourcesManager.Instance;

        // Kept alive so this coroutine continues after LoadLoading replaces the scene.
        DontDestroyOnLoad(gameObject);

        yield return null;

        scenesManager.LoadLoading();

        if (Configuration.Instance.gameType == GameType.Hybrid)
        {
            while (!RaldanoBridge.IsHybridConfigurationReady())
            {
                yield return null;
            }
        }

        while (!resourcesManager.IsInitialized)
        {
            yield return null;
        }

        while (scenesManager.IsLoading)
        {
            yield return null;
        }

        SendEvent();
        Load();

        // Destroy takes effect at the end of the frame, so the offers call below still runs.
        Destroy(gameObject);

        Offers.OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Applauch, 0);
    }

    private void Load()
    {
        var raldanoBridge = RaldanoBridge.Instance;
        var scenesManager = ScenesManager.Instance;

        if (!raldanoBridge.IsSlotMode())
        {
            scenesManager.LoadLobby(false, false);
            return;
        }

        var gameFlow = GameContext.GameFlow;

        // Loads the first game whose portal type is Normal. If none matches, no scene is loaded
        // here.
        foreach (var game in gameFlow.Games)
        {
            if (game.PortalType == GameFlow.PortalType.Normal)
            {
                scenesManager.LoadGame(game);
                break;
            }
        }
    }

    private void SendEvent()
    {
        if (Configuration.Instance.gameType == GameType.Hybrid)
        {
            var packageName = RaldanoBridge.GetPackageName();
            var gameWasStartedKey = string.Format("GameWasStarted{0}", packageName);
            // The flag is keyed by package, so each hybrid package reports its first launch once.
            // GamesCount has no package in its key and grows by one per package, so the second
            // package's first launch sends count 2.
            var gameWasStarted = PersistenceManager.GetInt(gameWasStartedKey, 0);

            if (gameWasStarted == 0)
            {
                var gamesCountKey = "GamesCount";
                var gamesCount = PersistenceManager.GetInt(gamesCountKey, 0);
                gamesCount++;

                RaldanoBridge.SendEventFormat("hybrid_app_installed_count_{0}, value: {1}", gamesCount, ApplicationManager.Instance.Day);

                PersistenceManager.SetInt(gamesCountKey, gamesCount);
                PersistenceManager.SetInt(gameWasStartedKey, 1);
                PersistenceManager.Save();
            }
        }
    }
}
