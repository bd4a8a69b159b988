/*
 * Animates the gift-coins bonus panel and lets the player collect the gift. Coins is looked up
 * lazily from GameContext. Update watches the IsGiftCoins flag and plays the matching clip with
 * sound on each change, while Start snaps to the clip's end without sound. Any of the buttons
 * takes the gift, shows its amount, and after animationDelay refreshes the coin display and enters
 * the gift-coins offer location.
 */
using System.Collections;
using UnityEngine;

public class GiftCoinsController : MonoBehaviour
{
    [SerializeField] protected float animationDelay;
    [SerializeField] protected UIButton[] buttons;
    [SerializeField] protected CoinsController coinsController;
    [SerializeField] protected UILabel giftLabel;

    [SerializeField] protected Animation mainAnimation;

    private Coins coins;
    private bool isGiftCoins;

    private Coins Coins
    {
        get
        {
            if (coins == null)
            {
                var gameLogic = GameContext.GameLogic;
                if (gameLogic != null)
                    coins = gameLogic.Coins;
            }
            return coins;
        }
    }

    protected void Start()
    {
        // Start reads Coins without a null check, so the game logic must already exist by then.
        isGiftCoins = Coins.IsGiftCoins;
        SetGiftMode(false);

        foreach (var button in buttons)
        {
            button.SetEventDelegate(OnGiftCoinsButtonClick);    
        }
    }

    protected void Update()
    {
        if (Coins != null)
        {
            // Only a change of the flag triggers the clip, so it plays once per transition, not
            // every frame.
            if (Coins.IsGiftCoins != isGiftCoins)
            {
                isGiftCoins = Coins.IsGiftCoins;
                SetGiftMode(true);
            }
        }
    }

    public void OnGiftCoinsButtonClick()
    {
        gameObject.SetActive(true);
        if (Coins.IsGiftCoins)
        {
            // TakeGiftCoins returns the amount given; it feeds both the label and the offer
            // location.
            var giftValue = Coins.TakeGiftCoins();
            StartCoroutine(ShowAddCoinsAnimation(animationDelay, giftValue));
            if (giftLabel != null)
                giftLabel.text = giftValue.ToString("0,0");
        }
    }

    private void SetGiftMode(bool animated)
    {
        var clipName = Coins.IsGiftCoins
            ? "Bonus-time-is-over"
            : "Bonus-collecting";

        if (animated)
        {
            mainAnimation.Play(clipName);
            AudioManager.PlaySound(clipName);
        }
        else
        {
            var state = mainAnimation[clipName];
            // Sampling at the clip's length poses the panel at its final frame without playing the
            // clip.
            mainAnimation.gameObject.SampleAnimation(state.clip, state.length);
        }
    }

    private IEnumerator ShowAddCoinsAnimation(float delay, long giftValue)
    {
        yield return new WaitForSeconds(delay);
        coinsController.ShowAddCoinsAnimation();
        Offers.OffersManager.Instance.EnterToOfferLocation(ScenarioLocation.GiftCoins, giftValue);
    }
}
