/*
 * Server-side steering for a Rigidbody creep. Each physics step it applies custom gravity, then
 * turns toward _target and pushes forward, using raycasts from _blockRayCaster to slide along
 * obstacles. Near the target it stops and, when path nodes are set, cycles _target through them
 * after a wait. Other code can add a short forward dash, or suspend pathing and facing for a time,
 * through Invoke timers. Colliding creeps push each other apart.
 */
using UnityEngine;
using UnityEngine.Events;
using Mirror;

[RequireComponent(typeof(Rigidbody))]
#region Variables
public class RaycastPathFinder : NetworkBehaviour
{
    private Creep _creep;
    private Rigidbody _rb;
    /// <summary>
    /// Component mask that drops the y axis when used with Vector3.Scale.
    /// </summary>
    private static Vector3 XZ = new Vector3(1, 0, 1);

    #region Pathfinding
    [Header("Raycast Pathfinder")]
    public Transform _target;
    public Collider _pushCollider = null;
    [SerializeField] private LayerMask _layer;

    [Header("Pathfinding")]
    public Transform _blockRayCaster = null;
    private Vector3 blockDirection;
    private Vector3 escapeDirection;
    public float marginCollision = 3f;

    private RaycastHit _hit;
    [Space]
    public bool _disablePathing = false;
    [SyncVar]
    public bool _dontLookAtTarget = false;
    public bool _blocked = false;
    private float _blockedTime = 0f;

    [Header("Pathing Nodes")]
    public Transform[] _pathFindNodes = new Transform[0];
    public float _timeBetweenNodes = 1f;
    private float _currentTimeBetweenNodes = 0f;
    public bool _canPatrolNodes = true;
    private int _currentNodeIndex = 0;
    /// <summary>
    /// Wraps around the node array: with 3 nodes, setting 3 gives 0 and setting -1 gives 2.
    /// </summary>
    public int CurrentNodeIndex
    {
        get { return _currentNodeIndex; }
        set
        {
            if (value < 0)
            {
                value = _pathFindNodes.Length - 1;
            }
            if (value > _pathFindNodes.Length - 1)
            {
                value = 0;
            }
            _currentNodeIndex = value;
        }
    }
    #endregion Pathfinding

    #region Movement
    [Header("Movement Params")]
    public float _baseMovSpeed;
    public float _currentMovSpeed;
    public float _turnSpeed;
    #endregion Movement

    #region Gravity
    [Header("Gravity")]
    public float gravityScale = 8f;
    public float _gravityBuffer = 0f;
    public bool _disableGravity = false;

    [Space]
    public float _groundDetection = 1.5f;
    public bool _isGrounded = false;

    private Vector3 _gravity = Vector3.zero;
    #endregion Gravity

    #region Stopping
    [Header("Target Stopping Distance")]
    public float _targetStoppingDistance = 6.5f;

    public float _distanceToTarget = 0f;
    public bool _isStoppedAndNearTarget = false;
    #endregion Stopping

    private bool _initDash = false;
    private float _dashVelocity = 0f;

    #endregion Variables

