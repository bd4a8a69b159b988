/*
 * The kind of a level bonus; GameManager.spin records each bonus as coins.
 */
namespace GameLogic
{
    public enum GameBonusType
    {
        GBT_COINS
    }
}
