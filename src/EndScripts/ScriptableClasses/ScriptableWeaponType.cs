/*
 * Weapon type asset created from the editor's Create menu. It holds base attack tuning, animation
 * clip handles, weapon display offsets and audio clips, plus an array of WeaponTypeCombatParams
 * with jump and charge attack settings for each entry. WeaponTypeCombatParams is a plain
 * serializable class stored inline in that array, so it has no lifecycle of its own. The only
 * logic is the asset's OnValidate, which runs in the editor when the asset is loaded or edited. It
 * clamps a few timings and the back-weapon index, then stamps each combat-params entry with a tag
 * built from the type name and its array index.
 */
using UnityEngine;
using NetExtension;
using Mirror;

/// <summary>
/// Each instance is one entry of ScriptableWeaponType._weaponTypeCombatParams, and its fields are
/// serialized inline in that asset.
/// </summary>
[System.Serializable]
public class WeaponTypeCombatParams
{
	/// <summary>
	/// Hidden from the inspector and rewritten by the owning asset's OnValidate, so a value set
	/// here by hand is replaced at the next validation.
	/// </summary>
	[HideInInspector] public string _paramTag = string.Empty;
	
	[Header("Charge Attack Forces")]
	[Space][Range(0, 85.650f)] public int _chargeAttackForce;
	public bool _allowChargeAttack = false;
	public bool _allowJumpAttack = true;

	[Header("Animation Clip Params")]
	public string _weaponTypeJumpAttackClipHandle = "typeName_jumpAtk";
	public string _weaponTypeJumpLandClipHandle = "typeName_jumpLand";
	public string _weaponTypeChargeHandle = "typeName_charge";
	/// <summary>
	/// Starts with one empty slot; further handles need the array enlarged in the inspector.
	/// </summary>
	public string[] _weaponTypeChargeAttackHandles = new string[1];
	[Space] public float _rangedWepSpeed = 1f;
	[Header("Resource Cost")]
	public int _healthCost = 0, _manaCost = 0, _staminaCost = 0;
	
	[Header("Jump Attacking")] 
	[Range(0f, 2f)] public float _timeBeforeJumpAttack = 0f;
	public float _JumpAttackJumpForce = 5f;
	public float _JumpAttackFowardForce = 25f;
	public float _JumpAttackJumpGravityMultiply = 50f;
	[Space] [Range(0f, 5f)] public float _jumpDamagePercent = 1f;
	public float _jumpAttackActionBuffer = 1.25f;
	public bool _jumpAtkNoHitStunChance = false;
	[Space] public bool _jumpAtkPersistantDamage = true;
	public float _persistantDamageRate = 0.12f;
	[Space] public Vector3 _jumpAttackColliderCenter = Vector3.zero, _jumpAttackColliderScale = Vector3.one;

	[Header("Jump Attack Land")] 
	[Range(0f, 5f)] public float _jumpLandDamagePercent = 1f;
	[Range(0, 85.650f)] public int _jumpLandForce = 0;
	public float _jumpLandDelayTime = 0.4f;
	public bool _jumpAtkLandNoHitStunChance = false;
	[Space] public bool _jumpAtkLandPersistantDamage = true;
	public float _jumpAtkLandPersistantDamageRate = 0.12f;
	[Space] [Range(0f, 0.8f)] public float _jumpAtkLandHitboxTime = 0.25f;
	public Vector3 _jumpAttackLandColliderCenter = Vector3.zero, _jumpAttackLandColliderScale = Vector3.one;

	[Header("Charge Attacking")] 
	[Range(0f, 5f)] public float _chargeAtkDamagePercent = 1f;
	[Range(0f, -99.9f)] public float _chargeMovSpeedDecrease = -2.5f;
	[Space] [Range(0, 2)] public int _maxChargeIntervals = 1;
	public float _chargeInputBuffer = 0.08f;
	public float _chargeTime = 1f;
	[Space] public float _chargeAttackCooldown = 1.2f;
	public float _chargeAttackActionBuffer = 0.8f;
	[Space] public bool _chargeAtkPersistantDamage = true;
	public float _chargeAtkPersistantDamageRate = 0.12f;
	[Space] [Range(0f, 5f)] public float _timeBeforeChargeAttackStrafeRotationLock = 0f;
	public float _chargeAttackStrafeRotationLock = 0f;
	public float _chargeAttackMoveForce = 50f;
	public float _chargeAttackMoveForceDampen = 200f;
	public bool _applyChargeAttackForceOnNoInput = false;
	[Space][Range(0f, 0.8f)] public float _chargeAttackHitboxTime = 0.85f;
	public Vector3 _chargeAttackColliderCenter = Vector3.zero, _chargeAttackColliderScale = Vector3.one;
}

