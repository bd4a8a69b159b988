using System.Collections;
using System.Linq;
using GameLogic;
using Offers;
using UnityEngine;

/// <summary>
/// Runs the game scene's spin. A press of the spin button spins the model when the coins cover the
/// bet (else the OutOfCoinsSpin offers open): the button is disabled, the bet taken is shown and
/// the reels turn to the model's result, dramatically after the second scatter when two land before
/// the last column. When they stop, the winning cards freeze, the win and the diamonds are shown,
/// the level is checked, the doubler is offered, SpinFinished is raised and the button comes back.
/// Free spins switch the reels' look while the model has any.
/// </summary>
public class SpinController : MonoBehaviour
{
    [SerializeField] protected SlotsController slotsController;
    private Freezer freezer;
    private bool freeSpinMode;
    private GameLogicWrapper gameLogic;
    private UIBridge ui;

    protected void OnDestroy()
    {
        if (slotsController != null)
            slotsController.AnimationFinish -= SlotsController_AnimationFinish;
    }

    protected void Start()
    {
        gameLogic = GameContext.GameLogic;
        ui = UIBridge.Instance;
        ui.coinsController.Initialize(gameLogic.Coins);
        ui.diamondsController.Initialize(gameLogic.Diamonds);

        slotsController.Initialize(gameLogic.Columns);
        slotsController.AnimationFinish += SlotsController_AnimationFinish;
        freezer = ui.gameMechanic == GameLogicList.MythicMaiden
            ? new MythicMaidenFreezer(slotsController)
            : new Freezer(slotsController);
        UpdateFreeSpinMode();
    }

    protected void Update()
    {
        var spinButton = ui.spinButtonController;
        if (spinButton.Pressed)
        {
            spinButton.Pressed = false;
            Spin();
        }
    }

    private void FinishSpin()
    {
        ui.diamondsController.CheckNewLevel();
        ui.betController.UpdateView();
        ui.coinsController.TryEnableDoubleButton(true);
        gameLogic.FinishSpin();
        ui.spinButtonController.IsButtonEnable = true;
    }

    /// <summary>
    /// The column of the second scatter, or -1 when fewer than two columns hold one.
    /// </summary>
    private static int GetSecondScatterColumn(SlotColumn[] columns)
    {
        var scatters = 0;
        for (var i = 0; i < columns.Length; i++)
        {
            if (columns[i].ContainsScatter && ++scatters == 2)
                return i;
        }
        return -1;
    }

    private void SlotsController_AnimationFinish()
    {
        var freezeTime = freezer.FreezeCards(gameLogic.CardsWin.cells.Where(cell => cell.win));
        ui.coinsController.UpdateWinResult();
        ui.diamondsController.ShowCardsAnimations(gameLogic.CardsWin);
        ui.diamondsController.ShowDiamondsMovingFromSpinButton(gameLogic.SpinWin);
        UpdateFreeSpinMode();

        var actions = new ExecutingAction[]
        {
            new CoroutineAction(this, Wait(freezeTime)),
            ui.coinsController.GetShowCoinsMovingAction(gameLogic.Wins),
            new FunctionalityAction(FinishSpin)
        };
        new LinearMultyAction(actions).Execute();
    }

    private void Spin()
    {
        if (!gameLogic.Spin())
        {
            OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.OutOfCoinsSpin, 0L);
            return;
        }

        ui.spinButtonController.IsButtonEnable = false;
        gameLogic.Coins.ProcessTurn();
        ui.coinsController.UpdateView();

        var columns = gameLogic.Columns;
        var secondScatterColumn = GetSecondScatterColumn(columns);
        if (secondScatterColumn >= 0 && secondScatterColumn < columns.Length - 1)
            slotsController.AnimateDramatically(columns, secondScatterColumn);
        else
            slotsController.Animate(columns);
    }

    /// <summary>
    /// Free spin mode follows the model: on while it has free spins.
    /// </summary>
    private void UpdateFreeSpinMode()
    {
        var freeSpins = gameLogic.FreeSpins > 0;
        if (freeSpins != freeSpinMode)
        {
            freeSpinMode = freeSpins;
            slotsController.SetFreeSpinMode(freeSpins);
        }
    }

    private IEnumerator Wait(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }
}
