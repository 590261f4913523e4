/*
 * Holds global gameplay tuning values as serialized inspector fields, grouped under headers:
 * inventory and currency, class defaults, movement, party and creep rules, stat growth curves,
 * regeneration, combat and damage percentages, skill and attribute points, item rarity colors and
 * armor dyes. It has no methods, so its values change only through the inspector or through other
 * code that reads or writes the public fields. The initializers below are only defaults; values
 * serialized in a scene or prefab replace them.
 */
using Mirror;
using UnityEngine;
using NetExtension;

public class StatLogics : MonoBehaviour
{
	[Header("Inventory / Currency")]
	public MaxInventorySlotStruct _maxInventorySlotStruct;
	public AnimationCurve _currencyDropCurve;
	
	[Header("Player Class Params")]
	public string _emptyClassName = "Novice";
	public Sprite _emptyClassEmblem = null;
	public int _baseClassLevelRequirement = 10;
	
	[Header("Elements")]
	public ScriptableCombatElement _defaultCombatElement;

	[Header("Global Movement Params")]
	public float _baseMoveSpeed = 25f, _maxRevUpMoveSpeed = 8.15f;
	public int _dashStaminaCost = 10;
	public float _dashIFrameTime = 0.65f;

	[Header("Netplay / Party Conditions")]
    [Tooltip("Radius to check how far members are to recieve exp points.")]
    public float _partyExperienceProximity = 100.5f;
    [Tooltip("Radius to check how far members are to recieve quest progress points.")]
    public float _partyQuestPointProximity = 100.5f;
    
    [Header("Creeps / Creep Spawner Conditions")]
    [Tooltip("% increase of creep max health stat for each player within the parent spawner radius.")]
    public float _creepMaxHealthModifier = 0.28f;
    [Tooltip("% increase of creep experience gain stat for each player within the parent spawner radius.")]
    public float _creepExperienceModifier = 0.15f;
    [Space()]
    [Tooltip("The general time it takes to call for a respawn on the creep spawner for dead creeps. Chance % is provided on the spawners when the buffer hits 0.0f.")]
    public float _generalRespawnTime = 9.85f;
    [Tooltip("The time before the creep aggros while being interested (?) in the potential target..")]
    public float _awareToAggroTime = 0.46f;
    public float _awarenessRadius = 45.5f, _lineOfSightRadius = 35.5f, _aggroLength = 45.5f;
    /// <summary>
    /// The default aggro capsule center is offset 3 units up and 20 along local z, and the
    /// rigidbody center is 2 units up.
    /// </summary>
    public Vector3 _aggroCapsuleCenter = new Vector3(0f, 3f, 20f), _creepRigidbodyCenter = new Vector3(0f, 2f, 0f);

    /// <summary>
    /// None of the curves in this group define keys in code, so their shapes, and every value read
    /// from them, come entirely from serialized inspector data.
    /// </summary>
    [Header("Stat Bases / Growth Modifiers")]
	public int _maxMainLevel = 100;
	public AnimationCurve _experienceCurve;
	public AnimationCurve _experienceGainCurve;

	[Space()]
	public AnimationCurve _maxHealthCurve;
	public AnimationCurve _maxManaCurve;
	public AnimationCurve _maxStaminaCurve;
	[Space]
	public float _baseEvasion = 0.0125f;

    [Header("Stat Regeneration Values")]
    public float _timeBeforeManaRegen = 7.5f;
    public float _baseManaRegenRate = 3.25f;
    [Space] public float _timeBeforeStaminaRegen = 3f;
    public float _baseStaminaRegenRate = 0.65f;

    [Header("Misc Combat Params")]
    [Tooltip("Base time of how long the parried entity stays stunned. Modified with Fighter's Bulwark passive.")]
    public float _baseParryApplyBuffer = 1.6f;
    [Tooltip("The deep rooted IFrames after getting hit by a creep within the status entity class (Take_Damage) function.")]
    public float _pvePlayerHitBuffer = 0.3f;
    [Tooltip("The deep rooted IFrames after getting hit by another player within the status entity class (Take_Damage) function.")]
    public float _pvpPlayerHitBuffer = 0.25f;
    [Tooltip("Determines the overall distance between the parent of the projectile and the hitbox position. If too far, force evasion. (Player Only)")]
    public float _evadeHitboxDistance = 85f;

    [Header("Base Stat Power Percentages")]
    public float _attackPowerWepThreshold = 0.005f;
	public float _rangePowerWepThreshold = 0.005f, _magicPowerWepThreshold = 0.005f, _lowDamagePowerThreshold = 1.45f;
	[Space()]
	public float _weaponFloorPercent = 0.034f;
	public float _weaponDamageCeilingPercent = 0.04f;
	[Space()]
	[Range(0f, 1f)] public float _unarmedAttackPercent = 0.12f;
	[Range(0f, 1f)] public float _attackPowerPercent = 0.62f, _rangePowerPercent = 0.62f, _magicPowerPercent = 0.62f;

	[Space()]
	[Range(0f, 1f)] public float _physicalDamagePvp = 1f;
	[Range(0f, 1f)] public float _rangeDamagePvp = 1f, _magicalDamagePvp = 1f;

	[Header("Defensive Values")]
	[Range(0f, 1f)] public float _meleeDefensePercent = 0.06f;
	/// <summary>
	/// The defaults differ: ranged defense starts at 0.98, while melee and magic start at 0.06.
	/// </summary>
	[Range(0f, 1f)] public float _rangedDefensePercent = 0.98f, _magicDefensePercent = 0.06f;
	[Space()]
	public float _blockStaminaReductionRate = 0.3f;
	public float _baseParryChanceBuffer = 0.3f;

	[Header("Skill / Attribute Point")]
	public float _skillGlobalCooldown = 1f;
	[Space]
	public int _attributePointsEachLevel = 5;
	public int _skillPointsEachLevel = 3;
	/// <summary>
	/// Neither array has an initializer, so their contents come only from serialized data.
	/// </summary>
	public ScriptableSkill[] _generalSkills;
	public ScriptableStatAttribute[] _statAttributes;
	public int _maxNetDroppedNetItems = 12;

	[Space()]
	public string _currencyName = "Currency";
	public int _maxCurrency = 99999;
	[Range(0f, 1f)] public float _vendorBuybackPercent = 0.56f;

	[Space()]
	public Color[] _itemRarityColors = new Color[3];
	public Color[] _itemRarityGlowColors = new Color[3];

	[Header("Armor Dyes")]
	public ScriptableArmorDye _defaultArmorDye = null;
	/// <summary>
	/// Starts as four empty slots, separate from _defaultArmorDye, which is null until assigned.
	/// </summary>
	public ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[4];
}
