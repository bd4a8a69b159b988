/*
 * Exercises the slot game two ways. The first tests drive the running scene through the WorldTest
 * helpers: they click named buttons, read labels, wait on conditions, and compare what the reels
 * and labels show with the model in GameContext.GameLogic. The later tests call GameManager,
 * GameExpTable and GameFeeAsync directly, with no scene. Saved values such as coins or free spins
 * are set in PersistenceManager before the game starts, so the scene reads them at startup. Every
 * loop that waits on a random outcome (a win, a scatter, a level-up) is bounded by an assert, so a
 * run that never produces it fails instead of hanging.
 */
using System;
using System.Linq;
using GameLogic;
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
        var slots = StartSlots();
        var logic = GameContext.GameLogic;
        var finished = 0;
        // Counting SpinFinished events lets each pass check that exactly one event fired per spin.
        logic.SpinFinished += () => finished++;

        // The loop spins until a spin pays, and spins starts at 1 so it equals the expected event
        // count after each pass.
        for (var spins = 1; logic.Coins.CurrentWin == 0; spins++)
        {
            Assert.True(spins < 150, "no win");
            var coins = logic.Coins.Value;
            var diamonds = logic.Diamonds.Value;
            // A free spin takes no bet, so the expected deduction is zero while FreeSpins is
            // positive.
            var bet = logic.FreeSpins > 0 ? 0 : logic.Bet.Value;
            Click("SpinButton");
            Assert.False(IsEnabled("SpinButton"));
            // The odometer drops by the bet at the click, before the reels stop.
            Assert.Equal((coins - bet).ToString(), Label("OdometerLabel"));

            // The spin button coming back enabled is the sign that the spin is over.
            WaitFor(() => IsEnabled("SpinButton"));
            Assert.Equal(spins, finished);
            AssertReelsShowTheModel(slots);
            Assert.Equal(logic.Coins.CurrentWin.ToString(), Label("WinLabel"));
            // For example, 5000 coins, a bet of 10 and a win of 30 must leave 5020.
            Assert.Equal(coins - bet + logic.Coins.CurrentWin, logic.Coins.Value);
            // Diamonds arrive after the coins, so the test waits for the spin's and the cards' win
            // values to be added.
            WaitFor(() => logic.Diamonds.Value == diamonds + logic.SpinWin.value + logic.CardsWin.value);
            // The diamonds label begins with the number followed by a space, so the prefix check
            // cannot match a longer number.
            Assert.StartsWith(logic.Diamonds.Value + " ", Label("DiamondsLabel"));
        }

        // The odometer counts up to the final balance after the spin ends.
        WaitFor(() => Label("OdometerLabel") == logic.Coins.Value.ToString());

        // Fewer columns than reels finish too, and so does the next full spin.
        var reelsFinished = 0;
        var spun = finished;
        slots.AnimationFinish += () => reelsFinished++;
        // Animating only three columns must still raise AnimationFinish once and finish the game's
        // spin.
        slots.Animate(logic.Columns.Take(3).ToArray());
        WaitFor(() => reelsFinished == 1 && finished == spun + 1);
        Spin();
        // The handler stays subscribed, so the following full spin brings the count to 2.
        Assert.Equal(2, reelsFinished);
    }

    [Fact]
    public void SpinWithoutCoinsForTheBetOpensTheOutOfCoinsOffersAndTakesNothing()
    {
        // Five coins is below the starting bet of 10 seen in the bet test, so the spin cannot be
        // paid.
        PersistenceManager.SetString("Coins", "5");
        var slots = StartSlots();
        var reels = slots.columns.Select(column => column.GetVisibleCardByIndex(1)).ToArray();

        Click("SpinButton");

        // A time scale of zero is the pause that an open offer popup holds.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(5, GameContext.GameLogic.Coins.Value);
        Assert.Equal(0, GameContext.GameLogic.Diamonds.Value);
        Assert.True(IsEnabled("SpinButton"));
        // The middle visible card of each column is unchanged, which shows the reels never moved.
        Assert.Equal(reels, slots.columns.Select(column => column.GetVisibleCardByIndex(1)).ToArray());
        WaitFor(() => IsShown("CloseButton"));
    }

    [Fact]
    public void TwoScattersSpinTheLaterColumnsDramaticallyAndFreeSpinsTakeNoBet()
    {
        // One saved free spin makes the scene start in the free-spin background.
        PersistenceManager.SetInt("FreeSpins", 1);
        var slots = StartSlots();
        var logic = GameContext.GameLogic;
        Assert.True(IsShown("FreeSpinBackground"));
        Assert.False(IsShown("NormalBackground"));

        var coins = logic.Coins.Value;
        Spin();
        // The free spin is not charged, so coins grow only by the win.
        Assert.Equal(coins + logic.Coins.CurrentWin, logic.Coins.Value);

        // Spins until the second scatter lands before the last column.
        for (var spins = 0; ; spins++)
        {
            Assert.True(spins < 150, "no dramatic spin");
            // On each pass the free-spin background must match whether free spins remain.
            Assert.Equal(logic.FreeSpins > 0, IsShown("FreeSpinBackground"));
            // Only the log text written during this spin is searched, starting from the length
            // recorded here.
            var log = Logger.GetText().Length;
            Spin();
            var drumRoll = Logger.GetText().Substring(log).Contains("Play sound " + Constants.Audio.FX_REEL_STOP_DRUM_ROLL);
            var scatterColumns = logic.Columns.Select((column, i) => column.ContainsScatter ? i : -1).Where(i => i >= 0).ToArray();
            // A drum roll is expected exactly when a second scatter lands in a column with an
            // index under 4; for example, scatters in columns 0 and 2 give one, while scatters in
            // columns 1 and 4 do not.
            Assert.Equal(scatterColumns.Length >= 2 && scatterColumns[1] < 4, drumRoll);
            if (drumRoll)
                break;
        }
        AssertReelsShowTheModel(slots);
    }

    [Fact]
    public void BetStepsUpAndDownWithinTheLevelsMaxBet()
    {
        StartGame();
        Assert.Equal("10", Label("BetLabel"));
        // At the lowest bet, bet down is disabled.
        Assert.False(IsEnabled("BetDownButton"));

        foreach (var bet in new[] { "20", "30", "50", "100" })
        {
            Click("BetUpButton");
            Assert.Equal(bet, Label("BetLabel"));
        }
        // At 100, the starting level's MaxBet, bet up is disabled.
        Assert.False(IsEnabled("BetUpButton"));
        Assert.Equal(100, GameContext.GameLogic.MaxBet);

        Click("BetUpButton");
        // Clicking the disabled button leaves the bet at 100.
        Assert.Equal("100", Label("BetLabel"));
        Click("BetDownButton");
        Assert.Equal("50", Label("BetLabel"));
        Assert.True(IsEnabled("BetUpButton"));
        Assert.True(IsEnabled("BetDownButton"));
    }

    [Fact]
    public void LevelUpShowsThePopupWhoseCollectAddsTheBonus()
    {
        StartGame();
        var logic = GameContext.GameLogic;
        // Four steps up set the bet to 100, so the next level comes within two spins.
        for (var i = 0; i < 4; i++)
            Click("BetUpButton");

        for (var spins = 0; !IsShown("LevelPopup"); spins++)
        {
            // The popup must appear on the first or second spin.
            Assert.True(spins < 2);
            Spin();
        }

        Assert.Equal(logic.CurrentLevel.ToString(), Label("LevelPopupLevelLabel"));
        Assert.Equal(logic.CurrentLevel.ToString(), Label("LevelLabel"));
        // The saved key, spelled as the code has it, holds the level whose popup was shown, which
        // stops it from showing again.
        Assert.Equal(logic.CurrentLevel, PersistenceManager.GetInt("LevepPopupWasShown", 0));
        var bonus = logic.Diamonds.NextLevelBonus.Sum(record => record.value);
        Assert.Equal(bonus.ToString(), Label("BonusLabel"));
        Assert.True(IsEnabled("BetUpButton"));
        // The new level lifts MaxBet above 100, which is why bet up is enabled again.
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
        StartGame();
        var coins = GameContext.GameLogic.Coins;
        var value = coins.Value;
        // The gift is due at start, so its clock reads zero.
        Assert.Equal("00:00:00", Label("GiftTimeLabel"));

        Click("GiftButton");
        Assert.Equal(value + 1000, coins.Value);
        Assert.Equal("1,000", Label("GiftLabel"));
        // Taking the gift starts a ten-minute countdown.
        Assert.Equal("00:10:00", Label("GiftTimeLabel"));

        Click("GiftButton");
        // A second click before the countdown ends adds nothing.
        Assert.Equal(value + 1000, coins.Value);
        // The GiftCoins offers open after the coins animation.
        WaitFor(() => IsShown("CloseButton"));
        Click("CloseButton");
        WaitFor(() => Label("OdometerLabel") == coins.Value.ToString());
    }

    [Fact]
    public void DoublerDoublesOrLosesTheWin()
    {
        StartGame();
        var logic = GameContext.GameLogic;
        bool won = false, lost = false;
        // Rounds repeat until both a doubled and a lost win have been seen, with at most 30
        // rounds.
        for (var rounds = 0; !(won && lost); rounds++)
        {
            Assert.True(rounds < 30);
            // Spinning continues until there is a win and the doubler is offered for it.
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
                // The win was already added to the coins, so doubling adds the stake once more,
                // while losing takes it back.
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
                // Closing the offer ends the pause.
                WaitFor(() => Time.timeScale == 1f);
            }
        }
    }

    // ---- GameManager and GameFeeAsync ----

    [Fact]
    public void SpinsPayLinesInBetMultiplesEarnExperienceAndStartFreeSpins()
    {
        var manager = new GameManager();
        // A million coins keep 3000 spins from running out of bet.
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
            // Each line win is 3, 8 or 40 times the bet.
            Assert.All(manager.getWins(), win => Assert.Contains(win.value / bet, new long[] { 3, 8, 40 }));
            Assert.Equal(manager.getWins().Sum(win => win.value), manager.getCurrentWin());
            var winCells = manager.getCardsWin().cells.Count(cell => cell.win);
            // A spin pays exactly when at least three of the 15 cells are marked as winning.
            Assert.Equal(manager.getCurrentWin() > 0, winCells >= 3);
            Assert.Equal(15, manager.getCardsWin().cells.Length);
            Assert.Equal(manager.getBetLevel() * winCells, manager.getCardsWin().value);
            // Experience grows by bet level × (1 + winning cells); for example, bet level 2 with 3
            // cells adds 8.
            Assert.Equal(exp + manager.getBetLevel() * (1 + winCells), manager.getExp());

            var scatters = reels.Sum(column => column.Count(card => card == Constants.SCATTER_VALUE));
            // A free spin uses one, and three or more scatters add 5; for example, 2 free spins
            // and 3 scatters leave 6.
            Assert.Equal(freeSpins - (freeSpins > 0 ? 1 : 0) + (scatters >= 3 ? 5 : 0), manager.getFreeSpins());
            freeSpinsStarted |= scatters >= 3;

            Assert.Equal(manager.getCurrentLevel() > level, manager.is_move_to_next_level());
            var bonus = manager.is_move_to_next_level() ? manager.getBonus().Sum(record => record.value) : 0;
            levelUp |= bonus > 0;
            // Coins change by the winnings plus any level bonus, less the bet charged, which is 0
            // on a free spin.
            Assert.Equal(coins - manager.getLastBet() + manager.getCurrentWin() + bonus, manager.getCoins());
            // The bet level rises whenever allowed, so the test covers the higher bet levels too.
            if (manager.is_allow_NextBetLevel())
                manager.setNextBetLevel();
        }
        Assert.True(freeSpinsStarted && freeSpinTaken && levelUp);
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
        // The experience lies within its level's range, from the level's edge up to, but not
        // including, the edge plus that level's length.
        Assert.True(exp >= table.getEdgeExpOfLevel(level) && exp < table.getEdgeExpOfLevel(level) + table.getExpOfLevel(level));
    }

    [Fact]
    public void GiftIsTakenOnceAndComesDueAfterItsTimeEvenAcrossLaunches()
    {
        var manager = new GameManager();
        // A new manager owes the gift and starts with 5000 coins.
        Assert.True(manager.isGiftCoins());
        Assert.Equal(1000, manager.takeGiftCoins());
        Assert.Equal(0, manager.takeGiftCoins());
        Assert.Equal(5000 + 1000, manager.getCoins());
        Assert.Equal(600, manager.getGiftTimeSec());

        // Engine.Run advances game time by 300 seconds, which leaves five minutes.
        Engine.Run(300);
        Assert.Equal("00:05:00", manager.getGiftTimeStr());
        // Saving stores the time left so the next manager can read it.
        manager.save();

        // The next launch reads the time left back; it runs only while the game does.
        Engine.Reset();
        manager = new GameManager();
        Assert.Equal(6000, manager.getCoins());
        Assert.Equal(300, manager.getGiftTimeSec());
        // 299 seconds after relaunch the gift is still not due, and one more second makes it due.
        Engine.Run(299);
        Assert.False(manager.isGiftCoins());
        Engine.Run(1);
        Assert.True(manager.isGiftCoins());
        Assert.Equal("00:00:00", manager.getGiftTimeStr());
    }

    [Fact]
    public void FeeShowsEachOperationOnlyWhenItStops()
    {
        var manager = new GameManager();
        var fee = new GameFeeAsync(manager);
        // A zero amount is not started and returns 0.
        Assert.Equal(0, fee.startCoins(0));
        var first = fee.startCoins(100);
        var second = fee.startCoins(-30);
        Assert.True(first > 0 && second > 0 && first != second);
        // The shown coins do not change until an operation is stopped.
        Assert.Equal(5000, fee.getCoins());

        fee.stop(second);
        Assert.Equal(4970, fee.getCoins());
        // Stopping the same id again, or id 0, changes nothing.
        fee.stop(second);
        fee.stop(0);
        Assert.Equal(4970, fee.getCoins());
        fee.stop(first);
        // 5000 − 30 = 4970, then +100 = 5070.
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
            // The loss operation shows minus the bet, which is 0 on a free spin.
            Assert.Equal(-manager.getLastBet(), Shown(fee, fee.getCoins, fee.startCoinsLoss()));
            var win = fee.startCoinsWin();
            Assert.Equal(manager.getCurrentWin() > 0, win > 0);
            Assert.Equal(manager.getCurrentWin(), Shown(fee, fee.getCoins, win));
            Assert.Equal(manager.getSpinWin().value, Shown(fee, fee.getExp, fee.startExpSpin()));
            // Experience arrives in two operations, one for the spin's part and one for the
            // diamonds' part.
            Assert.Equal(manager.getCardsWin().value, Shown(fee, fee.getExp, fee.startExpDiamond()));

            Assert.Equal(manager.getExp(), fee.getExp());
            Assert.Equal(manager.getCurrentLevel(), fee.getLevel());
            var exp = manager.exp;
            var level = fee.getLevel();
            // For example, a level edge of 10, a level length of 50 and 35 experience give a part
            // of 0.5.
            Assert.Equal((double)(fee.getExp() - exp.getEdgeExpOfLevel(level)) / exp.getExpOfLevel(level), fee.getPartLevel());
            Assert.InRange(fee.getPartLevel(), 0.0, 1.0);

            won |= win > 0;
            levelUp |= manager.is_move_to_next_level();
            if (manager.is_move_to_next_level())
                bonus += manager.getBonus().Sum(record => record.value);
        }
        // The shown coins follow every spin but never the level bonus, so they trail the manager
        // by the bonus total.
        Assert.Equal(manager.getCoins() - bonus, fee.getCoins());
    }

    /// <summary>
    /// What stopping the operation adds to the shown value.
    /// </summary>
    private static long Shown(GameFeeAsync fee, Func<long> value, int id)
    {
        // The difference is read around stop, so only that operation's share is returned.
        var before = value();
        fee.stop(id);
        return value() - before;
    }

    // ---- The game scene ----

    /// <summary>
    /// The start; returns the reels.
    /// </summary>
    private static SlotsController StartSlots()
    {
        StartGame();
        // The reels are looked up after StartGame has built the scene.
        return Get<SlotsController>("Slots");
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
}
