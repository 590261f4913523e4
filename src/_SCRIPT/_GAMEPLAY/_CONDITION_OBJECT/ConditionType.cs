/// <summary>
/// Categories of condition: boon, bleed, cure, curse, poison and snare.
/// </summary>
public enum ConditionType
{
    BOON,
    BLEED,
    CURE,
    CURSE,
    POISON,
    SNARE
}
