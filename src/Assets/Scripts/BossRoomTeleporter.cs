/*
 * Tracks players standing in a boss room entrance trigger and moves the local player to a random
 * entry point once the server reports the group is ready. Trigger callbacks add and remove players
 * in _playersWithinRadius. Each frame the server prunes stale entries and recomputes the synced
 * _allPlayersInTeleporter flag against the instance's peer count. Clients read that flag in
 * OnTriggerStay and either teleport or show a level-requirement or waiting-for-party message.
 * After a teleport, a 1.25 second buffer blocks further triggers, and the shortcut teleporter is
 * switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class BossRoomTeleporter : NetworkBehaviour
{
    [Header("Boss Room Teleporter")]
    public PatternInstanceManager _patternInstanceManager = null;
    public List<Player> _playersWithinRadius = new List<Player>();
    
    public int _levelReq_normal = 1;
    public int _levelReq_hard = 1;

    [Space]

    [SerializeField] GameObject _visualContainer = null;
    [SerializeField] Transform[] _teleportPoints = null;

    [SyncVar] public bool _allPlayersInTeleporter = false;
    [SyncVar] public bool _isEnabled = true;

    [SerializeField] Teleporter _shortcutTeleporter = null;
    bool _wentThroughTeleporter = false;

    bool _teleportBuffer = false;

    void Update()
    {
        _visualContainer.SetActive(_isEnabled);

        // This hides the queue message every frame the main player is outside the list, while
        // OnTriggerStay turns it back on for as long as they stay inside.
        if (!_playersWithinRadius.Contains(Player._mainPlayer))
        {
            InGameUI._current._bossRoomQueueElement.isEnabled = false;
        }
        if (_shortcutTeleporter) {
            // The shortcut stays off until this client has teleported once, and nothing in this
            // class sets the flag back to false.
            _shortcutTeleporter._isEnabled = _wentThroughTeleporter;
        }

        // Because of ServerCallback, this call does nothing on an instance that is only a client.
        Server_BossTeleporter();
    }

    [ServerCallback]
    void Server_BossTeleporter()
    {
        // Each removal is followed by a break, so at most one null, buffering or dead entry is
        // dropped per frame and any others go on later frames.
        for (int i = 0; i < _playersWithinRadius.Count; i++)
        {
            if (_playersWithinRadius[i] == null) {
                _playersWithinRadius.RemoveAt(i); break;
            }
            if (_playersWithinRadius[i]._bufferingStatus) {
                _playersWithinRadius.RemoveAt(i); break;
            }
            if (_playersWithinRadius[i]._statusEntity._currentHealth <= 0) {
                _playersWithinRadius.RemoveAt(i); break;
            }
        }

        if (_patternInstanceManager)
        {
            // With 3 peers in the instance and 2 players inside, this is false unless the boss is
            // already engaged or defeated, in which case anyone may enter.
            Network_allPlayersInTeleporter = _playersWithinRadius.Count >= _patternInstanceManager.GetComponent<MapInstance>()._peersInInstance.Count || _patternInstanceManager._isBossEngaged || _patternInstanceManager._isBossDefeated;
        }
    }

    void OnTriggerStay (Collider other)
    {
        if (_teleportBuffer) {
            return;
        }

        if (!_isEnabled) {
            return;
        }

        if (!other.gameObject.GetComponentInParent<Player>()) {
            return;
        }

        Player _br_ply = other.gameObject.GetComponentInParent<Player>();

        // On the host, player objects in another scene can touch this collider, and they are
        // ignored.
        if (_br_ply._isHostPlayer && _br_ply.gameObject.scene != this.gameObject.scene) {
            return;
        }

        if (_br_ply._statusEntity._currentHealth <= 0) {
            return;
        }
        if (_br_ply._bufferingStatus) {
            return;
        }
        

        // A difficulty other than NORMAL or HARD leaves the requirement at 0, which any
        // non-negative level meets.
        int _reqLevel = 0;

        switch (_patternInstanceManager._setDungeonDifficulty)
        {
            case ZoneDifficulty.NORMAL:
                _reqLevel = _levelReq_normal;
                break;
            case ZoneDifficulty.HARD:
                _reqLevel = _levelReq_hard;
                break;
        }

        // Players are added before the level check, so an underleveled player still counts toward
        // the ready total.
        if (!_playersWithinRadius.Contains(_br_ply)) {
            _playersWithinRadius.Add(_br_ply);
        }
        // The level requirement only blocks players without a party object, so a player in a party
        // skips it.
        if (_reqLevel > _br_ply._pStats._currentLevel && !_br_ply.Network_partyObject)
        {
            InGameUI._current._bossRoomQueueElement.isEnabled = true;
            InGameUI._current._bossRoomQueueText.text = $"Level Requirement: lv-{_reqLevel}";
        } else {
            // Only the local player's own collider starts a teleport, and only after the server
            // has set the ready flag.
            if (_allPlayersInTeleporter && isClient && _br_ply.isLocalPlayer) {
                Init_Teleport();
            } else if (_br_ply == Player._mainPlayer && Player._mainPlayer.Network_partyObject && Player._mainPlayer.Network_partyObject == _patternInstanceManager.Network_instanceParty)
            {
                InGameUI._current._bossRoomQueueElement.isEnabled = true;
                InGameUI._current._bossRoomQueueText.text = "Waiting for Party";
            }
        }
    }
    void OnTriggerExit (Collider other)
    {
        if (!other.gameObject.GetComponentInParent<Player>()) {
            return;
        }

        Player _br_ply = other.gameObject.GetComponentInParent<Player>();

         if (_br_ply._isHostPlayer && _br_ply.gameObject.scene != this.gameObject.scene) {
            return;
        }

        if (_br_ply._statusEntity._currentHealth <= 0) {
            return;
        }

        if (_br_ply._bufferingStatus) {
            return;
        }

        // Dead or buffering players return early above, so the server's pruning removes them
        // instead of this method.
        if (_playersWithinRadius.Contains(_br_ply)) {
            _playersWithinRadius.Remove(_br_ply);
        }
    }

    [ClientCallback]
    void Reset_TeleportBuffer()
    {
        _teleportBuffer = false;
    }

    [ClientCallback]
    void Init_Teleport()
    {
        if (!Player._mainPlayer) return;
        // When the instance belongs to a party, a player without one cannot teleport.
        if (_patternInstanceManager.Network_instanceParty)
        {
            if (!Player._mainPlayer.Network_partyObject)
            {
                return;
            }
        }
        
        Player _mp = Player._mainPlayer;
        PlayerVisual _visual = _mp.GetComponent<PlayerVisual>();
        CharacterController _controller = _mp.GetComponent<CharacterController>();
        
        if (_mp._currentPlayerCondition != PlayerCondition.ACTIVE) return;

        if (_mp._bufferingStatus) return;

        _visual.Init_TeleportEffect();
        
        if (!_mp.isLocalPlayer) return;

        // While enabled, the CharacterController can override a direct transform move, so it is
        // turned off around the reposition.
        _controller.enabled = false;

        // The integer overload of Random.Range excludes the maximum, so the index runs from 0 to
        // Length - 1.
        Transform _random_transform = _teleportPoints[Random.Range(0, _teleportPoints.Length)];

        _mp.transform.SetPositionAndRotation(_random_transform.position, _random_transform.rotation);

        CameraFunction._current.CameraReset();

        _controller.enabled = true;

        _teleportBuffer = true;
        // Invoke finds the method by its name string, so renaming Reset_TeleportBuffer would
        // silently stop the buffer from clearing.
        Invoke("Reset_TeleportBuffer", 1.25f);
        _wentThroughTeleporter = true;
    }

    #region Weaver
    /// <summary>
    /// Writing through these setters marks dirty bits 1 and 2, which is how changes reach clients;
    /// assigning the fields directly does not sync.
    /// </summary>
    public bool Network_allPlayersInTeleporter { get => _allPlayersInTeleporter; set => GeneratedSyncVarSetter(value, ref _allPlayersInTeleporter, 1UL, null); }
    public bool Network_isEnabled { get => _isEnabled; set => GeneratedSyncVarSetter(value, ref _isEnabled, 2UL, null); }
    #endregion
}
