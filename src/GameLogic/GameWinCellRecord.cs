namespace GameLogic
{
    /// <summary>
    /// One cell of the reels (row 0 is the bottom row) and whether it is part of a win.
    /// </summary>
    public class GameWinCellRecord
    {
        public int col;
        public int row;
        public bool win;
    }
}
