/*
 * Data asset describing an equipment or creep modifier: element, stat bonuses and their
 * percentage, creep health, stat, experience and currency multipliers, damage type override and
 * visual tint or scale.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "statModifier_", menuName = "ScriptableObjects/Item/Equipment/StatModifier", order = 0)]
public class ScriptableStatModifier : ScriptableObject
{
    [Header("Stat Modifier")]
    public string _modifierTag = "New Modifier";

    public ScriptableCombatElement _modifierElement = null;

    public StatStruct _modifierStatStruct = new StatStruct();
    [Range(0f, 1f)]
    public float _modifierPercentage = 0.45f;

    [Header("Creep Stat Modifier Params")]
    [Range(0f, 1f)]
    public float _creepMaxHealthBoostPercentage = 0.08f;

    [Range(0f, 1f)]
    public float _creepStatModifierPercentage = 0.45f;

    [Range(0f, 1f)]
    public float _experiencePercentage = 0.25f;

    /// <summary>
    /// This is the only percentage allowed above 1, with an inspector range up to 5.
    /// </summary>
    [Range(0f, 5f)]
    public float _currencyDropPercentage = 1.50f;

    [Space]
    public DamageType _damageType = DamageType.Physical;
    /// <summary>
    /// The damage type above is used only when this flag is set.
    /// </summary>
    public bool _overrideDamageType = false;

    [Space]
    public Color _glowTintColor = Color.white;
    public float _creepScaleAdd = 0f;
}
