/*
 * Drives a pooled physics projectile from activation to its return to the pool. OnEnable resets
 * per-shot state and visuals, and FixedUpdate queues a one-time launch impulse after a delay.
 * Update and FixedUpdate then steer it (target tracking, raycast aim, boomerang return, parent
 * following) and count down its lifetime. Ground triggers and the public entity-hit callback react
 * to contacts, and every way of ending goes through Init_StopProjectile, which runs once per
 * activation and schedules destruction or a return to the pool. When the main player is the host,
 * projectiles in another scene keep simulating but are hidden and muted, and delayed spawns pass
 * the owner, weapon and skill data on to what they create.
 */
using UnityEngine;
using Mirror;

[RequireComponent(typeof(Rigidbody))]
public class ProjectileObject : MonoBehaviour
{
    #region Variables

    #region Components
    /// <summary>
    /// Cached in Awake; OnEnable already writes its velocity, and every movement and stop path uses
    /// it.
    /// </summary>
    private Rigidbody _rb = null;

    /// <summary>
    /// The first CombatCollider found among the children, or null; every use checks it. When its
    /// _disableCollider flag is set, the next Update stops the projectile.
    /// </summary>
    private CombatCollider _dmgCollider = null;

    #endregion

    #region Spawn Conditions
    [Header("Spawn Conditions")]

    [SerializeField] private bool _delaySpawnsOnAwake = true;
    [SerializeField] private bool _delaySpawnsOnStop = false;
    [SerializeField] private bool _delaySpawnsOnGroundCollide = false;
    [SerializeField] private bool _endSpawnsOnStop = false;
    /// <summary>
    /// Each entry gets its own coroutine, which waits its _timeDelay and then spawns one object.
    /// </summary>
    public DelaySpawn[] _delaySpawns;

    public bool _delaySpawnsCallback = false;

    #endregion

    #region Movement Bools
    [Header("Projectile Transform")]

    public Transform _parentTransform = null;

    /// <summary>
    /// While set, Update turns the projectile each frame toward a point 3.5 units above it.
    /// </summary>
    public Transform _targetTransform = null;

    /// <summary>
    /// Added to the position once on every enable, and reused as the offset from the parent while
    /// following it.
    /// </summary>
    public Vector3 _offsetPosition = Vector3.zero;

    public bool _applyPositionToParent = false;

    public bool _applyRotationToParent = true;

    public bool _ignoreYAxisRotation = false;


    #endregion
    #region Projectile Speed

    [Header("Projectile Speed")]

    [SerializeField]private float _projectileForwardSpeed = 0.65f;

    /// <summary>
    /// Added to the current speed on a confirmed entity hit; zero turns the modifier off, and a
    /// negative value slows the projectile.
    /// </summary>
    [SerializeField]private float _forwardSpeedModifyOnCollide = 0f;

    /// <summary>
    /// Delay in seconds before Init_Movement applies the launch impulse; OnValidate clamps it to
    /// zero or more.
    /// </summary>
    [SerializeField]private float _timeBeforeMovement = 0f;

    [SerializeField]private bool _stackSpeedModify = false;

    /// <summary>
    /// When true, OnEnable does not make the body dynamic and no launch is ever scheduled, so
    /// movement comes only from raycast prediction, parent following or boomerang forces.
    /// </summary>
    [SerializeField]private bool _alwaysKinematic = false;

    /// <summary>
    /// Runtime copy, reset from _projectileForwardSpeed on every enable so that hit modifiers from
    /// an earlier use are discarded.
    /// </summary>
    private float _currentProjectileForwardSpeed = 0f;

    private bool _speedModfied = false;

    /// <summary>
    /// Set by Init_StopProjectile and cleared on enable; it makes stopping happen once and halts
    /// FixedUpdate, the lifetime countdown and trigger handling.
    /// </summary>
    private bool _isStopped = false;

    /// <summary>
    /// True once the launch impulse has been applied; gravity only acts after that.
    /// </summary>
    private bool _initMovement = false;

    #endregion
    #region Projectile Gravity

    [Header("Projectile Gravity")]

    [SerializeField] private float _gravity = 0f;

    [SerializeField]private float _projectileUpwardsForce = 0f;

    #endregion

    #region Projectile Bounce
    [Header("Projectile Bounce")]
    [SerializeField] private float _bounceVelocity = 0f;


    #endregion
    #region ProjectileLifetime
    [Header("Projectile Lifetime")]
    [SerializeField]private float _projectileLifetime = 4.5f;
    [SerializeField]private float _lifeTimeModifyOnCollide = 0f;

