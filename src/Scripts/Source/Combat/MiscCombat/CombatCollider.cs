/*
 * Deals damage from a trigger hitbox owned by a player, a creep, a skill or a projectile. Each
 * time the object is enabled, a coroutine resets per-activation state, finds the owner up the
 * hierarchy and then turns the collider on and off on timers. Trigger events pass through a
 * per-target cooldown pool (_damageBufferPool) and team, PvP and state filters. Damage is then
 * worked out only where the hit target's NetworkIdentity reports isServer: stat, skill or weapon
 * power, scaling, defense, variance, critical and evasion rolls. The resulting DamageStruct is
 * handed to the target's ITakeDamage. Update ages the cooldown pool and trips _disableCollider
 * once the hit cap is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CombatCollider : MonoBehaviour
{
    PlayerStats _isParentPlayer;
    /// <summary>
    /// Last player struck; Apply_Damage reads it to choose PvP damage multipliers and evasion
    /// rules, and it is cleared whenever a creep is struck.
    /// </summary>
    PlayerStats _hitPlayer;
    Creep _isParentCreep;
    /// <summary>
    /// Last creep struck; Apply_Damage may tag it with the attacking player, and it is cleared
    /// whenever a player is struck.
    /// </summary>
    Creep _hitCreep;
    SkillObject _skillObject;
    ProjectileObject _projectileObject;

    [HideInInspector]
    public GameObject _parentObject = null;
    [HideInInspector]
    public ScriptableWeapon _scriptWeapon = null;

    [Header("Damage Collider Params")]
    public ScriptableCombatElement _combatElement = null;
    public DamageType _dmgType = DamageType.Physical;
    public CombatColliderType _colliderType = CombatColliderType.OFFENSIVE;
    public Collider _collider = null;
    public bool _disableCollider = false;
    public bool _applyToParent = false;
    [Space]
    public bool _clientsideHitbox = false;
    /// <summary>
    /// Seconds left before this client may send another clientside hit command; Update counts it
    /// down and each command sets it to 0.8.
    /// </summary>
    float _clientSideBuffer = 0.0f;
    [Tooltip("Damage creeps.")]
    public bool _damageCreeps = true;
    [Tooltip("Ignores I frames on player characters.")]
    public bool _ignoreIFrames = false;
    [Tooltip("Ignores evasion on all counts.")]
    public bool _ignoreEvasionChance = false;
    [Tooltip("Ignores critical strike chance for both physical and magical counts.")]
    public bool _ignoreCriticalChance = false;
    [Tooltip("Resets the critical strike chance roll each time this hitbox re-enables. Should default to true.")]
    public bool _resetCritChanceOnEnable = true;
    [Tooltip("Primarily for player characters. Players won't be able to block this attack.")]
    public bool _ignoreBlock = false;
    [Tooltip("Primarily for creeps. They will not be hitstun from this attack.")]
    public bool _noHitstunChance = false;
    [Tooltip("Primarily for player characters. Provides a flattening effect on them if they collide with this hitbox.")]
    public bool _flattenEntityEffect = false;
    [Tooltip("Primarily for player characters. Could be possible to have creeps be affected by this as well.")]
    public bool _disableOnHurt = false;
    [Space]
    public int _damage;
    /// <summary>
    /// Working damage value for the current hit; Calculate_Damage rebuilds it from scratch on every
    /// call.
    /// </summary>
    int _dmgOutput;
    public Vector2 _damageRange = new Vector2(1, 5);
    [Range(0.0f, 2f)]
    public float _damagePercent = 1f;
    [Range(0, 100)]
    public int _threatAmount = 1;
    [HideInInspector]
    public float _setPhysCritChance = 0.0f;
    [HideInInspector]
    public float _setMagicCritChance = 0.0f;

    [Space]
    [Header("Collider Force")]
    public DamageWeight _dmgWeight = DamageWeight.MEDIUM;
    [Range(0.0f, 85.65f)]
    public float _damageForce = 0.0f;
    [SerializeField] bool _applyDirectionalForce = false;
    [SerializeField] bool _forceOnlyCollider = false;
    [Header("Collider Timer")]
    [SerializeField] float _timeBeforeColliderEnable = 0.0f;
    [SerializeField] float _timeBeforeColliderDisable = 0.0f;

    [Header("Persistant Damage Buffering")]
    public bool _isPersistantDamage = false;
    public float _outputBuffer = 0.5f;
    /// <summary>
    /// One entry per entity recently hit; while an entry is present, that entity cannot be hit
    /// again by this collider.
    /// </summary>
    public List<DamageBuffer> _damageBufferPool = new List<DamageBuffer>();

    [Header("Total Hits")]
    [Range(0, 25)]
    public int _hitsToDisable = 0;
    public float _percentAdjustEachHit = 0.0f;
    /// <summary>
    /// Counts hits delivered in Apply_Damage; drives _hitsToDisable and the per-hit percent
    /// adjustment, and is zeroed whenever the collider is disabled.
    /// </summary>
    int _currentHitsApplied = 0;

    public bool _forceConditionApply = false;

    [Header("Applied Conditions")]
    public ConditionSlot[] _scriptableConditionSlots;

    private void Awake()
    {
        // Cached here because Cache_ColliderData toggles this collider on every enable.
        _collider = GetComponent<Collider>();
    }

    void Start()
    {
        Initalize_ColliderData();
    }

    void OnEnable()
    {
        Initalize_ColliderData();
    }

    void Initalize_ColliderData()
    {
        // Stopping earlier runs keeps a pending timer from an earlier activation from toggling the
        // collider during this one.
        StopAllCoroutines();
        StartCoroutine(Cache_ColliderData());
    }

    IEnumerator Cache_ColliderData()
    {
        // Without a GameManager, no state is reset and the collider stays in whatever state it was
        // in.
        if (!GameManager._current)
            yield break;

        _damageBufferPool.Clear();
        _hitPlayer = null;
        _hitCreep = null;
        // Held off until the enable delay below has elapsed, so nothing is hit before the owner is
        // resolved.
        _collider.enabled = false;
        _currentHitsApplied = 0;

        if (_resetCritChanceOnEnable)
        {
            _setPhysCritChance = 0.0f;
            _setMagicCritChance = 0.0f;
        }

        _disableCollider = false;

        if (Player._mainPlayer && !Player._mainPlayer._isHostPlayer)
        {
            // On a non-host client, the owner lookup waits briefly before it runs.
            yield return new WaitForSeconds(0.05f);
        }

        Get_ParentObjectInfo();
        // With a delay of 0, the collider is enabled after a single frame's wait.
        yield return new WaitForSeconds(_timeBeforeColliderEnable);

        if (_collider)
        {
            _collider.enabled = true;
        }

        // A disable time of 0 or less leaves the collider on until the object is disabled or
        // another check turns it off.
        if (_timeBeforeColliderDisable > 0.0f)
        {
            yield return new WaitForSeconds(_timeBeforeColliderDisable);

            if (_collider)
            {
                _collider.enabled = false;
            }
        }        
    }

    /// <summary>
    /// Resolves the owner; the creep lookup runs after the player lookup, so a creep ancestor
    /// overrides a player ancestor as _parentObject.
    /// </summary>
    public void Get_ParentObjectInfo()
    {
        if (GetComponentInParent<PlayerStats>())
        {
            _isParentPlayer = GetComponentInParent<PlayerStats>();

            if (_isParentPlayer)
            {
                _parentObject = _isParentPlayer.gameObject;
            }
        }

        if (GetComponentInParent<CreepBehavior>())
        {
            _isParentCreep = GetComponentInParent<CreepBehavior>()._baseCreep;

            if (_isParentCreep)
            {
                _parentObject = _isParentCreep.gameObject;
            }
        }
        
        if (GetComponentInParent<SkillObject>())
        {
            _skillObject = GetComponentInParent<SkillObject>();
        }

        if (GetComponentInParent<ProjectileObject>())
        {
            _projectileObject = GetComponentInParent<ProjectileObject>();
        }

        // Re-reads player and creep components from the chosen owner, which can fill in
        // _isParentPlayer when the owner was found through a creep.
        if (_parentObject)
        {
            if (_parentObject.GetComponent<PlayerStats>())
            {
                _isParentPlayer = _parentObject.GetComponent<PlayerStats>();
            }
            if (_parentObject.GetComponentInParent<CreepBehavior>())
            {
                _isParentCreep = _parentObject.GetComponentInParent<CreepBehavior>()._baseCreep;
            }
        }

        if (_combatElement == null)
        {
            _combatElement = GameManager._current._statLogics._defaultCombatElement;
        }

        if (!_parentObject)
        {
            // With no player or creep above it, the collider counts as its own owner, so the
            // self-hit check in Init_DamageCollide compares against this object.
            _parentObject = this.gameObject;
        }

        if (!_resetCritChanceOnEnable)
            return;

        Init_ResetCritChance();
    }

    /// <summary>
    /// Copies the owner's crit rates; for a creep owner, it also adopts the creep's combat element
    /// when one is set. Called from the buffer pool on every expiry, whatever
    /// _resetCritChanceOnEnable says.
    /// </summary>
    void Init_ResetCritChance()
    {
        if (_isParentPlayer)
        {
            _setPhysCritChance = _isParentPlayer._statStruct._criticalRate;
            _setMagicCritChance = _isParentPlayer._statStruct._magicCriticalRate;
        }

        if (_isParentCreep)
        {
            if (_isParentCreep._scriptCreep._combatElement)
            {
                _combatElement = _isParentCreep._scriptCreep._combatElement;
            }

            _setPhysCritChance = _isParentCreep._statStruct._criticalRate;
            _setMagicCritChance = _isParentCreep._statStruct._magicCriticalRate;
        }
    }

    private void Update()
    {
        Handle_DamageBufferPool();

        // A cap of 0 means unlimited hits; otherwise, reaching the cap blocks further trigger
        // handling until the next enable resets _disableCollider.
        if (_currentHitsApplied >= _hitsToDisable && _hitsToDisable > 0)
        {
            _disableCollider = true;
        }

        if (_disableOnHurt && _isParentPlayer && _isParentPlayer.GetComponent<Player>()._isHurt)
        {
            _disableCollider = true;
        }

        // A disabled collider, from the timer or between activations, clears the hit counter, so
        // per-hit scaling restarts.
        if (!_collider.enabled)
        {
            _currentHitsApplied = 0;
        }

        if (_clientSideBuffer > 0)
        {
            _clientSideBuffer -= Time.deltaTime;
        }
    }

    void Handle_DamageBufferPool()
    {
        // Non-persistent colliders always use a 0.09 cooldown, overwriting any Inspector value.
        if (!_isPersistantDamage)
        {
            _outputBuffer = 0.09f;
        }

        for (int i = 0; i < _damageBufferPool.Count; i++)
        {
            if (_damageBufferPool[i] != null)
            {
                if (_damageBufferPool[i]._currentOutputBuffer > 0f)
                {
                    // Entries drain at 0.85 per second, so the default 0.5 lasts about 0.59 s and
                    // 0.09 lasts about 0.11 s before the entity can be hit again.
                    _damageBufferPool[i]._currentOutputBuffer -= 0.85f * Time.deltaTime;
                }
                if (_damageBufferPool[i]._currentOutputBuffer < 0f)
                {
                    _damageBufferPool[i]._currentOutputBuffer = 0f;
                    // Removal lets the entity be hit again; the crit chance is then refreshed from
                    // the owner's current stats.
                    _damageBufferPool.RemoveAt(i);
                    Init_ResetCritChance();
                }
            }
            else
            {
                _damageBufferPool.RemoveAt(i);
                Init_ResetCritChance();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Persistent colliders react only in OnTriggerStay and others only in OnTriggerEnter, so
        // each target is handled by exactly one of the two paths.
        if (_isPersistantDamage)
            return;

        if (_disableCollider)
            return;

        OnTriggerInitialize(other);
    }

    private void OnTriggerStay(Collider other)
    {        
        if (!_isPersistantDamage)
            return;

        if (_disableCollider)
            return;
        
        OnTriggerInitialize(other);
    }

    void OnTriggerInitialize(Collider other)
    {
        if (other == null)
            return;

        // Skips targets still on cooldown before any hit point or component lookups are done.
        for (int i = 0; i < _damageBufferPool.Count; i++)
        {
            if (other == _damageBufferPool[i]._entity)
            {
                return;
            }
        }

        Vector3 _hitPoint = Vector3.zero;

        // Uses the target's bounds point nearest this collider, raised 1.65 units. This point
        // drives the projectile and evasion distance checks and is passed on as the hit position.
        _hitPoint = other.ClosestPointOnBounds(transform.position) + (Vector3.up * 1.65f);

        Init_DamageCollide(other.gameObject, _hitPoint);
    }

    void Init_DamageCollide(GameObject _hitEntity, Vector3 _hitPoint)
    {
        if (_disableCollider)
            return;

        if (!_hitEntity)
            return;

        int _recieverLevel = 0;
        int _recieverDefense = 0;
        int _recieverMagicDefense = 0;
        float _receiverEvasion = 0f;

        bool _validApply = false;

        // A creep owner always imposes its own damage type, overriding the Inspector value.
        if (_isParentCreep)
        {
            _dmgType = _isParentCreep._creepDamageType;
        }

        if (_hitEntity.GetComponentInParent<Player>())
        {
            var _isPlayerEntity = _hitEntity.GetComponentInParent<Player>();
            var _isParentStats = _hitEntity.GetComponentInParent<PlayerStats>();
            PlayerPvp _isPvp = _isParentStats.GetComponent<PlayerPvp>();

            // Hitting the owning player is allowed only when _applyToParent is set.
            if (_isParentPlayer == _isParentStats)
            {
                if (!_applyToParent)
                    return;
            }

            // Support colliders owned by creeps never affect players.
            if (_isParentCreep && _colliderType == CombatColliderType.SUPPORT)
            {
                return;
            }

            _recieverLevel = _isParentStats._currentLevel;
            _recieverDefense = _isParentStats._statStruct._defense;
            _recieverMagicDefense = _isParentStats._statStruct._magicDefense;
            _receiverEvasion = _isParentStats._statStruct._evasion;

            if (_isParentCreep && (_isParentCreep._currentCreepCondition == CreepCondition.DEAD || _isParentCreep._currentCreepCondition == CreepCondition.SPAWNING))
            {
                return;
            }

            if (_isParentPlayer)
            {
                Player _isParentPlayerChar = _isParentPlayer.GetComponent<Player>();
                PlayerPvp _isParentPvp = _isParentPlayerChar.GetComponent<PlayerPvp>();

                switch (_colliderType)
                {
                    // A player's offensive collider hits another player only if both are flagged
                    // PVP, they do not share a non-null party object, and the target is active and
                    // not buffering.
                    case CombatColliderType.OFFENSIVE:
                        if (_isParentPvp._currentVersusCondition != VersusCondition.PVP)
                            return;

                        if (_isParentPlayerChar.Network_partyObject && _isParentPlayerChar.Network_partyObject == _isPlayerEntity.Network_partyObject)
                        {
                            return;
                        }

                        if ((_isPvp._currentVersusCondition != VersusCondition.PVP || _isPlayerEntity._bufferingStatus) || _isPlayerEntity._currentPlayerCondition != PlayerCondition.ACTIVE)
                        {
                            return;
                        }

                        break;
                    case CombatColliderType.SUPPORT:
                        // A support collider is blocked when both players have party objects and
                        // they differ. When the target is in PvP, a non-self target must also be
                        // in the caster's party and must have one.
                        if (_isParentPlayerChar.Network_partyObject && _isPlayerEntity.Network_partyObject && _isParentPlayerChar.Network_partyObject != _isPlayerEntity.Network_partyObject)
                        {
                            return;
                        }

                        if (_isPlayerEntity._bufferingStatus || _isPlayerEntity._currentPlayerCondition != PlayerCondition.ACTIVE)
                        {
                            return;
                        }

                        if (_isPvp._currentVersusCondition == VersusCondition.PVP)
                        {
                            if (_isParentPlayer != _isParentStats && _isParentPlayerChar.Network_partyObject && _isPlayerEntity.Network_partyObject && _isParentPlayerChar.Network_partyObject != _isPlayerEntity.Network_partyObject)
                            {
                                return;
                            }

                            if (_isParentPlayer != _isParentStats && !_isPlayerEntity.Network_partyObject)
                            {
                                return;
                            }
                        }

                        break;
                }
            }

            // From here on, the hit entity is the PlayerStats object, so the cooldown pool and the
            // parent check use that object rather than the child collider.
            _hitEntity = _isParentStats.gameObject;
            _hitPlayer = _isParentStats;
            _hitCreep = null;

            if (_flattenEntityEffect)
            {
                _isPlayerEntity._pVisual.Flatten_Character(2.5f);
            }

            Init_ProjectileCallback(_hitPoint);

            // A clientside hitbox is resolved by the local player's own client, which sends damage
            // to the server through Cmd_TakeDamage. Calculate_Damage then returns early for such
            // colliders.
            if (_isPlayerEntity && _clientsideHitbox && _isPlayerEntity.isLocalPlayer && _isPlayerEntity.isClient)
            {
                Vector3 _knockDir = Vector3.zero;

                if (_applyDirectionalForce)
                {
                    _knockDir = transform.forward;
                    _knockDir.y = 0.0f;
                }

                if(_clientSideBuffer <= 0.0f)
                {
                    _isPlayerEntity._statusEntity.Cmd_TakeDamage(_damage, _damageForce, _dmgWeight, _hitPoint, _knockDir);
                    // Throttles commands to one per 0.8 s, whatever the per-target cooldown pool
                    // says.
                    _clientSideBuffer = 0.80f;
                }
            }

            _validApply = true;
        }
        else if (_hitEntity.GetComponentInParent<CreepBehavior>() && _damageCreeps)
        {
            var _isCreepEntity = _hitEntity.GetComponentInParent<CreepBehavior>()._baseCreep;

            // Player-owned support colliders never affect creeps.
            if (_isParentPlayer && _colliderType == CombatColliderType.SUPPORT)
            {
                return;
            }

            if (_isParentCreep == _isCreepEntity)
            {
                if (!_applyToParent)
                    return;
            }

            // A creep counts as untargetable once it is DEAD with a death buffer of at least 0.6,
            // or while its spawn-in buffer is positive.
            if (_isCreepEntity._deathBuffer >= 0.6f && _isCreepEntity._currentCreepCondition == CreepCondition.DEAD)
                return;

            if (_isCreepEntity._spawnInBuffer > 0.0f)
                return;

            // Any creep-owned collider stops here, so creeps never damage creeps; the self check
            // above therefore only governs the return path.
            if(_isParentCreep)
                return;

            _recieverLevel = _isCreepEntity._creepLevel;
            _recieverDefense = _isCreepEntity._statStruct._defense;
            _recieverMagicDefense = _isCreepEntity._statStruct._magicDefense;
            _receiverEvasion = _isCreepEntity._statStruct._evasion;

            if (!_isCreepEntity)
                return;
            
            Init_ProjectileCallback(_hitPoint);

            _hitEntity = _isCreepEntity.gameObject;
            _hitCreep = _isCreepEntity;
            _hitPlayer = null;

            _validApply = true;
        }
        else if (_hitEntity.GetComponentInParent<BreakableObject>())
        {
            // Breakable objects only trigger the projectile callback; no damage is applied here.
            Init_ProjectileCallback(_hitPoint);

            return;
        }

        // The ITakeDamage is looked up on the root transform, so a hit on any child collider
        // resolves to the whole entity.
        if (_hitEntity.transform.root.TryGetComponent<ITakeDamage>(out ITakeDamage _damageable))
        {
            if (_parentObject == _hitEntity)
            {
                if (!_applyToParent)
                    return;
            }

            // Targets that passed no player or creep branch, or hit a filter in one, end here.
            if (!_validApply)
                return;

            for (int i = 0; i < _damageBufferPool.Count; i++)
            {
                if (_damageBufferPool[i]._entity == _hitEntity)
                {
                    return;
                }
            }

            // The cooldown entry is recorded before the server check, so clients also track it and
            // skip repeat processing.
            DamageBuffer _damageBuffer = new DamageBuffer
            {
                _currentOutputBuffer = _outputBuffer,
                _entity = _hitEntity
            };
            _damageBufferPool.Add(_damageBuffer);

            bool _isServer = _hitEntity.transform.root.GetComponent<Mirror.NetworkIdentity>().isServer;

            if (_isServer)
            {
                // Damage is computed only on the server instance of the target, which keeps hits
                // from being applied twice over the network.
                Calculate_Damage(_damageable, _recieverLevel, _recieverDefense, _recieverMagicDefense, _receiverEvasion, _hitPoint);
            }
        }
    }

    void Init_ProjectileCallback(Vector3 _hitPoint)
    {
        if (!_projectileObject)
            return;

        if (_isParentPlayer)
        {
            // A player's projectile is notified of the collision only when the hit point lies
            // within the evade distance of the player.
            float _playerDist = Vector3.Distance(_parentObject.transform.position, _hitPoint);

            if (_playerDist < GameManager._current._statLogics._evadeHitboxDistance)
            {
                _projectileObject.Projectile_EntityCollideCallback();
            }
        }
        else
        {
            _projectileObject.Projectile_EntityCollideCallback();
        }
    }

    /// <summary>
    /// The nested steps share locals and run in a fixed order: level difference, owner stats, base
    /// attack, skill, weapon, random roll, percent scaling, defense, variance, critical, evasion.
    /// </summary>
    void Calculate_Damage(ITakeDamage _damageable, int _recieverLevel, int _recieverDefense, int _recieverMagicDefense, float _receiverEvasion, Vector3 _hitPoint)
    {
        if (_clientsideHitbox)
            return;

        if (_damagePercent <= 0)
            return;

        int _senderAttack = _damage;
        float _dmgPercent = _damagePercent;
        int _levelDifference = 0;
        float _senderCritChance = 0.0f;
        bool _isCriticalHit = false;

        StatStruct _statStruct = new StatStruct();
        StatLogics _sl = GameManager._current._statLogics;

        // Resets the range each call, because weapon and creep paths overwrite the field and old
        // values would otherwise carry over.
        _damageRange = new Vector2(1, 5);
        _dmgOutput = 1;

        void ApplyLevelDifferenceToDamage()
        {
            if (_isParentPlayer)
            {
                _levelDifference = _recieverLevel - _isParentPlayer._currentLevel;
            }

            if (_isParentCreep)
            {
                _levelDifference = _recieverLevel - _isParentCreep._creepLevel;
            }

            // After negation, the value is attacker level minus receiver level; for example,
            // attacker 10 against receiver 4 gives +6.
            _levelDifference = _levelDifference * -1;
        }

        void ApplySkillPower()
        {
            if (!_skillObject)
                return;

            int _skillPower = 0;

            switch (_skillObject._scriptSkill._skillDamageType)
            {
                case DamageType.Physical:
                    // Skill power is the skill's base power times its current rank percent, plus
                    // the matching stat times its logic percent, with each part truncated
                    // separately.
                    _skillPower =
                        (int)(_skillObject._scriptSkill._baseSkillPower * _skillObject._scriptSkill._skillRanks[_skillObject._skillRank]._skillPowerPercent)
                        +
                        (int)(_statStruct._attackPower * _sl._attackPowerPercent);
                    break;
                case DamageType.Ranged:
                    _skillPower =
                        (int)(_skillObject._scriptSkill._baseSkillPower * _skillObject._scriptSkill._skillRanks[_skillObject._skillRank]._skillPowerPercent)
                        +
                        (int)(_statStruct._rangePower * _sl._rangePowerPercent);
                    break;
                case DamageType.Magical:
                    _skillPower =
                        (int)(_skillObject._scriptSkill._baseSkillPower * _skillObject._scriptSkill._skillRanks[_skillObject._skillRank]._skillPowerPercent)
                        +
                        (int)(_statStruct._magicPower * _sl._magicPowerPercent);
                    break;
            }

            _senderAttack = _skillPower;
        }

        void ApplyWeaponPower()
        {
            if (!_scriptWeapon)
            {
                if (_isParentPlayer)
                {
                    // Unarmed players get a fixed range of attack power times the unarmed percent,
                    // raised to at least 1.
                    int _minUnarmedDamage = (int)(_statStruct._attackPower * _sl._unarmedAttackPercent);

                    if (_minUnarmedDamage <= 0)
                        _minUnarmedDamage = 1;

                    _damageRange = new Vector2Int(_minUnarmedDamage, _minUnarmedDamage);
                }
                return;
            }

            float _weaponPowerThreshold = 0.0f;

            switch (_dmgType)
            {
                case DamageType.Physical:
                    _weaponPowerThreshold = _statStruct._attackPower * _sl._attackPowerWepThreshold;
                    break;
                case DamageType.Ranged:
                    _weaponPowerThreshold = _statStruct._rangePower * _sl._rangePowerWepThreshold;
                    break;
                case DamageType.Magical:
                    _weaponPowerThreshold = _statStruct._magicPower * _sl._magicPowerWepThreshold;
                    break;
            }

            // The minimum adds a scaled stat threshold and the maximum adds the bonus, +3 and the
            // full threshold. Both are then capped by level-based limits.
            int _minWeaponDamage = (int)(_scriptWeapon._weaponDamage + _weaponPowerThreshold * _sl._lowDamagePowerThreshold);
            int _maxWeaponDamage = (int)(_scriptWeapon._weaponDamage + _scriptWeapon._damageBonus + 3 + _weaponPowerThreshold);

            float _minDamageFloor = 0.0f;
            float _maxDamageCeiling = 0.0f;

            // For example, a weapon with damage 10, bonus 2 and level 3 gives limits 10*1.85=18
            // and 15*1.25=18 after truncation, so neither end of the range can exceed 18.
            if (_scriptWeapon._equipmentLevel <= 4)
            {
                _minDamageFloor = 1.85f;
                _maxDamageCeiling = 1.25f;
            }
            else
            {
                _minDamageFloor = 1.15f + _scriptWeapon._equipmentLevel * _sl._weaponFloorPercent;
                _maxDamageCeiling = 1.15f + _scriptWeapon._equipmentLevel * _sl._weaponDamageCeilingPercent;
            }

            int _minDamageLimit = (int)((_scriptWeapon._weaponDamage) * _minDamageFloor);
            int _maxDamageLimit = (int)((_scriptWeapon._weaponDamage + _scriptWeapon._damageBonus + 3) * _maxDamageCeiling);

            if (_minWeaponDamage > _minDamageLimit)
            {
                _minWeaponDamage = _minDamageLimit;
            }

            if (_maxWeaponDamage > _maxDamageLimit)
            {
                _maxWeaponDamage = _maxDamageLimit;
            }

            _damageRange = new Vector2Int(_minWeaponDamage, _maxWeaponDamage);
        }

        void ApplyDefenseReduction()
        {
            _dmgOutput = _senderAttack;

            float _weightAdjust = 0.0f;

            // Lighter hits let more defense count; HEAVY adds nothing to the defense percent.
            switch (_dmgWeight)
            {
                case DamageWeight.LIGHT:
                    _weightAdjust = 0.0f + 0.1f;
                    break;
                case DamageWeight.MEDIUM:
                    _weightAdjust = 0.0f + 0.06f;
                    break;
                case DamageWeight.HEAVY:
                    _weightAdjust = 0.0f;
                    break;
            }

            switch (_dmgType)
            {
                case DamageType.Physical:
                    if (_recieverDefense > 0)
                    {
                        // For example, attack 50 and defense 40 with a melee percent of 0.5 and
                        // LIGHT weight give 50-40*0.6=26.
                        _dmgOutput = (int)(_senderAttack - ( _recieverDefense * (_sl._meleeDefensePercent + _weightAdjust)));                        
                    }
                    break;
                case DamageType.Ranged:
                    if (_recieverDefense > 0)
                    {
                        _dmgOutput = (int)(_senderAttack - (_recieverDefense * (_sl._rangedDefensePercent + _weightAdjust)));
                    }
                    break;
                case DamageType.Magical:
                    if (_recieverMagicDefense > 0)
                    {
                        _dmgOutput = (int)(_senderAttack - (_recieverMagicDefense * (_sl._magicDefensePercent + _weightAdjust)));                      
                    }
                    break;
            }
        }

        void ApplyCriticalChance()
        {
            if (_ignoreCriticalChance)
                return;

            if (_senderCritChance <= 0.0f)
                return;

            float _criticalRoll = UnityEngine.Random.Range(0.0f, 1.0f);

            if(_criticalRoll <= _senderCritChance)
            {
                // Low results are raised to 5 before doubling, so a critical hit deals at least
                // 10; for example, 3 becomes 10 and 20 becomes 40.
                if (_dmgOutput <= 4)
                {
                    _dmgOutput = 5;
                }

                _dmgOutput *= 2;
                _isCriticalHit = true;
            }
        }

        void ApplyEvasionChance()
        {
            // When the hit point is farther from the owning player than the evade distance, damage
            // is zeroed even with no evasion stat.
            if (_isParentPlayer && _parentObject)
            {
                float _playerDist = Vector3.Distance(_parentObject.transform.position, _hitPoint);

                if (_playerDist >= _sl._evadeHitboxDistance)
                {
                    _isCriticalHit = false;
                    _dmgOutput = 0;
                }
            }

            if (_receiverEvasion <= 0.0f)
                return;

            if (_ignoreEvasionChance)
                return;

            if (_hitPlayer)
            {
                // A blocking player gets no evasion roll.
                if (_hitPlayer.GetComponent<Player>()._currentPlayerAction == PlayerAction.BLOCKING)
                {
                    return;
                }
            }

            float _evasionRoll = UnityEngine.Random.Range(0.0f, 1.0f);

            // An attacker 5+ levels above the receiver cuts evasion by 0.25. An attacker 5+ levels
            // below sets a creep's evasion to 0.75 or adds 0.25 to a player's; the result is then
            // clamped to 0..1.
            if (_levelDifference >= 5)
            {
                _receiverEvasion = _receiverEvasion - 0.25f;
            }

            if (_levelDifference <= -5 && _hitCreep)
            {
                _receiverEvasion = 0.75f;
            }

            if (_levelDifference <= -5 && _hitPlayer)
            {
                _receiverEvasion = _receiverEvasion + 0.25f;
            }

            if (_receiverEvasion > 1.0f)
            {
                _receiverEvasion = 1.0f;
            }
            else if (_receiverEvasion < 0.0f)
            {
                _receiverEvasion = 0.0f;
            }

            if (_evasionRoll <= _receiverEvasion)
            {
                _isCriticalHit = false;
                _dmgOutput = 0;
            }
        }

        ApplyLevelDifferenceToDamage();

        if (_isParentPlayer)
        {
            // Owner stats are copied before the damage type selects the base attack; a creep owner
            // also gets a range of base to base*1.5+3, e.g. base 10 gives 10..18.
            _statStruct = _isParentPlayer._statStruct;
        }

        if (_isParentCreep)
        {
            _statStruct = _isParentCreep._statStruct;

            int _maxDamgeRange = (int)(_isParentCreep._scriptCreep._baseDamage * 1.5f);
            _damageRange = new Vector2(_isParentCreep._scriptCreep._baseDamage, _maxDamgeRange + 3);
        }

        switch (_dmgType)
        {
            case DamageType.Physical:
                // Physical and ranged hits share the physical crit rate; magical hits use the
                // magic crit rate.
                _senderAttack = _statStruct._attackPower;
                _senderCritChance = _setPhysCritChance;
                break;
            case DamageType.Ranged:
                _senderAttack = _statStruct._rangePower;
                _senderCritChance = _setPhysCritChance;
                break;
            case DamageType.Magical:
                _senderAttack = _statStruct._magicPower;
                _senderCritChance = _setMagicCritChance;
                break;
        }     

        ApplySkillPower();
        ApplyWeaponPower();

        // Without a skill, the stat-based attack is replaced by a roll from _damageRange. The
        // integer form of Random.Range excludes the maximum, so a 10..18 range yields 10 to 17.
        if (!_skillObject)
        {
            _senderAttack = UnityEngine.Random.Range((int)_damageRange.x, (int)_damageRange.y);
        }
        
        // Each earlier hit adds the adjustment to the percent; for example, attack 20 with percent
        // 1 and adjust 0.1 after 2 hits gives 20*1.2=24.
        _senderAttack = (int)(_senderAttack * (_dmgPercent + (_percentAdjustEachHit * _currentHitsApplied)));

        ApplyDefenseReduction();

        if (_dmgOutput <= 0)
        {
            // Fully absorbed hits still deal 2 to 4, while others get +0 or +1 variance.
            _dmgOutput = 1 + UnityEngine.Random.Range(1, 4);
        }
        else
        {
            _dmgOutput += UnityEngine.Random.Range(0, 2);
        }

        ApplyCriticalChance();
        ApplyEvasionChance();

        // Pure hits discard the computed value and deal _damage with no level difference, even
        // after an evasion zeroed it; the rolled critical flag still passes through.
        if (_dmgType == DamageType.Pure)
        {
            _dmgOutput = _damage;
            Apply_Damage(_damageable, 0, _dmgOutput, _isCriticalHit, _combatElement, _hitPoint);
        }
        else Apply_Damage(_damageable, _levelDifference, _dmgOutput, _isCriticalHit, _combatElement, _hitPoint);
    }

    void Apply_Damage(ITakeDamage _damageable, int _passedLevel, int _damageValue, bool _isCriticalHit, ScriptableCombatElement _combatElement, Vector3 _hitPoint)
    {
        if (_damageable == null)
            return;

        // This local deliberately shadows the GameObject field and holds the attacker's network
        // identity for the damage struct.
        Mirror.NetworkIdentity _parentObject = null;
        EntityDamageType _danageType = EntityDamageType.NULL;
        Vector3 _damageDirection = Vector3.zero;
        int _weaponLevel = 0;

        bool _projectileCollider = (bool)GetComponentInParent<ProjectileObject>();
        
        if (_applyDirectionalForce)
        {
            _damageDirection = transform.forward;
            _damageDirection.y = 0.0f;
        }

        if (_isParentPlayer)
        {
            StatusEntity _statusEntity = _isParentPlayer.GetComponent<StatusEntity>();

            _parentObject = _isParentPlayer.netIdentity;
            _danageType = EntityDamageType.PLAYER;

            if (_skillObject)
            {
                // A player's skill hit triggers the owner's cancel-on-offensive-cast conditions.
                _statusEntity.ScriptSkill_CancelConditionCallback(CancelConditionOnCastType.OFFENSIVE);
            }
        }

        if (_isParentCreep)
        {
            _parentObject = _isParentCreep.netIdentity;
            _danageType = EntityDamageType.CREEP;
        }

        if (_scriptWeapon)
        {
            _weaponLevel = _scriptWeapon._equipmentLevel;
        }

        if (_isParentPlayer)
        {
            // Player-versus-player hits are scaled by the per-type PvP multipliers, and the result
            // is truncated.
            if (_hitPlayer)
            {
                switch (_dmgType)
                {
                    case DamageType.Physical:
                        _damageValue = (int)(_damageValue * GameManager._current._statLogics._physicalDamagePvp);
                        break;
                    case DamageType.Ranged:
                        _damageValue = (int)(_damageValue * GameManager._current._statLogics._rangeDamagePvp);
                        break;
                    case DamageType.Magical:
                        _damageValue = (int)(_damageValue * GameManager._current._statLogics._magicalDamagePvp);
                        break;
                }
            }
        }

        DamageStruct _damageStruct = new DamageStruct
        {
            _netObj = _parentObject,
            _levelDifference = _passedLevel,
            _damageValue = _damageValue,
            _damageElement = _combatElement,
            _damageType = _dmgType,
            _entityDamageType = _danageType,
            _colliderType = _colliderType,
            _damageWeight = _dmgWeight,
            _appliedForce = _damageForce,
            _ignoreIFrames = _ignoreIFrames,
            _isCriticalHit = _isCriticalHit,
            _weaponlevel = _weaponLevel,
            _conditionSlots = _scriptableConditionSlots,
            _forceConditionApply = _forceConditionApply,
            _noHitStun = _noHitstunChance,
            _damageDirection = _damageDirection,
            _threatPercent = _threatAmount,
            _forceOnly = _forceOnlyCollider,
            _isProjectileCollider = _projectileCollider,
            _noBlock = _ignoreBlock,
            _colliderHitPoint = _hitPoint
        };

        if (_hitCreep)
        {
            // The first player to hit an untagged creep tags it, but only while that player has
            // health left.
            if (_hitCreep._playerTagged == null && _isParentPlayer)
            {
                if (_isParentPlayer.GetComponent<StatusEntity>()._currentHealth > 0)
                {
                    _hitCreep._playerTagged = _isParentPlayer.GetComponent<Player>();
                    _hitCreep = null;
                }
            }
        }

        _damageable.Take_Damage(_damageStruct);
        // Counted after delivery; this feeds _hitsToDisable and the per-hit percent in the next
        // Calculate_Damage.
        _currentHitsApplied++;
    }
}
