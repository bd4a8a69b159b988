using System;
using System.Linq;
using GameLogic;
using Offers;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's jobs on the slot screen as the program joins them (spin, out of coins, dramatic spin
/// and free spins, bet, level-up, gift coins, doubler), and the rules of GameManager and
/// GameFeeAsync.
/// </summary>
public class GameTests : WorldTest
{
    // ---- The jobs, through the game scene ----

    [Fact]
    public void SpinTakesTheBetStopsOnTheResultAndAddsTheWin()
    {
        var slots = BuildGame();
        var logic = GameContext.GameLogic;
        var finished = 0;
        logic.SpinFinished += () => finished++;

        for (var spins = 1; logic.Coins.CurrentWin == 0; spins++)
        {
            Assert.True(spins < 150, "no win");
            var coins = logic.Coins.Value;
            var diamonds = logic.Diamonds.Value;
            var bet = logic.FreeSpins > 0 ? 0 : logic.Bet.Value;
            Click("SpinButton");
            Assert.False(IsEnabled("SpinButton"));
            Assert.Equal((coins - bet).ToString(), Label("OdometerLabel"));

            WaitFor(() => IsEnabled("SpinButton"));
            Assert.Equal(spins, finished);
            AssertReelsShowTheModel(slots);
            Assert.Equal(logic.Coins.CurrentWin.ToString(), Label("WinLabel"));
            Assert.Equal(coins - bet + logic.Coins.CurrentWin, logic.Coins.Value);
            WaitFor(() => logic.Diamonds.Value == diamonds + logic.SpinWin.value + logic.CardsWin.value);
            Assert.StartsWith(logic.Diamonds.Value + " ", Label("DiamondsLabel"));
        }

        WaitFor(() => Label("OdometerLabel") == logic.Coins.Value.ToString());
    }

    [Fact]
    public void SpinWithoutCoinsForTheBetOpensTheOutOfCoinsOffersAndTakesNothing()
    {
        PersistenceManager.SetString("Coins", "5");
        var slots = BuildGame();
        var reels = slots.columns.Select(column => column.GetVisibleCardByIndex(1)).ToArray();

        Click("SpinButton");

        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(5, GameContext.GameLogic.Coins.Value);
        Assert.True(IsEnabled("SpinButton"));
        Assert.Equal(reels, slots.columns.Select(column => column.GetVisibleCardByIndex(1)).ToArray());
    }

    [Fact]
    public void TwoScattersSpinTheLaterColumnsDramaticallyAndFreeSpinsTakeNoBet()
    {
        PersistenceManager.SetInt("FreeSpins", 1);
        var slots = BuildGame();
        var logic = GameContext.GameLogic;
        Assert.True(IsShown("FreeSpinBackground"));
        Assert.False(IsShown("NormalBackground"));

        var coins = logic.Coins.Value;
        Spin();
        Assert.Equal(coins + logic.Coins.CurrentWin, logic.Coins.Value);

        // Spins until the second scatter lands before the last column.
        for (var spins = 0; ; spins++)
        {
            Assert.True(spins < 150, "no dramatic spin");
            Assert.Equal(logic.FreeSpins > 0, IsShown("FreeSpinBackground"));
            var log = Logger.GetText().Length;
            Spin();
            var drumRoll = Logger.GetText().Substring(log).Contains("Play sound " + Constants.Audio.FX_REEL_STOP_DRUM_ROLL);
            var scatterColumns = logic.Columns.Select((column, i) => column.ContainsScatter ? i : -1).Where(i => i >= 0).ToArray();
            Assert.Equal(scatterColumns.Length >= 2 && scatterColumns[1] < 4, drumRoll);
            if (drumRoll)
                break;
        }
        AssertReelsShowTheModel(slots);
    }

    [Fact]
    public void BetStepsUpAndDownWithinTheLevelsMaxBet()
    {
        BuildGame();
        Assert.Equal("10", Label("BetLabel"));
        Assert.False(IsEnabled("BetDownButton"));

        foreach (var bet in new[] { "20", "30", "50", "100" })
        {
            Click("BetUpButton");
            Assert.Equal(bet, Label("BetLabel"));
        }
        Assert.False(IsEnabled("BetUpButton"));
        Assert.Equal(100, GameContext.GameLogic.MaxBet);

        Click("BetUpButton");
        Assert.Equal("100", Label("BetLabel"));
        Click("BetDownButton");
        Assert.Equal("50", Label("BetLabel"));
        Assert.True(IsEnabled("BetUpButton"));
        Assert.True(IsEnabled("BetDownButton"));
    }

