/*
 * Runs rope/ladder climbing and ledge grabbing for the local player, moving a CharacterController
 * directly. Each frame, Update counts down two buffers, clears rope state while the player is not
 * ACTIVE or is buffering, and forces a jump off a held ledge when hit; it then runs rope control
 * and then ledge control. A rope climb starts in OnTriggerEnter on a Rope-layer collider, is
 * steered by input in Handle_RopeClimbControl, and ends through Init_JumpOffRope on jump, on hurt,
 * or on leaving an end-cap trigger. A ledge grab is found by two raycasts in LedgeDetection, held
 * by Do_LedgeClimbing, and released by Init_JumpOffLedgeGrab. Every release sets
 * _climbAttachBuffer, which blocks rope attaching and ledge logic until it runs out.
 */
using Mirror;
using UnityEngine;

public class PlayerClimbing : NetworkBehaviour
{
    CharacterController _playerController;
    Player _player;
    PlayerMove _pMove;
    PlayerVisual _pVisual;
    PlayerCombat _pCombat;
    StatusEntity _statusEntity;
    /// <summary>
    /// End caps under the current rope parent, refilled every climbing frame; reset to an empty
    /// array rather than null so the release loop simply runs zero times.
    /// </summary>
    LadderEndCap[] _ladderParentEndCaps;
    /// <summary>
    /// Written only by the downward cast in LedgeDetection, then read by Do_LedgeClimbing on later
    /// frames; the forward chest cast does not write it, so the collider, normal and point checked
    /// after that cast come from the downward hit.
    /// </summary>
    RaycastHit _hit;

    [Header("Rope / Ladder Climbing")]
    [SerializeField] float _climbSpeed = 9.85f;
    [SerializeField] float _distanceToLadderDetect = 0.0125f;
    [SerializeField] float _turnSpeed = 0.135f;
    public bool _isClimbing = false;
    public bool _isGoingDown = false;
    public bool _onRope = false;
    [Space]
    [SerializeField] float _climbInitBuffer = 0.085f;
    public float _ledgeGrabBuffer = 0;
    public float _climbAttachBuffer = 0;
    [Space]
    Transform _ropeParent = null;
    bool _isMovingOnRope = false;

