using Billing;

/// <summary>
/// Sells the products through the Amazon Appstore. The store is inited when it answers ready;
/// each purchase comes back paid through OnPurchasedProduct or unpaid through OnError.
/// </summary>
public class AmazonPurchaseManager : PurchaseManager
{
    private readonly AppStore store;

    /// <summary>
    /// The payment manager that creates this one; the store answers through callbacks, so it is
    /// not kept.
    /// </summary>
    public AmazonPurchaseManager(PaymentManager paymentManager)
    {
        store = new AppStore(AndroidPlatform.Amazon);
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
