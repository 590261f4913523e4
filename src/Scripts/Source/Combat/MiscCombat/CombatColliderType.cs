/// <summary>
/// Kind of combat collider, offensive or support; DamageStruct carries it.
/// </summary>
public enum CombatColliderType
{
    OFFENSIVE,
    SUPPORT
}