    [Fact]
    public void LevelUpShowsThePopupWhoseCollectAddsTheBonus()
    {
        BuildGame();
        var logic = GameContext.GameLogic;
        for (var i = 0; i < 4; i++)
            Click("BetUpButton");

        for (var spins = 0; !IsShown("LevelPopup"); spins++)
        {
            Assert.True(spins < 2);
            Spin();
        }

        Assert.Equal(logic.CurrentLevel.ToString(), Label("LevelPopupLevelLabel"));
        Assert.Equal(logic.CurrentLevel.ToString(), Label("LevelLabel"));
        Assert.Equal(logic.CurrentLevel, PersistenceManager.GetInt("LevepPopupWasShown", 0));
        var bonus = logic.Diamonds.NextLevelBonus.Sum(record => record.value);
        Assert.Equal(bonus.ToString(), Label("BonusLabel"));
        Assert.True(IsEnabled("BetUpButton"));
        Assert.True(logic.MaxBet > 100);

        var coins = logic.Coins.Value;
        Click("CollectButton");
        Assert.False(IsShown("LevelPopup"));
        Assert.Equal(coins + bonus, logic.Coins.Value);
        WaitFor(() => Label("OdometerLabel") == logic.Coins.Value.ToString());
    }

    [Fact]
    public void GiftCoinsAreDueAtFirstAndTakenOnce()
    {
        BuildGame();
        var coins = GameContext.GameLogic.Coins;
        var value = coins.Value;
        Assert.Equal("00:00:00", Label("GiftTimeLabel"));

        Click("GiftButton");
        Assert.Equal(value + 1000, coins.Value);
        Assert.Equal("1,000", Label("GiftLabel"));
        Assert.Equal("00:10:00", Label("GiftTimeLabel"));

        Click("GiftButton");
        Assert.Equal(value + 1000, coins.Value);
        // The GiftCoins offers open after the coins animation.
        WaitFor(() => IsShown("CloseButton"));
        Click("CloseButton");
        WaitFor(() => Label("OdometerLabel") == coins.Value.ToString());
    }

    [Fact]
    public void DoublerDoublesOrLosesTheWin()
    {
        BuildGame();
        var logic = GameContext.GameLogic;
        bool won = false, lost = false;
        for (var rounds = 0; !(won && lost); rounds++)
        {
            Assert.True(rounds < 30);
            for (var spins = 0; logic.Coins.CurrentWin == 0 || !IsEnabled("DoublerButton"); spins++)
            {
                Assert.True(spins < 150, "no win");
                Spin();
            }

            var stake = logic.Coins.CurrentWin;
            var coins = logic.Coins.Value;
            Click("DoublerButton");
            Assert.False(IsEnabled("DoublerButton"));
            if (Label("WinLabel") == (2 * stake).ToString())
            {
                won = true;
                Assert.Equal(coins + stake, logic.Coins.Value);
            }
            else
            {
                lost = true;
                Assert.Equal("0", Label("WinLabel"));
                Assert.Equal(coins - stake, logic.Coins.Value);
                // DoublerLost offers the stake back for a video.
                WaitFor(() => IsShown("Title2Label"));
                Assert.Equal(string.Format("Return {0} coins", stake), Label("Title2Label"));
                Click("CloseButton");
                WaitFor(() => Time.timeScale == 1f);
            }
        }
    }

    // ---- GameManager and GameFeeAsync ----

