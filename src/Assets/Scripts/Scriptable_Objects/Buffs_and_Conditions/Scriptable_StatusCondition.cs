/*
 * Describes a timed status condition as an editor-created asset and applies it to a StatusEntity,
 * which may be a player, a creep or both. Init_ConditionEffect runs the one-off start effects: an
 * instant health and mana change scaled by the target's max stats and the caster's power, an
 * optional currency drop from a creep, server-side stat bonuses, absorption, a movement-speed
 * change and visual tinting. Update_ConditionEffect reapplies per-tick effects such as control
 * locks, hiding and cost skipping, and ends absorption conditions once the shield runs out.
 * End_ConditionEffect subtracts the same amounts Init added, so the asset's fields must not change
 * while any instance is active.
 */
using UnityEngine;
using Mirror;

[CreateAssetMenu(fileName = "statusCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Status Condition", order = 0)]
public class ScriptableStatusCondition : ScriptableCondition
{
    [Header("Status Condition")]
    public StatStruct _statStruct;
    [Header("Movement")]
    [Range(-1f, 1f)]
    public float _movSpeedPercentChange;
    public float _changeGravityMultiplier;
    /// <summary>
    /// When false, init skips the stat struct addition if the target already lists this asset among
    /// its applied conditions.
    /// </summary>
    public bool _stackStatStructApplication = false;
    [Space]
    public int _applyHealth = 0;
    public int _applyMana = 0;
    public int _applyStamina = 0;
    /// <summary>
    /// Fraction of the target's max health, truncated toward zero; for example 250 max health at
    /// 0.1 gives 25.
    /// </summary>
    public float _applyHealthPercent = 0f;
    public float _applyManaPercent = 0f;
    [Space]
    public int _endApplyHealth = 0;
    public int _endApplyMana = 0;
    public int _endApplyStamina = 0;
    [Space]
    [Range(0f, 3f)]
    public float _attackPowerMod = 0f;
    [Range(0f, 3f)]
    public float _magicPowerMod = 0f;
    [Range(0f, 3f)]
    public float _rangePowerMod = 0f;
    [Space]
    public bool _replenishAll = false;
    public bool _siphonHealth = false;

    [Header("Status Entity Misc")]
    public int _damageAbsorbtionAmount = 0;
    public bool _knockbackImmunity = false;
    public bool _hideEntity = false;

    [Header("Casting Conditions")]
    public float _castTimerMod = 0f;
    public bool _ignoreSkillCost = false;

    [Header("Control Lock Buffers")]
    public float _moveControlLockBuffer = 0f;
    public float _combatControlLockBuffer = 0f;
    public float _castControlLockBuffer = 0f;

    [Header("Drop Item Condition")]
    [Range(0, 1f)]
    public float _chanceToDropCurrency = 0f;
    [Range(0, 1f)]
    public float _currencyPercentage = .6f;
    /// <summary>
    /// Upper bound of the random currency amount; the integer Random.Range excludes its maximum, so
    /// 5 gives 1 to 5, and 0 disables dropping.
    /// </summary>
    public int _currencyDropRate = 0;

    [Header("Animation")]
    public string _animTag = string.Empty;
    public int _animlayer = 0;
    [Range(0f, 2f)]
    public float _atkSpeedChange = 1f;

    public bool _freezeGravity = false;

    // Overridable Functions.

    public override void OnValidate()
    {
        // Checked in order, so if several mods are set, the first positive one zeroes the others
        // and the later checks then see zeros.
        base.OnValidate();

        if (_attackPowerMod > 0)
        {
            _magicPowerMod = 0;
            _rangePowerMod = 0;
        }

        if (_magicPowerMod > 0)
        {
            _attackPowerMod = 0;
            _rangePowerMod = 0;
        }

        if (_rangePowerMod > 0)
        {
            _attackPowerMod = 0;
            _magicPowerMod = 0;
        }
    }

