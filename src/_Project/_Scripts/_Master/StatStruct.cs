/*
 * Serializable stat block: maximum health, mana and stamina, experience, power values and defenses
 * as ints, with critical rates and evasion as floats.
 */
using System;

[Serializable]
public struct StatStruct
{
    public int _maxHealth;
    public int _maxMana;
    public int _maxStamina;
    public int _experience;
    public int _attackPower;
    public int _rangePower;
    public int _magicPower;
    public float _criticalRate;
    public float _magicCriticalRate;
    public int _defense;
    public int _magicDefense;
    public float _evasion;
}
