using System.Collections.Generic;

namespace GameLogic
{
    /// <summary>
    /// The balance and experience as shown. They start at the manager's values; each start call
    /// records what the manager has added or taken and returns its id (0 when there is nothing to
    /// show), and stop(id) brings the shown values up to that operation.
    /// </summary>
    public class GameFeeAsync
    {
        private readonly GameManager manager;
        // Id of each started operation: the coins and the experience it adds.
        private readonly Dictionary<int, long[]> operations = new Dictionary<int, long[]>();
        private long coins;
        private long exp;
        private int lastId;

        public GameFeeAsync(GameManager manager)
        {
            this.manager = manager;
            coins = manager.getCoins();
            exp = manager.getExp();
        }

        public long getCoins()
        {
            return coins;
        }

        public long getExp()
        {
            return exp;
        }

        public int getLevel()
        {
            return manager.exp.getLevelOfExp(exp);
        }

        /// <summary>
        /// How far the shown experience is through its level, from 0 to 1.
        /// </summary>
        public double getPartLevel()
        {
            var level = getLevel();
            return (double)(exp - manager.exp.getEdgeExpOfLevel(level)) / manager.exp.getExpOfLevel(level);
        }

        public int startCoins(long value)
        {
            return Start(value, 0);
        }

        /// <summary>
        /// The bet of the last spin.
        /// </summary>
        public int startCoinsLoss()
        {
            return Start(-manager.getLastBet(), 0);
        }

        /// <summary>
        /// The win of the last spin; 0 when it won nothing.
        /// </summary>
        public int startCoinsWin()
        {
            return Start(manager.getCurrentWin(), 0);
        }

        /// <summary>
        /// The experience of the last spin's winning cards.
        /// </summary>
        public int startExpDiamond()
        {
            return Start(0, manager.getCardsWin().value);
        }

        /// <summary>
        /// The experience of the last spin itself.
        /// </summary>
        public int startExpSpin()
        {
            return Start(0, manager.getSpinWin().value);
        }

        /// <summary>
        /// An id that was not started, or was stopped already, changes nothing.
        /// </summary>
        public void stop(int id)
        {
            long[] operation;
            if (operations.TryGetValue(id, out operation))
            {
                operations.Remove(id);
                coins += operation[0];
                exp += operation[1];
            }
        }

        private int Start(long coinsValue, long expValue)
        {
            if (coinsValue == 0 && expValue == 0)
                return 0;

            lastId++;
            operations.Add(lastId, new[] { coinsValue, expValue });
            return lastId;
        }
    }
}
