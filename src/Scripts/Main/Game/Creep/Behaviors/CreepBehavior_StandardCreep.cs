using UnityEngine;

public class CreepBehavior_StandardCreep : CreepBehavior {
    [SerializeField] private GameObject[] _projectiles;

    [Header("Standard Creep")]
    [SerializeField] private float _attackRate = 3.00f;
    [SerializeField] private int _currentSwingState = 0;
    [SerializeField] private bool _randomizeSwingState = true;
    [SerializeField] private bool _stopMovementWhileAttacking = true;
    [SerializeField] private bool _freezeRotationWhileAttacking = false;
    [SerializeField] private float _freezeRotationTimer = 1.15f;
    [SerializeField] private float _freezeMovementTimer = 0.85f;
    [SerializeField] private float _timeBeforeFreeze = 0.65f;
    [SerializeField] private bool _isPassiveCreep = false;
    private float _currentAttackRateBuffer = 0.00f;

    [Header("Distance Attack")]
    [SerializeField] private bool _canDistanceAttack = false;
    [SerializeField] private float _distanceAttackRadius = 15.85f;
    [SerializeField] private float _distanceAttackRate = 5.00f;
    [SerializeField, Range(0.00f, 1.00f)] private float _chanceToDistanceAttack = 0.45f;
    [SerializeField] private float _distanceAttackTimeBeforeFreeze = 0.85f;
    private bool _initDistanceAttack = false;
    private float _distanceAttackChanceBuffer = 0.00f;

    [Header("Projectiles")]
    [SerializeField] private Transform _projectileAimer = null;

    // call when the creep spawns, call assign reset / attack capabilities
    public override void Server_Behavior_OnSpawn() {
        base.Server_Behavior_OnSpawn();

        // assign creeps generic pushCollider to be on
        _baseCreep._creepPushCollider.enabled = true;

        // A fresh spawn waits the full attack rate before its first attack.
        _currentAttackRateBuffer = _attackRate;
    }

    // base event for our creep, change animations, damage etc
    public void StandardCreep_OnAttack() {
        // return if this is a passive creep type
        if (_isPassiveCreep) {
            return;
        }

        // begin the attack
        if (_initDistanceAttack) {
            // prepare ranged attack
            if (_distanceAttackChanceBuffer <= 0.00f) {
                float _chance = Random.Range(0.00f, 1.00f);

                // margin we will reset distance attack buffer
                _distanceAttackChanceBuffer = 1.70f;

                // cancel attack if _chance fails
                if (_chance > _chanceToDistanceAttack) {
                    // The attack buffer stays at or below zero, so the next update's Dampen calls
                    // Reset_Behavior.
                    return;
                }

                // cancel invoke if already invoking
                if (IsInvoking("Init_FreezeTransforms")) {
                    CancelInvoke("Init_FreezeTransforms");
                }

                Invoke("Init_FreezeTransforms", _distanceAttackTimeBeforeFreeze);

                // init attack
                _baseCreep.Server_CrossFadeAnim("Distance_Attack", 0.00f, 1);

                // delay this attack
                _currentAttackRateBuffer = _distanceAttackRate;
                _baseCreep._attackActionBuffer = 1.25f;
            }
        } else {
            // cancel invoke if already invoking
            if (IsInvoking("Init_FreezeTransforms")) {
                CancelInvoke("Init_FreezeTransforms");
            }

            Invoke("Init_FreezeTransforms", _timeBeforeFreeze);

            // check if we should randomize the swing state
            if (_randomizeSwingState) {
                // The integer Random.Range excludes its max, so this picks Attack01 to Attack03.
                _baseCreep.Server_CrossFadeAnim(string.Format("Attack0{0}", Random.Range(1, 4)), 0.10f, 1);
            } else {
                // init attack
                _baseCreep.Server_CrossFadeAnim(string.Format("Attack0{0}", _currentSwingState + 1), 0.10f, 1);

                // add to the swingstate
                _currentSwingState = (_currentSwingState + 1) % 3;
            }

            // increase attack action buffer
            _baseCreep._attackActionBuffer = 1.25f;

            // reset move speed on attack complete
            _baseCreep._pathFindCtrl._currentMovSpeed = _baseCreep._pathFindCtrl._baseMovSpeed;

            // delay this attack
            _currentAttackRateBuffer = _attackRate;
        }
    }

    // disable creep movement on attack, for a specific amount of time
    private void Stop_Movement() {
        // freeze movement
        _baseCreep._pathFindCtrl.Disable_Pathfinding(_freezeMovementTimer);

        // cancel velocity
        _baseCreep._creepRB.velocity = new Vector3(0, _baseCreep._creepRB.velocity.y, 0);
    }

    // freeze transform methods
    private void Init_FreezeTransforms() {
        // reset movement
        if (_stopMovementWhileAttacking) {
            Stop_Movement();
        }

        // disable creeps pathfindCtrl lookrotation
        if (_freezeRotationWhileAttacking) {
            _baseCreep._pathFindCtrl.Disable_LookRotation(_freezeRotationTimer);
        }
    }

    // called on hurt
    public override void Behavior_OnHurt() { }

