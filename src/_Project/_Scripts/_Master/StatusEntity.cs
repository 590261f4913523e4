/*
 * Tracks health, mana, stamina, damage absorption and applied conditions for a networked player or
 * creep, and resolves the hits passed to Take_Damage on the server. Awake records whether the
 * object carries a Player or a Creep, and most later steps branch on which reference is set. Each
 * Update counts down the local and synced hit windows. On the server it also clamps and
 * regenerates resources and detects death or revival, and on every instance it ticks the applied
 * conditions. Conditions live in two lists kept index for index: the server edits the synced name
 * list, and its change callback builds or removes the matching local ConditionData, effect objects
 * and UI entries. Take_Damage runs absorption, blocking, parrying, evasion, health loss, threat,
 * hit stun and knockback in a fixed order, then sends client RPCs for the visual and audio
 * feedback.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(StatusEntityGUI))]
public partial class StatusEntity : NetworkBehaviour, ITakeDamage {
    /// <summary>
    /// Set in Awake only when a Player component sits on the same GameObject, otherwise null; its
    /// truthiness routes the player-only branches throughout this class.
    /// </summary>
    [HideInInspector] public Player _isPlayer;
    /// <summary>
    /// Set in Awake only when a Creep component is present; creep-only branches such as
    /// Server_HandleCreepParams and Handle_CreepOnHurt test it first.
    /// </summary>
    [HideInInspector] public Creep _isCreep;
    /// <summary>
    /// Guaranteed by RequireComponent and fetched in Awake; used to send floating numbers (heal,
    /// damage, critical) to the client that owns this entity.
    /// </summary>
    [HideInInspector] public StatusEntityGUI _statusEntityGUI;
    /// <summary>
    /// Player-only component references filled in Awake and left null on creeps; the methods here
    /// that read them run only on the player path.
    /// </summary>
    private PlayerStats _pStats;
    private PlayerCombat _pCombat;
    private ChatBehaviour _pCb;

    /// <summary>
    /// Creep-only countdown in seconds; while above zero Handle_HitStun makes no new pain roll. It
    /// is set after a hit and decreased each server frame in Server_HandleCreepParams.
    /// </summary>
    float _hitStunBuffer = 0f;
    /// <summary>
    /// Writes to the synced values below go through the Network_ properties at the end of the
    /// class, so the change is flagged for replication and, for health, the OnHealthChange hook
    /// runs.
    /// </summary>
    [Header("Status Entity Params")]
    [SyncVar(hook = nameof(OnHealthChange))] public int _currentHealth;
    [SyncVar] public int _currentMana;
    [SyncVar] public int _currentStamina;
    /// <summary>
    /// Pool of damage points soaked before health: CheckAbsorbtionValue inside Take_Damage drains
    /// it, and Server_HandleParams floors it at zero.
    /// </summary>
    [SyncVar] public float _damageAbsorbtion = 0f;
    /// <summary>
    /// Seconds elapsed since the resource was last spent, compared with the stat logic delay before
    /// regeneration may start; Change_Mana and Change_Stamina reset these to zero, and blocking
    /// resets the stamina one.
    /// </summary>
    public float _regenManaBuffer;
    public float _regenStamBuffer;
    /// <summary>
    /// Accumulators that add one point to mana or stamina each time they reach _manaRegenRate or
    /// _stamRegenRate, then restart from zero.
    /// </summary>
    private float _currentManaRegenRate;
    private float _currentStamRegenRate;

    /// <summary>
    /// Local, unsynced hit window in seconds. Take_Damage ignores hits while it is above zero.
    /// Outcomes set it to 0.125 s after a miss, evade or absorb, 0.235 s after a landed player hit
    /// and 0.3 s after a block, and Update counts it down.
    /// </summary>
    [Header("Blocking")]
    public float _damageBuffer = 0f;
    /// <summary>
    /// Synced hit window that also makes Take_Damage ignore hits. It is set from the PvP or PvE hit
    /// buffer after a player takes real damage, and cleared when a blocking player still has parry
    /// chance.
    /// </summary>
    [SyncVar] public float _generalHitBuffer = 0f;
    /// <summary>
    /// Multiplier on the stamina cost of a non-parry block under 50% of max health; with 0.5 a cost
    /// of 7 becomes (int)3.5 = 3.
    /// </summary>
    public float _staminaUseOnBlockPercent = 1f;
    /// <summary>
    /// Base stun time handed to a parried creep before the level-difference and per-creep
    /// reductions in HandleParry; replaced in Start by the stat logic value.
    /// </summary>
    public float _parryBufferApply = 1f;
    /// <summary>
    /// Entity-level knockback immunity; checked by both Handle_Knockback for creeps and
    /// Handle_PlayerKnockback for players.
    /// </summary>
    public bool _immuneToKnockback = false;
    /// <summary>
    /// Health hook. It returns when no local player exists, when the local player is buffering, or
    /// when this object is in a different scene, and otherwise passes to OwningPlayer_OnPlayerDeath
    /// to decide on a death line.
    /// </summary>
    void OnHealthChange(int _old, int _new) {
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }
        if (Player._mainPlayer.gameObject.scene != gameObject.scene) { return; }
        OwningPlayer_OnPlayerDeath();
    }

    /// <summary>
    /// _manaRegenRate and _stamRegenRate are thresholds for the accumulators, so a larger value
    /// means slower regeneration.
    /// </summary>
    [Header("Health / Mana Regen")]
    [SyncVar] public float _healthRegenRate = 3.25f;
    [SyncVar] public float _manaRegenRate = 1.25f;
    [SyncVar] public float _stamRegenRate = 0.65f;
    /// <summary>
    /// Raised once the regen delay has elapsed; lowered by spending through Change_Mana or
    /// Change_Stamina, by reaching the maximum, and for stamina also by blocking.
    /// </summary>
    bool _canRegenMana = false;
    bool _canRegenStamina = false;

    /// <summary>
    /// Both TryGetComponent checks run independently, so an object carrying both a Player and a
    /// Creep would get both references and both code paths.
    /// </summary>
    private void Awake() {
        _statusEntityGUI = GetComponent<StatusEntityGUI>();
        // PlayerStats, PlayerCombat and ChatBehaviour are fetched only for players; creeps keep
        // these fields null.
        if (gameObject.TryGetComponent(out Player _player)) {
            _isPlayer = _player;
            _pStats = GetComponent<PlayerStats>();
            _pCombat = GetComponent<PlayerCombat>();
            _pCb = GetComponent<ChatBehaviour>();
        }
        if (gameObject.TryGetComponent(out Creep _creep)) {
            _isCreep = _creep;
        }
    }

    /// <summary>
    /// Subscribes first, then replays the names already in the synced list as adds. This way
    /// conditions present when the object spawned on a client also get local ConditionData, effect
    /// objects and UI entries.
    /// </summary>
    private void Start() {
        _syncConditions.Callback += OnConditionsUpdated;
        for (int i = 0; i < _syncConditions.Count; i++) {
            OnConditionsUpdated(SyncList<string>.Operation.OP_ADD, i, string.Empty, _syncConditions[i]);
        }
        // Reads GameManager._current at Start, so the game manager has to exist before any
        // StatusEntity starts.
        _parryBufferApply = GameManager._current._statLogics._baseParryApplyBuffer;
    }

    /// <summary>
    /// Local ConditionData for each synced condition name, stored at the same index as its name in
    /// _syncConditions; every index-based removal in this class relies on that pairing.
    /// </summary>
    [Header("Conditions / Buffs")]
    public List<ConditionData> _appliedConditions = new();
    /// <summary>
    /// Condition names, changed only by the ServerCallback methods here; each change reaches
    /// OnConditionsUpdated on every instance subscribed in Start.
    /// </summary>
    public readonly SyncList<string> _syncConditions = new();
    /// <summary>
    /// Identity of the attacker that most recently landed a condition roll in
    /// Handle_ScriptableConditionOnHit. On the server, On_ConditionAdd copies that sender's stats
    /// from it. It is not cleared after use, so it keeps the last sender.
    /// </summary>
    public NetworkIdentity _foundConditionSenderID;

    [Header("Targeting")]
    public bool _isTargeted = false;

    /// <summary>
    /// Runs on server and clients alike; when _damageBuffer dips below zero, the next frame snaps
    /// it back to exactly zero.
    /// </summary>
    private void Update() {
        if (_damageBuffer > 0f) { _damageBuffer -= Time.deltaTime; } else { _damageBuffer = 0f; }
        // Counts the synced hit window down through its property rather than the raw field, so
        // writes go through the sync-var setter.
        if (_generalHitBuffer > 0f) { Network_generalHitBuffer = _generalHitBuffer - Time.deltaTime; } else { Network_generalHitBuffer = 0f; }

        // Server_HandleParams is a ServerCallback and returns silently on clients, while condition
        // ticking runs on every instance so effects update everywhere.
        Server_HandleParams();
        Handle_AppliedConditions();
    }

    /// <summary>
    /// Adds a cyan chat line to the local player's chat when another player in the same map
    /// instance has health at or below zero. It is reached from the health hook, so it fires on
    /// every health change that leaves the value at or below zero.
    /// </summary>
    void OwningPlayer_OnPlayerDeath() {
        if (!_isPlayer) { return; }
        if (_isPlayer == Player._mainPlayer) { return; }
        if (_isPlayer.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance) { return; }

        ChatBehaviour _chat = Player._mainPlayer.GetComponent<ChatBehaviour>();
        if (_currentHealth <= 0) {
            _chat.New_ChatMessage($"<color=#00ffff>{_isPlayer._nickname} died.</color>");
        }
    }

    /// <summary>
    /// Server-only per-frame pass: it floors mana, stamina and absorption at zero, which turns
    /// negative results, such as the stamina left by block costs, into zero before the
    /// type-specific checks.
    /// </summary>
    [ServerCallback]
    void Server_HandleParams() {
        if (_currentMana < 0) { Network_currentMana = 0; }
        if (_currentStamina < 0) { Network_currentStamina = 0; }
        if (_damageAbsorbtion < 0) { Network_damageAbsorbtion = 0; }

        Server_HandlePlayerParams();
        Server_HandleCreepParams();
    }

    void Server_HandlePlayerParams() {
        if (!_isPlayer) { return; }

        // Full heal every frame in a Safe zone; it comes before the death check, so a player in a
        // Safe zone is not marked dead by this method.
        if (_isPlayer._playerZoneType == ZoneType.Safe) {
            Network_currentHealth = _pStats._statStruct._maxHealth;
        }

        // Clamps anything above the maxima, which is how overheal from Add_Health, which has no
        // upper clamp of its own, is trimmed on the next server frame.
        if (_currentHealth >= _pStats._statStruct._maxHealth) { Network_currentHealth = _pStats._statStruct._maxHealth; }
        if (_currentMana >= _pStats._statStruct._maxMana) { Network_currentMana = _pStats._statStruct._maxMana; }
        if (_currentStamina >= _pStats._statStruct._maxStamina) { Network_currentStamina = _pStats._statStruct._maxStamina; }

        // A player still connecting is held at full health, mana and stamina every frame.
        if (_isPlayer._currentPlayerCondition == PlayerCondition.CONNECTING) {
            Network_currentHealth = _pStats._statStruct._maxHealth;
            Network_currentMana = _pStats._statStruct._maxMana;
            Network_currentStamina = _pStats._statStruct._maxStamina;
        }

        // Death detection happens only once per life: the DEAD condition set here blocks re-entry,
        // and mana and stamina are zeroed before Player_OnDeath runs.
        if (_isPlayer._currentPlayerCondition != PlayerCondition.DEAD && _isPlayer._currentGameCondition == GameCondition.IN_GAME) {
            if (_currentHealth <= 0) {
                Network_currentStamina = 0;
                Network_currentMana = 0;
                _isPlayer.Player_OnDeath();
                _isPlayer.Network_currentPlayerCondition = PlayerCondition.DEAD;
            }
        }

        // Revival is driven by health alone: once a dead player's health rises above zero, for
        // example through Replenish_All, they switch to ACTIVE. Regeneration runs only while not
        // dead.
        if (_isPlayer._currentPlayerCondition == PlayerCondition.DEAD) {
            if (_currentHealth > 0) {
                _isPlayer.Network_currentPlayerCondition = PlayerCondition.ACTIVE;
            }
        } else {
            Server_HandleManaRegen();
            Server_HandleStaminaRegen();
        }
    }

    /// <summary>
    /// Two phases: a delay phase while _canRegenMana is false, then a tick phase that adds one mana
    /// point per _manaRegenRate seconds until the maximum.
    /// </summary>
    void Server_HandleManaRegen() {
        if (_currentMana < _pStats._statStruct._maxMana) {
            // During the delay the buffer grows by frame time. The frame on which it reaches the
            // stat logic delay only raises the flag, and ticking starts the frame after.
            if (!_canRegenMana) {
                if (_regenManaBuffer < GameManager._current._statLogics._timeBeforeManaRegen) {
                    _regenManaBuffer += Time.deltaTime;
                } else {
                    _canRegenMana = true;
                }
                _currentManaRegenRate = 0f;
            } else {
                // With _manaRegenRate at 1.25, one point is added after each 1.25 s of accumulated
                // time, so 8 points every 10 s; any time past the threshold on that frame is
                // dropped by the reset to zero.
                _currentManaRegenRate += Time.deltaTime;
                if (_currentManaRegenRate >= _manaRegenRate) {
                    Network_currentMana = _currentMana + 1;
                    _currentManaRegenRate = 0f;
                }
            }
        } else {
            // At or above max, all three values reset, so the next spend starts the full delay
            // again.
            _canRegenMana = false;
            _currentManaRegenRate = 0f;
            _regenManaBuffer = 0f;
        }
    }

    void Server_HandleStaminaRegen() {
        // Holding block stops stamina regeneration and restarts its delay every frame.
        if (_pCombat._isBlocking) {
            _canRegenStamina = false;
            _regenStamBuffer = 0f;
            return;
        }

        // Regeneration is allowed only once the delay has elapsed and stamina is below max; this
        // is recomputed every frame, so a spend reported through Change_Stamina stops it at once.
        _canRegenStamina = _regenStamBuffer >= GameManager._current._statLogics._timeBeforeStaminaRegen && _currentStamina < _pStats._statStruct._maxStamina;

        // At max, only the delay buffer resets; the accumulator keeps whatever value it had.
        if (_currentStamina >= _pStats._statStruct._maxStamina) {
            _regenStamBuffer = 0f;
            return;
        }

        // Still in the delay: the buffer grows and the accumulator is held at zero.
        if (_regenStamBuffer < GameManager._current._statLogics._timeBeforeStaminaRegen && !_canRegenStamina) {
            _regenStamBuffer += Time.deltaTime;
            _currentStamRegenRate = 0f;
        }

        if (_canRegenStamina) {
            // The accumulator grows by 12% of max stamina per second. With max stamina 100 at 60
            // fps that is 0.2 per frame, so it crosses _stamRegenRate 0.65 on the fourth frame
            // (0.8), giving one point every four frames, about 15 per second. The overshoot is
            // dropped.
            _currentStamRegenRate += _pStats._statStruct._maxStamina * 0.12f * Time.deltaTime;
            if (_currentStamRegenRate >= _stamRegenRate) {
                Network_currentStamina = _currentStamina + 1;
                _currentStamRegenRate = 0f;
            }
        }
    }

    /// <summary>
    /// Creep counterpart of the player pass: it clamps health and mana to the creep's stats, counts
    /// down hit stun, detects death while ACTIVE and refills while SPAWNING; creep stamina is not
    /// handled here.
    /// </summary>
    void Server_HandleCreepParams() {
        if (!_isCreep) { return; }

        if (_currentHealth > _isCreep._statStruct._maxHealth) { Network_currentHealth = _isCreep._statStruct._maxHealth; }
        if (_currentMana > _isCreep._statStruct._maxMana) { Network_currentMana = _isCreep._statStruct._maxMana; }

        if (_hitStunBuffer > 0f) { _hitStunBuffer -= Time.deltaTime; } else { _hitStunBuffer = 0f; }

        // Death fires BaseCreep_OnDeath only while the creep is ACTIVE, so the creep's condition
        // change there keeps this from repeating.
        if (_isCreep._currentCreepCondition == CreepCondition.ACTIVE) {
            if (_currentHealth <= 0) {
                _isCreep.BaseCreep_OnDeath();
            }
        }

        // A SPAWNING creep is held at full health and mana every frame, and Replenish_All is also
        // called on each of those frames.
        if (_isCreep._currentCreepCondition == CreepCondition.SPAWNING) {
            Network_currentHealth = _isCreep._statStruct._maxHealth;
            Network_currentMana = _isCreep._statStruct._maxMana;
            Replenish_All();
        }
    }

    [ServerCallback]
    public void Clear_AllConditions() {
        // Clear raises OP_CLEAR through the list callback, and On_ConditionListClear then tears
        // down the local ConditionData, pooled objects and UI entries.
        _syncConditions.Clear();

        for (int i = 0; i < _syncConditions.Count; i++) {
            _syncConditions.RemoveAt(i);
        }
    }

    [ServerCallback]
    public void ScriptCondition_Callback(ScriptableCondition _scriptCondition, int _value) {
        // Reports a value produced by a running condition back to whoever applied it. Each applied
        // entry that uses this ScriptableCondition and has a recorded sender is handled, so
        // duplicates of the same condition each trigger it.
        for (int i = 0; i < _appliedConditions.Count; i++) {
            if (_appliedConditions[i]._scriptableCondition == _scriptCondition) {
                if (_appliedConditions[i]._senderOfConditionID) {
                    StatusEntity _senderStatus = _appliedConditions[i]._senderOfConditionID.GetComponent<StatusEntity>();
                    StatusEntityGUI _senderStatusGUI = _senderStatus.GetComponent<StatusEntityGUI>();

                    // Exact type comparison: subclasses of ScriptableStatusCondition do not pass
                    // this test, so only that exact type can siphon.
                    if (_scriptCondition.GetType() == typeof(ScriptableStatusCondition)) {
                        ScriptableStatusCondition _scriptStatCon = (ScriptableStatusCondition)_scriptCondition;
                        // Siphon heals the sender by the same value, only when the value is
                        // positive and the sender is alive; Add_Health then refuses if the sender
                        // is already at max.
                        if (_scriptStatCon._siphonHealth && _value > 0 && _senderStatus._currentHealth > 0) {
                            _senderStatus.Add_Health(_value); // Increase health of sender of this debuff condition
                        }
                    }

                    // The floating number is shown on the sender's own client, and only when the
                    // sender is a player.
                    if (_senderStatus.gameObject.GetComponent<Player>()) {
                        _senderStatusGUI.Target_Display_FloatingNumber(netIdentity, FloatTextColor.PHYSICAL_DAMAGE, _value);
                    }
                }
            }
        }
    }

    [ServerCallback]
    public void ScriptSkill_CancelConditionCallback(CancelConditionOnCastType _cancelCastType) {
        // Removes each applied condition whose cancel-on-cast type matches the given type.
        for (int i = 0; i < _appliedConditions.Count; i++)
            if (_cancelCastType == _appliedConditions[i]._scriptableCondition._cancelOnSkillCast) {
                // The removal goes through the synced list at the same index. Its callback runs
                // On_ConditionRemoveAt, which shrinks _appliedConditions, so i-- revisits the
                // entry that shifted into slot i.
                _syncConditions.RemoveAt(i);
                i--;
            }
    }

    [ServerCallback]
    public void Init_OnAttackCallback() {
        // Removes every condition flagged to cancel on attack, with the same index-paired removal
        // and i-- step as above; Handle_ConditionEffect calls it when the server sees a melee
        // hitbox enabled.
        for (int i = 0; i < _appliedConditions.Count; i++)
            if (_appliedConditions[i]._scriptableCondition._cancelOnAttack) {
                _syncConditions.RemoveAt(i);
                i--;
            }
    }

    /// <summary>
    /// Bridges synced list changes to local state: add, set, remove-at and clear are handled, and
    /// any other operation is ignored. isLocalPlayer decides whether the on-screen condition list
    /// is touched.
    /// </summary>
    void OnConditionsUpdated(SyncList<string>.Operation _op, int _index, string _oldItem, string _newItem) {
        switch (_op) {
            case SyncList<string>.Operation.OP_ADD: On_ConditionAdd(_newItem, isLocalPlayer); break;
            case SyncList<string>.Operation.OP_SET: On_ConditionSet(_index); break;
            case SyncList<string>.Operation.OP_REMOVEAT: On_ConditionRemoveAt(_index, isLocalPlayer); break;
            case SyncList<string>.Operation.OP_CLEAR: On_ConditionListClear(isLocalPlayer); break;
        }
    }

    /// <summary>
    /// Builds the local ConditionData for a newly synced condition name, with full duration,
    /// optional sender stats and an effect object, then appends it so its index matches the synced
    /// list.
    /// </summary>
    void On_ConditionAdd(string _newCondition, bool _checkIfLocalPlayer) {
        ScriptableCondition _condition = GameManager._current.LocateCondition(_newCondition);
        // A name the game manager cannot resolve adds nothing locally.
        if (!_condition) { return; }
        ConditionData _newConditionData = new ConditionData() { _scriptableCondition = _condition, _currentDuration = _condition._duration };

        StatStruct _statStruct = new StatStruct();

        // Only the server fills in sender stats, taken from the player's PlayerStats or the
        // creep's own stats. On clients, and on the server without a sender, _statStruct stays a
        // default StatStruct and is still passed to Init_ConditionEffect.
        if (isServer && _foundConditionSenderID) {
            _newConditionData._senderOfConditionID = _foundConditionSenderID;

            StatusEntity _stat = _foundConditionSenderID.GetComponent<StatusEntity>();
            if (_stat._isPlayer) { _statStruct = _stat._isPlayer._pStats._statStruct; }
            if (_stat._isCreep) { _statStruct = _stat._isCreep._statStruct; }

            _newConditionData._statStruct = _statStruct;
        }

        // The effect object is created before the entry is appended, and the initial effect runs
        // before it is appended too.
        On_GenerateConditionObject(ref _newConditionData);

        if (_condition._applyConditionOnRecieve) {
            _condition.Init_ConditionEffect(this, _statStruct);
        }

        _appliedConditions.Add(_newConditionData);

        // The UI entry is added only on the local player's own object and only for conditions
        // marked for display, so UI indices follow displayed conditions.
        if (_checkIfLocalPlayer && _condition._displayConditionOnUI) {
            InGameUI._current.Add_ConditionListEntry(_newConditionData);
        }

        // Only players have a ChatBehaviour here, so creeps log nothing.
        if (_pCb) {
            _pCb.Init_GameLogicMessage($"Recieved Condition: {_condition._conditionName} {_condition._conditionRank}.");
        }
    }

    /// <summary>
    /// A replaced entry re-applies the same condition: its duration is refilled and its effect
    /// object restarted; an empty name is ignored.
    /// </summary>
    void On_ConditionSet(int _index) {
        if (_syncConditions[_index] == string.Empty) {
            return;
        }

        // On_ResetConditionOnObject takes the index by ref but does not change it.
        On_ResetConditionOnObject(ref _index);

        if (_pCb) {
            _pCb.Init_GameLogicMessage($"Condition Re-applied: {_appliedConditions[_index]._scriptableCondition._conditionName} {_appliedConditions[_index]._scriptableCondition._conditionRank}.");
        }
    }

    /// <summary>
    /// The order matters: the end object spawns, the end-effect coroutine captures the
    /// ScriptableCondition, and the UI entry and pooled object are released, all while
    /// _appliedConditions[_index] still exists. The list entry is removed last.
    /// </summary>
    void On_ConditionRemoveAt(int _index, bool _checkIfLocalPlayer) {
        On_ReturnConditionObject(ref _index);
        StartCoroutine(End_ConditionEffect(_appliedConditions[_index]._scriptableCondition));
        On_RemoveConditionObject(ref _index, ref _checkIfLocalPlayer);

        if (_pCb) {
            _pCb.Init_GameLogicMessage($"Condition Removed: {_appliedConditions[_index]._scriptableCondition._conditionName} {_appliedConditions[_index]._scriptableCondition._conditionRank}.");
        }
        _appliedConditions.RemoveAt(_index);
    }

    /// <summary>
    /// Walks backwards so RemoveAt on the UI entry list does not shift the indices still to be
    /// visited.
    /// </summary>
    void On_ConditionListClear(bool _checkIfLocalPlayer) {
        for (int i = _appliedConditions.Count - 1; i >= 0; i--) {
            if (_checkIfLocalPlayer && _appliedConditions[i]._scriptableCondition._displayConditionOnUI) {
                Destroy(InGameUI._current._conditionDataEntries[i].gameObject);
                InGameUI._current._conditionDataEntries.RemoveAt(i);
            }

            if (_appliedConditions[i]._conditionEffectObject) {
                // The effect object is handed back to the pool and deactivated.
                PoolManager._current.Init_ReturnObjectToContainer(_appliedConditions[i]._conditionEffectObject);
                _appliedConditions[i]._conditionEffectObject.SetActive(false);
            }

            // Each condition's end effect is scheduled before the list is cleared; the coroutines
            // hold their own condition references, so clearing does not affect them.
            StartCoroutine(End_ConditionEffect(_appliedConditions[i]._scriptableCondition));
        }

        _appliedConditions.Clear();
    }

    /// <summary>
    /// Delays the condition's end effect by 0.05 s, then runs it against this entity.
    /// </summary>
    IEnumerator End_ConditionEffect(ScriptableCondition _scriptCondition) {
        yield return new WaitForSeconds(0.05f);
        _scriptCondition.End_ConditionEffect(this);
    }

    void Handle_AppliedConditions() {
        // Nothing to tick unless both the local and synced lists are non-empty.
        if (_appliedConditions.Count <= 0 || !(_syncConditions.Count > 0)) { return; }

        for (int i = 0; i < _appliedConditions.Count; i++) {
            ConditionData _conData = _appliedConditions[i];
            Handle_ConditionEffect(i, _conData);
        }
    }

    /// PUBLIC METHODS

    [Command]
    public void Cmd_ReplenishAll() {
        // Lets the owning client refill its own entity, and only while it is DEAD. The health rise
        // then revives it through Server_HandlePlayerParams on the next server frame.
        if (_isPlayer._currentPlayerCondition != PlayerCondition.DEAD) { return; }
        Replenish_All();
        Rpc_AngelaTearEffect();
    }

    /// <summary>
    /// Lets a client revive another dead player in the same map instance as the caller's own
    /// player, with the same refill and effect as Cmd_ReplenishAll.
    /// </summary>
    [Command]
    public void Cmd_RevivePlayer(Player _p) {
        if (!_p || _p._currentPlayerCondition != PlayerCondition.DEAD || _p.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; }
        _p._statusEntity.Replenish_All();
        _p._statusEntity.Rpc_AngelaTearEffect();
    }

    /// <summary>
    /// Plays a pooled effect at a player's position on clients; non-players and players in another
    /// map instance than the local player get nothing.
    /// </summary>
    [ClientRpc]
    void Rpc_AngelaTearEffect() {
        if (!_isPlayer) {
            return;
        }

        // Mixed between seeing effect from either server or client.
        if (Player._mainPlayer && _isPlayer.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance) { return; }

        GameObject _go = PoolManager._current.GenerateObject(null, "angelaTearEffect", 12.75f);
        // Parents to the player, snaps to its position, then detaches, so the effect stays where
        // it spawned instead of following the player.
        _go.transform.SetParent(_isPlayer.transform);
        _go.transform.SetPositionAndRotation(_isPlayer.transform.position, Quaternion.identity);
        _go.transform.SetParent(null);
        _go.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Refills players to full health, mana and stamina and tells their client; creeps get health
    /// and mana only. An entity with health above zero afterwards counts as alive for the revival
    /// check.
    /// </summary>
    [ServerCallback]
    public void Replenish_All() {
        if (_isPlayer) {
            Network_currentHealth = _pStats._statStruct._maxHealth;
            Network_currentMana = _pStats._statStruct._maxMana;
            Network_currentStamina = _pStats._statStruct._maxStamina;
            _pCb.Target_GameLogicMessage("You feel completely revitalized.");
        }
        if (_isCreep) {
            Network_currentHealth = _isCreep._statStruct._maxHealth;
            Network_currentMana = _isCreep._statStruct._maxMana;
        }
    }

    /// <summary>
    /// Heals by a positive amount unless already at max. There is no upper clamp here: at max 100,
    /// health 95 and +20 the value becomes 115, then Server_HandlePlayerParams or
    /// Server_HandleCreepParams trims it to 100 on the next server frame.
    /// </summary>
    [ServerCallback]
    public void Add_Health(int _value) {
        if (_isPlayer && _currentHealth >= _pStats._statStruct._maxHealth) { return; }
        if (_isCreep && _currentHealth >= _isCreep._statStruct._maxHealth) { return; }

        if (_value <= 0) {
            return;
        }

        if (_isPlayer) {
            // Only players see the green heal number, on their own client.
            _statusEntityGUI.Target_Display_FloatingNumber(netIdentity, FloatTextColor.HEAL, _value);
        }

        Network_currentHealth = _currentHealth + _value;
    }

    /// <summary>
    /// Lowers health by a positive amount unless the creep is unkillable or health is already at or
    /// below zero. The result can go negative, such as 5 - 12 = -7, and death is picked up by the
    /// per-frame checks or by the hurt handlers.
    /// </summary>
    [ServerCallback]
    public void Subtract_health(int _value) {
        if (_isCreep && _isCreep._scriptCreep._unkillable) {
            return;
        }

        if (_currentHealth <= 0) {
            return;
        }

        if (_value <= 0) {
            return;
        }

        Network_currentHealth = _currentHealth - _value;
    }

    /// <summary>
    /// Lets the owning client damage its own entity: the hit is Pure, offensive, unblockable and
    /// ignores i-frames, and with no attacker object it gives no threat, crit effect, parry or
    /// conditions. The _damageBuffer and _generalHitBuffer gates still apply.
    /// </summary>
    [Command]
    public void Cmd_TakeDamage(int _value, float _force, DamageWeight _damageWeight, Vector3 _hitPoint, Vector3 _setDir) {
        DamageStruct _dmgStruct = new DamageStruct() {
            _netObj = null,
            _levelDifference = 0,
            _damageValue = _value,
            _damageElement = GameManager._current._statLogics._defaultCombatElement,
            _damageType = DamageType.Pure,
            _entityDamageType = EntityDamageType.NULL,
            _colliderType = CombatColliderType.OFFENSIVE,
            _damageWeight = _damageWeight,
            _appliedForce = _force,
            _ignoreIFrames = true,
            _isCriticalHit = false,
            _weaponlevel = 0,
            _conditionSlots = null,
            _forceConditionApply = false,
            _noHitStun = false,
            _damageDirection = _setDir,
            _threatPercent = 0f,
            _forceOnly = false,
            _isProjectileCollider = false,
            _noBlock = true,
            _colliderHitPoint = _hitPoint
        };

        Take_Damage(_dmgStruct);
    }

    /// <summary>
    /// Writes current minus cost to mana first, then passes that same value to Change_Mana, which
    /// floors it at zero and restarts the regen delay. With mana 10 and cost 15, the value goes to
    /// -5 and then 0.
    /// </summary>
    [Command]
    public void Cmd_SpendMana(int _value) => Change_Mana(Network_currentMana = _currentMana - _value);

    /// <summary>
    /// Sets mana directly, flooring negatives at zero, and restarts the regeneration delay, so any
    /// spend postpones mana regen by the full stat logic delay.
    /// </summary>
    [ServerCallback]
    public void Change_Mana(int _value) {
        if (_value < 0) {
            _value = 0;
        }

        Network_currentMana = _value;

        _canRegenMana = false;
        _regenManaBuffer = 0f;
    }

    /// <summary>
    /// Stamina version of Cmd_SpendMana: it writes current minus cost, then Change_Stamina floors
    /// it and restarts the delay.
    /// </summary>
    [Command]
    public void Cmd_SpendStamina(int _value) => Change_Stamina(Network_currentStamina = _currentStamina - _value);

    /// <summary>
    /// Sets stamina, floors it at zero and restarts the regen delay; Server_HandleStaminaRegen
    /// recomputes _canRegenStamina the next frame and finds the delay unmet.
    /// </summary>
    [ServerCallback]
    public void Change_Stamina(int _value) {
        if (_value < 0) {
            _value = 0;
        }

        Network_currentStamina = _value;

        _canRegenStamina = false;
        _regenStamBuffer = 0f;
    }

    //All RPC Methods related to this script.

    [ClientRpc]
    public void Rpc_DisplayHitEffect(DamageWeight _hitWeight, string _combatElement, Vector3 _hitPoint) {
        // Client-side hit feedback: an element-specific pooled hit effect plus a shared cloud at
        // the hit point, and a sound picked by hit weight. It is skipped without a local player,
        // while buffering, or for a non-local player in another map instance.
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }

        // Mixed between seeing effect from either server or client.
        if (_isPlayer) { if (Player._mainPlayer && !isLocalPlayer) { if (Player._mainPlayer.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; } } }

        // The element is looked up by the name sent from the server, since the RPC carries a
        // string rather than the element asset.
        ScriptableCombatElement _el = GameManager._current.LocateCombatElement(_combatElement);

        GameObject _pHit = PoolManager._current.GenerateObject(_el._elementHitEffect, string.Empty, 1.25f);
        _pHit.transform.position = _hitPoint;

        GameObject _cHit = PoolManager._current.GenerateObject(null, "hurtCloud", 1.25f);
        _cHit.transform.position = _hitPoint;

        AudioSource _source = _pHit.GetComponentInChildren<AudioSource>();
        // Pitch and volume are randomized in narrow ranges so repeated hits do not sound
        // identical.
        _source.pitch = Random.Range(0.95862f, 1.095862f);
        _source.volume = Random.Range(0.35982f, 0.411563f);

        // Only the three listed weights assign a clip; any other weight plays whatever clip the
        // pooled source already has.
        switch (_hitWeight) {
            case DamageWeight.LIGHT:
                _source.clip = _el._lightHitSfx;
                break;
            case DamageWeight.MEDIUM:
                _source.clip = _el._mediumHitSfx;
                break;
            case DamageWeight.HEAVY:
                _source.clip = _el._heavyHitSfx;
                break;
        }
        _source.Play();
    }

    [ClientRpc]
    public void Rpc_DisplayBlockHitEffect(NetworkIdentity _netID, int _projectedStamina, bool _isParry, Vector3 _hitPoint) {
        // Client-side block feedback. _projectedStamina is the server's _resultStamina: zero or
        // more plays the normal block reaction, and below zero plays the shattered reaction.
        // _resultStamina is written only for regular non-parry blocks under 50%, so parries and
        // heavy blocks arrive as 0.
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }
        if (!_netID) { return; }

        // The floating-text index is -2, or -6 when the server reports a parry; the branches below
        // pick the text color from it.
        int _indexVal = -2;
        if (_isParry) { _indexVal = -6; }

        // Mixed between seeing effect from either server or client.
        if (_isPlayer) {
            if (Player._mainPlayer && !isLocalPlayer) { if (Player._mainPlayer.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; } }

            PlayerVisual _visual = _isPlayer.GetComponent<PlayerVisual>();

            if (_projectedStamina >= 0) {
                if (_indexVal == -2) {
                    GameManager._current.Spawn_FloatingText(_indexVal, _netID, FloatTextColor.MISS, 9f, 6.5f);
                } else if (_indexVal == -6) {
                    GameManager._current.Spawn_FloatingText(_indexVal, _netID, FloatTextColor.PHYSICAL_DAMAGE, 9f, 6.5f);
                }
                // A player charging a weapon keeps its current animation; otherwise the shield or
                // no-shield block reaction plays, matching the choice in InitBlock.
                if (!_pCombat._isChargingWeapon) {
                    if (_pCombat._equippedShield && _pCombat._currentScriptableWeaponType._allowShield) {
                        _visual.Local_CrossFadeAnim("Block_Shield_hit", 0.01f, 3); // Play a shield specific block.
                    } else {
                        _visual.Local_CrossFadeAnim("Block_NoShield_hit", 0.01f, 3); // Play a block without a shield.
                    }
                }
            } else {
                if (_indexVal == -6) {
                    GameManager._current.Spawn_FloatingText(_indexVal, _netID, FloatTextColor.PHYSICAL_DAMAGE, 9f, 6.5f);
                } else {
                    // A broken non-parry block shows its text over this entity's own identity with
                    // index -1 instead of the sender's identity.
                    GameManager._current.Spawn_FloatingText(-1, netIdentity, FloatTextColor.MISS, 9f, 6.5f);
                }
                _visual.Local_CrossFadeAnim("Block_Shattered", 0.01f, 3);
                _visual._blockShatterEffect.Play();
            }
        } else {
            if (_indexVal == -2) {
                GameManager._current.Spawn_FloatingText(_indexVal, _netID, FloatTextColor.MISS, 9f, 6.5f);
            } else if (_indexVal == -6) {
                GameManager._current.Spawn_FloatingText(_indexVal, _netID, FloatTextColor.PHYSICAL_DAMAGE, 9f, 6.5f);
            }
        }

        GameObject _go = PoolManager._current.GenerateObject(null, "blockHit", 1.25f);
        _go.transform.position = _hitPoint;

        GameObject _cHit = PoolManager._current.GenerateObject(null, "hurtCloud", 1.25f);
        _cHit.transform.position = _hitPoint;

        AudioSource _source = _go.GetComponentInChildren<AudioSource>();
        _source.pitch = Random.Range(0.95862f, 1.095862f);
        _source.volume = Random.Range(0.65982f, 0.711563f);

        // Parries add a second pooled effect above the entity and lower the block sound's pitch.
        if (_isParry) {
            GameObject _goParry = PoolManager._current.GenerateObject(null, "parryHit", 1.25f);
            _goParry.transform.position = transform.position + new Vector3(0, 2.5f, 0);
            _source.pitch = Random.Range(0.86234780f, 0.8912375f);
        }

        _source.Play();

        // Pure clients set their own copy of the local hit window to 0.45 s, since the server's
        // _damageBuffer is not synced.
        if (isClientOnly) {
            _damageBuffer = 0.45f;
        }
    }

    [ClientRpc]
    public void Rpc_DisplayAbsorbHitEffect(NetworkIdentity _netID) {
        // Client feedback when absorption soaks a hit: a pooled effect 1.5 units above the entity
        // and floating text with index -5, under the same visibility guards as the other hit RPCs.
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }
        if (!_netID) { return; }

        // Mixed between seeing effect from either server or client.
        if (_isPlayer) { if (Player._mainPlayer && !isLocalPlayer) { if (Player._mainPlayer.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; } } }

        GameObject _go = PoolManager._current.GenerateObject(null, "absorbHit", 1.25f);
        _go.transform.position = transform.position + new Vector3(0, 1.5f, 0);

        AudioSource _source = _go.GetComponentInChildren<AudioSource>();
        _source.pitch = Random.Range(0.95862f, 1.095862f);
        _source.volume = Random.Range(0.65982f, 0.711563f);
        _source.Play();

        GameManager._current.Spawn_FloatingText(-5, _netID, FloatTextColor.MISS, 9f, 6.5f);
    }

    [ClientRpc]
    public void Rpc_DisplayCritHitEffect(NetworkIdentity _netID, Vector3 _hitPoint) {
        // Client feedback for critical hits; Take_Damage passes the attacker's identity here, so
        // the camera shakes only on the client whose local player landed the crit.
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }

        if (!_netID) { return; }

        // Mixed between seeing effect from either server or client.
        if (_isPlayer) { if (Player._mainPlayer && !isLocalPlayer) { if (Player._mainPlayer.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; } } }

        if (Player._mainPlayer && Player._mainPlayer.netId == _netID.netId) {
            CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset, null);
        }

        GameObject _go = PoolManager._current.GenerateObject(null, "critHit", 1.25f);
        _go.transform.position = _hitPoint;

        AudioSource _source = _go.GetComponentInChildren<AudioSource>();
        _source.pitch = Random.Range(0.95862f, 1.095862f);
        _source.volume = Random.Range(0.65982f, 0.711563f);
        _source.Play();
    }

    [ClientRpc]
    public void Rpc_DisplayMissHitEffect(NetworkIdentity _netID, DamageType _damageType) {
        // Client feedback for a hit that dealt no damage: a pooled effect 2.5 units above the
        // entity and floating text with index -4.
        if (!Player._mainPlayer) {
            // No player exists in game world, skip
            return;
        }

        if (Player._mainPlayer._bufferingStatus) { return; }

        if (!_netID) { return; }

        // Mixed between seeing effect from either server or client.
        if (_isPlayer) { if (Player._mainPlayer && !isLocalPlayer) { if (Player._mainPlayer.Network_playerMapInstance != _isPlayer.Network_playerMapInstance) { return; } } }

        GameObject _go = PoolManager._current.GenerateObject(null, "missHit", 1.25f);
        _go.transform.position = transform.position + new Vector3(0, 2.5f, 0);

        GameManager._current.Spawn_FloatingText(-4, _netID, FloatTextColor.MISS, 9f, 6.5f);

        AudioSource _source = _go.GetComponentInChildren<AudioSource>();
        _source.pitch = Random.Range(0.95862f, 1.095862f);
        _source.volume = Random.Range(0.65982f, 0.711563f);
        _source.Play();
    }

    /// <summary>
    /// Sent only to this entity's owning client, which applies the rotation to its own transform;
    /// used to turn a blocking or knocked-back player toward the attacker.
    /// </summary>
    [TargetRpc]
    void Target_SetRotation(Quaternion _rotation) {
        transform.rotation = _rotation;
    }

    /// PRIVATE METHODS / VIRTUAL METHODS.

    [ServerCallback]
    public virtual void Take_Damage(DamageStruct _dmgStruct) {
        // Server-only hit resolution. It picks the text color, drops creep-typed damage on creeps,
        // opens the parry window, gates on life and both hit windows, then runs absorption, forced
        // conditions, the creep and player hurt handlers, the visual RPCs, the crit handling and
        // the on-hit conditions in that order. The local functions share _setDmg, _successfulBlock
        // and _dmgStruct, so changes made in one, such as CheckIFrame zeroing the damage value,
        // are seen by the later steps.
        int _setDmg = _dmgStruct._damageValue;
        bool _successfulBlock = false;
        FloatTextColor _setFloatTextColor = FloatTextColor.PHYSICAL_DAMAGE;

        // Pure damage uses the physical color; a critical hit overrides any color.
        switch (_dmgStruct._damageType) {
            case DamageType.Physical:
                _setFloatTextColor = FloatTextColor.PHYSICAL_DAMAGE;
                break;
            case DamageType.Pure:
                _setFloatTextColor = FloatTextColor.PHYSICAL_DAMAGE;
                break;
            case DamageType.Magical:
                _setFloatTextColor = FloatTextColor.MAGICAL_DAMAGE;
                break;
        }

        if (_dmgStruct._isCriticalHit) {
            _setFloatTextColor = FloatTextColor.CRITICAL;
        }

        // Condition only based damage.
        if (_dmgStruct._entityDamageType == EntityDamageType.CREEP && _isCreep) {
            return;
        }

        // Parry chance amount added if player is blocking.
        if (_isPlayer && _isPlayer._pCombat._isBlocking && _isPlayer._pCombat._parryChanceBuffer > 0f && !_dmgStruct._isProjectileCollider) {
            // A blocking player with parry chance left, hit by a non-projectile, has both hit
            // windows cleared so the hit is never ignored and can be parried.
            Network_generalHitBuffer = 0f;
            _damageBuffer = 0f;
        }

        // A hit is ignored when the entity is already at zero health or below, or while either hit
        // window is open.
        if (!(_currentHealth > 0 && _damageBuffer <= 0f) || _generalHitBuffer > 0f) {
            return;
        }

        // Absorption runs first, so _setDmg and _successfulBlock are set before the hurt handlers
        // read them.
        CheckAbsorbtionValue();
        if (_dmgStruct._forceConditionApply) {
            Handle_ScriptableConditionOnHit();
        }
        Handle_CreepOnHurt();
        Handle_PlayerOnHurt();

        if (_dmgStruct._colliderType == CombatColliderType.OFFENSIVE) {
            if (_dmgStruct._damageValue <= 0) {
                if (!_successfulBlock) { // Do not display a miss because our attack blocked something;
                    Rpc_DisplayMissHitEffect(netIdentity, _dmgStruct._damageType);
                }
            } else if (_damageAbsorbtion > 0f) {
                // Reached only when absorption is still above zero after this hit, that is when
                // the pool outlasted the damage, so a hit that empties it shows as a normal hit.
                Rpc_DisplayAbsorbHitEffect(netIdentity);
                _damageBuffer = 0.125f;
            } else {
                Rpc_DisplayHitEffect(_dmgStruct._damageWeight, _dmgStruct._damageElement._elementName, _dmgStruct._colliderHitPoint);
            }
        }

        if (_dmgStruct._isCriticalHit) {
            if (_dmgStruct._damageValue > 0) {
                if (_dmgStruct._netObj) {
                    Rpc_DisplayCritHitEffect(_dmgStruct._netObj, _dmgStruct._colliderHitPoint);
                }
                // A crit that brings health to zero or below pushes it to -999.
                if (_currentHealth <= 0) {
                    Network_currentHealth = -999; // Because current health is not permanent, we can reset to some large negative number.
                }
            }
        }

        Handle_ScriptableConditionOnHit();

        // Soaks damage into the absorption pool. With pool 10 and damage 4: the remainder is 6,
        // _setDmg is 4 - 10 = -6 and becomes 1, and the block counts as successful since 6 remain.
        // With pool 10 and damage 15: (int)(10 - 15) = -5 becomes 0, _setDmg is 5, and no block is
        // recorded.
        void CheckAbsorbtionValue() {
            _setDmg = _dmgStruct._damageValue;
            if (_damageAbsorbtion > 0f && _setDmg > 0) {
                // Overkill damage.
                int _ovreDamage = (int)(_damageAbsorbtion - _setDmg);
                if (_ovreDamage < 0) {
                    _ovreDamage = 0;
                }

                // Normal damage.
                _setDmg = _setDmg - ((int)_damageAbsorbtion);
                Network_damageAbsorbtion = _ovreDamage;

                if (_damageAbsorbtion > 0f) {
                    _successfulBlock = true;
                }
                if (_setDmg < 1) {
                    _setDmg = 1;
                }
            }
        }

        // Creep reaction to a hit: aggro, floating number for the attacker, health loss, death,
        // and otherwise threat, hit stun, knockback and the creep's own hurt callback. It runs
        // only for ACTIVE creeps and ignores support colliders from players.
        void Handle_CreepOnHurt() {
            if (!_isCreep) { return; }
            if (!CreepCondition.ACTIVE.Equals(_isCreep._currentCreepCondition)) { return; }

            if (_dmgStruct._entityDamageType == EntityDamageType.PLAYER && _dmgStruct._colliderType == CombatColliderType.SUPPORT) {
                return;
            }

            // Creep Aggro Params
            if (!_isCreep.Network_aggroedNetObj && _isCreep._playerTagged && _isCreep._scriptCreep._canAggro) {
                // A creep with no aggro target turns on its tagged player, not necessarily the
                // attacker, when the attacker was closer to the hit point than the evade distance
                // and the tagged player is visible and ACTIVE.
                float _dist = Vector3.Distance(_dmgStruct._netObj.transform.position, _dmgStruct._colliderHitPoint);
                if (_dist < GameManager._current._statLogics._evadeHitboxDistance && !_isCreep._playerTagged._isHidden &&
                    _isCreep._playerTagged._currentPlayerCondition == PlayerCondition.ACTIVE) {
                    _isCreep.Network_aggroedNetObj = _isCreep._playerTagged.netIdentity;
                    _isCreep.Init_AggroIcon(1);
                }
            }

            // Zero-damage hits stop here, after the aggro step, so they can still pull aggro but
            // do no harm.
            if (_dmgStruct._damageValue <= 0) {
                return;
            }

            // Damage as a rounded percentage of the creep's max health; for example 40 damage on
            // 100 max health gives 40, which is above the 35 threshold in Handle_Threat.
            float _damagePercent = (float)_dmgStruct._damageValue / _isCreep._statStruct._maxHealth * 100f;
            int _p = Mathf.RoundToInt(_damagePercent);

            if (_dmgStruct._netObj) {
                StatusEntityGUI _other = _dmgStruct._netObj.gameObject.GetComponent<StatusEntityGUI>();
                if (_other) {
                     _other.Target_Display_FloatingNumber(netIdentity, _setFloatTextColor, _dmgStruct._damageValue);
                }
            }

            // Health drops by _setDmg, the value after absorption, which is at least 1 when
            // absorption was used; the displayed number still shows the raw damage.
            Subtract_health(_setDmg);

            // A creep killed by this hit skips threat, hit stun and knockback.
            if (_currentHealth <= 0) {
                _isCreep.BaseCreep_OnDeath();
                return;
            }

            Handle_Threat();
            Handle_HitStun();
            Handle_Knockback();
            _isCreep.Server_BaseCreep_OnHurt();

            // Adds threat only for an ACTIVE player attacker. Light hits give 4 or 1, medium 5 or
            // 3, and heavy 12 or 7, with the larger value used when the hit took more than 35% of
            // max health.
            void Handle_Threat() {
                if (!_dmgStruct._netObj) {
                    return;
                }

                Player _player = _dmgStruct._netObj.GetComponent<Player>();
                if (!_player) {
                    return;
                }

                if (_player && _player._currentPlayerCondition != PlayerCondition.ACTIVE) {
                    return;
                }

                switch (_dmgStruct._damageWeight) {
                    case DamageWeight.LIGHT:
                        if (_p > 35f) {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 4f);
                        } else {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 1f);
                        }
                        break;
                    case DamageWeight.MEDIUM:
                        if (_p > 35f) {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 5f);
                        } else {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 3f);
                        }
                        break;
                    case DamageWeight.HEAVY:
                        if (_p > 35f) {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 12f);
                        } else {
                            _isCreep.Server_AddThreat(_dmgStruct._netObj, 7f);
                        }
                        break;
                }
            }

            // Rolls a pain state. It is skipped for level differences below -4, for no-stun hits,
            // during an active stun window, and for creeps with zero pain chance. The stun window
            // is set after the roll whether or not the creep flinched.
            void Handle_HitStun() {

                if (_dmgStruct._levelDifference < -4) {
                    return;
                }

                if (_dmgStruct._noHitStun || _hitStunBuffer > 0f) {
                    return;
                }

                if (_isCreep._scriptCreep._basePainStateChance <= 0) {
                    return;
                }

                // Integer roll from 0 to 255. A crit or a pain chance of 256 or more replaces it
                // with 256 before the weight adjustment.
                int _resultChance = Random.Range(0, 256);

                if (_dmgStruct._isCriticalHit) {
                    _resultChance = 256;
                }

                if (_isCreep._scriptCreep._basePainStateChance >= 256) {
                    _resultChance = 256;
                }

                int _baseResult = _isCreep._scriptCreep._basePainStateChance;

                // The weight shifts the roll, and the creep flinches when the result is at most
                // its pain chance. With chance 100 and a heavy hit, a roll of 200 becomes 74,
                // which flinches. With a crit at chance 256, light gives 321 (no flinch), medium
                // gives 190 and heavy gives 130 (flinch).
                switch (_dmgStruct._damageWeight) {
                    case DamageWeight.LIGHT:
                        _resultChance += 65;
                        break;
                    case DamageWeight.MEDIUM:
                        _resultChance -= 66;
                        break;
                    case DamageWeight.HEAVY:
                        _resultChance -= 126;
                        break;
                }

                // A flinch clears layer 1, plays Hurt on layer 2 and resets the creep behavior.
                if (_resultChance <= _baseResult) {
                    _isCreep.Server_CrossFadeAnim("Empty", 0f, 1);
                    _isCreep.Server_CrossFadeAnim("Hurt", 0f, 2);
                    _isCreep._creepBehavior.Reset_Behavior();
                }

                // The stun window is the creep's base time minus 0.95, 0.85, 0.75 or 0.55 s for
                // level differences of -4, -3, -2 and above; a base of 1.0 at difference 0 gives
                // 0.45 s. Results at or below zero leave no window.
                float _hitStunTime = _isCreep._scriptCreep._hitStunBuffer;
                if (_dmgStruct._levelDifference <= -4) {
                    _hitStunTime -= 0.95f;
                } else if (_dmgStruct._levelDifference == -3) {
                    _hitStunTime -= 0.85f;
                } else if (_dmgStruct._levelDifference == -2) {
                    _hitStunTime -= 0.75f;
                } else {
                    _hitStunTime -= 0.55f;
                }

                if (_hitStunTime <= 0f) {
                    return;
                }

                _hitStunBuffer = _hitStunTime;
            }

            // Pushes the creep by its rigidbody velocity unless the level difference is below -4
            // or the creep or entity is knockback-immune.
            void Handle_Knockback() {

                if (_dmgStruct._levelDifference < -4) {
                    return;
                }

                if (_isCreep._scriptCreep._immuneToKnockback) {
                    return;
                }
                if (_immuneToKnockback) {
                    return;
                }

                Rigidbody _rb = _isCreep._creepRB;
                float _force = _dmgStruct._appliedForce;

                // The multipliers stack: every remaining case gets the first set, -3 and above
                // also the second, and -2 and above all three. A heavy hit with force 10 at
                // difference 0 gives 10 × 1.35 × 2.75 × 4.75 ≈ 176.3.
                if (_dmgStruct._levelDifference >= -4) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.25f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 0.65f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 1.35f;
                            break;
                    }
                }
                if (_dmgStruct._levelDifference >= -3) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.65f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 1.85f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 2.75f;
                            break;
                    }
                }
                if (_dmgStruct._levelDifference >= -2) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 1.45f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 2.95f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 4.75f;
                            break;
                    }
                }

                // Clamped to 0–285.65, then scaled by 0.565; 176.3 becomes about 99.6, enough for
                // the heavy reaction below. A light hit of 10 at difference 0 ends near 1.3.
                float _clmpMod = Mathf.Clamp(_force, 0f, 285.65f);
                _clmpMod *= 0.565f;

                if (_clmpMod <= 0f) {
                    return;
                }

                // Pathfinding is paused for 0.6 s before the velocity is written.
                _isCreep._pathFindCtrl.Disable_Pathfinding(0.6f);
                // Without a damage direction the creep is pushed straight back along its own
                // forward axis; otherwise it is pushed along the given direction.
                Vector3 _setDirection = _rb.gameObject.transform.forward * -_clmpMod;

                if (_dmgStruct._damageDirection != Vector3.zero) {
                    _setDirection = _dmgStruct._damageDirection * _clmpMod;
                }

                // Forces of 65.6 or more play Hurt_Heavy and set a short creep knockback buffer.
                if (_clmpMod >= 65.6f) {
                    _isCreep.Server_CrossFadeAnim("Hurt_Heavy", 0.01f, 2);
                    _isCreep.Server_CrossFadeAnim("Empty", 0f, 1);
                    _isCreep._knockbackBuffer = 0.15f;
                }

                // The upward part is 0.492 of the scaled force, replacing whatever vertical part
                // the direction had.
                _setDirection.y = _clmpMod * 0.492f;

                _rb.velocity = _setDirection;
            }
        }

        // Player reaction to a hit, only for ACTIVE players who are neither buffering nor already
        // hurt, and not for player support colliders. Blocking comes first, then the zero-damage
        // exit, i-frames, force-only knockback, the attacker's floating number, the absorbed or
        // blocked exit, the hit window, health loss, knockback, cast interruption and the hurt
        // flag.
        void Handle_PlayerOnHurt() {
            if (!_isPlayer) {
                return;
            }

            if (_dmgStruct._entityDamageType == EntityDamageType.PLAYER && _dmgStruct._colliderType == CombatColliderType.SUPPORT) {
                return;
            }

            if (!PlayerCondition.ACTIVE.Equals(_isPlayer._currentPlayerCondition)) {
                return;
            }

            if (_isPlayer._bufferingStatus || _isPlayer._isHurt) {
                return;
            }

            PlayerVisual _pVisual = _isPlayer.GetComponent<PlayerVisual>();
            PlayerCombat _pCombat = _isPlayer.GetComponent<PlayerCombat>();
            PlayerCasting _pCasting = _isPlayer.GetComponent<PlayerCasting>();
            PlayerMove _pMove = _isPlayer.GetComponent<PlayerMove>();

            int _resultStamina = 0;
            bool _isIframeEvade = false;
            bool _isParry = false;

            // Store percentage value of damage dealt, in relation to player's max health.
            int _percent = (int)((float)_dmgStruct._damageValue / _pStats._statStruct._maxHealth * 100f);
            // The percentage is truncated, so 19 damage on 200 max health gives 9. Force-only hits
            // store 75% of max health here instead, which is a health amount: with 200 max it is
            // 150, landing in the top knockback band.
            if (_dmgStruct._forceOnly) {
                _percent = (int)(_pStats._statStruct._maxHealth * 0.75f);
            }

            // Blocking is checked before the zero-damage exit, so zero-damage hits can still be
            // blocked and parried.
            CheckBlock();

            if (_dmgStruct._damageValue <= 0) {
                _damageBuffer = 0.125f;
                return;
            }

            // CheckIFrame zeroes the damage value on an evade, and that zero is what later steps
            // in this call see.
            CheckIFrame();
            if (_isIframeEvade) {
                _damageBuffer = 0.125f;
                return;
            }

            // Force-only hits knock back and open a short hit window without dealing damage.
            if (_dmgStruct._forceOnly) {
                Handle_PlayerKnockback();
                _damageBuffer = 0.125f;
                return;
            }

            // The attacker's client sees the raw damage number only when the attacker is a player;
            // this happens even when the hit was blocked or absorbed.
            if (_dmgStruct._netObj && _dmgStruct._netObj.GetComponent<Player>()) {
                StatusEntityGUI _other = _dmgStruct._netObj.gameObject.GetComponent<StatusEntityGUI>();
                if (_other) {
                    _other.Target_Display_FloatingNumber(netIdentity, _setFloatTextColor, _dmgStruct._damageValue);
                }
            }

            // A block or remaining absorption ends the hit here: no health loss, hit window,
            // knockback or hurt flag.
            if (_successfulBlock) {
                return;
            }

            // Hits from players use the PvP hit window and all other sources the PvE window, both
            // taken from the stat logic.
            if (_dmgStruct._entityDamageType == EntityDamageType.PLAYER) { // PVP Hit.
                Network_generalHitBuffer = GameManager._current._statLogics._pvpPlayerHitBuffer;
            } else {
                Network_generalHitBuffer = GameManager._current._statLogics._pvePlayerHitBuffer;
            }
            
            if (_dmgStruct._isCriticalHit) {
                _statusEntityGUI.Target_Display_FloatingNumber(netIdentity, FloatTextColor.CRITICAL, _dmgStruct._damageValue);
            } else {
                _statusEntityGUI.Target_Display_FloatingNumber(netIdentity, FloatTextColor.TAKE_DAMAGE, _dmgStruct._damageValue);
            }

            // Health drops by the post-absorption _setDmg, while the player's own floating number
            // shows the raw damage.
            Subtract_health(_setDmg);

            Handle_PlayerKnockback();

            // Cast interrupt handling.
            if (_isPlayer._currentPlayerAction == PlayerAction.CASTING) {
                // A recall cast is always interrupted. Other Standard-control casts with a cast
                // time over 0.12 s lose 0.5 from their cast timer instead.
                if (_pCasting._currentCastSkill) {
                    if (_pCasting._currentCastSkill == _pCasting._recallSkill) {
                        _pCasting.Server_InterruptCast();
                    } else if (_pCasting._currentCastSkill._skillRanks[_pCasting._currentCastRank]._castTime > 0.12f &&
                        SkillControlType.Standard.Equals(_pCasting._currentCastSkill._skillControlType)) {
                        _pCasting._castTimer -= 0.5f;
                    }
                }
            }

            if (_dmgStruct._damageValue != 0) {
                _damageBuffer = 0.235f;
            }

            // The hurt flag makes later hits skip this handler until it is cleared.
            _isPlayer.Network_isHurt = true;

            // Evades hits during i-frames unless the hit ignores them. Below a level difference of
            // 5 the evade is certain and costs 3 stamina; at 5 or more it succeeds 35% of the time
            // and costs 6.
            void CheckIFrame() {
                if (_dmgStruct._ignoreIFrames) {
                    return;
                }

                if (!_isPlayer._inIFrame) {
                    return;
                }

                if (_dmgStruct._levelDifference < 5) {
                    Change_Stamina(_currentStamina - 3);
                    _dmgStruct._damageValue = 0;
                    _isIframeEvade = true;
                } else {
                    float _randEvadeChance = Random.Range(0f, 1f);
                    if (_randEvadeChance <= 0.35f) {
                        Change_Stamina(_currentStamina - 6);
                        _dmgStruct._damageValue = 0;
                        _isIframeEvade = true;
                    }
                }
            }

            // Resolves blocks. A passive shield block is tried first; otherwise an active block
            // applies only while the player is blocking, with a parry when the level difference is
            // below 3, parry chance remains and the hit is not a projectile.
            void CheckBlock() {
                if (_dmgStruct._noBlock) { return; }

                HandleShieldCheck();

                if (_successfulBlock) {
                    return;
                }

                if (!_pCombat._isBlocking) {
                    return;
                }

                int _useModStam = 0;
                _isParry = _dmgStruct._levelDifference < 3 && _pCombat._parryChanceBuffer > 0f && !_dmgStruct._isProjectileCollider;

                // Hits of 50% of max health or more break through: a non-parry block loses a full
                // max stamina worth, which the server's floor turns into zero, and the player is
                // soft-locked and pushed.
                if (_percent >= 50f) {
                    if (!_isParry) {
                        Network_currentStamina = _currentStamina - _pStats._statStruct._maxStamina;
                    }
                    _pMove.Target_LockMovement(MovementLockType.SOFT_LOCK, 0.35f);
                    _pMove.Target_InitJump(42.5f, -35.5f, 90.5f);
                    InitBlock(false);
                } else {
                    // Otherwise a non-parry block costs 7 stamina, or 4 while parry chance
                    // remains, plus 3 on a crit, times _staminaUseOnBlockPercent. With stamina 20,
                    // no parry chance, a crit and a multiplier of 1, it goes to 10, and
                    // _resultStamina carries 10 to the block RPC.
                    if (_dmgStruct._isCriticalHit) {
                        _useModStam = 3;
                    }
                    if (!_isParry) {
                        int _staminaUsed = 7; // Standard block with no shield.
                        if (_pCombat._parryChanceBuffer > 0f) {
                            _staminaUsed = 4; // Using a shield.
                        }
                        _resultStamina = _currentStamina - (int)((_staminaUsed + _useModStam) * _staminaUseOnBlockPercent);
                        Network_currentStamina = _currentStamina - (int)((_staminaUsed + _useModStam) * _staminaUseOnBlockPercent);
                    }
                    InitBlock(false);
                    _pMove.Target_LockMovement(MovementLockType.SOFT_LOCK, 0.35f);
                    _pMove.Target_InitJump(42.5f, -35.5f, 90.5f);
                }

                // Passive shield block, tried only without parry chance, with an equipped shield
                // the current weapon type allows, and while not casting. Hits above the shield's
                // damage threshold are never blocked this way.
                void HandleShieldCheck() {
                    if (_pCombat._parryChanceBuffer > 0f) {
                        return;
                    }

                    if (!_pCombat._equippedShield) {
                        return;
                    }

                    if (!_pCombat._currentScriptableWeaponType._allowShield) {
                        return;
                    }

                    if (_pCasting._currentCastSkill || PlayerAction.CASTING.Equals(_isPlayer._currentPlayerAction)) {
                        return;
                    }

                    // Shield only block
                    float _rand = Random.Range(0f, 1f);
                    int _dmgThreshold = _pCombat._equippedShield._blockDamageThreshold;

                    // Lower level differences reduce the roll, making the block easier: with a
                    // block chance of 0.3 at difference -3, a roll of 0.4 drops to 0.27 and
                    // blocks.
                    if (_dmgStruct._levelDifference <= -4) {
                        _rand -= 0.18f;
                    } else if (_dmgStruct._levelDifference == -3) {
                        _rand -= 0.13f;
                    } else if (_dmgStruct._levelDifference == -2) {
                        _rand -= 0.085f;
                    }

                    if (_dmgStruct._damageValue > _dmgThreshold) {
                        return; // We do not have the shield to complete this block.
                    }

                    // A successful shield block draws the weapon and runs InitBlock as a shield
                    // block, which does not interrupt combat or casting.
                    if (_rand <= _pCombat._equippedShield._blockDamageChance) {
                        _pCombat.Network_currentSheathCondition = WeaponSheatheCondition.TAKEN_OUT;
                        InitBlock(true);
                        _successfulBlock = true;
                    }
                }

                // Shared block outcome: the player turns toward the attacker, a parry is
                // attempted, clients get the block RPC, a 0.3 s hit window opens and the hit is
                // marked as blocked. Non-shield blocks also interrupt combat and any cast.
                void InitBlock(bool _isShieldBlock) {
                    string _blockAnimName = "Block_NoShield_hit";
                    if (_pCombat._equippedShield && _pCombat._currentScriptableWeaponType._allowShield) {
                        _blockAnimName = "Block_Shield_hit";
                    }
                    // The rotation is skipped for hits with no direction and while the player is
                    // being air attacked.
                    if (-_dmgStruct._damageDirection != Vector3.zero && !_pCombat._isAirAttacked) {
                        Target_SetRotation(Quaternion.LookRotation(-_dmgStruct._damageDirection));
                    }
                    // On a server with no local client, the block animation plays there directly,
                    // shattered unless _resultStamina is above zero.
                    if (isServerOnly) {
                        if (_resultStamina > 0) {
                            _pVisual.Local_CrossFadeAnim(_blockAnimName, 0.01f, 3); // Client-side version is called by Rpc_DisplayBlockHitEffect (Server call)
                        } else {
                            _pVisual.Local_CrossFadeAnim("Block_Shattered", 0.01f, 3); // Client-side version is called by Rpc_DisplayBlockHitEffect (Server call)
                        }
                    }
                    // HandleParry runs before the RPC because it can set _isParry, which the RPC
                    // sends to clients.
                    HandleParry();
                    Rpc_DisplayBlockHitEffect(netIdentity, _resultStamina, _isParry, _dmgStruct._colliderHitPoint);
                    _damageBuffer = 0.3f;
                    if (!_isShieldBlock) {
                        _pCombat.Server_InterruptCombat(false);
                        if (_pCasting._currentCastSkill || _pCasting._isCasting) {
                            _pCasting.Server_InterruptCast();
                        }
                    }
                    _successfulBlock = true;

                    // Applies the parry to the attacker. It needs an attacker object and remaining
                    // parry chance, and a projectile hit only empties the parry chance. A creep or
                    // player attacker that qualifies is staggered and _isParry becomes true, even
                    // when the earlier parry test failed on level difference.
                    void HandleParry() {
                        if (!_dmgStruct._netObj) {
                            return;
                        }

                        if (_dmgStruct._isProjectileCollider) {
                            _pCombat._parryChanceBuffer = 0f;
                            return;
                        }

                        if (_pCombat._parryChanceBuffer <= 0f) {
                            return;
                        }

                        // Parried a Creep
                        if (_dmgStruct._netObj.GetComponent<Creep>()) {

                            // Parryable ACTIVE creeps with a behavior play Hurt_Heavy and get a
                            // parry stun.
                            Creep _c = _dmgStruct._netObj.GetComponent<Creep>();
                            CreepBehavior _cb = _c._creepBehavior;

                            // Make sure creep can be parried.
                            if (!_c._scriptCreep._canParry) {
                                return;
                            }

                            if (CreepCondition.ACTIVE.Equals(_c._currentCreepCondition) && _cb) {

                                _c.Rpc_CrossFadeAnim("Hurt_Heavy", 0f, 2);
                                _c.Rpc_CrossFadeAnim("Empty", 0f, 1);

                                // The stun is the base minus 0, 0.1, 0.2, 0.4, 0.8, 1.2 or 1.6 as
                                // the difference rises from 0 or less to above 5, then minus the
                                // creep's own modifier: a base of 1.5 at difference 2 with a
                                // modifier of 0.1 gives 1.2.
                                if (_dmgStruct._levelDifference <= 0) {
                                    _c._parryBuffer = _parryBufferApply;
                                } else if (_dmgStruct._levelDifference == 1) {
                                    _c._parryBuffer = _parryBufferApply - 0.1f;
                                } else if (_dmgStruct._levelDifference == 2) {
                                    _c._parryBuffer = _parryBufferApply - 0.2f;
                                } else if (_dmgStruct._levelDifference == 3) {
                                    _c._parryBuffer = _parryBufferApply - 0.4f;
                                } else if (_dmgStruct._levelDifference == 4) {
                                    _c._parryBuffer = _parryBufferApply - 0.8f;
                                } else if (_dmgStruct._levelDifference == 5) {
                                    _c._parryBuffer = _parryBufferApply - 1.2f;
                                } else if (_dmgStruct._levelDifference > 5) {
                                    _c._parryBuffer = _parryBufferApply - 1.6f;
                                }

                                _c._parryBuffer -= _c._scriptCreep._parryStunMod;

                                _isParry = true;
                            }
                        }

                        // Parried a player.
                        if (_dmgStruct._netObj && _dmgStruct._netObj.GetComponent<Player>()) {
                            // An ACTIVE player attacker is soft-locked, pushed and shown the
                            // shattered block animation.
                            Player _pl = _dmgStruct._netObj.GetComponent<Player>();
                            PlayerVisual _visual = _pl.GetComponent<PlayerVisual>();
                            PlayerMove _move = _pl.GetComponent<PlayerMove>();

                            if (PlayerCondition.ACTIVE.Equals(_pl._currentPlayerCondition)) {
                                _move.Target_LockMovement(MovementLockType.SOFT_LOCK, 0.35f);
                                _move.Target_InitJump(42.5f, -35.5f, 90.5f);
                                _visual.Send_CrossFadeAnim("Block_Shattered", 0.01f, 3, LatencyCheck.IGNORE_LATENCY);
                                _isParry = true;
                            }
                        }
                    }
                }
            }

            // Scales the hit's force by the damage percentage band and the weight, clamps it to
            // 0–64.65, then plays a small or big reaction. Band edges are inclusive on both sides
            // and checked in order, so exactly 10 uses the first band and exactly 20 the second; a
            // negative percentage matches no band and keeps the raw force.
            void Handle_PlayerKnockback() {
                if (_immuneToKnockback) {
                    return;
                }

                float _force = _dmgStruct._appliedForce;

                if (_percent <= 10f && _percent >= 0f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.085f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 0.35f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 0.65f;
                            break;
                    }
                }
                else if (_percent <= 20f && _percent >= 10f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.25f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 0.65f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 1.35f;
                            break;
                    }
                }
                else if (_percent <= 30f && _percent >= 20f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.45f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 1.35f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 1.95f;
                            break;
                    }
                }
                else if (_percent <= 40f && _percent >= 30f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.65f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 1.85f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 2.75f;
                            break;
                    }
                }
                else if (_percent <= 50f && _percent >= 40f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 0.95f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 2.35f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 3.45f;
                            break;
                    }
                }
                else if (_percent >= 50f) {
                    switch (_dmgStruct._damageWeight) {
                        case DamageWeight.LIGHT:
                            _force *= 1.45f;
                            break;
                        case DamageWeight.MEDIUM:
                            _force *= 2.95f;
                            break;
                        case DamageWeight.HEAVY:
                            _force *= 4.75f;
                            break;
                    }
                }

                // Clamp to prevent unrealistic forces.
                float _clmpMod = Mathf.Clamp(_force, 0f, 64.65f);

                // Perform pain response
                if (_clmpMod < 45.65f) {
                    // Below 45.65 the reaction is small: a heavy hit of force 20 at 25% gives 20 ×
                    // 1.95 = 39. At 45% the same hit gives 69, which is clamped to 64.65 and takes
                    // the big branch.
                    _pVisual.IncludeRpc_Crossfade("hurt_small", 0f, 1);
                    _isPlayer._currentHurtBuffer = 0.165f;
                    PerformKnockback(_clmpMod);
                } else {
                    // A big reaction spins the model, holds rotation, sets a longer hurt buffer,
                    // bounces the player and interrupts combat and any active cast.
                    _pVisual.IncludeRpc_Crossfade("hurt_big", 0f, 1);
                    _pVisual.Rpc_RandomSpinPlayerModel(95.9f);
                    _pVisual.Rpc_PreventRotationLerp(0.65f);
                    _isPlayer._currentHurtBuffer = 0.465f;
                    PerformKnockback(_clmpMod);

                    // Server ONLY.
                    _pMove.Target_SetBounceParams(Random.Range(13.5f, 23.69f), Random.Range(-12.65f, -20.45f), 30.15f);

                    // Does a target specific, popup "bounce" off the ground with heavy knockback.
                    _pMove.Target_LockMovement(MovementLockType.SOFTLOCK_BOUNCE, 0.025f);
                    _pCombat.Server_InterruptCombat(true);

                    if (_pCasting._isCasting) {
                        _pCasting.Server_InterruptCast();
                    }
                }

                // Small forces are ignored while the player is being air attacked. Otherwise the
                // player turns toward the attacker and is launched with a backward push randomly
                // up to 9.5 stronger than the forward value.
                void PerformKnockback(float _clmp) {
                    if (_pCombat._isAirAttacked && _clmp < 45.65f) {
                        return;
                    }

                    // Handle force applied to player controller.

                    if (_dmgStruct._damageDirection != Vector3.zero) {
                        Target_SetRotation(Quaternion.LookRotation(-_dmgStruct._damageDirection));
                    }

                    if (_clmp != 0f) {
                        _pMove.Target_InitJump(_clmp, -_clmp - Random.Range(0f, 9.5f), 45.5f);
                    }
                }
            }
        }

        // Rolls each condition slot of the hit and then strips conditions that cancel on hit. It
        // needs a non-empty slot array and either positive damage or forced application, and it
        // stops rolling once the hit was blocked or absorbed.
        void Handle_ScriptableConditionOnHit() {

            // Must have something to apply.
            if (_dmgStruct._conditionSlots == null) {
                return;
            }

            if (_dmgStruct._damageValue <= 0 && !_dmgStruct._forceConditionApply) {
                return;
            }

            if (_dmgStruct._conditionSlots.Length == 0) {
                return;
            }

            for (int i = 0; i < _dmgStruct._conditionSlots.Length; i++) {
                if (_successfulBlock) {
                    break;
                }

                float _randomChance = Random.Range(0f, 1f);

                // The roll is 0–1 before a level-difference penalty. At -1 it already becomes
                // -1.25 to -0.25, so at -1 or lower every slot with a chance of zero or more
                // applies; above -1 the plain roll is compared.
                if (_dmgStruct._levelDifference <= -4) {
                    _randomChance -= 12.25f;
                } else if (_dmgStruct._levelDifference == -3) {
                    _randomChance -= 9.25f;
                } else if (_dmgStruct._levelDifference == -2) {
                    _randomChance -= 3.25f;
                } else if (_dmgStruct._levelDifference == -1) {
                    _randomChance -= 1.25f;
                }

                if (_randomChance > _dmgStruct._conditionSlots[i]._chance) {
                    continue;
                }
                // The attacker is stored before applying, so that On_ConditionAdd, reached through
                // the synced list, can copy the attacker's stats.
                if (_dmgStruct._netObj) { _foundConditionSenderID = _dmgStruct._netObj; }

                _dmgStruct._conditionSlots[i]._scriptableCondition.Apply_ConditionToEntity(this);
            }

            if (_appliedConditions.Count <= 0 || !(_syncConditions.Count > 0)) { return; }

            // Index-paired removal as in Init_OnAttackCallback: removing from the synced list
            // removes the matching local entry, so _i-- rechecks the shifted slot.
            for (int _i = 0; _i < _appliedConditions.Count; _i++) {
                ConditionData _conData = _appliedConditions[_i];
                if (_conData._scriptableCondition._cancelOnHit) {
                    _syncConditions.RemoveAt(_i);
                    _i--;
                }
            }
        }
    }

    /// CONDITION HANDLING METHODS.

    void Handle_ConditionEffect(int i, ConditionData _conDat) {
        // Per-frame tick for one condition. On a dead entity, a condition that does not affect the
        // dead fires its effect once more and is removed by the server. Otherwise the condition
        // updates, may be cancelled by attacking, loses duration and repeats its effect on a
        // timer.
        if (_currentHealth <= 0 && !_conDat._scriptableCondition._affectDeadEntities) {
            _conDat._scriptableCondition.Init_ConditionEffect(this, _conDat._statStruct);
            if (isServer) {
                _syncConditions.RemoveAt(i);
            }
        } else {
            _conDat._scriptableCondition.Update_ConditionEffect(this, _conDat);

            if (_conDat._scriptableCondition._cancelOnAttack) { // If the server sees this player attacking, remove this condition!
                if (_isPlayer) {
                    // On the server, any enabled melee hitbox counts as an attack; each enabled
                    // one calls Init_OnAttackCallback, so several can fire in one frame.
                    PlayerCombat _pCombat = _isPlayer.GetComponent<PlayerCombat>();
                    if (isServer) {
                        if (_pCombat._meleeHitBox.enabled) {
                            Init_OnAttackCallback();
                        }
                        if (_pCombat._meleeChargeHitBox.enabled) {
                            Init_OnAttackCallback();
                        }
                        if (_pCombat._meleeJumpHitBox.enabled) {
                            Init_OnAttackCallback();
                        }
                        if (_pCombat._meleeJumpLandHitBox.enabled) {
                            Init_OnAttackCallback();
                        }
                    }
                }
            }

            // Duration counts down only for players who are not buffering and for creeps;
            // permanent conditions never expire. Clients keep the entry until the server's removal
            // arrives.
            if (!_conDat._scriptableCondition._isPermanent) {
                if (_conDat._currentDuration > 0f) {
                    if (_isPlayer && !_isPlayer._bufferingStatus) {
                        _conDat._currentDuration -= Time.deltaTime;
                    }

                    if (_isCreep) {
                        // Matching dampen slots take extra time off each frame: a dampen of 0.5
                        // makes the condition run out 1.5 times faster, and two matching slots
                        // stack.
                        for (int _j = 0; _j < _isCreep._scriptCreep._conditionDampenSlots.Length; _j++)
                            if (_isCreep._scriptCreep._conditionDampenSlots[_j].conditionType == _conDat._scriptableCondition._conditionType) {
                                _conDat._currentDuration -= _isCreep._scriptCreep._conditionDampenSlots[_j]._timeDampen * Time.deltaTime; // Apply condition dampeners for creeps, effecting how long they last.
                            }
                        _conDat._currentDuration -= Time.deltaTime;
                    }
                }
                // Only the server removes expired conditions; clients may see the duration at or
                // below zero until then.
                if (_conDat._currentDuration <= 0f && isServer) {
                    _syncConditions.RemoveAt(i);
                }
            }

            // The repeat timer advances under the same rule as duration, players not buffering and
            // creeps.
            if (_conDat._currentRepeatRate < _conDat._scriptableCondition._repeatRate) {
                if (_isPlayer && !_isPlayer._bufferingStatus) {
                    _conDat._currentRepeatRate += Time.deltaTime;
                }

                if (_isCreep) {
                    _conDat._currentRepeatRate += Time.deltaTime;
                }
            }

            // With a repeat rate of 1.0, Init_ConditionEffect fires about once per second; a rate
            // of zero or less never repeats.
            if (_conDat._scriptableCondition._repeatRate > 0f) {
                if (_conDat._currentRepeatRate >= _conDat._scriptableCondition._repeatRate) {
                    _conDat._scriptableCondition.Init_ConditionEffect(this, _conDat._statStruct);
                    _conDat._currentRepeatRate = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Takes a pooled copy of the condition's effect object, attaches it at this entity's origin,
    /// links its ConditionObject back here and matches scale. Conditions without an effect object
    /// get none.
    /// </summary>
    void On_GenerateConditionObject(ref ConditionData _conData) {
        if (!_conData._scriptableCondition._conditionObject) { return; }

        _conData._conditionEffectObject = PoolManager._current.GenerateObject(_conData._scriptableCondition._conditionObject, string.Empty);
        _conData._conditionEffectObject.transform.SetParent(transform);
        _conData._conditionEffectObject.transform.localPosition = Vector3.zero;
        ConditionObject _cond = _conData._conditionEffectObject.GetComponent<ConditionObject>();
        _cond._statusEntity = this;

        // Creeps use their model's local scale because the root transform may differ from the
        // visible body.
        if (_isCreep) {
            _conData._conditionEffectObject.transform.localScale = _isCreep._creepObject.transform.localScale;
        } else {
            _conData._conditionEffectObject.transform.localScale = transform.localScale;
        }
    }

    /// <summary>
    /// Re-application refills the duration. An existing effect object is restarted by toggling it
    /// off and on, then re-attached at the origin.
    /// </summary>
    void On_ResetConditionOnObject(ref int _index) {
        _appliedConditions[_index]._currentDuration = _appliedConditions[_index]._scriptableCondition._duration;

        if (!_appliedConditions[_index]._conditionEffectObject) { return; }

        if (_appliedConditions[_index]._conditionEffectObject) {
            _appliedConditions[_index]._conditionEffectObject.SetActive(false);
            _appliedConditions[_index]._conditionEffectObject.SetActive(true);
            _appliedConditions[_index]._conditionEffectObject.transform.SetParent(transform);
            _appliedConditions[_index]._conditionEffectObject.transform.localPosition = Vector3.zero;
        } else {
            if (!_appliedConditions[_index]._scriptableCondition._conditionObject) { return; }

            _appliedConditions[_index]._conditionEffectObject =
            PoolManager._current.GenerateObject(_appliedConditions[_index]._scriptableCondition._conditionObject, string.Empty);

            _appliedConditions[_index]._conditionEffectObject.transform.SetParent(transform);
            _appliedConditions[_index]._conditionEffectObject.transform.localPosition = Vector3.zero;
            ConditionObject _cond = _appliedConditions[_index]._conditionEffectObject.GetComponent<ConditionObject>();
            _cond._statusEntity = this;

            if (_isCreep) {
                _appliedConditions[_index]._conditionEffectObject.transform.localScale = _isCreep._creepObject.transform.localScale;
            } else {
                _appliedConditions[_index]._conditionEffectObject.transform.localScale = transform.localScale;
            }
        }
    }

    /// <summary>
    /// Spawns the condition's end object at this entity, linked and scaled the same way as the
    /// effect object; conditions without one spawn nothing.
    /// </summary>
    void On_ReturnConditionObject(ref int _index) {

        if (!_appliedConditions[_index]._scriptableCondition._endConditionObject) { return; }

        GameObject _go = PoolManager._current.GenerateObject(_appliedConditions[_index]._scriptableCondition._endConditionObject, string.Empty);
        _go.transform.SetParent(transform);
        _go.transform.localPosition = Vector3.zero;
        ConditionObject _cond = _go.GetComponent<ConditionObject>();
        _cond._statusEntity = this;

        if (_isCreep) {
            _go.transform.localScale = _isCreep._creepObject.transform.localScale;
        } else {
            _go.transform.localScale = transform.localScale;
        }
    }

    /// <summary>
    /// Removes the condition's UI entry on the local player's object, using the same index as the
    /// applied list, then returns the effect object to the pool and deactivates it.
    /// </summary>
    void On_RemoveConditionObject(ref int _index, ref bool _checkIfLocalPlayer) {
        if (_checkIfLocalPlayer && _appliedConditions[_index]._scriptableCondition._displayConditionOnUI) {
            Destroy(InGameUI._current._conditionDataEntries[_index].gameObject);
            InGameUI._current._conditionDataEntries.RemoveAt(_index);
        }

        if (_appliedConditions[_index]._conditionEffectObject) {
            PoolManager._current.Init_ReturnObjectToContainer(_appliedConditions[_index]._conditionEffectObject);
            _appliedConditions[_index]._conditionEffectObject.SetActive(false);
        }
    }

    #region Weaver
    /// <summary>
    /// Write paths for the synced fields. Each passes its own dirty bit (1, 2, 4, 8, 16) to
    /// Mirror's sync-var setter, and only health passes a hook. Assigning the raw fields directly
    /// skips both the dirty flag and the hook.
    /// </summary>
    public int Network_currentHealth { get => _currentHealth; set => GeneratedSyncVarSetter(value, ref _currentHealth, 1UL, OnHealthChange); }
    public int Network_currentMana { get => _currentMana; set => GeneratedSyncVarSetter(value, ref _currentMana, 2UL, null); }
    public int Network_currentStamina { get => _currentStamina; set => GeneratedSyncVarSetter(value, ref _currentStamina, 4UL, null); }
    public float Network_damageAbsorbtion { get => _damageAbsorbtion; set => GeneratedSyncVarSetter(value, ref _damageAbsorbtion, 8UL, null); }
    public float Network_generalHitBuffer { get => _generalHitBuffer; set => GeneratedSyncVarSetter(value, ref _generalHitBuffer, 16UL, null); }
    #endregion
}
