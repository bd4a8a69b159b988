/// <summary>
/// Debug lines by group; they go to the log under the group's name.
/// </summary>
public static class DebugPanel
{
    public static void Print(string text, DebugPanelGroup group)
    {
        Logger.Log(text, group.ToString());
    }
}