    public override void Init_ConditionEffect(StatusEntity _targetEntity, StatStruct _parentStatStruct)
    {
        // Only apply this condition when the target's KO state matches whether this condition affects dead entities.
        if (_targetEntity._currentHealth > 0 && !_affectDeadEntities || _targetEntity._currentHealth <= 0 && _affectDeadEntities)
        {
            // Knockback Immunity
            if (_knockbackImmunity)
            {
                // Cleared again at end regardless of any other source of immunity.
                _targetEntity._immuneToKnockback = true;
            }

            // Replenish All.
            if (_replenishAll)
            {
                _targetEntity.Replenish_All();
            }

            if (_animTag != string.Empty)
            {
                if (_targetEntity._isPlayer)
                {
                    // Players use the local cross-fade and creeps use the server one; an entity
                    // flagged as both gets both calls.
                    _targetEntity._isPlayer._pVisual.Local_CrossFadeAnim(_animTag, 0f, _animlayer);
                }

                if (_targetEntity._isCreep)
                {
                    _targetEntity._isCreep.Server_CrossFadeAnim(_animTag, 0f, _animlayer);
                }
            }

            #region Stat Struct Calculations
            // _myValue accumulates the signed health change and _manaValue the mana change; both
            // start at zero, so an entity that is neither player nor creep gets only the flat
            // amounts.
            int _myValue = 0;
            int _manaValue = 0;
            // First check if target has a player component, then get playerstats update it.
            if (_targetEntity._isPlayer)
            {
                PlayerCasting _playerCast = _targetEntity._isPlayer.GetComponent<PlayerCasting>();
                PlayerStats _playerStats = _targetEntity._isPlayer.GetComponent<PlayerStats>();

                // Reversed in End_ConditionEffect, so the additive total stays balanced across
                // overlapping conditions.
                _playerCast._castTimerMod += _castTimerMod;

                _myValue = (int)(_playerStats._statStruct._maxHealth * _applyHealthPercent);
                _manaValue = (int)(_playerStats._statStruct._maxMana * _applyManaPercent);
            }

            // if the target is a creep then i need to update those stats as well.
            if (_targetEntity._isCreep)
            {
                // Runs after the player block, so a creep's own max stats win if the entity is
                // flagged as both.
                _myValue = (int)(_targetEntity._isCreep._statStruct._maxHealth * _applyHealthPercent);
                _manaValue = (int)(_targetEntity._isCreep._statStruct._maxMana * _applyManaPercent);

                // See if creep needs to drop some gold.
                if (!_targetEntity._isCreep._isCreepMugged)
                {
                    // Marking the creep as mugged after a successful roll stops later applications
                    // of any mugging condition from dropping currency again.
                    if (_currencyDropRate > 0)
                    {
                        ItemDropEntity _itemDrop = _targetEntity._isCreep.GetComponent<ItemDropEntity>();
                        float _chance = Random.Range(0f, 1.01f);

                        if (_chance <= _chanceToDropCurrency)
                        {
                            _itemDrop.Client_DropCurrency(Random.Range(1, _currencyDropRate + 1), _currencyPercentage);
                            _targetEntity._isCreep._isCreepMugged = true;
                        }
                    }
                }
            }

            // Apply Health. Positive means Heal. - means do damage.
            _myValue += _applyHealth;

            // Power scaling takes the sign of the health settings; for example _applyHealth -10
            // with attack power 40 and mod 0.5 gives -10 + 20 * -1 = -30.
            int _classMod = 1;
            if (_applyHealth < 0 || _applyHealthPercent < 0f) _classMod = -1;

            if (_attackPowerMod > 0f)
            {
                _myValue += (int)(_parentStatStruct._attackPower * _attackPowerMod) * _classMod;
            }
            
            if (_magicPowerMod > 0f)
            {
                _myValue += (int)(_parentStatStruct._magicPower * _magicPowerMod) * _classMod;
            }
            
            if (_rangePowerMod > 0f)
            {
                _myValue += (int)(_parentStatStruct._rangePower * _rangePowerMod) * _classMod;
            }

            // Negative because we are adding to the application value after its already been applied.
            if (_myValue > 0 && _applyHealth < 0)
            {
                _myValue *= _classMod;
            }

            // if _myValue is at zero, but the status condition IS suppose to alter health then we makie this value 1.
            if (_myValue == 0)
            {
                if (_applyHealthPercent > 0f || _applyHealth > 0)
                {
                    _myValue = 1;
                } else if (_applyHealthPercent < 0f || _applyHealth < 0)
                {
                    _myValue = -1; 
                }
            }

            // Add all of the bonus to stat.
            if (_myValue > 0)
            {
                _targetEntity.Add_Health(_myValue);
            }
            else
            {
                // The in-place negation turns the value into a positive magnitude, and that same
                // positive number is passed to ScriptCondition_Callback.
                _targetEntity.Subtract_health(_myValue *= -1);
                _targetEntity.ScriptCondition_Callback(this, _myValue);
            }

            // Mana is added straight into the synced field; no clamp to max mana happens here.
            _targetEntity.Network_currentMana = _targetEntity._currentMana + _manaValue;
            _targetEntity.Network_damageAbsorbtion = _targetEntity._damageAbsorbtion + _damageAbsorbtionAmount;

            // Stat bonuses are applied only on the server and may be skipped by the stacking check
            // inside.
            StatStruct_InitConditionCallback(ref _targetEntity);

            #endregion

            #region Control Lock Callbacks

            // Applies the movement-speed change for players and creeps; End_ConditionEffect
            // removes it through Control_Lock_End_Callback.
            Control_Lock_On(ref _targetEntity);

            #endregion

            // Status Condition Visuals and tinting.

            #region Modify Target's Visual Stats
            if (_tintEntityOnEffect)
            {
                // Tinting and shine affect only players that have a race model; creeps are never
                // tinted here.
                if (_targetEntity._isPlayer)
                {
                    PlayerVisual _pVisual = _targetEntity.GetComponent<PlayerVisual>();
                    if (_pVisual._playerRaceModel) _pVisual._raceModelRenderMod.Tint_Shader(_effectTint);
                }
            }

            if (_shineEntityOnEffect)
            {
                if (_targetEntity._isPlayer)
                {
                    PlayerVisual _pVisual = _targetEntity.GetComponent<PlayerVisual>();
                    if (_pVisual._playerRaceModel)
                    {
                        _pVisual._raceModelRenderMod.Shine_Shader(_effectShine, _shineIntensity);
                        _pVisual._raceModelRenderMod.Enable_RefreshShader();
                    }
                }
            }
            #endregion
        }
    }

