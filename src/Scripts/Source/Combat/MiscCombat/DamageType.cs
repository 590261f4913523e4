/// <summary>
/// Damage categories; a skill's _skillDamageType picks one, Physical by default.
/// </summary>
public enum DamageType
{
    Physical,
    Ranged,
    Magical,
    Pure
}
