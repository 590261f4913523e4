/// <summary>
/// Where a piece of gear is worn: main hand, off hand or armor.
/// </summary>
public enum ItemEquipType
{
    MAINHAND,
    OFFHAND,
    ARMOR
}
