/// <summary>
/// Three minigame modes, named for coins, an ad, or both.
/// </summary>
public enum MinigamesMode
{
    Coins,
    Ad,
    AdAndCoins,
}
