/*
 * Connects the Coins model to the HUD. It keeps an odometer and a win label in step with the
 * model, plays a sound and a coin particle effect when coins are added, and gates the doubler
 * button. Initialize must run before any coin method, because coins is set only there. A spin win
 * runs as a coroutine action: it starts a coin operation, shows the coins moving, finishes the
 * operation after delayBeforeFX, then waits animationDuration. The doubler starts from the button
 * click and ends in FinishDoubler.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CoinsController : MonoBehaviour
{
    [SerializeField] protected float animationDuration;
    [SerializeField] protected BuyCoinsController buyCoinsController;
    [SerializeField] protected CoinsAnimation coinsAnimation;
    [SerializeField] protected ParticleSystem coinsFX;
    [SerializeField] protected float delayBeforeFX;
    [SerializeField] protected DoublerButtonController doubleButton;
    [SerializeField] protected Odometer odometer;
    [SerializeField] protected UILabel winLabel;
    private Coins coins;
    private LevelPopup levelPopup;
    private long winLabelValue;

    public static CoinsController Instance { get; private set; }

    protected void Awake()
    {
        Instance = this;
    }

    protected void OnDestroy()
    {
        if (levelPopup != null)
            levelPopup.CoinsChanged -= LevelPopup_CoinsChanged;

        Instance = null;
    }

    protected void Start()
    {
        if (doubleButton != null)
        {
            doubleButton.IsEnabled = false;
            doubleButton.Click += OnDoubleButtonClick;
        }
    }

    public void AddCoins(long value, bool withSound = true)
    {
        coins.Add(value);
        ShowAddCoinsAnimation(withSound);
    }

    public void BuyCoins(long value)
    {
        coins.Buy(value);
        ShowAddCoinsAnimation();
    }

    public void FinishDoubler(long coinsValue)
    {
        coins.FinishDoublerGame(coinsValue);
        // The double button is turned off whatever the outcome; the result then becomes the
        // displayed win.
        TryEnableDoubleButton(false);        
        SetWinText(coinsValue);
        // A zero result updates only the win label, with no effect or sound.
        if (coinsValue > 0)
            ShowAddCoinsAnimation();
    }

    public ExecutingAction GetShowCoinsMovingAction(List<GameLogic.GameTotalWinRecord> gameClassWin)
    {
        // The coroutine is wrapped so the caller can sequence it as an ExecutingAction instead of
        // starting it directly.
        return new CoroutineAction(this, ShowCoinsMoving(gameClassWin));
    }

    public void Initialize(Coins coinsLogic)
    {
        coins = coinsLogic;
        odometer.InitializeValue(coins.Value);
        SetWinText(coins.CurrentWin);

        levelPopup = PopupsManager.Instance.inGamePopups.levelPopup;
        if (levelPopup != null)
            levelPopup.CoinsChanged += LevelPopup_CoinsChanged;
    }

    public void ShowAddCoinsAnimation(bool withSound = true)
    {
        if (withSound)
            AudioManager.PlaySound("fx-coin-add");
        if (coinsFX != null)
            coinsFX.Play(true);

        UpdateView();
    }

    public void TryEnableDoubleButton(bool value)
    {
       // Enabling needs all of these: a true argument, a positive current win, a positive
       // displayed win and a doubler not yet played. Any failed condition turns the button off.
       if (value && coins.CurrentWin > 0 && winLabelValue > 0 &&  !coins.DoubleGamePlayed)
            doubleButton.IsEnabled = true;
        else
            doubleButton.IsEnabled = false;
    }

    public void UpdateView()
    {
        var value = coins.Value;
        // A drop, such as after paying a bet, re-initializes the odometer at the new value; only
        // an equal or higher value goes through UpdateValue.
        if (odometer.TargetValue > value)
            odometer.InitializeValue(value);
        else
            odometer.UpdateValue(value);
    }

    public void UpdateWinResult()
    {
        SetWinText(coins.CurrentWin);
    }

    private void LevelPopup_CoinsChanged()
    {
        UpdateView();
    }

    private void OnDoubleButtonClick()
    {
        // A click after the doubler was already played for this win is ignored.
        if (!coins.DoubleGamePlayed)
        {
            coins.StartDoublerGame();
            var mgManager = MinigamesManager.Instance;
            mgManager.StartDoublerGame(coins.CurrentWin);
        }
    }

    private void FinishOperationAnimation(int id)
    {
        AudioManager.PlaySound("fx-coin-add");
        if (coinsFX != null)
            coinsFX.Play(true);
        // The operation is finished before UpdateView, so the odometer reads the balance that
        // includes it.
        coins.FinishOperation(id);
        UpdateView();
    }

    private void SetWinText(long value)
    {
        winLabelValue = value;
        if (winLabel != null)
            winLabel.text = value.ToString(CultureInfo.InvariantCulture);
    }

    private IEnumerator ShowCoinsMoving(List<GameLogic.GameTotalWinRecord> gameClassWin)
    {
        // A non-positive id means there is no win to show, and the coroutine ends without
        // animation or delay.
        var id = coins.StartCoinsWin();
        if (id > 0)
        {
            coinsAnimation.Show(gameClassWin);
            yield return new WaitForSeconds(delayBeforeFX);
            FinishOperationAnimation(id);
            yield return new WaitForSeconds(animationDuration);
        }
    }
}
