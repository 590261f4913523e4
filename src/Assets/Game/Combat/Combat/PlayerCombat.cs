/*
 * Runs a networked player's melee combat every frame. It rebuilds combat parameters and the hitbox
 * and damage-collider settings from the equipment slots, counts down a set of timers, and then,
 * for the local active player only, turns key input into sheathe, quick-swap, block, charge,
 * jump-attack and combo-attack actions. Input choices go to the server as Mirror commands, which
 * change the synced sheathe, alt-weapon and blocking flags; hooks on those flags then play
 * animations and sounds on clients. The server disables hitboxes and drains block stamina, while
 * clients run the countdowns that gate input, so the order of steps in Update matters.
 */
using UnityEngine;
using Mirror;
using UnityEngine.Rendering;
using System.Collections;
using UnityEngine.UI;
using System;


public class PlayerCombat : NetworkBehaviour
{
    /// <summary>
    /// Synced sheathe state, written on the server by Cmd_SheatheWeapon; when a new value arrives,
    /// each client runs OnWeaponSheatheChange. Attack queues wait on this value, not on local
    /// input.
    /// </summary>
    [Header("Weapon Sheathing")]
    [SyncVar (hook = "OnWeaponSheatheChange")]
    public WeaponSheatheCondition _currentSheathCondition = WeaponSheatheCondition.PUT_AWAY;
    /// <summary>
    /// Copied into _currentCommandTimer after a sheathe command. That timer drains at 0.1 times
    /// deltaTime, so 0.65 keeps _commandBuffer true for about 6.5 seconds.
    /// </summary>
    [SerializeField]
    private float _commandBufferTimer = 0.65f;
    /// <summary>
    /// Copied into _currentCommandTimer after a quick swap. At the same 0.1 drain rate, 0.25 lasts
    /// about 2.5 seconds.
    /// </summary>
    [SerializeField]
    private float _quickSwapBufferTimer = 0.25f;
    /// <summary>
    /// Set to 0.25 s after a quick swap when latency is above 50; CanHandleCombatControl refuses
    /// input until it reaches zero.
    /// </summary>
    private float _switchWeaponBuffer = 0f;
    private float _currentCommandTimer = 0;
    /// <summary>
    /// Recomputed each frame from _currentCommandTimer. While true it blocks sheathing and quick
    /// swapping, and it blocks combat control when latency is 200 or more.
    /// </summary>
    private bool _commandBuffer;


    /// <summary>
    /// The weapon type is replaced every frame, by the equipped weapon's type or by
    /// _unarmedScriptableWeaponType. _setWepTypeCombatParams is an entry from that type's parameter
    /// list: index 0 unless a matching weapon-mastery passive picks another index.
    /// </summary>
    [Header("Player Combat Params")]
    public ScriptableWeaponType _currentScriptableWeaponType = null; //Used to Find Clips According to Weapon Type
    public WeaponTypeCombatParams _setWepTypeCombatParams = null;
    public ScriptableWeaponType _unarmedScriptableWeaponType = null;
    /// <summary>
    /// _currentSwingState is the zero-based index of the next combo swing; the attack clip name
    /// uses state + 1.
    /// </summary>
    [Space]
    public int _currentSwingState = 0;
    /// <summary>
    /// Remaining swing cooldown in seconds, set after each attack or charge release and counted
    /// down in Client_BufferingParams. While it is above zero, CanAttack fails and HandleCharging
    /// clears its hold time.
    /// </summary>
    public float _lastClickedTime = 0;
    /// <summary>
    /// When false, Client_BufferingParams returns before the combo-reset countdown, so the swing
    /// state is kept.
    /// </summary>
    bool _allowComboResetBuffer = true;
    float _attackSwingCooldown = 0;
    float _maxComboResetBuffer = 0;
    /// <summary>
    /// Refilled to _maxComboResetBuffer on each attack and drained at 1.25 times deltaTime; at zero
    /// the combo restarts at swing 0. A buffer of 1.0 therefore lasts 0.8 s.
    /// </summary>
    float _currentComboResetBuffer = 0;
    /// <summary>
    /// Counted down each frame; while positive, CanAttack refuses.
    /// </summary>
    float _currentAttackCommandBuffer = 0;
    /// <summary>
    /// How long the current ATTACKING or BLOCKING action lasts before Client_BufferingParams
    /// returns the player to IDLE.
    /// </summary>
    private float _currentAttackConditionBuffer;
    /// <summary>
    /// Set to 0.35 s when the window regains focus. During it, sheathe and combat input are
    /// ignored, so the click that refocused the window does not also attack.
    /// </summary>
    public float _focusWindowBuffer = 0;
    public float _lockControlBuffer = 0;
    public float _attackControlBuffer = 0;
    int _maxSwingState = 0;
    /// <summary>
    /// True only while Init_AirAttack waits for landing. A wall hit or an interruption clears it,
    /// so landing afterwards does not also run End_AirAttack.
    /// </summary>
    bool _detectGroundFromAirAttack = false;
    /// <summary>
    /// After a jump attack starts, CanJumpAttack returns false for 0.8 s, so the next clicks are
    /// read as ground attacks.
    /// </summary>
    float _jumpAttackBuffer;


    /// <summary>
    /// Slot entries are refreshed every frame in Handle_EquippedWeaponry from _pEquipment._equips.
    /// </summary>
    [Space]
    [HideInInspector]
    public EquipData _foundWeaponEquip;
    [HideInInspector]
    public EquipData _foundAltWeaponEquip;
    [HideInInspector]
    public EquipData _foundShieldEquip;
    [Header("Equipped Weaponry")]
    public ScriptableWeapon _equippedWeapon = null;
    public ScriptableShield _equippedShield = null;
    /// <summary>
    /// Selects which weapon slot is active; it is toggled on the server in Cmd_QuickSwapWeapon and
    /// synced to clients.
    /// </summary>
    [SyncVar]
    public bool _isUsingAltWeapon = false;
    /// <summary>
    /// When true, the weapon slot is ignored and the unarmed setup runs; it also blocks quick
    /// swapping.
    /// </summary>
    public bool _isDisarmed = false;
    /// <summary>
    /// True after HandelUnarmedWeaponry and false after HandleWeaponry. It lets an unarmed player
    /// fight without drawing, but an unarmed player without a shield cannot use the sheathe
    /// control.
    /// </summary>
    private bool _isUnarmed = true;


    /// <summary>
    /// The hitboxes are disabled in Awake and disabled again by the server whenever the player
    /// cannot attack or is blocking.
    /// </summary>
    [Header("Hitbox Params")]
    public BoxCollider _meleeHitBox = null;
    public BoxCollider _meleeJumpHitBox = null;
    public BoxCollider _meleeJumpLandHitBox = null;
    public BoxCollider _meleeChargeHitBox = null;

    /// <summary>
    /// Each damage collider pairs with the hitbox of the same role above. HandleWeaponry fills it
    /// with the weapon, damage type, weight and element.
    /// </summary>
    [Space]


    public CombatCollider _meleeDamageCollider = null;
    public CombatCollider _meleeJumpDamageCollider = null;
    public CombatCollider _meleeJumpLandDamageCollider = null;
    public CombatCollider _meleeChargeCollider = null;


    /// <summary>
    /// Spawn position and rotation for projectiles created in Init_ShootProjectile.
    /// </summary>
    [Header("Ranged Weapon Params")]
    public Transform _rangeWeaponBulletPos = null;



    [Header("Jump Attacking")]
    public Transform _airAttackCastPos = null;
    public float _airAttackLock = 0;
    /// <summary>
    /// While true, CanAttack fails and the attack-condition timeout does not return the player to
    /// IDLE. Blocking, interruption, a wall hit and landing each clear it.
    /// </summary>
    public bool _isAirAttacked = false;
    /// <summary>
    /// Set when a jump attack starts, so a second jump attack cannot begin until the first lands or
    /// is cancelled.
    /// </summary>
    public bool _localAirAttackInput = false;
    /// <summary>
    /// Lets only one Init_AttackQueue coroutine wait at a time; it is cleared on death so a queue
    /// left stranded cannot block later attacks.
    /// </summary>
    private bool _withinAttackQueue = false;


    /// <summary>
    /// _maxChargeInputBuffer is the hold time needed before charging begins. It is overwritten
    /// every frame from the active parameters, so the inspector value only stands until the first
    /// frame.
    /// </summary>
    [Header("Charge Attacking")]
    public float _maxChargeInputBuffer = 0.08f;
    /// <summary>
    /// Charge level reached, from 0 up to _maxChargeInterval; Release_WeaponCharge uses it to pick
    /// the charge attack clip.
    /// </summary>
    int _currentChargeInterval = 0;
    int _maxChargeInterval = 0;
    /// <summary>
    /// Time gathered toward the next charge level, reset to zero each time a level is gained.
    /// </summary>
    float _currentChargeBuffer = 0f;
    /// <summary>
    /// How long the charge key has been held before charging begins; it is cleared when the key is
    /// released or the player blocks.
    /// </summary>
    float _chargeInputBuffer = 0f;
    /// <summary>
    /// Set locally when charging starts, by the server in Cmd_WeaponChargeDisplay, and on remote
    /// clients by Rpc_WeaponChargeDisplay.
    /// </summary>
    public bool _isChargingWeapon = false;


