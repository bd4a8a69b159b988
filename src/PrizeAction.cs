/// <summary>
/// Base for executing actions that report a long Prize, which only subclasses can set.
/// </summary>
public abstract class PrizeAction : ExecutingAction
{
    public long Prize { get; protected set; }
}
