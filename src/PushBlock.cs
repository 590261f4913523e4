/*
 * Networked block that a player grabs and moves, one fixed distance at a time, onto nav points in
 * the level. The client that owns the block drives the grabbing player each frame, locking their
 * controls and sending push or pull requests to Request_PushBlockAction. The server validates each
 * request and, in Locate_PushblockPosition, writes a new synced destination. Every peer then eases
 * the block toward that destination in Handle_PushblockPositioning and plays its effects and
 * audio. The server alone updates grounding, drops a falling block to the ground and counts down
 * the synced cooldown between pushes; letting go clears the client's authority and the parent
 * player on the server.
 */
using Mirror;
using UnityEngine;

public class PushBlock : NetworkBehaviour
{
    [Header("Pushblock Behaviour")]
    [SyncVar]
    public Player _parentPlayer = null;
    public Transform _pushblockCube = null;
    [SerializeField] CombatCollider _pushBlockGravityDmgCollider = null;
    [SerializeField] ParticleSystem _pushEffect = null;
    [SerializeField] float _pushBlockRange = 15f;
    [SerializeField] Vector3 _pushblockScale = new Vector3(15f, 15f, 15f);
    /// <summary>
    /// Client-side throttle on sending requests: each push or pull key press sets it to 0.4
    /// seconds, and Update counts it down.
    /// </summary>
    float pushCommandBuffer = 0f;
    [SyncVar]
    public float _pushBuffer = 0f;
    [SerializeField] float _pushblockSpeed = 15.5f;
    [SerializeField] float _elevationCheckAdjust = 3.5f;
    public float _timeBetweenPushes = 1.2f;
    public bool _isMoving = false;

    [Space]
    [SerializeField] float _groundDetection = 6.5f;
    [SerializeField] float _groundPositionAdjust = 1.25f;
    [SyncVar]
    public bool _isGrounded = true;
    /// <summary>
    /// Fall speed while not grounded. It grows by 45.5 per second, so after half a second of
    /// falling the block drops at about 22.75 units per second, and it resets to zero once
    /// grounded.
    /// </summary>
    float _gravityAdd = 0f;

    [Header("Pushblock Audio")]
    [SerializeField] AudioSource _aSrc_pushblockMove = null;
    [SerializeField] AudioSource _aSrc_pushblockStop = null;
    GroundType _groundType;
    Rigidbody _rb;

    [Space, SyncVar]
    public Vector3 _pushDestinationPosition;

    protected override void OnValidate()
    {
        base.OnValidate();

        if (_pushblockCube)
        {
            _pushblockCube.localScale = _pushblockScale;
        }

        // Seeding the destination with the current position keeps the block from gliding toward
        // the zero vector, because every frame it lerps toward this value.
        Network_pushDestinationPosition = transform.position;
    }

    public override void OnStartServer()
    {
        base.OnStartServer();

        // Seeded on server start for the same reason as in OnValidate, so the first synced
        // destination is where the block already sits.
        Network_pushDestinationPosition = transform.position;
    }

    void Awake()
    {
        _rb = GetComponent<Rigidbody>();
        _groundType = GetComponentInChildren<GroundType>();

        // Kinematic, so physics never moves the block; position changes come only from the code in
        // this class.
        _rb.isKinematic = true;
    }

    void Update()
    {
        if (Player._mainPlayer)
        {
            // Both sources are muted while the local player is buffering, or when the local player
            // is the host and is in a different scene from this block.
            _aSrc_pushblockMove.mute = Player._mainPlayer._bufferingStatus || 
                (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene);
            _aSrc_pushblockStop.mute = Player._mainPlayer._bufferingStatus ||
                (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene);
        }

        Handle_PushblockControl();
        Handle_PushblockPositioning();

        if (Network_parentPlayer && isServer)
        {
            // While a player holds the block, the server forces that player's weapon to stay put
            // away on every frame.
            Network_parentPlayer.GetComponent<PlayerCombat>().Network_currentSheathCondition = WeaponSheatheCondition.PUT_AWAY;
        }

        if (pushCommandBuffer > 0)
        {
            pushCommandBuffer -= Time.deltaTime;
        }
    }

