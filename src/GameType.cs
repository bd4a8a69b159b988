/// <summary>
/// The kind of game, Standalone or Hybrid, with underlying values 0 and 1.
/// </summary>
public enum GameType
{
    Standalone,
    Hybrid,
}
