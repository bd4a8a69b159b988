/// <summary>
/// Groups for DebugPanel.Print; each member's name becomes the log channel.
/// </summary>
public enum DebugPanelGroup
{
    Offers,
    AssetBundles,
}
