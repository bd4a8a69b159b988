/*
 * Tests that run the game the way the host does: launch, the remote config, a restart over the
 * same data, the buy coins button in ads mode, pause, resume, quit and the hybrid reload. Also the
 * visual helpers of the example scenes. Host.Execute sends commands such as pause, resume and
 * quit. Scalar queries the Sessions and Offers tables, which record launches and offers. Settings
 * are changed with UseAdditionalConfig before the start, or on Configuration inside try/finally,
 * so that later tests see the original values.
 */
using System.IO;
using com.unitybridge.android;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Host = Example.Program;

/// <summary>
/// The start as the host runs it: launch, the remote config, a second launch, the buy coins button
/// in ads mode, pause, resume and quit (and the hybrid reload), and the visual helpers of the
/// example's scenes.
/// </summary>
public class StartTests : WorldTest
{
    [Theory]
    [InlineData(null, ApplicationManager.Mode.prch, MinigamesMode.Coins, "purchases_flow")]
    [InlineData("{'mode':'ads','adpart':'100'}", ApplicationManager.Mode.ads, MinigamesMode.AdAndCoins, "ad_flow")]
    public void StartLoadsTheGameRecordsTheLaunchAndTakesTheModeAndAdSplitFromTheRemoteConfig(
        string config, ApplicationManager.Mode mode, MinigamesMode minigamesMode, string flow)
    {
        // The remote config must be in place before the start, which reads it; null leaves the
        // defaults.
        if (config != null)
            UseAdditionalConfig(config);

        StartGame();

        var application = ApplicationManager.Instance;
        Assert.Equal(1, application.LaunchNumber);
        Assert.Equal(1, application.Day);
        // The first launch is launch 1 on day 1, and it reports the day.
        Assert.Contains("SendAF_Event(launch_day_1, )", Bridge.Events);
        // The session row of this launch is still open: ended_at is 0.
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 1 and launch_day = 1 and launch_num = 1 and ended_at = 0"));
        Assert.Equal(mode, application.CurrentMode);
        Assert.Equal(minigamesMode, GameContext.GameLogic.MinigamesMode);
        // This marks the ad split as already rolled; with adpart 100 the roll picks the ad flow,
        // otherwise purchases.
        Assert.Equal(1, PersistenceManager.GetInt("WasAdPartSet", 0));
        Assert.Contains("SendEvent(" + flow + ", 0)", Bridge.Events);
        // A fresh start shows 5000 coins and a bet of 10.
        Assert.Equal("5000", Label("OdometerLabel"));
        Assert.Equal("10", Label("BetLabel"));
        Assert.True(IsEnabled("SpinButton"));
    }

    [Fact]
    public void SecondLaunchOverTheSameDataIsLaunchTwoWithTheFirstRunsGame()
    {
        StartGame();
        // The bet rises to 20 before the spin, so the restart has to bring back a bet that is not
        // the default.
        Click("BetUpButton");
        Spin();
        var logic = GameContext.GameLogic;
        // The spin has been settled once the diamonds equal the spin win plus the cards win.
        WaitFor(() => logic.Diamonds.Value == logic.SpinWin.value + logic.CardsWin.value);
        // A big win may level up: the bonus, saved at once, shows when collected.
        if (IsShown("LevelPopup"))
            Click("CollectButton");
        var saved = new object[] { logic.Coins.Value, logic.Diamonds.Value, logic.CurrentLevel, logic.Bet.Value, logic.FreeSpins };
        // Quit closes the first session; the restart query later checks its ended_at.
        Host.Execute("quit");

        // The game starts again over the same saved data.
        Restart();

        logic = GameContext.GameLogic;
        Assert.Equal(2, ApplicationManager.Instance.LaunchNumber);
        Assert.Equal(saved, new object[] { logic.Coins.Value, logic.Diamonds.Value, logic.CurrentLevel, logic.Bet.Value, logic.FreeSpins });
        Assert.Equal(logic.Coins.Value.ToString(), Label("OdometerLabel"));
        Assert.Equal("20", Label("BetLabel"));
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 1 and ended_at > 0"));
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 2 and launch_num = 2"));
        // The ad split is rolled once per install.
        Assert.Single(Bridge.Events, e => e == "SendEvent(purchases_flow, 0)");
    }

