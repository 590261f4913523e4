/*
 * Runs a networked dungeon statue that watches for players in a sphere trigger. It turns its
 * eyeball toward one focused target and, after a delay, fires a beam whose hit box sits where a
 * ray from the eye meets ground or a player collider. The server makes the decisions: trigger
 * callbacks fill _playersWithinRadius with active, unhidden players in the same scene who are in
 * sight, and write the target and firing flag through the Network_ properties. Every instance's
 * Update then drives rotation, effects, the line renderer and audio from those values. The first
 * player in the list becomes the target, and when it leaves or turns inactive or hidden, the next
 * one takes over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class BeamStatue : NetworkBehaviour
{
    /// <summary>
    /// The hook plays the alert on each change to a non-null target, including switches from one
    /// player to another; clearing the target plays nothing.
    /// </summary>
    [Header("Dungeon Entity - Beam Statue")]
    [SyncVar (hook = nameof(On_FocusedTargetChange))]
    public Player _focusedTarget = null;

    [SerializeField] SphereCollider _detectionCollider = null;
    [SerializeField] float _detectionForwardMultiplier = 6.5f;
    [SerializeField] Vector3 _detectionAdjust = Vector3.zero;

    [SerializeField] Transform _eyeballTransform = null;
    [SerializeField] Transform _eyeballBaseTransform = null;

    [SerializeField] RotateObject _eyeBaseRotateObject = null;
    [SerializeField] RotateObject _collarRotateObject = null;

    [SerializeField] float _lookAtTargetAdjust = -15.5f;

    /// <summary>
    /// Server-side list kept in arrival order. Index 0 is always the next target when the current
    /// one is dropped.
    /// </summary>
    private readonly List<Player> _playersWithinRadius = new();

    void On_FocusedTargetChange(Player _old, Player _new)
    {
        if (_new != null)
        {
            _alertEffect.Play();
            _aSrc_alert.Play();
        }
    }

    [Space, Header("Beam Parameters")]
    [SerializeField] Vector3 _beamHitPoint = Vector3.zero;
    [SerializeField] CombatCollider _beamHitBox = null;
    [SerializeField] ParticleSystem _alertEffect = null;
    [SerializeField] ParticleSystem _beamInitEffect = null;
    [SerializeField] ParticleSystem _beamGroundCollideEffect = null;
    [SerializeField] LineRenderer _beamLineRender = null;
    [SerializeField] float _timeBeforeBeamInit = 0.98f;
    [SerializeField] float _preBeamRotationSpeed = 18.5f;
    [SerializeField] float _beamRotationSpeed = 7.45f;
    [SyncVar]
    public bool _isShootingBeam = false;
    private float _currentRotationSpeed = 0f;
    private bool _beginInitBeam = false;

    [Header("Audio")]
    [SerializeField] AudioSource _aSrc_proneLoop = null;
    [SerializeField] AudioSource _aSrc_beamLoop = null;
    [SerializeField] AudioSource _aSrc_alert = null;

    private void Update()
    {
        // The eye turns faster while aiming and slower once firing; with the defaults the lerp
        // rates are 18.5 and 7.45 per second.
        if (!_isShootingBeam)
            _currentRotationSpeed = _preBeamRotationSpeed;
        else
            _currentRotationSpeed = _beamRotationSpeed;

        if (Player._mainPlayer)
        {
            // Audio is muted while the local main player is buffering, or when the host player is
            // in a different scene from the statue.
            bool mute = Player._mainPlayer._bufferingStatus || (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene);

            _aSrc_proneLoop.mute = mute;
            _aSrc_beamLoop.mute = mute;
            _aSrc_alert.mute = mute;
        }

        Vector3 localSpaceforward = transform.InverseTransformDirection(_eyeballTransform.forward);
        // Moves the detection sphere along the eye's facing. With the default multiplier the
        // centre sits 6.5 units ahead plus _detectionAdjust, so detection follows where the statue
        // looks.
        _detectionCollider.center = Vector3.zero + localSpaceforward * _detectionForwardMultiplier + _detectionAdjust;
        Handle_FocusedTargetBehavior();
        Handle_BeamBehavior();
    }
    private void Handle_FocusedTargetBehavior()
    {
        _eyeBaseRotateObject.enabled = !Network_focusedTarget;

        if (!Network_focusedTarget)
        {
            // Only the server cancels the beam delay and clears firing; clients receive the
            // cleared flag.
            if (isServer)
            {
                StopAllCoroutines();
                Network_isShootingBeam = false;
            }

            _eyeballTransform.localRotation = Quaternion.Lerp(_eyeballTransform.localRotation, _eyeballBaseTransform.localRotation, 18.5f * Time.deltaTime);
            // Resetting this lets the next target start a fresh delay.
            _beginInitBeam = false;
            _beamGroundCollideEffect.Stop();
            _aSrc_proneLoop.volume = Mathf.Lerp(_aSrc_proneLoop.volume, 0.35f, 1.25f * Time.deltaTime);
            return;
        }

        if (isServer)
        {
            // This check may clear the target, so the target is tested again before it is used
            // below.
            Server_Sync_FocusedTargetStatus();

            if (!Network_focusedTarget) return;
        }

        // muffle the prone loop :3c
        _aSrc_proneLoop.volume = Mathf.Lerp(_aSrc_proneLoop.volume, 0f, 3.25f * Time.deltaTime);

        Vector3 dirCollar = Network_focusedTarget.transform.position - transform.position;

        // Flattening the direction makes the base turn only about the vertical axis.
        dirCollar.y = 0;

        Vector3 dirEyeball = Network_focusedTarget.transform.position - transform.position;

        // Subtracting the negative adjust raises the aim point: with -15.5, the eye aims 15.5
        // units above the target's position.
        dirEyeball.y -= _lookAtTargetAdjust;

        if (isServer)
            _eyeballBaseTransform.rotation = Quaternion.Lerp(_eyeballBaseTransform.rotation, Quaternion.LookRotation(dirCollar), _preBeamRotationSpeed * Time.deltaTime);

        _eyeballTransform.rotation = Quaternion.Lerp(_eyeballTransform.rotation, Quaternion.LookRotation(dirEyeball), _currentRotationSpeed * Time.deltaTime);

        // _beginInitBeam is set as soon as the coroutine starts, so only one delay runs until a
        // target change resets the flag.
        if (!_beginInitBeam && isServer)
            StartCoroutine(Init_BeamBehavior());
    }
    [ServerCallback]
    private IEnumerator Init_BeamBehavior()
    {
        if (!NetworkServer.active) yield break;

        _beginInitBeam = true;
        yield return new WaitForSeconds(_timeBeforeBeamInit);

        // If the target is lost during the wait, StopAllCoroutines in Handle_FocusedTargetBehavior
        // cancels this before the flag is set.
        Network_isShootingBeam = true;
    }
    private void Handle_BeamBehavior()
    {
        _beamHitBox.gameObject.SetActive(_isShootingBeam);
        _beamLineRender.enabled = _isShootingBeam;

        if (!_isShootingBeam)
        {
            // When the ray misses while firing, the beam ends at the last stored point, which is
            // the eye if nothing was hit since idling.
            _beamHitPoint = _eyeballTransform.transform.position;
            _aSrc_beamLoop.Stop();
            _beamInitEffect.Stop();
            _beamLineRender.startWidth = 0f;
            // RotateObject's endRotY switches between 4 while idle and -45.5 while firing.
            _collarRotateObject.endRotY = 4f;
        }
        else
        {
            if (!_beamInitEffect.isPlaying)
            {
                _beamInitEffect.Play();
            }

            _collarRotateObject.endRotY = -45.5f;

            if (!_aSrc_beamLoop.isPlaying)
            {
                _aSrc_beamLoop.Play();
            }
            // get beamPosition data

            PhysicsScene pScene = gameObject.scene.GetPhysicsScene();
            LayerMask lMask = LayerMask.GetMask("Ground", "Player_TriggerCollider");

            // The ray uses the statue's own scene physics, so only colliders in that scene can
            // stop the beam.
            if (pScene.Raycast(_eyeballTransform.position, _eyeballTransform.transform.forward, out RaycastHit rHit, Mathf.Infinity, lMask, QueryTriggerInteraction.UseGlobal))
                _beamHitPoint = rHit.point;

            // set beamAt position
            _beamLineRender.startWidth = Mathf.Lerp(_beamLineRender.startWidth, 1.5f, 4.5f * Time.deltaTime);
            // Start width grows toward 1.5 while firing and drops to 0 when idle, so each beam
            // widens in.
            _beamLineRender.SetPosition(0, _eyeballTransform.transform.position);
            _beamLineRender.SetPosition(1, _beamHitPoint);
            _beamHitBox.transform.position = _beamHitPoint;
            // The ground effect sits 0.65 units above the hit point.
            _beamGroundCollideEffect.gameObject.transform.position = _beamHitPoint + Vector3.up * .65f;

            if (!_beamGroundCollideEffect.isPlaying)
            {
                _beamGroundCollideEffect.Play();
            }

            Handle_BeamServerParams();
        }
    }

    [ServerCallback]
    private void Handle_BeamServerParams()
    {
        if (!NetworkServer.active) return;

        if (!Network_focusedTarget) return;

        // The hit box is aligned with the eye only on the server instance.
        _beamHitBox.transform.rotation = _eyeballTransform.rotation;
    }

    [ServerCallback]
    private void OnTriggerStay(Collider other)
    {
        if (!NetworkServer.active) return;

        if (other.gameObject.scene != this.gameObject.scene)
            return;

        // GetComponentInParent lets colliders on a player's child objects count as that player.
        if (!other.gameObject.GetComponentInParent<Player>()) return;

        Player pTarget = other.gameObject.GetComponentInParent<Player>();

        if (pTarget._currentPlayerCondition != PlayerCondition.ACTIVE) return;

        if (pTarget.GetComponent<PlayerVisual>()._forceHidden) return;

        PhysicsScene pScene = gameObject.scene.GetPhysicsScene();
        LayerMask lMask = LayerMask.GetMask("Ground", "Player_TriggerCollider");

        Vector3 dir = other.gameObject.transform.position - transform.position;
        // Line-of-sight check: if the first Ground or player-trigger collider on the ray from the
        // statue is not part of a player, the player is blocked and ignored. If the ray hits a
        // different player, or hits nothing, the player is still accepted.
        if (pScene.Raycast(transform.position, dir, out RaycastHit rHit, Mathf.Infinity, lMask, QueryTriggerInteraction.UseGlobal))
            if (!rHit.collider.gameObject.GetComponentInParent<Player>())
                return;

        if (!_playersWithinRadius.Contains(pTarget))
        {
            _playersWithinRadius.Add(pTarget);
        }

        // A newcomer becomes the target only when there is none; otherwise it waits in the list.
        if (!Network_focusedTarget)
        {
            Network_focusedTarget = pTarget;
        }
    }

    [ServerCallback]
    private void OnTriggerExit(Collider other)
    {
        if (!NetworkServer.active) return;

        if (other.gameObject.scene != this.gameObject.scene)
            return;

        if (!other.gameObject.GetComponentInParent<Player>()) return;

        Player pTarget = other.gameObject.GetComponentInParent<Player>();

        if (_playersWithinRadius.Contains(pTarget))
            _playersWithinRadius.Remove(pTarget);

        // Firing resets only when the target actually changes. For example, with [A, B] targeting
        // A, A leaving makes B the target, stops the beam and lets a new delay start.
        if (_playersWithinRadius.Count > 0)
        {
            if (Network_focusedTarget != _playersWithinRadius[0])
            {
                _beginInitBeam = false;
                Network_isShootingBeam = false;
                Network_focusedTarget = _playersWithinRadius[0];
            }

        }
        else
        {
            _beginInitBeam = false;
            Network_isShootingBeam = false;
            Network_focusedTarget = null;
        }
    }

    /// <summary>
    /// Runs on the server every frame while a target exists, dropping targets that changed state
    /// without leaving the trigger.
    /// </summary>
    private void Server_Sync_FocusedTargetStatus()
    {
        // if the focused target was deactivated, was converted, etc
        if (!Network_focusedTarget) return;

        if (Network_focusedTarget._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            Remove();
            return;
        }

        if (Network_focusedTarget.GetComponent<PlayerVisual>()._forceHidden)
        {
            Remove();
            return;
        }

        // Unlike OnTriggerExit, removal here only swaps the target; the firing flag is cleared by
        // Handle_FocusedTargetBehavior if no target remains.
        void Remove()
        {
            // remove target focus
            if (_playersWithinRadius.Contains(Network_focusedTarget))
                _playersWithinRadius.Remove(Network_focusedTarget);

            if (_playersWithinRadius.Count > 0)
            {
                Network_focusedTarget = _playersWithinRadius[0];
            }
            else
                Network_focusedTarget = null;
        }
    }

    #region Weaver
    protected NetworkBehaviourSyncVar ____focusedTargetNetId;
    /// <summary>
    /// Writes go through these properties so Mirror marks the dirty bit (1 for the target, 2 for
    /// the firing flag) and syncs the value. The target is tracked by network id, with
    /// On_FocusedTargetChange as its hook.
    /// </summary>
    public Player Network_focusedTarget { get => GetSyncVarNetworkBehaviour(____focusedTargetNetId, ref _focusedTarget); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _focusedTarget, 1UL, On_FocusedTargetChange, ref ____focusedTargetNetId); }
    public bool Network_isShootingBeam { get => _isShootingBeam; set => GeneratedSyncVarSetter(value, ref _isShootingBeam, 2UL, null); }
    #endregion
}
