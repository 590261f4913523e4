/// <summary>
/// Color category for floating combat text, from damage kinds to heal and miss.
/// </summary>
public enum FloatTextColor
{
    PHYSICAL_DAMAGE,
    MAGICAL_DAMAGE,
    CRITICAL,
    TAKE_DAMAGE,
    HEAL,
    MISS
}