    [ClientCallback]
    void Handle_PushblockControl()
    {
        // Only the client with authority over this block runs the grab controls, and that client
        // is the grabbing local player.
        if (!NetworkClient.active) return;
        if (!isOwned) return;

        Vector3 _pos = transform.position;
        // The look target is the block's position at the player's own height, so LookAt turns the
        // player without tilting them.
        _pos.y = Player._mainPlayer.transform.position.y;

        PlayerMove _move = Player._mainPlayer.GetComponent<PlayerMove>();
        PlayerInteract _interact = Player._mainPlayer.GetComponent<PlayerInteract>();
        PlayerCombat _combat = Player._mainPlayer.GetComponent<PlayerCombat>();
        PlayerCasting _cast = Player._mainPlayer.GetComponent<PlayerCasting>();
        PlayerVisual _visual = Player._mainPlayer.GetComponent<PlayerVisual>();
        // Moving the player forward at 35.5 units per second keeps them pressed against the block,
        // and moving them down at 50.5 units per second keeps them on the ground.
        _move._playerController.Move(35.5f * Time.deltaTime * Player._mainPlayer.transform.forward);
        _move._playerController.Move(50.5f * Time.deltaTime * Vector3.down);
        _move.transform.LookAt(_pos);
            
        // These short buffers are refreshed on every frame of the grab, so the locks run out about
        // 0.06 seconds after this method stops running.
        _interact._currentCommandBuffer = 1.25f;
        _combat._lockControlBuffer = 0.06f;
        _cast._lockControlBuffer = 0.06f;
        _move._lockControlBuffer = 0.06f;
        _move._lockControl = true;

        // Push sends the player's forward direction with animation index 0. Pull below sends the
        // reverse direction with index 1 and the pull flag, which triggers the extra check on the
        // server.
        if (Input.GetKey(InputControlManager.current._up) && pushCommandBuffer <= 0)
        {
            _visual.Local_CrossFadeAnim("pushblock_push", 0.1f, 7);
            Request_PushBlockAction(Player._mainPlayer.transform.forward, 0, false);
            pushCommandBuffer = 0.4f;
        }

        if (Input.GetKey(InputControlManager.current._down) && pushCommandBuffer <= 0)
        {
            _visual.Local_CrossFadeAnim("pushblock_pull", 0.1f, 7);
            Request_PushBlockAction(-Player._mainPlayer.transform.forward, 1, true);
            pushCommandBuffer = 0.4f;
        }

        // The grab ends on any of these: the interact key is released, the block is not grounded,
        // the player is hurt, or the player has been airborne for 0.65 seconds or more.
        if (Input.GetKeyUp(InputControlManager.current._interact) || 
            !_isGrounded || Player._mainPlayer._isHurt || _move._airTime >= 0.65f)
        {
            _visual.Local_CrossFadeAnim("Empty", 0.1f, 7);
            _visual.Send_CrossFadeAnim("Empty", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);

            // Control comes back 0.6 seconds later, not at once, which leaves time for the release
            // animation to blend out.
            Invoke("Init_UnlockControl", 0.6f);
            Cmd_RemoveParentPlayer();
        }
    }

    void Init_UnlockControl()
    {
        PlayerVisual _visual = Player._mainPlayer.GetComponent<PlayerVisual>();
        PlayerMove _move = Player._mainPlayer.GetComponent<PlayerMove>();

        _visual.Local_CrossFadeAnim("Empty", 0.1f, 7);
        _move._lockControl = false;
    }

    [Command]
    void Cmd_RemoveParentPlayer()
    {
        // Clearing authority stops Handle_PushblockControl on the client, and clearing the parent
        // ends the forced weapon sheathing in Update.
        netIdentity.RemoveClientAuthority();
        Network_parentPlayer = null;
    }

