/// <summary>
/// The game model and the game flow, set where they are created.
/// </summary>
public static class GameContext
{
    public static GameLogicWrapper GameLogic { get; set; }

    public static Slots.GameFlow.GameFlow GameFlow { get; set; }
}
