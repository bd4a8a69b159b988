/// <summary>
/// Purchase origins; Unknown, the first value, is the enum's default.
/// </summary>
public enum PurchaseSource
{
    Unknown,
    NoCoinsSplash,
    SlotPurchase,
    LobbyPurchase,
    Dozer,
    Fruit,
}
