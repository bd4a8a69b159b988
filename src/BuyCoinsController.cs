/*
 * Drives the buy-coins button. Depending on the application mode, a click either opens the
 * purchase offer flow or grants coins and shows a full-screen ad popup. Once the game logic
 * exists, the controller subscribes to spin and minigame-mode events. It grants coins when the ad
 * minigame mode starts, and it pulses the button animation while coins are low. Instance points to
 * the last started controller and is cleared on destroy only if it still points to this one.
 */
using System.Collections;
using UnityEngine;

public class BuyCoinsController : MonoBehaviour
{
    [SerializeField] protected Animation animationComponent;
    public UIButton buyCoinsButton;
    [SerializeField] protected CoinsController coinsController;
    private bool animated;
    private bool buyCoinsPopupWasShown;
    private GameLogicWrapper gameLogic;

    public static BuyCoinsController Instance { get; private set; }

    protected void OnDestroy()
    {
        if (gameLogic != null)
        {
            gameLogic.SpinFinished -= GameLogic_SpinFinished;
            gameLogic.MinigamesModeChanged -= GameLogic_MinigamesModeChanged;
        }

        // This check keeps a newer controller registered when an older one is destroyed later.
        if (Instance == this)
            Instance = null;
    }

    protected void Start()
    {
        buyCoinsButton.SetEventDelegate(BuyCoinsButtonClick);
        Instance = this;

        StartCoroutine(SubscribeToGameLogic());
    }

    private void GameLogic_MinigamesModeChanged()
    {
        // Only a change into the Ad mode grants coins; changes to any other mode do nothing.
        if (gameLogic.MinigamesMode == MinigamesMode.Ad)
            coinsController.AddCoins(10000);
    }

    private void GameLogic_SpinFinished()
    {
        CheckAnimation();
    }

    private void AdCoins()
    {
        var adPopup = PopupsManager.Instance.adPopups.adPopupFullScreen;
        // Coins are granted only when the popup is not already showing and its data is ready;
        // otherwise the click only plays the sound.
        if (!adPopup.IsShowing && adPopup.IsSyncDataReady())
        {
            coinsController.AddCoins(3450);
            adPopup.Show(true, AdPopup.AdShowingMode.Purchase, false);
        }
    }

    private void BuyCoinsButtonClick()
    {
        // In purchases mode a click opens the offer flow, and does nothing while payments are
        // uninitialized; any other mode grants coins through the ad popup.
        if (ApplicationManager.Instance.CurrentMode == ApplicationManager.Mode.prch)
        {
            if (PaymentManager.Instance.IsInitialized)
            {
                AudioManager.PlaySound("BuyCoinsButtonClick");
                Offers.OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.BuyCoins, 0L);
            }
        }
        else
        {
            AudioManager.PlaySound("BuyCoinsButtonClick");
            AdCoins();
        }
    }

    private void CheckAnimation()
    {
        var gameLogic = GameContext.GameLogic;
        var maxBet = gameLogic.Bet.MaxBet;
        var coins = gameLogic.Coins.Value;
        // The button animates while coins are below three maximum bets. For example, with a max
        // bet of 500, 1400 coins gives 1500 > 1400, so it animates; 1500 coins stops it.
        if (maxBet*3 > coins)
            StartAnimation();
        else
            StopAnimation();
    }

    private void StartAnimation()
    {
        if (!animated)
        {
            animated = true;
            if (animationComponent != null)
                animationComponent.Play();
        }
    }

    private void StopAnimation()
    {
        if (animated)
        {
            animated = false;
            if (animationComponent != null)
            {
                animationComponent.Stop();
                // Sampling frame 0 puts the object back in the clip's first pose, since stopping
                // alone leaves it wherever it was.
                animationComponent.gameObject.SampleAnimation(animationComponent.clip, 0);
            }
        }
    }

    private IEnumerator SubscribeToGameLogic()
    {
        // GameContext.GameLogic may still be null at Start, so the coroutine polls once per frame
        // until it exists.
        while (GameContext.GameLogic == null)
            yield return null;

        gameLogic = GameContext.GameLogic;
        gameLogic.SpinFinished += GameLogic_SpinFinished;
        gameLogic.MinigamesModeChanged += GameLogic_MinigamesModeChanged;

        // The first check runs at once so the button reflects the starting balance before any
        // spin.
        CheckAnimation();
    }
}