    [Fact]
    public void BuyCoinsInAdsModeShowsTheSyncedGamesAdAndAdMinigamesGrantCoins()
    {
        // An ad part of 0 still uses ads mode, since the mode comes from the config.
        UseAdditionalConfig("{'mode':'ads','adpart':'0'}");
        StartGame();
        // The ad popup shows the synced game's name and splash, so those must be ready first.
        WaitFor(() => RaldanoBridge.Instance.IsSyncDataReady(true, true));
        var coins = GameContext.GameLogic.Coins;
        var value = coins.Value;

        Click("BuyCoinsButton");
        Assert.True(IsShown("AdPopup"));
        Assert.Equal("Sync Game", Label("AdPopupNameLabel"));
        Assert.Same(RaldanoBridge.Instance.LastSyncInfo.splashTexture, Get<UITexture>("AdPopupTexture").mainTexture);
        // The 3450 coins are granted as soon as the ad shows, and the game is not paused while it
        // does.
        Assert.Equal(value + 3450, coins.Value);
        Assert.Equal(1f, Time.timeScale);
        // Once: a click while the ad shows grants nothing.
        Click("BuyCoinsButton");
        Assert.Equal(value + 3450, coins.Value);

        Click("AdPopupLaunchButton");
        Assert.False(IsShown("AdPopup"));
        Assert.Contains("LaunchSync()", Bridge.Events);

        // Setting the mode to Ad grants 10000 coins at once; the odometer only catches up over the
        // following frames.
        GameContext.GameLogic.MinigamesMode = MinigamesMode.Ad;
        Assert.Equal(value + 3450 + 10000, coins.Value);
        WaitFor(() => Label("OdometerLabel") == coins.Value.ToString());
    }

    [Fact]
    public void ResumeAfterAPauseShowsTheUnpauseOffersAndQuitEndsTheSession()
    {
        StartGame();
        // A resume without a pause does nothing.
        Host.Execute("resume");
        Assert.Equal(1f, Time.timeScale);

        Host.Execute("pause");
        Host.Execute("resume");
        // After a real pause, resume stops time, because the unpause offers are showing.
        Assert.Equal(0f, Time.timeScale);
        CloseOffers();
        // Every offer logged so far is at location 1, and at least one has a user_action of 0.
        Assert.Equal(0, Scalar("select count(*) as result from Offers where location_id != 1"));
        Assert.True(Scalar("select count(*) as result from Offers where user_action = 0") > 0);

        Host.Execute("quit");
        Assert.True(Engine.HasQuit);
        // The closed session stores its duration as ended_at minus started_at.
        Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 1 and ended_at > 0 and duration = ended_at - started_at"));
    }

    [Fact]
    public void HybridResumeAfterTheDataChangedReloadsTheLobbyAndAPauseQuitsWhenAllowed()
    {
        var configuration = Configuration.Instance;
        var gameType = configuration.gameType;
        // The game type is restored in finally, so a failing assertion cannot leave the hybrid
        // type set.
        configuration.gameType = GameType.Hybrid;
        try
        {
            StartGame();
            Assert.Contains("SendEvent(hybrid_app_installed_count_1, value: 1, 0)", Bridge.Events);
            var logic = GameContext.GameLogic;
            // A purchase or an ad keeps the app from quitting on pause.
            ApplicationManager.Instance.CanQuitOnPause = false;

            Host.Execute("pause");
            Assert.False(Engine.HasQuit);
            // While the app is paused, the saved coins are changed on disk, as if another app had
            // written the data.
            var file = Path.Combine(DataPath, "PlayerPrefs.json");
            var prefs = JObject.Parse(File.ReadAllText(file));
            prefs["Coins"] = "123456";
            File.WriteAllText(file, prefs.ToString());
            Host.Execute("resume");

            // On resume, the changed data leads to a new GameLogic that reads 123456 coins, and
            // the lobby is reloaded.
            Assert.NotSame(logic, GameContext.GameLogic);
            Assert.Equal(123456, GameContext.GameLogic.Coins.Value);
            WaitFor(() => ScenesManager.Instance.IsLobby);
            Assert.True(IsShown("LobbyLabel"));
            Assert.Equal(1f, Time.timeScale);
            // No offers are logged on this resume.
            Assert.Equal(0, Scalar("select count(*) as result from Offers"));

            ApplicationManager.Instance.CanQuitOnPause = true;
            // Now that quitting is allowed, a pause quits and closes the session.
            Host.Execute("pause");
            Assert.True(Engine.HasQuit);
            Assert.Equal(1, Scalar("select count(*) as result from Sessions where id = 1 and ended_at > 0"));
        }
        finally
        {
            configuration.gameType = gameType;
        }
    }

    // ---- The visual helpers ----

