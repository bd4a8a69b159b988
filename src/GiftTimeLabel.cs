/*
 * Shows the countdown until the next coin gift, or the gift time string once a gift is available.
 * While counting down, it redraws only when GiftTime changes and saves Coins whenever that value
 * is a multiple of ten. Once a gift appears, it redraws once and waits until counting resumes.
 */
using UnityEngine;

[RequireComponent(typeof (UILabel))]
public class GiftTimeLabel : MonoBehaviour
{
    [SerializeField] protected string template;

    private Coins coins;
    private bool isGiftCoins;
    private int lastSeconds = -1;
    private UILabel timeLabel;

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
        timeLabel = GetComponent<UILabel>();
    }

    protected void Update()
    {
        if (Coins != null)
        {
            if (!Coins.IsGiftCoins)
            {
                // Clearing the flag lets the label redraw again the next time a gift becomes
                // available.
                isGiftCoins = false;
                var seconds = Coins.GiftTime;
                if (lastSeconds != seconds)
                {
                    // For example, the state is saved at 120, 110 and 100 seconds left, but not at
                    // the seconds in between.
                    if (seconds % 10 == 0)
                        Coins.Save();
                    UpdateTimeLabel();
                    lastSeconds = seconds;
                }
            }
            else if (!isGiftCoins)
            {
                isGiftCoins = true;
                UpdateTimeLabel();
            }
        }
    }

    private void UpdateTimeLabel()
    {
        var time = Coins.GiftTimeString;
        // An empty template shows the time string alone; otherwise the string fills the template's
        // {0}.
        timeLabel.text = string.IsNullOrEmpty(template) ? time : string.Format(template, time);
    }
}
