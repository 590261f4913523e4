/*
 * Holds a creep's data as an asset made from the asset menu, grouping pathfinding, visual, audio
 * and condition-dampening settings into nested serializable classes. OnValidate clamps values
 * whenever the editor validates the asset: level and base damage to at least 1, currency bonus and
 * ignored level difference to at least 0. In both drop arrays it raises each quantity to at least
 * 1 and each chance to at least 0.001, and builds a readable tag from the item name and chance.
 */
using UnityEngine;

[System.Serializable] public class PathfindingParams {
    [Header("Movement Speed")]
    public float _movementSpeed = 35.50f;
    public float _stoppingDistance = 10.65f;

    [Header("Wanderer Params")]
    public bool _wanderingPathfinder = true;
    public float _wanderingRadius = 45.50f;
    public float _wanderResetFloor = 2.50f;
    public float _wanderResetCeiling = 12.85f;

    [Header("Height / Ledge Jump Check")]
    public float _heightJumpForce = 95.85f;
    public float _heightJumpForwardForce = 45.50f;
    public bool _disableHeightJump = false;

    [Space]
    public float _ledgeJumpForce = 45.50f;
    public float _ledgeJumpForwardForce = 16.85f;
}
[System.Serializable] public class GeneralCreepVisual {
    public float _creepVisualScale = 1.00f;
    public float _shadowProjectionScale = 1.00f;
    [Space]
    public float _deathAnimDespawnTime = 3.00f;

    [Header("UI")]
    public bool _showHealthBar = true;
    public float _healthBarYPosition = 2.50f;
    public Vector3 _healthBarSize = Vector3.one;

    [Space]
    public float _targeterOffset = 2.50f;
    public float _lockonArrowOffset = 8.50f;
    public float _aggroiconYPosition = 6.50f;

    [Header("Blood / Gibs")]
    public float _bloodEffectSize = 1.00f;
    public float _gibEffectSize = 1.00f;
    public bool _canGib = true;

    [Space]
    public Color _creepBloodColor = Color.red;
    public Color _creepBloodSubColor = new Color(1.00f, 0.00f, 1.00f, 0.45f);
    public Color _creepGibColor = Color.red;
    public Color _creepGibSubColor = new Color(1.00f, 0.00f, 1.00f, 0.45f);
}
[System.Serializable] public class GeneralCreepAudio {
    /// <summary>
    /// CreepBehavior.Play_CreepAttackSound passes its argument straight in as an index here, so
    /// every index it is called with must be below this array's length.
    /// </summary>
    [Space] public AudioClip[] _attackSfx = new AudioClip[1];

    public AudioClip _painSfx;
    public AudioClip _deathSfx;

    /// <summary>
    /// Range only limits the Inspector slider; code can still assign any float.
    /// </summary>
    [Range(-3.00f, 3.00f)]
    public float _dynamicAudioPitch = 1.00f;
}

[System.Serializable] public class ConditionDampenSlot {
    public ConditionType conditionType = ConditionType.BOON;
    public float _timeDampen = 1.00f;
}

[CreateAssetMenu(fileName = "creep_", menuName = "ScriptableObjects/Entity/Creep", order = 1)]
public class ScriptableCreep : ScriptableObject {
    [Header("Creep Info")]
    public string _creepName = "New Creep";
    public GameObject _creepObject = null;

    [Header("Creep Stats")]
    public int _creepLevel = 1;
    public bool _unkillable = false;

    [Header("Combat")]
    public DamageType _creepDamageType = DamageType.Physical;
    public ScriptableCombatElement _combatElement = null;
    public int _baseDamage = 1;
    public bool _canParry = true;

    [Header("Resistances")]
    public ConditionDampenSlot[] _conditionDampenSlots = new ConditionDampenSlot[0];

    [Header("Pain / Hitstun")]
    [Range(0, 256)]
    public int _basePainStateChance = 20;
    public float _hitStunBuffer = 1.15f;
    public float _parryStunMod = 0.00f;
    public bool _faceTargetWhenHurt = true;
    public bool _immuneToKnockback = false;

