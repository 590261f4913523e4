/// <summary>
/// Anything that can be hit receives one DamageStruct per hit through this.
/// </summary>
public interface ITakeDamage
{
    void Take_Damage(DamageStruct _dmgStruct);
}