[CreateAssetMenu(fileName = "weaponType_", menuName = "ScriptableObjects/Game Logic/Weapon Type", order = 0)]
public class ScriptableWeaponType : ScriptableObject
{
	[Header("Scriptable Weapon Type")]
	public string _weaponTypeName = "New WeaponType";
	[Tooltip("Bool to check if it's ranged, so that it auto strafes while attacking.")] public bool _isRangedWeapon;
	[Tooltip("If false, this will disable the shield / shield slot on the player character. (Two handed / heavy weaponry)")] public bool _allowShield;
	public DamageType _combatType = DamageType.Physical;
	public DamageWeight _damageWeight = DamageWeight.MEDIUM;

	[Header("Standard Attack Parameters")]
	[Tooltip("How many weapon swing animations are in this weapon type? Goes up to 3 (index 0, so index 2)")]
	[Range(0, 2)] public int _maxSwingStates = 1;
	[Range(0f, -99.9f)] public float _movSpeedDecrease = -2.5f;
	/// <summary>
	/// Three slots, matching the three swing states available when _maxSwingStates is at its top
	/// value of 2; the Range applies to each element.
	/// </summary>
	[Range(0, 85.650f)] public int[] _weaponAttackForce = new int[3];
	[Space] public float _attackActionBuffer = 1.25f;
	public float _attackSwingCooldown = 0.8f;
	public float _maxComboResetBuffer = 1.35f;
	[Space][Range(0f, 0.8f)] public float _hitboxTime = 0.15f;
	public Vector3 _hitboxScale = Vector3.one, _hitboxCenter = Vector3.zero;
	
	[Header("On Attack Move / Push Force (Applied on Animation Event)")]
	public float _attackMoveForce = 50f, _attackMoveForceDampen = 200f;

	[Header("General Animation Clip Params")]
	public string _weaponTypeSheatheClipHandle = "Hold_typeName";
	public string _weaponTypeAttackClipHandle = "typeName_atk";
	public float _smoothBetweenClips = 0f;

	[Header("Weapon Mesh Display")]
	public WeaponRenderDisplaymode _weaponDisplayMode = WeaponRenderDisplaymode.RIGHT;
	public Vector3 _weaponChargeEffectPosition = Vector3.zero, _weaponTrailBasePosition = Vector3.zero, _weaponTrailEndPosition = Vector3.zero;
	[Space()] public int _backWeaponIndex = 0;
	public bool _hidePutAwayWeapon = false;
	[Tooltip("Put thine boobs together on the character if they hold the weapon. (Bows, Polearms, etc).")]
	public bool _lockBoobOnTakeOut = false;

	/// <summary>
	/// Tags written by OnValidate use each entry's index as the level number, so reordering entries
	/// changes their tags.
	/// </summary>
	[Header("Weapon Type Mastery Levels")] public WeaponTypeCombatParams[] _weaponTypeCombatParams;

	[Header("Weapon Type Audio")]
	public AudioClip[] _takeOutWeaponSfx = new AudioClip[1];
	public AudioClip[] _chargeWeaponSfx = new AudioClip[1];
	public AudioClip[] _weaponSwingSfx = new AudioClip[1];

	private void OnValidate()
	{
		// Timing floors: values under 0.1 are raised to 0.1, e.g. 0.03 becomes 0.1, while 0.1 and
		// above are kept as they are.
		if (_attackActionBuffer < 0.1f)
		{
			_attackActionBuffer = 0.1f;
		}

		if (_attackSwingCooldown < 0.1f)
		{
			_attackSwingCooldown = 0.1f;
		}

		// Negative indices are clamped to 0; no upper bound is applied here.
		if (_backWeaponIndex < 0)
		{
			_backWeaponIndex = 0;
		}

		for (int i = 0; i < _weaponTypeCombatParams.Length; i++)
		{
			// Example: type name "Sword" gives the tags "Sword lv-0" and "Sword lv-1" to the first
			// two entries.
			_weaponTypeCombatParams[i]._paramTag = string.Format("{0} lv-{1}", _weaponTypeName, i);
		}
    }
}
