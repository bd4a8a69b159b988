namespace GameLogic
{
    /// <summary>
    /// The coins one pay line won.
    /// </summary>
    public class GameTotalWinRecord
    {
        public long value;
    }
}