    public override void Update_ConditionEffect(StatusEntity _targetEntity, ConditionData _conDat)
    {
        // Runs every tick: absorption exhaustion on the server, then player flags and locks, then
        // creep freezing and attack speed.
        StatusEntityCondition_Update(ref _targetEntity);
        Player_Condition_Update(ref _targetEntity);
        CreepCondition_Update(ref _targetEntity);
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        #region Visual Callbacks

        // Return back to idle stance.
        if (_animTag != string.Empty)
        {
            // Only players are returned to "Empty"; a creep's animation is left as it is.
            if (_targetEntity._isPlayer) _targetEntity.GetComponent<PlayerVisual>().Local_CrossFadeAnim("Empty", 0f, _animlayer);
        }

        #endregion

        #region Stat Struct Callbacks
        // Removes the stat bonuses before the alive check, so a lowered max health is already in
        // effect when the end health is applied.
        StatStruct_EndConditionCallback(ref _targetEntity);

        _targetEntity.Network_damageAbsorbtion = _targetEntity._damageAbsorbtion - _damageAbsorbtionAmount;

        #endregion

        if (_knockbackImmunity)
        {
            _targetEntity._immuneToKnockback = false;
        }

        bool _isAlive = _targetEntity._currentHealth > 0;

        // Apply Re-Stats upon completion of status condition.
        if (_isAlive)
        {
            // A zero value falls to the else branch and calls Subtract_health(0).
            if (_endApplyHealth > 0)
            {
                _targetEntity.Add_Health(_endApplyHealth);
            } else
            {
                _targetEntity.Subtract_health(-_endApplyHealth);
            }
            _targetEntity.Network_currentMana = _targetEntity._currentMana + _endApplyMana;
        }

        #region Control Lock Callbacks
        Control_Lock_End_Callback(ref _targetEntity);
        #endregion

        #region Conditional Callbacks

        // Current bugfix for shield spell
        if (_targetEntity._isPlayer)
        {
            // These player resets run for every status condition, whichever flags it set, so
            // ending one condition also clears hiding and cost skipping set by others.
            PlayerCasting _cast = _targetEntity._isPlayer.GetComponent<PlayerCasting>();
            PlayerVisual _pVisual = _targetEntity._isPlayer.GetComponent<PlayerVisual>();

            _cast._castTimerMod -= _castTimerMod;
            _pVisual.Network_forceHidden = false;
            _cast._ignoreCost = false;
        }

        #endregion
    }