    #region Mirror Callbacks
    void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        // The body is kinematic wherever isServer reads false here; in that case Handle_Gravity
        // returns immediately.
        _rb.isKinematic = !isServer;
        _creep = GetComponent<Creep>();
    }

    [ServerCallback]
    private void Update()
    {
        if (!NetworkServer.active) { return; }

        // Clamps both speeds so a negative value can never drive the creep backwards.
        if (_baseMovSpeed < 0)
        {
            _baseMovSpeed = 0;
        }
        if (_currentMovSpeed < 0)
        {
            _currentMovSpeed = 0;
        }
    }

    [ServerCallback]
    private void FixedUpdate()
    {
        if (!NetworkServer.active) { return; }

        // Gravity runs before steering, so the grounded flag is fresh when forces are added.
        Handle_Gravity();
        Handle_FollowTarget();
    }

    [ServerCallback]
    private void Handle_FollowTarget()
    {
        if (!NetworkServer.active) { return; }

        // Runs before the null-target check, so node patrol can assign a target even when none is
        // set.
        SelfCheckIfPathNodesCanBeUsed();

        if (!_target)
        {
            _distanceToTarget = 0;
            _isStoppedAndNearTarget = false;
            return;
        }

        // A target that has moved to another scene is dropped rather than chased.
        if (_target.gameObject.scene != gameObject.scene)
        {
            _target = null;
            return;
        }

        if (_initDash)
        {
            // Added every fixed step while the dash flag is set, i.e. for 0.35 s after
            // VelocityDash_Forward.
            _rb.AddRelativeForce(_dashVelocity * Vector3.forward, ForceMode.Acceleration);
        }

        // Order matters: the blocked state sets the push collider, distance decides stopping, and
        // both facing and moving read _isStoppedAndNearTarget.
        SetDisableIfBlocked();
        SelfCheckDistance();
        SelfCheckIfShouldLookAtTarget();
        SelfCheckIfShouldPathToTarget();
    }

    /// <summary>
    /// Returns the steering direction. When unblocked, a ray of length marginCollision is cast
    /// toward the target; hitting anything else enters the blocked state, storing the wall's inward
    /// direction and a tangent escape chosen to lie within 90° of the desired direction. Head-on
    /// example: wall normal (0,0,-1) crossed with up gives (1,0,0), which is exactly 90° from a +z
    /// target, so (-1,0,0) is used.
    /// </summary>
    [ServerCallback]
    private Vector3 RayPath(Transform target)
    {
        if (!NetworkServer.active) { return new Vector3(); }
        PhysicsScene _scenePhysics = gameObject.scene.GetPhysicsScene();

        Vector3 origin = _blockRayCaster.position;
        Vector3 direction = (target.position - origin).normalized;

        if (!_blocked)
        {
            if (_scenePhysics.Raycast(origin, direction, out _hit, marginCollision, _layer))
            {
                if (_hit.transform == target)
                {
                    return direction;
                }
                else
                {
                    if (_hit.distance < marginCollision)
                    {
                        _blocked = true;
                        blockDirection = -_hit.normal;
                        Vector3 tangent = Vector3.Cross(_hit.normal, Vector3.up);
                        if (Vector3.Angle(tangent, direction) < 90)
                            escapeDirection = tangent;
                        else escapeDirection = -tangent;
                        return escapeDirection;
                    }
                }
            }
            return direction;
        }
        else
        {
            // While blocked, a clear line of sight to the target at any distance ends the detour.
            if (_scenePhysics.Raycast(origin, direction, out _hit, Mathf.Infinity, _layer))
            {
                if (_hit.transform == target)
                {
                    _blocked = false;
                    return direction;
                }
            }

            // If the wall is still within margin, keep sliding; when the escape side is also
            // obstructed (a corner), the escape direction flips.
            if (_scenePhysics.Raycast(origin, blockDirection, marginCollision, _layer))
            {
                if (_scenePhysics.Raycast(origin, escapeDirection, marginCollision, _layer))
                {
                    escapeDirection = -escapeDirection;
                }
                return escapeDirection;
            }
            else
            {
                // The wall is gone, so the blocked flag is cleared and the next call re-tests from
                // scratch; the escape direction is still returned for this step if the direct path
                // is obstructed.
                _blocked = false;
                if (_scenePhysics.Raycast(origin, direction, marginCollision, _layer))
                {
                    return escapeDirection;
                }
                else
                {
                    _blocked = false;
                    return direction;
                }
            }
        }
    }

    /// <summary>
    /// Pushes apart creeps that touch another creep's push collider, ignoring its own hierarchy and
    /// doing nothing while blocked. Ground detected within 2.8 units on one side pushes to the
    /// other side. If ground is found on both sides, the right-side check runs second and wins. If
    /// neither side finds ground, the creep is pushed straight away from the other object.
    /// </summary>
    [ServerCallback]
    private void OnCollisionStay(Collision _collision)
    {
        if (!NetworkServer.active) { return; }

        if (_collision.gameObject.layer != LayerMask.NameToLayer("Creep_PushCollider")) { return; }
        if (_collision.gameObject.transform.root == gameObject.transform) { return; }

        if (_blocked) { return; }

        PhysicsScene _scenePhysics = gameObject.scene.GetPhysicsScene();

        LayerMask _walkabilityLayer = LayerMask.GetMask("Ground");
        Vector3 _pushDirector = Vector3.zero;
        bool _init = false;

        // Push Left Direction:
        if (_scenePhysics.Raycast(_blockRayCaster.position, transform.right, 2.8f, _walkabilityLayer))
        {
            _pushDirector = -transform.right;
            _init = true;
        }

        // Push Right Direction:
        if (_scenePhysics.Raycast(_blockRayCaster.position, -transform.right, 2.8f, _walkabilityLayer))
        {
            _pushDirector = transform.right;
            _init = true;
        }

        // Push Self Direction:
        if (!_init)
        {
            _pushDirector = (transform.position - _collision.gameObject.transform.position).normalized;
        }


        if (_pushDirector != Vector3.zero)
        {
            // A velocity change is applied on every contact step, so sustained contact keeps
            // pushing.
            _rb.AddForce(45.5f * _pushDirector, ForceMode.VelocityChange);
        }
    }

    [ServerCallback]
    private void Refresh_Dash()
    {
        if (!NetworkServer.active) { return; }
        _initDash = false;
    }

    /// <summary>
    /// Starts a forward dash that FixedUpdate applies until Refresh_Dash clears it after 0.35 s.
    /// </summary>
    [ServerCallback]
    public void VelocityDash_Forward(float _velocityAmount)
    {
        if (!NetworkServer.active) { return; }

        _dashVelocity = _velocityAmount;
        _initDash = true;

        Invoke("Refresh_Dash", 0.35f);
    }

    [ServerCallback]
    private void ReEnable_Pathfinding()
    {
        if (!NetworkServer.active) { return; }
        _disablePathing = false;
    }

    [ServerCallback]
    private void ReEnable_LookRotation()
    {
        if (!NetworkServer.active) { return; }
        _dontLookAtTarget = false;
    }

    /// <summary>
    /// Restarts the re-enable timer instead of stacking it: calling with 2 s, then with 1 s one
    /// second later, re-enables pathing at the 2 s mark.
    /// </summary>
    [ServerCallback]
    public void Disable_Pathfinding(float _timer)
    {
        if (!NetworkServer.active) { return; }
        _disablePathing = true;
        if (IsInvoking("ReEnable_Pathfinding"))
        {
            CancelInvoke("ReEnable_Pathfinding");
        }
        Invoke("ReEnable_Pathfinding", _timer);
    }

    /// <summary>
    /// Same restart-timer behaviour as Disable_Pathfinding, applied to facing the target.
    /// </summary>
    [ServerCallback]
    public void Disable_LookRotation(float _timer)
    {
        if (!NetworkServer.active) { return; }
        _dontLookAtTarget = true;
        if (IsInvoking("ReEnable_LookRotation"))
        {
            CancelInvoke("ReEnable_LookRotation");
        }
        Invoke("ReEnable_LookRotation", _timer);
    }

    [ServerCallback]
    private void Handle_Gravity()
    {
        if (!NetworkServer.active) { return; }

        // Kinematic bodies (non-server) and disabled gravity get no custom force.
        if (_rb.isKinematic || _disableGravity)
        {
            return;
        }

        _gravity = GameManager.GlobalGravity * gravityScale * Vector3.up;

        PhysicsScene _scenePhysics = gameObject.scene.GetPhysicsScene();

        LayerMask _ignoreMask = LayerMask.GetMask("Ground");
        if (_scenePhysics.Raycast(transform.position, Vector3.down, out RaycastHit groundHit, Mathf.Infinity, _ignoreMask))
        {
            // Sloped ground uses a looser threshold (0.7) than flat ground (0.05), measured from
            // the pivot to the hit point; if the ray misses, _isGrounded keeps its previous value.
            if (groundHit.normal != Vector3.up)
            {
                _groundDetection = 0.7f;
            }
            else
            {
                _groundDetection = 0.05f;
            }


            Vector3 _hitPoint = groundHit.point;
            float _distance = Vector3.Distance(transform.position, _hitPoint);
            _isGrounded = _distance <= _groundDetection;
        }

        // A positive buffer delays gravity until it counts down to zero.
        if (_gravityBuffer > 0)
        {
            _gravityBuffer -= Time.deltaTime;
        }
        if (!_isGrounded && _gravityBuffer <= 0)
        {
            _rb.AddForce(_gravity, ForceMode.Impulse);
        }
    }
    #endregion Callbacks

    /// <summary>
    /// While stopped near the current target, waits _timeBetweenNodes, then targets the current
    /// node and advances the index with wrap-around. With 3 nodes at index 2, node 2 becomes the
    /// target and the index returns to 0; the first switch happens immediately because the timer
    /// starts at 0.
    /// </summary>
    void SelfCheckIfPathNodesCanBeUsed()
    {
        if (_pathFindNodes.Length == 0) { return; }
        if (!_canPatrolNodes) { return; }

        if (_isStoppedAndNearTarget && _currentTimeBetweenNodes > 0)
        {
            _currentTimeBetweenNodes -= Time.deltaTime;
        }
        if (_isStoppedAndNearTarget && _currentTimeBetweenNodes <= 0)
        {
            _target = _pathFindNodes[_currentNodeIndex];
            CurrentNodeIndex += 1;

            _currentTimeBetweenNodes = _timeBetweenNodes; // RESET TIMER
        }
    }

    /// <summary>
    /// The push collider is off while blocked. Continuous blocked time is accumulated, and after
    /// 6.5 s the blocked state is force-cleared so a stuck creep retries the direct route.
    /// </summary>
    void SetDisableIfBlocked()
    {
        if (_blocked)
        {
            _pushCollider.enabled = false;
            _blockedTime += Time.deltaTime;
        }
        else
        {
            _pushCollider.enabled = true;
            _blockedTime = 0;
        }
        if (_blockedTime >= 6.5f) { _blocked = false; }
    }

    /// <summary>
    /// With the default 6.5 stopping distance, a target 6.0 away counts as reached. While pathing
    /// is disabled the creep never counts as stopped, which also pauses node patrol and facing.
    /// </summary>
    void SelfCheckDistance()
    {
        if (_disablePathing)
        {
            _isStoppedAndNearTarget = false;
            return;
        }

        _distanceToTarget = Vector3.Distance(transform.position, _target.position);
        _isStoppedAndNearTarget = _target && _distanceToTarget <= _targetStoppingDistance;
    }

    /// <summary>
    /// Facing happens only once stopped near the target, and y is zeroed so the creep turns without
    /// tilting; a target sitting exactly at the world origin is skipped.
    /// </summary>
    void SelfCheckIfShouldLookAtTarget()
    {
        if (_target.position == Vector3.zero) { return; }

        if (!_isStoppedAndNearTarget) { return; }
        if (_dontLookAtTarget) { return; }

        Vector3 v = _target.position - transform.position;
        v.y = 0;
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(v), _turnSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Turning toward the flattened RayPath direction still happens while pathing is disabled; only
    /// the forward impulse is withheld.
    /// </summary>
    void SelfCheckIfShouldPathToTarget()
    {
        if (_isStoppedAndNearTarget) { return; }

        if (!_dontLookAtTarget)
        {
            // Turn:
            Vector3 _targetForward = Vector3.Scale(RayPath(_target), XZ);
            transform.forward = Vector3.Lerp(transform.forward, _targetForward, _turnSpeed * Time.deltaTime);
        }

        // Cannot proceed in moving:
        if (_disablePathing) { return; }

        // A creep whose data says not to follow its aggro target stops moving while that target is
        // the current one, but still turns toward it.
        if (_creep)
            if (_creep.Network_aggroedNetObj)
                if (_creep._scriptCreep._dontFollowAggroTarget)
                    if (_target == _creep.Network_aggroedNetObj.transform) { return; }

        // Move Forward:
        _rb.AddRelativeForce(_currentMovSpeed * Vector3.forward, ForceMode.Impulse);
    }

    #region Weaver
    /// <summary>
    /// Setting this property goes through the sync setter with dirty bit 1, which marks
    /// _dontLookAtTarget for syncing to clients.
    /// </summary>
    public bool Network_dontLookAtTarget { get => _dontLookAtTarget; set => GeneratedSyncVarSetter(value, ref _dontLookAtTarget, 1UL, null); }
    #endregion
}
