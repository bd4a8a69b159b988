/// <summary>
/// Executes its actions one after another, each when the one before finishes, and goes on after
/// the last.
/// </summary>
public class LinearMultyAction : ExecutingAction
{
    private readonly ExecutingAction[] actions;

    public LinearMultyAction(ExecutingAction[] actions)
    {
        this.actions = actions;
        for (var i = 0; i < actions.Length - 1; i++)
            actions[i].NextActions = new[] { actions[i + 1] };
        if (actions.Length > 0)
            actions[actions.Length - 1].NextActions = new ExecutingAction[] { new FunctionalityAction(InvokeNextActions) };
    }

    public override void Execute()
    {
        if (actions.Length > 0)
            actions[0].Execute();
        else
            InvokeNextActions();
    }
}
