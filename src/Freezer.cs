using System.Collections;
using System.Collections.Generic;
using GameLogic;
using UnityEngine;

/// <summary>
/// Holds the given cells still over the reels: a copy of each card stays there for FREEZE_TIME and
/// is then freed.
/// </summary>
public class Freezer
{
    private const float FREEZE_TIME = 1f;

    private readonly SlotsController controller;

    public Freezer(SlotsController controller)
    {
        this.controller = controller;
    }

    /// <summary>
    /// Returns how long the cards stay frozen; 0 when there are none.
    /// </summary>
    public virtual float FreezeCards(IEnumerable<GameWinCellRecord> indexes)
    {
        var copies = new List<Card>();
        foreach (var index in indexes)
            copies.Add(controller.columns[index.col].CopyVisibleCardByIndex(index.row));

        if (copies.Count == 0)
            return 0;

        controller.StartCoroutine(Unfreeze(copies));
        return FREEZE_TIME;
    }

    private IEnumerator Unfreeze(List<Card> copies)
    {
        yield return new WaitForSeconds(FREEZE_TIME);
        foreach (var card in copies)
            card.Free();
    }
}
