/// <summary>
/// Pairs a product id with an integer reward amount.
/// </summary>
public class PriceTierItem
{
	public PriceTierItem()
	{
	}

	public string product_id { get; set; }

	public int reward { get; set; }
}
