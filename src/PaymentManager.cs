/*
 * Singleton front end for in-app purchases that picks a platform purchase manager at Start and
 * forwards price and purchase calls to it. Start wires the manager's events, builds a USD price
 * table and a key-to-id map from the manager's product ids, and restores the persisted purchase
 * count. A purchase records its source and blocks quitting on pause. The native success event
 * re-enables quitting, increments and saves the count, sends a SendAfEvent with source, day and
 * USD price, and raises PurchaseSucceeded with the coin amount for the SKU. Start must run before
 * most other members, because they read fields it sets.
 */
using System;
using System.Collections.Generic;

public class PaymentManager : BaseGenericSingleton<PaymentManager>
{
    /// <summary>
    /// Set in Start by CreateNativePurchaseManager; before that it is null, so every member that
    /// forwards to it throws NullReferenceException.
    /// </summary>
    private IPurchaseManager nativePurchaseManager;

    /// <summary>
    /// Fixed USD price strings keyed by SKU, read by GetProductPriceById_Usd.
    /// </summary>
    private Dictionary<string, string> prices;

    /// <summary>
    /// Number of successful purchases, persisted under PurchaseCount so it survives restarts.
    /// </summary>
    private int purchaseCount;

    private Dictionary<string, string> skuByKeys;

    public event EventHandler<PurchaseErrorArgs> PurchaseError;

    public event EventHandler<PurchaseArgs> PurchaseSucceeded;

    public string DozerCoins1
    {
        get { return nativePurchaseManager.DozerCoins1; }
    }

    public string DozerCoins2
    {
        get { return nativePurchaseManager.DozerCoins2; }
    }

    public string DozerCoins3
    {
        get { return nativePurchaseManager.DozerCoins3; }
    }

    public string DozerCoins4
    {
        get { return nativePurchaseManager.DozerCoins4; }
    }

    public string FruitTime1
    {
        get { return nativePurchaseManager.FruitTime1; }
    }

    public string FruitTime2
    {
        get { return nativePurchaseManager.FruitTime2; }
    }

    public string FruitTime3
    {
        get { return nativePurchaseManager.FruitTime3; }
    }

    public bool IsInitialized
    {
        get { return nativePurchaseManager.IsInited; }
    }

    /// <summary>
    /// Set by every Purchase call and read when the success event arrives. A second purchase
    /// started before the first completes overwrites it, so the event text then uses the later
    /// source.
    /// </summary>
    public PurchaseSource LastPurchaseSource
    {
        get; private set;
    }

    public void Start()
    {
        // The manager must exist before the steps below, because InitializePrices and
        // InitializeSkuDictionary read its product ids.
        CreateNativePurchaseManager();
        nativePurchaseManager.Start();
        nativePurchaseManager.PurchasedProduct += NativePurchaseManagerOnPurchasedProduct;
        nativePurchaseManager.Error += NativePurchaseManager_Error;

        InitializePrices();

        InitializeSkuDictionary();

        // Defaults to 0 when nothing has been saved.
        purchaseCount = PersistenceManager.GetInt("PurchaseCount", 0);
    }

    public string GetProductPriceById(string sku)
    {
        return nativePurchaseManager.GetProductPriceById(sku);
    }

    /// <summary>
    /// Looks up the fixed table, not the store; an SKU that is not in the table gives the literal
    /// text "Unknown product", which is then sent as the price in the purchase event.
    /// </summary>
    public string GetProductPriceById_Usd(string sku)
    {
        if (prices.ContainsKey(sku))
        {
            return prices[sku];
        }
        return "Unknown product";
    }

    public void Purchase(string sku, PurchaseSource source)
    {
        LastPurchaseSource = source;
        nativePurchaseManager.Purchase(sku);
        // Set back to true in both native callbacks, success and error; if neither arrives it
        // stays false.
        ApplicationManager.Instance.CanQuitOnPause = false;
    }

    /// <summary>
    /// Translates a key such as fruit_time_2 into the manager's id and always tags the purchase as
    /// SlotPurchase.
    /// </summary>
    public void PurchaseByKey(string key)
    {
        string sku = GetSkuByKey(key);
        Purchase(sku, PurchaseSource.SlotPurchase);
    }

    private void NativePurchaseManager_Error(object sender, PurchaseErrorArgs purchaseErrorArgs)
    {
        ApplicationManager.Instance.CanQuitOnPause = true;
        OnPurchaseError(purchaseErrorArgs);
    }

