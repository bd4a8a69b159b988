/// <summary>
/// Pairs a product id with a virtual bonus that defaults to zero.
/// </summary>
public class PredefinedProduct
{
	public string id;

	public int virt_bonus;

	public PredefinedProduct()
	{
		virt_bonus = 0;
	}
}
