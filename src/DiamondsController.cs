/*
 * Shows diamond gains and level-ups in the HUD. Gains come either from winning cards, animated per
 * winning cell, or from the spin button. Each gain runs as a coroutine that starts an operation on
 * the Diamonds model, waits delayBeforeFX, plays the effect and finishes the operation before the
 * progress bar and level label refresh. CheckNewLevel shows the level popup once per newly reached
 * level, stores the announced level persistently and sends analytics events. Initialize must run
 * first to supply the model and the popup.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// One row of per-cell card animations, indexed by column, so the inspector can hold a grid as an
/// array of rows.
/// </summary>
[Serializable]
public class DiamondsAnimationsRow
{
    public DiamondsAnimation[] cardsAnimations;
}

public class DiamondsController : MonoBehaviour
{
    [SerializeField] protected float animationDuration;
    [SerializeField] protected float delayBeforeFX;
    [SerializeField] protected DiamondsAnimation diamondsAnimation;
    [SerializeField] protected DiamondsAnimationsRow[] diamondsAnimationsRows;
    [SerializeField] protected ParticleSystem diamondsFX;
    [SerializeField] protected UILabel levelLabel;
    [SerializeField] protected DiamondsProgressBar progressBar;
    private Diamonds diamonds;
    private LevelPopup levelPopup;

    public bool CheckNewLevel()
    {
        if (diamonds.IsMoveToNextLevel)
        {
            var currentLevel = diamonds.CurrentLevel;
            // The popup shows when the current level differs from the stored one; the stored value
            // is then overwritten and saved immediately.
            if (!IsPopupWasShown(currentLevel))
            {
                levelPopup.Show(diamonds);
                PersistenceManager.SetInt("LevepPopupWasShown", currentLevel);
                PersistenceManager.Save();
                var day = ApplicationManager.Instance.Day;

                RaldanoBridge.SendAfEvent(string.Format("level_{0}_day_{1}", diamonds.CurrentLevel, day), string.Empty);
                RaldanoBridge.SendEvent(string.Format("Level_{0}", diamonds.CurrentLevel), 0L);
                // True tells the caller that a level popup was opened.
                return true;
            }
        }
        return false;
    }

    private bool IsPopupWasShown(int level)
    {
        // With nothing stored, the default of 1 counts level 1 as already announced.
        var value = PersistenceManager.GetInt("LevepPopupWasShown", 1);
        if (value != level)
            return false;

        return true;
    }
    

    public void Initialize(Diamonds diamondsLogic)
    {
        diamonds = diamondsLogic;
        progressBar.Initialize(diamonds);

        levelPopup = PopupsManager.Instance.inGamePopups.levelPopup;

        SetLevelLabel();
    }

    public void ShowCardsAnimations(GameLogic.GameWinRecord gameWinRecord)
    {
        StartCoroutine(ShowCardsAnimationsCoroutine(gameWinRecord));
    }

    public void ShowDiamondsMovingFromSpinButton(GameLogic.GameWinRecord experienceForSpinLine)
    {
        if (experienceForSpinLine != null)
        {
            var winSum = experienceForSpinLine.value;
            // Null records and non-positive values start no animation.
            if (winSum > 0)
                StartCoroutine(ShowMovingFromSpinCoroutine());
        }
    }

    public void UpdateView()
    {
        progressBar.UpdateView();
        SetLevelLabel();
    }

    private void SetLevelLabel()
    {
        levelLabel.text = diamonds.CurrentLevel.ToString(CultureInfo.InvariantCulture);
    }

    private IEnumerator ShowCardsAnimationsCoroutine(GameLogic.GameWinRecord gameWinRecord)
    {
        var id = diamonds.StartExpFromCards();
        if (id > 0)
        {
            var animationRate = diamonds.RateForDiamond;
            foreach (var cell in gameWinRecord.cells.Where(cell => cell.win))
            {
                // The row index is mirrored: cell.row 0 uses the third array entry and row 2 uses
                // the first, so three rows are needed.
                diamondsAnimationsRows[2 - cell.row].cardsAnimations[cell.col].Show(animationRate);
            }
            yield return new WaitForSeconds(delayBeforeFX);
            AudioManager.PlaySound("exp-appear");
            diamondsFX.Play(true);
            diamonds.FinishOperation(id);
        }

        // The view refreshes even when no operation was started.
        UpdateView();
    }

    private IEnumerator ShowMovingFromSpinCoroutine()
    {
        var id = diamonds.StartExpFromSpin();
        if (id > 0)
        {
            var animationRate = diamonds.RateForSpin;
            diamondsAnimation.Show(animationRate);
            yield return new WaitForSeconds(delayBeforeFX);
            AudioManager.PlaySound("exp-appear");
            diamondsFX.Play(true);
            diamonds.FinishOperation(id);
            UpdateView();
            yield return new WaitForSeconds(animationDuration);
        }
    }
}
