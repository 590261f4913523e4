/*
 * Runs a networked creep arena in which a player entering the trigger starts a wave-based session
 * and killing every creep in each wave ends it. Server-side, OnTriggerStay calls
 * Server_InitArenaSession, which picks a slot matching _setDifficulty.
 * Server_HandleCreepArenaParams then advances waves each frame and calls
 * Server_EndCreepArenaSession, which reveals chests and re-activates triggers. The SyncVars
 * _arenaEnabled, _arenaReady and _currentWave carry the state to clients.
 * Client_HandleCreepArenaParams uses them to move the walls, toggle the join teleporters and show
 * the ready effect.
 */
using Steamworks;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

[System.Serializable]
public class CreepArenaSlot
{
    /// <summary>
    /// Waves run in array order; each wave's kill target is its _creepPool length.
    /// </summary>
    public CreepArenaWave[] _creepArenaWaves;

    [HideInInspector]
    public string _arenaSlotTag = string.Empty;
    public ZoneDifficulty _zoneDifficulty = ZoneDifficulty.EASY;
}

[System.Serializable]
public class CreepArenaWave
{
    public ScriptableCreep[] _creepPool = null;
    public Transform[] _waveSpawnPositions = new Transform[0];
}

// net trigger -> player stepping in or copy dungeon spot -> creep spawner turned on -> killed X amount of creeps -> arena completed
public class CreepArena : NetworkBehaviour
{
    [HideInInspector] public CreepSpawner _creepSpawnerObject = null;
    [HideInInspector] public PatternInstanceManager _patternInstanceManager;

    [Header("Net Trigger Events")]
    [SerializeField] private TriggerMessage _triggerMessage;

    [SerializeField] private ParticleSystem _creepArenaActiveEffect;
    [SerializeField] private ParticleSystem _initCreepArenaEffect;

    [Header("Creep Arena Elements")]
    public ZoneDifficulty _setDifficulty = ZoneDifficulty.EASY;
    [SerializeField] private CreepArenaSlot[] _creepArenaSlots = new CreepArenaSlot[0];
    [HideInInspector] public CreepArenaSlot _setArenaSlot = null;
    [Space]
    public bool _oneTimeArena = false;
    [SyncVar] public bool _arenaReady = true;
    /// <summary>
    /// The hook plays the start effects only when the value becomes true.
    /// </summary>
    [SyncVar(hook = "OnArenaEnabled")] public bool _arenaEnabled = false;
    public bool _arenaCompleted = false;
    [SerializeField] private NetTrigger[] _triggersToActivate = new NetTrigger[0];

    [Header("Runtime")]
    [SyncVar] public int _currentWave = 0;
    /// <summary>
    /// Seconds the arena stays not-ready after a session; the countdown starts only once the
    /// session has ended.
    /// </summary>
    [SerializeField] private float _arenaResetTime = 45.6f;
    [HideInInspector] public int _killedCreepsInWave = 0;
    /// <summary>
    /// Set to _arenaResetTime when a session starts but only decremented while the arena is
    /// disabled, so it also keeps _arenaReady false for the whole session.
    /// </summary>
    private float _currentResetBuffer = 0;
    /// <summary>
    /// Refreshed every server frame from the current wave's pool length.
    /// </summary>
    private int _maxCreepsToKill = 0;

    [Header("Chests")]
    [SerializeField] private ItemDropEntity_Chest[] _creepArenaChests = new ItemDropEntity_Chest[0];
    [SerializeField] private bool _randomize_activateChests = false;

    [Header("Colliders")]
    [SerializeField] private LerpPosition[] _wallDisplayLerpPositions = new LerpPosition[0];
    [SerializeField] private Teleporter[] _arenaJoinTeleports = new Teleporter[0];
    /// <summary>
    /// While positive, the wall colliders stay off even though the walls are already moving into
    /// place.
    /// </summary>
    private float _colliderBuffer = 0f;

