/*
 * A close button that also shows the reward, grouped by thousands, on its label.
 */
namespace Offers
{
public class ConfirmAction : CloseAction
{
	public ConfirmAction(ActionData data, UIElement[] elements, long reward) : base(data, elements)
	{
		long num = reward;
		InitializeLabel("LabelId", num.ToString("#,0"));
	}
}
}
