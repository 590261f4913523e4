/*
 * Chooses one of several prebuilt dungeon layouts, turns it on, and keeps the instance's shared
 * state in step over the network with Mirror. On the server, OnStartServer strips every layout: it
 * detaches networked objects, and it hides local objects and teleporters. After a delay,
 * Init_SetPattern activates the layout at _instancePatternID, registers its creep arenas and boss
 * teleporter, and destroys the networked objects and teleporters of the other layouts. A
 * client-only peer hides every layout in OnStartClient and then runs the same coroutine. Each
 * frame, Update refreshes boss and arena state on the server, fades the three music sources by
 * where the local player is, and applies loot tables by difficulty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using UnityEngine;
using Mirror;
using TMPro;

public class PatternInstanceManager : NetworkBehaviour
{

    /// <summary>
    /// Set by GetComponent in OnValidate and Allocate_PatternData; its environment group is the
    /// parent that pattern local objects and teleporters are moved under.
    /// </summary>
    MapInstance _mapInstance = null;

    [Header("Pattern Parameters")]
    [SyncVar] public PartyObjectBehavior _instanceParty = null;
    /// <summary>
    /// Index into _instancePatterns for the layout that Init_SetPattern activates; it must be a
    /// valid index when that coroutine reaches its selection step.
    /// </summary>
    [SyncVar] public int _instancePatternID;
    /// <summary>
    /// Cast to byte to index the difficulty loot table arrays, so those arrays need an entry at
    /// each underlying value that is used.
    /// </summary>
    [SyncVar] public ZoneDifficulty _setDungeonDifficulty = ZoneDifficulty.EASY;
    /// <summary>
    /// Recomputed by the server every frame in Server_IterateHostObjects.
    /// </summary>
    [SyncVar] public bool _allArenasBeaten = false;
    [SyncVar] public bool _isBossEngaged = false;
    [SyncVar] public bool _isBossDefeated = false;

    [Space]
    public InstancePattern _setInstancePattern = null;
    public InstancePattern[] _instancePatterns = null;

    [Space]
    [SyncVar] public bool _generatingPattern = false;
    /// <summary>
    /// Guard against Init_SetPattern running twice at once.
    /// </summary>
    public bool _isSettingPattern = false;
    /// <summary>
    /// Set at the end of Init_SetPattern; gates the per-frame visibility pass in
    /// Server_IterateHostObjects.
    /// </summary>
    bool _hostIterateObjects = false;


    [Header("Instance Boss")]
    public GameObject _normalBossLightOverride = null;
    public GameObject _hardBossLightOverride = null;
    public BossRoomTeleporter _bossRoomTeleporter = null;

    [Space]
    public CreepSpawner _bossSpawner = null;
    public CreepSpawner _normalBossSpawner = null;
    public CreepSpawner _hardBossSpawner = null;

    [Space]
    public ItemDropEntity_Chest _bossLootChest = null;
    public ScriptableLootTable _normalBossLootTable = null;
    public ScriptableLootTable _hardBossLootTable = null;


    [Space]
    public List<CreepArena> _setInstanceCreepArenas = new List<CreepArena>();


    [Header("Interface")]
    [SerializeField] GameObject _minimapDeathSpotIcon = null;


    [Header("Dungeon Parameters")]
    [SyncVar(hook = nameof(On_DungeonKeyChange))] public int _dungeonKeysAquired = 0;

    /// <summary>
    /// Indexed by (byte)_setDungeonDifficulty, both here and in the breakable table below.
    /// </summary>
    public ScriptableLootTable[] _difficultyChestLootTables;
    public ScriptableLootTable[] _difficultyBreakableLootTables;


    [Header("Music Audio (placeholder)")]
    public AudioSource _muAmbienceSrc = null;
    public AudioSource _muActionSrc = null;
    public AudioSource _muBossSrc = null;
    public AudioClip _clearMusic = null;


    #region Pattern

    private void Awake()
    {
        Allocate_PatternData();
    }

    /// <summary>
    /// In the editor, this labels patterns by index, for example index 2 becomes "INSTANCE PATTERN
    /// #2" with container "PATTERN CONTAINER #2". It also zeroes two music volumes so Update fades
    /// them in from silence.
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();


        _mapInstance = GetComponent<MapInstance>();


        for (int i = 0; i < _instancePatterns.Length; ++i)
        {
            _instancePatterns[i]._patternTag = string.Format("INSTANCE PATTERN #{0}", i);
            _instancePatterns[i]._patternContainerObject.name = string.Format("PATTERN CONTAINER #{0}", i);
        }

        if (_muAmbienceSrc) { _muAmbienceSrc.volume = 0.0f; }
        if (_muActionSrc) { _muActionSrc.volume = 0.0f; }
    }

    /// <summary>
    /// Caches, per pattern, every NetworkIdentity, PatternInstanceObject and Teleporter under its
    /// container, inactive ones included. Runs from Awake and from the context menu.
    /// </summary>
    [ContextMenu("Allocate Pattern Data")]
    public void Allocate_PatternData()
    {
        _mapInstance = GetComponent<MapInstance>();

        // set all pattern objects first
        for (int i = 0; i < _instancePatterns.Length; ++i)
        {

            // A pattern with no container keeps whatever arrays it already had.
            if (!_instancePatterns[i]._patternContainerObject)
                continue;


            // set container
            GameObject _setContainer = _instancePatterns[i]._patternContainerObject;


            // set objects
            NetworkIdentity[] _setNetObjects = _setContainer.GetComponentsInChildren<NetworkIdentity>(true);
            PatternInstanceObject[] _setLocalObjects = _setContainer.GetComponentsInChildren<PatternInstanceObject>(true);
            Teleporter[] _setTeleporters = _setContainer.GetComponentsInChildren<Teleporter>(true);


            _instancePatterns[i]._netObjects = _setNetObjects;
            _instancePatterns[i]._localObjects = _setLocalObjects;
            _instancePatterns[i]._teleporters = _setTeleporters;
        }
    }

    /// <summary>
    /// Hook for _dungeonKeysAquired. An increase plays the key pickup sound at 0.45 volume and
    /// posts one chat line, a decrease posts another, and an equal value posts nothing.
    /// </summary>
    void On_DungeonKeyChange(int _old, int _new)
    {
        if (!Player._mainPlayer)
            return;

        // Skips while the player is buffering, or when the local player is the host and is in a
        // different scene from this instance.
        if (Player._mainPlayer._bufferingStatus || Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
            return;


        // display chat message notification
        PlayerSound _setSound = Player._mainPlayer.GetComponent<PlayerSound>();
        ChatBehaviour _setChat = Player._mainPlayer.GetComponent<ChatBehaviour>();


        // positive
        if (_new > _old)
        {
            _setSound._aSrcGeneral.PlayOneShot(_setSound._pickupKeySound, 0.45f);
            _setChat.New_ChatMessage("You recieved a dungeon key.");
        }


        // negative
        if (_new < _old)
        {
            _setChat.New_ChatMessage("A dungeon key dissipates...");
        }
    }


    /// <summary>
    /// Strips all layouts, then waits 1.25 s before starting Init_SetPattern, which itself waits
    /// 2.5 s, so the chosen layout appears about 3.75 s after the server starts.
    /// </summary>
    [ServerCallback]
    IEnumerator Server_InitPatterns()
    {
        for (int i = 0; i < _instancePatterns.Length; ++i)
        {
            Iterate_InstancePattern(_instancePatterns[i]);
        }

        yield return new WaitForSeconds(1.25f);
        StartCoroutine(Init_SetPattern());
    }

    [ServerCallback]
    void Iterate_InstancePattern(InstancePattern _setPattern)
    {
        for (int i = 0; i < _setPattern._netObjects.Length; ++i)
        {
            // Moves networked objects to the scene root, at the end of the root order, so
            // destroying or hiding their container no longer affects them.
            _setPattern._netObjects[i].transform.SetParent(null);
            _setPattern._netObjects[i].transform.SetAsLastSibling();
        }

        foreach(Teleporter _setTeleporter in _setPattern._teleporters)
        {
            if (_setTeleporter == null)
                continue;


            // The teleporter is disabled before it is reparented and hidden.
            _setTeleporter.Disable_Teleporter();

            _setTeleporter.transform.SetParent(_mapInstance._environmentGroup.transform);
            _setTeleporter.gameObject.SetActive(false);
        }

        foreach (PatternInstanceObject _localObject in _setPattern._localObjects)
        {
            if (_localObject == null)
                continue;

            _localObject.transform.SetParent(_mapInstance._environmentGroup.transform);
            _localObject.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shared by server and client-only peers; it must run after the layouts have been stripped so
    /// only the chosen layout ends up active.
    /// </summary>
    IEnumerator Init_SetPattern()
    {
        if (_isSettingPattern)
            yield break;

        _isSettingPattern = true;


        // A client-only peer still generating waits one frame here before the fixed delay below.
        if (_generatingPattern && isClientOnly)
            yield return null;


        yield return new WaitForSeconds(2.5f);


        // set selected pattern
        _setInstancePattern = _instancePatterns[_instancePatternID];


        // activate set pattern
        foreach(PatternInstanceObject _setLocalObject in _setInstancePattern._localObjects)
        {
            if (_setLocalObject == null)
                continue;


            // set boss room lighting
            if(_setLocalObject._hardDifficultyOnly)
                _setLocalObject.gameObject.SetActive(_setDungeonDifficulty == ZoneDifficulty.HARD);

            else _setLocalObject.gameObject.SetActive(true);


            _setLocalObject.transform.SetParent(_mapInstance._environmentGroup.transform);


            // server check the scene player is in and toggle Renderer accordingly to hide objects
            if (isServer)
            {
                Renderer[] _setRenderers = _setLocalObject.gameObject.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < _setRenderers.Length; ++i)
                    _setRenderers[i].enabled = Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene;
            }
        }


        // set pattern teleporters
        foreach (Teleporter _setTeleporter in _setInstancePattern._teleporters)
        {
            if (_setTeleporter == null) 
                continue;


            _setTeleporter.transform.SetParent(_mapInstance._environmentGroup.transform);


            // On the server, a teleporter is active and enabled only when the local player shares
            // its scene; client-only peers activate and enable every teleporter of the layout.
            if (isServer)
            {
                _setTeleporter.gameObject.SetActive(Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene);
                if(Player._mainPlayer && _setTeleporter.gameObject.scene == Player._mainPlayer.gameObject.scene)
                    _setTeleporter.Enable_Teleporter();
            }

            else
            {
                _setTeleporter.gameObject.SetActive(true);
                _setTeleporter.Enable_Teleporter();
            }
        }


        // set pattern net objects
        foreach (NetworkIdentity _setNetObject in _setInstancePattern._netObjects)
        {
            if (_setNetObject == null)
                continue;


            // creep arena
            if (_setNetObject.TryGetComponent(out CreepArena _setArena))
            {
                // Each arena gets the dungeon difficulty and a back reference so it can report to
                // this manager.
                _setInstanceCreepArenas.Add(_setNetObject.GetComponent<CreepArena>());
                _setArena._setDifficulty = _setDungeonDifficulty;
                _setArena._patternInstanceManager = this;
            }
            

            // boss room teleporter
            if (_setNetObject.GetComponent<BossRoomTeleporter>())
            {
                _bossRoomTeleporter = _setNetObject.GetComponent<BossRoomTeleporter>();

                // On EASY, the boss room teleporter is switched off over the network and gets no
                // back reference.
                if(_setDungeonDifficulty == ZoneDifficulty.EASY)
                    _bossRoomTeleporter.Network_isEnabled = false;

                else _bossRoomTeleporter._patternInstanceManager = this;
            }
        }


        // host clean up on previous patterns
        if (isServer)
        {
            // Networked objects of unchosen layouts go through NetworkServer.Destroy so they
            // vanish on clients too; their teleporters are only destroyed locally, and their local
            // objects stay hidden.
            for (int i = 0; i < _instancePatterns.Length; ++i)
            {
                if (i == _instancePatternID)
                    continue;


                for (int g = 0; g < _instancePatterns[i]._netObjects.Length; ++g)
                    NetworkServer.Destroy(_instancePatterns[i]._netObjects[g].gameObject);


                for (int g = 0; g < _instancePatterns[i]._teleporters.Length; ++g)
                    Destroy(_instancePatterns[i]._teleporters[g].gameObject);
            }


            // Clearing this synced flag tells clients the layout is settled.
            Network_generatingPattern = false;
        }
        
        // client
        if (isClientOnly)
        {
            // A client-only peer detaches the chosen layout's networked objects, as the server did
            // for all layouts in Iterate_InstancePattern.
            for (int i = 0; i < _setInstancePattern._netObjects.Length; ++i)
            {
                _setInstancePattern._netObjects[i].transform.SetParent(null);
                _setInstancePattern._netObjects[i].transform.SetAsLastSibling();
            }
        }


        _isSettingPattern = false;
        // Lets the per-frame visibility pass in Server_IterateHostObjects start.
        _hostIterateObjects = true;
    }

    #endregion


    #region Server

    public override void OnStartServer()
    {
        base.OnStartServer();
        StartCoroutine(Server_InitPatterns());
    }

    /// <summary>
    /// Called from Update every frame; ServerCallback makes it return at once on client-only peers.
    /// The boss counts as engaged only while its spawner is active, has a player in range and a
    /// spawned creep, and the first creep has an aggro target.
    /// </summary>
    [ServerCallback]
    void Server_IterateHostObjects()
    {
        // iterate besting objects
        switch (_setDungeonDifficulty)
        {
            // EASY and any other value leave the boss spawner's own settings unchanged.
            case ZoneDifficulty.NORMAL:
                _bossSpawner._linkedSpawners = _normalBossSpawner._linkedSpawners;
                _bossSpawner._creepToSpawn = _normalBossSpawner._creepToSpawn;
                break;

            case ZoneDifficulty.HARD:
                _bossSpawner._linkedSpawners = _hardBossSpawner._linkedSpawners;
                _bossSpawner._creepToSpawn = _hardBossSpawner._creepToSpawn;
                break;
        }


        // set boss fight condition
        Network_isBossEngaged = !_bossSpawner._disableSpawner && _bossSpawner._playersWithinSpawnerRadius.Count > 0 
            && _bossSpawner._spawnedCreeps.Count > 0 && _bossSpawner._spawnedCreeps[0].Network_aggroedNetObj;


        // set boss fight condition
        if (_bossSpawner._spawnedCreeps.Count > 0)
            Network_isBossDefeated = _bossSpawner._spawnedCreeps[0]._currentCreepCondition == CreepCondition.DEAD;


        // count cleared arenas
        for (int i = 0; i < _setInstanceCreepArenas.Count; ++i)
        {
            // The first incomplete arena sets the flag false and stops, and it is set true only
            // when the last entry is reached complete. For example, arenas complete, complete,
            // incomplete give false at i=2, while three complete arenas give true at i=2. An empty
            // list leaves the flag as it was.
            if (_setInstanceCreepArenas[i] == null)
                continue;

            // set all cleared to false and break
            if (!_setInstanceCreepArenas[i]._arenaCompleted)
            {
                Network_allArenasBeaten = false;
                break;
            }


            // set all cleared to true on last iteration
            if (i >= _setInstanceCreepArenas.Count - 1 && _setInstanceCreepArenas[i]._arenaCompleted)
                Network_allArenasBeaten = true;

            else continue;
        }


        // player is in the same scene as the room, handle room visual visibility
        if (!Player._mainPlayer)
            return;

        // The visibility pass below runs only while the local player is buffering, and only after
        // Init_SetPattern has finished.
        if (!Player._mainPlayer._bufferingStatus)
            return;

        if (!_hostIterateObjects)
            return;


        // iterate and set environment objects visuals based on player scene
        foreach (PatternInstanceObject _localObject in _setInstancePattern._localObjects)
        {
            if (_localObject == null)
                continue;


            // Renderers are on only when the local player is in this instance's scene.
            Renderer[] _objRenderers = _localObject.gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < _objRenderers.Length; ++i)
                _objRenderers[i].enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
        }


        // iterate and set pattern teleporters objects visuals based on player scene
        foreach (Teleporter _setTeleporter in _setInstancePattern._teleporters)
        {
            if (_setTeleporter == null)
                continue;


            _setTeleporter.gameObject.SetActive(Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene);
            _setTeleporter.Enable_Teleporter();
        }
    }

    #endregion


    #region Client

    /// <summary>
    /// The death icon starts hidden. The host returns early because its server side already
    /// stripped the layouts; a client-only peer strips every layout and then picks its own.
    /// </summary>
    public override void OnStartClient()
    {
        base.OnStartClient();

        _minimapDeathSpotIcon.SetActive(false);


        // host client element
        if (!isClientOnly)
            return;


        for (int i = 0; i < _instancePatterns.Length; ++i)
        {
            Local_InstancePattern_Clean(_instancePatterns[i]);
        }

        StartCoroutine(Init_SetPattern());
    }

    /// <summary>
    /// Hides local objects and teleporters like the server strip, but leaves networked objects
    /// where they are; Init_SetPattern later detaches only the chosen layout's.
    /// </summary>
    void Local_InstancePattern_Clean(InstancePattern _setPattern)
    {
        foreach (PatternInstanceObject _localObject in _setPattern._localObjects)
        {
            if (_localObject == null)
                continue;

            _localObject.transform.SetParent(_mapInstance._environmentGroup.transform);
            _localObject.gameObject.SetActive(false);
        }


        foreach (Teleporter _setTeleporter in _setPattern._teleporters)
        {
            if (_setTeleporter == null)
                continue;

            _setTeleporter.Disable_Teleporter();

            _setTeleporter.transform.SetParent(_mapInstance._environmentGroup.transform);
            _setTeleporter.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each frame this runs in order: server state, host muting, the death icon, arena detection,
    /// music fades, loot overrides, and boss lights. The early returns below skip every later step
    /// for that frame.
    /// </summary>
    private void Update()
    {
        // host client logic 
        Server_IterateHostObjects();


        // disable music when the player is out of the scene and vise versa
        if (_muActionSrc && _muAmbienceSrc)
        {
            // With both music sources present, a host whose player is in another scene mutes all
            // three sources and returns early, so loot overrides and lights are not refreshed that
            // frame.
            if (isServer && Player._mainPlayer)
            {
                _muAmbienceSrc.mute = Player._mainPlayer.gameObject.scene != gameObject.scene;
                _muActionSrc.mute = Player._mainPlayer.gameObject.scene != gameObject.scene;
                _muBossSrc.mute = Player._mainPlayer.gameObject.scene != gameObject.scene;

                if (Player._mainPlayer.gameObject.scene != gameObject.scene)
                    return;
            }
        }


        if (Player._mainPlayer)
        {
            // minimap death spot
            if (Player._mainPlayer._currentPlayerCondition == PlayerCondition.DEAD)
            {
                // Places the icon at the player's x and z, keeping the icon's own height. Update
                // never hides it again.
                _minimapDeathSpotIcon.transform.position = new Vector3(Player._mainPlayer.transform.position.x, _minimapDeathSpotIcon.transform.position.y,
                    Player._mainPlayer.transform.position.z);

                _minimapDeathSpotIcon.SetActive(true);
            }


            // play music when player is in range of creep arenas
            bool _isInCreepArena = false;
            // Starts false and becomes true on the first enabled arena whose spawner lists the
            // local player.
            for (int i = 0; i < _setInstanceCreepArenas.Count; ++i)
            {
                if (_setInstanceCreepArenas[i] == null)
                    continue;

                if (_setInstanceCreepArenas[i]._arenaEnabled && _setInstanceCreepArenas[i]._creepSpawnerObject._playersWithinSpawnerRadius.Contains(Player._mainPlayer))
                {
                    _isInCreepArena = true;
                    break;
                }

                else if (i >= _setInstancePattern._netObjects.Length - 1 && !_setInstanceCreepArenas[i]._arenaEnabled)
                {
                    _isInCreepArena = false;
                    break;
                }
            }


            // treat an engaged boss fight in range like an active arena
            if (_isBossEngaged && _bossSpawner._playersWithinSpawnerRadius.Contains(Player._mainPlayer))
                _isInCreepArena = true;


            // lerp audio
            if (!Player._mainPlayer._bufferingStatus)
            {
                // boss is beaten
                if (_isBossDefeated)
                {
                    // After the boss dies, the boss source fades until its volume is at or below
                    // 0.008, then switches to _clearMusic and restarts, then fades back up. At 60
                    // fps each frame moves about 1.3% of the way, so a fade from 1.0 to 0.008
                    // takes about 360 frames, roughly 6 s.
                    if (_muBossSrc.clip != _clearMusic)
                    {
                        _muBossSrc.volume = Mathf.Lerp(_muBossSrc.volume, 0.0f, 0.8f * Time.deltaTime);

                        if (_muBossSrc.volume <= 0.008f)
                        {
                            _muBossSrc.Stop();
                            _muBossSrc.clip = _clearMusic;
                            _muBossSrc.Play();
                        }
                    }

                    else _muBossSrc.volume = Mathf.Lerp(_muBossSrc.volume, 1.0f, 0.8f * Time.deltaTime);


                    _muAmbienceSrc.volume = Mathf.Lerp(_muAmbienceSrc.volume, 0.0f, 0.8f * Time.deltaTime);
                    _muActionSrc.volume = Mathf.Lerp(_muActionSrc.volume, 0.0f, 0.8f * Time.deltaTime);

                    // Returning here skips the loot overrides and boss lights for this frame.
                    return;
                }


                // creep arena is active, lerp to action audio
                if (_isInCreepArena && Player._mainPlayer._currentPlayerCondition == PlayerCondition.ACTIVE)
                {
                    _muAmbienceSrc.volume = Mathf.Lerp(_muAmbienceSrc.volume, 0.0f, 0.8f * Time.deltaTime);

                    // During an engaged boss fight the boss source is started if idle and raised;
                    // otherwise the action source rises. Either way ambience falls faster, at rate
                    // 0.8, than the fight music rises at 0.6.
                    if (_isBossEngaged)
                    {
                        if (!_muBossSrc.isPlaying)
                            _muBossSrc.Play();
                            
                        _muBossSrc.volume = Mathf.Lerp(_muBossSrc.volume, 1.0f, 0.6f * Time.deltaTime);
                    }

                    else _muActionSrc.volume = Mathf.Lerp(_muActionSrc.volume, 1.0f, 0.6f * Time.deltaTime);
                }


                // lerp to ambience audio
                else
                {
                    // Outside any fight, or while the player is not ACTIVE, only ambience rises.
                    _muAmbienceSrc.volume = Mathf.Lerp(_muAmbienceSrc.volume, 1.0f, 0.8f * Time.deltaTime);
                    _muActionSrc.volume = Mathf.Lerp(_muActionSrc.volume, 0.0f, 0.6f * Time.deltaTime);
                    _muBossSrc.volume = Mathf.Lerp(_muBossSrc.volume, 0.0f, 0.6f * Time.deltaTime);
                }
            }

            // fade all music out while buffering
            else
            {
                // While buffering, every source fades toward silence at the same rate.
                _muAmbienceSrc.volume = Mathf.Lerp(_muAmbienceSrc.volume, 0.0f, 0.8f * Time.deltaTime);
                _muActionSrc.volume = Mathf.Lerp(_muActionSrc.volume, 0.0f, 0.8f * Time.deltaTime);
                _muBossSrc.volume = Mathf.Lerp(_muBossSrc.volume, 0.0f, 0.8f * Time.deltaTime);
            }
        }
        

        // server and client side, self inclusive, constantly called
        foreach (NetworkIdentity _setNetObject in _setInstancePattern._netObjects)
        {
            // Runs on every peer each frame. Chests and breakables of the chosen layout get the
            // table for the current difficulty. A breakable is expected to also carry an
            // ItemDropEntity.
            if (_setNetObject == null)
                continue;


            // chest item drop override
            if (_setNetObject.TryGetComponent(out ItemDropEntity_Chest _setChestDrop))
            {
                _setChestDrop._lootTableOverride = _difficultyChestLootTables[(byte)_setDungeonDifficulty];
            }

            
            // breakable override
            if (_setNetObject.GetComponent<BreakableObject>())
            {
                ItemDropEntity _setBreakableDrop = _setNetObject.GetComponent<ItemDropEntity>();
                _setBreakableDrop._lootTableOverride = _difficultyBreakableLootTables[(byte)_setDungeonDifficulty];
            }
        }


        // boss and boss arena support
        _normalBossLightOverride.SetActive(_setDungeonDifficulty != ZoneDifficulty.HARD);
        _hardBossLightOverride.SetActive(_setDungeonDifficulty == ZoneDifficulty.HARD);


        // loot table override
        switch(_setDungeonDifficulty)
        {
            // On EASY the boss chest keeps whatever override it already had.
            case ZoneDifficulty.NORMAL:
                _bossLootChest._lootTableOverride = _normalBossLootTable;
                break;

            case ZoneDifficulty.HARD:
                _bossLootChest._lootTableOverride = _hardBossLootTable;
                break;
        }
    }

    #endregion


    #region Serialization

    /// <summary>
    /// Holds the network reference for _instanceParty so the property getter can look the party
    /// component up on each peer.
    /// </summary>
    protected NetworkBehaviourSyncVar ____instancePartyNetId;

    public override bool Weaved() => true;
    /// <summary>
    /// A full write sends all eight fields in a fixed order. A delta write first sends the dirty
    /// mask, then each field whose bit is set: 1 party, 2 pattern id, 4 difficulty, 8 arenas, 16
    /// engaged, 32 defeated, 64 generating, 128 keys. For example, if only defeated and keys
    /// changed, the mask is 160, followed by a bool and then an int. The order must match
    /// DeserializeSyncVars.
    /// </summary>
    public override void SerializeSyncVars(NetworkWriter writer, bool forceAll)
    {
        base.SerializeSyncVars(writer, forceAll);
        if (forceAll) {
            writer.WriteNetworkBehaviour(Network_instanceParty);
            writer.WriteInt(_instancePatternID);
            GeneratedNetworkCode._Write_ZoneDifficulty(writer, _setDungeonDifficulty);
            writer.WriteBool(_allArenasBeaten);
            writer.WriteBool(_isBossEngaged);
            writer.WriteBool(_isBossDefeated);
            writer.WriteBool(_generatingPattern);
            writer.WriteInt(_dungeonKeysAquired);
            return;
        }
        writer.WriteULong(syncVarDirtyBits);
        if ((syncVarDirtyBits & 1UL) != 0UL)
            writer.WriteNetworkBehaviour(Network_instanceParty);
        if ((syncVarDirtyBits & 2UL) != 0UL)
            writer.WriteInt(_instancePatternID);
        if ((syncVarDirtyBits & 4UL) != 0UL)
            GeneratedNetworkCode._Write_ZoneDifficulty(writer, _setDungeonDifficulty);
        if ((syncVarDirtyBits & 8UL) != 0UL)
            writer.WriteBool(_allArenasBeaten);
        if ((syncVarDirtyBits & 16UL) != 0UL)
            writer.WriteBool(_isBossEngaged);
        if ((syncVarDirtyBits & 32UL) != 0UL)
            writer.WriteBool(_isBossDefeated);
        if ((syncVarDirtyBits & 64UL) != 0UL)
            writer.WriteBool(_generatingPattern);
        if ((syncVarDirtyBits & 128UL) != 0UL)
            writer.WriteInt(_dungeonKeysAquired);
    }

    /// <summary>
    /// Reads back in the order SerializeSyncVars writes, using the same bit values. Only
    /// _dungeonKeysAquired passes a hook, so On_DungeonKeyChange runs on clients when the key count
    /// arrives.
    /// </summary>
    public override void DeserializeSyncVars(NetworkReader reader, bool initialState)
    {
        base.DeserializeSyncVars(reader, initialState);
        if (initialState)
        {
            GeneratedSyncVarDeserialize_NetworkBehaviour<PartyObjectBehavior>(ref _instanceParty, null, reader, ref ____instancePartyNetId);
            GeneratedSyncVarDeserialize(ref _instancePatternID, null, reader.ReadInt());
            GeneratedSyncVarDeserialize(ref _setDungeonDifficulty, null, GeneratedNetworkCode._Read_ZoneDifficulty(reader));
            GeneratedSyncVarDeserialize(ref _allArenasBeaten, null, reader.ReadBool());
            GeneratedSyncVarDeserialize(ref _isBossEngaged, null, reader.ReadBool());
            GeneratedSyncVarDeserialize(ref _isBossDefeated, null, reader.ReadBool());
            GeneratedSyncVarDeserialize(ref _generatingPattern, null, reader.ReadBool());
            GeneratedSyncVarDeserialize(ref _dungeonKeysAquired, On_DungeonKeyChange, reader.ReadInt());
            return;
        }
        long _dirtyBits = (long)reader.ReadULong();
        if ((_dirtyBits & 1L) != 0L)
            GeneratedSyncVarDeserialize_NetworkBehaviour<PartyObjectBehavior>(ref _instanceParty, null, reader, ref ____instancePartyNetId);
        if ((_dirtyBits & 2L) != 0L)
            GeneratedSyncVarDeserialize(ref _instancePatternID, null, reader.ReadInt());
        if ((_dirtyBits & 4L) != 0L)
            GeneratedSyncVarDeserialize(ref _setDungeonDifficulty, null, GeneratedNetworkCode._Read_ZoneDifficulty(reader));
        if ((_dirtyBits & 8L) != 0L)
            GeneratedSyncVarDeserialize(ref _allArenasBeaten, null, reader.ReadBool());
        if ((_dirtyBits & 16L) != 0L)
            GeneratedSyncVarDeserialize(ref _isBossEngaged, null, reader.ReadBool());
        if ((_dirtyBits & 32L) != 0L)
            GeneratedSyncVarDeserialize(ref _isBossDefeated, null, reader.ReadBool());
        if ((_dirtyBits & 64L) != 0L)
            GeneratedSyncVarDeserialize(ref _generatingPattern, null, reader.ReadBool());
        if ((_dirtyBits & 128L) != 0L)
            GeneratedSyncVarDeserialize(ref _dungeonKeysAquired, On_DungeonKeyChange, reader.ReadInt());
    }

    /// <summary>
    /// Resolves the party from the stored network reference, so on peers it can find the component
    /// once it is spawned.
    /// </summary>
    public PartyObjectBehavior Network_instanceParty
    {
        get
        {
            return GetSyncVarNetworkBehaviour<PartyObjectBehavior>(____instancePartyNetId, ref _instanceParty);
        }
        [param: In]
        set
        {
            // Setting stores the party and marks bit 1 dirty, so the next delta carries it.
            GeneratedSyncVarSetter_NetworkBehaviour<PartyObjectBehavior>(value, ref _instanceParty, 1UL, null, ref ____instancePartyNetId);
        }
    }

    public int Network_instancePatternID
    {
        get
        {
            return _instancePatternID;
        }
        [param: In]
        set
        {
            // Setting marks bit 2; a client only sees the new value after it reaches it, while
            // Init_SetPattern reads the field when its delay ends.
            GeneratedSyncVarSetter<int>(value, ref _instancePatternID, 2UL, null);
        }
    }

    public ZoneDifficulty Network_setDungeonDifficulty
    {
        get
        {
            return _setDungeonDifficulty;
        }
        [param: In]
        set
        {
            // Marks bit 4; the loot tables and boss spawner pick up the new difficulty on the next
            // frame.
            GeneratedSyncVarSetter<ZoneDifficulty>(value, ref _setDungeonDifficulty, 4UL, null);
        }
    }

    public bool Network_allArenasBeaten
    {
        get
        {
            return _allArenasBeaten;
        }
        [param: In]
        set
        {
            // Marks bit 8; written only by the arena count in Server_IterateHostObjects.
            GeneratedSyncVarSetter<bool>(value, ref _allArenasBeaten, 8UL, null);
        }
    }

    public bool Network_isBossEngaged
    {
        get
        {
            return _isBossEngaged;
        }
        [param: In]
        set
        {
            // Marks bit 16; clients read the field in Update to pick boss music.
            GeneratedSyncVarSetter<bool>(value, ref _isBossEngaged, 16UL, null);
        }
    }

    public bool Network_isBossDefeated
    {
        get
        {
            return _isBossDefeated;
        }
        [param: In]
        set
        {
            // Marks bit 32; clients read the field in Update to switch to the clear music.
            GeneratedSyncVarSetter<bool>(value, ref _isBossDefeated, 32UL, null);
        }
    }

    public bool Network_generatingPattern
    {
        get
        {
            return _generatingPattern;
        }
        [param: In]
        set
        {
            // Marks bit 64; Init_SetPattern clears it on the server once unused layouts are gone.
            GeneratedSyncVarSetter<bool>(value, ref _generatingPattern, 64UL, null);
        }
    }

    public int Network_dungeonKeysAquired
    {
        get
        {
            return _dungeonKeysAquired;
        }
        [param: In]
        set
        {
            // Marks bit 128 and passes On_DungeonKeyChange as the hook, so a key change can post
            // chat and sound on the changing side as well as on clients.
            GeneratedSyncVarSetter<int>(value, ref _dungeonKeysAquired, 128UL, On_DungeonKeyChange);
        }
    }
    
    #endregion
}