    void Handle_PushblockPositioning()
    {
        LayerMask _mask = LayerMask.GetMask(new string[] { "Ground" });
        PhysicsScene _currentPhysicsScene = gameObject.scene.GetPhysicsScene();
        float _distanceFromDest = Vector3.Distance(_pushDestinationPosition, transform.position);

        // The gravity damage collider is active only while the block is falling.
        _pushBlockGravityDmgCollider.gameObject.SetActive(!_isGrounded);
        if (!_isGrounded)
        {
            _groundType._canLedgeClimb = false;
        }

        // Ledge climbing onto the block is allowed only while it is grounded and standing still.
        if (_isMoving && _isGrounded)
        {
            _groundType._canLedgeClimb = false;
        }
        if (!_isMoving && _isGrounded)
        {
            _groundType._canLedgeClimb = true;
        }

        // Above 0.1 units from the destination the block is still travelling. Once within that
        // range, the branch below snaps it into place exactly once and stops the effects.
        if (_distanceFromDest > 0.1f)
        {
            if (_isGrounded)
            {
                // Lerp factor is speed times frame time. At 60 fps that is 15.5 × 1/60 ≈ 0.26, so
                // each frame covers about a quarter of the remaining distance and the block slows
                // as it arrives.
                transform.position = Vector3.Lerp(transform.position, _pushDestinationPosition, _pushblockSpeed * Time.deltaTime);
                _gravityAdd = 0f;
            }
            else
            {
                if (isServer)
                {
                    // While falling, the server re-checks grounding along a ray of
                    // _groundDetection length, so the block can land before the cooldown runs out.
                    Network_isGrounded = _currentPhysicsScene.Raycast(transform.position, Vector3.down, _groundDetection, _mask);
                }

                _gravityAdd += 45.5f * Time.deltaTime;
                transform.position += _gravityAdd * Time.deltaTime * Vector3.down;
            }

            if (!_pushEffect.isPlaying)
            {
                _pushEffect.Play();
            }

            if (!_aSrc_pushblockMove.isPlaying)
            {
                _aSrc_pushblockMove.Play();
            }

            // Held at the full cooldown on every moving frame, so the countdown only starts once
            // the block has stopped.
            Network_pushBuffer = _timeBetweenPushes;
            _isMoving = true;
        }
        else if (transform.position != _pushDestinationPosition)
        {
            // -- Snap to position
            transform.position = _pushDestinationPosition;

            if (_aSrc_pushblockMove.isPlaying)
            {
                _aSrc_pushblockStop.Play();
                _aSrc_pushblockMove.Stop();
            }

            if (_pushEffect.isPlaying)
            {
                _pushEffect.Stop();
            }

            Network_pushBuffer = _timeBetweenPushes;
            _isMoving = false;
        }

        // While the cooldown runs, the server skips the grounding checks below, and the synced
        // setter shares the countdown with clients.
        if (isServer && _pushBuffer > 0)
        {
            Network_pushBuffer = _pushBuffer - Time.deltaTime;
            return;
        }

        if (isServer)
        {
            // Grounded means ground lies within _groundDetection (6.5 by default) straight below
            // the block's position.
            Network_isGrounded = _currentPhysicsScene.Raycast(transform.position, Vector3.down, _groundDetection, _mask);
        }

        // -- Only the server can make the destination position changes appropriately...
        if (!_isGrounded && isServer)
        {
            // For a falling block, the destination keeps its x and z and takes the height of the
            // ground below plus _groundPositionAdjust; ground hit at y = 0 gives a destination y
            // of 1.25.
            _currentPhysicsScene.Raycast(transform.position, Vector3.down, out RaycastHit _hit, Mathf.Infinity, _mask);
            Vector3 _pos = _hit.point;
            _pos.y += _groundPositionAdjust;
            Network_pushDestinationPosition = new Vector3(_pushDestinationPosition.x, _pos.y, _pushDestinationPosition.z);
        }
    }

    [Command]
    void Request_PushBlockAction(Vector3 _dir, int _animIndex, bool _isPull)
    {
        // Normalizing first means a client cannot stretch the push distance through the length of
        // the vector it sends, and a zero vector is dropped.
        _dir = _dir.normalized;
        if (_dir == Vector3.zero) return;

        { // -- PULL ONLY DETECTION / VALIDATION: Do not allow to grab onto another pushblock while pulling
            PhysicsScene _currentPhysicsScene = gameObject.scene.GetPhysicsScene();
            LayerMask _mask1 = LayerMask.GetMask(new string[] { "Interactable" });
            LayerMask _maskGround = LayerMask.GetMask(new string[] { "Ground" });

            if (_isPull)
            {
                bool _hitIsValid = true;
                // For a pull, the server casts a ray from the requesting player along the pull
                // direction, behind them. If that ray meets another PushBlock within range, the
                // request is dropped, so a player cannot pull one block into another.
                if (_currentPhysicsScene.Raycast(
                    connectionToClient.identity.transform.position,
                    _dir,
                    out RaycastHit _hit,
                    _pushBlockRange,
                    _mask1))
                {
                    if (_hit.collider.gameObject.GetComponent<PushBlock>()) _hitIsValid = false;
                }

                if (!_hitIsValid) return;
            }
        }

        Locate_PushblockPosition(_dir, _animIndex);
    }

