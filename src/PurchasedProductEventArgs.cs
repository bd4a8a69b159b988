/*
 * Payload of PurchasedProduct, carrying the store's product id, which is fixed at construction.
 */
using System;

public class PurchasedProductEventArgs : EventArgs
{
    public PurchasedProductEventArgs(string productId)
    {
        ProductId = productId;
    }

    public string ProductId
    {
        get; private set;
    }
}