    [Header("Ledge Climbing")]
    [SerializeField] Transform _ledgeClimbCastChestPos = null;
    [SerializeField] Transform _ledgeClimbCastNormalPos = null;
    /// <summary>
    /// x is the lowest and y the highest accepted upward component of the downward hit's normal; a
    /// unit normal's y never exceeds 1, so only x filters here, e.g. a 45° slope gives y≈0.71 and
    /// is rejected.
    /// </summary>
    [SerializeField] Vector2 _allowedLedgeGrabNormalThreshold = new Vector3(0.75f, 1.5f);
    [SerializeField] float _airTimeNeededToLedgeClimb = 50f;
    [SerializeField] float _ledgeClimbCastLength = 2.35f;
    [SerializeField] float _ledgeForwardCastLength = 0.65f;
    [SerializeField] float _ledgeJumpUpForce = 45.65f;
    [SerializeField] float _ledgeJumpForwardForce = 35.5f;
    /// <summary>
    /// Replaced from the race model on every successful grab.
    /// </summary>
    float _ledgePlayerPositionOffset = -1.50f;
    GroundType _parentGroundTypeObject = null;
    public bool _onLedge = false;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>();
        _pVisual = GetComponent<PlayerVisual>();
        _pCombat = GetComponent<PlayerCombat>();
        _playerController = GetComponent<CharacterController>();
        _statusEntity = GetComponent<StatusEntity>();
    }

    private void Update()
    {
        // Instances for other players switch themselves off on their first frame, so only the
        // owning client runs this logic.
        if (!isLocalPlayer)
        {
            enabled = false;
            return;
        }

        // Both buffers count down in seconds and can dip just below zero for one frame before
        // snapping to 0; all checks use > 0, so that frame makes no difference.
        if(_climbAttachBuffer > 0) { _climbAttachBuffer -= Time.deltaTime; }
        else { _climbAttachBuffer = 0; }

        if(_ledgeGrabBuffer > 0) { _ledgeGrabBuffer -= Time.deltaTime; }
        else { _ledgeGrabBuffer = 0; }

        if(_player._currentPlayerCondition != PlayerCondition.ACTIVE || _player._bufferingStatus)
        {
            _onRope = false;
            _isClimbing = false;
            _ropeParent = null;
            _isGoingDown = false;
            _parentGroundTypeObject = null;
            _ladderParentEndCaps = new LadderEndCap[0];
            return;
        }

        // Being hit while hanging throws the player off: 20 up and -25.5 forward, pushing away
        // from the wall.
        if(_statusEntity._generalHitBuffer > 0 && _isClimbing && _onLedge)
        {
            Init_JumpOffLedgeGrab(20f, -25.5f, 45.5f);
            return;
        }

        Handle_RopeClimbControl();
        Handle_LedgeClimbControl();
    }

    [ClientCallback]
    void Handle_LedgeClimbControl()
    {
        if (!NetworkClient.active) { return; }
        // Ledge logic stays off during the reattach window and while a rope is held.
        if(_player._currentPlayerAction != PlayerAction.IDLE || _climbAttachBuffer > 0 || _ropeParent) { return; }
        if(_pCombat._isAirAttacked || _pCombat._localAirAttackInput || _pCombat._isChargingWeapon || _pCombat._isBlocking || _pCombat._localBlockingInput) { return; }
        if(_pMove._lockControlMidair || _pMove._lockControlBuffer > 0) { return; }

        if(_onLedge)
        {
            Do_LedgeClimbing();
        }
        else
        {
            LedgeDetection();
        }
    }

    [ClientCallback]
    void Init_JumpOffLedgeGrab(float _force, float _fowardForce, float _altGravity)
    {
        if (!NetworkClient.active) { return; }
        if(!_onLedge) { return; }

        _pMove.Init_Jump(_force, _fowardForce, _altGravity);

        _onLedge = false;
        _isClimbing = false;
        // Opens the reattach window so the same ledge or rope is not grabbed again at once.
        _climbAttachBuffer = _climbInitBuffer;
    }
    
    [ClientCallback]
    void Handle_RopeClimbControl()
    {
        if (!NetworkClient.active) { return; }
        if(_player._currentPlayerCondition != PlayerCondition.ACTIVE) { return; }

        if(_player._bufferingStatus || _player._inChat) { return; }
        if(!_isClimbing || !_onRope) { return; }

        _pMove.Set_MovementAction(MovementAction.CLIMB);
        _pMove._attackForce = 0;

        float _vertInput = InputControlManager.current.vert_input;
        float _horizInput = InputControlManager.current.horiz_input;

        // With zero input the else branch moves by zero, so standing still costs nothing.
        _isGoingDown = (_vertInput < 0);

        // Player ladder Up/Down
        if(_vertInput > 0)
        { //climb up
            _playerController.Move(new Vector3(0, _vertInput * _climbSpeed * Time.deltaTime, 0));
        }
        else
        { //climb down
            // Descending is 2.5 times faster: input -1 at speed 9.85 gives about 24.6 units per
            // second.
            _playerController.Move(new Vector3(0, _vertInput * _climbSpeed * 2.5f * Time.deltaTime, 0));
        }

        if(_vertInput == 0)
        { 
            // The animation speed is sent to the server only when the moving state flips; only
            // upward input restarts it.
            if(_isMovingOnRope) { _pVisual.Cmd_ChangeClimbAnimationSpeed(0); _isMovingOnRope = false; }
        }
        else
        { 
            if(!_isMovingOnRope && _vertInput > 0) { _pVisual.Cmd_ChangeClimbAnimationSpeed(1); _isMovingOnRope = true; }
        }

        if(_vertInput < 0)
        {
            // While descending the player also drifts sideways along its right axis at 0.45 units
            // per second.
            _playerController.Move((0.45f * Time.deltaTime) * transform.right);
        }

        // Player turning
        if(_horizInput != 0 && _vertInput == 0)
        {
            // Sideways movement only happens when there is no vertical input.
            _playerController.Move(_horizInput * _turnSpeed * Time.deltaTime * transform.right);
        }

        if(_ropeParent)
        {
            // Set LadderEndCaps
            _ladderParentEndCaps = _ropeParent.GetComponentsInChildren<LadderEndCap>(true);
            for (int i = 0; i < _ladderParentEndCaps.Length; i++)
            {
                if(_ladderParentEndCaps[i]._bottomEndcap) { _ladderParentEndCaps[i].gameObject.SetActive(_vertInput < 0); }
                if(!_ladderParentEndCaps[i]._bottomEndcap) { _ladderParentEndCaps[i].gameObject.SetActive(_vertInput > 0); }
            }

            float _distanceToLadder = Vector3.Distance(_ropeParent.position, transform.position);

            //player ladder rotation
            Vector3 _dir = (_ropeParent.position - transform.position);
            _dir.y = 0;
            // Turns toward the rope on the horizontal plane only, since y was zeroed.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_dir.normalized), 12.5f * Time.deltaTime);
            
            // _dir is not normalized, so the pull scales with the gap: 0.5 units away gives 20.5 ×
            // 0.5 = 10.25 units per second.
            if(_playerController.collisionFlags == CollisionFlags.Above || _distanceToLadder > _distanceToLadderDetect)
            {
                _playerController.Move(20.5f * Time.deltaTime * _dir);
            }
        }

        if(Input.GetKeyDown(InputControlManager.current._jump) || _player._isHurt)
        {
            // With vertical input the jump goes forward; without it, backward.
            if(_vertInput != 0) { Init_JumpOffRope(15.5f, 15.5f); }
            else { Init_JumpOffRope(15.5f, -15.5f); }
        }
    }

    [ClientCallback]
    public void Init_JumpOffRope(float _upwardsJumpForce, float _forwardsForce)
    {
        if (!NetworkClient.active) { return; }
        // A jump pressed right after attaching is ignored until the window runs out.
        if(_climbAttachBuffer > 0) { return; }
        if(!_ropeParent || !_onRope) { return; }

        _isClimbing = false;

        // Both branches deactivate, so every cap ends up off.
        for (int i = 0; i < _ladderParentEndCaps.Length; i++)
        {
            if(_ladderParentEndCaps[i]._bottomEndcap) { _ladderParentEndCaps[i].gameObject.SetActive(false); }
            if(!_ladderParentEndCaps[i]._bottomEndcap) { _ladderParentEndCaps[i].gameObject.SetActive(false); }
        }

        _ropeParent = null;
        _ladderParentEndCaps = new LadderEndCap[0];
        _isGoingDown = false;
        _onRope = false;
        _pMove.Init_Jump(_upwardsJumpForce, _forwardsForce, 45f);
        // Restores normal animation speed, since climbing may have paused it.
        _pVisual.Cmd_ChangeClimbAnimationSpeed(1);
        _climbAttachBuffer = _climbInitBuffer;
    }

    [ClientCallback]
    void OnTriggerEnter(Collider other)
    {
        if (!NetworkClient.active) { return; }
        if (!isLocalPlayer) { return; }
        if (_isClimbing) { return; }
        if(_player._currentPlayerAction != PlayerAction.IDLE) { return; }
        if(_player._currentPlayerCondition != PlayerCondition.ACTIVE) { return; }
        if(_pCombat._isBlocking || _pCombat._localBlockingInput) { return; }
        if(_pCombat._isAirAttacked || _pCombat._localAirAttackInput || _pCombat._isChargingWeapon) { return; }

        // Only a Rope-layer collider that is not itself an end cap starts a climb.
        if(other.gameObject.layer != LayerMask.NameToLayer("Rope")) { return; }
        if(other.gameObject.GetComponent<LadderEndCap>()) { return; }
        if(_climbAttachBuffer > 0) { return; }
        
        _pCombat.Cmd_SheatheWeapon(WeaponSheatheCondition.PUT_AWAY);

        float _vertInput = InputControlManager.current.vert_input;
        // Without upward input the climb starts with the animation paused.
        if(_vertInput == 0 || _vertInput < 0) { _pVisual.Cmd_ChangeClimbAnimationSpeed(0); }
        _climbAttachBuffer = _climbInitBuffer;
        _isClimbing = true;
        _onRope = true;
        _ropeParent = other.gameObject.transform;
    }

    [ClientCallback]
    void OnTriggerExit(Collider other)
    {
        if (!NetworkClient.active) { return; }
        if(!isLocalPlayer) { return; }
        if(!_isClimbing) { return; }
        if(!_onRope) { return; }
        if(_pCombat._isAirAttacked) { return; }

        if(other.gameObject.layer != LayerMask.NameToLayer("Rope")) { return; }
        // Only leaving an end-cap collider ends the climb here.
        if(!other.gameObject.GetComponent<LadderEndCap>()) { return; }

        Init_JumpOffRope(15.5f, -12.5f);
        // Init_JumpOffRope does nothing inside the attach window or without a rope parent, so
        // these lines still end the climb in that case, just without a jump.
        _onRope = false;
        _isClimbing = false;
        _ropeParent = null;
        _isGoingDown = false;
        _climbAttachBuffer = _climbInitBuffer;
    }

    void LedgeDetection()
    {
        // The condition is true for FALL, JUMP or JUMPDASH; in those states a minimum air time is
        // needed, while other states skip this check.
        if(!(_pMove._currentMovementAction != MovementAction.FALL && _pMove._currentMovementAction != MovementAction.JUMP) || _pMove._currentMovementAction == MovementAction.JUMPDASH)
        {
            if(_pMove._airTime < _airTimeNeededToLedgeClimb) { return; }
        }

        if(_pMove.RayGroundCheck()) { return; }

        // Do_LedgeClimbing re-arms this to 0.12 every frame while hanging, so after a release
        // detection waits 0.12 seconds.
        if(_ledgeGrabBuffer > 0) { return; }

        LayerMask _climbableLayer = LayerMask.GetMask("Ground");

        // The downward cast finds the ledge top; without a hit there is nothing to grab.
        if(!gameObject.scene.GetPhysicsScene().Raycast(_ledgeClimbCastNormalPos.position, Vector3.down, out _hit, _ledgeClimbCastLength, _climbableLayer))
        {
            return;
        }

        // Moves the chest cast point to 0.20 below the ledge top, so the forward cast checks for a
        // wall face just under the edge; the Transform stays moved afterwards.
        Vector3 _newPos = _ledgeClimbCastChestPos.position;
        _newPos.y = _hit.point.y - 0.20f;
        _ledgeClimbCastChestPos.position = _newPos;

        if(gameObject.scene.GetPhysicsScene().Raycast(_ledgeClimbCastChestPos.position, transform.forward, _ledgeForwardCastLength, _climbableLayer))
        {
            if(!_hit.collider.gameObject.GetComponent<GroundType>()) { return; }
            _parentGroundTypeObject = _hit.collider.gameObject.GetComponent<GroundType>();

            if(!_parentGroundTypeObject._canLedgeClimb) { return; }

            if(_hit.normal.y < _allowedLedgeGrabNormalThreshold.x || _hit.normal.y > _allowedLedgeGrabNormalThreshold.y) { return; }

            // The player is placed so the ledge top sits this offset above its position: a hit at
            // y 10 with offset 1.5 puts it at y 8.5, with x and z taken from the chest point.
            _ledgePlayerPositionOffset = _pVisual._playerRaceModel._ledgeClimbOffset;

            _newPos.y = _hit.point.y - _ledgePlayerPositionOffset;
            transform.position = _newPos;

            _pMove.Set_MovementAction(MovementAction.LEDGEGRAB);
            _pCombat.Cmd_SheatheWeapon(WeaponSheatheCondition.PUT_AWAY);
            _isClimbing = true;
            _onLedge = true;
        }
    }

    void Do_LedgeClimbing()
    {
        // If the ground reference is gone, the grab ends without a jump and the attach window
        // starts.
        if(!_parentGroundTypeObject) { _onLedge = false; _isClimbing = false; _climbAttachBuffer = _climbInitBuffer; return; }

        _pCombat._blockControlBuffer = 0;
        _ledgeGrabBuffer = 0.12f;

        // Keeps facing the stored ledge hit point on the horizontal plane.
        Vector3 _dir = _hit.point - transform.position;
        _dir.y = 0;
        transform.rotation = Quaternion.LookRotation(_dir.normalized);

        // There is no return here, but Init_JumpOffLedgeGrab has already cleared _onLedge, so a
        // jump call below does nothing.
        if(!_parentGroundTypeObject._canLedgeClimb) { Init_JumpOffLedgeGrab(20f, -25.5f, 45.5f); }

        if(Input.GetKeyDown(InputControlManager.current._jump))
        {
            // The surface can remove the forward push, leaving a straight jump up.
            if(_parentGroundTypeObject._noForwardForceOnLedgeJump) { Init_JumpOffLedgeGrab(_ledgeJumpUpForce, 0f, 65f); }
            else { Init_JumpOffLedgeGrab(_ledgeJumpUpForce, _ledgeJumpForwardForce, 65f); }
        }
    }
}