    [Fact]
    public void SpinsPayLinesInBetMultiplesEarnExperienceAndStartFreeSpins()
    {
        var manager = new GameManager();
        manager.addCoins(1000000);
        bool freeSpinsStarted = false, freeSpinTaken = false, levelUp = false;
        for (var i = 0; i < 3000; i++)
        {
            long coins = manager.getCoins(), exp = manager.getExp(), bet = manager.getBetValue();
            var freeSpins = manager.getFreeSpins();
            var level = manager.getCurrentLevel();
            Assert.True(manager.spin());

            var reels = manager.getReels();
            Assert.Equal(GameManager.COLUMNS, reels.Length);
            Assert.All(reels, column => Assert.Equal(GameManager.ROWS, column.Length));
            Assert.Equal(freeSpins > 0 ? 0 : bet, manager.getLastBet());
            freeSpinTaken |= freeSpins > 0;
            Assert.All(manager.getWins(), win => Assert.Contains(win.value / bet, new long[] { 3, 8, 40 }));
            Assert.Equal(manager.getWins().Sum(win => win.value), manager.getCurrentWin());
            var winCells = manager.getCardsWin().cells.Count(cell => cell.win);
            Assert.Equal(manager.getCurrentWin() > 0, winCells >= 3);
            Assert.Equal(15, manager.getCardsWin().cells.Length);
            Assert.Equal(manager.getBetLevel() * winCells, manager.getCardsWin().value);
            Assert.Equal(exp + manager.getBetLevel() * (1 + winCells), manager.getExp());

            var scatters = reels.Sum(column => column.Count(card => card == Constants.SCATTER_VALUE));
            Assert.Equal(freeSpins - (freeSpins > 0 ? 1 : 0) + (scatters >= 3 ? 5 : 0), manager.getFreeSpins());
            freeSpinsStarted |= scatters >= 3;

            Assert.Equal(manager.getCurrentLevel() > level, manager.is_move_to_next_level());
            var bonus = manager.is_move_to_next_level() ? manager.getBonus().Sum(record => record.value) : 0;
            levelUp |= bonus > 0;
            Assert.Equal(coins - manager.getLastBet() + manager.getCurrentWin() + bonus, manager.getCoins());
            if (manager.is_allow_NextBetLevel())
                manager.setNextBetLevel();
        }
        Assert.True(freeSpinsStarted && freeSpinTaken && levelUp);
    }

    [Fact]
    public void SpinWithoutCoinsForTheBetChangesNothing()
    {
        var manager = new GameManager();
        manager.addCoins(5 - manager.getCoins());
        var reels = manager.getReels();

        Assert.False(manager.spin());
        Assert.Equal(5, manager.getCoins());
        Assert.Equal(0, manager.getExp());
        Assert.Same(reels, manager.getReels());
    }

    [Theory]
    [InlineData(0, 0, 5)]
    [InlineData(9, 0, 5)]
    [InlineData(10, 1, 6)]
    [InlineData(59, 1, 6)]
    [InlineData(60, 2, 7)]
    [InlineData(4110, 6, 10)]
    [InlineData(6610, 7, 10)]
    public void LevelsAndMaxBetsComeFromTheExperienceTable(long exp, int level, int maxBetLevel)
    {
        var table = new GameExpTable();
        Assert.Equal(level, table.getLevelOfExp(exp));
        Assert.Equal(maxBetLevel, table.getMaxBetLevelOfLevel(level));
        Assert.True(exp >= table.getEdgeExpOfLevel(level) && exp < table.getEdgeExpOfLevel(level) + table.getExpOfLevel(level));
    }

    [Fact]
    public void GiftIsTakenOnceAndComesDueAfterItsTimeEvenAcrossLaunches()
    {
        var manager = new GameManager();
        Assert.True(manager.isGiftCoins());
        Assert.Equal(1000, manager.takeGiftCoins());
        Assert.Equal(0, manager.takeGiftCoins());
        Assert.Equal(5000 + 1000, manager.getCoins());
        Assert.Equal(600, manager.getGiftTimeSec());

        Engine.Run(300);
        Assert.Equal("00:05:00", manager.getGiftTimeStr());
        manager.save();

        // The next launch reads the time left back; it runs only while the game does.
        Engine.Reset();
        manager = new GameManager();
        Assert.Equal(6000, manager.getCoins());
        Assert.Equal(300, manager.getGiftTimeSec());
        Engine.Run(299);
        Assert.False(manager.isGiftCoins());
        Engine.Run(1);
        Assert.True(manager.isGiftCoins());
        Assert.Equal("00:00:00", manager.getGiftTimeStr());
    }

