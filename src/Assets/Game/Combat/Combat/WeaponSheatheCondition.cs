/// <summary>
/// Whether the weapon is put away (default zero) or taken out.
/// </summary>
public enum WeaponSheatheCondition
{
    PUT_AWAY,
    TAKEN_OUT
}
