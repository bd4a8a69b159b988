using System;

/// <summary>
/// The cards of one reel column, from the bottom row up, as symbol keys.
/// </summary>
public class SlotColumn
{
    public SlotColumn(int[] rows)
    {
        Rows = rows;
    }

    public int[] Rows { get; private set; }

    public bool ContainsScatter
    {
        get { return Array.IndexOf(Rows, Constants.SCATTER_VALUE) >= 0; }
    }
}
