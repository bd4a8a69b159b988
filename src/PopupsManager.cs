/*
 * Groups the popup references into serializable nested classes, so the inspector shows them as
 * foldouts: the level popup, the full-screen ad, the invite offers with their confirmation, and
 * the download popup.
 */
using System;

/// <summary>
/// Holds the popups of the first scene, set in the inspector.
/// </summary>
public class PopupsManager : BaseGenericSingleton<PopupsManager>
{
    [Serializable]
    public class InGamePopups
    {
        public LevelPopup levelPopup;
    }

    [Serializable]
    public class AdPopups
    {
        public AdPopup adPopupFullScreen;
    }

    [Serializable]
    public class FacebookPopups
    {
        public OfferPopup invitesOfferPopup;
        public OfferPopup invitesOfferPopupDozer;
        public PurchaseConfirmationPopup invitesConfirmationPopup;
    }

    public InGamePopups inGamePopups;
    public AdPopups adPopups;
    public FacebookPopups facebookPopups;
    public Popup gameIsBeingDownloadedPopup;
}
