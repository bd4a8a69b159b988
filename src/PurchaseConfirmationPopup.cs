using UnityEngine;

/// <summary>
/// Confirms the coins just earned; its button hides it.
/// </summary>
public class PurchaseConfirmationPopup : Popup
{
    [SerializeField]
    protected UILabel prizeLabel;
    [SerializeField]
    protected UILabel textLabel;
    [SerializeField]
    protected UIButton okButton;

    protected void Start()
    {
        okButton.SetEventDelegate(Hide);
    }

    public void Show(long prize, string text)
    {
        prizeLabel.text = FormatUtility.FormatWithMetricPrefix(prize);
        textLabel.text = text;
        Show();
    }
}
