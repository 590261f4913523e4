/*
 * Adds a held-jump wall kick and a double-dash long jump to the local player's movement, both
 * driven each frame from Update_SkillBehavior. Update_WallKick times how long jump is held while
 * airborne, then Update_PlayerWallDetection raycasts for a wall and starts the Init_WallKick
 * coroutine. Update_DashLongJump counts dash presses inside PlayerMove's dash timer and starts
 * Init_DashLongJump. Both paths write PlayerMove fields and call Init_Jump, use _isKicking and
 * _isDashJumping to block overlapping runs, and are dropped when the player enters LEDGEGRAB or
 * CLIMB.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DevZone;

public class SkillBehavior_agileTechnique : SkillObjectBehavior
{
    [Header("Agile Technique Skill")]
    public int _maxJumpModifier = 3;

    [Space]
    [SerializeField] private float _wallKickDetection = 0.35f;
    [SerializeField] private float _wallKickJumpForce = 25.5f;
    [SerializeField] private float _wallKickForwardForce = 35.5f;
    [SerializeField] private float _wallKickSlopeDetection = 1.5f;
    [SerializeField] private float _wallKickGravityMod = 45.5f;
    [SerializeField] private float _timeBeforeWallkick = 0.24f;
    /// <summary>
    /// Seconds the jump key must stay held before wall detection runs; at 60 fps the default 2.5
    /// takes about 150 frames of continuous holding.
    /// </summary>
    [SerializeField] private float _jumpPressTimeNeeded = 2.5f;
    /// <summary>
    /// Spent after the kick delay, but Init_WallKick only requires stamina above zero, so a player
    /// with 1 stamina can still kick.
    /// </summary>
    [SerializeField] private int _staminaCostForKick = 3;
    [SerializeField] private bool _enableWallKick = false;
    [SerializeField] private bool _lockControlWhileWallKick = true;
    /// <summary>
    /// Accumulated seconds of holding jump, not a count of presses.
    /// </summary>
    private float _jumpPresses = 0;
    /// <summary>
    /// Kicks since last touching ground, capped at 3 in both Update_PlayerWallDetection and
    /// Init_WallKick and reset on grounding.
    /// </summary>
    private int _currentWallKicks = 0;
    private bool _isKicking = false;

    [Space]
    [SerializeField] private float _dashJumpForce = 25.5f;
    [SerializeField] private float _dashJumpForwardForce = 35.5f;
    [SerializeField] private float _dashJumpGravityMod = 45.5f;
    [SerializeField] private float _timeBeforeDashLongJump = 0.4f;
    [SerializeField] private bool _enableDashLongjump = false;
    private bool _isDashJumping = false;
    /// <summary>
    /// Dash key-downs counted while PlayerMove._dashCallbackTimer is positive; reaching 2 triggers
    /// the long jump.
    /// </summary>
    private int _dashPresses = 0;

    //  Private components.
    private StatusEntity _statusEntity;
    private PlayerMove _pMove;
    private PlayerVisual _pVisual;
    private PlayerTargeting _pTargeting;

    public override void Init_SkillBehavior()
    {

    }

    public override void End_SkillBehavior()
    {

    }

    public override void Update_SkillBehavior()
    {
        if (!_skillObject._parentPlayer) { return; }
        // Only the local player's instance reads input and drives movement; remote copies skip
        // everything below.
        if (!_skillObject._parentPlayer.isLocalPlayer) { return; }

        // Init_SkillBehavior is empty, so these fields, which both coroutines use, are filled here
        // and stay null until the first local update.
        _statusEntity = _skillObject._parentPlayer.GetComponent<StatusEntity>();
        _pMove = _skillObject._parentPlayer.GetComponent<PlayerMove>();
        _pVisual = _skillObject._parentPlayer.GetComponent<PlayerVisual>();
        _pTargeting = _skillObject._parentPlayer.GetComponent<PlayerTargeting>();

        _pMove._maxJumps = _maxJumpModifier;

        Update_WallKick();
        Update_DashLongJump();
    }
    void Update_WallKick()
    {
        if (!_enableWallKick) { return; }

        // Hold time grows by frame time and drops to zero on release, so the threshold needs one
        // unbroken hold.
        if (Input.GetKey(InputControlManager.current._jump))
        {
            _jumpPresses += Time.deltaTime;
        }
        else
        {
            _jumpPresses = 0;
        }

        // Holding only counts once PlayerMove reports at least one jump used.
        if (!(_pMove._currentJumps > 0))
        {
            _jumpPresses = 0;
        }

        // Landing clears the hold timer and the kick count, which is what restores the budget of 3
        // kicks.
        if (_pMove._playerController.isGrounded)
        {
            _jumpPresses = 0;
            _currentWallKicks = 0;
        }

        // Past the threshold, detection repeats every frame while jump stays held; the _isKicking
        // guard in Init_WallKick keeps these calls from stacking.
        if (_jumpPresses >= _jumpPressTimeNeeded)
        {
            Update_PlayerWallDetection();
        }
    }
    void Update_PlayerWallDetection()
    {
        if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB) { return; }
        if (_pMove._currentMovementAction == MovementAction.CLIMB) { return; }

        LayerMask _groundLayer = LayerMask.GetMask("Ground");
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        bool _hitWall;

        _hitWall = _physicsScene.Raycast(_pMove.transform.position, _pMove.transform.forward, out RaycastHit _wallDetectRay, _wallKickDetection, _groundLayer);
        // A wall only counts when no Ground lies within 2.5 units below; a hit ahead with floor 1
        // unit below gives _hitWall false.
        bool _hitSlope = _hitWall && _physicsScene.Raycast(_pMove.transform.position, Vector3.down, 2.5f, _groundLayer);

        _hitWall = (_hitWall == true && _hitSlope == false);
        RaycastHit _hitFloor;

        //   Check if slope is about to be wallkicked into, if slope isnt walkable, then do not activate skill
        bool _hitSlopeCheckFromFloor = _physicsScene.Raycast(_wallDetectRay.point + (Vector3.up * 2.5f), Vector3.down, out _hitFloor, _wallKickSlopeDetection, _groundLayer);
        if (_hitSlopeCheckFromFloor)
        {
            return;
        }

        if (!_hitWall)
        {
            return;
        }

        if (!(_currentWallKicks < 3)) { return; }

        _pMove._disableDoubleJumpAnim = true;
        StartCoroutine(Init_WallKick());
    }
    IEnumerator Init_WallKick()
    {
        // Detection can start this coroutine on consecutive frames, so a kick already in progress
        // blocks new ones.
        if (_isKicking) { yield break; }

        if (!(_currentWallKicks < 3)) { yield break; }

        if (!(_statusEntity._currentStamina > 0))
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
            yield break;
        }

        _isKicking = true;
        _pMove._lockControlMidair = _lockControlWhileWallKick;
        // Turns the player 180 degrees about its up axis at once, so its forward points away from
        // the wall before the kick's jump is applied.
        _pMove.transform.RotateAround(_pMove.transform.position, _pMove.transform.up, 180f);


        // Clears PlayerMove's current jump forces and air time for the pause before the kick.
        _pMove._jumpForce = 0;
        _pMove._jumpForwardForce = 0;
        _pMove._airTime = 0;

        yield return new WaitForSeconds(_timeBeforeWallkick);

        // A ledge grab or climb that began during the wait cancels the kick before any stamina is
        // spent.
        if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB) { _isKicking = false; yield break; }
        if (_pMove._currentMovementAction == MovementAction.CLIMB) { _isKicking = false; yield break; }

        //  Play animations.
        _pVisual.Send_CrossFadeAnim("JumpAtk_HitWall", 0.01f, 3, LatencyCheck.IGNORE_LATENCY);
        _pVisual.Send_CrossFadeAnim("Fall", 0.01f, 0, LatencyCheck.IGNORE_LATENCY);

        //  Init jump.
        _statusEntity.Cmd_SpendStamina(_staminaCostForKick);
        _pMove.Init_Jump(_wallKickJumpForce, _wallKickForwardForce, _wallKickGravityMod);
        // The control lock is written again after Init_Jump, so the kick keeps
        // _lockControlWhileWallKick whatever Init_Jump set.
        _pMove._lockControlMidair = _lockControlWhileWallKick;

        _currentWallKicks++;
        // _isKicking stays true for 0.2 s more; with jump still held, detection runs again next
        // frame and would otherwise start another kick at once.
        yield return new WaitForSeconds(0.2f);

        _isKicking = false;
    }
    void Update_DashLongJump()
    {
        if (!_enableDashLongjump) { return; }

        //  Reset dash count if we've waited passed the dash cooldown.
        if (_pMove._dashCallbackTimer <= 0)
        {
            _dashPresses = 0;
            return;
        }

        //  Exit if we are attackin in midair or are about to attack in midair.
        PlayerCombat _pCombat = _pMove.GetComponent<PlayerCombat>();

        if (_pCombat._isAirAttacked == true || _pCombat._localAirAttackInput == true)
        {
            _dashPresses = 0;
            return;
        }

        switch (_pMove._currentMovementAction)
        {
            case MovementAction.LEDGEGRAB:
                _dashPresses = 0;
                return;
            case MovementAction.CLIMB:
                _dashPresses = 0;
                return;
        }

        //  Count dash presses.

        if (!_isDashJumping)
        {
            if (Input.GetKeyDown(InputControlManager.current._dash))
            {
                _dashPresses++;
            }
        }
        else
        {
            _dashPresses = 0;
            return;
        }

        // Fires only on the frame of a key-down that brings the count to 2 or more: a first press
        // makes 1, and a second press before the timer runs out makes 2 and starts the coroutine.
        if (!Input.GetKeyDown(InputControlManager.current._dash)) { return; }
        if (!(_dashPresses >= 2)) { return; }

        // The count is not cleared here; the next frame zeroes it because _isDashJumping is then
        // true, unless the coroutine exited for lack of movement input, in which case the next
        // press triggers again.
        StartCoroutine(Init_DashLongJump());
    }
    IEnumerator Init_DashLongJump()
    {
        if (_isDashJumping) { yield break; }

        PlayerCombat _pCombat = _pMove.GetComponent<PlayerCombat>();

        float horiz = InputControlManager.current.horiz_input;
        float vert = InputControlManager.current.vert_input;
        Vector3 inputIn = new Vector3(horiz, 0, vert);

        // No movement input gives no direction, so the long jump is skipped without setting
        // _isDashJumping.
        if (inputIn == Vector3.zero)
        {
            yield break;
        }

        _isDashJumping = true;

        // Wind-up before launch; the checks after it catch air attacks, ledge grabs or climbing
        // that began during the wait.
        yield return new WaitForSeconds(_timeBeforeDashLongJump);

        //	Exit if we are attackin in midair or are about to attack in midair.
        if (_pCombat._isAirAttacked == true) { _isDashJumping = false; yield break; }
        if (_pCombat._localAirAttackInput == true) { _isDashJumping = false; yield break; }
        if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB) { _isDashJumping = false; yield break; }
        if (_pMove._currentMovementAction == MovementAction.CLIMB) { _isDashJumping = false; yield break; }

        _pMove._lockControlMidair = true;
        _pMove._airTime = 0;
        // Marks one jump as used and launches with no forward force from Init_Jump; horizontal
        // travel comes from _cachedLastInput and _ctrlJumpForce, set just after.
        _pMove._currentJumps = 1;
        _pMove.Init_Jump(_dashJumpForce, 0, _dashJumpGravityMod);

        // Input is made camera-relative and flattened on the up axis, which fixes the jump's
        // direction at launch.
        _pMove._cachedLastInput = GameManager._current.CameraRelativeFlatten(inputIn, Vector3.up);
        _pMove._ctrlJumpForce = _dashJumpForwardForce;

        // Directional animations play only when strafing or when a target is locked, and
        // forward/back input wins over left/right, so horiz 1 with vert 1 plays DashJump_forward.
        if (_pMove._strafeToggle || _pTargeting._targetedEntity)
        {
            //	Animation update.
            if (vert > 0)
            {
                _pVisual.Send_CrossFadeAnim("DashJump_forward", 0.01f, 10, LatencyCheck.IGNORE_LATENCY);
            }
            else if (vert < 0)
            {
                _pVisual.Send_CrossFadeAnim("DashJump_back", 0.01f, 10, LatencyCheck.IGNORE_LATENCY);
            }
            else if (horiz > 0)
            {
                _pVisual.Send_CrossFadeAnim("DashJump_right", 0.01f, 10, LatencyCheck.IGNORE_LATENCY);
            }
            else if (horiz < 0)
            {
                _pVisual.Send_CrossFadeAnim("DashJump_left", 0.01f, 10, LatencyCheck.IGNORE_LATENCY);
            }
        }
        else
        {
            _pVisual.Send_CrossFadeAnim("DashJump_forward", 0.01f, 10, LatencyCheck.IGNORE_LATENCY);
        }
        // Stamina is spent here with no check, unlike the wall kick.
        _statusEntity.Cmd_SpendStamina(3);

        //	Attempt to perform an "On Hit Wall" trick.
        yield return new WaitForSeconds(0.2f);

        // Each frame until grounded or until the player's action leaves IDLE, a 3.25-unit forward
        // ray looks for a wall; landing or acting ends the long jump without a bounce.
        while (!_pMove.RayGroundCheck() && _skillObject._parentPlayer._currentPlayerAction == PlayerAction.IDLE)
        {
            //  Do a wall check.
            LayerMask _groundLayer = LayerMask.GetMask("Ground");

            PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
            bool _hitWall = _physicsScene.Raycast(_pMove.transform.position, _pMove.transform.forward, 3.25f, _groundLayer);

            //	Hit wall.
            if (_hitWall)
            {
                // Cancels the long jump's forward control force before the bounce.
                _pMove._ctrlJumpForce = 0;
                _pMove._disableDoubleJumpAnim = true;

                //	Force interrupt attack state animation.
                if (_pCombat._isChargingWeapon)
                {
                    _pCombat.Cmd_InterruptCombat(false);
                }
                //	Animation update.
                _pVisual.Send_CrossFadeAnim("JumpAtk_HitWall", 0.01f, 3, LatencyCheck.IGNORE_LATENCY);
                _pVisual.Send_CrossFadeAnim("Fall", 0.01f, 0, LatencyCheck.IGNORE_LATENCY);

                // Bounce jump with fixed values, passing a negative forward argument to Init_Jump.
                _pMove.Init_Jump(25.5f, -25.5f, 45.5f);
                _isDashJumping = false;
                yield break;
            }
            yield return null;
        }
        // Reached on landing or when the action leaves IDLE; clearing the flag lets dash presses
        // count again.
        _isDashJumping = false;
    }
}
