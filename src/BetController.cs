using System.Globalization;
using UnityEngine;

/// <summary>
/// The bet label with its up and down buttons, each enabled only while the bet can step that way.
/// </summary>
public class BetController : MonoBehaviour
{
    [SerializeField] protected UIButton betDownButton;
    [SerializeField] protected UILabel betLabel;
    [SerializeField] protected UIButton betUpButton;
    private Bet bet;

    protected void OnDestroy()
    {
        if (bet != null)
            bet.LevelChanged -= UpdateView;
    }

    protected void Start()
    {
        bet = GameContext.GameLogic.Bet;
        bet.LevelChanged += UpdateView;
        betDownButton.SetEventDelegate(OnBetDownButtonClick);
        betUpButton.SetEventDelegate(OnBetUpButtonClick);
        UpdateView();
    }

    /// <summary>
    /// Also called after a level-up, which raises the max bet.
    /// </summary>
    public void UpdateView()
    {
        betLabel.text = bet.Value.ToString(CultureInfo.InvariantCulture);
        betDownButton.isEnabled = bet.IsAllowPrevBetLevel;
        betUpButton.isEnabled = bet.IsAllowNextBetLevel;
    }

    private void OnBetDownButtonClick()
    {
        bet.SetPrevLevel();
    }

    private void OnBetUpButtonClick()
    {
        bet.SetNextLevel();
    }
}
