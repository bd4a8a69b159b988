using Offers;
using UnityEngine;

/// <summary>
/// Runs the minigames; the doubler is double or nothing on the stake.
/// </summary>
public class MinigamesManager : BaseGenericSingleton<MinigamesManager>
{
    /// <summary>
    /// An even chance of twice the stake; a loss also opens the DoublerLost offers with the stake.
    /// </summary>
    public void StartDoublerGame(long stake)
    {
        var won = Random.Range(0, 2) == 1;
        CoinsController.Instance.FinishDoubler(won ? stake * 2 : 0);

        if (!won)
            OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.DoublerLost, stake);
    }
}
