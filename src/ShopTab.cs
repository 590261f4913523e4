/// <summary>
/// Shop window tabs: gear, consumables, trade goods and buyback.
/// </summary>
public enum ShopTab
{
    GEAR,
    CONSUMABLE,
    TRADE,
    BUYBACK
}
