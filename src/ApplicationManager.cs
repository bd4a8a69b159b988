/*
 * Tracks the application's lifecycle and picks its run mode from a remote config. UniqueAwake
 * bumps the stored launch count, loads or records the first launch date, saves, and sends a
 * launch_day event. Start then marks the session active and waits, one frame at a time, for
 * RaldanoBridge to be ready before reading its additional config to set CurrentMode and the
 * minigames mode. The SessionStatus setter raises SessionStart or SessionEnd only when the value
 * actually changes. Pause handling branches on Configuration.gameType: Hybrid games may quit or
 * reload the lobby, and other games enter the Unpause offer location on resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Offers;
using UnityEngine;
using Random = UnityEngine.Random;

public class ApplicationManager : BaseGenericSingleton<ApplicationManager>
{
    /// <summary>
    /// Each value matches a "mode" string read in SetMode; CurrentMode stays prch (the zero value)
    /// unless the config says "ads".
    /// </summary>
    public enum Mode
    {   
        prch,
        ads,
    }

    public Mode CurrentMode { get; private set; }

    /// <summary>
    /// Set when a pause arrives, so resume handling runs only after a pause was seen; a resume with
    /// no recorded pause does nothing.
    /// </summary>
    private bool isPaused;
    /// <summary>
    /// Counts elapsed whole 24-hour spans, not calendar days, starting at 1: a launch 23 hours ago
    /// gives Days 0 and Day 1, and one 36 hours ago gives Days 1 and Day 2.
    /// </summary>
    public int Day { get { return (DateTime.UtcNow - LaunchDay).Days + 1; } }
    public DateTime LaunchDay { get; private set; }
    public int LaunchNumber { get; set; }
    public bool CanQuitOnPause { get; set; }

    private bool sessionStatus;

    public event Action SessionEnd;
    public event Action SessionStart;

    /// <summary>
    /// Setting the same value twice raises nothing, so repeated assignments of true fire
    /// SessionStart once.
    /// </summary>
    public bool SessionStatus
    {
        get
        {
            return sessionStatus;
        }

        set
        {
            if (sessionStatus != value)
            {
                sessionStatus = value;

                if (sessionStatus)
                {
                    OnSessionStart();
                }
                else
                {
                    OnSessionEnd();
                }
            }
        }
    }

    private void OnApplicationPauseDefault(bool pause)
    {
        if (pause)
        {
            isPaused = true;
        }
        else
        {
            if (isPaused)
            {
                isPaused = false;

                OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Unpause, 0);
            }
        }
    }

    private void OnApplicationPauseHybrid(bool pause)
    {
        if (pause)
        {
            isPaused = true;
            // UniqueAwake sets this to true, so a Hybrid game quits on pause unless other code
            // clears it first.
            if (CanQuitOnPause)
            {
                Quit();
            }
        }
        else
        {
            if (isPaused)
            {
                isPaused = false;

                // When RefreshData returns true, GameContext.GameLogic is cleared before the lobby
                // is reloaded; otherwise resume behaves like the default path.
                if (PersistenceManager.RefreshData())
                {
                    GameContext.GameLogic = null;
                    ScenesManager.Instance.LoadLobby (true, true);
                }
                else
                {
                    OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.Unpause, 0);
                }
            }
        }
    }

    protected void OnApplicationPause(bool pause)
    {
        if (Configuration.Instance.gameType == GameType.Hybrid)
        {
            OnApplicationPauseHybrid(pause);
        }
        else
        {
            OnApplicationPauseDefault(pause);
        }
    }

    protected void OnApplicationQuit()
    {
        // Raises SessionEnd only if the session was still marked active.
        SessionStatus = false;
    }

    protected IEnumerator Start()
    {
        // SessionStart fires before the bridge is ready, so its handlers cannot rely on the
        // config-driven mode being set yet.
        SessionStatus = true;

        while (!RaldanoBridge.IsComponentReady())
        {
            yield return null;
        }

        SetApplicationMode();
    }

    public void Quit()
    {
        Application.Quit();
    }

    protected override void UniqueAwake()
    {
        base.UniqueAwake();
        Application.runInBackground = true;
        CanQuitOnPause = true;
        // Launch number and launch day must be set before Save persists them and before Day is
        // read for the event name; on a first launch the event is launch_day_1.
        InitializeLaunchNumber();
        InitializeLaunchDay();
        PersistenceManager.Save();
        RaldanoBridge.SendAfEvent(string.Format("launch_day_{0}", Day), string.Empty);
    }

    private void InitializeLaunchDay()
    {
        var now = DateTime.UtcNow;
        DateTime parsedDate;
        
        string previousLaunchDateStr = PersistenceManager.GetString("LaunchDay", string.Empty);
        // An empty stored value means a first launch, so the current time is stored in invariant
        // format. A stored value that fails to parse falls back to now without being overwritten,
        // so Day counts from this launch.
        if (previousLaunchDateStr == string.Empty)
        {
            parsedDate = now;
            var newLaunchDateStr = now.ToString(CultureInfo.InvariantCulture);
            PersistenceManager.SetString("LaunchDay", newLaunchDateStr);
        }
        else
        {
            if (!DateTime.TryParse(previousLaunchDateStr, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDate))
            {
                parsedDate = now;
            }
        }

        LaunchDay = parsedDate;
    }

    private void InitializeLaunchNumber()
    {
        var currentLaunchNumber = PersistenceManager.GetInt("LaunchNumber", 0);
        // A missing key reads as 0, so the first launch stores and reports 1.
        currentLaunchNumber++;
        PersistenceManager.SetInt("LaunchNumber", currentLaunchNumber);
        LaunchNumber = currentLaunchNumber;
    }

    private void OnSessionEnd()
    {
        var handler = SessionEnd;
        if (handler != null)
        {
            handler();
        }
    }

    private void OnSessionStart()
    {
        var handler = SessionStart;
        if (handler != null)
        {
            handler();
        }
    }

    private void SetAdPart(Dictionary<string, string> config)
    {
        // Runs once per install, guarded by the WasAdPartSet flag that is saved at the end
        // whatever the roll gave. Later launches leave MinigamesMode untouched here.
        if (PersistenceManager.GetInt("WasAdPartSet", 0) == 0)
        {
            string val;
            var adPart = 0;
            if (config.TryGetValue("adpart", out val))
            {
                if (!int.TryParse(val, out adPart))
                {
                    adPart = 0;
                }
            }

            // adpart is a percentage: with "30", Random.Range(0, 100) falls below 30 about 30% of
            // the time and picks AdAndCoins. A missing, non-numeric or zero value always gives
            // Coins.
            if (adPart != 0 && Random.Range(0f, 100f) < adPart)
            {
                GameContext.GameLogic.MinigamesMode = MinigamesMode.AdAndCoins;
                RaldanoBridge.SendEvent("ad_flow");
            }
            else
            {
                GameContext.GameLogic.MinigamesMode = MinigamesMode.Coins;
                RaldanoBridge.SendEvent("purchases_flow");
            }

            PersistenceManager.SetInt("WasAdPartSet", 1);
            PersistenceManager.Save();
        }
    }

    private void SetApplicationMode()
    {
        string additionalConfig = RaldanoBridge.GetAdditionalConfig();

        // With no config the game falls back to Coins on every such launch and leaves WasAdPartSet
        // unset, so a later launch that does get a config can still roll adpart.
        if (!String.IsNullOrEmpty(additionalConfig))
        {
            JSONSerializer serializer = new JSONSerializer();
            var config = serializer.Deserialize<Dictionary<string, string>>(additionalConfig);
            
            SetMode(config);
            SetAdPart(config);
        }
        else
        {
            GameContext.GameLogic.MinigamesMode = MinigamesMode.Coins;
            RaldanoBridge.SendEvent("purchases_flow");
            RaldanoBridge.SendEvent("Failed to GetAdditionalConfig");
        }
    }

    /// <summary>
    /// A missing or unrecognised "mode" leaves CurrentMode unchanged.
    /// </summary>
    private void SetMode(Dictionary<string, string> config)
    {
        string mode;
        if (config.TryGetValue("mode", out mode))
        {
            switch (mode)
            {
                case "prch":
                    CurrentMode = Mode.prch;
                    break;
                case "ads":
                    CurrentMode = Mode.ads;
                    break;
            }
        }
    }
}