    // Status Condition Functions.

    // StatStruct Functions.

    #region StatStruct Functions

    void StatStruct_InitConditionCallback(ref StatusEntity _targetEntity)
    {
        // Stat changes are authoritative on the server only; clients receive them through the
        // synced struct assignments below.
        if (!_targetEntity.isServer) return;

        // Make sure this doesnt stack multiple times this effect.
        if (!_stackStatStructApplication)
        {
            // Check if this entity already has this status condition applied.
            for (int i = 0; i < _targetEntity._appliedConditions.Count; i++)
            {
                // Compares asset references, so any applied instance of this same asset counts as
                // a duplicate.
                if (_targetEntity._appliedConditions[i]._scriptableCondition == this)
                {
                    return;
                }
            }
        }

        // Update Player / Creep Stat Values.
        if (_targetEntity._isPlayer)
        {
            // Each line adds into the player's _bonusStatStruct in place and copies the running
            // total into _myStats; the _intValue and _floatValue assignments do not affect the
            // result.
            PlayerStats _pStats = _targetEntity.GetComponent<PlayerStats>();
            StatStruct _myStats = default(StatStruct);
            int _intValue;
            float _floatValue;

            _myStats._maxHealth = (_intValue = _pStats._bonusStatStruct._maxHealth += _statStruct._maxHealth);
            _myStats._maxMana = (_intValue = _pStats._bonusStatStruct._maxMana += _statStruct._maxMana);
            _myStats._maxStamina = (_intValue = _pStats._bonusStatStruct._maxStamina += _statStruct._maxStamina);

            _myStats._attackPower = (_intValue = _pStats._bonusStatStruct._attackPower += _statStruct._attackPower);
            _myStats._magicPower = (_intValue = _pStats._bonusStatStruct._magicPower += _statStruct._magicPower);
            _myStats._defense = (_intValue = _pStats._bonusStatStruct._defense += _statStruct._defense);
            _myStats._magicDefense = (_intValue = _pStats._bonusStatStruct._magicDefense += _statStruct._magicDefense);

            _myStats._criticalRate = (_floatValue = _pStats._bonusStatStruct._criticalRate += _statStruct._criticalRate);
            _myStats._magicCriticalRate = (_floatValue = _pStats._bonusStatStruct._magicCriticalRate += _statStruct._magicCriticalRate);
            _myStats._evasion = (_floatValue = _pStats._bonusStatStruct._evasion += _statStruct._evasion);

            // Experience is granted once at init and is not taken back at end.
            if (_statStruct._experience > 0)
            {
                _pStats.Network_currentExp = _pStats._currentExp + _statStruct._experience;
            }

            // _myStats starts from default, so only the ten fields accumulated above carry values
            // in the struct assigned to the synced property.
            _pStats.Network_bonusStatStruct = _myStats;
            _pStats.Apply_StatCalculations();

            // Display to the player how much damage was taken.
            if (_applyHealth < 0)
            {
                // Shows only the flat part of the damage; for example _applyHealth -15 displays
                // 15, regardless of percent or power scaling.
                _targetEntity._statusEntityGUI.Target_Display_FloatingNumber(_targetEntity.netIdentity, FloatTextColor.TAKE_DAMAGE, _applyHealth * -1);
            }
        }

        if (_targetEntity._isCreep)
        {
            StatStruct _myStats = default(StatStruct);
            int _intValue;
            float _floatValue;

            // Creeps have no separate bonus struct, so their base _statStruct is changed directly
            // and restored at end by the inverse additions.
            _myStats._maxHealth = (_intValue = _targetEntity._isCreep._statStruct._maxHealth += _statStruct._maxHealth);
            _myStats._maxMana = (_intValue = _targetEntity._isCreep._statStruct._maxMana += _statStruct._maxMana);
            _myStats._maxStamina = (_intValue = _targetEntity._isCreep._statStruct._maxStamina += _statStruct._maxStamina);

            _myStats._attackPower = (_intValue = _targetEntity._isCreep._statStruct._attackPower += _statStruct._attackPower);
            _myStats._magicPower = (_intValue = _targetEntity._isCreep._statStruct._magicPower += _statStruct._magicPower);
            _myStats._defense = (_intValue = _targetEntity._isCreep._statStruct._defense += _statStruct._defense);
            _myStats._magicDefense = (_intValue = _targetEntity._isCreep._statStruct._magicDefense += _statStruct._magicDefense);

            _myStats._criticalRate = (_floatValue = _targetEntity._isCreep._statStruct._criticalRate += _statStruct._criticalRate);
            _myStats._magicCriticalRate = (_floatValue = _targetEntity._isCreep._statStruct._magicCriticalRate += _statStruct._magicCriticalRate);
            _myStats._evasion = (_floatValue = _targetEntity._isCreep._statStruct._evasion += _statStruct._evasion);
            // Updates creep and its stats : ; server & clients.

            _targetEntity._isCreep.Network_statStruct = _myStats;
        }
    }

