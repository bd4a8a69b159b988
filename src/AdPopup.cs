using UnityEngine;

/// <summary>
/// The full-screen cross-promotion of the synced game: its splash or icon and its name, a button
/// that launches it and a button that closes the popup.
/// </summary>
public class AdPopup : Popup
{
    public enum AdShowingMode
    {
        Purchase,
    }

    [SerializeField] protected UITexture texture;
    [SerializeField] protected UILabel nameLabel;
    [SerializeField] protected UIButton launchButton;
    [SerializeField] protected UIButton closeButton;

    private bool preloadAfterLaunch;

    protected void Awake()
    {
        launchButton.SetEventDelegate(LaunchButtonClick);
        closeButton.SetEventDelegate(Hide);
    }

    /// <summary>
    /// The popup can show the icon or the splash, so both must be loaded.
    /// </summary>
    public bool IsSyncDataReady()
    {
        return RaldanoBridge.Instance.IsSyncDataReady(true, true);
    }

    /// <summary>
    /// Shows the synced game's splash, or its icon when withSplash is false. When
    /// preloadAfterLaunch is set, the next synced game is preloaded on return from the launched
    /// one.
    /// </summary>
    public void Show(bool withSplash, AdShowingMode mode, bool preloadAfterLaunch)
    {
        var syncInfo = RaldanoBridge.Instance.LastSyncInfo;
        texture.mainTexture = withSplash ? syncInfo.splashTexture : syncInfo.texture;
        nameLabel.text = syncInfo.name;
        this.preloadAfterLaunch = preloadAfterLaunch;

        Logger.LogFormat("Ad popup shown for {0}", "ADVERTIZER", mode);
        Show();
    }

    private void LaunchButtonClick()
    {
        RaldanoBridge.Instance.LaunchSync(preloadAfterLaunch);
        Hide();
    }
}
