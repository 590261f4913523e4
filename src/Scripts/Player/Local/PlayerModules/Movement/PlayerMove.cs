/*
 * Runs a networked player's character movement. On the owning client, each frame counts down lock
 * timers, reads input, picks a MovementAction, turns the model and pushes a CharacterController
 * through walking, jumping, dashing, attack pushes, slope sliding and gravity. The server only
 * sets the synced move speed and teleports players who fall below y = -250 back to a spawn point.
 * Update runs the server check first, then the lock-timer upkeep, then Client_LocalPlayerControl,
 * which calls the movement, attack force, dash, jump and gravity handlers in that order. The
 * handlers share state through fields such as _currentMovementAction, _airTime, _currentJumps and
 * the buffers. RayGroundCheck both answers whether the player is grounded and resets jump state on
 * landing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// Most work runs on the owning client in ClientCallback methods that return early unless
/// isLocalPlayer. The server reaches the owner through TargetRpc methods and changes speed through
/// ServerCallback methods.
/// </summary>
public class PlayerMove : NetworkBehaviour
{
	/// <summary>
	/// Sibling components looked up once in Awake and used by the handlers below.
	/// </summary>
	[HideInInspector] private NetworkTransformUnreliable _netTransform;
	[HideInInspector] private Player _player;
	[HideInInspector] private PlayerClimbing _pClimb;
	[HideInInspector] private PlayerTargeting _pTargeting;
	[HideInInspector] private PlayerCasting _pCasting;
	[HideInInspector] private PlayerVisual _pVisual;
	[HideInInspector] private PlayerCombat _pCombat;
	[HideInInspector] private PlayerWater _pWater;
	[HideInInspector] private PlayerSound _pSound;
	[HideInInspector] private StatusEntity _statusEntity;

	[Header("General Movement")]
	[SerializeField] public CharacterController _playerController			= null;
	/// <summary>
	/// This frame's camera-relative displacement, already scaled by speed and deltaTime, not a unit
	/// direction. Zeroed while input is locked; dash and jump code reuse it.
	/// </summary>
	[HideInInspector] public Vector3 _worldSpaceInput;
	/// <summary>
	/// Handle_JumpParams normalizes it for the _ctrlJumpForce push, so only its direction matters.
	/// </summary>
	[HideInInspector] public Vector3 _cachedLastInput;
	[Space]
	[SyncVar]		public float _movSpeed;
	public MovementAction		  _currentMovementAction		= MovementAction.IDLE;										// Am moving and in what ways am i currently moving?
	[Space]
	public bool					  _strafeToggle					= false;													// If player has toggled "Strafe", camera and player model will face the direction currently facing
	/// <summary>
	/// Remembers the last key-toggled strafe state so Update_ModelFacing can turn it back on after
	/// later rules cleared it.
	/// </summary>
	bool						  _strafeToggleWasOn			= false;
	public float				  _currentRevUpSpeed			= 0f;														// Cached rev up speed
	/// <summary>
	/// Added to walking speed in Update_MoveInput. At -80 or below, JumpControlHandler refuses
	/// jumps.
	/// </summary>
	public float				  _attackMovementSpeedModifier	= 0f;
	/// <summary>
	/// Scales the extra downward push on walkable slopes: height / 2 * slopeForce units per second.
	/// </summary>
	public float				  slopeForce					= 4f;
	Vector3						  _gravity;
	
	[Header("Movement Locking Conditions")]
	public MovementLockType		  _movementLockType				= MovementLockType.NONE;
	/// <summary>
	/// While positive, the movement, jump and dash handlers return early. Counted down in
	/// Client_LocalPlayerMoveLockControl.
	/// </summary>
	public float				  _freezeMovementBuffer			= 0f;
	/// <summary>
	/// While positive, it locks move input, blocks jump and dash and zeroes any attack push.
	/// </summary>
	public float				  _lockControlBuffer			= 0f;
	public float				  _disableStrafeBuffer			= 0f;														// Buffer used when custom code calls player to look in a particular direction from current position one frame when using Vector3.zero input or follow camera
	public bool					  _lockControl					= false;														// Locks player to look in only one direction (set via code like ability scripts)
	/// <summary>
	/// Set by the server through Target_LockLookRotationMidair and cleared by RayGroundCheck on
	/// landing. While set, it stops turning, walking, jumping and dashing.
	/// </summary>
	public bool					  _lockControlMidair			= false;
	/// <summary>
	/// Set for 0.85 s by Apply_CastStrafeLock; it forces strafing only when the casting-strafe
	/// setting is on.
	/// </summary>
	public bool					  _castStrafeLock				= false;
	/// <summary>
	/// Length of a soft lock. It only counts down on grounded frames, so time in the air does not
	/// use it up.
	/// </summary>
	float						  _movLockBuffer				= 0f;

	
	[Header("Gravity")]
	[SerializeField] float					gravityScale			= 0.8f;
					 /// <summary>
					 /// Rate per second at which _airTime grows in the air. Reset to
					 /// _baseGravityMultiplier on landing or dash, replaced by jumps that pass a
					 /// multiplier.
					 /// </summary>
					 float					_gravMultiply			= 0f;
	[SerializeField] float					_baseGravityMultiplier;													// Base GravityMult. always defaults to this value when function: Reset_PlayerControllerParams() is called
	[SerializeField] float					groundDetection			= 0.02f;													// Raycast offset downwards from shared module transform position, to detect if walking on ground
	[SerializeField] float					defaultGravScale		= 0.65f;													// To default to when leaving air
	[SerializeField] float					defaultStepOffset		= 1.65f;
	/// <summary>
	/// Also the angle threshold, in degrees from up, that IsSlidingOnSlope uses to report sliding.
	/// </summary>
	[SerializeField] float					defaultSlopeOffset		= 90f;
	[Space]
	public float							_underwaterGravityScaleMod = 0f;
	[Space][Space]
	public float				  _airTime						= 0f;
	/// <summary>
	/// While positive, _airTime is held at zero and no gravity is applied.
	/// </summary>
	public float				  _airTimeLockBuffer			= 0f;
	
	[Header("Jumping")]
	public float				  _jumpForce					= 20f;
	public float				  _jumpForwardForce				= 0f;
	/// <summary>
	/// Extra push along _cachedLastInput during a jump. Loses 1 per second in Handle_JumpControl
	/// and is cleared by climbs, ledge grabs and the grounded reset.
	/// </summary>
	public float				  _ctrlJumpForce				= 0f;
	public float				  _standardJumpForce			= 20f;
				 /// <summary>
				 /// Filled by the server through Target_SetBounceParams and used when a
				 /// SOFTLOCK_BOUNCE lock relaunches the player on landing.
				 /// </summary>
				 float				  _bounceForce					= 0f;
				 float				  _bounceForwardForce			= 0f;
				 float				  _bouncGravMultiply			= 0f;
	public float				  _underwaterJumpForce			= 26.5f;
	/// <summary>
	/// While jump is held, _airTime drops by this much per second for up to 0.6 s, which lengthens
	/// the rise. With 2.5 that removes at most 1.5 of air time.
	/// </summary>
	public float				  _holdJumpAirTimeSubtract		= 2.5f;
	/// <summary>
	/// Jumps used since last grounded. RayGroundCheck resets it, falling without a jump sets it to
	/// 1, and outside water it is compared with _maxJumps.
	/// </summary>
	public int					  _currentJumps					= 0;
	public int					  _maxJumps						= 2;
	public bool					  _isJumpInput					= false;
	public bool					  _disableDoubleJumpAnim		= false;

	/// <summary>
	/// Seconds jump has been held since the last Init_Jump, capped at 0.6. Any jump after the first
	/// fills it at once, so only the first jump can be held higher.
	/// </summary>
	float						  _holdJumpBuffer				= 0f;
	/// <summary>
	/// True from Init_Jump until the invoked JumpPress runs, blocking another jump in between. The
	/// delay is 0 s normally and 1 s for a water jump after more than 1.5 air time.
	/// </summary>
	bool						  initJumpPress					= false;
	/// <summary>
	/// Makes RayGroundCheck report not grounded for 0.1 s (0.35 s from a ledge grab) after a jump
	/// starts. Without it, the ground being left would end the jump at once.
	/// </summary>
	bool						  _jumpToLandBuffer				= false;
	
	[Header("Dash Dodge")]
	[SerializeField] float					dashSpeed				= 105.5f;
	[SerializeField] float					dashTime				= 0.45f;
	[SerializeField] float					dashCoolDown			= 0.65f;

	/// <summary>
	/// Set to 0.34 at dash start and counted down in Handle_DashControl.
	/// </summary>
	[HideInInspector] public float			_dashCallbackTimer		= 0f;
	/// <summary>
	/// True only for the first 0.07 s of a dash.
	/// </summary>
	[HideInInspector] public bool			_dashActionBuffer		= false;
	/// <summary>
	/// Set when a dash starts and cleared at the end of DashEvent. With defaults, dashes are
	/// therefore at least 0.07 + 0.45 + 0.65 = 1.17 s apart.
	/// </summary>
	private bool							_dashCooldown			= false;
	/// <summary>
	/// While not dashing, cached from raw stick input each frame. Zero when there is no input,
	/// which blocks a dash.
	/// </summary>
	Vector3									_dashDir;

	[Header("Attack Force Params")]
	public float				  _attackForce					= 0f;
	public float				  _attackForceDampen			= 0f;
	/// <summary>
	/// Push direction. Recomputed only on frames when _attackForce is zero, so it stays fixed while
	/// a push runs.
	/// </summary>
	Vector3						  _attackForceInput				= new Vector3(0f, 0f, 0f);
	/// <summary>
	/// When true, the next push follows stick input; otherwise it goes along transform.forward.
	/// </summary>
	public bool					  _inputDirectionAttackForce	= true;
	public bool 				  _isChargeAttackForced			= false;

	[Header("Slope Sliding")]
	[SerializeField] float _slideVelocity = 15.65f;
	[SerializeField] float _slopeDetectRadius = 1.25f;
	[SerializeField] float _slopeDetectDistance = 1.5f;
	bool _isSlidingOnSlope = false;
	Vector3 slopeSlideVelocity;
	Vector3 _hitPointNormal;
	/// <summary>
	/// Sphere-casts down on the Ground layer. Reports sliding only when the hit normal is more than
	/// defaultSlopeOffset degrees from up. Reading it also stores the normal and refreshes
	/// slopeSlideVelocity. Ledge grab, climb and a pending ledge-grab buffer never slide, and
	/// neither does any instance that is not the local player.
	/// </summary>
	private bool IsSlidingOnSlope
	{
		get
		{
			if (!isLocalPlayer)
				return false;
			if (_currentMovementAction == MovementAction.LEDGEGRAB || _currentMovementAction == MovementAction.CLIMB)
				return false;
			if (_pClimb._ledgeGrabBuffer > 0f)
				return false;
			if (gameObject.scene.GetPhysicsScene().SphereCast(transform.position, _slopeDetectRadius, Vector3.down, out RaycastHit slopeHit, _slopeDetectDistance, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal))
			{
				_hitPointNormal = slopeHit.normal;
				// Projecting a vertical vector of length _slideVelocity onto the slope plane gives
				// a vector in that plane of length _slideVelocity times the sine of the slope
				// angle.
				slopeSlideVelocity = Vector3.ProjectOnPlane(new Vector3(0f, _slideVelocity, 0f), slopeHit.normal);
				return Vector3.Angle(_hitPointNormal, Vector3.up) > defaultSlopeOffset;
			}
			return false;
		}
	}


	/// <summary>
	/// Server cooldown of 0.6 s after a teleport, so the fall check does not fire again before the
	/// teleport takes effect.
	/// </summary>
	float _returnToSpawnBuffer = 0f;

	/// <summary>
	/// Every component comes from this GameObject except PlayerWater, which is searched for in
	/// children.
	/// </summary>
	private void 		Awake()
	{
		_netTransform = GetComponent<NetworkTransformUnreliable>();
		_player = GetComponent<Player>();
		_pVisual = GetComponent<PlayerVisual>();
		_pClimb = GetComponent<PlayerClimbing>();
		_pCombat = GetComponent<PlayerCombat>();
		_pTargeting = GetComponent<PlayerTargeting>();
		_pWater = GetComponentInChildren<PlayerWater>();
		_pCasting = GetComponent<PlayerCasting>();
		_pSound = GetComponent<PlayerSound>();
		_statusEntity = GetComponent<StatusEntity>();
	}

	/// <summary>
	/// The server seeds the speed from GameManager and the SyncVar carries it to clients.
	/// Reset_PlayerControllerParams is a ClientCallback, so it does nothing where no client is
	/// active.
	/// </summary>
	private void		Start()
	{
		if (isServer)
		{
			//	Set custom move speed according to GameManager values
			Network_movSpeed = GameManager._current._statLogics._baseMoveSpeed;
		}

		Reset_PlayerControllerParams();																									// Reset character controller parameters
	}

	private void		Update()
	{
		// Copies this client does not own keep their controller off, so local physics never moves
		// them.
		if (!isOwned)
		{
			_playerController.enabled = false;
		}

		// Runs on the server only. The two client methods below return early on any instance that
		// is not the local player.
		Server_WorldPositioning();
		
		//------------------------------------------------------------------------//
		Client_LocalPlayerMoveLockControl();
		Client_LocalPlayerControl();
	}



	/// <summary>
	/// When a player with a map instance drops below y = -250, teleports them through the network
	/// transform RPC. It first looks for the spawn point whose tag matches the player's cached tag.
	/// If none matches, dungeons use the instance pattern's respawn point and other zones use spawn
	/// point 0. Each teleport also plays the teleport effect, resets the owner's camera and starts
	/// the 0.6 s cooldown.
	/// </summary>
	[ServerCallback]
	void 				Server_WorldPositioning()
	{
		if (_returnToSpawnBuffer > 0f)
		{
			_returnToSpawnBuffer -= Time.deltaTime;
		}
		else
		{
			if (!_player.Network_playerMapInstance)
				return;

			if (transform.position.y > -250f)
				return;

			// The first matching spawn point wins, and the return skips the fallback below.
			for (int i = 0; i < _player.Network_playerMapInstance._instanceSpawnPoints.Count; i++)
			{ 
				if(_player._cachedSpawnPointTag == _player.Network_playerMapInstance._instanceSpawnPoints[i]._spawnPointTag)
				{ 
					_netTransform.RpcTeleport(_player.Network_playerMapInstance._instanceSpawnPoints[i].transform.position, _player.Network_playerMapInstance._instanceSpawnPoints[i].transform.rotation);
					_pVisual.Rpc_PlayTeleportEffect();
					_player.Target_ResetCameraPositioning();

					_returnToSpawnBuffer = 0.6f;
					return;
				}
			}

            if (_player._playerZoneType == ZoneType.Dungeon)
            {
				_netTransform.RpcTeleport(_player.Network_playerMapInstance._patternInstance._setInstancePattern._setRespawnPoint.transform.position,
					_player.Network_playerMapInstance._patternInstance._setInstancePattern._setRespawnPoint.transform.rotation);
            }
            else
            {
				// Index 0 requires the spawn point list to be non-empty.
				_netTransform.RpcTeleport(_player.Network_playerMapInstance._instanceSpawnPoints[0].transform.position,
					_player.Network_playerMapInstance._instanceSpawnPoints[0].transform.rotation);
			}

			_pVisual.Rpc_PlayTeleportEffect();
			_player.Target_ResetCameraPositioning();

			_returnToSpawnBuffer = 0.6f;
		}
	}


	/// <summary>
	/// Counts the timer fields down each frame, clamping them at zero, and settles soft locks once
	/// the player is grounded.
	/// </summary>
	[ClientCallback]
	void 				Client_LocalPlayerMoveLockControl()
	{
		if (!isLocalPlayer) 
		{
			return;
		}

		if(_freezeMovementBuffer > 0f)
		{
			_freezeMovementBuffer -= Time.deltaTime;
		}
		else
        {
            _freezeMovementBuffer = 0f;
        }

		if (_lockControlBuffer > 0f)
		{
			_lockControlBuffer -= Time.deltaTime;
		}
		else
		{
			_lockControlBuffer = 0f;
		}

		if (_disableStrafeBuffer > 0f)
		{
			_disableStrafeBuffer -= Time.deltaTime;
		}
		else 
		{ _disableStrafeBuffer = 0f; }

		if (_airTimeLockBuffer > 0f)
		{
			_airTimeLockBuffer -= Time.deltaTime;
		}	
		else
		{ _airTimeLockBuffer = 0f; }

		if (_movLockBuffer > 0f)
		{
			if (RayGroundCheck())
			{
				_movLockBuffer -= Time.deltaTime;
			}
		}

        if (_player._currentGameCondition == GameCondition.IN_GAME)
        {
			if (RayGroundCheck())
			{
				// A spent buffer clears the lock before the bounce check, so no bounce fires on
				// that frame. Otherwise SOFTLOCK_BOUNCE relaunches with the stored bounce values.
				// Init_Jump sets _jumpToLandBuffer, so the next grounded check fails for 0.1 s,
				// and the bounce repeats on each landing until the buffer runs out.
				if (_movementLockType == MovementLockType.SOFT_LOCK || _movementLockType == MovementLockType.SOFTLOCK_BOUNCE)
				{
					if (_movLockBuffer <= 0f)
					{
						//	Clear type
						_movementLockType = MovementLockType.NONE;
						_movLockBuffer = 0f;
					}
					if (_movementLockType == MovementLockType.SOFTLOCK_BOUNCE)
					{
						Init_Jump(_bounceForce, _bounceForwardForce, _bouncGravMultiply);
                        _pVisual.Send_CrossFadeAnim("hurt_small", 0f, 1, LatencyCheck.IGNORE_LATENCY);

					}
				}
			}
		}
	}

	/// <summary>
	/// Restores the grounded values that Init_Jump changed: slope limit, step offset, jump forces
	/// and gravity. If the player was airborne, it plays the landing sound for the ground material
	/// and the land effect. It ends by choosing IDLE or MOVE from current input, which ends JUMP,
	/// JUMPDASH or FALL. Called from landing, ceiling hits and Start.
	/// </summary>
	[ClientCallback]
	public void 		Reset_PlayerControllerParams()
	{
		_playerController.slopeLimit	= defaultSlopeOffset;
		_playerController.stepOffset	= defaultStepOffset;
		
		_jumpForce						= _standardJumpForce;
		_jumpForwardForce				= 0f;
		_ctrlJumpForce					= 0f;

		gravityScale					= defaultGravScale;
		_gravMultiply					= _baseGravityMultiplier;

        if (_airTime > 0f)
        {
			// The ground material value is cast to an index into _landSounds, so the array needs
			// an entry for each material value.
			_pSound._aSrcFootstep.PlayOneShot(_pSound._landSounds[(int)GetComponentInChildren<PlayerModelAnimManager>()._walkGroundMaterial], 1f);
			_pVisual._landEffect.Play();
			_airTime = 0f;
		}

		if (_worldSpaceInput == Vector3.zero)
		{
			Set_MovementAction(MovementAction.IDLE);																			//	Play Idle Anim but allow secondary anim to override
		}
		else
		{
            Set_MovementAction(MovementAction.MOVE);
        }
	}


	/// <summary>
	/// Switches the movement state and sends the matching crossfades. Setting the current state
	/// again does nothing, so per-frame calls do not restart animations.
	/// </summary>
	[ClientCallback]
	public void 		Set_MovementAction(MovementAction _mA)
	{
		if (_mA == _currentMovementAction)
			return;

		//	Certain animations requiring Falling as a medium in action should not be overridden
		//	When trying to set Falling again;
		if (_mA == MovementAction.FALL)
		{ 
			// Update_AirGravityParams asks for FALL every frame once _airTime passes 1.5. This
			// refusal keeps it from replacing a jump, climb or ledge grab.
			switch (_currentMovementAction)
			{
				case MovementAction.JUMP: return;
				case MovementAction.CLIMB: return;
				case MovementAction.LEDGEGRAB: return;
			}
		}


		if (_mA == MovementAction.JUMP)
        {
			_pVisual.Send_CrossFadeAnim("Empty", 0f, 12, LatencyCheck.IGNORE_LATENCY);

			// Ending a midair dash returns to JUMP showing the fall pose rather than the jump
			// crossfade.
			if (_currentMovementAction == MovementAction.JUMPDASH)
            {
				_pVisual.Send_CrossFadeAnim("Fall", 0.12f, 0, LatencyCheck.IGNORE_LATENCY);
                _currentMovementAction = _mA;
                return;
            }
        }

		_currentMovementAction = _mA;
		switch (_currentMovementAction)
		{
			//	When Player Is IDLE
			case MovementAction.IDLE:
                 _pVisual.Send_CrossFadeAnim("Idle", 0.05f, 0, LatencyCheck.IGNORE_LATENCY);
                 break;

			//	When Player Is MOVING
			case MovementAction.MOVE:
                 _pVisual.Send_CrossFadeAnim("Move", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                 //	Custom Lower Body Anim Play over Move as additive
                 _pVisual.Send_CrossFadeAnim("Empty", 0f, 12, LatencyCheck.IGNORE_LATENCY);
                break;

			//	When Player Is DASHING
			case MovementAction.DASH:
                 _pVisual.Send_CrossFadeAnim("Idle", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                 _pVisual.Send_CrossFadeAnim("Dash", 0f, 10, LatencyCheck.IGNORE_LATENCY);
                break;

			//	When Player Is JUMP + DASHING
			case MovementAction.JUMPDASH:
                 _pVisual.Send_CrossFadeAnim("Fall", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                 _pVisual.Send_CrossFadeAnim("Dash", 0f, 10, LatencyCheck.IGNORE_LATENCY);
                 break;
				
			//	When Player Is FALLING
			case MovementAction.FALL:
                 _pVisual.Send_CrossFadeAnim("Fall", 0.1f, 0, LatencyCheck.IGNORE_LATENCY);
				 // Walking off a ledge counts as one jump used, so with _maxJumps = 2 only one air
				 // jump remains.
				 if (_currentJumps == 0)
					 _currentJumps = 1;
				 break;

			//	When Player Is CLIMBING
			case MovementAction.CLIMB:
				 _disableDoubleJumpAnim = false;

				// Climbing and ledge grabbing refill jumps, so a jump from them starts counting at
				// 0.
				_ctrlJumpForce = 0f;
				_currentJumps = 0;

				 _pVisual.Send_CrossFadeAnim("Climb", 0f, 12, LatencyCheck.IGNORE_LATENCY);
				 break;

			//	When Player Is LEDGEGRABBING
			case MovementAction.LEDGEGRAB:
                 _disableDoubleJumpAnim = false;

				_ctrlJumpForce = 0f;
				_currentJumps = 0;

                 _pVisual.Send_CrossFadeAnim("LedgeHold", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                 break;
		}
	}

	/// <summary>
	/// Lets the server impose a lock on the owning client; the lock timer then runs locally.
	/// </summary>
	[TargetRpc]
	public void						Target_LockMovement(MovementLockType _lockType, float _timer)
	{
		Apply_MovementLockCondition(_lockType, _timer);
	}

	[TargetRpc]
	public void 			Target_LockLookRotationMidair()
    {
		_lockControlMidair = true;
    }

	[ClientCallback]
	public void 						Apply_MovementLockCondition(MovementLockType _lockType, float _timer)
	{
		_movementLockType = _lockType;
		_movLockBuffer = _timer;
	}


	[ServerCallback]
	public void 						Reset_MoveSpeed()
	{
		Network_movSpeed = GameManager._current._statLogics._baseMoveSpeed;
	}

	/// <summary>
	/// Adds a delta to the synced speed and clamps the result at zero. For example, 5 + (-8) gives
	/// 0.
	/// </summary>
	[ServerCallback] public void				Add_MoveSpeed(float _value)
	{
		Network_movSpeed = _movSpeed + _value;

		if (_movSpeed < 0f)
			Network_movSpeed = 0f;
	}

	/// <summary>
	/// Per-frame movement for the local player. Slope sliding moves the player before either early
	/// return, so a buffering or hard-locked player still slides. Otherwise the order matters:
	/// movement sets _worldSpaceInput and the state, attack force, dash and jump read them, and
	/// gravity runs last.
	/// </summary>
	[ClientCallback]
	void 				Client_LocalPlayerControl()
	{
		if (!isLocalPlayer)
		{
			return;
		}

		_isSlidingOnSlope = IsSlidingOnSlope;
		if (_isSlidingOnSlope)
			_playerController.Move(slopeSlideVelocity * Time.deltaTime);

		if (_player._bufferingStatus)
		{
			Set_MovementAction(MovementAction.IDLE);
			return;
		}

		if (_movementLockType == MovementLockType.HARD_LOCK)
		{
			Set_MovementAction(MovementAction.IDLE);
			return;
		}

		Handle_MovementControl();

			Handle_AttackForceControl();
			Handle_DashControl();
			Handle_JumpControl();
			Handle_Gravity();
	}



	/// <summary>
	/// While frozen, input, facing and walking are skipped for the frame. Attack force and gravity
	/// still run.
	/// </summary>
	[ClientCallback]
	public void Handle_MovementControl()
	{
		if (_freezeMovementBuffer > 0f)
			return;

		//	CHECK TO TELEPORT OUT OF BOUNDS
		if (transform.position.y <= -250f)
			_playerController.enabled = false;


		// Input comes first because facing and walking both read _worldSpaceInput.
		Update_MoveInput();				//	Update Move Input
		Update_ModelFacing();			//  Update Player Model Facing
		Update_ModelMovement(); 			//	Update Player&PlayerModel Movement

	}

	/// <summary>
	/// Builds _worldSpaceInput from total speed (base + rev-up + attack modifier) times deltaTime
	/// along the normalized stick direction, turned to camera space and flattened. For example,
	/// speed 10 at 60 fps gives about 0.167 units per frame, or 0.117 after more than 1 air time.
	/// It then updates rev-up and, in grounded states, chooses MOVE or IDLE.
	/// </summary>
	void								Update_MoveInput()
	{
		if (_player._currentPlayerCondition != PlayerCondition.ACTIVE || _player._bufferingStatus)
		{
			Set_MovementAction(MovementAction.IDLE);
			_worldSpaceInput = Vector3.zero;
			return;
		}

		float _hInput = InputControlManager.current.horiz_input;
		float _vInput = InputControlManager.current.vert_input;
		Vector3 _input = new Vector3(_hInput, 0f, _vInput);

		float _totalSpeed = _movSpeed + _currentRevUpSpeed + _attackMovementSpeedModifier;
		// A negative total would otherwise reverse the direction of travel.
		if (_totalSpeed <= 0f)
			_input = Vector3.zero;

		//	Reduced control while in the air
		if (_airTime > 1f)
			_input = _totalSpeed * 0.7f * Time.deltaTime * _input.normalized;
		else
			_input = _totalSpeed * Time.deltaTime * _input.normalized;

		_worldSpaceInput = GameManager._current.CameraRelativeFlatten(_input, Vector3.up);
		_worldSpaceInput.y = 0f;

		if (Is_MoveInputLocked())
			_worldSpaceInput = Vector3.zero;

		//	Rev up speed
		if (_currentRevUpSpeed < GameManager._current._statLogics._maxRevUpMoveSpeed)
			_currentRevUpSpeed += 1.15f * Time.deltaTime;

		if (_worldSpaceInput == Vector3.zero)
			_currentRevUpSpeed = 0f;

		//	Cap rev up speed while strafing sideways or backwards
		if ((_pTargeting._targetedEntity || _strafeToggle) && (_hInput != 0f || _vInput < 0f))
		{
			if (_currentRevUpSpeed >= GameManager._current._statLogics._maxRevUpMoveSpeed * 0.25f)
				_currentRevUpSpeed = GameManager._current._statLogics._maxRevUpMoveSpeed * 0.25f;
		}

		// States that drive their own motion keep their state; only grounded states switch between
		// MOVE and IDLE below.
		switch (_currentMovementAction)
		{
			case MovementAction.DASH: return;
			case MovementAction.JUMPDASH: return;
			case MovementAction.JUMP: return;
			case MovementAction.FALL: return;
			case MovementAction.CLIMB: return;
			case MovementAction.LEDGEGRAB: return;
		}

		if (_isSlidingOnSlope)
			return;

		if (_worldSpaceInput != Vector3.zero)
		{
			Set_MovementAction(MovementAction.MOVE);
		}
		else if (RayGroundCheck())
		{
			Set_MovementAction(MovementAction.IDLE);
		}
	}

	bool								Is_MoveInputLocked()
	{
		if (_movementLockType != MovementLockType.NONE)
			return true;
		if (_lockControlBuffer > 0f)
			return true;
		if (_player._inChat)
			return true;
		if (_lockControl)
			return true;
		return false;
	}

	/// <summary>
	/// Works out _strafeToggle from several sources in a fixed order, each later rule overriding
	/// earlier ones: the hold or toggle key, the hold-weapon setting, the casting settings, ranged
	/// attacks, then _disableStrafeBuffer and the toggle restore. It then turns the model. An
	/// active attack push faces its direction, strafing eases toward the camera yaw, and otherwise
	/// the model faces the move input. Targeting, chat, buffering, locks, climbing and ledge grab
	/// skip turning.
	/// </summary>
	void								Update_ModelFacing()
	{
		if (_player._inChat || _player._bufferingStatus || _pTargeting._targetedEntity)
		{
			_strafeToggle = false;
			return;
		}

		if (_movementLockType != MovementLockType.NONE || _lockControl)
			return;

		switch (_currentMovementAction)
		{
			case MovementAction.CLIMB:
				_strafeToggle = false;
				return;
			case MovementAction.LEDGEGRAB:
				_strafeToggle = false;
				return;
		}

		//	Hold or toggle strafe input
		if (!InputControlManager.current.isLockDirectionToggled)
		{
			_strafeToggle = Input.GetKey(InputControlManager.current._lockDirection);
		}
		else if (Input.GetKeyDown(InputControlManager.current._lockDirection))
		{
			_strafeToggle = !_strafeToggle;
			_strafeToggleWasOn = _strafeToggle;
		}

		if (SettingsManager._current._inputStrafeWhileHoldingWeapon.isOn)
		{
			// This setting replaces the key result rather than combining with it.
			_strafeToggle = _pCombat._currentSheathCondition == WeaponSheatheCondition.TAKEN_OUT;
		}

		if (SettingsManager._current._inputStrafeWhileCastingOffensiveSkill.isOn)
		{
			if (_pCasting._currentCastSkill && _pCasting._currentCastSkill._strafeDirection)
				_strafeToggle = true;

			if (_castStrafeLock)
				_strafeToggle = true;
		}

		bool _hasMoveInput = InputControlManager.current.horiz_input != 0f || InputControlManager.current.vert_input != 0f;
		if (_pCombat._currentScriptableWeaponType._isRangedWeapon)
		{
			if ((_player._currentPlayerAction == PlayerAction.ATTACKING || _pCombat._isChargingWeapon) && _hasMoveInput)
			{
				_strafeToggle = true;
			}
			else if (_strafeToggleWasOn)
			{
				_strafeToggle = false;
			}
		}

		if (_disableStrafeBuffer > 0f)
		{
			_strafeToggle = false;
		}
		else if (InputControlManager.current.isLockDirectionToggled && _strafeToggleWasOn && !_strafeToggle)
		{
			_strafeToggle = true;
		}

		// The midair look lock keeps the current rotation until landing.
		if (_lockControlMidair)
			return;

		bool _isAttackForced = _attackForce > 0f && _attackForceInput != Vector3.zero;
		if (_isAttackForced)
		{
			if (!_strafeToggle)
				transform.rotation = Quaternion.LookRotation(_attackForceInput);
			else
				Face_CameraDirection();
		}
		else
		{
			if (_strafeToggle)
				Face_CameraDirection();
			else if (_worldSpaceInput != Vector3.zero)
				transform.rotation = Quaternion.LookRotation(_worldSpaceInput);
		}
	}

	void								Face_CameraDirection()
	{
		// Lerp factor is 50.65 * deltaTime: about 0.84 at 60 fps, and 1 or more below about 51
		// fps, where Quaternion.Lerp clamps and the model snaps to the camera yaw.
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, CameraFunction._current._RotY, 0f), 50.65f * Time.deltaTime);
	}

	/// <summary>
	/// Applies walking displacement, then either the jump pushes or a steady downward press of
	/// 12.75 units per second that keeps the controller on the ground. Walkable slopes add height /
	/// 2 * slopeForce per second more; height 2 with slopeForce 4 gives 4. Dashes skip walking here
	/// because DashInputControl moves them.
	/// </summary>
	void								Update_ModelMovement()
	{
		if (_currentMovementAction == MovementAction.CLIMB || _currentMovementAction == MovementAction.LEDGEGRAB)
			return;

		if (!_playerController.enabled)
			return;

		bool _isDashing = _currentMovementAction == MovementAction.DASH || _currentMovementAction == MovementAction.JUMPDASH;
		bool _canMove = !_isDashing && !_lockControlMidair && !_lockControl && _playerController.enabled;
		if (_canMove)
			_playerController.Move(_worldSpaceInput);

		if (_currentMovementAction == MovementAction.JUMP || _currentMovementAction == MovementAction.JUMPDASH)
		{
			Handle_JumpParams();
		}
		else
		{
			//	Keep player pressed to the ground
			_playerController.Move(12.75f * Time.deltaTime * Vector3.down);

			if (On_WalkableSlope())
				_playerController.Move(Vector3.down * _playerController.height / 2f * slopeForce * Time.deltaTime);
		}
	}

	/// <summary>
	/// Each frame of JUMP or JUMPDASH moves up by _jumpForce per second, or 8 less after the first
	/// jump (20 becomes 12). It also adds _jumpForwardForce along the facing and _ctrlJumpForce
	/// along _cachedLastInput. Gravity is applied separately in Handle_Gravity, scaled by a growing
	/// _airTime.
	/// </summary>
	[ClientCallback]
	void								Handle_JumpParams()
	{
		bool _isAllowed = _currentMovementAction == MovementAction.JUMP || _currentMovementAction == MovementAction.JUMPDASH;
		if (!_isAllowed)
			return;

		//	JUMP FORCES
		float _standardForce = _jumpForce;
		if (_currentJumps > 1)
		{
			_standardForce = _jumpForce - 8f;
		}

		_playerController.Move(_standardForce * Time.deltaTime * Vector3.up);

		//	NAKED JUMP FORWARD TO CURRENT LOOKING DIRECTION
		if (_jumpForwardForce != 0)
			_playerController.Move(_jumpForwardForce * Time.deltaTime * transform.forward);

		if (_ctrlJumpForce != 0)
			_playerController.Move(_ctrlJumpForce * Time.deltaTime * _cachedLastInput.normalized);


		//	CEILING HIT
		PhysicsScene _physScene = gameObject.scene.GetPhysicsScene();
		// The ceiling counts as hit when the controller reports a collision above, or when a
		// 0.65-unit ray cast upward from 2.5 units above the origin hits Ground. The reset then
		// ends the rise at once.
		bool _ceilingHit = (_playerController.collisionFlags & CollisionFlags.Above) != 0 ||
            _physScene.Raycast(transform.position + new Vector3(0f, 2.5f, 0f), Vector3.up, 0.65f
			, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal);

		if (_ceilingHit)
		{
			Reset_PlayerControllerParams();
			return;
		}
	}

	[ClientCallback]
	void								Reset_CastStrafeLock()
	{
		_castStrafeLock = false;
	}

	/// <summary>
	/// Forces strafing for 0.85 s. A repeat call restarts the timer rather than queuing a second
	/// reset.
	/// </summary>
	[ClientCallback]
	public void								Apply_CastStrafeLock()
	{
		if (IsInvoking("Reset_CastStrafeLock"))
		{
			CancelInvoke("Reset_CastStrafeLock");
		}
		Invoke("Reset_CastStrafeLock", 0.85f);

		_castStrafeLock = true;
	}

	/// <summary>
	/// Checks only grounded, non-climbing states. Casts a ray down of length height / 2 * 12.5 on
	/// Default and Ground and treats any normal not exactly Vector3.up as a slope, so slightly
	/// uneven ground also gets the extra push.
	/// </summary>
	private bool On_WalkableSlope()
	{
		if (_currentMovementAction == MovementAction.JUMP || _currentMovementAction == MovementAction.JUMPDASH || _currentMovementAction == MovementAction.FALL)
			return false;
		if (_currentMovementAction == MovementAction.CLIMB || _currentMovementAction == MovementAction.LEDGEGRAB)
			return false;

		if (gameObject.scene.GetPhysicsScene().Raycast(transform.position, -Vector3.up, out RaycastHit slopeHit, _playerController.height / 2 * 12.5f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal))
		{
			if (slopeHit.normal != Vector3.up)
			{
				return true;
			}
		}
		return false;
	}

	//	Raycast ground check
	public bool 								RayGroundCheck()
	{
		if (_jumpToLandBuffer)
			return false;

		LayerMask _groundMask = LayerMask.GetMask("Ground");

		if (gameObject.scene.GetPhysicsScene().SphereCast(transform.position, 0.25f, -Vector3.up, out RaycastHit rayHit, groundDetection, _groundMask, QueryTriggerInteraction.UseGlobal)
			|| _playerController.isGrounded)
		{
			switch (_currentMovementAction)
			{
				case MovementAction.JUMP: Reset_PlayerControllerParams(); break;
				case MovementAction.JUMPDASH: Reset_PlayerControllerParams(); break;
				case MovementAction.FALL: Reset_PlayerControllerParams(); break;
			}

			if (_lockControlMidair)
				_lockControlMidair = false;

			_currentJumps = 0;
			_disableDoubleJumpAnim = false;
			_isJumpInput = false;
			return true;
		}
		else
		{
			return false;
		}

	}

	/// <summary>
	/// Airborne displacement each frame is _airTime * deltaTime * GlobalGravity * (gravityScale +
	/// underwater mod) along up, so fall speed scales with time in the air. A disabled controller,
	/// climbing and ledge grab zero _airTime; a pending ledge-grab buffer holds it at 0.8 and
	/// applies no gravity.
	/// </summary>
	[ClientCallback]
	public void 						Handle_Gravity()
	{
		if (!_playerController.enabled)
		{
			_airTime = 0f;
		}
		else if (_currentMovementAction == MovementAction.CLIMB || _currentMovementAction == MovementAction.LEDGEGRAB)
		{
			_airTime = 0f;
		}
		else if (_pClimb._ledgeGrabBuffer > 0f)
		{
			_airTime = 0.8f;
		}
		else
		{
			//	GRAVITY
			_gravity = GameManager.GlobalGravity * (gravityScale + _underwaterGravityScaleMod) * Vector3.up;

			if(!RayGroundCheck())
            {				
				if (_airTimeLockBuffer <= 0f)
					_playerController.Move(_airTime * Time.deltaTime * _gravity);
            }

			Update_AirGravityParams();
		}
	}

	/// <summary>
	/// _airTime grows by _gravMultiply per second while airborne and not locked. Held jump can push
	/// it below zero, so it is clamped at zero here and cleared on landing. Walking off a ledge
	/// with a multiplier of 2 switches to FALL after 0.75 s.
	/// </summary>
	void								Update_AirGravityParams()
	{
		if (_player._bufferingStatus)
		{
			_airTime = 0f;
			return;
		}

		if (_airTimeLockBuffer > 0f)
			_airTime = 0f;

		if (!RayGroundCheck() && _airTimeLockBuffer <= 0f)
			_airTime += _gravMultiply * Time.deltaTime;

		if (_airTime < 0f || (RayGroundCheck() && _airTime > 0f))
			_airTime = 0f;

		if (_airTime > 1.5f && _currentMovementAction != MovementAction.JUMPDASH && _currentMovementAction != MovementAction.DASH)
			Set_MovementAction(MovementAction.FALL);
	}



	/// <summary>
	/// Lowers _ctrlJumpForce by 1 per second, lengthens the first jump's rise while jump is held,
	/// then starts a new jump on key press when JumpControlHandler allows it.
	/// </summary>
	[ClientCallback]
	public void 						Handle_JumpControl()
	{
		if (_freezeMovementBuffer > 0f)
			return;

		if (_ctrlJumpForce > 0f)
		{
			_ctrlJumpForce -= Time.deltaTime;
		}
		else
		{
			_ctrlJumpForce = 0f;
		}

		if (_isJumpInput)
		{ 
            if (Input.GetKey(InputControlManager.current._jump))
            {
				if (_currentJumps > 1)
					_holdJumpBuffer = 0.6f;

                if (_holdJumpBuffer < 0.6f)
                {
					_airTime -= _holdJumpAirTimeSubtract * Time.deltaTime;
					_holdJumpBuffer += Time.deltaTime;
                }
            }
        }

		if (JumpControlHandler())
		{
			if (Input.GetKeyDown(InputControlManager.current._jump))
			{
				JumpCommand();
			}
		}
	}

	/// <summary>
	/// Outside water, _currentJumps must stay under _maxJumps, so the default of 2 gives one ground
	/// jump and one air jump; in water there is no count limit. initJumpPress and _jumpToLandBuffer
	/// block a second jump in the moments right after one starts.
	/// </summary>
	bool								JumpControlHandler()
	{
		if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
			return false;
		if (_player._inChat)
			return false;
		if (_movementLockType != MovementLockType.NONE)
			return false;
		if (_lockControlBuffer > 0f)
			return false;
		if (IsSlidingOnSlope)
			return false;

		//	Jump count only limited outside of water
		if (!_pWater._isInWater && _currentJumps >= _maxJumps)
			return false;

		if (_attackMovementSpeedModifier <= -80f)
			return false;
		if (_lockControlMidair || _lockControl)
			return false;
		if (_jumpToLandBuffer)
			return false;
		if (initJumpPress)
			return false;

		return true;
	}

	/// <summary>
	/// Uses the standard force, or _underwaterJumpForce after more than 1.5 air time in water while
	/// jumping or falling. In water during JUMP it does nothing unless _canSwimUp. Moving input
	/// adds a 1.65 forward force, and the combat air-attack lock is cleared.
	/// </summary>
	void								JumpCommand()
	{
		float _force = _standardJumpForce;

		if (_pWater._isInWater && !_pWater._canSwimUp && _currentMovementAction == MovementAction.JUMP)
			return;

		if (_pWater._isInWater && _airTime > 1.5f && (_currentMovementAction == MovementAction.JUMP || _currentMovementAction == MovementAction.FALL))
			_force = _underwaterJumpForce;

		if (_worldSpaceInput == Vector3.zero)
			Init_Jump(_force, 0f, 0f);
		else
			Init_Jump(_force, 1.65f, 0f);

		_isJumpInput = true;
		_pCombat._airAttackLock = 0f;
	}


	/// <summary>
	/// Launch ordered by the server. Skipped while the player is hurt during an attack push.
	/// Resetting the count first makes it a first jump, so it avoids the 8-unit force cut and the
	/// default 23.5 multiplier.
	/// </summary>
	[TargetRpc]
	public void 			Target_InitJump(float _force, float _forwardForce, float _gravityMultiply)
	{
		if(_attackForce > 0f && _player._isHurt)
        {
			return;
        }

		_currentJumps = 0;
		Init_Jump(_force, _forwardForce, _gravityMultiply);

	}

	[TargetRpc]
	public void								Target_SetBounceParams(float _force, float _forwardForce, float _gravityMultiply)
	{
		_bounceForce = _force;
		_bounceForwardForce = _forwardForce;
		_bouncGravMultiply = _gravityMultiply;
	}

	/// <summary>
	/// Starts a jump. It sets the forces read by Handle_JumpParams, restarts _airTime at zero and
	/// replaces the gravity multiplier when one is given. It also zeroes slopeLimit and stepOffset
	/// so the controller does not stick to the ground, arms the two short buffers and enters JUMP.
	/// Later jumps with no multiplier get 23.5, so air time and the fall it drives build quickly
	/// after a double jump.
	/// </summary>
	[ClientCallback]
	public void			Init_Jump(float _force, float _forwardForce, float _gravityMultiply)
	{
		if (!isLocalPlayer)
			return;

		float _invokeForce = 0f;
		float _jumpToLandTimer = 0.1f;
		_holdJumpBuffer = 0f;


		
		if (_currentJumps > 0 && _gravityMultiply <= 0f)
		{ 
			_gravityMultiply = 23.5f;
		}


		//	Reduced first jump in water
		if (_pWater._isInWater && _airTime > 1.5f)
		{
			_invokeForce = 1f;
		}

		//Gravity
		if (_gravityMultiply > 0f)
		{
			_gravMultiply = _gravityMultiply;
		}



		//	When enacting a jump from ledge grab, account for sweep time (ledge to origin j-land position)
		if (_currentMovementAction == MovementAction.LEDGEGRAB)
		{ 
			_jumpToLandTimer = 0.35f;
        }


		_airTime = 0f;
		_jumpToLandBuffer = true;

		initJumpPress = true;

		// A pending invoke is not restarted, so a jump made while one is still queued keeps the
		// earlier timing.
		if(!IsInvoking("JumpPress"))
        {
			Invoke("JumpPress", _invokeForce);
        }
		if(!IsInvoking("JumpToLandBuffer"))
        {
			Invoke("JumpToLandBuffer", _jumpToLandTimer);
        }


		
		_jumpForce = _force;
		_jumpForwardForce = _forwardForce;


		//	Character Controller Detach (so no raycast cancelation of jump impulse)
		_playerController.slopeLimit = 0f;
		_playerController.stepOffset = 0f;


		_currentJumps++;

		if (_currentJumps > 1)
		{
			// Started by name so that StopCoroutine with the same name cancels a pending prompt
			// before the restart.
			StopCoroutine("Init_DoubleJumpAnimPrompt");
			StartCoroutine("Init_DoubleJumpAnimPrompt");
		}
        else
        {
			_pVisual.Send_CrossFadeAnim("Jump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
        }

		Set_MovementAction(MovementAction.JUMP);
	}

	[ClientCallback]
	void								JumpPress()
	{
		initJumpPress = false;
	}

	[ClientCallback]
	void								JumpToLandBuffer()
	{
		_jumpToLandBuffer = false;
	}

	/// <summary>
	/// After 0.1 s, plays SwimJump in water. Otherwise it plays DoubleJump at count 2, or
	/// TripleJump at count 3 or more when _maxJumps allows, along with the ring effect. Skipped
	/// while _disableDoubleJumpAnim is set or when on a rope.
	/// </summary>
	private IEnumerator 			Init_DoubleJumpAnimPrompt()
	{
		//	Prevent spamming of multiple box anim overrides at the same time
		if (_disableDoubleJumpAnim)
			yield break;

		//	Prevent when jumping off ropes, triple jump anim can be used, in reality only want you to double jump tho
		if (_pClimb._onRope)
			yield break;

		yield return new WaitForSeconds(0.1f);

		//	Check for water landing area
		if (_pWater._isInWater)
		{
			_pVisual.Send_CrossFadeAnim("SwimJump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
		}
		else
		{
            if (_currentJumps == 2)
            {
                _pVisual.Send_CrossFadeAnim("DoubleJump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
            }

            if (_currentJumps >= 3 && _maxJumps >= 3)
            {
                _pVisual.Send_CrossFadeAnim("TripleJump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
            }

			//	Fire Effect
			_pVisual._doubleJumpRingEffect.Play();
        }

	}


	/// <summary>
	/// Applies the push after _timeBefore seconds; any push still running is replaced when the
	/// delayed values are set.
	/// </summary>
	[ClientCallback]
	public void			Init_AttackForceApply(float _applyForce, float _forceDampen, float _timeBefore)
	{
		StartCoroutine(Apply_AttackForceParams(_applyForce, _forceDampen, _timeBefore));
	}

	[ClientCallback]
	private IEnumerator	Apply_AttackForceParams(float _applyForce, float _forceDampen, float _timeBefore)
	{
		yield return new WaitForSeconds(_timeBefore);

		_attackForceDampen = _forceDampen;
		_attackForce = _applyForce;
	}

	/// <summary>
	/// Moves the player along _attackForceInput at _attackForce units per second while the force
	/// decays. Buffering and _lockControlBuffer cancel the push.
	/// </summary>
	[ClientCallback]
	public void 								Handle_AttackForceControl()
	{
		if (!isLocalPlayer)
		{
			return;
		}

		if (_player._bufferingStatus)
		{
            _attackForce = 0f;
			return;
		}

			if (_lockControlBuffer > 0f)
			{
				_attackForce = 0f;
				return;
			}

			if (_attackForce > 0f)
			{
				_attackForce -= _attackForceDampen * Time.deltaTime;
			}
			else
			{
				_attackForce = 0f;
			}


			//	Standard forwards
			if(_pCombat._isChargingWeapon)
			{
				_inputDirectionAttackForce = false;
			}
			else
            {			
				if (_player._currentPlayerAction == PlayerAction.ATTACKING)
				{
					_inputDirectionAttackForce = true;
				}
			}

			//	When strafing just revert to standard forwards
			if ((_strafeToggle || _pTargeting._targetedEntity) && _isChargeAttackForced)
			{
				_inputDirectionAttackForce = false;
			}

			//	Apply attack force movement
			if (_attackForceInput != Vector3.zero && _playerController.enabled)
			{
				_playerController.Move(_attackForce * Time.deltaTime * _attackForceInput.normalized);
			}

			// Direction is only chosen while no push runs, so it is fixed before the next push
			// starts.
			if (_attackForce > 0f)
				return;

			if (_inputDirectionAttackForce)
			{
				float hInput = InputControlManager.current.horiz_input;
				float vInput = InputControlManager.current.vert_input;

				_attackForceInput = new Vector3(hInput, 0f, vInput);
				_attackForceInput = GameManager._current.CameraRelativeFlatten(_attackForceInput, Vector3.up);


				//	Because charge attack distance is calculated by time instead of distance
				//	Direction change is acceptable but only for standard charge attacks, not special ones, this neutralizes anim visuals
				if (_pCombat._setWepTypeCombatParams._applyChargeAttackForceOnNoInput && _isChargeAttackForced)
					if (hInput == 0f && vInput == 0f)
						_attackForceInput = transform.forward;
			}
			else
			{
				_attackForceInput = transform.forward;
			}

			// _disableStrafeBuffer overrides every other direction choice with transform.forward.
			if (_disableStrafeBuffer > 0f)
			{
				_attackForceInput = transform.forward;
			}

			_attackForceInput.y = 0f;
	}

	void								Init_DashAnim()
	{
		if(_currentMovementAction != MovementAction.JUMPDASH)
        {
			if (!RayGroundCheck())
				return;
        }

		_pVisual.Send_CrossFadeAnim("Dash", 0f, 0, LatencyCheck.IGNORE_LATENCY);
	}

	/// <summary>
	/// The callback timer still counts down while climbing or locked, but not while frozen.
	/// </summary>
	[ClientCallback]
	public void 						Handle_DashControl()
	{
		if (_freezeMovementBuffer > 0f)
			return;

		//	Run Timer
		if (_dashCallbackTimer > 0f)
		{
			_dashCallbackTimer -= Time.deltaTime;
		}

		if (_currentMovementAction == MovementAction.CLIMB || _currentMovementAction == MovementAction.LEDGEGRAB)
			return;

		if (_movementLockType != MovementLockType.NONE)
			return;

		if (_lockControlBuffer > 0f)
			return;


		DashInputControl();

		DashInitControl();

	}

	/// <summary>
	/// During DASH or JUMPDASH, moves by the frame's input displacement times dashSpeed, steering
	/// with live input and falling back to the last direction when input stops. Because
	/// _worldSpaceInput already holds speed * deltaTime, speed 10 at 60 fps with dashSpeed 105.5
	/// moves about 17.6 units per frame. Dialogs zero both directions.
	/// </summary>
	void								DashInputControl()
	{
		if (DialogManager._current._isDialogEnabled)
		{
			_dashDir = Vector3.zero;
			_worldSpaceInput = Vector3.zero;
		}

		if (_currentMovementAction == MovementAction.DASH || _currentMovementAction == MovementAction.JUMPDASH)
		{
			if (_worldSpaceInput != Vector3.zero)
			{
				_playerController.Move(_worldSpaceInput * dashSpeed);
				_dashDir = _worldSpaceInput;
			}
			else
			{
				_playerController.Move(_dashDir * dashSpeed);
			}
		}
		else
		{
			//	Cache dash direction from current input
			float _hInput = InputControlManager.current.horiz_input;
			float _vInput = InputControlManager.current.vert_input;
			Vector3 _input = new Vector3(_hInput, 0f, _vInput);
			// Unlike walking, the attack speed modifier is left out of the cached dash direction.
			float _speed = _movSpeed + _currentRevUpSpeed;
			_input = _speed * Time.deltaTime * _input.normalized;

			_dashDir = GameManager._current.CameraRelativeFlatten(_input, Vector3.up);
			_dashDir.y = 0f;
		}
	}

	/// <summary>
	/// Starts a dash on key press when there is stick input, stamina is above zero and the cooldown
	/// is over. Chat, UI, buffering, being hurt and the midair lock block it. From JUMP or FALL it
	/// becomes JUMPDASH, dropping the forward jump force and cutting upward force by 8; otherwise
	/// it becomes DASH.
	/// </summary>
	void								DashInitControl()
	{
		if (_player._inChat || _player._inUI)
			return;

		if (_player._bufferingStatus || _player._isHurt)
			return;

		if (_lockControlMidair)
			return;

		if (_dashDir == Vector3.zero)
			return;

		if (_dashCooldown)
			return;

		if (Input.GetKeyDown(InputControlManager.current._dash))
		{
			if (!(_statusEntity._currentStamina > 0))
			{
				ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
				return;
			}

			if (_currentMovementAction == MovementAction.JUMP || _currentMovementAction == MovementAction.FALL)
			{
				Set_MovementAction(MovementAction.JUMPDASH);
				_jumpForwardForce = 0f;
				_jumpForce -= 8f;
			}
			else
			{
				Set_MovementAction(MovementAction.DASH);
			}

			StopCoroutine(DashEvent());
			StartCoroutine(DashEvent());
		}
	}

	/// <summary>
	/// Spends stamina, maxes out rev-up and cancels any attack push and built-up air time.
	/// _dashActionBuffer stays true for 0.07 s. After dashTime more, the state returns to IDLE or
	/// JUMP, and after dashCoolDown another dash is allowed. With defaults, the dash lasts 0.52 s
	/// and the next one is possible 1.17 s after the start.
	/// </summary>
	[ClientCallback]
	IEnumerator 						DashEvent()
	{
		//	Cost
		_statusEntity.Cmd_SpendStamina(GameManager._current._statLogics._dashStaminaCost);

		//	Revert burst to dash after dashing over that speed, instant change (To prevent stacking)
		_currentRevUpSpeed = GameManager._current._statLogics._maxRevUpMoveSpeed;

		//	Lock Input Overrides
		_attackForce = 0f;
		_gravMultiply = _baseGravityMultiplier;
		_airTime = 0f;

		_dashCallbackTimer = 0.34f;
		_dashActionBuffer = true;
		_dashCooldown = true;

		yield return new WaitForSeconds(0.07f);														//	Very short window to allow ability to attack before dash. (slightly after dash begins though)
		_dashActionBuffer = false;
		yield return new WaitForSeconds(dashTime);

		if (_currentMovementAction == MovementAction.DASH)
			Set_MovementAction(MovementAction.IDLE);
		if (_currentMovementAction == MovementAction.JUMPDASH)
			Set_MovementAction(MovementAction.JUMP);


		yield return new WaitForSeconds(dashCoolDown);
		_dashCooldown = false;
	}

	#region Weaver
	/// <summary>
	/// Writes go through Mirror's SyncVar setter, which marks _movSpeed changed so it replicates to
	/// clients. The server methods above assign through this property.
	/// </summary>
	public float Network_movSpeed { get => _movSpeed; set => GeneratedSyncVarSetter(value, ref _movSpeed, 1UL, null); }
	#endregion
}