    void StatusEntityCondition_Update(ref StatusEntity _targetEntity)
    {
        // Only the server updates the status entity.
        if (!_targetEntity.isServer) return;

        // Damage absorbtion exhaust.
        if (_damageAbsorbtionAmount > 0)
        {
            // Only conditions that grant absorption watch the pool, and every applied instance of
            // this asset gets zero duration, so stacked copies end together.
            if (_targetEntity._damageAbsorbtion <= 0)
            {
                for (int i = 0; i < _targetEntity._appliedConditions.Count; i++)
                {
                    if (_targetEntity._appliedConditions[i]._scriptableCondition == this)
                    {
                        _targetEntity._appliedConditions[i]._currentDuration = 0;
                    }
                }
            }
        }
    }

    void StatStruct_EndConditionCallback(ref StatusEntity _targetEntity)
    {
        // Mirrors StatStruct_InitConditionCallback with negated amounts; it runs even when init
        // skipped the addition because of the stacking check.
        if (!_targetEntity.isServer) return;

        if (_targetEntity._isPlayer)
        {
            PlayerStats _pStats = _targetEntity.GetComponent<PlayerStats>();
            StatStruct _myStats = default(StatStruct);
            int _intValue;
            float _floatValue;

            _myStats._maxHealth = (_intValue = _pStats._bonusStatStruct._maxHealth += (_statStruct._maxHealth * -1));
            _myStats._maxMana = (_intValue = _pStats._bonusStatStruct._maxMana += (_statStruct._maxMana * -1));
            _myStats._maxStamina = (_intValue = _pStats._bonusStatStruct._maxStamina += (_statStruct._maxStamina * -1));

            _myStats._attackPower = (_intValue = _pStats._bonusStatStruct._attackPower += (_statStruct._attackPower * -1));
            _myStats._magicPower = (_intValue = _pStats._bonusStatStruct._magicPower += (_statStruct._magicPower * -1));
            _myStats._defense = (_intValue = _pStats._bonusStatStruct._defense += (_statStruct._defense * -1));
            _myStats._magicDefense = (_intValue = _pStats._bonusStatStruct._magicDefense += (_statStruct._magicDefense * -1));

            _myStats._criticalRate = (_floatValue = _pStats._bonusStatStruct._criticalRate += (_statStruct._criticalRate * -1));
            _myStats._magicCriticalRate = (_floatValue = _pStats._bonusStatStruct._magicCriticalRate += (_statStruct._magicCriticalRate * -1));
            // Subtracting directly is equivalent to adding the negated value used for the other
            // fields.
            _myStats._evasion = (_floatValue = _pStats._bonusStatStruct._evasion -= _statStruct._evasion);

            _pStats.Network_bonusStatStruct = _myStats;
            _pStats.Apply_StatCalculations();
        }

        if (_targetEntity._isCreep)
        {
            StatStruct _myStats = default(StatStruct);
            int _intValue;
            float _floatValue;

            _myStats._maxHealth = (_intValue = _targetEntity._isCreep._statStruct._maxHealth += (_statStruct._maxHealth * -1));
            _myStats._maxMana = (_intValue = _targetEntity._isCreep._statStruct._maxMana += (_statStruct._maxMana * -1));
            _myStats._maxStamina = (_intValue = _targetEntity._isCreep._statStruct._maxStamina += (_statStruct._maxStamina * -1));

            _myStats._attackPower = (_intValue = _targetEntity._isCreep._statStruct._attackPower += (_statStruct._attackPower * -1));
            _myStats._magicPower = (_intValue = _targetEntity._isCreep._statStruct._magicPower += (_statStruct._magicPower * -1));
            _myStats._defense = (_intValue = _targetEntity._isCreep._statStruct._defense += (_statStruct._defense * -1));
            _myStats._magicDefense = (_intValue = _targetEntity._isCreep._statStruct._magicDefense += (_statStruct._magicDefense * -1));

            _myStats._criticalRate = (_floatValue = _targetEntity._isCreep._statStruct._criticalRate += (_statStruct._criticalRate * -1));
            _myStats._magicCriticalRate = (_floatValue = _targetEntity._isCreep._statStruct._magicCriticalRate += (_statStruct._magicCriticalRate * -1));
            // Same inverse as the player branch, applied to the creep's base struct and then
            // pushed through the synced property.
            _myStats._evasion = (_floatValue = _targetEntity._isCreep._statStruct._evasion -= _statStruct._evasion);
            // Updates creep and its stats : ; server & clients.
            _targetEntity._isCreep.Network_statStruct = _myStats;
        }
    }

