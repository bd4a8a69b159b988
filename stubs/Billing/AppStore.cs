// Stands in for the Android app stores (Google Play, Amazon Appstore) behind AndroidPurchaseManager
// and AmazonPurchaseManager. A plain stand-in: the store is ready on the next frame if the internet
// is reachable, prices come from the project's own price table, and every purchase answers unpaid
// ("purchase cancelled") unless a test's own call sets PaidForTests.
using System;
using StandIns;
using UnityEngine;

namespace Billing
{
    public class AppStore
    {
        /// <summary>
        /// Test-only switch for every billing stand-in: when true, purchases answer paid. Nothing in
        /// src/ or the start sets it.
        /// </summary>
        public static bool PaidForTests;

        private readonly AndroidPlatform platform;

        public AppStore(AndroidPlatform platform)
        {
            this.platform = platform;
        }

        public bool IsReady { get; private set; }

        /// <summary>
        /// Connects to the store; onReady gets false when it can't be reached, and Init may be called
        /// again.
        /// </summary>
        public void Init(Action<bool> onReady)
        {
            Later.Run(() =>
            {
                IsReady = Application.internetReachability != NetworkReachability.NotReachable;
                Logger.LogFormat("{0} store ready: {1}", "BILLING", platform, IsReady);
                onReady(IsReady);
            });
        }

        /// <summary>
        /// The product's formatted price, or an empty string while the store isn't ready.
        /// </summary>
        public string GetPrice(string sku)
        {
            return IsReady ? Prices.Of(sku) : string.Empty;
        }

        /// <summary>
        /// Answers on the next frame with (sku, paid, transaction id when paid, else the error).
        /// </summary>
        public void Purchase(string sku, Action<string, bool, string> onResult)
        {
            Later.Run(() =>
            {
                var error = !IsReady ? "store not ready" : PaidForTests ? null : "purchase cancelled";
                Logger.LogFormat("{0} purchase of {1}: {2}", "BILLING", platform, sku, error ?? "paid");
                onResult(sku, error == null, error ?? Guid.NewGuid().ToString("N"));
            });
        }
    }
}