    [Header("Blocking")]
    [SyncVar(hook = "OnBlockingChange")]
    public bool _isBlocking = false;
    /// <summary>
    /// The local player's own block request, set as soon as the command is sent, before the synced
    /// flag comes back.
    /// </summary>
    public bool _localBlockingInput = false;
    /// <summary>
    /// Cooldown after toggling the block: 0.28 s from Apply_BlockControlBuffers, or 0.35 s after
    /// the server cancels the block. It counts down only inside HandleBlocking.
    /// </summary>
    public float _blockControlBuffer = 0f;
    public float _jumpAttackBlockBuffer = 0f;
    /// <summary>
    /// Parry window in seconds, opened on the server when blocking starts; the server counts it
    /// down, and Client_BufferingParams only clamps negative values to zero.
    /// </summary>
    public float _parryChanceBuffer = 0f;
    /// <summary>
    /// Added to the base parry window from GameManager's stat logic each time a block starts.
    /// </summary>
    public float _parryChanceModifier = 0;
    /// <summary>
    /// Time gathered toward the next one-point stamina drain while blocking; it resets whenever the
    /// player is not blocking.
    /// </summary>
    private float _staminaReductionRate = 0f;


    private Player _player;
    private PlayerMove _pMove;
    private PlayerInventory _pInventory;
    private PlayerCasting _pCasting;
    private PlayerEquipment _pEquipment;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;
    private PlayerStats _pStats;
    private StatusEntity _statusEntity;



