/// <summary>
/// Rarity grades of an item, from Common up to Legendary, plus Cosmetic.
/// </summary>
public enum ItemRarity
{
    Common,
    Rare,
    Exotic,
    Legendary,
    Cosmetic
}
