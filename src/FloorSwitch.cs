/*
 * A networked floor switch whose pressed state is decided on the server by physics trigger
 * callbacks and sent to clients through a synced flag. OnTriggerStay presses it once a matching
 * object stays on it, with players needing a short dwell time first. OnTriggerExit and Update
 * release it again. Each frame, every instance copies the flag into an animator and an optional
 * linked trigger, and the sync hook plays sound and particles on each change.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class FloorSwitch : NetworkBehaviour
{
    enum FloorSwitchType : byte
    {
        PLAYER_STEP,
        PUSHBLOCK_STEP,
        ANY_STEP
    }

    [Header("Dungeon Floor Switch")]
    [SerializeField] private NetTrigger _netTrigger = null;
    [SerializeField] private FloorSwitchType _floorSwitchType = FloorSwitchType.PLAYER_STEP;
    [SerializeField] private Animator _floorSwitchAnim = null;
    [SerializeField] private ParticleSystem _switchParticle = null;

    [Space]
    [SerializeField] private float _setPlayerStepBuffer = 0.6f;
    [SerializeField] private float _resetTimer = 0f;
    [SyncVar(hook = nameof(OnFloorSwitchPressed))] public bool _isPressed = false;
    [SerializeField] private bool _unpressOnTriggerExit = true;

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc_unpressed = null;
    [SerializeField] private AudioSource _aSrc_pressed = null;

    /// <summary>
    /// Players counted as standing on the switch; each appears once because stay adds a player only
    /// when absent, and Update releases a PLAYER_STEP switch when the list empties.
    /// </summary>
    readonly List<Player> _peersOnSwitch = new List<Player>();
    float _playerStepBuffer = 0f;


    #region Network Events

    void OnFloorSwitchPressed(bool _old, bool _new)
    {
        // Effects are skipped while the local player is buffering, or for a host whose player is
        // in a different scene from this switch.
        if (Player._mainPlayer && Player._mainPlayer._bufferingStatus) return;
        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene) return;
        if (_new)
        {
            _aSrc_pressed.Play();
            _switchParticle.Play();
        }
        else
        {
            _aSrc_unpressed.Play();
            _switchParticle.Play();
        }            
    }
    #endregion

    void Update()
    {
        _floorSwitchAnim.SetBool("_isPressed", _isPressed);

        #region Server_Sync_NetTrigger
        if (_netTrigger)
        {
            // Enable and disable are called only when the states differ, so the linked trigger is
            // not set up again every frame.
            if (_isPressed 
            && !_netTrigger._triggerEnabled)
            {
                _netTrigger.Init_EnableTrigger();
            }

            if (!_isPressed
            && _netTrigger._triggerEnabled)
            {
                _netTrigger.Init_DisableTrigger();
            }
        }
        #endregion

        #region Disable On Trigger Stay
        // Only PLAYER_STEP switches release here; an ANY_STEP switch stays pressed when players
        // leave.
        if (_peersOnSwitch.Count <= 0 && _isPressed && isServer && _floorSwitchType == FloorSwitchType.PLAYER_STEP)
        {
            _isPressed = false;
        }
        #endregion
    }

    #region Main Scripting

    [ServerCallback]
    private void OnTriggerStay(Collider other)
    {
        if (_isPressed) return;
        if (!other.gameObject.GetComponentInParent<Player>() && _floorSwitchType == FloorSwitchType.PLAYER_STEP) return;
        if (!other.gameObject.GetComponent<PushBlock>() && _floorSwitchType == FloorSwitchType.PUSHBLOCK_STEP) return;
        if (other.gameObject.scene != gameObject.scene) return;

        if (other.gameObject.GetComponentInParent<Player>() && _floorSwitchType != FloorSwitchType.PUSHBLOCK_STEP)
        {
            if (!_peersOnSwitch.Contains(other.gameObject.GetComponentInParent<Player>()))
            {                
                _peersOnSwitch.Add(other.gameObject.GetComponentInParent<Player>());
            }

            // Buffer time before being activated
            if (_playerStepBuffer < _setPlayerStepBuffer)
            {
                // Stay runs once per physics step for each overlapping collider, so with a 0.02 s
                // fixed step a single collider needs 30 steps to reach the default 0.6, and
                // several colliders reach it sooner.
                _playerStepBuffer += Time.deltaTime;
            }
            else
            {                
                _isPressed = true;                
            }
        }

        if (other.gameObject.GetComponentInParent<PushBlock>() && _floorSwitchType != FloorSwitchType.PLAYER_STEP)
        {            
            _isPressed = true;
        }
    }

    [ServerCallback]
    private void OnTriggerExit(Collider other)
    {
        // PLAYER_STEP exits continue even while unpressed, so a player leaving during the dwell
        // still leaves the list and resets the buffer.
        if (!_isPressed && _floorSwitchType != FloorSwitchType.PLAYER_STEP) return;
        // With this off, exits change nothing: players stay in the list and the buffer is not
        // reset.
        if (!_unpressOnTriggerExit) return;
        if (!other.gameObject.GetComponentInParent<Player>() && _floorSwitchType == FloorSwitchType.PLAYER_STEP) return;
        if (!other.gameObject.GetComponent<PushBlock>() && _floorSwitchType == FloorSwitchType.PUSHBLOCK_STEP) return;
        if (other.gameObject.scene != gameObject.scene) return;

        if (other.gameObject.GetComponentInParent<Player>() && _floorSwitchType != FloorSwitchType.PUSHBLOCK_STEP)
        {
            if (_peersOnSwitch.Contains(other.gameObject.GetComponentInParent<Player>()))
            {
                _peersOnSwitch.Remove(other.gameObject.GetComponentInParent<Player>());
            }                
        }

        if (other.gameObject.GetComponentInParent<PushBlock>() && _floorSwitchType != FloorSwitchType.PLAYER_STEP)
        {
            // A block leaving releases the switch directly, without the player list.
            _isPressed = false;
        }
        _playerStepBuffer = 0f;
    }
    #endregion
}
