/*
 * Drives a boss creep through a server-side action loop. After a one-time intro, Behavior_OnUpdate
 * waits while the boss is idle and then lets Init_GeistLordAction roll which skill coroutine to
 * start. Each coroutine claims _currentAction, plays an animation and waits. It then returns to
 * IDLE and sets _currentActionBuffer, which must count back to exactly zero before the next roll.
 * The public Init_*Execution methods spawn the pooled projectiles and are not called from this
 * class. Reset_Behavior stops every coroutine and restores the shared creep flags, while a
 * teleport at or below half health turns on the linked minion spawners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class CreepBehavior_GeistLord : CreepBehavior
{
    [Header("Geist Lord AI Behavior")]
    [SerializeField] Collider _triggerCollider = null;
    /// <summary>
    /// The running skill. Every skill coroutine exits unless this is IDLE, so only one skill holds
    /// it at a time.
    /// </summary>
    [SerializeField] GeistLordAction _currentAction = GeistLordAction.IDLE;
    /// <summary>
    /// Last skill started. It is never set back to IDLE, so the normal roll can't pick a teleport
    /// again until some other skill has begun.
    /// </summary>
    GeistLordAction _lastAction = GeistLordAction.IDLE;
    /// <summary>
    /// Set once the linked spawners are enabled at or below half health; only Reset_Behavior clears
    /// it.
    /// </summary>
    bool _summonedMinions = false;

    // BEFORE BEGINNING
    bool _beginIntroAnim = false;
    bool _finishedIntroAnim = false;
    /// <summary>
    /// Seconds of continuous idling before each attempt to pick a skill.
    /// </summary>
    [SerializeField] float _timeBeforeNextAction = 1.2f;
    /// <summary>
    /// Lockout set by each coroutine as it returns to IDLE. It counts down in Behavior_OnUpdate and
    /// must be exactly zero before Init_GeistLordAction acts.
    /// </summary>
    float _currentActionBuffer = 0f;
    /// <summary>
    /// Idle time gathered toward _timeBeforeNextAction; zeroed whenever a skill runs or an attempt
    /// is made.
    /// </summary>
    float _nextActionBuffer = 0f;

    // TELEPORT SKILL
    [Space, Range(0f, 1f), SerializeField] float _teleportChance = 0.6f;
    /// <summary>
    /// Chance, rolled in Behavior_OnHurt, that a hit taken while idle starts a teleport.
    /// </summary>
    [Range(0f, 1f), SerializeField] float _teleportChanceOnHurt = 0.6f;
    /// <summary>
    /// Backward impulse applied before a teleport; the dark orb skill reuses it.
    /// </summary>
    [SerializeField] float _backAwayForceBeforeTeleport = 155.5f;
    [SerializeField] float _timeBeforeTeleport = 3.5f;
    /// <summary>
    /// Floor and ceiling of the random wait after arriving, before the boss is targetable again.
    /// </summary>
    [SerializeField] float _teleportTimeFloor = 1f;
    [SerializeField] float _teleportTimeCeiling = 2f;
    /// <summary>
    /// Lockout on teleports from the normal roll, started only when a teleport ends.
    /// </summary>
    [SerializeField] float _teleportBufferTime = 6.5f;
    /// <summary>
    /// Destination of the previous teleport, left out of the next pick.
    /// </summary>
    Transform _lastTeleportTransform = null;
    float _teleportBuffer = 0f;

    // MELEE SWIPE SKILL
    [Space, SerializeField] float _preemptiveMeleeSwipeForce = 125.5f;
    [SerializeField] float _meleeSwipeForwardForce = 200f;
    [SerializeField] CombatCollider _meleeSwipeCollider = null;
    /// <summary>
    /// Largest distance to the target at which the swipe may be chosen.
    /// </summary>
    [SerializeField] float _distanceToMeleeSwipe = 30f;
    [SerializeField] float _timeBeforeMeleeSwipe = 0.6f;
    /// <summary>
    /// Also how long the swipe keeps the boss in MELEE_SWIPE after striking.
    /// </summary>
    [SerializeField] float _meleeSwipeCooldown = 6.5f;
    bool _onMeleeSwipeCooldown = false;

    // DARK ORBS SKILL
    [Space, Range(0f, 1f), SerializeField] float _chanceToDarkOrb = 0.5f;
    [SerializeField] Transform _darkOrbSpawnPosition = null;
    [SerializeField] GameObject _darkOrbProjectile = null;
    [SerializeField] float _timeBeforeDarkOrbs = 0.8f;
    [SerializeField] float _darkOrbCooldown = 1.2f;

    // MAGIC SCYTHE SKILL
    [Space, Range(0f, 1f), SerializeField] float _chanceToMagicScythe = 0.5f;
    [SerializeField] Transform _magicScytheSpawnPosition = null;
    [SerializeField] GameObject _magicScytheProjectile = null;
    [SerializeField] float _timeBeforeMagicScythe = 0.8f;
    [SerializeField] float _magicScytheCooldown = 1.2f;
    /// <summary>
    /// Largest distance to the target at which scythes may be cast.
    /// </summary>
    [SerializeField] float _distanceToScythe = 60f;

    // LASER BEAM SKILL
    [Space, Range(0f, 1f), SerializeField] float _chanceToLaserBeam = 0.5f;
    [SerializeField] Transform _laserBeamSpawnPosition = null;
    [SerializeField] GameObject _laserBeamProjectile = null;
    [SerializeField] float _timeBeforeLaserBeam = 0.9f;
    [SerializeField] float _laserBeamCooldown = 3.5f;

    public override void Behavior_OnFixedUpdate()
    {
    
    }

    /// <summary>
    /// Only hits taken while idle can trigger this. With the default 0.6, a roll of 0.45 teleports
    /// and 0.7 does not. Unlike the normal roll, this ignores _lastAction and _teleportBuffer.
    /// </summary>
    public override void Behavior_OnHurt()
    {
        if(_currentAction == GeistLordAction.IDLE)
        {
            float _rand = UnityEngine.Random.Range(0f, 1f);

            if(_rand <= _teleportChanceOnHurt)
            {
                StartCoroutine(GeistLord_Teleport());
            }
        }
    }

    public override void Update()
    {
        base.Update();

        // Behavior_OnUpdate returns early off the server, so pure clients mirror the networked
        // targetable flag here.
        if (_baseCreep.isClientOnly)
        {
            _triggerCollider.enabled = _baseCreep._isTargetable;
        }

        if (!_beginIntroAnim)
        {
            // The coroutine sets _beginIntroAnim before its first yield, so each peer starts it
            // only once.
            StartCoroutine(Init_AggroAnimation());
        }
        else
        {
            if (_finishedIntroAnim)
            {
                if (!_baseCreep.isServer)
                    return;

                // After the intro, losing the aggro target with no threat entries left resets the
                // boss, which also disables its minion spawners.
                if (!_baseCreep.Network_aggroedNetObj && _baseCreep._creepThreatSlots.Count <= 0)
                {
                    Reset_Behavior();
                }
            }
        }
    }

    #region Miscellaneous
    /// <summary>
    /// The server makes the boss untargetable and holds it in place. After 1.5 s every peer marks
    /// the intro finished. The flags set here are lowered only by Reset_Behavior or, in part, by
    /// the end of a teleport.
    /// </summary>
    IEnumerator Init_AggroAnimation()
    {
        _beginIntroAnim = true;

        if (_baseCreep.isServer)
        {
            _baseCreep.Network_isTargetable = false;

            _baseCreep._pathFindCtrl._disablePathing = true;
            _baseCreep._pathFindCtrl.Network_dontLookAtTarget = true;
            _baseCreep.Network_ignoreAggroedTarget = true;

            _baseCreep.Server_CrossFadeAnim("Aggro_Init", 0f, 1);
        }
        yield return new WaitForSeconds(1.5f);

        _finishedIntroAnim = true;
    }

    public override void Behavior_OnUpdate()
    {
        if (!_baseCreep.isServer)
            return;

        if (!_finishedIntroAnim)
            return;

        // While the boss is dead, every creep from the linked spawners has its health set to zero,
        // repeated on each frame.
        if(_baseCreep._currentCreepCondition == CreepCondition.DEAD)
        {
            for(int i = 0; i < _baseCreep._parentCreepSpawner._linkedSpawners.Length; i++){
                for (int j = 0; j < _baseCreep._parentCreepSpawner._linkedSpawners[i]._spawnedCreeps.Count; j++)
                {
                    _baseCreep._parentCreepSpawner._linkedSpawners[i]._spawnedCreeps[j]._statusEntity.Network_currentHealth = 0;
                }
            }
        }

        if(_teleportBuffer > 0f)
        {
            _teleportBuffer -= Time.deltaTime;
        }
        else
        {
            _teleportBuffer = 0f;
        }

        // Off for the whole teleport, so the boss can't be touched while hidden.
        _triggerCollider.enabled = _currentAction != GeistLordAction.TELEPORT;

        // A decrement that overshoots leaves a negative value, which is clamped to zero on the
        // next frame; this lets the exact-zero check in Init_GeistLordAction pass.
        if (_currentActionBuffer > 0f)
        {
            _currentActionBuffer -= Time.deltaTime;
        }
        else if(_currentActionBuffer < 0f)
        {
            _currentActionBuffer = 0f;
        }


        // Example: a skill ends with a 1.3 s buffer. After 1.2 s of idling the attempt is refused
        // because about 0.1 s remains, the counter restarts, and the next attempt comes near 2.4
        // s.
        if (_currentAction == GeistLordAction.IDLE)
        {
            if (_nextActionBuffer < _timeBeforeNextAction)
            {
                _nextActionBuffer += Time.deltaTime;
            }
            else
            {
                Init_GeistLordAction();
                _nextActionBuffer = 0f;
            }
        }
        else
        {
            _nextActionBuffer = 0f;
        }
    }

    /// <summary>
    /// StopAllCoroutines can leave a skill half done, so the flags a coroutine may have raised are
    /// restored here. The 1 s buffer delays the first new action. _lastAction, _teleportBuffer and
    /// the intro flags are left unchanged.
    /// </summary>
    public override void Reset_Behavior()
    {
        if (_baseCreep.isServer)
        {
            for(int i = 0; i < _baseCreep._parentCreepSpawner._linkedSpawners.Length; i++)
            {
                _baseCreep._parentCreepSpawner._linkedSpawners[i].Disable_Spawner();
            }
        }

        StopAllCoroutines();
        // Crossfades back to Empty only when a skill is being interrupted.
        if(_currentAction != GeistLordAction.IDLE)
            _baseCreep.Server_CrossFadeAnim("Empty", 0.095f, 1);

        _currentAction = GeistLordAction.IDLE;
        _currentActionBuffer = 1f;

        _baseCreep._pathFindCtrl._disablePathing = false;
        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = false;

        _baseCreep.Network_ignoreAggroedTarget = false;
        _baseCreep.Network_isTargetable = true;

        _onMeleeSwipeCooldown = false;
        // Clearing this lets minions be summoned again the next time health falls to half.
        _summonedMinions = false;
    }

    void Init_GeistLordAction()
    {
        if (_baseCreep._currentCreepCondition != CreepCondition.ACTIVE)
            return;

        if (_currentAction != GeistLordAction.IDLE)
            return;

        if (_currentActionBuffer != 0f)
            return;

        if (!_baseCreep.Network_aggroedNetObj)
            return;

        if (!_baseCreep.isServer)
            return;

        // Rolls span 0 to 1.1, so a chance of 0.6 passes about 55% of the time.
        float _rand = UnityEngine.Random.Range(0f, 1.1f);

        // At or below half health, before minions are summoned, the boss always teleports, and
        // that teleport does the summoning.
        if(_baseCreep._statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.5f && !_summonedMinions)
        {
            StartCoroutine(GeistLord_Teleport());
        }
        else
        {
            // Below 30% health the roll drops by 0.3. For example, 0.85 becomes 0.55, which is
            // under the default 0.6, so teleports become likelier.
            if (_baseCreep._statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.3f)
            {
               _rand -= 0.3f;
            }

            if (_rand <= _teleportChance && _lastAction != GeistLordAction.TELEPORT && _teleportBuffer <= 0f)
            {
                StartCoroutine(GeistLord_Teleport());
            }

            else
            {
                float _rand2 = UnityEngine.Random.Range(0f, 1.1f);

                if(_rand2 <= _chanceToDarkOrb)
                {
                    StartCoroutine(GeistLord_DarkOrbs());
                }

                else
                {
                    float _rand3 = UnityEngine.Random.Range(0f, 1.1f);

                    // Scythes are cast when the roll is at or above _chanceToMagicScythe and the
                    // target is within _distanceToScythe. The return skips the melee check.
                    if (_baseCreep.Network_aggroedNetObj && _chanceToMagicScythe <= _rand3)
                    {
                        // If so, get the distance between them
                        float _distanceToTarget = Vector3.Distance(this.transform.position, _baseCreep.Network_aggroedNetObj.transform.position);
                        // So long as their distance is within the specified Distance Before Magic Scythe threshold, cast Magic Scythe
                        if (_distanceToTarget <= _distanceToScythe)
                        {
                            StartCoroutine(GeistLord_MagicScythes());
                            return;
                        }
                    }

                    // _rand4 holds the distance to the target, not a roll. If neither scythes nor
                    // melee qualify, nothing starts and the next attempt waits another
                    // _timeBeforeNextAction.
                    float _rand4 = Vector3.Distance(_baseCreep.Network_aggroedNetObj.transform.position, this.transform.position);

                    if (_rand4 <= _distanceToMeleeSwipe && !_onMeleeSwipeCooldown)
                    {
                        StartCoroutine(GeistLord_MeleeSwipe());
                    }
                }
            }
        }
    }
    #endregion

    #region Teleport Skill
    /// <summary>
    /// Needs IDLE and at least one path node. With the defaults the boss stays in TELEPORT for 0.85
    /// + 3.5 + 1 to 2 s, about 5.35 to 6.35 s. The summoning teleport adds 8.5 s more.
    /// </summary>
    IEnumerator GeistLord_Teleport()
    {
        if (_currentAction != GeistLordAction.IDLE)
            yield break;

        if (_baseCreep._pathFindCtrl._pathFindNodes.Length == 0)
            yield break;

        // prelaunch and pre-cast sequence
        _currentAction = GeistLordAction.TELEPORT;
        _lastAction = _currentAction;
        _baseCreep._pathFindCtrl._disablePathing = true;
        _baseCreep._creepRB.AddForce(-transform.forward * _backAwayForceBeforeTeleport, ForceMode.Impulse);
        yield return new WaitForSeconds(0.85f);

        _baseCreep.Server_CrossFadeAnim("specialAction_00", 0f, 1);
        // Conditions are cleared and targeting is off for the whole hidden phase.
        _baseCreep._statusEntity.Clear_AllConditions();
        _baseCreep.Network_isTargetable = false;

        // This repeats the half-health test so that a teleport started by Behavior_OnHurt can also
        // summon.
        if (_baseCreep._statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.5f && !_summonedMinions)
        {
            for (int i = 0; i < _baseCreep._parentCreepSpawner._linkedSpawners.Length; i++)
            {
                _baseCreep._parentCreepSpawner._linkedSpawners[i].Enable_Spawner();
            }
            _summonedMinions = true;

            yield return new WaitForSeconds(8.5f);
        }

        yield return new WaitForSeconds(_timeBeforeTeleport);

        List<Transform> possibleTeleportPoints = new List<Transform>();

        // Every path node except the previous destination becomes a candidate.
        for (int i = 0; i < _baseCreep._pathFindCtrl._pathFindNodes.Length; i++)
        {
            if (_lastTeleportTransform == _baseCreep._pathFindCtrl._pathFindNodes[i])
            {
                continue;
            }
            else
            {
                possibleTeleportPoints.Add(_baseCreep._pathFindCtrl._pathFindNodes[i]);
            }
        }

        // The integer Random.Range excludes its upper bound, so the index stays within the list.
        _lastTeleportTransform = possibleTeleportPoints[UnityEngine.Random.Range(0, possibleTeleportPoints.Count)];
        _baseCreep.transform.position = _lastTeleportTransform.position;
        _baseCreep._pathFindCtrl._disablePathing = false;


        yield return new WaitForSeconds(UnityEngine.Random.Range(_teleportTimeFloor, _teleportTimeCeiling));

        _baseCreep.Server_CrossFadeAnim("Empty", 0.095f, 1);
        _baseCreep.Network_isTargetable = true;

        // The boss must be IDLE before the laser roll, because GeistLord_LaserBeam exits
        // otherwise.
        _currentAction = GeistLordAction.IDLE;
        _currentActionBuffer = 1.3f;

        // 50/50 chance to cast a beam spell OR
        // cast a beam spell if health goes below a threshold
        float _rand = UnityEngine.Random.Range(0f, 1f);
        // The laser follows when the roll is at or above _chanceToLaserBeam, or always at or below
        // 30% health.
        if (_chanceToLaserBeam <= _rand || _baseCreep._statusEntity._currentHealth <= _baseCreep._statStruct._maxHealth * 0.3f)
        {
            StartCoroutine(GeistLord_LaserBeam());
        }

        // The laser coroutine has already claimed LASERBEAM by its first yield; the teleport
        // lockout starts only now.
        _teleportBuffer = _teleportBufferTime;
    }
    #endregion

    #region Melee Swipe
    /// <summary>
    /// Applies the forward lunge impulse of the swipe.
    /// </summary>
    public void Melee_SwipeForce()
    {
        _baseCreep._creepRB.AddForce(transform.forward * _meleeSwipeForwardForce, ForceMode.Impulse);
    }

    /// <summary>
    /// Sets the collider to Physical damage, gives a small forward push, then plays Attack01 after
    /// the wind-up. The boss then stays in MELEE_SWIPE for the whole cooldown, so no other skill
    /// can start. If the coroutine is stopped, Reset_Behavior clears the cooldown flag.
    /// </summary>
    IEnumerator GeistLord_MeleeSwipe()
    {
        if (_currentAction != GeistLordAction.IDLE)
            yield break;

        _currentAction = GeistLordAction.MELEE_SWIPE;
        _lastAction = _currentAction;

        _meleeSwipeCollider._dmgType = DamageType.Physical;
        _onMeleeSwipeCooldown = true;
        _baseCreep._creepRB.AddForce(transform.forward * _preemptiveMeleeSwipeForce, ForceMode.Impulse);
        yield return new WaitForSeconds(_timeBeforeMeleeSwipe);

        _baseCreep.Server_CrossFadeAnim("Attack01", 0f, 1);
        _baseCreep._attackActionBuffer = 1.35f;

        yield return new WaitForSeconds(_meleeSwipeCooldown);

        _currentAction = GeistLordAction.IDLE;
        _currentActionBuffer = 1.3f;

        _onMeleeSwipeCooldown = false;
    }
    #endregion

    #region DarkOrbs
    /// <summary>
    /// Stops pathing and backs away with the teleport impulse, then plays Attack02 and holds for
    /// _darkOrbCooldown. The orbs themselves come from Init_DarkOrbExecution.
    /// </summary>
    IEnumerator GeistLord_DarkOrbs()
    {
        if (_currentAction != GeistLordAction.IDLE)
            yield break;

        _currentAction = GeistLordAction.SHOOT_DARKORBS;
        _lastAction = _currentAction;

        _baseCreep._pathFindCtrl._disablePathing = true;
        _baseCreep._creepRB.AddForce(-transform.forward * _backAwayForceBeforeTeleport, ForceMode.Impulse);
        yield return new WaitForSeconds(_timeBeforeDarkOrbs);

        _baseCreep.Server_CrossFadeAnim("Attack02", 0f, 1);

        yield return new WaitForSeconds(_darkOrbCooldown);

        _currentAction = GeistLordAction.IDLE;
        _baseCreep._pathFindCtrl._disablePathing = false;
        _currentActionBuffer = 1.3f;
    }

    /// <summary>
    /// Takes a pooled orb and marks the boss as owner of its combat collider. It places the orb at
    /// the spawn point facing the boss's yaw only. When there is a target, the orb is given its
    /// transform.
    /// </summary>
    public void Init_DarkOrbExecution()
    {
        GameObject _darkOrbObj = PoolManager._current.GenerateObject(_darkOrbProjectile, string.Empty, 0f);
        _darkOrbObj.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;

        // Parenting and then unparenting leaves the orb at the scene root, last among the root
        // objects.
        _darkOrbObj.transform.SetParent(this.transform);
        _darkOrbObj.transform.SetParent(null);
        _darkOrbObj.transform.SetAsLastSibling();
        _darkOrbObj.transform.SetPositionAndRotation(_darkOrbSpawnPosition.position,
            Quaternion.Euler(0f, transform.eulerAngles.y, 0f));

        if (_baseCreep.Network_aggroedNetObj)
        {
            ProjectileObject _orb = _darkOrbObj.GetComponent<ProjectileObject>();
            _orb._targetTransform = _baseCreep.Network_aggroedNetObj.transform;
        }
    }
    #endregion

    #region Magic Scythes
    /// <summary>
    /// Works like the dark orbs but without backing away first.
    /// </summary>
    IEnumerator GeistLord_MagicScythes()
    {
        if (_currentAction != GeistLordAction.IDLE)
            yield break;

        _currentAction = GeistLordAction.MAGIC_SCYTHES;
        _lastAction = _currentAction;

        _baseCreep._pathFindCtrl._disablePathing = true;

        yield return new WaitForSeconds(_timeBeforeMagicScythe);

        _baseCreep.Server_CrossFadeAnim("Attack03", 0f, 1);

        yield return new WaitForSeconds(_magicScytheCooldown);

        _currentAction = GeistLordAction.IDLE;
        _baseCreep._pathFindCtrl._disablePathing = false;
        _currentActionBuffer = 1.3f;
    }

    /// <summary>
    /// Gives the projectile the boss transform as _parentTransform; no target is assigned.
    /// </summary>
    public void Init_MagicScytheExecution()
    {
        GameObject _magicScytheObj = PoolManager._current.GenerateObject(_magicScytheProjectile, string.Empty, 0f);

        ProjectileObject _magicScytheProjObj = _magicScytheObj.GetComponent<ProjectileObject>();
        _magicScytheProjObj._parentTransform = this.transform;

        _magicScytheObj.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;

        _magicScytheObj.transform.SetParent(this.transform);
        _magicScytheObj.transform.SetParent(null);
        _magicScytheObj.transform.SetAsLastSibling();
        _magicScytheObj.transform.SetPositionAndRotation(_magicScytheSpawnPosition.position,
            Quaternion.Euler(0f, transform.eulerAngles.y, 0f));
    }
    #endregion

    #region Laser Beam
    /// <summary>
    /// Can also start straight from the end of a teleport. After the wind-up it raises the
    /// ignore-target and dontLookAtTarget flags for the beam and lowers them afterwards;
    /// Reset_Behavior lowers them if the coroutine is stopped.
    /// </summary>
    IEnumerator GeistLord_LaserBeam()
    {
        if (_currentAction != GeistLordAction.IDLE)
            yield break;

        _currentAction = GeistLordAction.LASERBEAM;
        _lastAction = _currentAction;
        _baseCreep._pathFindCtrl._disablePathing = true;
        yield return new WaitForSeconds(_timeBeforeLaserBeam);

        _baseCreep.Network_ignoreAggroedTarget = true;
        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = true;
        _baseCreep.Server_CrossFadeAnim("specialAction_01", 0f, 1);

        yield return new WaitForSeconds(_laserBeamCooldown);

        _baseCreep.Server_CrossFadeAnim("Empty", 0.095f, 1);

        _currentAction = GeistLordAction.IDLE;
        _baseCreep._pathFindCtrl._disablePathing = false;
        _currentActionBuffer = 1.3f;

        _baseCreep.Network_ignoreAggroedTarget = false;
        _baseCreep._pathFindCtrl.Network_dontLookAtTarget = false;
    }

    /// <summary>
    /// Spawns the beam like the orbs, but gives it no target.
    /// </summary>
    public void Init_LaserBeamExecution()
    {
        GameObject _laserObj = PoolManager._current.GenerateObject(_laserBeamProjectile, string.Empty, 0f);
        _laserObj.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;

        _laserObj.transform.SetParent(this.transform);
        _laserObj.transform.SetParent(null);
        _laserObj.transform.SetAsLastSibling();
        _laserObj.transform.SetPositionAndRotation(_laserBeamSpawnPosition.position,
            Quaternion.Euler(0f, transform.eulerAngles.y, 0f));
    }
    #endregion

    enum GeistLordAction
    {
        IDLE = 0,
        TELEPORT = 1,
        MELEE_SWIPE = 2,
        SHOOT_DARKORBS = 3,
        LASERBEAM = 4,
        MAGIC_SCYTHES = 5,
        SUMMON_MINIONS = 6,
    }
}