    // called on reset from comnat misc script
    public override void Reset_Behavior() {
        // return if this is a passive creep type
        if (_isPassiveCreep) {
            return;
        }

        // cancel any remaining overwatch invokes
        if (IsInvoking("Init_FreezeTransforms")) {
            CancelInvoke("Init_FreezeTransforms");
        }

        // set these to default
        _baseCreep.Server_CrossFadeAnim("Empty", 0.00f, 1);
        // With this value, the next attack check can come about 0.65 seconds after a reset.
        _currentAttackRateBuffer = 0.65f;
        _distanceAttackChanceBuffer = 0.65f;

        // reset swing state
        _currentSwingState = 0;
    }

    public override void Behavior_OnUpdate() {
        // return if this is a passive creep type
        if (_isPassiveCreep) {
            // Passive creeps skip all updates, so their buffers never count down.
            return;
        }

        Handle_ProjectileAngle();
        Dampen_Attack_Ratebuffers();
        // Order matters: Dampen runs first, so Evaluate only sees a zero-or-less attack buffer on
        // the frame the countdown crosses zero. If it was already at zero, Dampen resets it to
        // 0.65 before Evaluate runs.
        Evaluate_DistanceAttack_OnUpdate();
    }

    // point the creeps projectiles towards their aggro target
    private void Handle_ProjectileAngle() {
        // point the projectiles towards the target
        if (!_projectileAimer) {
            return;
        }

        // return if no aggroed target
        if (!_baseCreep.Network_aggroedNetObj) {
            return;
        }

        // Aims 1.5 units above the target's pivot.
        Vector3 _aimPos = _baseCreep.Network_aggroedNetObj.transform.position + Vector3.up * 1.50f;

        // set lookat / rotation
        _projectileAimer.LookAt(_aimPos);
    }

    // call in update, dampens distance attack chance, default attack ratebuffer
    private void Dampen_Attack_Ratebuffers() {
        // count down distance attack chance
        if (_distanceAttackChanceBuffer > 0.00f) {
            _distanceAttackChanceBuffer -= Time.deltaTime;
        } else if (_distanceAttackChanceBuffer < 0.00f) {
            _distanceAttackChanceBuffer = 0.00f;
        }

        // count down ratebuffer for creep attack
        if (_currentAttackRateBuffer > 0.00f) {
            _currentAttackRateBuffer -= Time.deltaTime;
        } else {
            // While idle this fires each time the buffer runs out. Reset sets it back to 0.65, so
            // an idle creep resets about every 0.65 seconds until an attack sets a longer delay.
            Reset_Behavior();
        }
    }

    // update function that currently only checks to see if creep can attack at a range
    private void Evaluate_DistanceAttack_OnUpdate() {
        // execute distance attack if not in melee range
        if (!_baseCreep._pathFindCtrl._isStoppedAndNearTarget) {
            if (_canDistanceAttack && _baseCreep._pathFindCtrl._distanceToTarget <= _distanceAttackRadius && _currentAttackRateBuffer <= 0.00f) {
                // Must be set before the call so OnAttack takes the ranged branch. It is cleared
                // only once the creep stops near its target.
                _initDistanceAttack = true;
                StandardCreep_OnAttack();
            }
        } else {
            // turn off
            _initDistanceAttack = false;

            // return if pathfinding target is not set to aggroed target
            if (_baseCreep._pathFindCtrl._target != _baseCreep.Network_aggroedNetObj.transform) {
                return;
            }

            // return if in knockback
            if (_baseCreep._knockbackBuffer > 0.00f) {
                return;
            }

            // start standard attack
            if (_currentAttackRateBuffer <= 0.00f) {
                StandardCreep_OnAttack();
            }
        }
    }

    // ======================================== BUILT IN COMBAT METHODS ======================================== //
    public override void Behavior_OnFixedUpdate() { }

    /* projectile generations, dependent on animator script */
    public void CombatCreep_ShootProjectile(int _index) {

        // check ignore aggro target
        if (_baseCreep._ignoreAggroedTarget) {
            return;
        }

        // return if no aggroed target object
        if (!_baseCreep.Network_aggroedNetObj) {
            return;
        }

        // our prefab
        GameObject _arrowPrefab = _projectiles[_index];
        GameObject _arrowSpawn = PoolManager._current.GenerateObject(_arrowPrefab, string.Empty, 0.00f);
        ProjectileObject _projectile = _arrowSpawn.GetComponentInChildren<ProjectileObject>();

        // set the parent transform, so its not using the creeps transform
        _projectile._parentTransform = this.transform;

        // set the arrows combat colliders parent object, so it doesnt stun itself
        if (_arrowSpawn.GetComponentInChildren<CombatCollider>()) {
            _arrowSpawn.GetComponentInChildren<CombatCollider>()._parentObject = this.gameObject;
        }

        // this arrow to be nested within the shoot behavior object, for runtime
        _arrowSpawn.transform.SetParent(this.transform);

        // then remove the nested effect
        _arrowSpawn.transform.SetParent(null);

        // move this effect to be last on playerUi scene tree
        _arrowSpawn.transform.SetAsLastSibling();

        // set projectile to correct transform point
        _arrowSpawn.transform.SetPositionAndRotation(_projectileAimer.position, _projectileAimer.rotation);
    }
}
