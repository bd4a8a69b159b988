/// <summary>
/// Before-and-after record of a real product id and a virtual amount, plus two integer gain
/// percentages.
/// </summary>
public class ProductInfo
{
	public ProductInfo()
	{
	}

	public string real_product_was { get; set; }

	public string real_product_is { get; set; }

	public int virtual_product_was { get; set; }

	public int virtual_product_is { get; set; }

	public int virtual_gain_percents { get; set; }


	public int virtual_gain_more_percents { get; set; }
}
