namespace GameLogic
{
    /// <summary>
    /// The game mechanics a game scene can run; the scene's UIBridge names its own.
    /// </summary>
    public enum GameLogicList
    {
        Default,
        MythicMaiden
    }
}
