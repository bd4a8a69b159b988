namespace GameLogic
{
    /// <summary>
    /// The level table: levels count from 0 and each is passed with its experience; past the last
    /// row every level is like the last one.
    /// </summary>
    public class GameExpTable
    {
        // One row a level: the experience to pass it, its highest bet level and the coins bonus for
        // reaching it.
        private static readonly long[][] LEVELS =
        {
            new long[] { 10, 5, 0 },
            new long[] { 50, 6, 1000 },
            new long[] { 150, 7, 2000 },
            new long[] { 400, 8, 5000 },
            new long[] { 1000, 9, 10000 },
            new long[] { 2500, 10, 20000 },
        };

        public long getBonusOfLevel(int level)
        {
            return GetRow(level)[2];
        }

        /// <summary>
        /// The experience at which the level begins.
        /// </summary>
        public long getEdgeExpOfLevel(int level)
        {
            long edge = 0;
            for (var i = 0; i < level; i++)
                edge += getExpOfLevel(i);
            return edge;
        }

        public long getExpOfLevel(int level)
        {
            return GetRow(level)[0];
        }

        public int getLevelOfExp(long exp)
        {
            var level = 0;
            var edge = getExpOfLevel(0);
            while (exp >= edge)
            {
                level++;
                edge += getExpOfLevel(level);
            }
            return level;
        }

        public int getMaxBetLevelOfLevel(int level)
        {
            return (int)GetRow(level)[1];
        }

        private static long[] GetRow(int level)
        {
            return LEVELS[level < LEVELS.Length ? level : LEVELS.Length - 1];
        }
    }
}