    /// <summary>
    /// Delay in seconds between stopping and being destroyed or returned to the pool.
    /// </summary>
    [SerializeField]private float _returnToObjectPoolTime = 1.5f;

    /// <summary>
    /// Seconds the projectile keeps tracking _targetTransform; zero or less tracks for as long as
    /// the target stays assigned.
    /// </summary>
    [SerializeField]private float _targetTransformTime = 0f;

    /// <summary>
    /// When false, only the first entity hit adds _lifeTimeModifyOnCollide.
    /// </summary>
    [SerializeField]private bool _stackLifeTimeModify = true;
    [SerializeField]private bool _destroyOnStop = false;


    /// <summary>
    /// Counts down from _projectileLifetime; OnEnable resets it.
    /// </summary>
    private float _currentLifetimeValue = 0f;

    private float _currentTargetTransformBuffer = 0f;

    private bool _lifeTimeModified = false;

    #endregion

    #region Raycast

    [Header("Raycast Directory")]

    [SerializeField]private bool _useRaycastPrediction = false;
    [SerializeField]private float _raycastLength = 25.65f;
    /// <summary>
    /// Vector3.zero marks that no aim point has been chosen yet; once chosen it stays fixed until
    /// the next enable.
    /// </summary>
    [SerializeField]private Vector3 _rayHitPoint = Vector3.zero;

    #endregion

    #region Boomerang Effect

    [Header("Boomerang Effect")]
    [SerializeField] private bool _returnToParent = false;
    /// <summary>
    /// Seconds after enabling before the return to the parent begins.
    /// </summary>
    [SerializeField] private float _timeBeforeReturnToParent = 1.5f;
    [SerializeField] private float _returnSpeed = 95.5f;
    /// <summary>
    /// Distance to the parent at which a returning projectile stops.
    /// </summary>
    [SerializeField] private float _returnDistDetection = 12.65f;

    /// <summary>
    /// Reset on enable; once it reaches _timeBeforeReturnToParent, both Update and FixedUpdate pull
    /// the projectile back.
    /// </summary>
    private float _returnToParentTimer = 0f;

    #endregion

    #region Collision Detection
    [Header("Projectile Collision Callback")]
    [SerializeField] private bool _stopOnGroundCollide = true;
    /// <summary>
    /// When a damage collider is present, the stop waits for Projectile_EntityCollideCallback
    /// instead of happening on the raw trigger.
    /// </summary>
    [SerializeField]private bool _stopOnEntityCollide = true;

    /// <summary>
    /// Sets the damage collider's _disableCollider on stop; OnEnable clears it again.
    /// </summary>
    [SerializeField]private bool _disableDamageColliderOnStop = false;

    /// <summary>
    /// Checked every Update; the projectile stops once its parent is in a different scene.
    /// </summary>
    [SerializeField]private bool _stopIfOnSeperateScene = false;

    /// <summary>
    /// Makes the body kinematic on a confirmed entity hit so it stays where it struck.
    /// </summary>
    [SerializeField]private bool _stopVelocityOnEntityCollide = false;


    #endregion

    #region Projectile Visual Objects
    [Header("Projectile Visual")]
    [SerializeField]private GameObject _projectileVisual = null;
    [SerializeField][Space]private MeshFilter _meshFilter = null;
    [SerializeField]private MeshRenderer _meshRenderer = null;
    /// <summary>
    /// Together with _meshFilter, Begin_AudioEffect copies the mesh and material from the parent's
    /// right-hand weapon render; _meshRenderer must also be assigned.
    /// </summary>
    [SerializeField]private bool _useWeaponMesh = false;
    [SerializeField][Space]private Animator _projectileAnim = null;
    [SerializeField]private ParticleSystem _projectileOnStopEffect = null;
    /// <summary>
    /// Plays the "Collide" animator state on any trigger contact that is not ignored as the owner.
    /// </summary>
    [SerializeField]private bool _collisionAnimation = true;

    /// <summary>
    /// Shown again on enable and hidden on stop. Entries that carry a ParticleSystem are played or
    /// stopped instead of being toggled active.
    /// </summary>
    [SerializeField][Space]private GameObject[] _visualsToHideOnStopped;

    /// <summary>
    /// Null when no visual root is set, which turns off the host layer switching.
    /// </summary>
    private Transform[] _cachedVisualObjects;

    private ParticleSystem[] _particleCache;

    #endregion
    #region Projectile Shake
    [Header("Camera Shake")]
    [SerializeField]private float _distanceToShakeCamera = 0f;

