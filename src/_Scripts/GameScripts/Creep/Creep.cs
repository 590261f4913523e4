/*
 * Runs one networked enemy on a Mirror server and its clients. It loads the creep's
 * ScriptableCreep definition, instantiates a visual model, tunes pathfinding and derives stats
 * from level curves and an optional stat modifier. The server drives the lifecycle through
 * CreepCondition values, countdown buffers ticked in Update and FixedUpdate, threat slots that
 * choose _aggroedNetObj, and death rewards and respawn requests sent to the parent CreepSpawner.
 * Clients receive synced fields and ClientRpc calls and handle visuals and audio: the model is
 * detached from the root and smoothed toward it each frame, hidden outside the main player's
 * scene, and stretched or tinted on spawn, jump, hurt and death. Per-frame code reads _creepAnim,
 * _meshRends and _aSrcCache, which Spawn_CreepObject fills.
 */
using Mirror;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Creep : NetworkBehaviour
{
    [Header("Base Creep Parameters")]
    [SyncVar]
    public string _creepDisplayName = string.Empty;
    [SyncVar]
    public string _creepNameID = string.Empty;

    /// <summary>
    /// Synced name of the active stat modifier. On clients the hook below resolves it to a
    /// ScriptableStatModifier and recolors the glow material. An empty tag means no modifier and
    /// clears the glow.
    /// </summary>
    [SyncVar(hook = nameof(OnChangeStatModifier))]
    public string _statModifierTag = string.Empty;
    [SyncVar]
    public bool _isTargetable = true;

    /// <summary>
    /// Definition asset that stats, visuals, audio and pathfinding are read from; nearly every
    /// method dereferences it without a check.
    /// </summary>
    public ScriptableCreep _scriptCreep = null;
    public CreepBehavior _creepBehavior = null;
    public ScriptableStatModifier _scriptStatModifier = null;
    [HideInInspector]
    public StatusEntity _statusEntity;
    ItemDropEntity _itemDropEntity;
    CreepAwareness _creepAwareness;
    SkinnedMeshRenderer[] _meshRends;

    Renderer[] _otherMeshRends;

    [Space]
    public GameObject _creepObject = null;
    public CreepSpawner _parentCreepSpawner = null;
    public Animator _creepAnim = null;
    public Material _glowMaterial = null;
    /// <summary>
    /// Parallel to _meshRends: entry i is the material slot of the glow material appended to
    /// renderer i, so both lists must keep the same order and length.
    /// </summary>
    readonly List<int> _glowMaterialIndexes = new List<int>();


    [Header("Creep Stats")]
    [SyncVar]
    public int _creepLevel;
    [SyncVar]
    public StatStruct _statStruct = new StatStruct();

    [Header("Base Creep Spawning Conditions")]
    [SyncVar]
    public CreepCondition _currentCreepCondition = CreepCondition.SPAWNING;
    /// <summary>
    /// _setRespawnBuffer is the configured respawn delay in seconds, where 0 or less disables
    /// respawning; _respawnBuffer is the live countdown seeded from it on death.
    /// </summary>
    public float _setRespawnBuffer = 0;
    public float _respawnBuffer = 0;
    public float _spawnInBuffer = 0;

    public ScriptableCombatElement _combatElement = null;
    public DamageType _creepDamageType = DamageType.Physical;

    [Header("Targeting / Aggro")]
    [SyncVar]
    public NetworkIdentity _aggroedNetObj = null;
    [SyncVar]
    public bool _ignoreAggroedTarget = false;
    [Space]
    public Player _playerTagged = null;
    /// <summary>
    /// Server-side threat table with one slot per player network object;
    /// Server_DetermineHighestAggro picks _aggroedNetObj from it.
    /// </summary>
    public List<CreepThreatSlot> _creepThreatSlots = new List<CreepThreatSlot>();

    [Space]
    public CapsuleCollider _creepPushCollider = null;
    public CapsuleCollider _creepRigidbodyCollider = null;
    [Header("Runtime Conditions")]
    public float _parryBuffer = 0;
    public float _knockbackBuffer = 0;
    public float _attackActionBuffer = 0;
    public float _aggroIconBuffer = 0;
    public float _deathBuffer = 0;

    public bool _isKnockedBack = false;
    public bool _isCreepMugged = false;
    [Space]
    [SyncVar]
    public bool _isMoving = false;
    [SyncVar]
    public bool _isParryStaggered = false;

    [Header("Pathfinding / Rigidbody")]
    [SerializeField] public Rigidbody _creepRB = null;
    public RaycastPathFinder _pathFindCtrl = null;
    public WanderBehavior _wanderBehavior = null;
    public bool _suppressWandererBehavior = false;
    [Header("Ledge / Height Jumping")]
    [SerializeField] Transform _ledgeJumpcaster = null;
    [SerializeField] Transform _heightJumpCheckerPos = null;
    [SerializeField] float _heightJumpDetection = 6;
    /// <summary>
    /// Cooldown after a height jump, counted down in FixedUpdate; while it is above 0 no jump
    /// checks run.
    /// </summary>
    float _heightJumpBuffer = 0;

    [Header("Creep UI")]
    [SerializeField] Transform _creepTagPos = null;
    [SerializeField] Transform _aggroIconPos = null;
    [SerializeField] Animator _aggroIconAnim = null;

    [Header("Base Creep Visuals")]

    [SerializeField] ParticleSystem _spawnInEffect = null;
    [SerializeField] ParticleSystem _bloodEffect = null;
    [SerializeField] ParticleSystem _gibEffect = null;
    [SerializeField] ParticleSystem _parryStaggerEffect = null;

    [SerializeField] GameObject _shadowProjectionObject = null;
    public GameObject _dashEffect = null;

    [Header("Creep Audio")]
    public AudioSource _creepDynamicASrc = null;
    public AudioSource _creepAggroASrc = null;
    public AudioSource _creepJumpAsrc = null;
    public AudioSource _creepParryStaggerAsrc = null;

    RenderModify _rendModify;
    /// <summary>
    /// Every AudioSource under the root, inactive ones included, captured in Spawn_CreepObject and
    /// muted or unmuted each frame by Handle_AudioCache.
    /// </summary>
    private AudioSource[] _aSrcCache;
    /// <summary>
    /// Caches sibling components: StatusEntity, ItemDropEntity, RenderModify, Rigidbody,
    /// RaycastPathFinder and WanderBehavior on this object, and CreepAwareness in children. Later
    /// code dereferences all of them without checks.
    /// </summary>
    public void Awake()
    {
        _statusEntity = GetComponent<StatusEntity>();
        _itemDropEntity = GetComponent<ItemDropEntity>();
        _rendModify = GetComponent<RenderModify>();
        _creepAwareness = GetComponentInChildren<CreepAwareness>();
        _creepRB = GetComponent<Rigidbody>();
        _pathFindCtrl = GetComponent<RaycastPathFinder>();
        _wanderBehavior = GetComponent<WanderBehavior>();
    }

    #region Base Creep Methods

    /// <summary>
    /// On the server _scriptCreep has to be assigned before start, because Apply_BaseCreepData logs
    /// an error and stops when it is empty.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();

        Apply_BaseCreepData();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();

        // Clients rebuild the definition from the synced _creepNameID, with null passed on as an
        // empty string. On a host this runs after OnStartServer, and Spawn_CreepObject then
        // returns early because the model already exists.
        _scriptCreep = GameManager._current.LocateCreep(_creepNameID ?? "");

        Apply_BaseCreepData();
    }

    /// <summary>
    /// The model and name tag are detached from this root at runtime by Update_CreepObject and
    /// Update_CreepNameTag, so they would outlive the root unless destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (_creepTagPos)
        {
            Destroy(_creepTagPos.gameObject);
        }
        if (_creepObject)
        {
            Destroy(_creepObject);
        }
    }

    /// <summary>
    /// Sync hook: tints every appended glow material with the modifier's _glowTintColor, or with
    /// Color.clear when the tag becomes empty. Before Spawn_CreepObject has built _meshRends it
    /// does nothing at all, and _scriptStatModifier is not updated either.
    /// </summary>
    private void OnChangeStatModifier(string _old, string _new)
    {
        if (_meshRends == null)
        {
            // Do Nothing.
        }
        else
        {
            if (_meshRends.Length == 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(_new))
            {
                // Looks up by the field, which already holds _new when the hook runs.
                ScriptableStatModifier _statModifier = GameManager._current.LocateStatModifier(_statModifierTag);
                _scriptStatModifier = _statModifier;

                for (int i = 0; i < _meshRends.Length; i++)
                {
                    if (_meshRends[i] == null)
                    {
                        continue;
                    }
                    // The slot index comes from _glowMaterialIndexes, so renderer i must have had
                    // its glow material appended at that index in Spawn_CreepObject.
                    if (_meshRends[i].materials[_glowMaterialIndexes[i]] == null)
                    {
                        continue;
                    }

                    _meshRends[i].materials[_glowMaterialIndexes[i]].SetColor("_Color", _scriptStatModifier._glowTintColor);
                }
            }
            else
            {
                _scriptStatModifier = null;

                for (int i = 0; i < _meshRends.Length; i++)
                {
                    if (_meshRends[i] == null)
                    {
                        continue;
                    }
                    if (_meshRends[i].materials[_glowMaterialIndexes[i]] == null)
                    {
                        continue;
                    }
                    _meshRends[i].materials[_glowMaterialIndexes[i]].SetColor("_Color", Color.clear);

                }
            }
        }
    }

    /// <summary>
    /// Shared by server and client start. The server sets the display name, then both sides
    /// configure pathfinding (which only takes effect on the server) and spawn the model. Without a
    /// definition nothing else is set up.
    /// </summary>
    public void Apply_BaseCreepData()
    {
        if (!_scriptCreep)
        {
            Debug.LogError("Creep not found: (" + _creepNameID + "). Is it missing or a typo?");
            return;
        }

        if (isServer)
        {
            string _creepName = _scriptCreep._creepName;
            _creepDisplayName = _creepName;
        }

        Server_SetPathFinderParameters();
        Spawn_CreepObject();
    }

    [ServerCallback]
    void Server_SetPathFinderParameters()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Copies wander and movement settings from the definition. The current speed is reset to
        // the base speed each time this runs.
        _wanderBehavior.enabled = _scriptCreep._pathfindParams._wanderingPathfinder;
        _wanderBehavior._wanderingRadius = _scriptCreep._pathfindParams._wanderingRadius;
        _wanderBehavior._wanderResetFloor = _scriptCreep._pathfindParams._wanderResetFloor;
        _wanderBehavior._wanderResetCeiling = _scriptCreep._pathfindParams._wanderResetCeiling;

        _pathFindCtrl._targetStoppingDistance = _scriptCreep._pathfindParams._stoppingDistance;
        _pathFindCtrl._baseMovSpeed = _scriptCreep._pathfindParams._movementSpeed;
        _pathFindCtrl._currentMovSpeed = _pathFindCtrl._baseMovSpeed;
    }

    /// <summary>
    /// Builds the visual model once per instance. It instantiates the definition's prefab under
    /// this root, names the objects by netId, hands renderers and scale to RenderModify, caches the
    /// animator, behavior and audio sources, and appends a glow material to every skinned renderer.
    /// </summary>
    void Spawn_CreepObject()
    {
        if (_creepObject)
        {
            return;
        }

        // Error detection.
        if (!_scriptCreep._creepObject)
        {
            Debug.LogError("Creep Object not found in: (" + _creepNameID + "). Is it missing?");
            return;
        }

        // Placed at the root's origin; Update_CreepObject later unparents it and keeps moving it
        // toward the root.
        _creepObject = Instantiate(_scriptCreep._creepObject, transform);
        _creepObject.transform.localPosition = Vector3.zero;

        // Example: netId 12 and creep name X give "[netID: 12] _creepBase(X)", and the model and
        // name tag get matching names.
        gameObject.name = string.Format("[netID: {0}] _creepBase({1})", netId, _scriptCreep._creepName);
        _creepObject.name = string.Format("[netID: {0}] _creepObject({1})", netId, _scriptCreep._creepName);
        _creepTagPos.gameObject.name = string.Format("[netID: {0}] _creepNameTag({1})", netId, _scriptCreep._creepName);

        // RenderModify receives the model, its skinned and plain mesh renderers (inactive ones
        // included) and the definition's visual scale.
        _rendModify._objModel = _creepObject;
        _rendModify._skinnedObjRenders = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _rendModify._objRenders = _creepObject.GetComponentsInChildren<MeshRenderer>(true);
        _rendModify._setVisualScale = _scriptCreep._generalCreepVisual._creepVisualScale;
        _rendModify._RefreshScale = true;

        // When the model has no Animator, _creepAnim keeps its inspector value;
        // Update_CreepAnimation uses it every frame.
        if (_creepObject.GetComponentInChildren<Animator>())
        {
            _creepAnim = _creepObject.GetComponentInChildren<Animator>();
        }

        _creepBehavior = _creepObject.GetComponent<CreepBehavior>();

        // Gathered after the model is instantiated, so the model's own sources are included.
        _aSrcCache = GetComponentsInChildren<AudioSource>(true);

        #region Child Initialization
        // For each skinned renderer, this copies its materials, adds a fresh glow instance
        // starting at Color.clear, and writes the longer array back. Renderer.materials returns a
        // new array, so the list has to be assigned back for the extra slot to exist.
        _meshRends = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        for (int i = 0; i < _meshRends.Length; i++)
        {
            // Create a new glow material.
            Material _newGlowMatInstance = new Material(_glowMaterial);

            // Disable Glow to Clear.
            _newGlowMatInstance.SetColor("_Color", Color.clear);

            // Store and copy the outline materials to a temporary variable.
            List<Material> _outlineMaterialCache = new List<Material>();
            Material[] _defaultRendMaterials = _meshRends[i].materials;

            _outlineMaterialCache.AddRange(_defaultRendMaterials);
            _outlineMaterialCache.Add(_newGlowMatInstance);

            // The old material count becomes the glow slot's index: a renderer with 2 materials
            // gets its glow material at index 2.
            _glowMaterialIndexes.Add(_meshRends[i].materials.Length);

            _meshRends[i].materials = _outlineMaterialCache.ToArray();
        }

        // Uses the base Renderer type, so this list also contains the skinned renderers above;
        // Toggle_ModelRend switches both lists together.
        _otherMeshRends = _creepObject.GetComponentsInChildren<Renderer>(true);
        #endregion

        transform.SetAsLastSibling();
        _creepObject.transform.SetAsLastSibling();
        _creepTagPos.SetAsLastSibling();
    }

    private void Update()
    {
        // On pure clients the rigidbody is forced kinematic every frame; all forces in this class
        // are applied by server-only methods.
        if (isClientOnly)
        {
            _creepRB.isKinematic = true;
        }
        // Update Zeni drop count.
        int _zeniPrice = (int)GameManager._current._statLogics._currencyDropCurve.Evaluate(_creepLevel - 1) + _scriptCreep._currencyDropBonus;
        // Currency drop is recomputed every frame from the level curve at level minus one, plus a
        // flat bonus. If the curve gives 30 at x = 4, a level 5 creep with a bonus of 10 drops 40.
        _itemDropEntity._currencyDrop = _zeniPrice;

        // Server steps run first, so on a host the client visual updates below see this frame's
        // buffers and flags.
        Server_HandleBufferParams();
        Server_HandleAggroParams();

        Update_CreepObject();
        Update_CreepAnimation();
        Handle_AudioCache();
        #region Dead Unspawning Handler
        // Once DEAD, _deathBuffer grows each frame until it reaches at least 0.6 seconds; in any
        // other condition it is reset to 0.
        if (_currentCreepCondition == CreepCondition.DEAD)
        {
            if (_deathBuffer < 0.6f)
            {
                _deathBuffer += Time.deltaTime;
            }
        }
        if (_currentCreepCondition != CreepCondition.DEAD)
        {
            _deathBuffer = 0;
        }
        #endregion
    }

    /// <summary>
    /// Server per-frame bookkeeping: display name, countdown buffers, stun state and respawn
    /// requests. Each countdown subtracts deltaTime while positive and is set to exactly 0 on the
    /// next frame, so a value can sit slightly below 0 for one frame.
    /// </summary>
    [ServerCallback]
    private void Server_HandleBufferParams()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Update display name.
        if (_scriptStatModifier)
        {
            // With a modifier, the display name is the modifier tag, a space and the creep name.
            // Without one, the synced tag is cleared as well.
            _creepDisplayName = _scriptStatModifier._modifierTag + " " + _scriptCreep._creepName;
        }
        else
        {
            _creepDisplayName = _scriptCreep._creepName ?? "";
            _statModifierTag = string.Empty;
        }

        // Stop wandering behavior.
        if (_suppressWandererBehavior)
        {
            // Stop for now.
            _wanderBehavior.enabled = false;
        }

        // Unkillable Bool.
        if (_scriptCreep._unkillable)
        {
            // Unkillable creeps have health set back to one below max health on every frame.
            _statusEntity._currentHealth = _statStruct._maxHealth - 1;
        }

        // Respawn Buffer.
        if (_respawnBuffer > 0)
        {
            _respawnBuffer -= Time.deltaTime;
        }
        else
        {
            _respawnBuffer = 0;
        }

        // On Creep Spawn Buffer.
        if (_spawnInBuffer > 0)
        {
            _spawnInBuffer -= Time.deltaTime;
        }
        else
        {
            _spawnInBuffer = 0;
        }

        // Attack Action Buffer.
        if (_attackActionBuffer > 0)
        {
            _attackActionBuffer -= Time.deltaTime;
        }
        else
        {
            _attackActionBuffer = 0;
        }

        // Aggro Icon Buffer.
        if (_aggroIconBuffer > 0)
        {
            _aggroIconBuffer -= Time.deltaTime;
        }
        else
        {
            _aggroIconBuffer = 0;
        }

        #region Revert if Stunned.
        // Stun timers only run while ACTIVE; in any other condition they are cleared, together
        // with the synced stagger and moving flags.
        if (_currentCreepCondition == CreepCondition.ACTIVE)
        {
            #region Stun Parameters - KnockBack and Parry.
            // Knockback Parameters.
            if (_knockbackBuffer > 0)
            {
                // Knockback only counts down while grounded, so time spent in the air does not
                // shorten it.
                if (_pathFindCtrl._isGrounded)
                {
                    _knockbackBuffer -= Time.deltaTime;
                    _isKnockedBack = true;
                }
            }

            // When knockback ends, clients cross-fade animator layer 2 back to "Empty".
            if (_isKnockedBack)
            {
                if (_knockbackBuffer <= 0)
                {
                    // Reset knockback buffer and anim.
                    Rpc_CrossFadeAnim("Empty", 0.085f, 2);
                    _knockbackBuffer = 0;
                    _isKnockedBack = false;
                }
            }

            // Parry Parameters.
            if (_parryBuffer > 0)
            {
                // During a parry stagger, horizontal velocity is zeroed each frame while vertical
                // velocity is kept, so the creep can still fall.
                _creepRB.velocity = new Vector3(0, _creepRB.velocity.y, 0);
                _parryBuffer -= Time.deltaTime;
            }

            // The synced stagger flag mirrors the buffer; other methods read this flag, not
            // _parryBuffer.
            _isParryStaggered = (_parryBuffer > 0);
            #endregion
        }
        else
        {
            _parryBuffer = 0.0f;
            _knockbackBuffer = 0.0f;
            _isKnockedBack = false;

            _isParryStaggered = false;
            _isMoving = false;
        }
        #endregion

        // Change creep condition to DEAD if creep is not respawning in.
        if (_parentCreepSpawner)
        {
            // Respawn is requested only when respawning is configured, the countdown has been
            // clamped to 0 and the creep is DEAD. Because of the clamping above, this fires one
            // frame after the countdown first goes below 0. It is called again on each Update
            // while all three conditions hold.
            if (_setRespawnBuffer > 0)
            {
                if (_respawnBuffer == 0 && _currentCreepCondition == CreepCondition.DEAD)
                {
                    _parentCreepSpawner.Callback_RespawnCreep(this);
                }
            }
        }
    }

    /// <summary>
    /// Physics-rate server work; inside FixedUpdate, Time.deltaTime is the fixed timestep.
    /// </summary>
    private void FixedUpdate()
    {
        Server_FixedUpdateParams();
    }

    [ServerCallback]
    private void Server_FixedUpdateParams()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Void Level Detection.
        if (transform.position.y <= -125)
        {
            // Any creep at y = -125 or below has its health set to 0 on every physics step.
            _statusEntity._currentHealth = 0;
        }

        if (_currentCreepCondition == CreepCondition.ACTIVE)
        {
            // Code that'll continue if the creep is alive.

            Server_CreepPathfindJumping();

            // Moving means pathing is on, the creep is not stopped near its target, it is not
            // staggered, and its speed exceeds 1.25 units per second. The flag is computed after
            // the jump check, so jumping uses the value from the previous physics step.
            _isMoving = !_pathFindCtrl._isStoppedAndNearTarget && !_pathFindCtrl._disablePathing && _creepRB.velocity.magnitude > 1.25f && !_isParryStaggered;
        }
        else
        {
            // Code that'll run if the creep is dead.
            _creepRB.velocity = new Vector3(0, _creepRB.velocity.y, 0);
            _knockbackBuffer = 0.0f;
        }
    }

    /// <summary>
    /// Server jump helper, called from FixedUpdate while ACTIVE. After a row of guards it casts two
    /// forward rays in this creep's physics scene against the Ground and AI_Jump layers: a long one
    /// from _heightJumpCheckerPos for tall obstacles and a 2.35-unit one from _ledgeJumpcaster for
    /// ledges.
    /// </summary>
    [ServerCallback]
    void Server_CreepPathfindJumping()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        Scene _currentScene = gameObject.scene;
        PhysicsScene _currentPhysicsScene = _currentScene.GetPhysicsScene();

        PathfindingParams _pathfindParams;
        _pathfindParams = _scriptCreep._pathfindParams;

        float _ledgeJumpForce = _scriptCreep._pathfindParams._ledgeJumpForce;
        float _ledgeJumpForwardForce = _scriptCreep._pathfindParams._ledgeJumpForwardForce;

        // Disable jumping if jump buffer is active.
        if (_heightJumpBuffer > 0)
        {
            // While cooling down, the method returns without casting; the buffer is clamped to 0
            // on the step after it runs out.
            _heightJumpBuffer -= Time.deltaTime;
            return;
        }
        else
        {
            _heightJumpBuffer = 0;
        }

        // Any of these stops a jump: not ACTIVE, no health, staggered, ignoring its target,
        // kinematic, mid-attack, pathing disabled, airborne, no target, or not moving.
        if (_currentCreepCondition != CreepCondition.ACTIVE)
        {
            return;
        }
        if (_statusEntity._currentHealth <= 0)
        {
            return;
        }
        if (_isParryStaggered)
        {
            return;
        }
        if (_ignoreAggroedTarget)
        {
            return;
        }
        if (_creepRB.isKinematic)
        {
            return;
        }
        if (_attackActionBuffer > 0)
        {
            return;
        }
        if (_pathFindCtrl._disablePathing)
        {
            return;
        }
        if (!_pathFindCtrl._isGrounded)
        {
            return;
        }
        if (!_pathFindCtrl._target)
        {
            return;
        }
        if (!_isMoving)
        {
            return;
        }

        bool _heightJumpDetector = _currentPhysicsScene.Raycast(_heightJumpCheckerPos.position, _creepObject.transform.forward, _heightJumpDetection, LayerMask.GetMask("Ground", "AI_Jump"), QueryTriggerInteraction.UseGlobal);
        bool _ledgeJumpDetector = _currentPhysicsScene.Raycast(_ledgeJumpcaster.position, _creepObject.transform.forward, 2.35f, LayerMask.GetMask("Ground", "AI_Jump"), QueryTriggerInteraction.UseGlobal);

        if (_heightJumpDetector && !_scriptCreep._pathfindParams._disableHeightJump)
        {
            #region Height Jumping
            // Height jump: an upward impulse, which depends on mass, plus a forward velocity
            // change, which ignores mass. It is followed by a 0.6 s cooldown, a 0.1 s pathfinder
            // gravity buffer and a client stretch effect.
            _creepRB.AddRelativeForce(0f, _pathfindParams._heightJumpForce, 0f, ForceMode.Impulse);
            _creepRB.AddForce(_creepObject.transform.forward * _pathfindParams._heightJumpForwardForce, ForceMode.VelocityChange);

            // Play jumping effect.
            Rpc_PlayCreepJumpEffect();

            // Prevent spamming of gravity.
            _pathFindCtrl._gravityBuffer = 0.1f;

            // Set buffer to prevent spam.
            _heightJumpBuffer = 0.6f;
            #endregion
        }

        if (_ledgeJumpDetector)
        {
            #region Ledge Jumping
            // The ledge jump sets no cooldown, so it repeats on every physics step while the short
            // ray keeps hitting and the guards pass. A height jump can fire on the same step.
            _creepRB.AddRelativeForce(0f, _ledgeJumpForce, 0f, ForceMode.Impulse);
            _creepRB.AddForce(_creepObject.transform.forward * _ledgeJumpForwardForce, ForceMode.VelocityChange);
            #endregion
        }

        Vector3 _moveDirection = _pathFindCtrl._target.position - transform.position;
        _moveDirection.y = 0;
    }

    #region Rpc Effects
    /// <summary>
    /// Client-side jump feedback, skipped when there is no main player or the creep is in another
    /// scene.
    /// </summary>
    [ClientRpc]
    void Rpc_PlayCreepJumpEffect()
    {
        if (!Player._mainPlayer)
        {
            return;
        }
        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            // Creep is simulated and is not visible to the main player.
            return;
        }

        // Temporary stretch the creep to indicate a jump.
        Vector3 _jumpStretch = Vector3.one * _scriptCreep._generalCreepVisual._creepVisualScale;
        // Stretches the model relative to the definition's scale: at scale 1 it becomes 0.85 x
        // 2.35 x 0.85. RenderModify's Enable_RefreshScale is then called.
        _creepObject.transform.localScale = new Vector3(_jumpStretch.x * 0.85f, _jumpStretch.y * 2.35f, _jumpStretch.z * 0.85f);
        _rendModify.Enable_RefreshScale();

        // Calling Stop before Play restarts the clip even if an earlier jump sound is still
        // playing.
        _creepJumpAsrc.Stop();
        _creepJumpAsrc.Play();
    }
    #endregion

    #region Targeting and Aggro Handler
    /// <summary>
    /// True only when the object is in this creep's scene, the creep is ACTIVE, its definition
    /// allows aggro and it has no current target. Any existing target blocks detection of a new
    /// one.
    /// </summary>
    public bool CanDetectAggroTarget(GameObject _targetableObject)
    {
        if (_targetableObject.scene != gameObject.scene)
        {
            return false;
        }

        if (_currentCreepCondition != CreepCondition.ACTIVE)
        {
            // Prevent the creep from having a 2 step aggro detection.
            return false;
        }

        if (!_scriptCreep._canAggro)
        {
            return false;
        }

        if (_aggroedNetObj)
        {
            return false;
        }

        return true;
    }
    /// <summary>
    /// Server entry point for the aggro icon; the value is forwarded unchanged to every client.
    /// </summary>
    [ServerCallback]
    public void Init_AggroIcon(int _value)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        Rpc_PlayAggroIcon(_value);
    }

    [ClientRpc]
    void Rpc_PlayAggroIcon(int _value)
    {
        if (!Player._mainPlayer)
        {
            return;
        }
        if (Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        // Do not show icon when the creep is far away.
        float _distance = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
        // Clients whose main player is 125 units or more from the creep skip the icon and the
        // sound.
        if (_distance >= 125)
        {
            return;
        }

        // Value 0 plays the interest animation; value 1 plays the notice animation plus the aggro
        // sound if it is not already playing. Other values do nothing.
        switch (_value)
        {
            case 0:
                {
                    // Interest Value
                    _aggroIconAnim.CrossFade("_aggroIconAnim_interested", 0, 0);
                    break;
                }
            case 1:
                {
                    // Aggro Value
                    _aggroIconAnim.CrossFade("_aggroIconAnim_notice", 0, 0);

                    if (!_creepAggroASrc.isPlaying)
                    {
                        _creepAggroASrc.Play();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Adds threat for a player: that player's slot gains _value and every other slot loses the
    /// same amount. Calls are ignored for other scenes, creeps that cannot aggro, values of 0 or
    /// less, non-Player objects, and players who are not in game, are dead or are buffering.
    /// </summary>
    [ServerCallback]
    public void Server_AddThreat(NetworkIdentity _netObj, float _value)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (_netObj.gameObject.scene != gameObject.scene)
        {
            return;
        }

        if (!_scriptCreep._canAggro)
        {
            return;
        }

        if (_value <= 0)
        {
            return;
        }

        if (_netObj.TryGetComponent(out Player _p))
        {
            if (_p._currentGameCondition != GameCondition.IN_GAME)
            {
                return;
            }
            if (_p._currentPlayerCondition == PlayerCondition.DEAD)
            {
                return;
            }
            if (_p._bufferingStatus)
            {
                // Do not interact on this player if the player is buffering status.
                return;
            }

            bool _hasEntry = false;
            #region Creep Threat Slot List Modification
            if (_creepThreatSlots.Count <= 0)
            {
                CreepThreatSlot _newSlot = new CreepThreatSlot
                {
                    _netObj = _netObj,
                    _player = _p,
                    _currentThreat = _value
                };

                _creepThreatSlots.Add(_newSlot);
            }
            else
            {
                // Example with slots A = 20 and B = 10: threat 5 from A leaves A = 25 and B = 5.
                // Other slots can go negative, since nothing here clamps them.
                for (int i = 0; i < _creepThreatSlots.Count; i++)
                {
                    if (_creepThreatSlots[i]._netObj == _netObj)
                    {
                        _creepThreatSlots[i]._currentThreat += _value;
                        _hasEntry = true;
                    }
                    else
                    {
                        _creepThreatSlots[i]._currentThreat -= _value;
                    }

                    // On the last index, if no slot matched, a new slot for this player is
                    // appended with _value as its threat.
                    if (i >= _creepThreatSlots.Count - 1)
                    {
                        if (!_hasEntry)
                        {
                            CreepThreatSlot _newSlot = new CreepThreatSlot
                            {
                                _netObj = _netObj,
                                _player = _p,
                                _currentThreat = _value
                            };

                            _creepThreatSlots.Add(_newSlot);
                        }
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Per-frame server aggro step. It toggles node patrolling, regenerates health when idle, lets
    /// the spawner assign a random nearby player, then resolves the highest threat and acts on the
    /// current target. Nothing here runs for creeps whose definition disallows aggro.
    /// </summary>
    [ServerCallback]
    void Server_HandleAggroParams()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        if (!_scriptCreep._canAggro)
        {
            return;
        }

        // Node patrolling is allowed only while there is no target.
        _pathFindCtrl._canPatrolNodes = !_aggroedNetObj;

        // Creep regenerates health if it hasnt been aggroed the whole time.
        if (!_aggroedNetObj && _parentCreepSpawner._playersWithinSpawnerRadius.Count <= 0)
        {
            // Regeneration is 1 health per frame, not per second: at 60 frames per second an idle
            // ACTIVE creep with no players in the spawner radius heals 60 per second until it
            // reaches max.
            if (_statusEntity._currentHealth < _statStruct._maxHealth && _currentCreepCondition == CreepCondition.ACTIVE)
            {
                _statusEntity._currentHealth += 1;
            }
        }

        // Spawners can now aggro the creeps.
        if (_parentCreepSpawner)
        {
            // Check if spawners can aggro the creeps.
            if (_parentCreepSpawner._aggroWithinRadius)
            {
                if (_currentCreepCondition == CreepCondition.ACTIVE)
                {
                    if (_statusEntity._currentHealth > 0)
                    {
                        if (!_aggroedNetObj)
                        {
                            if (_parentCreepSpawner._playersWithinSpawnerRadius.Count > 0)
                            {
                                // One random player in the spawner radius is checked per frame. If
                                // that player is buffering, hidden, not ACTIVE or still
                                // spawn-buffered, nobody is aggroed this frame, and a new random
                                // pick happens next frame.
                                Player _randomPlayerTagged = _parentCreepSpawner._playersWithinSpawnerRadius[UnityEngine.Random.Range(0, _parentCreepSpawner._playersWithinSpawnerRadius.Count)];

                                bool _canAggroDetection = !_randomPlayerTagged._bufferingStatus && !_randomPlayerTagged._isHidden && _randomPlayerTagged._currentPlayerCondition == PlayerCondition.ACTIVE && _randomPlayerTagged._spawnBuffer <= 0;

                                if (_canAggroDetection)
                                {
                                    NetworkIdentity _randomPlayerTaggedObject = _randomPlayerTagged.netIdentity;

                                    _aggroedNetObj = _randomPlayerTaggedObject;
                                    // A new target starts with 5 threat, and clients show the
                                    // notice icon (value 1).
                                    Server_AddThreat(_randomPlayerTaggedObject, 5f);
                                    Rpc_PlayAggroIcon(1);
                                }
                            }
                        }
                    }
                }
            }
        }

        Server_DetermineHighestAggro();
        Server_ActiveTargetBehavior();
    }

    /// <summary>
    /// Walks the threat slots. It drops slots whose player is gone, not ACTIVE or buffering; for a
    /// hidden player it also clears the target and sends awareness to the player's last position.
    /// Among the remaining slots, one at 140 threat or more takes the target at once and ends the
    /// walk. Otherwise each slot equal to the table's maximum is assigned in turn, so on a tie the
    /// last one in list order wins.
    /// </summary>
    void Server_DetermineHighestAggro()
    {
        if (_currentCreepCondition != CreepCondition.ACTIVE)
        {
            return;
        }

        if (_creepThreatSlots.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < _creepThreatSlots.Count; i++)
        {
            // Remove invalid threat entries.
            if (!_creepThreatSlots[i]._netObj || !_creepThreatSlots[i]._player)
            {
                _creepThreatSlots.RemoveAt(i);
            }
            else if (_creepThreatSlots[i]._player._currentPlayerCondition != PlayerCondition.ACTIVE)
            {
                _creepThreatSlots.RemoveAt(i);
            }
            else if (_creepThreatSlots[i]._player._bufferingStatus)
            {
                _creepThreatSlots.RemoveAt(i);
            }
            else if (_creepThreatSlots[i]._player._isHidden)
            {
                // Lose track of the hidden player and check its last position.
                _creepBehavior.Reset_Behavior();
                _pathFindCtrl._target = null;
                _aggroedNetObj = null;
                _creepAwareness.Init_InterestPoint(_creepThreatSlots[i]._player.transform.position);
                _creepThreatSlots.RemoveAt(i);
            }
            else
            {
                // Do not switch targets while attacking.
                if (_attackActionBuffer > 0)
                {
                    // While an attack action is running, targets do not switch, though invalid
                    // slots are still removed.
                    continue;
                }

                // Example: with slots at 150 and 200 and the 150 slot first in the list, the 150
                // slot wins, because the 140 threshold is checked before the maximum.
                if (_creepThreatSlots[i]._currentThreat >= 140)
                {
                    _aggroedNetObj = _creepThreatSlots[i]._netObj;
                    return;
                }

                if (_creepThreatSlots[i]._currentThreat == _creepThreatSlots.Max(x => x._currentThreat))
                {
                    _aggroedNetObj = _creepThreatSlots[i]._netObj;
                }
            }
        }
    }

    /// <summary>
    /// Applies the current target to the pathfinder each frame, turns to face it when stopped, and
    /// drops Player targets that can no longer be chased. Only Player targets are checked for
    /// dropping.
    /// </summary>
    void Server_ActiveTargetBehavior()
    {
        if (!_aggroedNetObj)
        {
            return;
        }

        // Reset the creep when no players are left within the spawner radius.
        if (_parentCreepSpawner)
        {
            // When the spawner resets creeps on an empty radius, awareness gets 1.5 s buffers
            // before Reset_Creep hands the creep back to the spawner, and the rest of this step is
            // skipped.
            if (_parentCreepSpawner._resetAggroedCreepsIfEmptyRadius && _parentCreepSpawner._playersWithinSpawnerRadius.Count <= 0)
            {
                _creepAwareness._assistAggroBuffer = 1.5f;
                _creepAwareness._interestToAggroBuffer = 1.5f;
                Reset_Creep();
                return;
            }
        }

        // With _ignoreAggroedTarget set, the creep keeps its target, but the pathfinder target is
        // not overwritten.
        if (!_ignoreAggroedTarget)
        {
            _pathFindCtrl._target = _aggroedNetObj.transform;
        }
        _pathFindCtrl._canPatrolNodes = false;

        // The body only turns toward the target when the pathfinder has stopped near it or pathing
        // is disabled.
        if (_pathFindCtrl._isStoppedAndNearTarget || _pathFindCtrl._disablePathing)
        {
            Server_FaceAggroedTarget();
        }

        // A Player target is dropped when it is not ACTIVE, is hidden or is buffering.
        // _playerTagged is cleared only if it is that same player.
        if (_aggroedNetObj.TryGetComponent(out Player _p))
        {
            // Drop the target if the player can no longer be chased.
            if (!(_p._currentPlayerCondition == PlayerCondition.ACTIVE && !_p._isHidden) || _p._bufferingStatus)
            {
                if (_playerTagged == _p)
                {
                    _playerTagged = null;
                }
                _pathFindCtrl._target = null;
                _aggroedNetObj = null;
            }
        }
    }

    /// <summary>
    /// Rotates the root toward the target on the horizontal plane. The lerp factor is 35.5 times
    /// deltaTime: at 60 frames per second that is about 0.59, closing more than half the remaining
    /// angle each frame. At about 35.5 frames per second or lower the factor reaches 1 and the turn
    /// completes at once.
    /// </summary>
    void Server_FaceAggroedTarget()
    {
        if (_currentCreepCondition != CreepCondition.ACTIVE)
        {
            return;
        }
        if (_pathFindCtrl._dontLookAtTarget)
        {
            return;
        }
        if (_ignoreAggroedTarget)
        {
            return;
        }
        if (_isParryStaggered)
        {
            return;
        }

        Vector3 _lookDirection = _aggroedNetObj.transform.position - transform.position;
        _lookDirection.y = 0;

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_lookDirection), 35.5f * Time.deltaTime);
    }

    /// <summary>
    /// Clears threat, target and pathfinder target, re-enables node patrol and sets
    /// _disableWanderBehavior. Callers decide whether to re-enable wandering afterwards:
    /// Reset_Creep does so at its end, while the death path leaves it set until
    /// Server_ApplySpawnConditions may clear it.
    /// </summary>
    [ServerCallback]
    void Reset_AggroParameters()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Reset creep aggro stats.
        if (_creepThreatSlots.Count > 0)
        {
            _creepThreatSlots.Clear();
        }
        _aggroedNetObj = null;
        _pathFindCtrl._target = null;
        _pathFindCtrl._canPatrolNodes = true;
        _wanderBehavior._disableWanderBehavior = true;
    }

    /// <summary>
    /// Returns an aggroed creep to its spawner. It plays the unspawn effect with a 0 delay, calls
    /// the spawner's Init_CreepSpawn, wipes aggro and the StatusEntity's synced conditions, and
    /// re-enables wandering last so the flag set by Reset_AggroParameters does not stay on.
    /// </summary>
    [ServerCallback]
    void Reset_Creep()
    {
        if (!NetworkServer.active)
        {
            return;
        }

        // Do creep unspawn.
        _parentCreepSpawner.Rpc_InitUnspawnEffect(transform.position + (Vector3.up * _scriptCreep._generalCreepVisual._targeterOffset), 0, this);

        if (_parentCreepSpawner)
        {
            _parentCreepSpawner.Init_CreepSpawn(this);
        }

        Reset_AggroParameters();

        _statusEntity._syncConditions.Clear();

        // Reset creep conditions.
        _wanderBehavior._disableWanderBehavior = false;
    }
    #endregion

    #region On Spawn (Server)
    /// <summary>
    /// Public spawn hook; only the server does any work.
    /// </summary>
    public void BaseCreep_OnSpawn()
    {
        Server_ApplySpawnConditions();
    }

    /// <summary>
    /// Brings a creep to ACTIVE. Kinematic and wander flags are updated on every call, but while
    /// the spawn-in buffer is running the rest is skipped, so calls within 1.25 s of a finished
    /// spawn do not rebuild stats. Otherwise it runs the behavior's spawn hook, rebuilds stats,
    /// clears targeting and stun state, briefly disables pathfinding, sets gravity, marks the creep
    /// ACTIVE and tells clients.
    /// </summary>
    [ServerCallback]
    void Server_ApplySpawnConditions()
    {
        if (!NetworkServer.active)
        {
            return;
        }
        if (!_scriptCreep._alwaysKinematic)
        {
            _creepRB.isKinematic = false;
        }
        if (_scriptCreep._pathfindParams._wanderingPathfinder)
        {
            _wanderBehavior._disableWanderBehavior = false;
        }
        if (_spawnInBuffer > 0)
        {
            return;
        }

        // The rigidbody collider center comes from shared StatLogics, not from the definition.
        _creepRigidbodyCollider.center = GameManager._current._statLogics._creepRigidbodyCenter;


        // Apply creep behavior on spawn.
        _creepBehavior.Server_Behavior_OnSpawn();

        // Stats are rebuilt on each spawn, which also refills health and mana.
        Server_InitCreepStatStruct();

        // Reset player tagged id.
        _playerTagged = null;
        _aggroedNetObj = null;
        _ignoreAggroedTarget = false;
        _creepThreatSlots.Clear();

        // Reset target.
        _pathFindCtrl._target = null;

        #region Reset Keybank
        // Reset stun params.
        _pathFindCtrl._pushCollider.enabled = false;
        _isCreepMugged = false;
        _isParryStaggered = false;

        // Reset movement.
        _isMoving = false;

        // Set jumping range.
        _pathFindCtrl.Disable_Pathfinding(UnityEngine.Random.Range(0.85f, 1.56f));
        #endregion

        #region Jumping / Gravity Parameters
        // Creeps will have no gravity.
        if (!_scriptCreep._ignoreGravity)
        {
            _pathFindCtrl._disableGravity = false;
        }
        else
        {
            _pathFindCtrl._disableGravity = true;
        }
        #endregion

        // Change creep condition to ACTIVE.
        _currentCreepCondition = CreepCondition.ACTIVE;

        // Set to idle animation for other players.
        Server_CrossFadeAnim("Empty", 0, 3);

        // Creep Effect Buffer
        _spawnInBuffer = 1.25f;

        // Clients play the spawn-in visuals after the server state has been set.
        Rpc_OnCreepSpawn();
    }

    /// <summary>
    /// Derives the synced StatStruct. Health, mana and stamina start from level curves at level
    /// minus one plus the definition's base values. Health and experience are then scaled by the
    /// nearby player count, the three pools are floored at 1, and modifier bonuses that scale with
    /// creep level are added. Current health and mana are then refilled.
    /// </summary>
    void Server_InitCreepStatStruct()
    {
        StatLogics _statLogics = GameManager._current._statLogics;
        _creepLevel = _scriptCreep._creepLevel;

        StatStruct _modifierStats = default(StatStruct);
        float _statModifierPercentage = 0f;
        float _experienceModifierPercentage = 0f;
        float _maxHealthBoostPercentage = 0f;

        int _maxHealth = (int)_statLogics._maxHealthCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxHealth;
        int _maxMana = (int)_statLogics._maxManaCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxMana;
        int _maxStamina = (int)_statLogics._maxStaminaCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxStamina;
        int _experience = _scriptCreep._creepStatStruct._experience;

        // Apply stat modifier bonuses.
        if (_scriptStatModifier)
        {
            _modifierStats = _scriptStatModifier._modifierStatStruct;
            // Modifier percentages grow with level: at level 10 with _creepStatModifierPercentage
            // 0.02 the factor is 0.2, so a modifier _maxHealth of 50 adds 10 health.
            _statModifierPercentage = _creepLevel * _scriptStatModifier._creepStatModifierPercentage;
            _experienceModifierPercentage = _creepLevel * _scriptStatModifier._experiencePercentage;
            _maxHealthBoostPercentage = _creepLevel * _scriptStatModifier._creepMaxHealthBoostPercentage;
            _statModifierTag = _scriptStatModifier._modifierTag;

            // When a modifier does not override the damage type, _creepDamageType keeps whatever
            // value it already had.
            if (_scriptStatModifier._overrideDamageType)
            {
                _creepDamageType = _scriptStatModifier._damageType;
            }
        }
        else
        {
            _creepDamageType = _scriptCreep._creepDamageType;
            _statModifierTag = string.Empty;
        }

        // Scale health and experience by the number of nearby players.
        int _playerCount = 0;
        // The player count is the spawner's radius list. It is replaced by the instance party's
        // peer count when the spawner belongs to an arena with an instance party.
        if (_parentCreepSpawner)
        {
            _playerCount = _parentCreepSpawner._playersWithinSpawnerRadius.Count;
        }

        if (_parentCreepSpawner._creepArena && _parentCreepSpawner._creepArena._patternInstanceManager && _parentCreepSpawner._creepArena._patternInstanceManager._instanceParty)
        {
            _playerCount = _parentCreepSpawner._creepArena._patternInstanceManager._instanceParty._syncPartyPeers.Count;
        }

        if (_playerCount > 1)
        {
            // The bonus is truncated before it is multiplied by the player count. Example: 100
            // health, modifier 0.5 and 3 players give (int)50 * 3 = 150, for 250 in total. With 0
            // or 1 player there is no bonus.
            int _bonusHealth = (int)(_maxHealth * GameManager._current._statLogics._creepMaxHealthModifier) * _playerCount;
            _maxHealth += _bonusHealth;

            int _bonusExperience = (int)(_experience * GameManager._current._statLogics._creepExperienceModifier) * _playerCount;
            _experience += _bonusExperience;
        }

        if (_maxHealth <= 0)
        {
            _maxHealth = 1;
        }
        if (_maxMana <= 0)
        {
            _maxMana = 1;
        }
        if (_maxStamina <= 0)
        {
            _maxStamina = 1;
        }

        // Each modifier term is truncated to int except the critical rates and evasion, which stay
        // fractional. The health boost multiplies the already scaled _maxHealth: 250 with a boost
        // factor of 0.1 adds 25. Evasion also adds the StatLogics base evasion.
        _statStruct = new StatStruct
        {
            _maxHealth = _maxHealth + (int)(_modifierStats._maxHealth * _statModifierPercentage) + (int)(_maxHealth * _maxHealthBoostPercentage),
            _maxMana = _maxMana + (int)(_modifierStats._maxMana * _statModifierPercentage),
            _maxStamina = _maxStamina + (int)(_modifierStats._maxStamina * _statModifierPercentage),
            _experience = _experience + (int)(_modifierStats._experience * _experienceModifierPercentage),
            _attackPower = _scriptCreep._creepStatStruct._attackPower + (int)(_modifierStats._attackPower * _statModifierPercentage),
            _defense = _scriptCreep._creepStatStruct._defense + (int)(_modifierStats._defense * _statModifierPercentage),
            _criticalRate = _scriptCreep._creepStatStruct._criticalRate + _modifierStats._criticalRate * _statModifierPercentage,
            _magicPower = _scriptCreep._creepStatStruct._magicPower + (int)(_modifierStats._magicPower * _statModifierPercentage),
            _rangePower = _scriptCreep._creepStatStruct._rangePower + (int)(_modifierStats._rangePower * _statModifierPercentage),
            _magicDefense = _scriptCreep._creepStatStruct._magicDefense + (int)(_modifierStats._magicDefense * _statModifierPercentage),
            _magicCriticalRate = _scriptCreep._creepStatStruct._magicCriticalRate + _modifierStats._magicCriticalRate * _statModifierPercentage,
            _evasion = _statLogics._baseEvasion + _scriptCreep._creepStatStruct._evasion + _modifierStats._evasion * _statModifierPercentage
        };

        _combatElement = _scriptCreep._combatElement;

        // Current health and mana start full at the new maxima.
        _statusEntity._currentHealth = _statStruct._maxHealth;
        _statusEntity._currentMana = _statStruct._maxMana;
    }

    /// <summary>
    /// Client spawn-in visuals. It resets animator layers, tint and scale, shows the model squashed
    /// to zero width, hides the shadow, plays the spawn effect and sound, then turns RenderModify's
    /// scale refresh back on after 0.65 s.
    /// </summary>
    [ClientRpc]
    void Rpc_OnCreepSpawn()
    {
        if (!Player._mainPlayer)
        {
            return;
        }
        // Only the host skips creeps in other scenes here; pure clients continue.
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            // Creep is simulated and is not visible to the main player.
            return;
        }

        if (!_creepObject)
        {
            return;
        }

        // Reset visuals.
        _creepAnim.CrossFade("Idle", 0);
        _creepAnim.CrossFade("Empty", 0, 2);

        // Reset material color.
        _rendModify._defaultColor = Color.white;
        _rendModify.Tint_Shader(Color.white);
        _rendModify._RefreshScale = false;

        _creepObject.SetActive(true);
        // The model starts at zero width and 8.85 height, and the shadow at zero.
        // Update_CreepParticleEffects grows the shadow back while ACTIVE.
        _creepObject.transform.localScale = new Vector3(0, 8.85f, 0);

        // Hide shadow.
        _shadowProjectionObject.transform.localScale = Vector3.zero;

        _spawnInEffect.gameObject.SetActive(true);
        _spawnInEffect.Play();

        Init_SpawnSound();

        // Invoke calls the method by name on RenderModify, so renaming that method stops this call
        // without a compile error.
        _rendModify.Invoke("Enable_RefreshScale", 0.65f);
    }
    #region SFX
    /// <summary>
    /// Plays the spawn effect's child AudioSource for a main player in the same scene. It is muted
    /// while that player is buffering and uses a random pitch between about 0.985 and 1.084.
    /// </summary>
    [ClientCallback]
    public void Init_SpawnSound()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        if (!Player._mainPlayer)
        {
            return;
        }
        if (Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        AudioSource _spawnASrc = _spawnInEffect.GetComponentInChildren<AudioSource>();
        _spawnASrc.mute = Player._mainPlayer._bufferingStatus;
        _spawnASrc.pitch = UnityEngine.Random.Range(0.9854382f, 1.0843763f);

        _spawnASrc.Play();
    }
    #endregion
    #endregion

    #region Events
    // Triggers when the creep is hurt or has been attacked.
    [ServerCallback]
    public void Server_BaseCreep_OnHurt()
    {
        // Server hurt hook: runs the model's CreepBehavior reaction, then broadcasts the hurt
        // effect.
        if (!NetworkServer.active)
        {
            return;
        }
        // Do custom code for creep logic.
        _creepBehavior.Behavior_OnHurt();

        Rpc_PlayCreepHurtEffect();
    }

    /// <summary>
    /// Client hurt feedback in the main player's scene: an optional pain sound at 0.45 volume, a
    /// 1.08 x 1.15 x 1.08 stretch of the visual scale, a red tint passed to RenderModify's shader
    /// refresh, and blood particles.
    /// </summary>
    [ClientRpc]
    public void Rpc_PlayCreepHurtEffect()
    {
        if (!Player._mainPlayer)
        {
            return;
        }
        if (Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        if (_scriptCreep._generalCreepAudio._painSfx)
        {
            _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._painSfx, 0.45f);
        }

        // Temporary stretch the creep to indicate being hurt.
        Vector3 _hurtStretch = Vector3.one * _scriptCreep._generalCreepVisual._creepVisualScale;
        _creepObject.transform.localScale = new Vector3(_hurtStretch.x * 1.08f, _hurtStretch.y * 1.15f, _hurtStretch.z * 1.08f);

        _rendModify.Tint_Shader(Color.red);
        _rendModify.Enable_RefreshShader();

        _bloodEffect.Play();
    }

    #region Virtual Event
    // Called when a creep is in a dying condition.
    [ServerCallback]
    public virtual void BaseCreep_OnDeath()
    {
        // Server entry point for death. It returns for creeps already DEAD, so repeated calls do
        // not double-count kills or rewards, and it returns for unkillable creeps.
        if (!NetworkServer.active)
        {
            return;
        }

        if (_currentCreepCondition == CreepCondition.DEAD)
        {
            return;
        }

        if (_scriptCreep._unkillable)
        {
            return;
        }

        Server_OnDeathCondition();
        Rpc_InitCreepDeathParams();
    }
    #endregion

    // Triggers when the creep is in a dead condition.
    [ServerCallback]
    public void Server_OnDeathCondition()
    {
        // Server death handling, in this order: start the respawn countdown, mark DEAD, play the
        // death animation everywhere, stop behavior and pushing, optionally go kinematic, hand the
        // current target to awareness before Reset_AggroParameters clears it, update spawner
        // counters, award rewards, then start the unspawn effect with the definition's despawn
        // time.
        if (!NetworkServer.active)
        {
            return;
        }

        // Do respawn buffer.
        if (_setRespawnBuffer > 0)
        {
            // Adds 0 to 2.5 s of random spread: a configured 10 s gives 10 to 12.5 s.
            _respawnBuffer = _setRespawnBuffer + UnityEngine.Random.Range(0, 2.5f);
        }

        // Reset awareness.
        _creepAwareness._onDeathBuffer = 0.26f;

        // Change Visual to DEAD.
        _currentCreepCondition = CreepCondition.DEAD;

        // Play animation.
        Server_CrossFadeAnim("Death", 0, 3);

        // Stop behavior.
        _creepBehavior.Reset_Behavior();

        // Disable push collider to prevent dead corpses from pushing other creeps.
        _creepPushCollider.enabled = false;

        // Make rigidbody kinematic to stop forces from deviating.
        if (_scriptCreep._makeKinematicOnDeath)
        {
            _creepRB.isKinematic = true;
        }

        // Pass the aggroed target to the creep awareness script.
        _creepAwareness._aggroTargetBeforeDeath = _aggroedNetObj;
        // Reset aggro parameters.
        Reset_AggroParameters();

        // Do creep counter update.
        if (_parentCreepSpawner._deathCounterTrigger)
        {
            _parentCreepSpawner._deathCounterTrigger.Add_Counter();
        }

        // Increment spawner creep kill count.
        if (_parentCreepSpawner._creepArena)
        {
            _parentCreepSpawner._creepArena._killedCreepsInWave++;
        }

        _parentCreepSpawner._currentKillCount++;

        // Do things when creep dies.
        Server_AwardPlayerDeathBonuses();

        _parentCreepSpawner.Rpc_InitUnspawnEffect(transform.position + (Vector3.up * _scriptCreep._generalCreepVisual._targeterOffset), _scriptCreep._generalCreepVisual._deathAnimDespawnTime, this);
    }

    /// <summary>
    /// Rewards go through _playerTagged only. Solo players get quest kill progress and full
    /// experience, and party members are handled by Server_AwardPartyDeathBonuses. With no tagged
    /// player, nobody is rewarded.
    /// </summary>
    void Server_AwardPlayerDeathBonuses()
    {
        // Solo player rewards.
        if (_playerTagged && !_playerTagged._partyObject)
        {
            PlayerQuesting _playerQuesting = _playerTagged.GetComponent<PlayerQuesting>();
            _playerQuesting.Target_Query_CreepKillProgress(_scriptCreep._creepName);
            Server_AwardExperience(_playerTagged, 1f);
        }

        // Party rewards.
        if (_playerTagged && _playerTagged._partyObject)
        {
            Server_AwardPartyDeathBonuses();
        }
    }

    /// <summary>
    /// Each party peer in the tagged player's map instance who is not dead or buffering can earn
    /// experience and quest progress. Each reward is gated by its own distance limit measured from
    /// the tagged player.
    /// </summary>
    void Server_AwardPartyDeathBonuses()
    {
        PartyObjectBehavior _partyObject = _playerTagged._partyObject;

        for (int i = 0; i < _partyObject._syncPartyPeers.Count; i++)
        {
            Player _peer = _partyObject._syncPartyPeers[i];

            if (_peer._playerMapInstance != _playerTagged._playerMapInstance)
            {
                continue;
            }
            if (_peer._currentPlayerCondition == PlayerCondition.DEAD)
            {
                continue;
            }
            if (_peer._bufferingStatus)
            {
                continue;
            }

            float _peerDistance = Vector3.Distance(_playerTagged.transform.position, _peer.transform.position);

            if (_peerDistance <= GameManager._current._statLogics._partyExperienceProximity)
            {
                // Split experience depending on the party size.
                float _expPercentage = 1f;
                // Experience share per peer depends on party size: with 2 members each gets 0.85
                // (1.7 in total), with 5 each gets 0.35. Sizes outside 1 to 5 keep 1.
                switch (_partyObject._syncPartyPeers.Count)
                {
                    case 1:
                        _expPercentage = 1f;
                        break;
                    case 2:
                        _expPercentage = 0.85f;
                        break;
                    case 3:
                        _expPercentage = 0.65f;
                        break;
                    case 4:
                        _expPercentage = 0.45f;
                        break;
                    case 5:
                        _expPercentage = 0.35f;
                        break;
                }

                Server_AwardExperience(_peer, _expPercentage);
            }

            if (_peerDistance <= GameManager._current._statLogics._partyQuestPointProximity)
            {
                PlayerQuesting _peerQuesting = _peer.GetComponent<PlayerQuesting>();
                _peerQuesting.Target_Query_CreepKillProgress(_scriptCreep._creepName);
            }
        }
    }

    /// <summary>
    /// Experience is the gain curve at the creep's level (not level minus one) plus the synced
    /// experience stat, then scaled and truncated: curve 40 plus stat 20 at 0.85 gives 51. Null
    /// players are skipped.
    /// </summary>
    void Server_AwardExperience(Player _p, float _percentage)
    {
        if (!_p)
        {
            return;
        }

        PlayerStats _playerStats = _p.GetComponent<PlayerStats>();
        int _experience = (int)GameManager._current._statLogics._experienceGainCurve.Evaluate(_creepLevel) + _statStruct._experience;
        _experience = (int)(_experience * _percentage);

        _playerStats.GainExp(_experience, _creepLevel);
    }

    #region Death Callback RPC
    /// <summary>
    /// Client death visuals for every client whose main player exists and is not buffering,
    /// followed by loot.
    /// </summary>
    [ClientRpc]
    void Rpc_InitCreepDeathParams()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        // Do not play death effect when the player is buffering.
        if (Player._mainPlayer._bufferingStatus)
        {
            return;
        }

        // Play started effect.
        if (_scriptCreep._generalCreepAudio._deathSfx)
        {
            _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._deathSfx, 0.65f);
        }

        // Creep Gibbing Params.
        if (_statusEntity._currentHealth <= -10 && _scriptCreep._generalCreepVisual._canGib)
        {
            // Overkill to -10 health or below gibs creeps whose definition allows it. Otherwise
            // blood plays and the model's scale is set directly, with RenderModify's scale refresh
            // turned off.
            Client_CreepGiblets();
        }
        else
        {
            #region Creep Effect
            _rendModify._RefreshScale = false;
            _bloodEffect.Play();

            float _baseVisualScale = _scriptCreep._generalCreepVisual._creepVisualScale;
            if (_scriptStatModifier)
            {
                _baseVisualScale += _scriptStatModifier._creepScaleAdd;
            }

            _creepObject.transform.localScale = Vector3.one * _baseVisualScale;
            #endregion
        }

        Client_DropLoot();
    }

    /// <summary>
    /// Plays the gib particles and, if enabled, their sound. It shakes the camera when the main
    /// player is within 38.5 units, then hides the model.
    /// </summary>
    void Client_CreepGiblets()
    {
        _gibEffect.Play();

        AudioSource _gibASrc = _gibEffect.gameObject.GetComponentInChildren<AudioSource>(true);
        if (_gibASrc.enabled)
        {
            _gibASrc.Play();
        }

        // Shake the camera when the main player is close.
        if (Player._mainPlayer)
        {
            float _distance = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
            if (_distance <= 38.5f)
            {
                CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset);
            }
        }

        _rendModify._RefreshScale = false;
        Toggle_ModelRend(false);
    }

    /// <summary>
    /// Each client drops loot locally for its own main player. Drop lists are rebuilt before the
    /// range check, so _itemDrops is updated even when this client drops nothing.
    /// </summary>
    void Client_DropLoot()
    {
        Client_ApplyItemDrops();

        if (!Client_CanDropLoot())
        {
            return;
        }

        NetworkIdentity _mainPlayerNetObj = Player._mainPlayer.netIdentity;

        float _currencyPercentage = 1f;
        if (_scriptStatModifier)
        {
            _currencyPercentage = _scriptStatModifier._currencyDropPercentage;
        }

        // Currency uses the modifier's drop percentage, or 1 when there is no modifier.
        _itemDropEntity.Client_DropCurrency(_itemDropEntity._currencyRate, _currencyPercentage);
        _itemDropEntity.Client_DropItems(_mainPlayerNetObj);
    }

    /// <summary>
    /// Base drops, plus the definition's extra drops for modified creeps when a modifier is active.
    /// </summary>
    void Client_ApplyItemDrops()
    {
        List<ItemDrop> _itemDrops = new List<ItemDrop>();
        _itemDrops.AddRange(_scriptCreep._itemDrops);

        if (_scriptStatModifier)
        {
            _itemDrops.AddRange(_scriptCreep._statModifiedCreepDrops);
        }

        _itemDropEntity._itemDrops = _itemDrops.ToArray();
    }

    /// <summary>
    /// False for a host whose main player is in another scene, or when the main player is 125 units
    /// or more away.
    /// </summary>
    bool Client_CanDropLoot()
    {
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return false;
        }

        float _distance = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
        if (_distance >= 125)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Client tint request; ignored until the model exists.
    /// </summary>
    [ClientRpc]
    public void Rpc_TintRender(Color _colorTint)
    {
        if (!_creepObject)
        {
            return;
        }

        _rendModify.Tint_Shader(_colorTint);
    }

    /// <summary>
    /// Shows or hides the model's renderers on this client, and always hides them when there is no
    /// main player. The shadow projection's first child goes to the Default layer only when shown
    /// in the main player's scene, and to the Cull Object Render layer otherwise.
    /// </summary>
    [ClientCallback]
    public void Toggle_ModelRend(bool _isTrue)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        if (!Player._mainPlayer)
        {
            _isTrue = false;
        }

        if (!_creepObject)
        {
            return;
        }

        // Disable shadow projection if not the same scene as the main player.
        if (_shadowProjectionObject)
        {
            GameObject _shadowProjectionChild = _shadowProjectionObject.transform.GetChild(0).gameObject;
            if (Player._mainPlayer && gameObject.scene == Player._mainPlayer.gameObject.scene)
            {
                if (_isTrue)
                {
                    _shadowProjectionChild.layer = LayerMask.NameToLayer("Default");
                }
                else
                {
                    _shadowProjectionChild.layer = LayerMask.NameToLayer("Cull Object Render");
                }
            }
            else
            {
                _shadowProjectionChild.layer = LayerMask.NameToLayer("Cull Object Render");
            }
        }

        // Toggle sub-meshes.
        for (int i = 0; i < _meshRends.Length; i++)
        {
            _meshRends[i].enabled = _isTrue;
        }

        for (int i = 0; i < _otherMeshRends.Length; i++)
        {
            _otherMeshRends[i].enabled = _isTrue;
        }
    }
    #endregion
    #endregion

    #region Post Rendering Handler
    /// <summary>
    /// Visual driver that also runs on a dedicated server. It hides the model when a client has no
    /// main player or while disconnecting, detaches the model from the root the first time, then
    /// updates the tag, effects and model placement.
    /// </summary>
    private void Update_CreepObject()
    {
        if (!_creepObject)
        {
            return;
        }

        if (!Player._mainPlayer && !isServerOnly)
        {
            Toggle_ModelRend(false);
            return;
        }

        if (InGameUI._current._isDisconnecting)
        {
            Toggle_ModelRend(false);
            return;
        }

        // Unparent the creeps.
        if (_creepObject.transform.parent == transform)
        {
            // Once unparented, the model no longer follows the root through the hierarchy;
            // Update_DeathEffect and Update_RenderSimulation_Scene move it every frame.
            _creepObject.transform.SetParent(null);
        }

        Update_CreepNameTag();
        Update_CreepParticleEffects();
        Update_DeathEffect();
        Update_RenderSimulation_Scene();
    }

    /// <summary>
    /// Mutes every cached AudioSource when there is no main player or the creep is in a different
    /// scene from it.
    /// </summary>
    [ClientCallback]
    private void Handle_AudioCache()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (_aSrcCache.Length == 0)
        {
            return;
        }

        for (int i = 0; i < _aSrcCache.Length; i++)
        {
            if (!Player._mainPlayer)
            {
                _aSrcCache[i].mute = true;
            }
            else
            {
                _aSrcCache[i].mute = gameObject.scene != Player._mainPlayer.gameObject.scene;
            }
        }
    }

    /// <summary>
    /// Runs on server and clients alike, feeding the synced moving and stagger flags into the
    /// animator.
    /// </summary>
    public void Update_CreepAnimation()
    {
        _creepAnim.SetBool("_isMoving", _isMoving);
        _creepAnim.SetBool("_parryStaggered", _isParryStaggered);
    }
    #region ANIM SCRIPT
    /// <summary>
    /// Server-side cross-fade: plays on the server's animator, then on every client through the
    /// RPC.
    /// </summary>
    [ServerCallback]
    public void Server_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!NetworkServer.active)
        {
            return;
        }
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }
    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);

        Animation_Callback(_animName);
    }
    /// <summary>
    /// Delayed cross-fade: the server starts its own coroutine, and the RPC starts one on each pure
    /// client. The isServer check below keeps a host from running it twice.
    /// </summary>
    [ServerCallback]
    public void Server_CrossFadeAnimTimed(string _animName, float _animFadeTime, int _animLayer, float _delay)
    {
        if (!NetworkServer.active)
        {
            return;
        }

        StartCoroutine(CrossFadeAnim_Timed(_delay, _animName, _animFadeTime, _animLayer));
        Rpc_CrossFadeAnim_Timed(_animName, _animFadeTime, _animLayer, _delay);

    }
    [ClientRpc]
    public void Rpc_CrossFadeAnim_Timed(string _animName, float _animFadeTime, int _animLayer, float _delay)
    {
        // Servers dont need to call this, it is already called in another calback.
        if (isServer)
        {
            return;
        }
        StartCoroutine(CrossFadeAnim_Timed(_delay, _animName, _animFadeTime, _animLayer));
    }
    /// <summary>
    /// Waits the given seconds, then cross-fades and runs the animation callback.
    /// </summary>
    IEnumerator CrossFadeAnim_Timed(float _time, string _animName, float _animFadeTime, int _animLayer)
    {
        yield return new WaitForSeconds(_time);
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
        Animation_Callback(_animName);
    }

    /// <summary>
    /// Client-only extras per animation name; only "Hurt_Heavy" does anything, stretching the model
    /// to 1.08 x 2 x 1.08 of its visual scale.
    /// </summary>
    [ClientCallback]
    void Animation_Callback(string _animName)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        switch (_animName)
        {
            case "Hurt_Heavy":
                {
                    // Temporary stretch the creep to indicate a heavy hit.
                    Vector3 _visScale = Vector3.one * _scriptCreep._generalCreepVisual._creepVisualScale;
                    _creepObject.transform.localScale = new Vector3(_visScale.x * 1.08f, _visScale.y * 2, _visScale.z * 1.08f);
                    break;
                }
            default:
                {
                    // No actions.
                    break;
                }
        }
    }
    #endregion

    /// <summary>
    /// The name tag follows the root in world space after being detached: it snaps when 20.65 units
    /// or more away, and otherwise lerps at 20.5 times deltaTime. A server-only instance hides it,
    /// and with enemy name tags turned off in settings the tag is not moved.
    /// </summary>
    void Update_CreepNameTag()
    {
        if (isServerOnly)
        {
            _creepTagPos.gameObject.SetActive(false);
            return;
        }

        if (_creepTagPos.parent == transform)
        {
            // Unparent the tag.
            _creepTagPos.SetParent(null);
        }

        // Name Tag Visibility.
        if (!SettingsManager._current._displayEnemyNameTags.isOn)
        {
            return;
        }

        float _tagPosDist = Vector3.Distance(transform.position, _creepTagPos.position);
        if (_tagPosDist >= 20.65f)
        {
            _creepTagPos.position = transform.position;
        }
        else
        {
            _creepTagPos.position = Vector3.Lerp(_creepTagPos.position, transform.position, 20.5f * Time.deltaTime);
        }
    }
    #region Effect Simulators
    /// <summary>
    /// Per-frame client visual sync from the definition: blood and gib colors (each effect needs a
    /// sub-emitter at index 0), shadow size, effect sizes and offsets, audio pitch, RenderModify's
    /// target scale with any modifier scale added, and the parry stagger effect.
    /// </summary>
    void Update_CreepParticleEffects()
    {
        GeneralCreepVisual _creepVisual = _scriptCreep._generalCreepVisual;

        #region Color Settings
        ParticleSystem.MainModule _bloodMainModule = _bloodEffect.main;
        ParticleSystem.SubEmittersModule _bloodSubModules = _bloodEffect.subEmitters;
        ParticleSystem.MainModule _bloodSubModule_1 = _bloodSubModules.GetSubEmitterSystem(0).main;

        _bloodMainModule.startColor = _creepVisual._creepBloodColor;
        _bloodSubModule_1.startColor = _creepVisual._creepBloodSubColor;

        ParticleSystem.MainModule _gibMainModule = _gibEffect.main;
        ParticleSystem.SubEmittersModule _gibSubModules = _gibEffect.subEmitters;
        ParticleSystem.MainModule _gibSubModule_1 = _gibSubModules.GetSubEmitterSystem(0).main;

        _gibMainModule.startColor = _creepVisual._creepGibColor;
        _gibSubModule_1.startColor = _creepVisual._creepGibSubColor;
        #endregion


        // Toggle Visibility of Shadow Objects.
        if (_currentCreepCondition == CreepCondition.ACTIVE)
        {
            // The shadow grows back toward its configured scale while ACTIVE, which undoes the
            // zero scale set in Rpc_OnCreepSpawn; in any other condition it is hidden.
            _shadowProjectionObject.transform.localScale = Vector3.Lerp(_shadowProjectionObject.transform.localScale, Vector3.one * _creepVisual._shadowProjectionScale, 8.5f * Time.deltaTime);
        }
        else
        {
            _shadowProjectionObject.transform.localScale = Vector3.zero;
        }

        _bloodEffect.transform.localScale = Vector3.one * _creepVisual._bloodEffectSize;
        _gibEffect.transform.localPosition = _creepVisual._targeterOffset * Vector3.up;
        _gibEffect.transform.localScale = Vector3.one * _creepVisual._gibEffectSize;

        _aggroIconPos.localPosition = Vector3.up * _creepVisual._aggroiconYPosition;
        _spawnInEffect.transform.localPosition = Vector3.up * _creepVisual._targeterOffset;

        _parryStaggerEffect.transform.localPosition = new Vector3(0, _creepVisual._lockonArrowOffset, 0);

        #region Dynamic Audio Source
        _creepDynamicASrc.pitch = _scriptCreep._generalCreepAudio._dynamicAudioPitch;
        #endregion

        #region Refresh Rend Parameters
        // Example: a visual scale of 1.2 with a modifier _creepScaleAdd of 0.3 gives 1.5.
        float _baseVisualScale = _creepVisual._creepVisualScale;
        if (_scriptStatModifier)
        {
            _baseVisualScale += _scriptStatModifier._creepScaleAdd;
        }

        _rendModify._setVisualScale = _baseVisualScale;
        #endregion

        #region Parry Stagger Simulation
        if (_isParryStaggered && !_parryStaggerEffect.isPlaying)
        {
            if (!_creepParryStaggerAsrc.isPlaying)
            {
                _creepParryStaggerAsrc.Play();
            }

            _parryStaggerEffect.Play();
        }
        else
        {
            _parryStaggerEffect.Stop();
        }
        #endregion
    }

    /// <summary>
    /// Only acts on living ACTIVE creeps. It shows the model only in the main player's scene and
    /// pulls the detached model toward the root with a lerp factor of 20.5 times deltaTime. The
    /// model keeps its rotation while staggered, copies the root's rotation when not tracking a
    /// target, and otherwise turns toward the target on the horizontal plane.
    /// </summary>
    void Update_DeathEffect()
    {
        if (_currentCreepCondition != CreepCondition.ACTIVE || _statusEntity._currentHealth <= 0)
        {
            return;
        }

        Toggle_ModelRend(Player._mainPlayer && gameObject.scene == Player._mainPlayer.gameObject.scene);

        if (_isParryStaggered)
        {
            // Smoothly stay rooted.
            _creepObject.transform.SetPositionAndRotation(Vector3.Lerp(_creepObject.transform.position, transform.position, 20.5f * Time.deltaTime), _creepObject.transform.rotation);
        }
        else
        {
            if (Fun_CreepNotAggroed())
            {
                _creepObject.transform.SetPositionAndRotation(Vector3.Lerp(_creepObject.transform.position, transform.position, 20.5f * Time.deltaTime), transform.rotation);
            }
            else
            {
                Vector3 _positionDirection = _aggroedNetObj.transform.position - transform.position;
                _positionDirection.y = 0;

                // Smoothly rotate towards the aggroed target.
                _creepObject.transform.SetPositionAndRotation(
                                    Vector3.Lerp(_creepObject.transform.position, transform.position, 20.5f * Time.deltaTime),
                                    Quaternion.Lerp(_creepObject.transform.rotation, Quaternion.LookRotation(_positionDirection), 35.5f * Time.deltaTime));
            }
        }
    }
    /// <summary>
    /// True when the model should not turn toward a target: there is none, it is being ignored, or
    /// the pathfinder forbids looking at it.
    /// </summary>
    bool Fun_CreepNotAggroed()
    {
        if (!_aggroedNetObj)
        {
            return true;
        }
        if (_ignoreAggroedTarget)
        {
            return true;
        }
        if (_pathFindCtrl._dontLookAtTarget)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// For creeps that are not ACTIVE, the model snaps to the root every frame and is hidden while
    /// the main player is buffering.
    /// </summary>
    void Update_RenderSimulation_Scene()
    {
        if (_currentCreepCondition == CreepCondition.ACTIVE)
        {
            return;
        }

        // Hide renderers when in buffering.
        if (Player._mainPlayer && Player._mainPlayer._bufferingStatus)
        {
            // Stop rendering during dead simulation.
            Toggle_ModelRend(false);
        }

        _creepObject.transform.SetPositionAndRotation(transform.position, transform.rotation);
    }
    #endregion
    #endregion
    #endregion

    #region Weaver
    /// <summary>
    /// Property wrappers over six synced fields; each setter goes through GeneratedSyncVarSetter
    /// with its own bit value and no hook.
    /// </summary>
    public string Network_creepNameID { get => _creepNameID; set => GeneratedSyncVarSetter(value, ref _creepNameID, 2UL, null); }
    public bool Network_isTargetable { get => _isTargetable; set => GeneratedSyncVarSetter(value, ref _isTargetable, 8UL, null); }
    public StatStruct Network_statStruct { get => _statStruct; set => GeneratedSyncVarSetter(value, ref _statStruct, 32UL, null); }
    public CreepCondition Network_currentCreepCondition { get => _currentCreepCondition; set => GeneratedSyncVarSetter(value, ref _currentCreepCondition, 64UL, null); }
    public NetworkIdentity Network_aggroedNetObj { get => _aggroedNetObj; set => GeneratedSyncVarSetter(value, ref _aggroedNetObj, 128UL, null); }
    public bool Network_ignoreAggroedTarget { get => _ignoreAggroedTarget; set => GeneratedSyncVarSetter(value, ref _ignoreAggroedTarget, 256UL, null); }
    #endregion
}