    #endregion

    // PlayerCondition Functions.

    #region PlayerCondition Functions
    void Player_Condition_Init_Callback(ref StatusEntity _targetEntity)
    {
        // If our target has a player component on it...
        if (!_targetEntity._isPlayer) return;

        PlayerMove _pMove = _targetEntity.GetComponent<PlayerMove>();
        // The change is relative to the game-wide base speed; for example base 6 with -0.5 gives
        // -3.
        float _val = GameManager._current._statLogics._baseMoveSpeed * _movSpeedPercentChange;

        _pMove.Add_MoveSpeed(_val);
    }

    void Player_Condition_Update(ref StatusEntity _targetEntity)
    {
        if (!_targetEntity._isPlayer) return;

        Player _player = _targetEntity._isPlayer;

        PlayerMove _pMove = _player.GetComponent<PlayerMove>();
        PlayerCombat _pCombat = _player.GetComponent<PlayerCombat>();
        PlayerCasting _pCast = _player.GetComponent<PlayerCasting>();
        PlayerVisual _pVisual = _player.GetComponent<PlayerVisual>();

        // Skill Condition.
        if (_ignoreSkillCost)
        {
            _pCast._ignoreCost = true;
        }

        if (_hideEntity)
        {
            _pVisual.Network_forceHidden = true;
        }

        // If it is the knockout red condition then lock the control manually.
        if (_movSpeedPercentChange <= -1f)
        {
            // A 0.5 buffer is refreshed on every update, so all three player controls stay locked
            // until the condition ends.
            _pMove._lockControlBuffer = 0.5f;
            _pCombat._lockControlBuffer = 0.5f;
            _pCast._lockControlBuffer = 0.5f;
        }

        if (_moveControlLockBuffer > 0f)
        {
            // Explicit buffers are written after the knockout lock, so a configured value above
            // zero overrides the 0.5 default.
            _pMove._lockControlBuffer = _moveControlLockBuffer; ;
        }

        if (_combatControlLockBuffer > 0f)
        {
            _pCombat._lockControlBuffer = _combatControlLockBuffer;
        }

        if (_castControlLockBuffer > 0f)
        {
            _pCast._lockControlBuffer = _castControlLockBuffer;
        }
    }

