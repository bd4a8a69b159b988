using Billing;

/// <summary>
/// Sells the products through an Android store, Google Play unless a subclass names another. The
/// store is inited when it answers ready; each purchase comes back paid through OnPurchasedProduct
/// or unpaid through OnError.
/// </summary>
public class AndroidPurchaseManager : PurchaseManager
{
    private readonly AppStore store;

    public AndroidPurchaseManager() : this(AndroidPlatform.Google)
    {
    }

    protected AndroidPurchaseManager(AndroidPlatform platform)
    {
        store = new AppStore(platform);
    }

    public override string GetProductPriceById(string sku)
    {
        return store.GetPrice(sku);
    }

    public override void Purchase(string sku)
    {
        store.Purchase(sku, OnPurchaseFinished);
    }

    protected override void Init()
    {
        store.Init(OnStoreReady);
    }

    private void OnPurchaseFinished(string sku, bool paid, string info)
    {
        if (paid)
        {
            OnPurchasedProduct(sku);
        }
        else
        {
            OnError(sku);
            RaldanoBridge.SendEvent("Failed to purchase product " + info, 107L);
        }
    }

    private void OnStoreReady(bool ready)
    {
        if (ready)
        {
            IsInited = true;
        }
        else
        {
            RaldanoBridge.SendEvent("Error during payment manager initialization", 104L);
        }
    }
}
