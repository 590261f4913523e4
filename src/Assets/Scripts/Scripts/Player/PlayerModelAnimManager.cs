/*
 * Drives a player model's combat, movement, effect and sound timing from animation. The Player is
 * found lazily in a parent during Update, and sibling components are re-fetched every frame after
 * that. So any public method that uses them needs at least two Update calls to have run first.
 * Each frame, when the player shares the local main player's map instance and is not buffering, it
 * sphere-casts for the ground material under the model and tints the charge particles. Hitbox
 * methods share one reset coroutine. Jump values are stored by setter calls and then consumed by
 * Init_Jump.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Mirror;

public class PlayerModelAnimManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until Update finds it in a parent; the PlayerMove, PlayerCombat, PlayerVisual,
    /// PlayerSound and PlayerWater references are only filled on a later frame.
    /// </summary>
    private Player _player;
    private PlayerMove _pMove;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;
    private PlayerRaceModel _raceModel;
    private RaceModelEquipDisplay _raceModelED;

    public GroundMaterial _walkGroundMaterial;
    private PlayerWater _pWater = null;

    [Space]
    public ParticleSystem[] _weaponChargeEffects = new ParticleSystem[2];


    public GameObject[] _animationSpawnObjects = new GameObject[0];

    /// <summary>
    /// True only when the player exists, is not buffering, a main player exists, and both share the
    /// same map instance. Cosmetic work such as effects, sounds and ground detection is skipped for
    /// players outside the local player's map.
    /// </summary>
    private bool Validate_PlayerCondition()
    {
        if (!_player) { return false; }
        if (_player._bufferingStatus) { return false; }
        if (!Player._mainPlayer) { return false; }
        if (Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) { return false; }
        return true;
    }

    /// <summary>
    /// The race model components come from parents. Spawn objects start hidden so that
    /// Activate_AnimationObject can show them later; a null entry in the array would throw here.
    /// </summary>
    private void Awake()
    {
        _raceModel = GetComponentInParent<PlayerRaceModel>();
        _raceModelED = GetComponentInParent<RaceModelEquipDisplay>();

        for (int i = 0; i < _animationSpawnObjects.Length; i++)
        {
            _animationSpawnObjects[i].SetActive(false);
        }
    }

    /// <summary>
    /// Returns on an empty tail array. The animator sits on the parent of the tail display chosen
    /// by SetTailIndex. A 0.5 second crossfade to Tail_Move on layer 0 is skipped while the
    /// cape-tail bool is set.
    /// </summary>
    public void Set_TailMovementCondition()
    {
        if (_raceModel._tailDisplays.Length == 0) { return; }

        if(_raceModel._tailDisplays[_raceModel.SetTailIndex].transform.parent.gameObject == null) { return; }
        if (_raceModel._tailDisplays[_raceModel.SetTailIndex].transform.parent.gameObject.GetComponent<Animator>())
        {
            Animator _animator = _raceModel._tailDisplays[_raceModel.SetTailIndex].transform.parent.gameObject.GetComponent<Animator>();
            if(!_animator.GetBool("_capeTailMode"))
            {
                _animator.CrossFade("Tail_Move", 0.5f, 0);
            }
        }
    }

    /// <summary>
    /// While no Player is known, the method looks one up and returns. References are refreshed on
    /// the next frame, and again on every frame after that.
    /// </summary>
    private void Update()
    {
        if(_player)
        {
            _pMove = _player.GetComponent<PlayerMove>();
            _pCombat = _player.GetComponent<PlayerCombat>();
            _pVisual = _player.GetComponent<PlayerVisual>();
            _pSound = _player.GetComponent<PlayerSound>();
            _pWater = _player.GetComponentInChildren<PlayerWater>();
        }
        else
        {
            _player = GetComponentInParent<Player>();
            return;
        }

        if (!Validate_PlayerCondition()) { return; }
        Detect_GroundMaterialType();
        Set_WeaponChargeColors();
    }

    private void Detect_GroundMaterialType()
    {
        if (!Validate_PlayerCondition()) { return; }
        // Casting in this object's own physics scene means only colliders in the same scene are
        // hit.
        PhysicsScene scene = gameObject.scene.GetPhysicsScene();

        // The sweep starts 3.5 units above the model and covers 6.5 units downward with a 0.3
        // radius. It therefore reaches about 3.0 units below the model's origin and hits only the
        // Ground and Water layers.
        Vector3 startPos = transform.position;
        startPos.y = transform.position.y + 3.5f;
        scene.SphereCast(startPos, 0.3f, Vector3.down, out RaycastHit hitInfoB, 6.5f, LayerMask.GetMask("Ground", "Water"));
        // Pitch is re-randomised before the hit check, so it varies by roughly ±0.095 around the
        // race's footstep pitch even when nothing is hit.
        _pSound._aSrcFootstep.pitch = _raceModel._scriptablePlayerRace._footstepPitch + UnityEngine.Random.Range(-0.09469820711f, 0.09456920403f);
        // With no hit, the previous ground material is kept.
        if (!hitInfoB.collider) { return; }

        if (hitInfoB.collider.gameObject.GetComponent<GroundType>())
        {
            GroundType _groundType = hitInfoB.collider.gameObject.GetComponent<GroundType>();
            _walkGroundMaterial = _groundType.groundMaterial;
        }
        else
        {
            // A collider without a GroundType counts as Basic.
            _walkGroundMaterial = GroundMaterial.Basic;
        }
    }

    /// <summary>
    /// Both the effect and its first child particle system take the equipped weapon's first trail
    /// color. Each effect therefore needs a ParticleSystem on child 0 and at least one trail color.
    /// </summary>
    private void Set_WeaponChargeColors()
    {
        if (!_pCombat._equippedWeapon) { return; }

        for (int i = 0; i < _weaponChargeEffects.Length; i++)
        {
            ParticleSystem.MainModule _chargeParticleMain = _weaponChargeEffects[i].main;
            _chargeParticleMain.startColor = _pCombat._equippedWeapon.trailColors[0];

            ParticleSystem _asparticleSys = _weaponChargeEffects[i].transform.GetChild(0).GetComponent<ParticleSystem>();
            ParticleSystem.MainModule _asparticleSysMain = _asparticleSys.main;
            _asparticleSysMain.startColor = _pCombat._equippedWeapon.trailColors[0];
        }
    }
    #region Movement-Related
    public void Set_AttackControlLockBuffer(float _value)
    {
        _pCombat._attackControlBuffer = _value;
    }

    /// <summary>
    /// Local player only. The charge-forced flag is cleared first, and the force is applied only
    /// when the player is grounded, using the weapon type's normal attack force values.
    /// </summary>
    public void Init_AttackMoveForce()
    {
        if(!_player.isLocalPlayer) { return; }

        _pMove._isChargeAttackForced = false;
        if(!_pMove.RayGroundCheck()) { return; }

        StartCoroutine(Init_ApplyAttackForce(_pCombat._currentScriptableWeaponType._attackMoveForceDampen, _pCombat._currentScriptableWeaponType._attackMoveForce));
    }

    public void Init_ChargeAttackMoveForce()
    {
        if (!_player.isLocalPlayer) { return; }

        // Skipped when both input axes are zero, unless the charge parameters allow force without
        // input.
        if (!_pCombat._setWepTypeCombatParams._applyChargeAttackForceOnNoInput &&
            InputControlManager.current.horiz_input == 0 &&
            InputControlManager.current.vert_input == 0) { return; }

        _pMove._isChargeAttackForced = true;
        StartCoroutine(Init_ApplyAttackForce(_pCombat._setWepTypeCombatParams._chargeAttackMoveForceDampen, _pCombat._setWepTypeCombatParams._chargeAttackMoveForce));
    }

    /// <summary>
    /// After 0.04 seconds the dampen and force are written to PlayerMove whether or not the player
    /// is grounded. The cloud plays only when grounded and the force is at least 85; for example, a
    /// force of 90 on the ground plays it, and 80 does not.
    /// </summary>
    private IEnumerator Init_ApplyAttackForce(float _dampen, float _force)
    {
        yield return new WaitForSeconds(0.04f);

        if (_pMove.RayGroundCheck())
        {
            if(_force >= 85)
            {
                _pVisual._attackForceCloudEffect.Play();
            }
        }

        _pMove._attackForceDampen = _dampen;
        _pMove._attackForce = _force;
    }

    
    #endregion

    #region Combat-Related
    public void Init_RangedWeaponAttack(int _swingState)
    {
        _pCombat.Init_ShootProjectile(_swingState);
    }

    /// <summary>
    /// Full damage, with hitstun allowed on the jump collider. The hitbox stays on until
    /// Reset_Hitboxes runs.
    /// </summary>
    public void Init_HitboxCollider()
    {
        _pCombat._meleeDamageCollider._damagePercent = 1;
        _pCombat._meleeJumpDamageCollider._noHitstunChance = false;
        _pCombat._meleeDamageCollider.Get_ParentObjectInfo();
        _pCombat._meleeHitBox.enabled = true;

        // Stopping the running timer keeps only one reset pending, so a new hitbox restarts the
        // window instead of being cut short by an older one.
        if (_resetHitboxesRoutine != null) { StopCoroutine(_resetHitboxesRoutine); }
        _resetHitboxesRoutine = StartCoroutine(Reset_Hitboxes());
    }

    /// <summary>
    /// Negative values are ignored. A value such as 0.5 deals half damage and sets the no-hitstun
    /// flag; 1 or more clears the flag.
    /// </summary>
    public void Init_HitboxColliderPercent(float _percentage)
    {
        if(_percentage < 0)
        {
            return;
        }
        _pCombat._meleeJumpDamageCollider._noHitstunChance = _percentage < 1 ? true : false;
        _pCombat._meleeDamageCollider._damagePercent = _percentage;
        _pCombat._meleeDamageCollider.Get_ParentObjectInfo();
        _pCombat._meleeHitBox.enabled = true;

        if (_resetHitboxesRoutine != null) { StopCoroutine(_resetHitboxesRoutine); }
        _resetHitboxesRoutine = StartCoroutine(Reset_Hitboxes());
    }

    /// <summary>
    /// Parent info is fetched even when blocking. No reset timer starts here, so the jump hitbox
    /// stays on until a reset or the land hitbox disables it.
    /// </summary>
    public void Init_JumpHitboxCollider()
    {
        _pCombat._meleeJumpDamageCollider.Get_ParentObjectInfo();
        if (_pCombat._isBlocking) { return; }
        if (!_pCombat._meleeJumpHitBox.enabled)
        {
            _pCombat._meleeJumpHitBox.enabled = true;
        }
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 2.75f);
        _pCombat._isAirAttacked = true;
    }

    /// <summary>
    /// The jump hitbox is swapped for the landing hitbox, which then gets a timed reset.
    /// </summary>
    public void Init_JumpLandHitboxCollider()
    {
        if (_pCombat._isBlocking) { return; }

        _pCombat._meleeJumpLandDamageCollider.Get_ParentObjectInfo();
        _pCombat._meleeJumpLandHitBox.enabled = true;
        _pCombat._meleeJumpHitBox.enabled = false;

        if (_resetHitboxesRoutine != null) { StopCoroutine(_resetHitboxesRoutine); }
        _resetHitboxesRoutine = StartCoroutine(Reset_Hitboxes());
    }

    public void Init_ChargeHitboxCollider()
    {
        _pCombat._meleeChargeCollider.Get_ParentObjectInfo();

        if (!_pCombat._meleeChargeHitBox.enabled)
        {
            _pCombat._meleeChargeHitBox.enabled = true;
        }
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 2.75f);
        if (_resetHitboxesRoutine != null) { StopCoroutine(_resetHitboxesRoutine); }
        _resetHitboxesRoutine = StartCoroutine(Reset_Hitboxes());
    }

    private Coroutine _resetHitboxesRoutine;

    /// <summary>
    /// The duration is read once, at start. The weapon type default is overridden by the charge
    /// time when the charge hitbox is on, then by the landing time when the landing hitbox is on,
    /// so landing wins if both are enabled.
    /// </summary>
    private IEnumerator Reset_Hitboxes()
    {
        float _hitBoxTime = _pCombat._currentScriptableWeaponType._hitboxTime;

        if (_pCombat._meleeChargeHitBox.enabled)
        {
            _hitBoxTime = _pCombat._setWepTypeCombatParams._chargeAttackHitboxTime;
        }

        if (_pCombat._meleeJumpLandHitBox.enabled)
        {
            _hitBoxTime = _pCombat._setWepTypeCombatParams._jumpAtkLandHitboxTime;
        }

        yield return new WaitForSeconds(_hitBoxTime);
        Init_ResetAllHitboxes();
    }

    // This function is called by animation.
    public void Init_ResetAllHitboxes()
    {
        // Besides disabling hitboxes, this clears the air-attack flag and lets Set_ZRotation pick
        // a new random direction.
        _pCombat.Server_DisableHitboxObjects();
        _pCombat._isAirAttacked = false;
        _isRandomRotated = false;
    }
    #endregion

    #region Pseudo-Physics
    public void Init_IFrameTime()
    {
        _player.Set_IFrame(GameManager._current._statLogics._dashIFrameTime);
    }

    public void Set_WeaponForce(int _index)
    {
        // The index selects an entry in the current weapon type's force array and must be within
        // its length.
        _pCombat._meleeDamageCollider._damageForce = _pCombat._currentScriptableWeaponType._weaponAttackForce[_index];
    }

    /// <summary>
    /// Expects at least two charge effects. For a host, the renderers show only when this model is
    /// in the same scene as the host's main player. Effects are re-parented to the right hand, the
    /// left hand, or this transform for DUAL, then reset in scale and position. A value of 0 stops
    /// both, 1 plays the first, and 2 plays the second; other values leave playback unchanged.
    /// </summary>
    public void Init_ChargeEffect(int _value)
    {
        ParticleSystemRenderer _cParticleR_0 = _weaponChargeEffects[0].GetComponent<ParticleSystemRenderer>();
        ParticleSystemRenderer _cParticleR_1 = _weaponChargeEffects[1].GetComponent<ParticleSystemRenderer>();

        _weaponChargeEffects[0].gameObject.SetActive(true);
        _weaponChargeEffects[1].gameObject.SetActive(true);

        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer)
        {
            _cParticleR_0.enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
            _cParticleR_1.enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
        }

        for (int i = 0; i < _weaponChargeEffects.Length; i++)
        {
            switch (_pCombat._currentScriptableWeaponType._weaponDisplayMode)
            {
                case WeaponRenderDisplaymode.RIGHT:
                    _weaponChargeEffects[i].transform.SetParent(_raceModelED._rightHandWeaponRender.transform);
                    break;
                case WeaponRenderDisplaymode.LEFT:
                    _weaponChargeEffects[i].transform.SetParent(_raceModelED._leftHandWeaponRender.transform);
                    break;
                case WeaponRenderDisplaymode.DUAL:
                    _weaponChargeEffects[i].transform.SetParent(transform);
                    break;
            }

            _weaponChargeEffects[i].transform.localScale = Vector3.one;
            _weaponChargeEffects[i].transform.localPosition = _pCombat._currentScriptableWeaponType._weaponChargeEffectPosition;
        }

        switch (_value)
        {
            case 0:
                {
                    _weaponChargeEffects[0].Stop();
                    _weaponChargeEffects[1].Stop();
                }
                break;

            case 1:
                {
                    _weaponChargeEffects[0].Play();
                    _weaponChargeEffects[1].Stop();
                }
                break;

            case 2:
                {
                    _weaponChargeEffects[1].Play();
                    _weaponChargeEffects[0].Stop();
                }
                break;
        }
    }
    #endregion

    #region Jump-Related
    /// <summary>
    /// These are set by the Set_ methods and persist between jumps until overwritten; Init_Jump and
    /// Init_JumpGroundOnly both read them.
    /// </summary>
    private float _jumpForce;
    private float _forwardJumpForce;
    private float _gravityModForce;
    /// <summary>
    /// Sets Jump Force to value.
    /// </summary>
    /// <param name="_value"></param>
    public void Set_JumpForce(float _value)
    {
        _jumpForce = _value;
    }

    /// <summary>
    /// Sets Jump Forward Force to value.
    /// </summary>
    /// <param name="_value"></param>
    public void Set_ForwardForce(float _value)
    {
        _forwardJumpForce = _value;
    }

    /// <summary>
    /// Sets Jump Gravity Force to value.
    /// </summary>
    /// <param name="_value"></param>
    public void Set_GravityForce(float _value)
    {
        _gravityModForce = _value;
    }

    /// <summary>
    /// Locks control on the player while in mid-air.
    /// </summary>
    public void Init_AirLockCondition()
    {
        _pMove._lockControlMidair = true;
    }

    /// <summary>
    /// Initiates Jump on Player.
    /// </summary>
    public void Init_Jump()
    {
        // The jump counter is reset before jumping, unlike Init_JumpGroundOnly, which leaves it
        // alone and requires ground instead.
        _pMove._currentJumps = 0;
        _pMove.Init_Jump(_jumpForce, _forwardJumpForce, _gravityModForce);
    }

    /// <summary>
    /// Initiates Jump on Player when grounded.
    /// </summary>
    public void Init_JumpGroundOnly()
    {
        if(!_pMove.RayGroundCheck()) { return;  }

        _pMove.Init_Jump(_jumpForce, _forwardJumpForce, _gravityModForce);
    }

    /// <summary>
    /// Rotation on X is passed to the rotater, lerping is blocked, and a hard reset is scheduled
    /// with 0.45.
    /// </summary>
    public void Init_VerticalSpin(float _value)
    {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(_value, 0, 0));
        _pVisual._preventRotationLerp = true;
        _pVisual.HardReset_RotationLerpInit(0.45f);
    }

    /// <summary>
    /// Same as the vertical spin, but on the Y axis.
    /// </summary>
    public void Init_HoriztonalSpin(float _value)
    {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(0, _value, 0));
        _pVisual._preventRotationLerp = true;
        _pVisual.HardReset_RotationLerpInit(0.45f);
    }

    private bool _isRandomRotated = false;
    /// <summary>
    /// Random.Range(1, 3) on ints yields 1 or 2, so a value of 30 becomes 30 or -30 with equal
    /// chance. The local rotation is replaced, not added to. It happens once, until
    /// Init_ResetAllHitboxes clears the flag.
    /// </summary>
    public void Set_ZRotation(float _value)
    {
        if(!_isRandomRotated)
        {
            int _randomVal = UnityEngine.Random.Range(1, 3);
            if (_randomVal == 2)
            {
                _value *= -1;
            }

            _pVisual._raceModelRotater.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, _value));
            _pVisual._preventRotationLerp = true;
            _pVisual.Prevent_RotationLerp(0.45f);
        }
        _isRandomRotated = true;
    }

    public void Reset_Spin()
    {
        // Passes 0 to the same hard reset the spins schedule with 0.45.
        _pVisual.HardReset_RotationLerpInit(0f);
    }
    #endregion

    #region VFX-Related
    public void Activate_AnimationObject(int _index)
    {
        // Shows a spawn object hidden in Awake; the index must be within the array.
        _animationSpawnObjects[_index].SetActive(true);
    }

    public void Shake_Camera(float _distance)
    {
        if (!Validate_PlayerCondition()) { return; }
        // Measured from the main player; for example, with a distance of 10, a model 12 units away
        // causes no shake.
        float _distanceCheck = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
        if (_distanceCheck > _distance) { return; }
        CameraFunction._current.MyShaker.Shake(CameraFunction._current._verticalShakePreset);
    }

    public void PlayDashEffect()
    {
        if (!Validate_PlayerCondition()) { return; }
        // No dash effect while in water.
        if (_pWater._isInWater) { return; }
        _pVisual._dashEffect.gameObject.SetActive(true);
    }

    public void PlayKnockbackCloudEffect()
    {
        if (!Validate_PlayerCondition()) { return; }
        _pVisual._knockbackCloudEffect.Play();
    }
    #endregion

    #region SFX-Related
    public void PlaySound(int _index)
    {
        if (!Validate_PlayerCondition()) { return; }
        if (!_pSound._aSrcGeneral.enabled) { return; }
        // Plays at a fixed volume of 0.65; the index must be valid for the general sounds array.
        _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[_index], 0.65f);
    }

    public void PlayJumpSound()
    {
        if (!Validate_PlayerCondition()) { return; }
        if (!_pSound._aSrcJump.enabled) { return; }
        // A jump clip already playing is not restarted.
        if (_pSound._aSrcJump.isPlaying) { return; }
        _pSound._aSrcJump.Play();
    }

    public void PlayWeaponSwingSound()
    {
        if (!Validate_PlayerCondition()) { return; }
        if (!_pSound._aSrcGeneral.enabled) { return; }
        ScriptableWeapon _sWeapon = _pCombat._equippedWeapon;
        ScriptableWeaponType _sWepType = _pCombat._currentScriptableWeaponType;

        // Pitch varies between about 0.987 and 1.038.
        _pSound._aSrcCombat.pitch = UnityEngine.Random.Range(0.98715463165f, 1.03847120378472658f);
        // An equipped weapon uses only its own swing clip, and plays nothing if that clip is
        // unset. The weapon type's first clip is used only when no weapon is equipped.
        if(_sWeapon)
        {
            if(_sWeapon._setWeaponSwingSfx)
                _pSound._aSrcCombat.PlayOneShot(_sWeapon._setWeaponSwingSfx, 0.45f);
        }
        else if(_sWepType._weaponSwingSfx[0])
            _pSound._aSrcCombat.PlayOneShot(_sWepType._weaponSwingSfx[0], 0.45f);
    }

    public void PlayWeaponTakeOutSound()
    {
        if (!Validate_PlayerCondition()) { return; }
        if (!_pSound._aSrcGeneral.enabled) { return; }

        // The equipped weapon is dereferenced without a null check.
        ScriptableWeapon _sWeapon = _pCombat._equippedWeapon;

        _pSound._aSrcCombat.pitch = UnityEngine.Random.Range(0.98715463165f, 1.03847120378472658f);
        if (_sWeapon._setWeaponTakeOutSfx)
            _pSound._aSrcCombat.PlayOneShot(_sWeapon._setWeaponTakeOutSfx, 0.45f);
    }

    public void PlayFootstep()
    {
        if (!Validate_PlayerCondition()) { return; }
        if (!_pSound._aSrcFootstep.enabled) { return; }
        // Footsteps play only when movement is unlocked and a ground ray hits.
        if (_pMove._movementLockType != MovementLockType.NONE) { return; }

        if (!_pMove.RayGroundCheck()) { return; }

        // Water uses the water clip and shows no footstep effect.
        if (_pWater._isInWater)
        {
            _pSound._aSrcFootstep.PlayOneShot(_pSound._waterWalkStep);
        }
        else
        {
            // The ground material enum value indexes both the footstep array and the footstep
            // effect, so their order must match the enum.
            _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[(int)_walkGroundMaterial]);
            _pVisual.Play_FootstepEffect((int)_walkGroundMaterial);
        }
    }
    #endregion

    #region Facial-Related
    public void Init_EyeCondition(int _index)
    {
        // An infinite eye condition is left as is; otherwise the integer is cast to EyeCondition
        // and held for 1.25.
        if(_raceModel._eyeConditionIsInfinite) { return; }
        _raceModel.Set_EyeCondition((EyeCondition)_index, 1.25f);
    }

    public void Init_MouthCondition(int _index)
    {
        // Same as the eye condition, for the mouth.
        if (_raceModel._mouthConditionIsInfinite) { return; }
        _raceModel.Set_MouthCondition((MouthCondition)_index, 1.25f);
    }
    #endregion
}