    [Fact]
    public void FillsOffsetAndPanelClipsFollowTheirAnimatedFields()
    {
        StartGame();
        var wide = Get<UIPanel>("WinLine");
        var high = Get<UIPanel>("FreeSpinsBanner");
        // Both panels start from the same region, so any change shows what the animated component
        // wrote.
        wide.baseClipRegion = high.baseClipRegion = new Vector4(1, 2, 3, 4);

        Get<AnimatedFillSprite>("SpinButtonGlow").fillAmount = 0.25f;
        Get<AnimatedFillTexture>("GiftTimeFill").fillAmount = 0.75f;
        var offset = Get<AnimatedOffset>("ReelsShine");
        offset.offsetX = 0.5f;
        offset.offsetY = -0.25f;
        Get<AnimatedPanelClip>("WinLine").clipX = 50f;
        Get<AnimatedPanelClipY>("FreeSpinsBanner").clipY = 60f;
        // One frame copies the animated fields into the sprite, the texture, the material and the
        // panels.
        Engine.Frame();

        Assert.Equal(0.25f, Get<UISprite>("SpinButtonGlow").fillAmount);
        Assert.Equal(0.75f, Get<UITexture>("GiftTimeFill").fillAmount);
        Assert.Equal(new Vector2(0.5f, -0.25f), offset.material.mainTextureOffset);
        // clipX replaces the third component (3 becomes 50) and clipY the fourth (4 becomes 60);
        // the rest is kept.
        Assert.Equal(new Vector4(1, 2, 50, 4), wide.baseClipRegion);
        Assert.Equal(new Vector4(1, 2, 3, 60), high.baseClipRegion);
    }

    [Fact]
    public void ApplicationNameLabelsNameTheGameOnTheLoadingAndLobbyScreens()
    {
        StartGame();

        // With both flags true, the lobby goes through the Loading scene, so both name labels
        // appear.
        ScenesManager.Instance.LoadLobby(true, true);
        WaitFor(() => IsShown("LoadingLabel"));
        // One more frame lets the label fill in its text after the scene shows.
        Engine.Frame();
        Assert.Equal("Slots is loading", Label("LoadingLabel"));
        WaitFor(() => ScenesManager.Instance.IsLobby);
        Assert.Equal("SLOTS lobby", Label("LobbyLabel"));
    }

    [Fact]
    public void RunningLineScrollsTheNextLevelAfterIdleInPlaceOfTheDiamondsLabel()
    {
        StartGame();
        var diamonds = Get<UILabel>("DiamondsLabel");
        var line = Get<UILabel>("RunningLineLabel");
        var position = Get<Transform>("RunningLine");
        Assert.True(diamonds.enabled);
        Assert.False(line.enabled);

        // This waits up to 12 s of idle time for the running line to take over from the diamonds
        // label.
        WaitFor(() => line.enabled, 12f);
        Assert.False(diamonds.enabled);
        Assert.Equal("Next Level at [ffd000]10[-] Diamonds", line.text);
        var x = position.localPosition.x;
        Engine.Frame();
        // After one frame the line has moved left.
        Assert.True(position.localPosition.x < x);

        // A pass takes twice the padded width at its speed: 2 x 110 / 200 s.
        Engine.Run(1.2f);
        Assert.True(diamonds.enabled);
        Assert.Equal(-110f, position.localPosition.x, 3);
    }

    [Fact]
    public void SpinButtonPressStopsItsIdleAnimationAndParticles()
    {
        StartGame();
        var controller = Get<SpinButtonController>("SpinButtonController");
        var particles = Get<ParticleSystem>("SpinButtonParticles");
        Assert.True(particles.enableEmission);

        Click("SpinButton");

        // The press stops the particles and disables the button until the spin allows another
        // press.
        Assert.False(particles.enableEmission);
        Assert.False(controller.IsButtonEnable);
        WaitFor(() => controller.IsButtonEnable);
    }

    [Fact]
    public void DoublerButtonPulsesWhileEnabledAndRestsGreyedWhenNot()
    {
        StartGame();
        var doubler = Get<Transform>("DoublerButton");
        var label = Get<UILabel>("DoublerLabel");
        var button = Get<UIButton>("DoublerButton");
        Engine.Run(0.2f);
        // Before any win the doubler is disabled, at normal scale, with its label in the disabled
        // colour.
        Assert.False(button.isEnabled);
        Assert.Equal(Vector3.one, doubler.localScale);
        Assert.Equal(button.disabledColor, label.color);

        // This spins until a win enables the doubler, and gives up after 150 spins.
        for (var spins = 0; !button.isEnabled; spins++)
        {
            Assert.True(spins < 150, "no win");
            Spin();
        }
        Engine.Run(0.5f);
        // While enabled, the button pulses between its normal scale and 1.1.
        Assert.True(doubler.localScale.x > 1f && doubler.localScale.x <= 1.1f);
        Assert.Equal(button.defaultColor, label.color);

        // A new spin disables the doubler and puts its scale back to one.
        Click("SpinButton");
        Assert.False(button.isEnabled);
        Assert.Equal(Vector3.one, doubler.localScale);
    }
}