    void Player_Condition_End_Callback(ref StatusEntity _targetEntity)
    {
        if (!_targetEntity._isPlayer) return;

        PlayerMove _pMove = _targetEntity.GetComponent<PlayerMove>();
        // Recomputes the same amount and removes it; this assumes the global base move speed has
        // not changed since init.
        float _val = GameManager._current._statLogics._baseMoveSpeed * _movSpeedPercentChange;

        _pMove.Add_MoveSpeed(-_val);
    }
    #endregion

    // CreepCondition Functions.
    #region CreepCondition Functions.

    void Creep_Condition_Init_Callback(ref StatusEntity _targetEntity)
    {
        if (!_targetEntity._isCreep) return;

        RaycastPathFinder _pathFind = _targetEntity.GetComponent<RaycastPathFinder>();
        // Creeps scale from their own path finder base speed rather than the global one.
        float _val = _pathFind._baseMovSpeed * _movSpeedPercentChange;

        _pathFind._currentMovSpeed += _val;
    }

    void CreepCondition_Update(ref StatusEntity _targetEntity)
    {
        if (!_targetEntity._isCreep) return;
        
        // The creep check comes first, so non-creeps return before the server check is made.
        if (!_targetEntity.isServer) return;

        Creep _creep = _targetEntity._isCreep;

        if (_movSpeedPercentChange <= -1f)
        {
            // Horizontal velocity is zeroed and vertical velocity is kept, so a frozen creep can
            // still fall.
            _creep._creepRB.velocity = new Vector3(0, _targetEntity._isCreep._creepRB.velocity.y, 0);
            _creep._knockbackBuffer = 0.5f;

            _creep._pathFindCtrl.Network_dontLookAtTarget = true;
            _creep.Network_ignoreAggroedTarget = true;
            // Layer 1 is cross-faded to "Empty" on every update, which stops any attack animation
            // while the creep is frozen.
            _creep._creepAnim.CrossFade("Empty", 0f, 1);

            _creep._creepPushCollider.enabled = false;
        }

        if (_atkSpeedChange < 1f)
        {
            // Only slowdowns are written; values of 1 or more leave the animator's attack speed
            // unchanged.
            _creep._creepAnim.SetFloat("AtkSpeed", _atkSpeedChange);
        }
    }

    void Creep_Condition_End_Callback(ref StatusEntity _targetEntity)
    {
        if (!_targetEntity._isCreep) return;

        RaycastPathFinder _pathFind = _targetEntity.GetComponent<RaycastPathFinder>();
        float _val = _pathFind._baseMovSpeed * _movSpeedPercentChange;

        _pathFind._currentMovSpeed -= _val;

        // Restores what the knockout update switched off and also re-enables pathing, then resets
        // behavior so the creep acquires targets again.
        if (_movSpeedPercentChange <= -1f)
        {
            _targetEntity._isCreep._pathFindCtrl.Network_dontLookAtTarget = false;
            _targetEntity._isCreep._pathFindCtrl._disablePathing = false;

            _targetEntity._isCreep._creepPushCollider.enabled = true;
            _targetEntity._isCreep.Network_ignoreAggroedTarget = false;
            _targetEntity._isCreep._creepBehavior.Reset_Behavior();
        }

       // Always reset, even for conditions that never changed attack speed.
       _targetEntity._isCreep._creepAnim.SetFloat("AtkSpeed", 1f);
    }
    #endregion

    #region Control Lock Callbacks
    void Control_Lock_On(ref StatusEntity _targetEntity)
    {
        // Despite the region name, this applies only the movement-speed change; the actual lock
        // buffers are set in Player_Condition_Update.
        Player_Condition_Init_Callback(ref _targetEntity);
        Creep_Condition_Init_Callback(ref _targetEntity);
    }

    void Control_Lock_End_Callback(ref StatusEntity _targetEntity)
    {
        // Reverses Control_Lock_On for whichever of the player or creep components the target has.
        Player_Condition_End_Callback(ref _targetEntity);
        Creep_Condition_End_Callback(ref _targetEntity);
    }
    #endregion
}