    /// <summary>
    /// When assigned, replaces the camera's own default preset.
    /// </summary>
    [SerializeField]private MilkShake.ShakePreset _shakePreset = null;

    #endregion

    #region Projectile Audio
    [Header("Projectile Audio")]
    [SerializeField]private AudioSource _aSrcOnStop = null;
    [SerializeField]private AudioSource _aSrcOnGroundCollide = null;
    [SerializeField]private AudioSource _aSrcOnEntityCollide = null;



    /// <summary>
    /// Every AudioSource in the children, found in Awake. OnEnable stops them all,
    /// Begin_AudioEffect unmutes them, and host culling mutes them each frame.
    /// </summary>
    private AudioSource[] _aSrcCache;

    #endregion
    #endregion
    #region Methods
    // Called when a value change in the inspector
    private void OnValidate()
    {
        #region Spawn References
        // The checks run in order, so if both awake and stop spawns are ticked, awake wins and
        // stop is cleared.
        if(_delaySpawnsOnAwake)
        {
            _delaySpawnsOnStop = false;
        }
        if(_delaySpawnsOnStop)
        {
            _delaySpawnsOnAwake = false;
            _delaySpawnsOnGroundCollide = false;
        }
        if(_endSpawnsOnStop)
        {
            _delaySpawnsOnStop = false;
        }
		#endregion

		#region Projectile Speed
		if(_timeBeforeMovement < 0)
		{
            _timeBeforeMovement = 0;
		}
		#endregion

		#region Projectile Bounce
		if(_bounceVelocity < 0)
		{
			_bounceVelocity = 0;
		}
		#endregion

		#region Raycast
		if(_useRaycastPrediction)
		{
            _alwaysKinematic = true;
		}
		#endregion
	}

    // Called before OnEnable() and Start()
    public virtual void Awake()
    {
        #region Component Caching
        // Caches are built once per instance; pooled reuse relies on them staying valid.
        _rb = GetComponent<Rigidbody>();
        _dmgCollider = GetComponentInChildren<CombatCollider>();
        _aSrcCache = GetComponentsInChildren<AudioSource>();
        _particleCache = GetComponentsInChildren<ParticleSystem>();
        #endregion
        #region Visual Components
        if (_projectileVisual)
        {
            _cachedVisualObjects = _projectileVisual.GetComponentsInChildren<Transform>();
        }
        #endregion


    }

    // Called when the object is enabled
    public virtual void OnEnable()
    {
        #region Host Visual Hide
        // Visual restoration needs a main player; with none, only the value reset below runs.
        if (Player._mainPlayer)
        {
            #region Toggle Visuals
            // Undoes the hiding done by the previous stop for a pooled instance.
            if (_visualsToHideOnStopped.Length != 0)
            {
                for (int i = 0; i < _visualsToHideOnStopped.Length; i++)
                {
                    if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
                    {
                        _visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Play();
                    }
                    else
                    {
                        _visualsToHideOnStopped[i].SetActive(true);
                    }
                }
            }
            #endregion

            // If we are the server turn off the visuals
            if (Player._mainPlayer._isHostPlayer)
            {
                #region Projectile Display
                // On a host, a projectile in a scene other than the main player's keeps simulating
                // but stops its play-on-awake particles and hides its visual root. A same-scene
                // one shows the root again, since a reused instance may have been hidden.
                for(int i = 0; i < _particleCache.Length; i++) // Stop Particle Effects
                {
                    if(_particleCache[i].main.playOnAwake)
                    {
                        if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                        {
                            _particleCache[i].Stop();
                        }
                    }
                }

                if (_projectileVisual)
                {
                    if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                    {
                        _projectileVisual.SetActive(false);
                    }
                    else
                    {
                        _projectileVisual.SetActive(true);
                    }
                }
                #endregion

            }
        }
        #endregion

        #region Value Reset
        _currentProjectileForwardSpeed = _projectileForwardSpeed;

        _currentLifetimeValue = _projectileLifetime;

        _returnToParentTimer = 0f;

        _rayHitPoint = Vector3.zero;

        _speedModfied = false;

        _lifeTimeModified = false;

        // The stop path may have set _disableCollider; left set, the reused projectile would stop
        // again on its first Update.
        if (_dmgCollider)
        {
            _dmgCollider._damageBufferPool.Clear();
            _dmgCollider._disableCollider = false;
        }

        _rb.velocity = Vector3.zero;

        transform.position += _offsetPosition;

        // Re-enabled because the boomerang return turns the collider off.
        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = true;
        }

        _isStopped = false;

        _initMovement = false;