    [ServerCallback]
    void Locate_PushblockPosition(Vector3 _dir, int _animIndex)
    {
        if (!NetworkServer.active) return;
        // Requests that arrive during the cooldown are dropped without queueing.
        if (_pushBuffer > 0) return;

        if (Network_parentPlayer)
        {
            PlayerVisual _visual = Network_parentPlayer.GetComponent<PlayerVisual>();

            switch (_animIndex)
            {
                case 0:
                    _visual.Send_CrossFadeAnim("pushblock_push", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
                    break;
                case 1:
                    _visual.Send_CrossFadeAnim("pushblock_pull", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
                    break;
            }
        }

        PhysicsScene _currentPhysicsScene = gameObject.scene.GetPhysicsScene();
        LayerMask _mask = LayerMask.GetMask(new string[] { "Pushblock_Nav" });
        LayerMask _mask1 = LayerMask.GetMask(new string[] { "Interactable" });
        LayerMask _maskGround = LayerMask.GetMask(new string[] { "Ground" });
        // Candidate spot is one full range step along the direction: a block at (0, 1, 0) pushed
        // along +x gives (15, 1, 0).
        Vector3 _newPos = transform.position + _dir * _pushBlockRange;

        // A candidate is valid only with a Pushblock_Nav collider somewhere below it and no
        // Interactable collider in the vertical span running from one range above it down to it.
        bool _isDestValid =
            _currentPhysicsScene.Raycast(_newPos, Vector3.down, out RaycastHit _hitPoint, Mathf.Infinity, _mask) &&
            !_currentPhysicsScene.Raycast(_newPos + Vector3.up * _pushBlockRange, Vector3.down, _pushBlockRange, _mask1);

        // -- Allow interaction with floorswitches
        if (_currentPhysicsScene.Raycast(
            transform.position + Vector3.down * _elevationCheckAdjust, 
            _dir, 
            out RaycastHit _hit, 
            _pushBlockRange, 
            _maskGround))
        {
            // A low ray along the direction finds ground geometry such as walls in the path. Any
            // hit blocks the move unless the collider belongs to a FloorSwitch, so blocks can
            // still be pushed onto switches.
            if (!_hit.collider.gameObject.GetComponentInParent<FloorSwitch>()) return;
        }

        if (!_isDestValid) return;

        // -- Change pushblock position on the server (validated!)
        Transform _hitTransform = _hitPoint.collider.gameObject.transform;
        // Destination is the centre of the nav collider's object, not the raw candidate point, so
        // blocks always land on nav positions; the current height is kept.
        Vector3 _dest = _hitTransform.transform.position;
        _dest.y = transform.position.y;
        Network_pushDestinationPosition = _dest;
        Network_pushBuffer = _timeBetweenPushes;
    }

    #region Weaver
    protected NetworkBehaviourSyncVar ____parentPlayerNetId;
    /// <summary>
    /// These properties send writes through Mirror's SyncVar setter, each with its own dirty bit
    /// (1, 2, 4, 8), so server changes reach clients. Writing the bare fields skips replication.
    /// </summary>
    public Player Network_parentPlayer { get => GetSyncVarNetworkBehaviour(____parentPlayerNetId, ref _parentPlayer); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _parentPlayer, 1UL, null, ref ____parentPlayerNetId); }
    public float Network_pushBuffer { get => _pushBuffer; set => GeneratedSyncVarSetter(value, ref _pushBuffer, 2UL, null); }
    public bool Network_isGrounded { get => _isGrounded; set => GeneratedSyncVarSetter(value, ref _isGrounded, 4UL, null); }
    public Vector3 Network_pushDestinationPosition { get => _pushDestinationPosition; set => GeneratedSyncVarSetter(value, ref _pushDestinationPosition, 8UL, null); }
    #endregion
}
