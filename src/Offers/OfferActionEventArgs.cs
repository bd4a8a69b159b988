/*
 * The outcome of a popup action: which product or reward, whether the user acted and whether it
 * converted. Succesfull requires both flags to be 1. GetPrize prefers the product's coin value
 * times the current max bet, e.g. 50 × 200 = 10000, and falls back to Reward otherwise.
 */
using System;

namespace Offers
{
public class OfferActionEventArgs : EventArgs
{
	public int Converted
	{
		get;
		private set;
	}

	public ProductInfo Product
	{
		get;
		private set;
	}

	public int Reward
	{
		get;
		private set;
	}

	public int UserAction
	{
		get;
		private set;
	}

	public bool Succesfull
	{
		get
		{
			return UserAction == 1 && Converted == 1;
		}
	}

	public OfferActionEventArgs(int reward, int userAction, int converted)
	{
		Reward = reward;
		UserAction = userAction;
		Converted = converted;
	}

	/// <summary>
	/// Leaves Reward at 0. GetPrize then uses the product, or returns 0 if the product is null.
	/// </summary>
	public OfferActionEventArgs(ProductInfo product, int userAction, int converted)
	{
		Product = product;
		UserAction = userAction;
		Converted = converted;
	}

	public long GetPrize()
	{
        long prize;
		if (Product != null)
		{
			prize = Product.virtual_product_is * GameContext.GameLogic.MaxBet;
		}
		else
		{
			prize = Reward;
		}
		return prize;
	}
}

}