        // Dynamic projectiles are made non-kinematic again, since entity hits or parent following
        // may have frozen them.
        if(!_alwaysKinematic)
        {
            _rb.isKinematic = false;
        }
        #endregion
        #region Logistics

        if (_delaySpawnsOnAwake)
        {
            Init_DelaySpawns();
        }

        if (_projectileAnim)
        {
            _projectileAnim.CrossFade("Spawn", 0f);
        }


        // Gives each child CombatCollider the owner's GameObject so OnTriggerEnter can ignore the
        // owner. Without a parent, the loop leaves the colliders unchanged.
        CombatCollider[] _foundDmgColliders = GetComponentsInChildren<CombatCollider>();

        for (int i = 0; i < _foundDmgColliders.Length; i++)
        {
            if (_foundDmgColliders[i] == null)
            {
                continue;
            }
            if (!_parentTransform)
            {
                break;
            }
            _foundDmgColliders[i]._parentObject = _parentTransform.gameObject;
        }

        #endregion
        #region Audio Transition
        // All sources are silenced here; Begin_AudioEffect restarts the play-on-awake ones after
        // its delay.
        for(int i = 0;i < _aSrcCache.Length; i++)
        {
            _aSrcCache[i].Stop();
        }

        #endregion
        #region Target Transform Buffer

        // With no tracking time set, the buffer is left as it was; Update ignores it in that case.
        if (_targetTransformTime > 0f)
        {
            _currentTargetTransformBuffer = _targetTransformTime;
        }

        #endregion

