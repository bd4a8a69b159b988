/*
 * A button that starts a social connect and reports success when the connect yields coins. The
 * prize label is the product's coin value times the max bet, e.g. 20 × 1000 shows "20000". The
 * handler is attached on click. It is removed after the first result or when the action is
 * disposed.
 */
namespace Offers
{
public class FacebookConnectAction : OfferPopupAction
{
	private readonly OfferUIData confirmPopup;

	private readonly FacebookManager facebook;

	private readonly long prize;

	public FacebookConnectAction(ActionData data, UIElement[] elements, ProductInfo product) : base(data, elements)
	{
		facebook = BaseGenericSingleton<FacebookManager>.Instance;
		InitializeButton("ButtonId", Connect);
		int virtual_product_is = product.virtual_product_is;
		prize = (long)virtual_product_is * GameContext.GameLogic.Bet.MaxBet;
		InitializeLabel("LabelId", prize.ToString());
	}

	public override void Dispose()
	{
		base.Dispose();
		facebook.RequestFinished -= Facebook_RequestFinished;
	}

	/// <summary>
	/// Unsubscribes first, so each Connect call is reported once. A result of zero or fewer coins
	/// counts as a user action without conversion.
	/// </summary>
	private void Facebook_RequestFinished(long coins)
	{
		facebook.RequestFinished -= Facebook_RequestFinished;
		if (coins > 0L)
		{
			AddCoins(coins);
			OnProcessed(new OfferActionEventArgs((ProductInfo)null, 1, 1));
		}
		else
		{
			OnProcessed(new OfferActionEventArgs((ProductInfo)null, 1, 0));
		}
	}

	private void Connect()
	{
		facebook.RequestFinished += Facebook_RequestFinished;
		facebook.Connect(string.Empty, prize);
	}
}
}
