/*
 * A purchase button for one store product, worth a coin prize scaled by the player's max bet. It
 * fills price, coin and percentage labels and starts a purchase on click. It listens to the shared
 * payment manager only after a click, and only between click and Dispose. It reports the outcome
 * through OnProcessed.
 */
using UnityEngine;

namespace Offers
{
public class BuyCoinsAction : OfferPopupAction
{
	private readonly PaymentManager paymentManager;

	private readonly long prize;

	private readonly ProductInfo product;

	private readonly string skuKey;

	private readonly UIButton button;

	/// <summary>
	/// Max bet captured at construction; the prize and coin labels use this value even if the bet
	/// changes later.
	/// </summary>
	private readonly long bet;

	public BuyCoinsAction(ActionData data, UIElement[] elements, ProductInfo product)
		: base(data, elements)
	{
		GameLogicWrapper gameLogic = GameContext.GameLogic;
		bet = gameLogic.MaxBet;
		this.product = product;
		paymentManager = BaseGenericSingleton<PaymentManager>.Instance;
		skuKey = product.real_product_is;
		// For example, virtual_product_is 100 with max bet 500 gives a prize of 50000 coins.
		prize = (long)product.virtual_product_is * bet;
		button = InitializeButton("ButtonId", Buy);
		IntializeLabels(product);
		InitializeLabel("LavelLabelId", gameLogic.CurrentLevel.ToString());
	}

	/// <summary>
	/// Removes the payment handlers added in Buy so a disposed action no longer reacts to
	/// purchases.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		paymentManager.PurchaseSucceeded -= PaymentManager_PurchaseSucceeded;
		paymentManager.PurchaseError -= PaymentManager_PurchaseError;
	}

	/// <summary>
	/// Payment events are shared by every purchase, so only this action's SKU counts. A failure
	/// reports a user action with no conversion.
	/// </summary>
	private void PaymentManager_PurchaseError(object sender, PurchaseErrorArgs e)
	{
		if (skuKey == e.ProductId)
		{
			OnProcessed(new OfferActionEventArgs(product, 1, 0));
		}
	}

	/// <summary>
	/// Coins are added before the event is raised, so listeners see the new balance.
	/// </summary>
	private void PaymentManager_PurchaseSucceeded(object sender, PurchaseArgs purchaseArgs)
	{
		if (skuKey == purchaseArgs.ProductId)
		{
			AddCoins(prize);
			OnProcessed(new OfferActionEventArgs(product, 1, 1));
		}
	}

	/// <summary>
	/// When the offer timer runs out, shows a disabled-button object if the context names one;
	/// otherwise it disables the button itself.
	/// </summary>
	public override void TimeOut()
	{
		base.TimeOut();
		GameObject gameObjectFromContext = GetGameObjectFromContext("DisabledButtonId");
		if (gameObjectFromContext != null)
		{
			gameObjectFromContext.SetActive(true);
			button.gameObject.SetActive(false);
		}
		else
		{
			button.isEnabled = false;
		}
	}

	/// <summary>
	/// Does nothing while payments aren't initialized, so the click has no effect. Each click adds
	/// its handlers again.
	/// </summary>
	private void Buy()
	{
		if (paymentManager.IsInitialized)
		{
			paymentManager.PurchaseError += PaymentManager_PurchaseError;
			paymentManager.PurchaseSucceeded += PaymentManager_PurchaseSucceeded;
			paymentManager.PurchaseByKey(skuKey);
		}
	}

	/// <summary>
	/// Prices come from the store through the payment manager. Coin amounts are scaled by the bet
	/// and grouped, e.g. 50000 as "50,000".
	/// </summary>
	private void IntializeLabels(ProductInfo productInfo)
	{
		string productPriceById = paymentManager.GetProductPriceById(productInfo.real_product_is);
		InitializeLabel("RealProductIsLabelId", productPriceById);
		string productPriceById2 = paymentManager.GetProductPriceById(productInfo.real_product_was);
		InitializeLabel("RealProductWasLabelId", productPriceById2);
		string text = ((long)productInfo.virtual_product_is * bet).ToString("0,0");
		InitializeLabel("VirtualProductIsLabelId", text);
		string text2 = ((long)productInfo.virtual_product_was * bet).ToString("0,0");
		InitializeLabel("VirtualProductWasLabelId", text2);
		string text3 = string.Format("{0}%", productInfo.virtual_gain_percents);
		InitializeLabel("VirtualGainPercentsLabelId", text3);
		string text4 = string.Format("+{0}%", productInfo.virtual_gain_more_percents);
		InitializeLabel("VirtualGainMorePercentsLabelId", text4);
	}
}
}