    [Header("Visuals / Audio")]
    [SerializeField] private AudioSource _arenaInitAsrc = null;
  
    /// <summary>
    /// The session starts only when the arena is idle, ready and past its reset buffer, and an
    /// active, non-buffering player from the same scene is inside.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (!isServer) return;

        if (_currentResetBuffer > 0) // reset buffer in effect
            return;

        if (_arenaEnabled)
            return;

        if (!_arenaReady)
            return;

        if (other.gameObject.scene != gameObject.scene) // not in the same scene
            return;

        if (!other.gameObject.GetComponentInParent<Player>()) // not a player 
            return;

        Player _p = other.gameObject.GetComponentInParent<Player>();

        if (_p._currentPlayerCondition != PlayerCondition.ACTIVE) // player is not active
            return;

        if (_p._bufferingStatus) // player is buffering
            return;

        if (_p._spawnBuffer > 0) // player is currently buffering from spawn
            return;

        // init creep arena
        Server_InitArenaSession();
    }
    /// <summary>
    /// Regenerates every slot's inspector tag whenever values change in the editor.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();

        for(int i = 0; i < _creepArenaSlots.Length; ++i)
        {
            _creepArenaSlots[i]._arenaSlotTag = string.Format("Arena Slot #{0} ({1})", i, _creepArenaSlots[i]._zoneDifficulty);
        }
    }
    private void Awake()
    {
        _creepSpawnerObject = GetComponent<CreepSpawner>();
        _setArenaSlot = null;
    }
    /// <summary>
    /// Chests start hidden on the server and are only revealed when a session ends.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();
        for (int i = 0; i < _creepArenaChests.Length; ++i)
        {
            _creepArenaChests[i].Network_isChestHidden = true;
        }
    }
    /// <summary>
    /// A host whose player is in another scene skips the effects, matching the scene check in
    /// Client_HandleCreepArenaParams.
    /// </summary>
    void OnArenaEnabled(bool _oldBool, bool _newBool)
    {
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        if (!_newBool)
        {
            return;
        }

        // Keeps the wall colliders disabled for 0.6 seconds after enabling.
        _colliderBuffer = 0.6f;

        // visuals/audio
        _initCreepArenaEffect.Play();
        _arenaInitAsrc.Play();
    }
    private void Update()
    {
        // Set every frame, so creeps spawned by this arena always aggro as they appear.
        _creepSpawnerObject._aggroOnSpawn = true;

        // Both run every frame; each returns early on the side where its network role is inactive,
        // so a host runs both.
        Client_HandleCreepArenaParams();
        Server_HandleCreepArenaParams();
    }

    #region INFO_CARRIERS
    [ClientCallback]
    void Client_HandleCreepArenaParams()
    {
        if (!NetworkClient.active)
            return;

        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            _creepArenaActiveEffect.Stop();
            return;
        }

        if (_colliderBuffer > 0)
        {
            _colliderBuffer -= Time.deltaTime;
        }
        else
        {
            _colliderBuffer = 0f;
        }

        // anim
        for (int i = 0; i < _wallDisplayLerpPositions.Length; ++i)
        {
            // Index 1 is used while the arena runs and index 0 otherwise.
            _wallDisplayLerpPositions[i].Apply_PositionIndex(_arenaEnabled ? 1 : 0);

            _wallDisplayLerpPositions[i].GetComponent<Collider>().enabled = _arenaEnabled && _colliderBuffer <= 0f;
        }

        // teleporters
        for(int i = 0; i < _arenaJoinTeleports.Length; ++i)
        {
            if (_arenaEnabled && !_arenaJoinTeleports[i]._isEnabled) // if the arena is enabled, any join teleports associated with this arena should be enabled
            {
                _arenaJoinTeleports[i].Enable_Teleporter();
            }

            if (!_arenaEnabled && _arenaJoinTeleports[i]._isEnabled) // if the arena is disabled, any teleporters that allow for joining the arena should NOT be allowed
            {
                _arenaJoinTeleports[i].Disable_Teleporter();
            }
        }


        float _dist = Vector3.Distance(Player._mainPlayer.transform.position, transform.position);
        // The ready effect only shows within 120 units of the local player.
        bool _playerClose = _dist <= 120f;

        // fx icon
        if (_arenaReady && !_creepArenaActiveEffect.isPlaying && _playerClose) 
        {
            _creepArenaActiveEffect.Play();
        }

        // Far players always get the effect stopped, even when the arena is ready.
        if ((!_arenaReady && _creepArenaActiveEffect.isPlaying) || !_playerClose)
        {
            _creepArenaActiveEffect.Stop();
        }
    }

    [ServerCallback]
    void Server_HandleCreepArenaParams()
    {
        if (!NetworkServer.active)
            return;

        // While the spawner is disabled, the slot is cleared every frame, which skips wave
        // handling below.
        if(_creepSpawnerObject._disableSpawner)
        {
            _setArenaSlot = null;
        }

        // Ready becomes true only once the reset countdown has reached zero.
        Network_arenaReady = _currentResetBuffer <= 0f;

        if (!_arenaEnabled)
        {
            // reset buffer
            if (_currentResetBuffer > 0f)
            {
                // A one-time arena never counts down, so it never becomes ready again after its
                // first session.
                if(!_oneTimeArena)
                    _currentResetBuffer -= Time.deltaTime;
            }
            else
            {
                _currentResetBuffer = 0f;
            }

            return;
        }

        // Example: three waves of four creeps each. Wave 0 ends after four kills and wave 1 is
        // spawned. Wave 2 ends the session after four more kills.
        if(_setArenaSlot != null)
        {
            _creepSpawnerObject._creepCount = _setArenaSlot._creepArenaWaves[_currentWave]._creepPool.Length;
            _maxCreepsToKill = _setArenaSlot._creepArenaWaves[_currentWave]._creepPool.Length;

            
            // The last-wave check comes first, so finishing the final wave ends the session
            // instead of indexing past the wave array.
            if ((_currentWave >= _setArenaSlot._creepArenaWaves.Length - 1) && _killedCreepsInWave >= _maxCreepsToKill)
            {
                // end arena
                Server_EndCreepArenaSession();
                return;
            }

            if (_killedCreepsInWave >= _setArenaSlot._creepArenaWaves[_currentWave]._creepPool.Length)
            {
                // go to next wave
                _killedCreepsInWave = 0;
                Network_currentWave = _currentWave + 1;

                // Leftover creeps are destroyed before the next wave's pool is spawned.
                _creepSpawnerObject.Init_DestroyAllSpawnedCreeps();
                _creepSpawnerObject.Init_CreepArenaSpawnPool();

            }
        }
    }

    [ServerCallback]
    void Server_InitArenaSession()
    {
        if (!NetworkServer.active)
            return;

        List<CreepArenaSlot> _arenaSlots = new List<CreepArenaSlot>();
        for (int i = 0; i < _creepArenaSlots.Length; i++)
        {
            if(_setDifficulty == _creepArenaSlots[i]._zoneDifficulty)
            {
                _arenaSlots.Add(_creepArenaSlots[i]);
            }
        }

        // With no slot for this difficulty, nothing starts and the arena stays idle.
        if(_arenaSlots.Count <= 0)
        {
            Debug.LogWarning(gameObject.name + " has no arena slots.");
            return;
        }

        // The integer Random.Range excludes the upper bound, so any matching slot can be picked.
        _setArenaSlot = _arenaSlots[Random.Range(0, _arenaSlots.Count)];

        _creepSpawnerObject.Enable_Spawner();
        _currentResetBuffer = _arenaResetTime; 
        _killedCreepsInWave = 0;
        Network_arenaEnabled = true;

        Init_SendTriggerMessage();

    }
    [ServerCallback]
    void Server_EndCreepArenaSession()
    {
        if (!NetworkServer.active)
            return;

        if(!_arenaEnabled)
        {
            return;
        }

        if(_creepSpawnerObject._disableSpawner) // Spawner is being disabled by a dungeon running and telling this script to stop, in which the dungeon will be ending sessions.
        {
            return;
        }

        // Resetting _currentWave here is what lets the next session start from wave 0, since the
        // init path does not reset it.
        _maxCreepsToKill = 0;
        _killedCreepsInWave = 0;
        Network_currentWave = 0;
        Network_arenaEnabled = false;
        _setArenaSlot = null;
        if (_oneTimeArena)
        {
            _arenaCompleted = true;
        }


        _creepSpawnerObject.Disable_Spawner();


        int _creepChestsToActivate = 0;
        // Activate Chests
        for (int i = 0; i < _creepArenaChests.Length; ++i)
        {
            if (_randomize_activateChests)
            {
                // Random.Range(0, 2) returns 0 or 1, giving each chest a one-in-two chance to be
                // revealed.
                int _roll = Random.Range(0, 2);
                if(_roll > 0)
                {
                    continue;
                }

                _creepArenaChests[i].Network_isChestHidden = false;
                _creepArenaChests[i].Network_isChestOpen = false;

                _creepChestsToActivate++;
            }
            else
            {
                _creepArenaChests[i].Network_isChestHidden = false;
                _creepArenaChests[i].Network_isChestOpen = false;
            }
        }

        // no chests were activated, but we are randomizing
        if (_creepChestsToActivate <= 0 && _creepArenaChests != null && _creepArenaChests.Length > 0 && _randomize_activateChests)
        {
            int _chestIndex = Random.Range(0, _creepArenaChests.Length);
            _creepArenaChests[_chestIndex].Network_isChestHidden = false;
            _creepArenaChests[_chestIndex].Network_isChestOpen = false;
        }

        for(int i = 0; i < _triggersToActivate.Length; ++i)
        {
            _triggersToActivate[i].Network_deactivateTrigger = false;
        }
    }
    #endregion
    #region TWEAKeR
    [ServerCallback]
    void Init_SendTriggerMessage()
    {
        if (!NetworkServer.active)
            return;

        string _messageToSend = _triggerMessage._singleMessage;

        if (_triggerMessage._triggerMessageArray.Length > 0)
        {
            _messageToSend = _triggerMessage._triggerMessageArray[Random.Range(0, _triggerMessage._triggerMessageArray.Length)];
        }

        if (!string.IsNullOrEmpty(_messageToSend))
        {
            ChatBehaviour[] _allChatBehaviours = FindObjectsOfType<ChatBehaviour>();
            for (int i = 0; i < _allChatBehaviours.Length; i++)
            {
                if (_allChatBehaviours[i] == null)
                {
                    continue;
                }

                if (_allChatBehaviours[i].gameObject.scene != gameObject.scene)
                {
                    continue;
                }

                // _sentMsg is only set after the loop, so the first call reaches all same-scene
                // chat behaviours, and any later call sends nothing.
                if (_triggerMessage._sentMsg)
                    break;

                _allChatBehaviours[i].Target_RecieveTriggerMessage(_messageToSend);
            }

            _triggerMessage._sentMsg = true;
        }
    }
    #endregion

    #region Weaver
    /// <summary>
    /// Writes through these setters mark the field dirty with bits 1, 2 and 4 for synchronisation;
    /// the enabled setter also runs OnArenaEnabled.
    /// </summary>
    public bool Network_arenaReady { get => _arenaReady; set => GeneratedSyncVarSetter(value, ref _arenaReady, 1UL, null); }
    public bool Network_arenaEnabled { get => _arenaEnabled; set => GeneratedSyncVarSetter(value, ref _arenaEnabled, 2UL, OnArenaEnabled); }
    public int Network_currentWave { get => _currentWave; set => GeneratedSyncVarSetter(value, ref _currentWave, 4UL, null); }
    #endregion
}
