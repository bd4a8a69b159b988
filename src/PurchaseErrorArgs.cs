/*
 * Payload of error events; ProductId may be null when the failing product is unknown.
 */
using System;

public class PurchaseErrorArgs : EventArgs
{
    public string ProductId
    {
        get; set;
    }
}
