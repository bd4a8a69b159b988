/*
 * Base class for platform purchase managers. The constructor fills in default product ids, Start
 * calls the subclass's Init, and subclasses report results through OnError and OnPurchasedProduct,
 * which raise the interface events.
 */
using System;

public abstract class PurchaseManager : IPurchaseManager
{
    public event EventHandler<PurchaseErrorArgs> Error;
    
    public event EventHandler<PurchasedProductEventArgs> PurchasedProduct;

    /// <summary>
    /// Any exception thrown by Init is swallowed after a single SendEvent call with code 104,
    /// instead of propagating to the caller.
    /// </summary>
    public virtual void Start()
    {
        try
        {
            Init();
        }
        catch
        {
            RaldanoBridge.SendEvent("Error during payment manager initialization",
                    104L);
        }
    }

    public abstract string GetProductPriceById(string sku);

    public abstract void Purchase(string sku);

    /// <summary>
    /// Default ids equal the generic key names; subclasses may overwrite them in their own
    /// constructors, which run after this one.
    /// </summary>
    protected PurchaseManager()
    {
        DozerCoins1 = "dozer_coins_1";
        DozerCoins2 = "dozer_coins_2";
        DozerCoins3 = "dozer_coins_3";
        DozerCoins4 = "dozer_coins_4";
        FruitTime1 = "fruit_time_1";
        FruitTime2 = "fruit_time_2";
        FruitTime3 = "fruit_time_3";
    }

    public string DozerCoins1
    {
        get; protected set;
    }

    public string DozerCoins2
    {
        get; protected set;
    }

    public string DozerCoins3
    {
        get; protected set;
    }

    public string DozerCoins4
    {
        get; protected set;
    }

    public string FruitTime1
    {
        get; protected set;
    }

    public string FruitTime2
    {
        get; protected set;
    }

    public string FruitTime3
    {
        get; protected set;
    }

    /// <summary>
    /// Set by subclasses once the store has loaded; nothing here resets it.
    /// </summary>
    public bool IsInited
    {
        get; protected set;
    }

    protected abstract void Init();

    /// <summary>
    /// Raises nothing when no handler is attached; id may be null.
    /// </summary>
    protected void OnError(string id)
    {
        EventHandler<PurchaseErrorArgs> handler = Error;
        if (handler != null)
        {
            var args = new PurchaseErrorArgs { ProductId = id };
            handler(this, args);
        }
    }

    protected void OnPurchasedProduct(string id)
    {
        var handler = PurchasedProduct;
        if (handler != null)
        {
            handler(this, new PurchasedProductEventArgs(id));
        }
    }
}
