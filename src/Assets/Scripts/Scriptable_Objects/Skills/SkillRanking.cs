/*
 * One rank of a skill, picked by its index in ScriptableSkill._skillRanks. When the cast goes
 * through, Server_ApplyCastCost spends the cost fields, the self conditions are applied to the
 * caster on the server, and each object output slot is spawned at the caster.
 */
using UnityEngine;

[System.Serializable]
public class SkillRanking
{
    [Header("Rank Requirement")]
    public int _levelRequirement = 1;
    [TextArea(2, 4)] public string _rankDescriptor = string.Empty;

    [Header("Casting")]
    public float _castTime = 0f;
    public float _coolDown = 1f;

    [Header("Cast Cost")]
    public int _manaCost = 0;
    public int _healthCost = 0;
    public int _staminaCost = 0;
    [Tooltip("The caster needs more than the cost, not just the cost.")]
    public bool _greaterThanCost = false;
    public ScriptableItem _requiredItem = null;
    /// <summary>
    /// The item cost is taken only when this is above zero and _requiredItem is set; the held item
    /// is matched by name.
    /// </summary>
    public int _requiredItemQuantity = 0;

    [Header("Skill Power")]
    public float _skillPowerPercent = 1f;
    public float _attackPowerModRef = 0f;
    public float _magicPowerModRef = 0f;
    public float _rangePowerModRef = 0f;

    [Header("Outputs")]
    public ScriptableCondition[] _selfConditionOutputs = new ScriptableCondition[0];
    public SkillObjectSlot[] _skillObjectOutputs = new SkillObjectSlot[0];
    [Tooltip("Spawned once the cast time of a hold-and-release skill is reached, before the key is lifted.")]
    public SkillObjectSlot[] _earlySkillObjectSlots = new SkillObjectSlot[0];
}
