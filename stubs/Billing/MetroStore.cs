// Stands in for Prime31's Windows Store plug-in (Prime31.MetroStore). A plain stand-in: listings
// come from a loaded testing license file, else from the project's own prices; answers arrive on
// the next frame; every purchase answers unpaid (NotPurchased) unless a test sets
// Billing.AppStore.PaidForTests; a paid consumable stays unfulfilled until reported.
using System;
using System.Collections.Generic;
using System.IO;
using Billing;
using StandIns;

namespace Prime31.MetroStore
{
    public enum ProductPurchaseStatus
    {
        Succeeded,
        NotPurchased
    }

    public enum FulfillmentResult
    {
        Succeeded,
        NothingToFulfill
    }

    public class PurchaseResults
    {
        public ProductPurchaseStatus status;
        public string transactionId;
    }

    public class UnfulfilledConsumable
    {
        public string productId;
        public string transactionId;
    }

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
        private static readonly Dictionary<string, string> unfulfilled = new Dictionary<string, string>();

        /// <summary>
        /// Reads the testing license file; a missing file answers null.
        /// </summary>
        public static void loadTestingLicenseXmlFile(string fileName, Action<ListingInformation> completionHandler)
        {
            if (!File.Exists(fileName))
            {
                Logger.LogError("Testing license not found: " + fileName, "METRO_STORE");
                Later.Run(() => completionHandler(null));
                return;
            }
            catalogue = Catalogue.FromTestingLicense(File.ReadAllText(fileName));
            loadListingInformation(completionHandler);
        }

        public static void getLicenseInformation()
        {
            Logger.Log("License information requested", "METRO_STORE");
        }

        public static void loadListingInformation(Action<ListingInformation> completionHandler)
        {
            Later.Run(() => completionHandler(new ListingInformation { productListings = new ProductListings(catalogue) }));
        }

        public static void requestProductPurchase(string productId, Action<PurchaseResults, Exception> completionHandler)
        {
            Later.Run(() =>
            {
                var results = new PurchaseResults { status = ProductPurchaseStatus.NotPurchased };
                if (AppStore.PaidForTests)
                {
                    results = new PurchaseResults { status = ProductPurchaseStatus.Succeeded, transactionId = Guid.NewGuid().ToString("N") };
                    unfulfilled[results.transactionId] = productId;
                }
                completionHandler(results, null);
            });
        }

        public static void reportConsumableFulfillment(string productId, string transactionId, Action<FulfillmentResult, Exception> completionHandler)
        {
            Later.Run(() =>
            {
                var fulfilled = unfulfilled.Remove(transactionId);
                completionHandler(fulfilled ? FulfillmentResult.Succeeded : FulfillmentResult.NothingToFulfill, null);
            });
        }

        /// <summary>
        /// Answers once for each paid consumable not yet reported as fulfilled.
        /// </summary>
        public static void loadUnfulfilledConsumables(Action<UnfulfilledConsumable, Exception> completionHandler)
        {
            Later.Run(() =>
            {
                foreach (var item in new Dictionary<string, string>(unfulfilled))
                {
                    completionHandler(new UnfulfilledConsumable { productId = item.Value, transactionId = item.Key }, null);
                }
            });
        }
    }
}