    /// <summary>
    /// Unity calls this on focus changes; only regaining focus starts the input lockout.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            _focusWindowBuffer = 0.35f;
        }
    }



    /// <summary>
    /// Caches the sibling components used throughout. All four hitbox fields must be assigned in
    /// the inspector, since they are disabled here.
    /// </summary>
    private void Awake()
    {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>();
        _pInventory = GetComponent<PlayerInventory>();
        _pCasting = GetComponent<PlayerCasting>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pStats = GetComponent<PlayerStats>();
        _statusEntity = GetComponent<StatusEntity>();

        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
        _meleeChargeHitBox.enabled = false;
        _meleeJumpLandHitBox.enabled = false;
    }
    /// <summary>
    /// Equipment setup runs first so the later steps read this frame's parameters. Timers and the
    /// server checks run on every instance, while input handling runs only for the local player who
    /// is ACTIVE and not buffering.
    /// </summary>
    private void Update()
    {
        Handle_EquippedWeaponry();
        Client_BufferingParams();
        Server_HitBoxConditions();
        Server_Handle_BlockCondition();

        // A blocking player can never stay air-attacked; this runs on every instance.
        if (_isBlocking)
        {
            _isAirAttacked = false;
        }

        if (!isLocalPlayer) return;
        if (_player._bufferingStatus) return;
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE) return;

        Client_Handle_WeaponSheatheControl();
        Client_Handle_QuickSwapWeaponControl();
        Client_Handle_CombatControl();
    }


    #region Weaponry

    /// <summary>
    /// Reads the three slots by key every frame. Both handlers receive the same flag and return
    /// early on opposite values, so exactly one of them applies its setup.
    /// </summary>
    void Handle_EquippedWeaponry()
    {
        bool _hasEquippedWeapon = false;
        _foundWeaponEquip = _pEquipment._equips["Weapon"];
        _foundAltWeaponEquip = _pEquipment._equips["Alt Weapon"];
        _foundShieldEquip = _pEquipment._equips["Shield"];

        // The active slot follows the synced alt flag, and disarming forces the unarmed path even
        // when the slot holds a weapon.
        if (_isUsingAltWeapon)
        {
            if (_foundAltWeaponEquip._scriptableEquip != null && !_isDisarmed)
            {
                _hasEquippedWeapon = true;
            }
            else
            {
                _hasEquippedWeapon = false;
            }
        }
        else
        {
            if (_foundWeaponEquip._scriptableEquip != null && !_isDisarmed)
            {
                _hasEquippedWeapon = true;
            }
            else
            {
                _hasEquippedWeapon = false;
            }
        }

        bool _hasEquippedShield = false;
        // The shield slot is read no matter which weapon slot is active.
        if (_foundShieldEquip._scriptableEquip != null)
        {
            _hasEquippedShield = true;
            _equippedShield = (ScriptableShield)_foundShieldEquip._scriptableEquip;
        }
        else
        {
            _equippedShield = null;
        }

        HandleWeaponry(_hasEquippedWeapon);
        HandelUnarmedWeaponry(_hasEquippedWeapon);

        // The animator's shield flag is true only when a shield is equipped and the current weapon
        // type allows one.
        if (_pVisual._visualAnimator && _currentScriptableWeaponType)
        {
            _pVisual._visualAnimator.SetBool("_hasShield", _hasEquippedShield && _currentScriptableWeaponType._allowShield);
        }
    }

    /// <summary>
    /// Copies the active weapon's settings onto all four hitboxes and damage colliders every frame,
    /// so changes to the slots or to mastery passives take effect on the next frame.
    /// </summary>
    void HandleWeaponry(bool _hasEquippedWeapon)
    {
        if (!_hasEquippedWeapon) return;

        if (_isUsingAltWeapon)
        {
            _equippedWeapon = (ScriptableWeapon)_foundAltWeaponEquip._scriptableEquip;
        }
        else
        {
            _equippedWeapon = (ScriptableWeapon)_foundWeaponEquip._scriptableEquip;
        }

        _currentScriptableWeaponType = _equippedWeapon.weaponType;
        _setWepTypeCombatParams = _equippedWeapon.weaponType._weaponTypeCombatParams[0];

        if (_pVisual._visualAnimator)
        {
            _pVisual._visualAnimator.SetBool("_holdingKatars", _currentScriptableWeaponType._weaponTypeName == "Katars");
        }

        // Each passive skill object that has a weapon-mastery behaviour for the current weapon
        // type replaces the parameter entry with its chosen index. If several match, the last one
        // in the list wins.
        if (_pCasting._passiveSkillObjects.Count > 0)
        {
            for (int i = 0; i < _pCasting._passiveSkillObjects.Count; i++)
            {
                if (!_pCasting._passiveSkillObjects[i].GetComponent<SkillBehavior_WeaponMastery>()) continue;
                SkillBehavior_WeaponMastery _wepMastery = _pCasting._passiveSkillObjects[i].GetComponent<SkillBehavior_WeaponMastery>();

                if (_wepMastery._setWeaponType == _currentScriptableWeaponType)
                {
                    _setWepTypeCombatParams = _equippedWeapon.weaponType._weaponTypeCombatParams[_wepMastery._setParamIndex];
                }
            }
        }

        // Combo timing comes from the weapon type, and charge settings come from the chosen
        // parameter entry.
        _attackSwingCooldown = _equippedWeapon.weaponType._attackSwingCooldown;
        _maxComboResetBuffer = _equippedWeapon.weaponType._maxComboResetBuffer;
        _maxSwingState = _equippedWeapon.weaponType._maxSwingStates;
        _maxChargeInterval = _setWepTypeCombatParams._maxChargeIntervals;
        _maxChargeInputBuffer = _setWepTypeCombatParams._chargeInputBuffer;

        if (_pVisual._visualAnimator)
        {
            _pVisual._visualAnimator.SetFloat("_rangedAnimSpd", _setWepTypeCombatParams._rangedWepSpeed);
        }


        // The main hitbox shape comes from the weapon type, while the jump, landing and charge
        // hitboxes below come from the parameter entry.
        _meleeHitBox.size = _currentScriptableWeaponType._hitboxScale;
        _meleeHitBox.center = _currentScriptableWeaponType._hitboxCenter;

        _meleeDamageCollider._scriptWeapon = _equippedWeapon;
        _meleeDamageCollider._dmgType = _equippedWeapon.weaponType._combatType;
        _meleeDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;

        // The weapon's own element is used if it has one, otherwise the default element from
        // GameManager's stat logic; the same fallback repeats for each collider.
        if (_equippedWeapon._combatElement)
        {
            _meleeDamageCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }


        _meleeJumpHitBox.size = _setWepTypeCombatParams._jumpAttackColliderScale;
        _meleeJumpHitBox.center = _setWepTypeCombatParams._jumpAttackColliderCenter;

        _meleeJumpDamageCollider._scriptWeapon = _equippedWeapon;
        _meleeJumpDamageCollider._dmgType = _equippedWeapon.weaponType._combatType;
        _meleeJumpDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;
        _meleeJumpDamageCollider._damagePercent = _setWepTypeCombatParams._jumpDamagePercent;

        if (_equippedWeapon._combatElement)
        {
            _meleeJumpDamageCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }


        // Persistent-damage flag, output rate and no-hitstun chance come from the parameter entry.
        // The landing and charge colliders take their own versions of these values below.
        _meleeJumpDamageCollider._isPersistantDamage = _setWepTypeCombatParams._jumpAtkPersistantDamage;
        _meleeJumpDamageCollider._outputBuffer = _setWepTypeCombatParams._persistantDamageRate;
        _meleeJumpDamageCollider._noHitstunChance = _setWepTypeCombatParams._jumpAtkNoHitStunChance;



        _meleeJumpLandHitBox.size = _setWepTypeCombatParams._jumpAttackLandColliderScale;
        _meleeJumpLandHitBox.center = _setWepTypeCombatParams._jumpAttackLandColliderCenter;

        _meleeJumpLandDamageCollider._scriptWeapon = _equippedWeapon;
        _meleeJumpLandDamageCollider._dmgType = _equippedWeapon.weaponType._combatType;
        _meleeJumpLandDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;

        _meleeJumpLandDamageCollider._damageForce = _setWepTypeCombatParams._jumpLandForce;
        _meleeJumpLandDamageCollider._damagePercent = _setWepTypeCombatParams._jumpLandDamagePercent;

        if (_equippedWeapon._combatElement)
        {
            _meleeJumpLandDamageCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeJumpLandDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }

        _meleeJumpLandDamageCollider._isPersistantDamage = _setWepTypeCombatParams._jumpAtkLandPersistantDamage;
        _meleeJumpLandDamageCollider._outputBuffer = _setWepTypeCombatParams._jumpAtkLandPersistantDamageRate;
        _meleeJumpLandDamageCollider._noHitstunChance = _setWepTypeCombatParams._jumpAtkLandNoHitStunChance;




        _meleeChargeHitBox.size = _setWepTypeCombatParams._chargeAttackColliderScale;
        _meleeChargeHitBox.center = _setWepTypeCombatParams._chargeAttackColliderCenter;

        _meleeChargeCollider._scriptWeapon = _equippedWeapon;
        _meleeChargeCollider._dmgType = _equippedWeapon.weaponType._combatType;
        _meleeChargeCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;

        _meleeChargeCollider._damageForce = _setWepTypeCombatParams._chargeAttackForce;
        _meleeChargeCollider._damagePercent = _setWepTypeCombatParams._chargeAtkDamagePercent;

        if (_equippedWeapon._combatElement)
        {
            _meleeChargeCollider._combatElement = _equippedWeapon._combatElement;
        }
        else
        {
            _meleeChargeCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        }

        _meleeChargeCollider._isPersistantDamage = _setWepTypeCombatParams._chargeAtkPersistantDamage;
        _meleeChargeCollider._outputBuffer = _setWepTypeCombatParams._chargeAtkPersistantDamageRate;


        // Item data comes from the same slot that supplied _equippedWeapon.
        ItemData itemData;
        if (_isUsingAltWeapon)
        {
            itemData = _foundAltWeaponEquip._heldItem;
        }
        else
        {
            itemData = _foundWeaponEquip._heldItem;
        }

        // A modifier index of -1 or lower means no modifier. A modifier with an element overrides
        // the element on the main, jump and charge colliders, but not on the jump-landing
        // collider, which keeps the weapon or default element.
        if (itemData._modifierIndex > -1)
        {
            if (_equippedWeapon._equipModifierSlots != null)
            {
                ScriptableStatModifier _modifier = _equippedWeapon._equipModifierSlots[itemData._modifierIndex]._equipModifier;

                if (_modifier._modifierElement)
                {
                    _meleeDamageCollider._combatElement = _modifier._modifierElement;
                    _meleeJumpDamageCollider._combatElement = _modifier._modifierElement;
                    _meleeChargeCollider._combatElement = _modifier._modifierElement;
                }
            }
        }






        _isUnarmed = false;
    }

    /// <summary>
    /// Swaps to the unarmed weapon type and strips weapon data from the colliders. It runs every
    /// frame while no weapon is active, including the weapon-display removal and the crossfade
    /// below.
    /// </summary>
    void HandelUnarmedWeaponry(bool _hasEquippedWeapon)
    {
        if (_hasEquippedWeapon) return;

        _currentScriptableWeaponType = _unarmedScriptableWeaponType;

        if (_pVisual._raceModelED)
        {
            _pVisual._raceModelED.Remove_WeaponDisplay();
        }

        _attackSwingCooldown = _currentScriptableWeaponType._attackSwingCooldown;
        _maxComboResetBuffer = _currentScriptableWeaponType._maxComboResetBuffer;
        _maxSwingState = _currentScriptableWeaponType._maxSwingStates;
        _maxChargeInterval = _setWepTypeCombatParams._maxChargeIntervals;
        _maxChargeInputBuffer = _setWepTypeCombatParams._chargeInputBuffer;

        _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        _meleeJumpLandDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
        _meleeChargeCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;

        _meleeDamageCollider._dmgType = _currentScriptableWeaponType._combatType;
        _meleeDamageCollider._dmgWeight = _currentScriptableWeaponType._damageWeight;
        // All four colliders lose their weapon reference, so their damage no longer points at any
        // weapon asset.
        _meleeDamageCollider._scriptWeapon = null;
        _meleeJumpDamageCollider._scriptWeapon = null;
        _meleeJumpLandDamageCollider._scriptWeapon = null;
        _meleeChargeCollider._scriptWeapon = null;
        // The parameter entry is reset to index 0 of the unarmed type. The charge values at the
        // top of this method were read before this line, from the previous entry.
        _setWepTypeCombatParams = _currentScriptableWeaponType._weaponTypeCombatParams[0];


        _pVisual.Local_CrossFadeAnim("Hold_None", 0, 2);


        _attackSwingCooldown = _currentScriptableWeaponType._attackSwingCooldown;
        _maxComboResetBuffer = _currentScriptableWeaponType._maxComboResetBuffer;
        _meleeHitBox.size = _currentScriptableWeaponType._hitboxScale;

        _equippedWeapon = null;

        _isUnarmed = true;
    }

    #endregion



    #region Global Combat Methods

    /// <summary>
    /// Runs only on the server. It turns every hitbox off whenever the player is buffering, is not
    /// ACTIVE, is hurt, is dashing or jump-dashing, or is blocking.
    /// </summary>
    [ServerCallback]
    void Server_HitBoxConditions()
    {
        if (!NetworkServer.active) return;

        bool _isMoveAction = _pMove._currentMovementAction == MovementAction.DASH ||
        _pMove._currentMovementAction == MovementAction.JUMPDASH;

        if (!(!_player._bufferingStatus && 
        _player._currentPlayerCondition == PlayerCondition.ACTIVE) || 
        _player._isHurt || _isMoveAction || _isBlocking)
        {
            Server_DisableHitboxObjects();
        }
    }

    /// <summary>
    /// Also reached from CombatInterrupt, which runs on clients; on a client without an active
    /// server these checks make it do nothing.
    /// </summary>
    [ServerCallback]
    public void Server_DisableHitboxObjects()
    {
        if (!NetworkServer.active) return;

        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
        _meleeChargeHitBox.enabled = false;
        _meleeJumpLandHitBox.enabled = false;
    }

    /// <summary>
    /// Marks the player as ATTACKING and sets how long that lasts; Client_BufferingParams then
    /// returns the player to IDLE once _currentAttackConditionBuffer reaches zero.
    /// </summary>
    [ClientCallback]
    void Client_InitAttackAction(float _buffer)
    {
        if (!NetworkClient.active) return;

        _player._currentPlayerAction = PlayerAction.ATTACKING;
        _currentAttackConditionBuffer = _buffer;
    }

    /// <summary>
    /// Runs for every player instance on a client, not only the local one. Most branches count a
    /// timer down and clamp it at zero, so each of them can be read as true while it is above zero.
    /// </summary>
    [ClientCallback]
    void Client_BufferingParams()
    {
        if (!NetworkClient.active) return;

        if (_focusWindowBuffer > 0)
        {
            _focusWindowBuffer -= Time.deltaTime;
        }
        else
        {
            _focusWindowBuffer = 0;
        }

        if (_lastClickedTime > 0)
        {
            _lastClickedTime -= Time.deltaTime;
        }
        else
        {
            _lastClickedTime = 0;
        }

        if (_lockControlBuffer > 0)
        {
            _lockControlBuffer -= Time.deltaTime;
        }
        else
        {
            _lockControlBuffer = 0;
        }

        if (_currentAttackCommandBuffer > 0)
        {
            _currentAttackCommandBuffer -= Time.deltaTime;
        }

        if (_jumpAttackBuffer > 0)
        {
            _jumpAttackBuffer -= Time.deltaTime;
        }
        else
        {
            _jumpAttackBuffer = 0;
        }

        if (_attackControlBuffer > 0)
        {
            _attackControlBuffer -= Time.deltaTime;
        }
        else
        {
            _attackControlBuffer = 0;
        }

        if (_jumpAttackBlockBuffer > 0)
        {
            _jumpAttackBlockBuffer -= Time.deltaTime;
        }
        else
        {
            _jumpAttackBlockBuffer = 0;
        }

        if (_airAttackLock > 0)
        {
            _airAttackLock -= Time.deltaTime;
        }
        else
        {
            _airAttackLock = 0;
        }

        if (_switchWeaponBuffer > 0)
        {
            _switchWeaponBuffer -= Time.deltaTime;
        }
        else
        {
            _switchWeaponBuffer = 0;
        }

        // The parry window is counted down on the server; on the client it is only kept from going
        // negative.
        if (_parryChanceBuffer < 0)
        {
            _parryChanceBuffer = 0;
        }


        if (_player._bufferingStatus)
        {
            _blockControlBuffer = 0;
        }

        if (_player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            _withinAttackQueue = false;
        }

        // Sets the movement slowdown while attacking or charging: the charge value from the
        // parameter entry, or the attack value from the weapon type. It also zeroes rev-up speed;
        // when neither applies, the slowdown is removed.
        if (_player._currentPlayerAction == PlayerAction.ATTACKING || _isChargingWeapon)
        {
            if (_isChargingWeapon)
            {
                _pMove._attackMovementSpeedModifier = _setWepTypeCombatParams._chargeMovSpeedDecrease;
            }
            else
            {
                _pMove._attackMovementSpeedModifier = _currentScriptableWeaponType._movSpeedDecrease;
            }

            _pMove._currentRevUpSpeed = 0f;
        }
        else
        {
            _pMove._attackMovementSpeedModifier = 0;
        }

        //BufferLogic for Disallowing Queueing, So Player Won't Spam & Can't Control Anything
        if (_currentCommandTimer > 0)
        {
            // Drains at a tenth of real time, so a timer value t blocks commands for about 10t
            // seconds.
            _currentCommandTimer -= 0.1f * Time.deltaTime;
            _commandBuffer = true;
        }
        else
        {
            _currentCommandTimer = 0;
            _commandBuffer = false;
        }


        // When the attack-condition window ends, ATTACKING or BLOCKING returns to IDLE.
        if (_currentAttackConditionBuffer > 0)
        {
            _currentAttackConditionBuffer -= Time.deltaTime;
        }
        else
        {
            _currentAttackConditionBuffer = 0;

            // An air attack keeps its ATTACKING state until it ends, and this early return also
            // skips the combo-reset countdown below for that frame.
            if (_isAirAttacked) return;


            if (_player._currentPlayerAction == PlayerAction.ATTACKING || 
            _player._currentPlayerAction == PlayerAction.BLOCKING)
            {
                _player._currentPlayerAction = PlayerAction.IDLE;
            }
        }

        // Once the reset buffer runs out, the next attack starts again from swing 0.
        if (!_allowComboResetBuffer) return;

        if (_currentComboResetBuffer > 0)
        {
            _currentComboResetBuffer -= 1.25f * Time.deltaTime;
        }
        else
        {
            _currentComboResetBuffer = 0;
            _currentSwingState = 0;
        }

    }

    #endregion

    #region QuickSwap Weapon

    /// <summary>
    /// Only a key press tries the swap; all checks and feedback are in Init_QuickSwapWeapon.
    /// </summary>
    [ClientCallback]
    void Client_Handle_QuickSwapWeaponControl()
    {
        if (!NetworkClient.active) return;

        if (Input.GetKeyDown(InputControlManager.current._quickSwapWeapon))
        {
            Init_QuickSwapWeapon();
        }
    }

    /// <summary>
    /// _hasInput only decides whether a refusal shows an error prompt. The first five checks refuse
    /// silently, and later checks prompt "Not Ready" or "You're Dead".
    /// </summary>
    public bool CanQuickSwapWeapon(bool _hasInput)
    {
        if (_isChargingWeapon) return false;
        if (_commandBuffer) return false;

        if (_player._bufferingStatus)
        {
            return false;
        }

        if (_player._inChat)
        {
            return false;
        }

        if (_isDisarmed)
        {
            return false;
        }

        // && binds tighter than ||, so this refuses when the player is ATTACKING, or when the
        // attack key is held outside a UI.
        if (_player._currentPlayerAction == PlayerAction.ATTACKING || 
        Input.GetKey(InputControlManager.current._attack) && !_player._inUI)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            }
            return false;
        }

        if (_pMove._movementLockType != MovementLockType.NONE)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            }
            return false;
        }
        if (_pCasting._isCasting || 
        _player._currentPlayerAction == PlayerAction.CASTING || _pCasting._currentCastSkill)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            }
            return false;
        }

        if (_player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
            }
            return false;
        }

        if (_blockControlBuffer > 0 || _jumpAttackBlockBuffer > 0)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            }
            return false;
        }

        if (_lockControlBuffer > 0)
        {
            if (_hasInput)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Not Ready");
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// The local effects below happen at once, without waiting for the server, which may still
    /// reject the toggle in Cmd_QuickSwapWeapon.
    /// </summary>
    [ClientCallback]
    public void Init_QuickSwapWeapon()
    {
        if (!NetworkClient.active) return;

        bool _canQuickSwap = CanQuickSwapWeapon(true);

        if (!_canQuickSwap) return;

        Cmd_QuickSwapWeapon();
        // The combo restarts, and casting input is locked for 0.16 s.
        _currentSwingState = 0;
        _pCasting._lockControlBuffer = 0.16f;
        _pSound._aSrcPlayerUI.PlayOneShot(_pSound._weaponQuickSwitchSfx, 0.15f);

        if (!_localBlockingInput && !_isBlocking)
        {
            _pVisual.Send_CrossFadeAnim("Empty", 0, 3, LatencyCheck.IGNORE_LATENCY);
        }

        // Blocks further sheathe and swap commands for about 2.5 s at the 0.1 drain rate.
        _currentCommandTimer = _quickSwapBufferTimer;

        // Above 50 latency, combat input is also held off for 0.25 s through _switchWeaponBuffer.
        if (_player._latency > 50)
        {
            _switchWeaponBuffer = 0.25f;
        }
    }

    /// <summary>
    /// The server checks casting, death, buffering and charging again before toggling the synced
    /// alt flag, then recalculates stats for the newly active weapon.
    /// </summary>
    [Command]
    void Cmd_QuickSwapWeapon()
    {
        if (_pCasting._isCasting || _pCasting._currentCastSkill)
        {
            return;
        }

        if (_player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            return;
        }

        if (_player._bufferingStatus)
        {
            return;
        }

        if (_isChargingWeapon)
        {
            return;
        }

        _isUsingAltWeapon = !_isUsingAltWeapon;

        _pStats.Apply_StatCalculations();
    }

    #endregion

    #region Weapon Sheathing

    /// <summary>
    /// Rejects enum values sent by the client that are not defined members, before writing the
    /// synced sheathe state.
    /// </summary>
    [Command]
    public void Cmd_SheatheWeapon(WeaponSheatheCondition _sheatheType)
    {
        if (!Enum.IsDefined(typeof(WeaponSheatheCondition), _sheatheType)) return;

        _currentSheathCondition = _sheatheType;
    }

    /// <summary>
    /// The hook only starts the coroutine; the visuals wait until a race model exists.
    /// </summary>
    public void OnWeaponSheatheChange(WeaponSheatheCondition _oldValue, WeaponSheatheCondition _newValue)
    {
        StartCoroutine(Queue_WeaponSheatheCondition());
    }

    /// <summary>
    /// Waits at least one frame, and then until the visual race model exists, so visuals only play
    /// once there is a model to show them.
    /// </summary>
    IEnumerator Queue_WeaponSheatheCondition()
    {
        do
        {
            yield return null;
        }
        while (!_pVisual._playerRaceModel);

        // Drawing crossfades the current weapon type's sheathe clip and sets the eye condition;
        // putting away only plays a general sound when that audio source is enabled.
        switch (_currentSheathCondition)
        {
            case WeaponSheatheCondition.TAKEN_OUT:
                _pVisual.Local_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeSheatheClipHandle, 0f, 2);
                if (_pVisual._playerRaceModel)
                {
                    _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 0.95f);
                }
                break;
            case WeaponSheatheCondition.PUT_AWAY:

                if (_pSound._aSrcGeneral.enabled)
                {
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[6], 0.45f);
                }

                break;
        }
    }

    /// <summary>
    /// Only runs while CanControlWeaponSheath allows it. While the weapon is put away, the attack,
    /// block or sheathe key draws it; while it is drawn, only the sheathe key puts it away.
    /// </summary>
    [ClientCallback]
    void Client_Handle_WeaponSheatheControl()
    {
        if (!NetworkClient.active) return;

        if (!CanControlWeaponSheath()) return;

        bool _sheatheWeapon = Input.GetKeyDown(InputControlManager.current._sheatheWeapon);
        // Block input counts only with stamina left and outside a UI. Attack input counts from the
        // attack key, or from the charge key when the parameter entry allows charging.
        bool _blockWeapon = Input.GetKey(InputControlManager.current._block) && _statusEntity._currentStamina > 0 && !_player._inUI;
        bool _attackWeapon = (Input.GetKey(InputControlManager.current._attack) && !_player._inUI) ||
        (Input.GetKey(InputControlManager.current._chargeAttack) && _setWepTypeCombatParams._allowChargeAttack && !_player._inUI);

        if (_currentSheathCondition == WeaponSheatheCondition.PUT_AWAY)
        {
            if (_attackWeapon || _sheatheWeapon || _blockWeapon)
            {
                // The weapon cannot be drawn while climbing or ledge-grabbing.
                if (_pMove._currentMovementAction == MovementAction.CLIMB) return;
                if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB) return;


                Cmd_SheatheWeapon(WeaponSheatheCondition.TAKEN_OUT);
                _currentCommandTimer = _commandBufferTimer;

                // A plain attack press queues an attack that waits for the synced TAKEN_OUT state.
                // A charge-key hold with charging allowed is left for HandleCharging.
                if (_attackWeapon)
                {
                    if (!Input.GetKey(InputControlManager.current._chargeAttack) || !_setWepTypeCombatParams._allowChargeAttack)
                    {
                        StartCoroutine(Init_AttackQueue());
                    }
                }

                // Returns so the same frame cannot also reach the put-away branch after drawing.
                return;
            }
        }

        if (_currentSheathCondition == WeaponSheatheCondition.TAKEN_OUT)
        {
            if (_sheatheWeapon)
            {
                Cmd_SheatheWeapon(WeaponSheatheCondition.PUT_AWAY);
                _currentCommandTimer = _commandBufferTimer;
            }
        }
    }

    /// <summary>
    /// The player must be IDLE, unlocked, not charging and outside chat, with no focus, command or
    /// control buffer running. An unarmed player needs a shield for sheathing to do anything.
    /// </summary>
    private bool CanControlWeaponSheath()
    {
        if (_focusWindowBuffer > 0)
        {
            return false;
        }

        if (_commandBuffer) return false;
        if (_isChargingWeapon) return false;
        if (_player._currentPlayerAction != PlayerAction.IDLE) return false;
        if (_pMove._movementLockType != MovementLockType.NONE) return false;

        if (_player._inChat)
        {
            return false;
        }

        if (_isUnarmed && !_equippedShield)
        {
            return false;
        }

        if (_lockControlBuffer > 0)
        {
            return false;
        }

        return true;
    }

    #endregion

    #region Combat Interruption

    /// <summary>
    /// Lets the owning client ask the server to interrupt its own combat, as done for air-attack
    /// cancels.
    /// </summary>
    [Command]
    public void Cmd_InterruptCombat(bool _resetAnimation)
    {
        Server_InterruptCombat(_resetAnimation);
    }

    /// <summary>
    /// Clears the charge display on all clients, interrupts combat on the server instance, and then
    /// sends the interruption to every client.
    /// </summary>
    [ServerCallback]
    public void Server_InterruptCombat(bool _resetAnimation)
    {
        if (!NetworkServer.active) return;

        Rpc_WeaponChargeDisplay(0);
        Init_CombatInterruption(_resetAnimation);
        Rpc_InterruptCombat(_resetAnimation);
    }

    [ClientRpc]
    void Rpc_InterruptCombat(bool _resetAnimation)
    {
        Init_CombatInterruption(_resetAnimation);
    }

    /// <summary>
    /// _resetAnimation crossfades the layer-3 "Empty" clip before the state reset.
    /// </summary>
    void Init_CombatInterruption(bool _resetAnimation)
    {
        if (_resetAnimation)
        {
            _pVisual.Send_CrossFadeAnim("Empty", 0f, 3, LatencyCheck.IGNORE_LATENCY);
        }

        CombatInterrupt();
    }

    /// <summary>
    /// Resets the action, combo, air-attack flags, charge progress and attack force on the instance
    /// that runs it. The hitboxes are only disabled where a server is active.
    /// </summary>
    public void CombatInterrupt()
    {
        _player._currentPlayerAction = PlayerAction.IDLE;
        _currentSwingState = 0;

        Server_DisableHitboxObjects();

        _isAirAttacked = false;
        _localAirAttackInput = false;

        _chargeInputBuffer = 0;
        _currentChargeBuffer = 0;
        _isChargingWeapon = false;

        _pMove._attackForce = 0;
    }

    #endregion

    #region Standard Attacking & Charging 

    /// <summary>
    /// Runs before the CanHandleCombatControl gate, so the charge, block and UI cleanups here apply
    /// even while control is locked.
    /// </summary>
    [ClientCallback]
    void Client_Handle_CombatControl()
    {
        if (!NetworkClient.active) return;

        // Clears the charge hold time when the key in use is not held: the attack key if there is
        // no dedicated charge key, otherwise the charge key. Blocking also clears it.
        if ((!Input.GetKey(InputControlManager.current._attack) && InputControlManager.current._chargeAttack == KeyCode.None) || 
        (!Input.GetKey(InputControlManager.current._chargeAttack) && InputControlManager.current._chargeAttack != KeyCode.None) || 
        _isBlocking)
        {
            _chargeInputBuffer = 0;
        }

        // Opening a UI or chat while charging releases the charge as an attack instead of
        // cancelling it.
        if (_isChargingWeapon && (_player._inUI || _player._inChat))
        {
            Release_WeaponCharge();
        }

        // Opening a UI or chat while blocking drops the block at once and clears its cooldown.
        if (_localBlockingInput && _isBlocking && (_player._inUI || _player._inChat))
        {
            Cmd_ApplyBlockCondition(false);

            _blockControlBuffer = 0;
            _localBlockingInput = false;
        }

        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            _blockControlBuffer = 0;
            _localBlockingInput = false;
        }


        // When control is refused, progress toward the next charge level is lost, but the level
        // already reached is kept.
        if (!CanHandleCombatControl())
        {
            _currentChargeBuffer = 0;
            return;
        }

        // The order matters: charging and blocking read input before the attack handler, which
        // returns early while block or charge keys are held.
        HandleCharging();
        HandleBlocking();
        Handle_MeleeAttackInputs();
    }

    /// <summary>
    /// Refuses during focus or lock buffers, chat, UI, buffering, casting, climbing and
    /// ledge-grabbing, and while _switchWeaponBuffer runs.
    /// </summary>
    bool CanHandleCombatControl()
    {
        if (_focusWindowBuffer > 0 || _lockControlBuffer > 0)
        {
            return false;
        }

        if (_player._inChat || _player._inUI || _player._bufferingStatus)
        {
            return false;
        }

        if (_player._currentPlayerAction == PlayerAction.CASTING)
        {
            return false;
        }

        switch (_pMove._currentMovementAction)
        {
            case MovementAction.CLIMB:
                return false;
            case MovementAction.LEDGEGRAB:
                return false;
        }

        // At 200 or more latency, dashes and the command buffer block control, but the sheathe
        // check is skipped. Below that, an armed player must have the weapon drawn.
        if (_player._latency >= 200)
        {
            if (_pMove._currentMovementAction == MovementAction.DASH) return false;
            if (_pMove._currentMovementAction == MovementAction.JUMPDASH) return false;
            if (_commandBuffer) return false;
        }
        else if (_currentSheathCondition != WeaponSheatheCondition.TAKEN_OUT && !_isUnarmed)
        {
            return false;
        }

        if (_switchWeaponBuffer > 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A hold below _maxChargeInputBuffer is only counted; past it, charging starts and levels
    /// build up every _chargeTime until _maxChargeInterval. With 0.08, 0.5 and 2, the charge
    /// animation starts after about 0.08 s, level 1 comes at about 0.58 s and level 2 at about 1.08
    /// s.
    /// </summary>
    void HandleCharging()
    {
        // Charging cannot build up during the swing cooldown.
        if (_lastClickedTime > 0)
        {
            _chargeInputBuffer = 0;
            return;
        }

        if (_lockControlBuffer > 0) return;
        if (_pMove._movementLockType != MovementLockType.NONE) return;
        if (!_setWepTypeCombatParams._allowChargeAttack) return;
        if (_localBlockingInput || _isBlocking) return;

        // Without a dedicated charge key, holding the attack key charges.
        KeyCode _chargeKey = InputControlManager.current._attack;
        if (InputControlManager.current._chargeAttack != KeyCode.None)
        {
            _chargeKey = InputControlManager.current._chargeAttack;
        }

        // Too little mana or stamina resets the charge; the display is cleared only if a level had
        // been reached.
        if (_statusEntity._currentMana < _setWepTypeCombatParams._manaCost || 
        _statusEntity._currentStamina < _setWepTypeCombatParams._staminaCost)
        {
            if (_currentChargeInterval > 0)
            {
                Cmd_WeaponChargeDisplay(0);
            }

            _currentChargeBuffer = 0;
            _currentChargeInterval = 0;
        }

        if (Input.GetKey(_chargeKey))
        {
            if (_chargeInputBuffer < _maxChargeInputBuffer)
            {
                _chargeInputBuffer += Time.deltaTime;
            }
            else
            {
                // Levels stop at the maximum; after that, time is no longer gathered.
                if (_currentChargeInterval != _maxChargeInterval)
                {
                    _currentChargeBuffer += Time.deltaTime;

                    if (_currentChargeBuffer >= _setWepTypeCombatParams._chargeTime)
                    {
                        _currentChargeBuffer = 0;
                        _currentChargeInterval++;
                        Cmd_WeaponChargeDisplay(_currentChargeInterval);
                    }
                }
                else
                {
                    _currentChargeBuffer = 0;
                }

                // The charge animation starts once, on the first frame past the hold threshold,
                // and the level count restarts at zero.
                if (!_isChargingWeapon && _chargeInputBuffer >= _maxChargeInputBuffer)
                {
                    _pVisual.Send_CrossFadeAnim(_setWepTypeCombatParams._weaponTypeChargeHandle, 
                    _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.CHECK_LATENCY);
                    _currentChargeInterval = 0;
                    _isChargingWeapon = true;
                }
            }
        }
        else if (_isChargingWeapon)
        {
            // Letting go of the key after charging started fires the charge attack.
            Release_WeaponCharge();
        }
    }

    /// <summary>
    /// Sends block and unblock requests and keeps the local action BLOCKING while the block is
    /// held; nothing happens while the player is hurt.
    /// </summary>
    void HandleBlocking()
    {
        if (_player._isHurt) return;

        // Stamina is read once; pressing block with none shows "Fatigued" and sends nothing.
        int _currentStamina = _statusEntity._currentStamina;

        if (_blockControlBuffer < 0)
        {
            _blockControlBuffer = 0;
        }

        // The block cooldown counts down here, so it only runs on frames where combat control is
        // allowed.
        if (_blockControlBuffer > 0)
        {
            _blockControlBuffer -= Time.deltaTime;
            return;
        }

        if (_jumpAttackBlockBuffer > 0) return;

        // While the local block is held, BLOCKING is refreshed with a 0.15 s window so the timeout
        // in Client_BufferingParams never ends it.
        if (_localBlockingInput)
        {
            _player._currentPlayerAction = PlayerAction.BLOCKING;
            _currentAttackConditionBuffer = 0.15f;
        }

        if (Input.GetKey(InputControlManager.current._block))
        {
            if (_currentStamina <= 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            if (_blockControlBuffer > 0) return;

            // A block is requested only when neither the local request nor the synced flag is
            // already set.
            if (!_localBlockingInput && !_isBlocking)
            {
                Cmd_ApplyBlockCondition(true);
                Apply_BlockControlBuffers();
                _localBlockingInput = true;
            }
        }
        else if (_localBlockingInput)
        {
            // Letting go does not unblock while the damage buffer runs; the release is tried again
            // on later frames.
            if (_statusEntity._damageBuffer > 0) return;

            Cmd_ApplyBlockCondition(false);
            Apply_BlockControlBuffers();
            _localBlockingInput = false;
        }
    }

    /// <summary>
    /// 0.28 s before the block can toggle again, and 0.12 s during which no jump attack can start.
    /// </summary>
    void Apply_BlockControlBuffers()
    {
        _blockControlBuffer = 0.28f;
        _jumpAttackBlockBuffer = 0.12f;
    }

    /// <summary>
    /// With a dedicated charge key, holding attack keeps queuing ground attacks, which the swing
    /// cooldown spaces out, while air attacks need a fresh press. Without one, a chargeable weapon
    /// swings on release, and a weapon that cannot charge swings while the key is held.
    /// </summary>
    void Handle_MeleeAttackInputs()
    {
        if (_isBlocking) return;
        if (_player._isHurt) return;
        if (Input.GetKey(InputControlManager.current._block)) return;
        if (Input.GetKey(InputControlManager.current._chargeAttack)) return;

        // Re-enables the combo-reset countdown each frame that attack input is read.
        _allowComboResetBuffer = true;

        if (InputControlManager.current._chargeAttack != KeyCode.None)
        {
            if (Input.GetKey(InputControlManager.current._attack) && !CanJumpAttack())
            {
                StartCoroutine(Init_AttackQueue());
            }
            else if (Input.GetKeyDown(InputControlManager.current._attack) && CanJumpAttack())
            {
                StartCoroutine(Init_AttackQueue());
            }
        }
        else
        {
            if (!_setWepTypeCombatParams._allowChargeAttack)
            {
                if (Input.GetKey(InputControlManager.current._attack))
                {
                    StartCoroutine(Init_AttackQueue());
                }
            }
            else if (Input.GetKeyUp(InputControlManager.current._attack) && !CanJumpAttack())
            {
                StartCoroutine(Init_AttackQueue());
            }
            else if (Input.GetKeyDown(InputControlManager.current._attack) && CanJumpAttack())
            {
                StartCoroutine(Init_AttackQueue());
            }
        }
    }

    /// <summary>
    /// At most one queued attack exists. An armed player waits while the synced state is PUT_AWAY,
    /// which covers the delay between sending the draw command and the server's reply; unarmed
    /// attacks go through at once.
    /// </summary>
    IEnumerator Init_AttackQueue()
    {
        if (_withinAttackQueue)
        {
            yield break;
        }

        _withinAttackQueue = true;

        while (_equippedWeapon && _currentSheathCondition == WeaponSheatheCondition.PUT_AWAY)
        {
            yield return null;
        }

        Init_Attack();
        _withinAttackQueue = false;
    }


    /// <summary>
    /// The block hook on clients. It is skipped when there is no main player or the main player is
    /// buffering, then picks the shield, Katars or no-shield block clip and shows the block orb.
    /// </summary>
    void OnBlockingChange(bool _oldBool, bool _newBool)
    {
        if (!Player._mainPlayer) return;

        if (Player._mainPlayer._bufferingStatus)
        {
            return;
        }

        bool _block = _newBool;

        if(_block)
        {
            _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[12], 0.35f);

            if (_equippedShield && _currentScriptableWeaponType._allowShield)
            {
                _pVisual.Local_CrossFadeAnim("Block_Shield", 0f, 3);
            }
            else if (_currentScriptableWeaponType._weaponTypeName == "Katars")
            {
                _pVisual.Local_CrossFadeAnim("Block_Katars", 0f, 3);
            }
            else
            {
                _pVisual.Local_CrossFadeAnim("Block_NoShield", 0f, 3);
            }

            // The orb is set to a scale of 12.5 and told to move toward 6.5; on unblock it is told
            // to move toward zero.
            _pVisual._blockOrbEffect.transform.localScale = Vector3.one * 12.5f;
            _pVisual._blockOrbEffect.setScale = new Vector3(6.5f, 6.5f, 6.5f);
            _pVisual._preventRotationLerp = false;

            // Only the owner asks the server to reset the model spin.
            if (isLocalPlayer)
            {
                _pVisual.Cmd_ResetSpinPlayerModel();
            }

            return;
        }

        _pVisual.Local_CrossFadeAnim("Empty", 0f, 3);
        _pVisual._blockOrbEffect.setScale = Vector3.zero;
    }

    /// <summary>
    /// Runs on the server while blocking. It drains one stamina point each time
    /// _staminaReductionRate reaches the stat-logic rate, so a rate of 0.5 costs 2 points a second.
    /// It cancels the block at zero stamina.
    /// </summary>
    [ServerCallback]
    void Server_Handle_BlockCondition()
    {
        if (!NetworkServer.active) return;

        // The parry window counts down even when the player is not blocking.
        if (_parryChanceBuffer > 0)
        {
            _parryChanceBuffer -= Time.deltaTime;
        }

        // Buffering or ledge-grabbing forces the block off on the server.
        if (_player._bufferingStatus || 
        _pMove._currentMovementAction == MovementAction.LEDGEGRAB)
        {
            _staminaReductionRate = 0f;
            _isBlocking = false;
            return;
        }

        if (!_isBlocking)
        {
            _staminaReductionRate = 0f;
            return;
        }



        // Hitboxes stay off for as long as the block lasts.
        Server_DisableHitboxObjects();

        if (_staminaReductionRate < GameManager._current._statLogics._blockStaminaReductionRate)
        {
            _staminaReductionRate += Time.deltaTime;
        }

        if (_staminaReductionRate >= GameManager._current._statLogics._blockStaminaReductionRate)
        {
            _statusEntity._currentStamina--;
            _staminaReductionRate = 0f;
        }

        // At zero stamina, the owner's client clears its block request and gets a 0.35 s cooldown,
        // and the server clears the synced flag.
        if (_statusEntity._currentStamina <= 0)
        {
            Target_CancelBlock();
            _isBlocking = false;
        }

        // A server that is not also a client has no hook running there, so it sends the block
        // animation itself every frame.
        if (isServerOnly)
        {
            if (_equippedShield && _currentScriptableWeaponType._allowShield)
            {
                _pVisual.Send_CrossFadeAnim("Block_Shield", 0f, 3, LatencyCheck.IGNORE_LATENCY);
            }
            else
            {
                _pVisual.Send_CrossFadeAnim("Block_NoShield", 0f, 3, LatencyCheck.IGNORE_LATENCY);
            }
        }

    }

    /// <summary>
    /// Starting a block interrupts combat without resetting the animation and opens a parry window
    /// of base + _parryChanceModifier. Both paths disable the hitboxes before the flag is written.
    /// </summary>
    [Command]
    void Cmd_ApplyBlockCondition(bool _isTrue)
    {
        bool _applyCondition = _isTrue;

        if (_applyCondition)
        {
            Server_InterruptCombat(false);
            Server_DisableHitboxObjects();
            _parryChanceBuffer = GameManager._current._statLogics._baseParryChanceBuffer + _parryChanceModifier;
        }
        else
        {
            Server_DisableHitboxObjects();
        }

        _isBlocking = _isTrue;
    }

    /// <summary>
    /// Runs only on the owner's client, so its local block request matches the server's cancel.
    /// </summary>
    [TargetRpc]
    public void Target_CancelBlock()
    {
        _localBlockingInput = false;
        _blockControlBuffer = 0.35f;
    }

    /// <summary>
    /// True in the JUMP, FALL or JUMPDASH states, or after 1.5 s of air time. It needs the
    /// parameter entry to allow jump attacks and _jumpAttackBuffer to be zero; without an active
    /// client it returns false.
    /// </summary>
    [ClientCallback]
    bool CanJumpAttack()
    {
        if (!NetworkClient.active) return default;

        if (!_setWepTypeCombatParams._allowJumpAttack) return false;

        if (_jumpAttackBuffer > 0)
        {
            return false;
        }

        switch (_pMove._currentMovementAction)
        {
            case MovementAction.JUMP:
                return true;
            case MovementAction.FALL:
                return true;
            case MovementAction.JUMPDASH:
                return true;
        }

        if (_pMove._airTime >= 1.5f)
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Both handlers test CanJumpAttack with opposite results, so at most one of them acts. The
    /// cooldown and combo reset below are set either way.
    /// </summary>
    [ClientCallback]
    void Init_Attack()
    {
        if (!NetworkClient.active) return;

        if (!CanAttack()) return;

        HandleNormalMeleeAttack();
        HandleJumpAttack();

        _chargeInputBuffer = 0;
        _lastClickedTime = _attackSwingCooldown;
        _currentComboResetBuffer = _maxComboResetBuffer;
    }

    /// <summary>
    /// Attacks are refused during damage, command, control and swing buffers, in chat or UI, and
    /// while an air attack is running.
    /// </summary>
    bool CanAttack()
    {
        if (_statusEntity._damageBuffer > 0) return false;
        if (_currentAttackCommandBuffer > 0) return false;
        if (_attackControlBuffer > 0) return false;
        if (_lastClickedTime > 0) return false;
        if (_player._inChat || _player._inUI) return false;
        if (_isAirAttacked) return false;

        return true;
    }

    /// <summary>
    /// Plays clip handle + (state + 1), then advances the state and wraps to 0 once it passes
    /// _maxSwingState. With a maximum of 2, the clips end in 1, 2 and 3, and the fourth swing
    /// starts over at 1.
    /// </summary>
    void HandleNormalMeleeAttack()
    {
        if (CanJumpAttack()) return;

        _pVisual.Send_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeAttackClipHandle + (_currentSwingState + 1), 
        _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.CHECK_LATENCY);

        _currentSwingState++;

        if (_currentSwingState > _maxSwingState)
        {
            _currentSwingState = 0;
        }

        Client_InitAttackAction(_currentScriptableWeaponType._attackActionBuffer);
    }

    /// <summary>
    /// Refused while an air attack is running, shortly after a block toggle, or while the block is
    /// held. Otherwise it soft-locks movement, plays the jump-attack clip, schedules the jump, and
    /// starts watching for landing.
    /// </summary>
    void HandleJumpAttack()
    {
        if (!CanJumpAttack()) return;
        if (_isAirAttacked || _localAirAttackInput) return;
        if (_jumpAttackBlockBuffer > 0) return;
        if (_localBlockingInput) return;

        _pMove._lockControlMidair = true;
        _pMove._movementLockType = MovementLockType.SOFT_LOCK;
        _pVisual.Send_CrossFadeAnim(_setWepTypeCombatParams._weaponTypeJumpAttackClipHandle, 0f, 3, LatencyCheck.IGNORE_LATENCY);
        _currentSwingState = 0;

        // The jump is scheduled by name after _timeBeforeJumpAttack; DetectJumpAtkWall cancels it
        // if a wall is hit before it fires.
        Invoke("Init_PlayerJump", _setWepTypeCombatParams._timeBeforeJumpAttack);
        StartCoroutine(Init_AirAttack());

        _localAirAttackInput = true;
        _jumpAttackBlockBuffer = 0.2f;
        // The 0.8 s buffer makes the next attack a ground attack even while still airborne.
        _jumpAttackBuffer = 0.8f;
    }

    [ClientCallback]
    void Init_PlayerJump()
    {
        if (!NetworkClient.active) return;

        _pMove.Init_Jump
        (
            _setWepTypeCombatParams._JumpAttackJumpForce, 
            _setWepTypeCombatParams._JumpAttackFowardForce, 
            _setWepTypeCombatParams._JumpAttackJumpGravityMultiply
        );
        _pVisual.Send_CrossFadeAnim("Jump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
    }

    /// <summary>
    /// Ends a jump attack on landing, a wall hit, a block or a hit. Ground polling starts after
    /// 0.12 s, and the flag is cleared 0.1 s after landing.
    /// </summary>
    IEnumerator Init_AirAttack()
    {
        _detectGroundFromAirAttack = false;
        _pMove._ctrlJumpForce = 0;

        yield return new WaitForSeconds(0.12f);

        _detectGroundFromAirAttack = true;

        // On each airborne frame it checks for a wall and refreshes a 0.12 s attack lock, so no
        // other attack starts mid-air.
        while (!_pMove.RayGroundCheck())
        {
            DetectJumpAtkWall();
            _attackControlBuffer = 0.12f;
            _pMove._ctrlJumpForce = 0;

            // Blocking or being hit in the air interrupts combat on the server and ends the air
            // attack early.
            if (_localBlockingInput ||
            _statusEntity._generalHitBuffer > 0)
            {
                _detectGroundFromAirAttack = false;

                Cmd_InterruptCombat(false);
                End_AirAttack();
                yield break;
            }

            yield return null;
        }

        // Only an air attack that was not cancelled by a wall hit runs the landing step.
        if(_detectGroundFromAirAttack)
        {
            End_AirAttack();
        }

        yield return new WaitForSeconds(0.1f);
        _detectGroundFromAirAttack = false;
    }

    /// <summary>
    /// Casts 3.25 units forward against the "Ground" layer. On a hit it cancels the pending jump,
    /// plays the wall-hit and fall clips, applies a fixed backward jump, and ends the air attack
    /// without the landing step.
    /// </summary>
    void DetectJumpAtkWall()
    {
        LayerMask _groundMask = LayerMask.GetMask("Ground");
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        bool _hitWall = _physicsScene.Raycast(_airAttackCastPos.position, transform.forward, 3.25f, _groundMask, QueryTriggerInteraction.UseGlobal);

        if (!_hitWall) return;

        _pMove._disableDoubleJumpAnim = true;

        if (IsInvoking("Init_PlayerJump"))
        {
            CancelInvoke("Init_PlayerJump");
        }

        _pVisual.Send_CrossFadeAnim("JumpAtk_HitWall", 0.01f, 3, LatencyCheck.IGNORE_LATENCY);
        _pVisual.Send_CrossFadeAnim("Fall", 0.01f, 0, LatencyCheck.IGNORE_LATENCY);

        _pMove._attackForce = 0;
        _pMove._jumpForwardForce = 0;
        _pMove.Init_Jump(25.5f, -20.5f, 45.5f);

        Client_InitAttackAction(_setWepTypeCombatParams._jumpAttackActionBuffer);

        _pMove._lockControlMidair = true;
        _isAirAttacked = false;
        _localAirAttackInput = false;

        Cmd_InterruptCombat(false);
        _detectGroundFromAirAttack = false;
    }

    [ClientCallback]
    public void End_AirAttack()
    {
        if (!NetworkClient.active) return;

        // A handle of "Empty" means no landing clip. Otherwise the landing clip plays with a soft
        // lock unless the player is blocking, was hit, or the handle is blank; in those cases
        // layer 3 is reset, as long as the player is not blocking.
        if (_setWepTypeCombatParams._weaponTypeJumpLandClipHandle != "Empty")
        {
            if (!_localBlockingInput && !_isBlocking 
            && !string.IsNullOrWhiteSpace(_setWepTypeCombatParams._weaponTypeJumpLandClipHandle) 
            && _statusEntity._generalHitBuffer <= 0)
            {
                _pMove.Apply_MovementLockCondition(MovementLockType.SOFT_LOCK, _setWepTypeCombatParams._jumpLandDelayTime);
                _pVisual.Send_CrossFadeAnim(_setWepTypeCombatParams._weaponTypeJumpLandClipHandle, 0f, 3, LatencyCheck.IGNORE_LATENCY);
            }
            else if(!_isBlocking)
            {
                _pVisual.Send_CrossFadeAnim("Empty", 0f, 3, LatencyCheck.IGNORE_LATENCY);
            }
        }

        // After landing, the player stays ATTACKING for the jump-attack action window.
        Client_InitAttackAction(_setWepTypeCombatParams._jumpAttackActionBuffer);

        _localAirAttackInput = false;
        _isAirAttacked = false;
    }

    #endregion

    #region Charging Weapon

    /// <summary>
    /// Accepts levels from 0 to _maxChargeInterval. Level 0 clears the server's charging flag, and
    /// levels 1 and 2 set it. The server shows the effect, then relays to clients only if the model
    /// animation manager is found.
    /// </summary>
    [Command]
    void Cmd_WeaponChargeDisplay(int _value)
    {
        if (_value < 0 || _value > _maxChargeInterval) return;

        switch (_value)
        {
            case 0:
                _isChargingWeapon = false;
                break;
            case 1:
                _isChargingWeapon = true;
                break;
            case 2:
                _isChargingWeapon = true;
                break;
        }

        PlayerModelAnimManager _pModelAnimManager = GetComponentInChildren<PlayerModelAnimManager>();
        if (!_pModelAnimManager) return;

        _pModelAnimManager.Init_ChargeEffect(_value);
        Rpc_WeaponChargeDisplay(_value);
    }

    /// <summary>
    /// Shows the charge effect and, on remote copies, mirrors the charging flag. Levels 1 and 2
    /// play the weapon type's first or second charge sound; it stops early if the sound, weapon or
    /// animation manager is missing.
    /// </summary>
    [ClientRpc]
    void Rpc_WeaponChargeDisplay(int _value)
    {
        PlayerModelAnimManager _pModelAnimManager = GetComponentInChildren<PlayerModelAnimManager>();
        if (!_pModelAnimManager) return;

        if (!_pSound) return;
        if (!_equippedWeapon) return;
        if (!_equippedWeapon.weaponType) return;

        _pModelAnimManager.Init_ChargeEffect(_value);

        // The owner's client already set its own flag in HandleCharging, so only remote copies are
        // updated here.
        if (!isLocalPlayer)
        {
            switch (_value)
            {
                case 0:
                    _isChargingWeapon = false;
                    break;
                case 1:
                    _isChargingWeapon = true;
                    break;
                case 2:
                    _isChargingWeapon = true;
                    break;
            }
        }

        if (!_pSound._aSrcGeneral.isActiveAndEnabled) return;
        if (!_currentScriptableWeaponType) return;

        switch (_value)
        {
            case 1:
                if(_currentScriptableWeaponType._chargeWeaponSfx[0])
                {
                    _pSound._aSrcGeneral.PlayOneShot(_currentScriptableWeaponType._chargeWeaponSfx[0], 0.45f);
                }

                break;
            case 2:

                if (_currentScriptableWeaponType._chargeWeaponSfx[1])
                {
                    _pSound._aSrcGeneral.PlayOneShot(_currentScriptableWeaponType._chargeWeaponSfx[1], 0.45f);
                }

                break;
            default:
                break;
        }
        
    }

    /// <summary>
    /// Fires the charge attack and starts the charge cooldown. With level 0 it plays the normal
    /// swing clip for the current swing state, without advancing the combo. With level n it plays
    /// charge handle n - 1, so level 2 uses index 1.
    /// </summary>
    [ClientCallback]
    void Release_WeaponCharge()
    {
        if (!NetworkClient.active) return;

        _lastClickedTime = _setWepTypeCombatParams._chargeAttackCooldown;
        string _currAnim;

        if (_currentChargeInterval <= 0)
        {
            _currAnim = _currentScriptableWeaponType._weaponTypeAttackClipHandle + (_currentSwingState + 1);
            Client_InitAttackAction(_currentScriptableWeaponType._attackActionBuffer);
        }
        else
        {
            _currAnim = _setWepTypeCombatParams._weaponTypeChargeAttackHandles[_currentChargeInterval - 1];
            Client_InitAttackAction(_setWepTypeCombatParams._chargeAttackActionBuffer);
            Cmd_WeaponChargeDisplay(0);
        }

        _pVisual.Send_CrossFadeAnim(_currAnim, 
        _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.CHECK_LATENCY);
        // The strafe rotation lock is applied after a delay from the parameter entry.
        Invoke("Init_ChargeAttackRotationLock", 
        _setWepTypeCombatParams._timeBeforeChargeAttackStrafeRotationLock);

        // Stamina is spent only when the player has enough; otherwise the attack still fires at no
        // cost.
        if (_setWepTypeCombatParams._staminaCost > 0 && 
        _statusEntity._currentStamina >= _setWepTypeCombatParams._staminaCost)
        {
            _statusEntity.Cmd_SpendStamina(_setWepTypeCombatParams._staminaCost);
        }

        _chargeInputBuffer = 0;
        _currentChargeBuffer = 0;
        _isChargingWeapon = false;
    }

    void Init_ChargeAttackRotationLock()
    {
        _pMove._disableStrafeBuffer = _setWepTypeCombatParams._chargeAttackStrafeRotationLock;
    }

    #endregion

    #region Weapon Projectiles

    /// <summary>
    /// Spawns the weapon projectile for a given swing state on the server and on clients. Clients
    /// drop remote players in another map instance; only the server sets the element and force, and
    /// only the owner pays mana and stamina.
    /// </summary>
    public void Init_ShootProjectile(int _swingState)
    {
        if (!_equippedWeapon) return;
        if (!_equippedWeapon._weaponProjectileSet) return;
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE) return;
        if (_statusEntity._currentHealth <= 0) return;

        // A client only shows other players' projectiles when they share its map instance.
        if (isClientOnly && !isLocalPlayer)
        {
            if (Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance)
            {
                return;
            }

            if (_player.Network_playerMapInstance == null)
            {
                return;
            }
        }

        ScriptableWeaponProjectileSet _projSet = _equippedWeapon._weaponProjectileSet;

        // The projectile list is indexed by swing state, and a null entry only logs a warning.
        if (_projSet._projectileObjects[_swingState] == null)
        {
            Debug.LogWarning("No weapon projectile object found on the scriptable weapon. Check it to make sure it does.");
            return;
        }

        GameObject _proj = PoolManager._current.GenerateObject(_projSet._projectileObjects[_swingState], string.Empty, 0);
        ProjectileObject _projObj = _proj.GetComponent<ProjectileObject>();
        _projObj._parentTransform = transform;
        _proj.transform.SetParent(gameObject.transform);
        _proj.transform.SetParent(null);

        // With parent rotation applied, pitch is removed from the player's rotation. The flattened
        // rotation is used when _ignoreYAxisRotation is set; otherwise the muzzle's rotation is
        // used, and in both cases the projectile's offset is added to the position.
        if (_projObj._applyRotationToParent)
        {
            Vector3 _eulerAngles = transform.rotation.eulerAngles;
            _eulerAngles.x = 0;
            Quaternion _targetRot = Quaternion.Euler(_eulerAngles);

            if (_projObj._ignoreYAxisRotation)
            {
                _proj.transform.SetPositionAndRotation
                (
                    _rangeWeaponBulletPos.position + _projObj._offsetPosition,
                    _targetRot
                );
            }
            else
            {
                _proj.transform.SetPositionAndRotation
                (
                    _rangeWeaponBulletPos.position + _projObj._offsetPosition,
                    _rangeWeaponBulletPos.rotation
                );
            }
        }
        else
        {
            _proj.transform.SetPositionAndRotation(_rangeWeaponBulletPos.position, _rangeWeaponBulletPos.rotation);
        }

        CombatCollider _dmgCollider = _proj.GetComponentInChildren<CombatCollider>();
        _dmgCollider._parentObject = gameObject;
        _dmgCollider._scriptWeapon = _equippedWeapon;

        // Damage data is filled in only on the server: the weapon's element if present, and the
        // attack force for this swing state.
        if (isServer)
        {
            if (_equippedWeapon._combatElement)
            {
                _dmgCollider._combatElement = _equippedWeapon._combatElement;
            }

            _dmgCollider._damageForce = _currentScriptableWeaponType._weaponAttackForce[_swingState];
            _statusEntity.Init_OnAttackCallback();
        }

        // Only the owner pays, and only for swing states above 0; swing 0 costs nothing.
        if (isClient && _swingState > 0 && isLocalPlayer)
        {
            if (_setWepTypeCombatParams._manaCost > 0)
            {
                _statusEntity.Cmd_SpendMana(_setWepTypeCombatParams._manaCost);
            }

            if (_setWepTypeCombatParams._staminaCost > 0)
            {
                _statusEntity.Cmd_SpendStamina(_setWepTypeCombatParams._staminaCost);
            }
        }
    }

    #endregion

    #region Weaver
    /// <summary>
    /// Writing through this property updates the synced sheathe state with dirty bit 1 and runs
    /// OnWeaponSheatheChange.
    /// </summary>
    public WeaponSheatheCondition Network_currentSheathCondition { get => _currentSheathCondition; set => GeneratedSyncVarSetter(value, ref _currentSheathCondition, 1UL, OnWeaponSheatheChange); }
    /// <summary>
    /// Writing through this property updates the synced alt-weapon flag with dirty bit 2 and no
    /// hook.
    /// </summary>
    public bool Network_isUsingAltWeapon { get => _isUsingAltWeapon; set => GeneratedSyncVarSetter(value, ref _isUsingAltWeapon, 2UL, null); }
    #endregion
}
