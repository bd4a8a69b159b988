/*
 * Handles purchases through the Windows Store wrapper. Init loads either a license.xml test file
 * or live license and listing data, and the listing callback sets IsInited and replays consumables
 * that the store still reports as unfulfilled. A purchase counts only when the store reports
 * success and consumable fulfillment also succeeds, and only then is PurchasedProduct raised.
 * Otherwise Error is raised, with event code 107 for the purchase step or 106 for fulfillment.
 */
using System;
using Prime31.MetroStore;

public class WindowsStorePurchaseManager : PurchaseManager
{
    private ListingInformation listingInformation;

    public WindowsStorePurchaseManager(bool test)
    {
        Test = test;
    }

    public bool Test { get; set; }

    public override string GetProductPriceById(string sku)
    {
        try
        {
            ProductListing productListing;
            if (listingInformation != null &&
                listingInformation.productListings != null &&
                listingInformation.productListings.TryGetValue(sku, out productListing))
            {
                return productListing.formattedPrice;
            }
        }
        catch (Exception)
        {
        }

        return string.Empty;
    }
    
    public override void Purchase(string sku)
    {
        Store.requestProductPurchase(sku, (purchaseResults, error) => { RequestProductPurchaseFinish(sku, purchaseResults, error); });
    }

    protected override void Init()
    {
        if (Test)
        {
            Store.loadTestingLicenseXmlFile("license.xml", SetListing);
        }
        else
        {
            Store.getLicenseInformation();
            Store.loadListingInformation(SetListing);
        }
    }

    /// <summary>
    /// Because PurchasedProduct is raised only after fulfillment succeeds, a failed fulfillment
    /// grants nothing and raises Error instead.
    /// </summary>
    private void AfterProductFulfillment(string sku, FulfillmentResult result, Exception exception)
    {
        if (exception == null && result == FulfillmentResult.Succeeded)
        {
            OnPurchasedProduct(sku);
        }
        else
        {
            OnError(sku);
            RaldanoBridge.SendEvent("Failed to consume product", 106L);
        }
    }

    private void RequestProductPurchaseFinish(string sku, PurchaseResults purchaseResults, Exception error)
    {
        // error is checked first, so purchaseResults is read only when no error came back.
        if (error == null && purchaseResults.status == ProductPurchaseStatus.Succeeded)
        {
            // Report the purchase to the store
            Store.reportConsumableFulfillment(sku, purchaseResults.transactionId,
                                              (result, exception) => { AfterProductFulfillment(sku, result, exception); });
        }
        else
        {
            OnError(sku);
            RaldanoBridge.SendEvent("Failed to purchase product", 107L);
        }
    }

    private void SetListing(ListingInformation info)
    {
        listingInformation = info;
        if (info != null && info.productListings != null)
        {
            IsInited = true;

            // Each unfulfilled consumable goes through the same fulfillment path, so a purchase
            // interrupted earlier raises PurchasedProduct now; items that come back with an
            // exception are skipped silently.
            Store.loadUnfulfilledConsumables(
                (product, exception) =>
                {
                    if (exception == null)
                    {
                        Store.reportConsumableFulfillment(product.productId, product.transactionId,
                            (result, error) => { AfterProductFulfillment(product.productId, result, error); });
                    }
                });
        }
    }
}
