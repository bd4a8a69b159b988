/// <summary>
/// Sells the products through the Amazon Appstore.
/// </summary>
public class AmazonPurchaseManager : AndroidPurchaseManager
{
    /// <summary>
    /// The payment manager that creates this one; the store answers through callbacks, so it is
    /// not kept.
    /// </summary>
    public AmazonPurchaseManager(PaymentManager paymentManager) : base(AndroidPlatform.Amazon)
    {
    }
}
