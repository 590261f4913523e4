/// <summary>
/// Item category; ItemMenuCell uses its numeric order (0, 1, 2) as inventory tab indices.
/// </summary>
public enum ItemType
{
    GEAR,
    CONSUMABLE,
    TRADE
}
