/*
 * Builds popup actions from their configured names, handing each the state it needs. The manager
 * sets products, ad provider, reward and coins context before it builds a popup. BuyCoins and
 * FacebookConnect actions each take the next unused product, so several buttons on one popup get
 * successive products.
 */
using System.Collections.Generic;

namespace Offers
{
public class ActionsFactory
{
	private IList<ProductInfo> currentProducts;

	/// <summary>
	/// Index of the next product to hand out; SetProducts resets it to 0.
	/// </summary>
	private int currentProductIndex;

	private IAdProvider adProvider;

	private long coinsContext;

	private long reward;

	/// <summary>
	/// Returns null for unknown names and when the products run out. The caller skips null actions,
	/// so those buttons get no behaviour.
	/// </summary>
	public OfferPopupAction GetAction(ActionData data, UIElement[] elements)
	{
		switch (data.name)
		{
		case "Close":
			return new CloseAction(data, elements);
		case "FacebookConnect":
		{
			ProductInfo nextProduct3 = GetNextProduct();
			if (nextProduct3 != null)
			{
				return new FacebookConnectAction(data, elements, nextProduct3);
			}
			return null;
		}
		case "Confirm":
			return new ConfirmAction(data, elements, reward);
		case "BuyCoins":
		{
			ProductInfo nextProduct2 = GetNextProduct();
			if (nextProduct2 != null)
			{
				return new BuyCoinsAction(data, elements, nextProduct2);
			}
			return null;
		}
		case "Ad":
			return new UnityAdAction(data, elements);
		case "Interstitial":
			return new InterstitialAdAction(adProvider);
		case "RewardedVideo":
			return new RewardedVideoAdAction(data, elements, adProvider, coinsContext);
		default:
			return null;
		}
	}

	public void SetReward(long rewardValue)
	{
		reward = rewardValue;
	}

	public void SetAdProvider(IAdProvider provider)
	{
		adProvider = provider;
	}

	public void SetProducts(IList<ProductInfo> products)
	{
		currentProducts = products;
		currentProductIndex = 0;
	}

	/// <summary>
	/// Hands out products in list order. With products [A, B], three BuyCoins actions get A, B,
	/// then null.
	/// </summary>
	private ProductInfo GetNextProduct()
	{
		if (currentProducts != null && currentProducts.Count > currentProductIndex)
		{
			ProductInfo result = currentProducts[currentProductIndex];
			currentProductIndex++;
			return result;
		}
		return null;
	}

	public void SetCoinsContext(long coinsContextValue)
	{
		coinsContext = coinsContextValue;
	}
}
}
