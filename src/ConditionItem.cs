/// <summary>
/// Holds a query, an operator and an integer value, with both strings starting as null.
/// </summary>
public class ConditionItem
{
    public ConditionItem()
    {
        this.query = null;
        this.op = null;
    }

    public string query { get; set; }
    public string op { get; set; }
    public int value { get; set; }
}