    private void NativePurchaseManagerOnPurchasedProduct(object sender, PurchasedProductEventArgs purchasedProductEventArgs)
    {
        ApplicationManager.Instance.CanQuitOnPause = true;
        // Incremented before the event text is built, so the first purchase reports count_1.
        purchaseCount++;
        PersistenceManager.SetInt("PurchaseCount", purchaseCount);
        PersistenceManager.Save();
        string sku = purchasedProductEventArgs.ProductId;
		SendBuyCoinsAfEvent(LastPurchaseSource, sku);
        AddCoins(sku);
    }

    #region Events

    /// <summary>
    /// The handler is copied to a local before the null check, so an unsubscribe between the check
    /// and the call cannot turn it into a null call.
    /// </summary>
    protected void OnPurchaseSucceeded(int coins, string sku)
    {
        var handler = PurchaseSucceeded;
        if (handler != null)
        {
            handler(this, new PurchaseArgs { ProductId = sku, Coins = coins });
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// An SKU with no coin mapping still raises PurchaseSucceeded, with Coins set to 0.
    /// </summary>
    private void AddCoins(string sku)
    {
        int coinsToAdd = GetCoinsBySku(sku);
        OnPurchaseSucceeded(coinsToAdd, sku);
    }

    /// <summary>
    /// Only the two listed androidPlatform values are handled; any other value throws
    /// ArgumentOutOfRangeException, which aborts Start before any events are wired.
    /// </summary>
    private void CreateNativePurchaseManager()
    {
        switch (Configuration.Instance.androidPlatform)
        {
            case AndroidPlatform.Amazon:
                nativePurchaseManager = new AmazonPurchaseManager(this);
                break;

            case AndroidPlatform.Google:
                nativePurchaseManager = new AndroidPurchaseManager();
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Builds the event name from the source, the day and the already incremented purchaseCount.
    /// For example, LobbyPurchase on day 3 as the second purchase gives
    /// buy_coins_lobby_purchase_day_3_count_2. An unlisted source throws.
    /// </summary>
    private string GetBuyCoinsEventText(PurchaseSource lastPurchaseSource)
    {
        int day = ApplicationManager.Instance.Day;

        switch (lastPurchaseSource)
        {
            case PurchaseSource.Unknown:
                return string.Format("buy_coins_late_cofirmation_purchase_day_{0}_count_{1}", day, purchaseCount);

            case PurchaseSource.NoCoinsSplash:
                return string.Format("buy_coins_no_coins_splash_purchase_day_{0}_count_{1}", day, purchaseCount);

            case PurchaseSource.SlotPurchase:
                return string.Format("buy_coins_slot_purchase_day_{0}_count_{1}", day, purchaseCount);

            case PurchaseSource.LobbyPurchase:
                return string.Format("buy_coins_lobby_purchase_day_{0}_count_{1}", day, purchaseCount);

            case PurchaseSource.Dozer:
                return string.Format("buy_dozer_coins_purchase_day_{0}_count_{1}", day, purchaseCount);

            case PurchaseSource.Fruit:
                return string.Format("buy_fruit_time_purchase_day_{0}_count_{1}", day, purchaseCount);

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Compares the SKU against the active manager's ids in order and returns the first match; for
    /// example, the DozerCoins3 id gives 175 and the FruitTime2 id gives 2. Anything else,
    /// including every tier SKU, gives 0.
    /// </summary>
    private int GetCoinsBySku(string sku)
    {
        if (sku == DozerCoins1)
        {
            return 25;
        }
        
        if (sku == DozerCoins2)
        {
            return 75;
        }
        
        if (sku == DozerCoins3)
        {
            return 175;
        }
        
        if (sku == DozerCoins4)
        {
            return 400;
        }
        
        if (sku == FruitTime1)
        {
            return 1;
        }
        
        if (sku == FruitTime2)
        {
            return 2;
        }
        
        if (sku == FruitTime3)
        {
            return 3;
        }
        
        return 0;
    }

    /// <summary>
    /// Falls back to the key itself, so a caller may pass a real SKU such as regular_tier_5 and it
    /// is purchased unchanged.
    /// </summary>
    private string GetSkuByKey(string key)
    {
        string sku;
        if (skuByKeys.TryGetValue(key, out sku))
        {
            return sku;
        }

        return key;
    }

    /// <summary>
    /// The seven default-product prices are bare numbers while the tier prices carry a dollar sign,
    /// and each string is sent to the event as is. The indexer overwrites rather than throws, so if
    /// two ids were equal the later price would win; a null id would throw ArgumentNullException.
    /// </summary>
    private void InitializePrices()
    {
        prices = new Dictionary<string, string>();
        prices[DozerCoins1] = "0.99";
        prices[DozerCoins2] = "1.99";
        prices[DozerCoins3] = "2.99";
        prices[DozerCoins4] = "4.99";
        prices[FruitTime1] = "1.99";
        prices[FruitTime2] = "2.99";
        prices[FruitTime3] = "5.99";
        prices["special_tier_1"]	= "$0.99";
        prices["special_tier_2"]	= "$1.99";
        prices["special_tier_3"]	= "$2.99";
        prices["special_tier_4"]	= "$3.99";
        prices["special_tier_5"]	= "$4.99";
        prices["special_tier_6"]	= "$5.99";
        prices["special_tier_7"]	= "$6.99";
        prices["special_tier_8"]	= "$7.99";
        prices["special_tier_9"]	= "$8.99";
        prices["special_tier_10"]	= "$9.99";
        prices["special_tier_11"]	= "$10.99";
        prices["special_tier_12"]	= "$11.99";
        prices["special_tier_13"]	= "$12.99";
        prices["special_tier_14"]	= "$13.99";
        prices["special_tier_15"]	= "$14.99";
        prices["special_tier_16"]	= "$15.99";
        prices["special_tier_17"]	= "$16.99";
        prices["special_tier_18"]	= "$17.99";
        prices["special_tier_19"]	= "$18.99";
        prices["special_tier_20"]	= "$19.99";
        prices["special_tier_21"]	= "$20.99";
        prices["special_tier_22"]	= "$21.99";
        prices["special_tier_23"]	= "$22.99";
        prices["special_tier_24"]	= "$23.99";
        prices["special_tier_25"]	= "$24.99";
        prices["special_tier_26"]	= "$25.99";


        prices["regular_tier_1"] = "$0.99";
        prices["regular_tier_2"] = "$1.99";
        prices["regular_tier_3"] = "$2.99";
        prices["regular_tier_4"] = "$3.99";
        prices["regular_tier_5"] = "$4.99";
        prices["regular_tier_6"] = "$5.99";
        prices["regular_tier_7"] = "$6.99";
        prices["regular_tier_8"] = "$7.99";
        prices["regular_tier_9"] = "$8.99";
        prices["regular_tier_10"] = "$9.99";
        prices["regular_tier_11"] = "$10.99";
        prices["regular_tier_12"] = "$11.99";
        prices["regular_tier_13"] = "$12.99";
        prices["regular_tier_14"] = "$13.99";
        prices["regular_tier_15"] = "$14.99";
        prices["regular_tier_16"] = "$15.99";
        prices["regular_tier_17"] = "$16.99";
        prices["regular_tier_18"] = "$17.99";
        prices["regular_tier_19"] = "$18.99";
        prices["regular_tier_20"] = "$19.99";
        prices["regular_tier_21"] = "$20.99";
        prices["regular_tier_22"] = "$21.99";
        prices["regular_tier_23"] = "$22.99";
        prices["regular_tier_24"] = "$23.99";
        prices["regular_tier_25"] = "$24.99";
        prices["regular_tier_26"] = "$25.99";
    }

    /// <summary>
    /// Keys are the default names and values come from the manager, so this must run after
    /// CreateNativePurchaseManager.
    /// </summary>
    private void InitializeSkuDictionary()
    {
        skuByKeys = new Dictionary<string, string>();
        skuByKeys["dozer_coins_1"] = DozerCoins1;
        skuByKeys["dozer_coins_2"] = DozerCoins2;
        skuByKeys["dozer_coins_3"] = DozerCoins3;
        skuByKeys["dozer_coins_4"] = DozerCoins4;
        skuByKeys["fruit_time_1"] = FruitTime1;
        skuByKeys["fruit_time_2"] = FruitTime2;
        skuByKeys["fruit_time_3"] = FruitTime3;
    }

    private void OnPurchaseError(PurchaseErrorArgs e)
    {
        var handler = PurchaseError;
        if (handler != null)
        {
            handler(this, e);
        }
    }

	/// <summary>
	/// The price sent is the fixed table string, not the store's localized price.
	/// </summary>
	private void SendBuyCoinsAfEvent(PurchaseSource lastPurchaseSource, string sku)
	{
		var text = GetBuyCoinsEventText(lastPurchaseSource);
		var productPriceById = GetProductPriceById_Usd(sku);
		RaldanoBridge.SendAfEvent(text, productPriceById);
	}

    #endregion
}
