namespace GameLogic
{
    /// <summary>
    /// A bonus given on reaching a level.
    /// </summary>
    public class GameBonusRecord
    {
        public GameBonusType type;
        public long value;
    }
}
