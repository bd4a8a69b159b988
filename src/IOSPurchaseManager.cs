/*
 * Implements purchases on iOS by driving the IOSInAppPurchaseManager singleton. Init registers
 * listeners and loads the store, store initialization sets IsInited, and each completed
 * transaction becomes either a PurchasedProduct or an Error event on the base class.
 */
using UnionAssets.FLE;

public class IOSPurchaseManager : PurchaseManager
{
	/// <summary>
	/// The base constructor sets the default ids first; this one replaces all seven with entries 6
	/// to 12 of settings.InAppProducts, so that list must hold at least 13 items.
	/// </summary>
	public IOSPurchaseManager(IOSNativeSettings settings)
	{
		DozerCoins1 = settings.InAppProducts[6];
		DozerCoins2 = settings.InAppProducts[7];
		DozerCoins3 = settings.InAppProducts[8];
		DozerCoins4 = settings.InAppProducts[9];
		FruitTime1 = settings.InAppProducts[10];
		FruitTime2 = settings.InAppProducts[11];
		FruitTime3 = settings.InAppProducts[12];
	}

    public override string GetProductPriceById(string sku)
	{
		// Returns the store's localizedPrice, or an empty string when the store has no product
		// with this SKU.
		var product = ISN_Singleton<IOSInAppPurchaseManager>.Instance.GetProductById(sku);
		if (product != null)
		{
			return product.localizedPrice;
		}
		return string.Empty;
	}
	
	public override void Purchase(string sku)
	{
		ISN_Singleton<IOSInAppPurchaseManager>.Instance.buyProduct(sku);
	}

    protected override void Init()
    {
        // Listeners are attached before loadStore, so an event raised during loading still finds
        // them.
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.addEventListener("store_kit_initialized", new EventHandlerFunction(OnStoreKitInitialized));
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.addEventListener("transaction_complete", new DataEventHandlerFunction(OnProductBought));
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.loadStore();
    }

    private void OnProductBought(CEvent e)
    {
        var responce = e.data as IOSStoreKitResponse;
        if (responce != null && responce.error == null)
        {
            OnPurchasedProduct(responce.productIdentifier);
        }
        else if (responce == null || responce.error == null)
        {
            // Reached only when e.data is not an IOSStoreKitResponse, because a response with a
            // null error already took the first branch; no product id is available here.
            OnError(null);
            RaldanoBridge.SendEvent("Failed to purchase product", 107L); 
        }
        else
        {
            OnError(responce.productIdentifier);
            RaldanoBridge.SendEvent("Failed to purchase product" + responce.error.description + string.Format("Error code {0}", responce.error.code), 107L);
        }
    }

    private void OnStoreKitInitialized()
    {
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.removeEventListener("store_kit_initialized", new EventHandlerFunction(OnStoreKitInitialized));
        IsInited = true;
    }
}
