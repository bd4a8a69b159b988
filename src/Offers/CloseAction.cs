/*
 * A button that closes the offer. It reports no user action and no conversion, so the offer counts
 * as declined.
 */
namespace Offers
{
public class CloseAction : OfferPopupAction
{
	public CloseAction(ActionData data, UIElement[] elements) : base(data, elements)
	{
		InitializeButton("ButtonId", Close);
	}

	private void Close()
	{
		OnProcessed(new OfferActionEventArgs((ProductInfo)null, 0, 0));
	}
}
}
