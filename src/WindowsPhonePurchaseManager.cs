/*
 * Handles purchases through the Windows Phone store wrapper. Init optionally installs a generated
 * test catalog, then requests license and listing information, and the listing callback stores the
 * catalog and sets IsInited. When the store reports success, a purchase reports fulfillment and
 * then raises PurchasedProduct; any error raises Error and sends event code 107.
 */
using System;
using Prime31.WinPhoneStore;

public class WindowsPhonePurchaseManager : PurchaseManager
{
    /// <summary>
    /// Null until the listing callback runs, so price lookups return an empty string before then.
    /// </summary>
    private ListingInformation listingInformation;

    public WindowsPhonePurchaseManager(bool test)
    {
        Test = test;
    }

    public bool Test { get; set; }

    /// <summary>
    /// Any exception during the lookup is swallowed and treated like a missing SKU, so callers only
    /// ever receive a price or an empty string.
    /// </summary>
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
        Store.requestProductPurchase(sku, (purchaseResults, error) => { RequestProductPurchaseFinish(sku, error); });
    }

    protected override void Init()
    {
        if (Test)
        {
            // The test catalog lists coins_1 to coins_6 and dozer_coins_1 to dozer_coins_4, so
            // fruit_time and tier SKUs are absent in test mode and get empty prices.
            string xml = "<?xml version=\"1.0\"?><ProductListings>" +
                         GetTestProduct("coins_1", "1.99") +
                         GetTestProduct("coins_2", "2.99") +
                         GetTestProduct("coins_3", "3.99") +
                         GetTestProduct("coins_4", "4.99") +
                         GetTestProduct("coins_5", "5.99") +
                         GetTestProduct("coins_6", "6.99") +
                         GetTestProduct("dozer_coins_1", "0.99") +
                         GetTestProduct("dozer_coins_2", "1.99") +
                         GetTestProduct("dozer_coins_3", "2.99") +
                         GetTestProduct("dozer_coins_4", "3.99") +
                         "</ProductListings>";

            Store.loadTestingLicenseXml(xml);
        }

        // Runs in test mode as well, after the test license has been loaded.
        Store.getLicenseInformation();
        Store.loadListingInformation(SetListing);
    }

    private void AfterProductFulfillment(string sku)
    {
        OnPurchasedProduct(sku);
    }

    /// <summary>
    /// Builds one consumable listing whose key and ProductId are both name; for example,
    /// ("coins_1", "1.99") gives a FormattedPrice of $1.99.
    /// </summary>
    private string GetTestProduct(string name, string price)
    {
        return
            string.Format(
                "<ProductListing Key=\"{0}\" Purchased=\"false\" Fulfilled=\"false\">", name) +
            "<Name>Test Consumable Product</Name>" +
            "<Description>A sample product listing</Description>" +
            string.Format("<ProductId>{0}</ProductId>", name) +
            "<ProductType>Consumable</ProductType>" +
            string.Format("<FormattedPrice>${0}</FormattedPrice>", price) +
            "<ImageUri></ImageUri>" +
            "<Keywords>test;product</Keywords>" +
            "<Tag>Additional text</Tag>" +
            "</ProductListing>";
    }

    /// <summary>
    /// Fulfillment is reported to the store before PurchasedProduct is raised, and the purchase
    /// results object is ignored, so success depends only on error being null.
    /// </summary>
    private void RequestProductPurchaseFinish(string sku, Exception error)
    {
        if (error == null)
        {
            Store.reportProductFulfillment(sku);
            AfterProductFulfillment(sku);
        }
        else
        {
            OnError(sku);
            RaldanoBridge.SendEvent("Failed to purchase product", 107L);
        }
    }

    /// <summary>
    /// A null info, or one without productListings, still replaces the stored listing but leaves
    /// IsInited unchanged.
    /// </summary>
    private void SetListing(ListingInformation info)
    {
        listingInformation = info;
        if (info != null && info.productListings != null)
        {
            IsInited = true;
        }
    }
}
