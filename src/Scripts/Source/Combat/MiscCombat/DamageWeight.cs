/// <summary>
/// Weight class of a hit: light, medium or heavy, carried in DamageStruct.
/// </summary>
public enum DamageWeight
{
    LIGHT,
    MEDIUM,
    HEAVY
}
