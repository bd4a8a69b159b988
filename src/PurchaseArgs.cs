/*
 * Payload of PurchaseSucceeded: the purchased SKU and the coin amount granted for it.
 */
using System;

public class PurchaseArgs : EventArgs
{
    public int Coins { get; set; }

    public string ProductId { get; set; }
}