    [Header("Aggro / Threat")]
    public CreepAssistType _creepAssistType = CreepAssistType.ASSIST_OTHER_CREEPS;
    public bool _canAggro = true;
    public bool _dontFollowAggroTarget = false;
    [Space]
    public int _levelDifferenceToIgnore = 5;
    /// <summary>
    /// The slider allows 0–100 here, unlike the pain chance above, which allows up to 256.
    /// </summary>
    [Range(0, 100)]
    public int _awarenessChance = 15;

    [Header("Item Drops")]
    public int _currencyDropBonus = 0;
    public ItemDrop[] _itemDrops = new ItemDrop[0];
    public ItemDrop[] _statModifiedCreepDrops = new ItemDrop[0];

    [Header("Movement / Pathfinding")]
    public bool _makeKinematicOnDeath = false;
    public bool _alwaysKinematic = false;
    public bool _ignoreGravity = false;

    // get ref to global struct for stats
    [Space] public StatStruct _creepStatStruct;

    [Space] public PathfindingParams _pathfindParams;

    [Header("Visual / Audio")]
    public GeneralCreepVisual _generalCreepVisual;
    public GeneralCreepAudio _generalCreepAudio;

    // called on change, validation
    private void OnValidate() {
        // validate level (never below 1)
        if (_creepLevel <= 0) {
            // A level of 0 or -3 both become 1, so edits validated in the editor keep the level at
            // 1 or more.
            _creepLevel = 1;
        }

        // validate damage (never below 1)
        if (_baseDamage <= 0) {
            _baseDamage = 1;
        }

        // validate if currency drop is below 0
        if (_currencyDropBonus < 0) {
            // Zero is allowed here, unlike level and damage, so a creep can carry no bonus
            // currency.
            _currencyDropBonus = 0;
        }

        // validate if level difference is below 0
        if (_levelDifferenceToIgnore < 0) {
            _levelDifferenceToIgnore = 0;
        }

        // iterate through item drops
        for (int i = 0; i < _itemDrops.Length; i++) {
            // check that dropquantity is not 0
            if (_itemDrops[i]._dropQuantity <= 0) {
                // A quantity of zero or below becomes 1, so every drop entry asks for at least one
                // item.
                _itemDrops[i]._dropQuantity = 1;
            }

            // check that drop chance is not 0
            if (_itemDrops[i]._dropChance <= 0.00f) {
                // A chance of zero or below becomes 0.001, which the tag below then shows as 0.1%.
                _itemDrops[i]._dropChance = 0.0010f;
            }

            // detect if item drop is null, otherwise build a list
            if (_itemDrops[i]._item == null) {
                // Chance is read as a 0–1 fraction: a chance of 0.25 produces the item name
                // followed by (25%). A slot with no item gets a placeholder tag instead.
                _itemDrops[i]._itemTag = "Empty Item Drop Slot";
            } else _itemDrops[i]._itemTag = string.Format("{0} ({1}%)", _itemDrops[i]._item._itemName, _itemDrops[i]._dropChance * 100);
        }

        // repeat item check for aggro stacked item list
        for (int i = 0; i < _statModifiedCreepDrops.Length; i++) {
            // check that dropquantity is not 0
            if (_statModifiedCreepDrops[i]._dropQuantity <= 0) {
                // The stat-modified list gets the same clamps and tags as _itemDrops. The two
                // loops are separate copies, so a rule changed in one must also be changed in the
                // other.
                _statModifiedCreepDrops[i]._dropQuantity = 1;
            }

            // check that drop chance is not 0
            if (_statModifiedCreepDrops[i]._dropChance <= 0.00f) {
                _statModifiedCreepDrops[i]._dropChance = 0.0010f;
            }

            // detect if item drop is null, otherwise build a list
            if (_statModifiedCreepDrops[i]._item == null) {
                _statModifiedCreepDrops[i]._itemTag = "Empty Item Drop Slot";
            } else _statModifiedCreepDrops[i]._itemTag = string.Format("{0} ({1}%)", _statModifiedCreepDrops[i]._item._itemName, _statModifiedCreepDrops[i]._dropChance * 100);
        }
    }
}
