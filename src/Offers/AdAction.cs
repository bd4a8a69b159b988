/*
 * Base for ad-driven actions, keeping the ad provider that subclasses show and listen to.
 */
namespace Offers
{
public abstract class AdAction : OfferPopupAction
{
	protected readonly IAdProvider provider;

	protected AdAction(ActionData data, UIElement[] elements, IAdProvider provider) : base(data, elements)
	{
		this.provider = provider;
	}
}
}
