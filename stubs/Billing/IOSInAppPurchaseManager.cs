// Stands in for the iOS Native plug-in's StoreKit side (ISN_Singleton, IOSInAppPurchaseManager,
// IOSProductTemplate, IOSStoreKitResponse, IOSStoreKitError, IOSNativeSettings). A plain stand-in:
// the store loads on the next frame, prices come from the project's own price table, and every
// purchase answers unpaid (a cancelled-payment error) unless a test sets Billing.AppStore.PaidForTests.
using System.Collections.Generic;
using Billing;
using StandIns;
using UnionAssets.FLE;
using UnityEngine;

public class ISN_Singleton<T> : EventDispatcher where T : EventDispatcher
{
    private static T current;

    public static T Instance
    {
        get
        {
            if (current == null)
            {
                var go = new GameObject { name = typeof(T).Name };
                DontDestroyOnLoad(go);
                current = go.AddComponent<T>();
            }
            return current;
        }
    }
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
    private const string StoreKitInitialized = "store_kit_initialized";
    private const string TransactionComplete = "transaction_complete";
    // StoreKit's error code for a payment the user cancelled.
    private const int PaymentCancelled = 2;

    private bool storeLoaded;

    public void loadStore()
    {
        Later.Run(() =>
        {
            storeLoaded = true;
            dispatch(StoreKitInitialized, null);
        });
    }

    /// <summary>
    /// The product with its price once the store is loaded, else null.
    /// </summary>
    public IOSProductTemplate GetProductById(string id)
    {
        return storeLoaded ? new IOSProductTemplate { localizedPrice = Prices.Of(id) } : null;
    }

    public void buyProduct(string productId)
    {
        Later.Run(() =>
        {
            var response = new IOSStoreKitResponse { productIdentifier = productId };
            if (!AppStore.PaidForTests)
            {
                response.error = new IOSStoreKitError { code = PaymentCancelled, description = "purchase cancelled" };
            }
            dispatch(TransactionComplete, response);
        });
    }
}

public class IOSProductTemplate
{
    public string localizedPrice;
}

public class IOSStoreKitResponse
{
    public string productIdentifier;
    public IOSStoreKitError error;
}

public class IOSStoreKitError
{
    public int code;
    public string description;
}

public class IOSNativeSettings
{
    public List<string> InAppProducts = new List<string>();
}
