// Stands in for Prime31's Windows Phone store plug-in (Prime31.WinPhoneStore). A plain stand-in:
// listings come from a loaded testing license, else from the project's own prices; answers arrive
// on the next frame, and every purchase answers unpaid (an error) unless a test sets
// Billing.AppStore.PaidForTests.
using System;
using Billing;
using StandIns;

namespace Prime31.WinPhoneStore
{
    public class ProductListing
    {
        public string formattedPrice;
    }

    public class ProductListings
    {
        private readonly Catalogue catalogue;

        internal ProductListings(Catalogue catalogue)
        {
            this.catalogue = catalogue;
        }

        public bool TryGetValue(string productId, out ProductListing listing)
        {
            string price;
            listing = catalogue.TryGetPrice(productId, out price) ? new ProductListing { formattedPrice = price } : null;
            return listing != null;
        }
    }

    public class ListingInformation
    {
        public ProductListings productListings;
    }

    public static class Store
    {
        private static Catalogue catalogue = Catalogue.Store();

        public static void loadTestingLicenseXml(string xml)
        {
            catalogue = Catalogue.FromTestingLicense(xml);
        }

        public static void getLicenseInformation()
        {
            Logger.Log("License information requested", "WINPHONE_STORE");
        }

        public static void loadListingInformation(Action<ListingInformation> completionHandler)
        {
            Later.Run(() => completionHandler(new ListingInformation { productListings = new ProductListings(catalogue) }));
        }

        /// <summary>
        /// Answers with the receipt when paid, else with the error.
        /// </summary>
        public static void requestProductPurchase(string productId, Action<string, Exception> completionHandler)
        {
            Later.Run(() =>
            {
                if (AppStore.PaidForTests)
                {
                    completionHandler(Guid.NewGuid().ToString("N"), null);
                }
                else
                {
                    completionHandler(null, new Exception("purchase cancelled"));
                }
            });
        }

        public static void reportProductFulfillment(string productId)
        {
            Logger.Log("Fulfilled " + productId, "WINPHONE_STORE");
        }
    }
}
