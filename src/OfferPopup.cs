/*
 * Show logs the location on the FACEBOOK channel, writes the prize with a metric prefix and the
 * text, then shows. Start binds accept to raise Accepted and then hide, and binds close to hide
 * only.
 */
using System;
using UnityEngine;

/// <summary>
/// Offers a prize for an action (inviting friends): accepting raises Accepted before the popup
/// hides, closing only hides it.
/// </summary>
public class OfferPopup : Popup
{
    private const string LogChannelName = "FACEBOOK";

    [SerializeField]
    protected UILabel prizeLabel;
    [SerializeField]
    protected UILabel textLabel;
    [SerializeField]
    protected UIButton acceptButton;
    [SerializeField]
    protected UIButton closeButton;

    public event Action Accepted;

    protected void Start()
    {
        acceptButton.SetEventDelegate(OnAcceptButtonClick);
        closeButton.SetEventDelegate(Hide);
    }

    public void Show(long prize, string location, string text)
    {
        Logger.LogFormat("Offer popup shown at {0}", LogChannelName, location);
        prizeLabel.text = FormatUtility.FormatWithMetricPrefix(prize);
        textLabel.text = text;
        Show();
    }

    /// <summary>
    /// Accepted is raised before Hide, so listeners run while the popup is still showing and before
    /// Hided fires.
    /// </summary>
    private void OnAcceptButtonClick()
    {
        OnAccepted();
        Hide();
    }

    private void OnAccepted()
    {
        var handler = Accepted;
        if (handler != null)
            handler();
    }
}
