namespace GameLogic
{
    /// <summary>
    /// Cells with the value they earn together.
    /// </summary>
    public class GameWinRecord
    {
        public GameWinCellRecord[] cells;
        public long value;
    }
}
