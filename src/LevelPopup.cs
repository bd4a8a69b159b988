/*
 * Show(Diamonds) stores the level logic and fills both labels before showing. The collect button,
 * bound in Start, later acts on that stored object, so Show must run before any click.
 */
using System;
using System.Globalization;
using GameLogic;
using UnityEngine;

/// <summary>
/// Shows the level reached and its bonus; collecting takes the bonus into the shown balance and
/// raises CoinsChanged.
/// </summary>
public class LevelPopup : Popup
{
    [SerializeField] protected UILabel bonusLabel;
    [SerializeField] protected UIButton collectButton;
    [SerializeField] protected UILabel levelLabel;
    private Diamonds diamonds;

    public event Action CoinsChanged;

    protected void Start()
    {
        collectButton.SetEventDelegate(OnCollectButtonClick);
    }

    public void Show(Diamonds diamondsLogic)
    {
        diamonds = diamondsLogic;
        levelLabel.text = diamonds.CurrentLevel.ToString(CultureInfo.InvariantCulture);

        // Only GBT_COINS records are summed and other bonus types are left out of the label; for
        // example, coin records of 100 and 50 show 150.
        long bonus = 0;
        foreach (var record in diamonds.NextLevelBonus)
        {
            if (record.type == GameBonusType.GBT_COINS)
                bonus += record.value;
        }
        bonusLabel.text = bonus.ToString(CultureInfo.InvariantCulture);

        Show();
    }

    private void OnCollectButtonClick()
    {
        diamonds.TakeBonus();
        AudioManager.PlaySound(Constants.Audio.FX_COIN_ADD);

        var handler = CoinsChanged;
        if (handler != null)
            handler();

        Hide();
    }
}
