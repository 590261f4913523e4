using UnityEngine;

public abstract class CreepBehavior : MonoBehaviour {
    [HideInInspector] public Creep _baseCreep;
    [HideInInspector] public StatusEntity _statusEntity;
    [HideInInspector] public ScriptableCreep _scriptCreep;
    private Collider[] _creepTriggerColliders;
    private CombatCollider[] _creepCombatColliders;

    public abstract void Behavior_OnHurt();
    public abstract void Behavior_OnFixedUpdate();
    public abstract void Behavior_OnUpdate();
    public abstract void Reset_Behavior();

    [Header("General Behavior Params")]
    public float _resetBehaviorOnSpawnTime = 1.25f;
    public bool _attackAnimSmoothReset = true;

    [Space]
    [Header("Dashing")]
    [SerializeField] private float _distanceToDash = 45.50f;
    [SerializeField] private bool _dashIfNearTarget = false;

    [Header("Projectiles")]
    [SerializeField] private Transform _projectileAimerPos = null;
    [SerializeField] private GameObject[] _setProjectiles = new GameObject[0];

    // quick check for behavior-related calls, determines if the object is a server or not
    private bool IsBehaviorServer() {
        if (!_baseCreep.isServer) {
            return false;
        } else return true;
    }

    // add references for these sub scripts, 
    // immediately call things we DONT want enabled by default
    public virtual void Awake() {
        // reference important components
        _baseCreep = GetComponentInParent<Creep>();
        _statusEntity = _baseCreep.GetComponent<StatusEntity>();
        _creepTriggerColliders = GetComponentsInChildren<Collider>(true);
        _creepCombatColliders = GetComponentsInChildren<CombatCollider>(true);
        _scriptCreep = _baseCreep._scriptCreep;

        // turn off offensive colliders
        for (int i = 0; i < _creepCombatColliders.Length; i++) {
            // null check for collider
            if (!_creepCombatColliders[i]._collider) {
                continue;
            }

            // disable by default
            _creepCombatColliders[i]._collider.enabled = false;
        }
    }

    // update function, check statuses and so
    public virtual void Update() {
        // destroy this script if its base is null
        if (!_baseCreep) {
            Destroy(this.gameObject);
            return;
        } else {
            // set bool in animator for smooth reset
            if (_baseCreep._creepAnim) {
                _baseCreep._creepAnim.SetBool("_attackResetAnim", _attackAnimSmoothReset);
            }

            // update behaviors on base script
            LateUpdate_CreepCombatColliderCheck();
        }
    }

    // fixed update, call
    public void FixedUpdate() {
        // return if not host
        if (!IsBehaviorServer()) {
            return;
        } else Behavior_OnFixedUpdate();
    }

    // --------------- BEHAVIOR GENERAL CALLS --------------- //

    public void Play_CreepAttackSound(int _value) {
        // audio check for server
        if (Player._mainPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene) {
            return;
        }

        // play attack sound
        _baseCreep._creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._attackSfx[_value], 0.45f);
    }

    // call to reset behavior, overrideable
    public virtual void Server_Behavior_OnSpawn() {
        // return if not server
        if (!IsBehaviorServer()) {
            return;
        }

        Invoke("Reset_Behavior", _resetBehaviorOnSpawnTime);
    }

    // base behavior for dashing forward
    public void VelocityDash_Forward(float _velocityAmount) {
        // return if not host
        if (!_baseCreep.isServer) {
            return;
        } else {
            // quit if no target aggroed
            if (!_baseCreep.Network_aggroedNetObj) {
                return;
            }

            // return if ignore aggro target
            if (_baseCreep._ignoreAggroedTarget) {
                return;
            }

            // return if this creep is stopped and in melee range
            if (!_dashIfNearTarget && _baseCreep._pathFindCtrl._isStoppedAndNearTarget) {
                return;
            }

            // check if this behavior can only be triggered at a distance
            if (_distanceToDash > 0) {
                float _checkTargetDist = Vector3.Distance(_baseCreep.transform.position, _baseCreep.Network_aggroedNetObj.transform.position);

                // return if target is too far
                if (_checkTargetDist > _distanceToDash) {
                    return;
                }
            }


            // if not, init dash
            _baseCreep._pathFindCtrl.VelocityDash_Forward(_velocityAmount);

            // enable dash on net effects class
            _baseCreep._dashEffect.SetActive(true);
        }
    }

    /* projectile generation */
    public void Generate_Projectile(int _index) {

        // check ignore aggro target
        if (_baseCreep._ignoreAggroedTarget) {
            return;
        }

        // return if no aggroed target object
        if (!_baseCreep.Network_aggroedNetObj) {
            return;
        }

        // our prefab
        GameObject _arrowPrefab = _setProjectiles[_index];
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
        _arrowSpawn.transform.SetPositionAndRotation(_projectileAimerPos.position, _projectileAimerPos.rotation);
    }

    private void LateUpdate_CreepCombatColliderCheck() {
        // return if not host
        if (!IsBehaviorServer()) {
            return;
        }

        // return if base script is null
        if (!_baseCreep) {
            return;
        }

        // iterate through creeps trigger colliders and check
        for (int i = 0; i < _creepTriggerColliders.Length; i++) {

            // make sure we are not dealing with a CombatCollider
            if (_creepTriggerColliders[i].TryGetComponent(out CombatCollider _combatCol) && _combatCol != null) {
                continue;
            }

            // define a collider that makes sure this creepObject isnt hit basic stuff like the pathFindingSphere or the aggroSphere
            _creepTriggerColliders[i].enabled = (_baseCreep._currentCreepCondition == CreepCondition.ACTIVE);
        }

        // initialize _parry stuff
        if (_baseCreep._isParryStaggered || _baseCreep._parryBuffer > 0) {
            for (int i = 0; i < _creepCombatColliders.Length; i++) {
                // null check for collider
                if (!_creepCombatColliders[i]._collider) {
                    continue;
                }

                // disable by default
                _creepCombatColliders[i]._collider.enabled = false;
            }
        } else if (_baseCreep.Network_aggroedNetObj) {
            // update the behavior
            Behavior_OnUpdate();
        }
    }
}
