/// <summary>
/// A step of work that, once done, executes the actions linked after it.
/// </summary>
public abstract class ExecutingAction
{
    public virtual ExecutingAction[] NextActions { get; set; }

    public abstract void Execute();

    /// <summary>
    /// Cuts the links, so that finishing later starts nothing.
    /// </summary>
    public void BreakConnections()
    {
        NextActions = null;
    }

    protected void InvokeNextActions()
    {
        // Copied first: a next action may break this action's links while they run.
        var nextActions = NextActions;
        if (nextActions != null)
        {
            foreach (var action in nextActions)
                action.Execute();
        }
    }
}