        // Delayed by 0.04 seconds of scaled time, so a parent or position set right after enabling
        // is already in place when these run.
        Invoke("Begin_AudioEffect",0.04f);
        Invoke("Begin_ShakeEffect",0.04f);
        
    }

    /// <summary>
    /// Also swaps in the weapon mesh before audio starts. It does nothing without a main player, or
    /// on a host when the projectile is in another scene.
    /// </summary>
    private void Begin_AudioEffect()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if(Player._mainPlayer._isHostPlayer)
        {
            if(gameObject.scene != Player._mainPlayer.gameObject.scene)
            {
                return;
            }
        }

        if(_meshFilter && _useWeaponMesh)
        {
            if(_parentTransform.GetComponentInChildren<RaceModelEquipDisplay>())
            {
                RaceModelEquipDisplay _mainPlayerModel = _parentTransform.GetComponentInChildren<RaceModelEquipDisplay>();
                _meshFilter.sharedMesh = _mainPlayerModel._rightHandWeaponRender.GetComponent<MeshFilter>().sharedMesh;
                _meshRenderer.material = _mainPlayerModel._rightHandWeaponRender.material;
            }
        }

        // Every cached source is unmuted, but only enabled play-on-awake sources restart, since
        // OnEnable stopped them all.
        for(int i = 0; i < _aSrcCache.Length; i++)
        {
            _aSrcCache[i].mute = false;

            if (!_aSrcCache[i].playOnAwake)
            {
                continue;
            }

            if (_aSrcCache[i].enabled)
            {
                _aSrcCache[i].Play();
            }
        }
    }

    /// <summary>
    /// Runs once per activation, with the same main-player and host-scene checks as the audio
    /// start.
    /// </summary>
    private void Begin_ShakeEffect()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._isHostPlayer)
        {
            if (gameObject.scene != Player._mainPlayer.gameObject.scene)
            {
                return;
            }
        }

        if (_distanceToShakeCamera <= 0f)
        {
            return;
        }

        MilkShake.ShakePreset _preset = CameraFunction._current.ShakePreset;

        if (_shakePreset)
        {
            _preset = _shakePreset;
        }

        // For example, with a threshold of 20, a projectile that spawns 15 units from the main
        // player shakes the camera, while one 25 units away does not.
        float _dist = Vector3.Distance(transform.position,Player._mainPlayer.transform.position);

        if(_dist <= _distanceToShakeCamera)
        {
            CameraFunction._current.MyShaker.Shake(_preset);
        }
    }


    /// <summary>
    /// Coroutines cannot start on an inactive object, so the call is skipped then. Each call starts
    /// a full set of spawns.
    /// </summary>
    public void Init_DelaySpawns()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        for (int i = 0; i < _delaySpawns.Length; i++)
        {
            StartCoroutine(SpawnDelay_Object(i));
        }
    }

    System.Collections.IEnumerator SpawnDelay_Object(int _index)
    {
        yield return new WaitForSeconds(_delaySpawns[_index]._timeDelay);

        GameObject _newObj;

        if (_delaySpawns[_index]._useObjectPool)
        {
            // Pooled entries come from PoolManager; the others are instantiated fresh.
            _newObj = PoolManager._current.GenerateObject(_delaySpawns[_index]._objectToSpawn, string.Empty);
        }
        else
        {
            _newObj = Instantiate(_delaySpawns[_index]._objectToSpawn);
        }

        #region Projectile Init
        // Passes the owner on, so projectiles spawned by projectiles keep the same parent.
        ProjectileObject _projectileObj = _newObj.GetComponentInChildren<ProjectileObject>();

        if (_projectileObj)
        {
            _projectileObj._parentTransform = _parentTransform;
        }
        #endregion
        #region Damage Collider Reference

        CombatCollider[] _subDmgColliders = _newObj.GetComponentsInChildren<CombatCollider>();

        for (int i = 0; i < _subDmgColliders.Length; i++)
        {
            if (_subDmgColliders[i] == null)
            {
                continue;
            }
            if (!_parentTransform)
            {
                break;
            }
            _subDmgColliders[i]._parentObject = _parentTransform.gameObject;

            // The weapon reference is copied from this projectile's first child CombatCollider.
            if(GetComponentInChildren<CombatCollider>())
            {
                _subDmgColliders[i]._scriptWeapon = GetComponentInChildren<CombatCollider>()._scriptWeapon;
            }

        }
        #endregion
        #region Skill Object Reference
        SkillObject _parentSkillObj = GetComponent<SkillObject>();
        SkillObject _newSkillObj = _newObj.GetComponent<SkillObject>();

        if (_newSkillObj && _parentSkillObj)
        {
            _newSkillObj._scriptSkill = _parentSkillObj._scriptSkill;
            _newSkillObj._skillRank = _parentSkillObj._skillRank;
        }
        #endregion
        #region Transformation Handle
        // Parenting to this transform moves the new object into this projectile's scene; detaching
        // then leaves it at the root of that scene.
        _newObj.transform.SetParent(transform);
        _newObj.transform.SetParent(null);

        // For example, with a parent yaw of 30 and a _rotationAdjust of (0, 90, 0), the result has
        // a yaw of 120. Without copying, the yaw would be just 90.
        if (_delaySpawns[_index]._copyParentRotation)
        {
            _newObj.transform.SetPositionAndRotation(transform.position, transform.rotation);

            _newObj.transform.rotation = Quaternion.Euler(_newObj.transform.eulerAngles + _delaySpawns[_index]._rotationAdjust);
         
        }
        else
        {
            Vector3 _rotation = Vector3.zero;

            _newObj.transform.position = transform.position;
            _newObj.transform.rotation = Quaternion.Euler(_rotation + _delaySpawns[_index]._rotationAdjust);
        }

        // Scale is reset, since pooled or reparented objects may carry a different one.
        _newObj.transform.localScale = Vector3.one;
        #endregion
    }

    // Called every frame
    public virtual void Update()
    {
        Handle_ProjectileLifetime();

        Handle_ProjectileHostDisplay();

        // Following the parent makes the body kinematic every frame, overriding physics motion.
        if (_parentTransform)
        {
            if(_applyPositionToParent)
            {
                _rb.isKinematic = true;
                transform.position = _parentTransform.position + _offsetPosition;
            }
        }

        // Target Transform
        if (_targetTransform)
        {
            transform.LookAt(_targetTransform.position + (Vector3.up * 3.5f));


            // For example, with a tracking time of 2, the buffer reaches zero after about 2
            // seconds of frames and the target is dropped.
            if(_currentTargetTransformBuffer > 0f)
            {
                _currentTargetTransformBuffer -= Time.deltaTime;
            }
            else
            {
                _currentTargetTransformBuffer = 0f;
            }

            if (_targetTransformTime > 0f && _currentTargetTransformBuffer <= 0f)
            {
                _targetTransform = null;
            }
        }

        // Raycast
        if (_useRaycastPrediction)
        {
            LayerMask _groundRay = LayerMask.GetMask("Ground");

            RaycastHit _hit;
            // The ray starts 2.5 units behind the projectile and spans _raycastLength along
            // forward. The first ground hit is locked as the aim point; with no hit, a point the
            // full length ahead is used instead.
            if(gameObject.scene.GetPhysicsScene().Raycast((transform.position + (-transform.forward * 2.5f)),transform.forward,out _hit, _raycastLength, _groundRay))
            {
                if(_rayHitPoint == Vector3.zero)
                {
                    _rayHitPoint = _hit.point;
                }
            }
            else
            {
                if(_rayHitPoint == Vector3.zero)
                {
                    _rayHitPoint = transform.position + (_raycastLength * transform.forward);
                }
            }

            if(_rayHitPoint != Vector3.zero)
            {
                transform.LookAt(_rayHitPoint);

                float _dist = Vector3.Distance(transform.position, _rayHitPoint);

                // Within 6.5 units of the aim point the projectile stops; otherwise it moves at
                // speed times 85 per second, which is 55.25 units per second at 0.65.
                if (_dist <= 6.5f)
                {
                    Init_StopProjectile();
                }
                else
                {
                    if (!_isStopped)
                    {
                        transform.Translate((_currentProjectileForwardSpeed * 85f * Time.deltaTime) * Vector3.forward);
                    }
                }
            }
            
        }

        // Lets the damage collider end the projectile by setting its flag.
        if (_dmgCollider && _dmgCollider._disableCollider)
        {
            Init_StopProjectile();
        }

        if(_parentTransform)
        {
            if (_parentTransform.gameObject.scene != gameObject.scene)
            {
                if (_stopIfOnSeperateScene)
                {
                    Init_StopProjectile();
                }
            }
        }
    }

    private void Handle_ProjectileLifetime()
    {
        // The return pull here adds continuous force every frame, and FixedUpdate also adds
        // impulses. The collider is turned off so the returning projectile passes through things.
        if(_returnToParent)
        {
            if (_returnToParentTimer < _timeBeforeReturnToParent)
            {
                _returnToParentTimer += Time.deltaTime;
            }
            else
            {
                transform.LookAt(_parentTransform);

                _rb.AddRelativeForce(Vector3.forward * _returnSpeed);

                GetComponent<Collider>().enabled = false;

                float _dist = Vector3.Distance(transform.position, _parentTransform.position);

                if(_dist <= _returnDistDetection)
                {
                    Init_StopProjectile();
                }
            }
        }

        // Return-to-parent still runs when the lifetime is disabled, because it is checked first.
        if (_projectileLifetime <= 0f)
        {
            return;
        }

        if (_isStopped)
        {
            return;
        }

        // At 60 frames per second, a 4.5-second lifetime lasts about 270 frames. Hit extensions
        // only count while the projectile has not stopped.
        if (_currentLifetimeValue > 0f)
        {
            _currentLifetimeValue -= Time.deltaTime;
        }

        if(_currentLifetimeValue <= 0f)
        {
            Init_StopProjectile();
        }
    }

    /// <summary>
    /// Runs every frame on a host only. The cached visuals move to the "Cull Object Render" layer
    /// and all audio is muted while the projectile is in another scene; otherwise both are restored
    /// to "Default" and unmuted.
    /// </summary>
    private void Handle_ProjectileHostDisplay()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if (!Player._mainPlayer._isHostPlayer)
        {
            return;
        }

        if (_cachedVisualObjects == null)
        {
            return;
        }

        if(_cachedVisualObjects.Length == 0)
        {
            return;
        }

        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            // Send to other layer
            for (int i = 0; i < _cachedVisualObjects.Length; i++)
            {
                _cachedVisualObjects[i].gameObject.layer = LayerMask.NameToLayer("Cull Object Render");
            }

            for (int i = 0; i < _aSrcCache.Length; i++)
            {
                _aSrcCache[i].mute = true;
            }
        }
        else
        {
            // Send to default layer
            for (int i = 0; i < _cachedVisualObjects.Length; i++)
            {
                _cachedVisualObjects[i].gameObject.layer = LayerMask.NameToLayer("Default");
            }

            for (int i = 0; i < _aSrcCache.Length; i++)
            {
                _aSrcCache[i].mute = false;
            }
        }
    }


    // Called before each physics step
    public virtual void FixedUpdate()
    {
        // After a stop, no launch, gravity, ground probe or return impulse runs.
        if (_isStopped)
        {
            return;
        }
        LayerMask _groundRay = LayerMask.GetMask( "Ground" );

        PhysicsScene _scene = gameObject.scene.GetPhysicsScene();

        #region Boomerang Projectile Movement
        // Once the return timer has elapsed, an impulse toward the parent is applied every physics
        // step on top of the Update force.
        if (_returnToParentTimer >= _timeBeforeReturnToParent)
        {
            transform.LookAt(_parentTransform);

            _rb.AddRelativeForce(Vector3.forward * _returnSpeed, ForceMode.Impulse);

            GetComponent<Collider>().enabled = false;

            float _dist = Vector3.Distance(transform.position, _parentTransform.position);

            if (_dist <= _returnDistDetection)
            {
                Init_StopProjectile();
            }
        }
        #endregion

        #region Ground Collision Check
        if (_stopOnGroundCollide)
        {
            if (!_useRaycastPrediction)
            {
                // The forward probe starts 2.5 units behind and is 6.5 long, so it reaches 4 units
                // ahead; it is skipped under raycast prediction, which has its own stop distance.
                if (_scene.Raycast((transform.position + (-transform.forward * 2.5f)), transform.forward, 6.5f, _groundRay))
                {
                    Init_StopProjectile();
                }
            }

            // Ground within 1.5 units below only stops projectiles with positive gravity, and may
            // start ground spawns.
            if(_scene.Raycast(transform.position,Vector3.down,1.5f,_groundRay))
            {
                if(_gravity > 0)
                {
                    if(_delaySpawnsOnGroundCollide)
                    {
                        Init_DelaySpawns();
                    }
                    Init_StopProjectile();
                }
            }
        }
        #endregion

        #region Movement

        // Keeps negative hit modifiers from reversing the launch direction.
        if(_currentProjectileForwardSpeed < 0f)
        {
            _currentProjectileForwardSpeed = 0f;
        }

        // The IsInvoking check stops the invoke from being queued again on every step during the
        // delay, and always-kinematic bodies never launch.
        if (!_initMovement)
            if (!_alwaysKinematic)
                if (!IsInvoking(("Init_Movement")))
                    Invoke("Init_Movement", _timeBeforeMovement);

        if (_initMovement)
        {
            if(_gravity != 0f)
            {
                _rb.AddForce(_gravity * Time.deltaTime * Vector3.down, ForceMode.Impulse);
            }
        }

        #endregion


    }

   

    /// <summary>
    /// Both impulses act along local axes and use the current speed, so hits that land before the
    /// launch change it. With speed 0.65 and no upward force, the result is 55.25 forward. A stop
    /// cancels a pending launch.
    /// </summary>
    void Init_Movement()
    {
        // Projectile Forward Speed
        Vector3 _projectileForwardForce = (_currentProjectileForwardSpeed * 85f) * Vector3.forward;

        // Projectile Upwards Force
        Vector3 _projectileUpwardForce = (_projectileUpwardsForce * 85f) * Vector3.up;

        _rb.AddRelativeForce(_projectileForwardForce, ForceMode.Impulse);
        _rb.AddRelativeForce(_projectileUpwardForce, ForceMode.Impulse);

        _initMovement = true;
    }

    // General OnTrigger to handle Ground and Entity Collision
    public virtual void OnTriggerEnter(Collider _other)
    {
        if (_isStopped)
        {
            return;
        }


        #region Entity
        // Contacts with the owning player, matched through the damage collider's _parentObject,
        // are ignored completely.
        if (_other.GetComponentInParent<Player>())
        {
            Player _otherPlayer = _other.GetComponentInParent<Player>();

            if (_dmgCollider)
            {
                if (_otherPlayer.gameObject == _dmgCollider._parentObject)
                {
                    return;
                }
            }
        }
        #endregion

        #region Ground Collision
        if (_other.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            // Ground contact always plays its sound and may start spawns; it then either stops the
            // projectile or bounces it.
            if (_delaySpawnsOnGroundCollide)
            {
                Init_DelaySpawns();
            }
            if(_aSrcOnGroundCollide)
            {
                _aSrcOnGroundCollide.Play();
            }

            if (_stopOnGroundCollide)
            {
                Init_StopProjectile();
            }
            else
            {
                if (_bounceVelocity > 0)
                {
                    // Only the vertical velocity is replaced; horizontal motion carries on.
                    _rb.velocity = new Vector3(_rb.velocity.x, _bounceVelocity, _rb.velocity.z);
                }
            }
        }
        #endregion

        #region Projectile Stop
        // Without a damage collider, any contact that was not ignored stops the projectile,
        // including ground when _stopOnGroundCollide is off.
        if(_stopOnEntityCollide)
        {
            if (!_dmgCollider)
            {
                Init_StopProjectile();
            }
        }
        #endregion

        #region Projectile Anim
        if (_projectileAnim)
        {
            if(_collisionAnimation)
            {
                _projectileAnim.CrossFade("Collide", 0f);
            }
        }
        #endregion
    }

    // Function to process data that occurs when the CombatCollider has successfully collided with a Entity Object
    public void Projectile_EntityCollideCallback()
    {
        // Projectile Stop
        if(_stopOnEntityCollide)
        {
            if(!_isStopped)
            {
                Init_StopProjectile();
            }
        }

        if(_stopVelocityOnEntityCollide)
        {
            _rb.isKinematic = true;
        }

        // Projectile Sound Effect
        if(_aSrcOnEntityCollide)
        {
            // Repeated hits do not restart a hit sound that is already playing.
            if(!_aSrcOnEntityCollide.isPlaying)
            {
                _aSrcOnEntityCollide.Play();
            }
        }


        Modify_ProjectileLifeTime();
        Modify_ProjectileSpeed();
    }

    // Call this to modify the Projectiles Lifetime
    private void Modify_ProjectileLifeTime()
    {
        // For example, with a modifier of 1 and 2.0 seconds left, each hit adds up to 3.0 when
        // stacking; without stacking, only the first hit adds.
        if(_lifeTimeModifyOnCollide == 0f)
        {
            return;
        }

        if(!_stackLifeTimeModify)
        {
            if(_lifeTimeModified)
            {
                return;
            }
        }

        _currentLifetimeValue += _lifeTimeModifyOnCollide;

        _lifeTimeModified = true;
    }

    // Call this to modify the Projectiles Forward Speed
    private void Modify_ProjectileSpeed()
    {
        // Same stacking rule as lifetime. The added speed affects the raycast travel rate and a
        // launch that has not happened yet.
        if(_forwardSpeedModifyOnCollide == 0f)
        {
            return;
        }

        if(!_stackSpeedModify)
        {
            if(_speedModfied)
            {
                return;
            }
        }

        _currentProjectileForwardSpeed += _forwardSpeedModifyOnCollide;

        _speedModfied = true;
    }

    /// <summary>
    /// Every stop path funnels here; the _isStopped guard makes it run once per activation.
    /// </summary>
    public void Init_StopProjectile()
    {
        if(_isStopped)
        {
            return;
        }

        if (Player._mainPlayer)
        {
            // Stop visuals and effects only play when the projectile shares the main player's
            // scene.
            if (Player._mainPlayer.gameObject.scene == gameObject.scene)
            {
				#region Toggle Visuals

				if (_visualsToHideOnStopped.Length != 0)
				{
					for (int i = 0; i < _visualsToHideOnStopped.Length; i++)
					{
						if (_visualsToHideOnStopped[i].GetComponent<ParticleSystem>())
						{
							_visualsToHideOnStopped[i].GetComponent<ParticleSystem>().Stop();
						}
						else
						{
							_visualsToHideOnStopped[i].SetActive(false);
						}
					}
				}
				#endregion

				if (_projectileOnStopEffect)
				{
					_projectileOnStopEffect.Play();
				}
			}
		}

        #region Misc
        // Always-kinematic bodies stay kinematic; the others become dynamic with zero velocity.
        if (!_alwaysKinematic)
        {
            _rb.isKinematic = false;
        }
        else
        {
            _rb.isKinematic = true;
        }

        _rb.velocity = Vector3.zero;

        _isStopped = true;

        CancelInvoke("Init_Movement");

        if (GetComponent<SkillObjectBehavior>())
        {
            GetComponent<SkillObjectBehavior>().End_SkillBehavior();
        }

        if (_disableDamageColliderOnStop)
        {
            if (_dmgCollider)
            {
                _dmgCollider._disableCollider = true;
            }
        }

        // OnValidate keeps this apart from _endSpawnsOnStop, whose StopAllCoroutines below would
        // cancel these spawns.
        if (_delaySpawnsOnStop)
        {
            Init_DelaySpawns();
        }
        #endregion

        #region Audio Clip Out
        if(_aSrcOnStop)
        {
            if(_aSrcOnStop.enabled)
            {
                // A small random pitch varies repeated stop sounds.
                _aSrcOnStop.pitch = Random.Range(0.9874612f,1.156439f);
                _aSrcOnStop.Play();
            }
        }
        #endregion

        if (_endSpawnsOnStop)
        {
            StopAllCoroutines();
        }

        #region Return to Object Pool
        if (_destroyOnStop)
        {
            Destroy(gameObject, _returnToObjectPoolTime);
        }
        else
        {
            // Cancelling first ensures only one pending return exists for this activation.
            if (IsInvoking("ReturnObjectToPool"))
            {
                CancelInvoke("ReturnObjectToPool");
            }
            Invoke("ReturnObjectToPool", _returnToObjectPoolTime);
        }
        #endregion
    }

    void ReturnObjectToPool()
    {
        // Hands the object back to PoolManager; re-enabling it later runs OnEnable's reset.
        PoolManager._current.Init_ReturnObjectToContainer(gameObject);
    }
	#endregion
}