    [Fact]
    public void SavedGameIsReadBackAtTheNextLaunch()
    {
        var manager = new GameManager();
        manager.addCoins(1000000);
        manager.setNextBetLevel();
        while (manager.getFreeSpins() == 0)
            manager.spin();
        manager.save();

        Engine.Reset();
        var next = new GameManager();
        Assert.Equal(manager.getCoins(), next.getCoins());
        Assert.Equal(manager.getExp(), next.getExp());
        Assert.Equal(manager.getCurrentLevel(), next.getCurrentLevel());
        Assert.Equal(2, next.getBetLevel());
        Assert.Equal(manager.getFreeSpins(), next.getFreeSpins());
    }

    [Fact]
    public void FeeShowsEachOperationOnlyWhenItStops()
    {
        var manager = new GameManager();
        var fee = new GameFeeAsync(manager);
        Assert.Equal(0, fee.startCoins(0));
        var first = fee.startCoins(100);
        var second = fee.startCoins(-30);
        Assert.True(first > 0 && second > 0 && first != second);
        Assert.Equal(5000, fee.getCoins());

        fee.stop(second);
        Assert.Equal(4970, fee.getCoins());
        fee.stop(second);
        fee.stop(0);
        Assert.Equal(4970, fee.getCoins());
        fee.stop(first);
        Assert.Equal(5070, fee.getCoins());
    }

    [Fact]
    public void FeeCatchesUpWithTheSpinsBetWinAndExperienceButNotTheLevelBonus()
    {
        var manager = new GameManager();
        var fee = new GameFeeAsync(manager);
        bool won = false, levelUp = false;
        long bonus = 0;
        for (var spins = 0; !(won && levelUp); spins++)
        {
            Assert.True(spins < 200);
            manager.spin();
            Assert.Equal(-manager.getLastBet(), Shown(fee, fee.getCoins, fee.startCoinsLoss()));
            var win = fee.startCoinsWin();
            Assert.Equal(manager.getCurrentWin() > 0, win > 0);
            Assert.Equal(manager.getCurrentWin(), Shown(fee, fee.getCoins, win));
            Assert.Equal(manager.getSpinWin().value, Shown(fee, fee.getExp, fee.startExpSpin()));
            Assert.Equal(manager.getCardsWin().value, Shown(fee, fee.getExp, fee.startExpDiamond()));

            Assert.Equal(manager.getExp(), fee.getExp());
            Assert.Equal(manager.getCurrentLevel(), fee.getLevel());
            var exp = manager.exp;
            var level = fee.getLevel();
            Assert.Equal((double)(fee.getExp() - exp.getEdgeExpOfLevel(level)) / exp.getExpOfLevel(level), fee.getPartLevel());
            Assert.InRange(fee.getPartLevel(), 0.0, 1.0);

            won |= win > 0;
            levelUp |= manager.is_move_to_next_level();
            if (manager.is_move_to_next_level())
                bonus += manager.getBonus().Sum(record => record.value);
        }
        Assert.Equal(manager.getCoins() - bonus, fee.getCoins());
    }

    /// <summary>
    /// What stopping the operation adds to the shown value.
    /// </summary>
    private static long Shown(GameFeeAsync fee, Func<long> value, int id)
    {
        var before = value();
        fee.stop(id);
        return value() - before;
    }

    // ---- The game scene ----

    private static void Spin()
    {
        Click("SpinButton");
        WaitFor(() => IsEnabled("SpinButton"));
    }

    private static void AssertReelsShowTheModel(SlotsController slots)
    {
        var columns = GameContext.GameLogic.Columns;
        for (var col = 0; col < columns.Length; col++)
        {
            for (var row = 0; row < columns[col].Rows.Length; row++)
                Assert.Equal(columns[col].Rows[row], slots.columns[col].GetVisibleCardByIndex(row).Key);
        }
    }

