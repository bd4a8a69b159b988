using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GameLogic
{
    /// <summary>
    /// The game model: coins, experience and levels, the bet, gift coins, free spins and the spin.
    /// A spin takes the bet (none in free spins), stops five reels cut from one strip at random
    /// places, pays the lines, earns experience for the spin and for each winning card, and gives
    /// the bonus of each level reached. The saved values are read back at construction and written by
    /// save.
    /// </summary>
    public class GameManager
    {
        public const int COLUMNS = 5;
        public const int ROWS = 3;

        private const string LogChannelName = "GameLogic";
        private const long START_COINS = 5000;
        private const long GIFT_COINS = 1000;
        /// <summary>
        /// Seconds of play between two gifts.
        /// </summary>
        private const float GIFT_TIME = 600f;
        private const int FREE_SPINS = 5;
        private const int SCATTERS_FOR_FREE_SPINS = 3;

        // The strip every reel is cut from; Constants.SCATTER_VALUE (0) is the scatter.
        private static readonly int[] REEL = { 1, 2, 3, 4, 5, 6, 7, 8, 0, 1, 2, 3, 4, 5, 1, 2, 3, 1, 2, 1 };
        // The bet of each bet level, from bet level 1.
        private static readonly long[] BETS = { 10, 20, 30, 50, 100, 200, 300, 500, 1000, 2000 };
        // The row of each column on each pay line.
        private static readonly int[][] LINES =
        {
            new[] { 1, 1, 1, 1, 1 },
            new[] { 0, 0, 0, 0, 0 },
            new[] { 2, 2, 2, 2, 2 },
            new[] { 0, 1, 2, 1, 0 },
            new[] { 2, 1, 0, 1, 2 },
        };
        // A line pays this multiple of the bet for the number of equal cards from the left.
        private static readonly long[] PAYS = { 0, 0, 0, 3, 8, 40 };

        public readonly GameExpTable exp = new GameExpTable();

        private long coins;
        private long experience;
        private int betLevel;
        private int freeSpins;
        private float giftEndTime;

        private int[][] reels;
        private long lastBet;
        private long currentWin;
        private bool moveToNextLevel;
        private List<GameBonusRecord> bonus = new List<GameBonusRecord>();
        private List<GameTotalWinRecord> wins = new List<GameTotalWinRecord>();
        private GameWinRecord cardsWin;
        private GameWinRecord spinWin;

        public GameManager()
        {
            coins = long.Parse(PersistenceManager.GetString("Coins", START_COINS.ToString(CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
            experience = long.Parse(PersistenceManager.GetString("Experience", "0"), CultureInfo.InvariantCulture);
            betLevel = Math.Min(PersistenceManager.GetInt("BetLevel", 1), GetMaxBetLevel());
            freeSpins = PersistenceManager.GetInt("FreeSpins", 0);
            // The first gift is due at once.
            giftEndTime = Time.time + PersistenceManager.GetFloat("GiftTime", 0f);

            DrawReels();
            cardsWin = new GameWinRecord { cells = new GameWinCellRecord[0] };
            spinWin = new GameWinRecord { cells = new GameWinCellRecord[0] };
        }

        public void addCoins(long value)
        {
            coins += value;
        }

        public void buyCoins(long value)
        {
            addCoins(value);
        }

        public long getBetLevel()
        {
            return betLevel;
        }

        public long getBetValue()
        {
            return BETS[betLevel - 1];
        }

        /// <summary>
        /// The bonuses of the levels the last level-up reached, already added to the coins.
        /// </summary>
        public List<GameBonusRecord> getBonus()
        {
            return bonus;
        }

        /// <summary>
        /// All cells of the last spin, the winning ones marked, with the experience they earned.
        /// </summary>
        public GameWinRecord getCardsWin()
        {
            return cardsWin;
        }

        public long getCoins()
        {
            return coins;
        }

        public double getCurrentBetLevel2MaxBetLevel()
        {
            return (double)betLevel / GetMaxBetLevel();
        }

        /// <summary>
        /// The experience a winning card earns at the current bet.
        /// </summary>
        public long getCurrentCrystalPriceExp()
        {
            return betLevel;
        }

        public int getCurrentLevel()
        {
            return exp.getLevelOfExp(experience);
        }

        public long getCurrentWin()
        {
            return currentWin;
        }

        public long getExp()
        {
            return experience;
        }

        public int getFreeSpins()
        {
            return freeSpins;
        }

        public int getGiftTimeSec()
        {
            return (int)Math.Ceiling(Math.Max(0f, giftEndTime - Time.time));
        }

        public string getGiftTimeStr()
        {
            return FormatUtility.FormatTime(getGiftTimeSec(), FormatUtility.TimeFormat.HMS);
        }

        /// <summary>
        /// The bet the last spin took; 0 for a free spin.
        /// </summary>
        public long getLastBet()
        {
            return lastBet;
        }

        public long get_MaxBetlevelOfLevel()
        {
            return BETS[GetMaxBetLevel() - 1];
        }

        /// <summary>
        /// The cards of the last spin, a column at a time from the bottom row.
        /// </summary>
        public int[][] getReels()
        {
            return reels;
        }

        /// <summary>
        /// The experience the last spin earned by itself.
        /// </summary>
        public GameWinRecord getSpinWin()
        {
            return spinWin;
        }

        public List<GameTotalWinRecord> getWins()
        {
            return wins;
        }

        public bool isGiftCoins()
        {
            return getGiftTimeSec() == 0;
        }

        public bool is_allow_NextBetLevel()
        {
            return betLevel < GetMaxBetLevel();
        }

        public bool is_allow_PrevBetLevel()
        {
            return betLevel > 1;
        }

        /// <summary>
        /// True when the last spin reached a new level.
        /// </summary>
        public bool is_move_to_next_level()
        {
            return moveToNextLevel;
        }

        public void save()
        {
            PersistenceManager.SetString("Coins", coins.ToString(CultureInfo.InvariantCulture));
            PersistenceManager.SetString("Experience", experience.ToString(CultureInfo.InvariantCulture));
            PersistenceManager.SetInt("BetLevel", betLevel);
            PersistenceManager.SetInt("FreeSpins", freeSpins);
            PersistenceManager.SetFloat("GiftTime", Math.Max(0f, giftEndTime - Time.time));
            PersistenceManager.Save();
        }

        public long setNextBetLevel()
        {
            if (is_allow_NextBetLevel())
                betLevel++;
            return betLevel;
        }

        public long setPrevBetLevel()
        {
            if (is_allow_PrevBetLevel())
                betLevel--;
            return betLevel;
        }

        /// <summary>
        /// False, taking nothing, when the coins can't cover the bet outside free spins.
        /// </summary>
        public bool spin()
        {
            var bet = freeSpins > 0 ? 0 : getBetValue();
            if (coins < bet)
                return false;

            if (freeSpins > 0)
                freeSpins--;
            lastBet = bet;
            coins -= bet;
            var level = getCurrentLevel();

            DrawReels();
            PayLines();
            cardsWin = GetCardsWin();
            spinWin = new GameWinRecord { cells = new GameWinCellRecord[0], value = betLevel };
            experience += cardsWin.value + spinWin.value;

            if (CountScatters() >= SCATTERS_FOR_FREE_SPINS)
                freeSpins += FREE_SPINS;

            moveToNextLevel = getCurrentLevel() > level;
            if (moveToNextLevel)
                bonus = new List<GameBonusRecord>();
            while (level < getCurrentLevel())
            {
                level++;
                bonus.Add(new GameBonusRecord { type = GameBonusType.GBT_COINS, value = exp.getBonusOfLevel(level) });
                coins += exp.getBonusOfLevel(level);
            }

            Logger.LogFormat("Spin: bet {0}, win {1}, exp {2}, level {3}, free spins {4}", LogChannelName, bet, currentWin, experience, getCurrentLevel(), freeSpins);
            return true;
        }

        /// <summary>
        /// Gives the gift when it is due and starts the time to the next one; 0 when it is not due.
        /// </summary>
        public long takeGiftCoins()
        {
            if (!isGiftCoins())
                return 0;

            coins += GIFT_COINS;
            giftEndTime = Time.time + GIFT_TIME;
            return GIFT_COINS;
        }

        private int CountScatters()
        {
            var count = 0;
            foreach (var column in reels)
            {
                foreach (var card in column)
                {
                    if (card == Constants.SCATTER_VALUE)
                        count++;
                }
            }
            return count;
        }

        private void DrawReels()
        {
            reels = new int[COLUMNS][];
            for (var col = 0; col < COLUMNS; col++)
            {
                var stop = UnityEngine.Random.Range(0, REEL.Length);
                reels[col] = new int[ROWS];
                for (var row = 0; row < ROWS; row++)
                    reels[col][row] = REEL[(stop + row) % REEL.Length];
            }
            currentWin = 0;
            wins = new List<GameTotalWinRecord>();
        }

        private GameWinRecord GetCardsWin()
        {
            var cells = new List<GameWinCellRecord>();
            long value = 0;
            for (var col = 0; col < COLUMNS; col++)
            {
                for (var row = 0; row < ROWS; row++)
                {
                    var win = IsWinCell(col, row);
                    if (win)
                        value += getCurrentCrystalPriceExp();
                    cells.Add(new GameWinCellRecord { col = col, row = row, win = win });
                }
            }
            return new GameWinRecord { cells = cells.ToArray(), value = value };
        }

        private int GetLineLength(int[] line)
        {
            var card = reels[0][line[0]];
            if (card == Constants.SCATTER_VALUE)
                return 0;

            var length = 1;
            while (length < COLUMNS && reels[length][line[length]] == card)
                length++;
            return length;
        }

        private int GetMaxBetLevel()
        {
            return exp.getMaxBetLevelOfLevel(getCurrentLevel());
        }

        private bool IsWinCell(int col, int row)
        {
            foreach (var line in LINES)
            {
                var length = GetLineLength(line);
                if (line[col] == row && col < length && PAYS[length] > 0)
                    return true;
            }
            return false;
        }

        private void PayLines()
        {
            foreach (var line in LINES)
            {
                var value = PAYS[GetLineLength(line)] * getBetValue();
                if (value > 0)
                {
                    wins.Add(new GameTotalWinRecord { value = value });
                    currentWin += value;
                }
            }
            coins += currentWin;
        }
    }
}
