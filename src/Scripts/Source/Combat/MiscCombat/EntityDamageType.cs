/// <summary>
/// Kind of entity a DamageStruct concerns: NULL, player or creep.
/// </summary>
public enum EntityDamageType
{
    NULL,
    PLAYER,
    CREEP
}