    /// <summary>
    /// The first scene's managers and the game scene, with their serialized fields set as the
    /// scenes would set them; returns the reels. A later issue's scene builders replace this.
    /// </summary>
    private static SlotsController BuildGame()
    {
        Engine.RegisterScene("Loading", () => { });
        Engine.RegisterScene("Lobby", () => { });
        GameContext.GameLogic = new GameLogicWrapper();
        var root = new GameObject { name = "Managers" };
        UnityEngine.Object.DontDestroyOnLoad(root);
        Add<LocalizationManager>(root, "LocalizationManager");
        Add<ApplicationManager>(root, "ApplicationManager");
        Add<PaymentManager>(root, "PaymentManager");
        Add<ScenesManager>(root, "ScenesManager");
        var resources = Add<ResourcesManager>(root, "ResourcesManager");
        resources.assetsBundlesManager = resources.gameObject.AddComponent<AssetsBundlesManager>();
        var bridge = Add<RaldanoBridge>(root, "RaldanoBridge");
        bridge.defaultTexture = new Texture2D();
        bridge.defaultSplash = new Texture2D();
        Add<MinigamesManager>(root, "MinigamesManager");
        var timer = Add<TimerView>(root, "TimerIcon");
        Set(timer, "button", timer.gameObject.AddComponent<UIButton>(), "timeLabel", timer.gameObject.AddComponent<UILabel>());
        timer.gameObject.SetActive(false);
        var offers = Add<OffersManager>(root, "OffersManager", "popupTemplate", Add<AnimatedPopup>(root, "PopupTemplate"),
            "timerIcon", timer, "waitIcon", Add<Transform>(root, "WaitIcon").gameObject);
        Find("PopupTemplate").SetActive(false);
        Find("WaitIcon").SetActive(false);
        var levelPopup = Add<LevelPopup>(root, "LevelPopup");
        Set(levelPopup, "levelLabel", Add<UILabel>(levelPopup.gameObject, "LevelPopupLevelLabel"),
            "bonusLabel", Add<UILabel>(levelPopup.gameObject, "BonusLabel"), "collectButton", Add<UIButton>(levelPopup.gameObject, "CollectButton"));
        levelPopup.gameObject.SetActive(false);
        Add<PopupsManager>(root, "PopupsManager").inGamePopups = new PopupsManager.InGamePopups { levelPopup = levelPopup };

        var scene = new GameObject { name = "Game" };
        var cards = new Card[9];
        for (var key = 0; key < cards.Length; key++)
        {
            cards[key] = key == Constants.SCATTER_VALUE ? Add<Scatter>(null, "Card0") : Add<Card>(null, "Card" + key);
            if (key == Constants.SCATTER_VALUE)
                Set(cards[key], "specialAnimation", cards[key].gameObject.AddComponent<Animation>());
            cards[key].gameObject.SetActive(false);
        }
        var factory = Add<CardsFactory>(scene, "CardsFactory", "cards", cards);
        var slots = Add<SlotsController>(scene, "Slots", "freeSpinParticles", Add<ParticleSystem>(scene, "FreeSpinParticles"),
            "background", Add<Background>(scene, "Background", "normalBackground", Add<Transform>(scene, "NormalBackground").gameObject,
                "freeSpinBackground", Add<Transform>(scene, "FreeSpinBackground").gameObject));
        slots.columns = Enumerable.Range(0, 5).Select(col => Add<SlotColumnView>(scene, "Column" + col, "cardsFactory", factory,
            "columnGrid", Add<Transform>(scene, "Grid" + col), "delay", col * 0.1f)).ToArray();
        var doubler = Add<DoublerButtonController>(scene, "DoublerButton");
        doubler.gameObject.AddComponent<UIButton>();
        var coins = Add<CoinsController>(scene, "Coins", "animationDuration", 0.5f, "delayBeforeFX", 0.5f,
            "odometer", Add<Odometer>(scene, "Odometer", "label", Add<UILabel>(scene, "OdometerLabel")),
            "winLabel", Add<UILabel>(scene, "WinLabel"), "doubleButton", doubler, "coinsFX", Add<ParticleSystem>(scene, "CoinsFX"),
            "coinsAnimation", Add<CoinsAnimation>(scene, "CoinsAnimation", "label", Add<UILabel>(scene, "CoinsAnimationLabel")));
        var rows = Enumerable.Range(0, 3).Select(row => new DiamondsAnimationsRow { cardsAnimations = Enumerable.Range(0, 5)
            .Select(col => DiamondsAnimation(scene, "Diamond" + row + col)).ToArray() }).ToArray();
        var progress = Add<DiamondsProgressBar>(scene, "DiamondsProgressBar", "format", DiamondsProgressBar.DiamondText.Value,
            "label", Add<UILabel>(scene, "DiamondsLabel"), "progressBar", Add<UISlider>(scene, "DiamondsSlider"),
            "runningLine", Add<RunningLine>(scene, "RunningLine", "label", Add<UILabel>(scene, "RunningLineLabel"), "speed", 50f),
            "timeAfterIdleToShowRunningLine", 600f, "timeBetweenRunningLineRepeating", 600f);
        var diamonds = Add<DiamondsController>(scene, "Diamonds", "animationDuration", 0.5f, "delayBeforeFX", 0.5f,
            "diamondsAnimation", DiamondsAnimation(scene, "SpinDiamond"), "diamondsAnimationsRows", rows,
            "diamondsFX", Add<ParticleSystem>(scene, "DiamondsFX"), "levelLabel", Add<UILabel>(scene, "LevelLabel"), "progressBar", progress);
        var bet = Add<BetController>(scene, "Bet", "betDownButton", Add<UIButton>(scene, "BetDownButton"),
            "betUpButton", Add<UIButton>(scene, "BetUpButton"), "betLabel", Add<UILabel>(scene, "BetLabel"));
        var spin = Add<SpinButtonController>(scene, "SpinButtonController", "button", Add<UIButton>(scene, "SpinButton"));
        Add<GiftCoinsController>(scene, "GiftCoins", "animationDelay", 0.5f, "buttons", new[] { Add<UIButton>(scene, "GiftButton") },
            "coinsController", coins, "giftLabel", Add<UILabel>(scene, "GiftLabel"), "mainAnimation", Add<Animation>(scene, "GiftAnimation"));
        Add<GiftTimeLabel>(scene, "GiftTimeLabel");
        Add<UIBridge>(scene, "UIBridge", "betController", bet, "coinsController", coins, "diamondsController", diamonds,
            "spinButtonController", spin, "gameMechanic", GameLogicList.Default);
        Add<SpinController>(scene, "SpinController", "slotsController", slots);

        WaitFor(() => offers.Initialized && offers.AssetBundles.All(b => !resources.assetsBundlesManager.IsNeedToPreloadAssetBundle(b))
            && RaldanoBridge.Instance.IsSyncDataReady(false, true), 30f);
        return slots;
    }

    private static DiamondsAnimation DiamondsAnimation(GameObject parent, string name)
    {
        var diamond = Add<DiamondsAnimation>(parent, name);
        Set(diamond, "animationComponent", diamond.gameObject.AddComponent<Animation>());
        return diamond;
    }

    /// <summary>
    /// A new object under parent with the component, its fields set from name and value pairs.
    /// </summary>
    private static T Add<T>(GameObject parent, string name, params object[] fields) where T : Component
    {
        var go = new GameObject { name = name };
        if (parent != null)
            go.transform.parent = parent.transform;
        var component = typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
        Set(component, fields);
        return component;
    }

    private static void Set(object target, params object[] fields)
    {
        const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public;
        for (var i = 0; i < fields.Length; i += 2)
        {
            var type = target.GetType();
            while (type.GetField((string)fields[i], flags) == null)
                type = type.BaseType;
            type.GetField((string)fields[i], flags).SetValue(target, fields[i + 1]);
        }
    }

    private static void WaitFor(Func<bool> condition, float seconds = 20f)
    {
        for (var frames = (int)(seconds * 30); !condition(); frames--)
        {
            Assert.True(frames > 0, "timed out");
            Engine.Frame();
        }
    }

    private static GameObject Find(string name)
    {
        return Engine.Objects.LastOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    private static bool IsShown(string name)
    {
        return Find(name) != null;
    }

    private static bool IsEnabled(string name)
    {
        return Find(name).GetComponent<UIButton>().isEnabled;
    }

    /// <summary>
    /// A frame first, as no one clicks in the frame a button appears.
    /// </summary>
    private static void Click(string name)
    {
        Engine.Frame();
        Find(name).GetComponent<UIButton>().OnClick();
        Engine.Frame();
    }

    private static string Label(string name)
    {
        return Find(name).GetComponent<UILabel>().text;
    }
}
