/*
 * Runs one loaded map scene as a networked instance. The server registers it, copies world time
 * into synced fields every frame, tracks the peers inside it, rolls weather and asks for the scene
 * to be unloaded once it stays empty. Each client drives music, ambience, sky, light, fog and
 * weather particles from those synced values in Update. In host mode several instances can be
 * loaded at once, so most client-side steps first check whether the host's own player stands in
 * this instance's scene, and hide, mute or skip this instance otherwise. Moving environment
 * objects are synced by list index, and Ground-layer colliders are copied into the active scene
 * for the host while its player is here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

/// <summary>
/// One component per map scene. Its SyncVars carry world time, clock and weather from server to
/// clients; every other field is local to each process.
/// </summary>
public class MapInstance : NetworkBehaviour
{
    #region Variables

    // Private
    [HideInInspector] public bool _availableToUnload = false;
    /// <summary>
    /// Set on the server in Apply_InstanceData. Peers whose object sits in another scene are
    /// dropped by comparing against it, and it is the handle passed to the unload.
    /// </summary>
    [HideInInspector] public Scene _loadedScene;
    
    // Public
    public PatternInstanceManager _patternInstance = null;
    
    /// <summary>
    /// Copied from GameWorldManager each server frame. On clients the hook plays the day or night
    /// cue and restarts the music delay.
    /// </summary>
    [SyncVar(hook = nameof(OnWorldTimeChange))] public WorldTime _instanceWorldTime;
    [SyncVar] public ClockSetting _instanceClockSetting;
    [SyncVar] public int _instanceTime; // Syncs instance time with world time.

    [Header("Scene Map Info")]
    public string _mapName = "New Map";
    public ZoneType _zoneType = ZoneType.Field;
    /// <summary>
    /// Seeded on the server with a 50% roll when the visuals have a weather particle system, then
    /// flipped by Run_WeatherCycle. Clients read it to play or stop weather.
    /// </summary>
    [SyncVar] public bool _isWeatherEnabled = false;
    /// <summary>
    /// When false, Enable_UnloadAvailability is never scheduled, so _availableToUnload stays false
    /// and Sync_InstancePeers never unloads this map.
    /// </summary>
    public bool _unloadMapIfEmpty = true;
    public bool _isHubMap = false;
    /// <summary>
    /// Sync_InstancePeers drops null entries and peers whose object is in another scene, and an
    /// empty list is what starts unloading.
    /// </summary>
    public List<NetworkIdentity> _peersInInstance = new List<NetworkIdentity>(); // List used to track peers occupying the scene.
    /// <summary>
    /// Applied in Awake as a uniform scale on _environmentGroup, so 1.5 gives (1.5, 1.5, 1.5). Host
    /// camera collider copies fold this scale into their own.
    /// </summary>
    public float _setEnvironmentScale = 1f;

    [Space]
    public List<SpawnPoint> _instanceSpawnPoints;

    #region Environment Main Objects

    /// <summary>
    /// Host-only collider copies that live in the active scene rather than this one. Owned here and
    /// destroyed only by Destroy_HostCameraColliders.
    /// </summary>
    private readonly List<GameObject> _environmentHostColliders = new List<GameObject>();
    [Header("Environmental Objects")]
    public GameObject _environmentGroup;

    public TerrainCollider _terrainCollider;
    /// <summary>
    /// Filled in Apply_InstanceData, which runs only on the server, and toggled in
    /// Set_MainComponents only on the host, so a client-only process never touches them.
    /// </summary>
    private Renderer[] _environmentRenders;
    private Light[] _environmentLights;
    private Terrain _terrainData;

    // Used to sync movable objs
    private readonly List<Transform> _environmentMovingObjects = new List<Transform>();

    #endregion
    #region Visual Objects

    // Skybox camera for current scene
    [Header("Map Visuals")]
    [SerializeField] private Camera _skyboxCamera = null;
    [SerializeField] private CameraFogDensity _skyboxCamFogParams = null;

    [SerializeField] private Light _directionalLightObj = null;

    [Space][SerializeField] private MapInstanceVisuals _mapVisuals = null;
    /// <summary>
    /// When _useOverrideVisuals is set, Handle_VisualSettings reads this set instead of _mapVisuals
    /// and uses a fixed smoothing rate.
    /// </summary>
    [HideInInspector] public MapInstanceVisuals _setOverrideVisuals = null;
    public bool _useOverrideVisuals = false;

    /// <summary>
    /// Captured in Start. Daytime visuals rotate the light back to this, while night uses the
    /// rotation stored in the visuals set.
    /// </summary>
    private Vector3 _originDirectionalLightRotation = Vector3.zero;
    
    /// <summary>
    /// Seconds counted toward _mapVisuals._weatherIntervalBuffer before the next weather roll;
    /// reset to zero at each roll, so overshoot is dropped.
    /// </summary>
    private float _currentWeatherIntervalBuffer = 0f;

    // Particles to enable at daytime
    [Space][SerializeField] private ParticleSystem[] _dayTimeParticles = null;
    // Particles to enable at nighttime
    [SerializeField] private ParticleSystem[] _nightTimeParticles = null;

    #endregion
    #region Audio

    // Sounds
    #region Ambient

    [SerializeField] private AudioSource[] _dayAmbience;
    [SerializeField] private AudioSource[] _nightAmbience;

    #endregion
    #region Weather

    [Header("Map Audio")]
    [SerializeField] private AudioSource _weatherASrc = null;

    #endregion
    #region Music

    [Header("Music")]
    // Not the best way to do this but we'll slowly turn one music up while the other lowers. 
    [SerializeField] private AudioSource _nullMusic = null;
    [SerializeField] private AudioSource _daytimeMusic = null;
    [SerializeField] private AudioSource _nightMusic = null;

    /// <summary>
    /// Seconds the local player must be present and not buffering before the first track plays.
    /// </summary>
    [SerializeField] private float _timeBeforeMusicStart = 12.5f;
    
    private float _musicBeginBuffer = 0f; // A buffer so the music doesn't instantly match up with the world time.
    private bool _musicStarted = false; // Check whether music as started in the current scene.

    #endregion

    #endregion

    /// <summary>
    /// Multiplier on deltaTime for the sky, light and fog lerps. It follows GameWorldManager's
    /// value 0.8 seconds late through Reset_DayNightSmoothing.
    /// </summary>
    private float _dayNightCycleSmooth = 0f;
    /// <summary>
    /// Prevents a second Reset_DayNightSmoothing from starting while one is still waiting.
    /// </summary>
    private bool _resettingDayNightCycleSmoothing = false;

    #endregion

    #region WorldTime Sync

    /// <summary>
    /// Carries the new collider copy into Smooth_ObjectScale by ref, so that helper can rescale it.
    /// </summary>
    private struct HostColliderContext
    {
        public GameObject _newColliderObj;
    }
    /// <summary>
    /// SyncVar hook on clients. The guards limit the rooster or wolf cue to the instance holding
    /// the local player, skip interiors, and skip it while that player is still loading.
    /// </summary>
    private void OnWorldTimeChange(WorldTime _oldTime, WorldTime _newTime)
    {
        if (_mapVisuals._isInteriorInstance) return;

        if (!Player._mainPlayer) return;
        if (Player._mainPlayer._bufferingStatus) return;
        if (Player._mainPlayer._playerMapInstance != this) return;

        switch (_newTime)
        {
            case WorldTime.DAY:

                GameWorldManager._current._dayNightASrc.PlayOneShot(GameWorldManager._current._rooster, 0.45f);
                // Zeroing the buffer and the started flag makes Handle_AudioSettings wait
                // _timeBeforeMusicStart again before starting a track for the new time of day.
                _musicBeginBuffer = 0f;
                _musicStarted = false;
                break;
            
            case WorldTime.NIGHT:

                GameWorldManager._current._dayNightASrc.PlayOneShot(GameWorldManager._current._wolf, 0.45f);
                _musicBeginBuffer = 0f;
                _musicStarted = false;
                break;
        }
    }

    #endregion

    protected override void OnValidate()
    {
        base.OnValidate();
        // Runs in the editor and keeps the object's name in step with the map, so the default "New
        // Map" gives "_MapInstance (New Map)".
        base.name = "_MapInstance (" + _mapName + ")";
            
        // Only fills the reference when it is empty and a PatternInstanceManager sits on the same
        // object.
        if (!_patternInstance)
            if (GetComponent<PatternInstanceManager>())
                _patternInstance = GetComponent<PatternInstanceManager>();
    }

    /// <summary>
    /// Every ambience and music source starts silent, so Handle_AudioSettings fades them in from
    /// zero. The arrays may be null, but their entries are assumed set.
    /// </summary>
    private void Awake()
    {
        if (_dayAmbience != null)
            for (int i = 0; i < _dayAmbience.Length; i++)
                _dayAmbience[i].volume = 0f;
        
        if (_nightAmbience != null)
            for (int i = 0; i < _nightAmbience.Length; i++)
                _nightAmbience[i].volume = 0f;

        if (_nullMusic)
            _nullMusic.volume = 0f;
        
        if (_daytimeMusic)
            _daytimeMusic.volume = 0f;

        if (_nightMusic)
            _nightMusic.volume = 0f;
        
        // Runs before Start, so Allocate_MovingObjects and later collider copies see the group
        // already scaled.
        _environmentGroup.transform.localScale = Vector3.one * _setEnvironmentScale;
    }

    private void Start()
    {
        Allocate_MovingObjects();
        Allocate_AudioSources();

        // Rotation is read once; later daytime visuals restore it rather than reading the light
        // again.
        if (_directionalLightObj) _originDirectionalLightRotation = _directionalLightObj.transform.rotation.eulerAngles;

        // The value left in place is 0. Physics settings are global, so every map that starts sets
        // it for all scenes.
        Physics.bounceThreshold = 1f;
        Physics.bounceThreshold = 0f; // I do this for some reason to force the game to reapply physics-based rigidbody collisions.
    }

    /// <summary>
    /// Collects transforms of colliders under the environment group that carry RotateObject or
    /// LerpPosition. An object is added once per collider and per matching component, so it can
    /// appear more than once. Server and client build the list the same way, and sync messages pair
    /// entries only by index.
    /// </summary>
    private void Allocate_MovingObjects()
    {
        Collider[] _colliders = _environmentGroup.GetComponentsInChildren<Collider>();

        for (int i = 0; i < _colliders.Length; i++)
        {
            if (_colliders[i].gameObject.GetComponent<RotateObject>()) _environmentMovingObjects.Add(_colliders[i].gameObject.transform);
            if (_colliders[i].gameObject.GetComponent<LerpPosition>()) _environmentMovingObjects.Add(_colliders[i].gameObject.transform);
        }
    }

    private AudioSource[] _cachedAudioSources;
    private AudioReverbZone[] _cachedAudioReverbZones;
    /// <summary>
    /// Cached once in Start, so sources or zones added to the group later are not muted by
    /// Sync_HostVisible.
    /// </summary>
    private void Allocate_AudioSources()
    {
        _cachedAudioSources = _environmentGroup.GetComponentsInChildren<AudioSource>();
        _cachedAudioReverbZones = _environmentGroup.GetComponentsInChildren<AudioReverbZone>();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        
        #region Sync Environment
        // Mirror keeps one client handler per message type. Each instance that starts on a client
        // replaces the previous one, so updates reach the instance started last.
        NetworkClient.ReplaceHandler<MoveObjectUpdateMessage>(OnObjectSyncUpdate);
        #endregion
    }

    public override void OnStartServer()
    {
        base.OnStartServer();

        Apply_InstanceData();
    }

    /// <summary>
    /// Runs once when the server starts this object. It lists the instance in the host console and
    /// records it with the map instance manager and, for hub maps, with GameManager. It then seeds
    /// weather and caches lights and renderers.
    /// </summary>
    [ServerCallback]
    private void Apply_InstanceData()
    {
        if (!NetworkServer.active) return;
        AtlyssNetworkManager manager = AtlyssNetworkManager._current;

        #region Host Information
        
        HostConsole._current.Create_InstanceListEntry(this.netIdentity);
        HostConsole._current.New_LogMessage("Instance " + _mapName + " loaded.");

        #region Cache Scene Instances

        _loadedScene = this.gameObject.scene;
        // Registering here lets the map instance manager find this instance and its scene later.
        manager._mapInstanceManager._loadedInstances.Add(this);

        if (_isHubMap)
        {
            GameManager._current._loadedHubScene = this;
        }
        
        if (_unloadMapIfEmpty)
         Invoke(nameof(Enable_UnloadAvailability), 10.35f); // Set this to the length of the camera anim time before unloading
        #endregion
        
        #endregion
        #region Map Visuals

        // The random stuff is really bad for seeding

        int _bool = UnityEngine.Random.Range(0, 2);
        // Integer Random.Range excludes the upper bound, so _bool is 0 or 1 and weather starts on
        // half the time, but only for maps with a weather particle system.
        if (_mapVisuals._weatherParticleSystem)
            if (_bool == 1)
                _isWeatherEnabled = true;   // Seeds weather if there's weather particles

        _environmentLights = _environmentGroup.GetComponentsInChildren<Light>();
        _environmentRenders = _environmentGroup.GetComponentsInChildren<Renderer>();
        
        #endregion
    }

    /// <summary>
    /// Snapshots the world position and Euler rotation of each moving object in list order and
    /// sends both arrays to one connection. An instance without moving objects, or a null
    /// connection, sends nothing.
    /// </summary>
    public void Send_ObjectSyncUpdateMessage(NetworkConnectionToClient _conn)
    {
        if (_conn == null) return;
        if (_environmentMovingObjects.Count <= 0) return;
        
        Vector3[] _positions = new Vector3[_environmentMovingObjects.Count];
        Vector3[] _rotations = new Vector3[_environmentMovingObjects.Count];
            
        if (_positions.Length == 0) return;
        if (_rotations.Length == 0) return;
            
        for (int i = 0; i < _positions.Length; i++)
            _positions[i] = _environmentMovingObjects[i].position;
        for (int i = 0; i < _rotations.Length; i++)
            _rotations[i] = _environmentMovingObjects[i].eulerAngles;

        MoveObjectUpdateMessage _message = new MoveObjectUpdateMessage
        {
            _positions = _positions,
            _rotations = _rotations
        };
            
        _conn.Send(_message);
    }

    /// <summary>
    /// Client handler that writes a server snapshot back onto the moving objects.
    /// </summary>
    private void OnObjectSyncUpdate(MoveObjectUpdateMessage _message)
    {
        if (_message._positions.Length == 0) return;
        // A host already holds the live transforms, so it ignores the snapshot.
        if (isServer && isClient) return;
            
        // Loops over the local list and reads the message arrays at the same index, so both sides
        // need the same count and order.
        for (int i = 0; i < _environmentMovingObjects.Count; i++)
            _environmentMovingObjects[i].SetPositionAndRotation(_message._positions[i],
                Quaternion.Euler(_message._rotations[i]));
    }
    /// <summary>
    /// All three run on every process every frame. The server half and the client halves return
    /// early through their own active checks, so a host runs all three and a pure client runs only
    /// the last two.
    /// </summary>
    private void Update()
    {
        Handle_InstanceRuntime();
        Handle_VisualSettings();
        Handle_AudioSettings();
    }

    private void Enable_UnloadAvailability() => _availableToUnload = true;

    #region Syncing Peers

    /// <summary>
    /// Sends a coloured chat line announcing that _p entered or left to every other listed peer
    /// through its ChatBehaviour target call. Nothing is sent when the list is empty or _p is null.
    /// </summary>
    [ServerCallback]
    public void Server_BroadcastPeerOnEnter(PeerEnterType _peerEnterType, Player _p)
    {
        if (!NetworkServer.active) return;
        
        if (_peersInInstance.Count <= 0) return;
        if (!_p) return;

        for (int i = 0; i < _peersInInstance.Count; i++)
        {
            if (_peersInInstance[i] == null) continue;
            
            Player _p_nID = _peersInInstance[i].GetComponent<Player>();
            ChatBehaviour _p_cB = _peersInInstance[i].GetComponent<ChatBehaviour>();
            
            // The player who entered or left gets no message about itself.
            if (_p_nID && _p_nID == _p) continue;

            switch (_peerEnterType)
            {
                case PeerEnterType.ENTER:
                    _p_cB.Target_RecieveMessage("<color=#44d7a8>" + _p._nickname + " entered the zone.</color>");
                    break;
                case PeerEnterType.EXIT:
                    _p_cB.Target_RecieveMessage("<color=#44d7a8>" + _p._nickname + " left the zone.</color>");
                    break;
            }
        }
    }

    #endregion
    
    #region Syncing Args

    /// <summary>
    /// Teleports a peer to a tagged spawn point. An empty tag does nothing, and an unknown tag only
    /// logs an error.
    /// </summary>
    [ServerCallback]
    public void SendPeer_ToSpawnPoint(GameObject _peerObject, string _spawnTag) /* Used for teleporting */
    {
        if (!NetworkServer.active) return;
        
        if (string.IsNullOrEmpty(_spawnTag)) return;
            
        NetworkTransformUnreliable _uT = _peerObject.GetComponent<NetworkTransformUnreliable>();
        Transform _spawnTransform = null;
            
        // The first spawn point whose tag matches wins; later ones with the same tag are ignored.
        for (int i = 0; i < _instanceSpawnPoints.Count; i++)
            if (_instanceSpawnPoints[i]._spawnPointTag == _spawnTag)
            { 
                _spawnTransform = _instanceSpawnPoints[i].transform;
                break;
            }
        
        if (_spawnTransform == null)
        {
            Debug.LogError("No spawn point with Tag " + _spawnTag + " found in the Map Instance Array.");
            return;
        }
        
        // RpcTeleport moves the peer on clients through its unreliable network transform.
        _uT.RpcTeleport(_spawnTransform.position, _spawnTransform.rotation);
    }
    
    /// <summary>
    /// Server per-frame work: mirror world time into the SyncVars, keep the peer list current, set
    /// host audio visibility and advance the weather timer.
    /// </summary>
    [ServerCallback]
    private void Handle_InstanceRuntime()
    {
        if (!NetworkServer.active) return;

        // Assigned every frame. Mirror marks a SyncVar dirty only when the value changes, so an
        // unchanged time is not resent.
        _instanceWorldTime = GameWorldManager._current._worldTime;
        _instanceClockSetting = GameWorldManager._current._clockSetting;
        _instanceTime = GameWorldManager._current._timeDisplay;
        
        // Peers are pruned first. Sync_InstancePeers may already request the unload this frame,
        // before the audio and weather steps run.
        Sync_InstancePeers();
        Sync_HostVisible();
        Handle_WeatherCyclePass();
    }
    /// <summary>
    /// Keeps _peersInInstance limited to live peers in this scene, reasserts each peer's map
    /// instance, and requests the unload once the list is empty and the delay has passed.
    /// </summary>
    private void Sync_InstancePeers()
    {
        for (int i = 0; i < _peersInInstance.Count; i++)
        {
            if (_peersInInstance[i] == null)
            {
                _peersInInstance.RemoveAt(i);
                continue;
            }
            // A peer whose object left this scene triggers an exit message to the remaining peers
            // before it is removed.
            if (_peersInInstance[i].gameObject.scene != _loadedScene)
            {
                Server_BroadcastPeerOnEnter(PeerEnterType.EXIT, _peersInInstance[i].GetComponent<Player>());
                _peersInInstance.RemoveAt(i);
                continue;
            }
            Player nID = _peersInInstance[i].GetComponent<Player>();
            
            nID._playerMapInstance = this; // Just in case this doesn't sync properly
        }
        
        // Once we're sure there's no one in the instance and the host is out, we begin unloading. I feel this is the best time for unloading, rather than upon exit.
        if (_peersInInstance.Count <= 0)
        {
            // Until the 10.35-second delay has passed, an empty instance stays loaded and this
            // check repeats every frame.
            if (!_availableToUnload) return;
            
            // The host collider copies live in the active scene, not this one, so they are
            // destroyed before the scene is unloaded.
            Destroy_HostCameraColliders();
                
            HostConsole._current.New_LogMessage(_mapName + " is empty. Unloading instance.");

            AtlyssNetworkManager manager = AtlyssNetworkManager._current;
            manager._mapInstanceManager.Init_UnloadSubScene(_loadedScene);
            // Clearing the flag stops further unload requests on the following frames while the
            // unload proceeds.
            _availableToUnload = false;
        }
    }
    
    /// <summary>
    /// On a server process, mutes this instance's audio sources and disables its reverb zones
    /// whenever the host's own player is in a different scene. A process without a main player
    /// returns early. When the group has no audio sources, the reverb zones are left as they are.
    /// </summary>
    private void Sync_HostVisible()
    {
        if (!isClientOnly)
            if (_cachedAudioSources.Length != 0)
            {
                if (!Player._mainPlayer) return;
                
                for (int i = 0; i < _cachedAudioSources.Length; i++)
                    if (_cachedAudioSources[i])
                        _cachedAudioSources[i].mute = Player._mainPlayer.gameObject.scene != this.gameObject.scene;
                for (int i = 0; i < _cachedAudioReverbZones.Length; i++)
                    _cachedAudioReverbZones[i].enabled = Player._mainPlayer.gameObject.scene == this.gameObject.scene;
            }
    }
    /// <summary>
    /// Adds frame time until _weatherIntervalBuffer is reached, then resets and rolls once, so an
    /// interval of 60 gives a roll roughly every 60 seconds. Maps without weather particles, or
    /// with a chance of zero or less, never roll.
    /// </summary>
    private void Handle_WeatherCyclePass()
    {
        if (!_mapVisuals._weatherParticleSystem) return;
        
        if (_mapVisuals._chanceForWeather <= 0) return;
        
        if (_currentWeatherIntervalBuffer < _mapVisuals._weatherIntervalBuffer)
        {
            _currentWeatherIntervalBuffer += Time.deltaTime;
        }
        else
        {
            _currentWeatherIntervalBuffer = 0;
            Run_WeatherCycle();
        }
    }
    /// <summary>
    /// Range(0, 100) yields 0 to 99, and the state flips when the roll is not above
    /// _chanceForWeather. With a chance of 30, rolls 0 through 30 flip it: 31 of 100. A flip turns
    /// weather off as readily as on, and a chance of 99 or more flips it every roll.
    /// </summary>
    private void Run_WeatherCycle()
    {
        // Basically gives a chance the weather will either be turned on or off.
        int _randValue = UnityEngine.Random.Range(0, 100);
        if (!(_randValue > _mapVisuals._chanceForWeather))
            _isWeatherEnabled = !_isWeatherEnabled;
    }
    /// <summary>
    /// A copy of an unscaled source takes the group scale outright. Otherwise the group scale is
    /// added to the source scale, so a source at (2, 1, 2) with a group scale of 1.5 gives (3.5,
    /// 2.5, 3.5).
    /// </summary>
    private void Smooth_ObjectScale(Transform _transform, ref HostColliderContext _context)
    {
        if (_transform.localScale == Vector3.one) _context._newColliderObj.transform.localScale = _environmentGroup.transform.localScale;
        else
            _context._newColliderObj.transform.localScale = _context._newColliderObj.transform.localScale + _environmentGroup.transform.localScale;
    }

    /// <summary>
    /// Keeps the copies in step with the host player's location: it spawns them when that player is
    /// in this scene and none exist, and destroys them when the player is elsewhere. The list count
    /// check keeps repeated calls from duplicating copies.
    /// </summary>
    [ServerCallback]
    public void Handle_CheckHostCameraColliders()
    {
        if (!NetworkServer.active) return;

        if (!Player._mainPlayer) return;
        if (!Player._mainPlayer._isHostPlayer) return;

        if (Player._mainPlayer.gameObject.scene == this.gameObject.scene)
        {
            if (_environmentHostColliders.Count <= 0)
                Spawn_HostCameraColliders();
        }
        else if (_environmentHostColliders.Count > 0)
        {
            Destroy_HostCameraColliders();
        }
    }

    /// <summary>
    /// Builds host camera collider copies for each Ground-layer collider under the environment
    /// group plus every push block cube, at the source's world position and rotation, then one more
    /// for the terrain. It has no guard of its own, so a second call without
    /// Destroy_HostCameraColliders doubles the copies.
    /// </summary>
    [ServerCallback]
    public void Spawn_HostCameraColliders()
    {
        if (!NetworkServer.active) return;

        if (!Player._mainPlayer) return;
        if (Player._mainPlayer.gameObject.scene != this.gameObject.scene) return;

        Collider[] _colliders = _environmentGroup.GetComponentsInChildren<Collider>();
        PushBlock[] _pushBlocks = FindObjectsOfType<PushBlock>();
        List<Collider> _sourceColliders = new List<Collider>();

        // FindObjectsOfType searches every loaded scene, so push blocks outside this map are
        // included too.
        _sourceColliders.AddRange(_colliders);
        for (int i = 0; i < _pushBlocks.Length; i++)
            _sourceColliders.Add(_pushBlocks[i]._pushblockCube.GetComponent<Collider>());

        for (int i = 0; i < _sourceColliders.Count; i++)
        {
            Collider _sourceCollider = _sourceColliders[i];
            // Only Ground-layer colliders are copied. The index i still counts skipped ones, so
            // the copy names have gaps.
            if (_sourceCollider.gameObject.layer != LayerMask.NameToLayer("Ground")) continue;

            HostColliderContext _context;
            _context._newColliderObj = null;

            // Box and sphere copies keep their component's default shape and take their size only
            // from the copied transform scale.
            if (_sourceCollider.gameObject.TryGetComponent(out BoxCollider _boxCollider))
                if (!_boxCollider.isTrigger)
                {
                    _context._newColliderObj = new GameObject(string.Format("_hostCameraCollider_{0}", i));
                    _context._newColliderObj.AddComponent<BoxCollider>();
                }

            if (_sourceCollider.gameObject.TryGetComponent(out MeshCollider _meshCollider))
                if (!_meshCollider.isTrigger)
                {
                    _context._newColliderObj = new GameObject(string.Format("_hostCameraCollider_{0}", i));
                    MeshCollider _newMeshCollider = _context._newColliderObj.AddComponent<MeshCollider>();
                    _newMeshCollider.sharedMesh = _meshCollider.sharedMesh;
                }

            if (_sourceCollider.gameObject.TryGetComponent(out SphereCollider _sphereCollider))
                if (!_sphereCollider.isTrigger)
                {
                    _context._newColliderObj = new GameObject(string.Format("_hostCameraCollider_{0}", i));
                    _context._newColliderObj.AddComponent<SphereCollider>();
                }

            // Trigger colliders and other collider types produce no copy.
            if (_context._newColliderObj == null) continue;

            Transform _sourceTransform = _sourceCollider.gameObject.transform;
            _context._newColliderObj.transform.SetPositionAndRotation(_sourceTransform.position, _sourceTransform.rotation);
            // Only localScale is copied, so a source under scaled parents contributes its local
            // scale, not its world scale.
            _context._newColliderObj.transform.localScale = _sourceTransform.localScale;

            // The group scale is folded in only when it differs from one. Pattern objects opt in
            // through _applyEnvironmentHostCameraScale; every other source always gets it.
            if (_environmentGroup.transform.localScale != Vector3.one)
            {
                PatternInstanceObject _patternObject = _sourceCollider.GetComponentInParent<PatternInstanceObject>();
                if (_patternObject)
                {
                    if (_patternObject._applyEnvironmentHostCameraScale)
                        Smooth_ObjectScale(_sourceTransform, ref _context);
                }
                else
                    Smooth_ObjectScale(_sourceTransform, ref _context);
            }

            // Moving objects get their collider copy constrained to the original
            if (_sourceCollider.gameObject.GetComponent<RotateObject>() || _sourceCollider.gameObject.GetComponent<LerpPosition>() || _sourceCollider.gameObject.GetComponentInParent<PushBlock>())
            {
                // The ParentConstraint keeps the copy following its moving source. The copy is
                // moved into this scene while the constraint is set up, then back into the active
                // scene.
                SceneManager.MoveGameObjectToScene(_context._newColliderObj, this.gameObject.scene);

                ParentConstraint _constraint = _context._newColliderObj.AddComponent<ParentConstraint>();
                ConstraintSource _constraintSource = new ConstraintSource
                {
                    sourceTransform = _sourceTransform,
                    weight = 1f
                };
                _constraint.AddSource(_constraintSource);
                _constraint.constraintActive = true;

                if (_sourceCollider.gameObject.GetComponentInParent<PushBlock>())
                    _context._newColliderObj.GetComponent<BoxCollider>().size = _sourceCollider.GetComponent<BoxCollider>().size;

                SceneManager.MoveGameObjectToScene(_context._newColliderObj, SceneManager.GetActiveScene());
            }

            // Every copy is placed on the Ground layer, the same layer its source was filtered on.
            _context._newColliderObj.layer = LayerMask.NameToLayer("Ground");
            _environmentHostColliders.Add(_context._newColliderObj);
        }

        // The terrain copy shares the source TerrainData and takes its position, but not its
        // rotation or scale.
        if (_terrainCollider != null)
        {
            GameObject _terrainColliderObj = new GameObject("_hostCameraCollider_terrain");
            TerrainCollider _newTerrainCollider = _terrainColliderObj.AddComponent<TerrainCollider>();
            _newTerrainCollider.terrainData = _terrainCollider.terrainData;

            SceneManager.MoveGameObjectToScene(_terrainColliderObj, SceneManager.GetActiveScene());
            _terrainColliderObj.layer = LayerMask.NameToLayer("Ground");
            _terrainColliderObj.transform.position = _terrainCollider.gameObject.transform.position;
            _environmentHostColliders.Add(_terrainColliderObj);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, while Clear empties the list at once, so a
    /// later Spawn_HostCameraColliders call starts fresh.
    /// </summary>
    [ServerCallback]
    public void Destroy_HostCameraColliders()
    {
        if (!NetworkServer.active) return;

        if (_environmentHostColliders.Count <= 0) return;

        for (int i = 0; i < _environmentHostColliders.Count; i++)
            Destroy(_environmentHostColliders[i]);

        _environmentHostColliders.Clear();
    }
    #endregion

    #region Audio Functions

    /// <summary>
    /// Client audio per frame. While the local player is buffering, everything fades toward
    /// silence. Otherwise a delay counts up, one track starts once it passes, and day or night
    /// decides which music and ambience fade in. On a host, instances not holding the host player
    /// stop their music.
    /// </summary>
    [ClientCallback]
    private void Handle_AudioSettings()
    {
        if (!NetworkClient.active) return;

        if (GameWorldManager._current == null) return;
        if (CameraFunction._current == null) return;
        if (!Player._mainPlayer) return;

        // Lerp with t = 0.85 × deltaTime removes about 1.4% of the remaining music volume per
        // frame at 60 fps. Ambience at 0.07 moves only about 0.12% per frame, so it fades far more
        // slowly.
        if (Player._mainPlayer._bufferingStatus)
        {
            if (_daytimeMusic)
                _daytimeMusic.volume = Mathf.Lerp(_daytimeMusic.volume, 0f, 0.85f * Time.deltaTime);
            if (_nightMusic)
                _nightMusic.volume = Mathf.Lerp(_nightMusic.volume, 0f, 0.85f * Time.deltaTime);
            if (_nullMusic)
                _nullMusic.volume = Mathf.Lerp(_nullMusic.volume, 0f, 0.85f * Time.deltaTime);

            if (_dayAmbience != null)
                for (int i = 0; i < _dayAmbience.Length; i++)
                    _dayAmbience[i].volume = Mathf.Lerp(_dayAmbience[i].volume, 0f, 0.07f * Time.deltaTime);
            if (_nightAmbience != null)
                for (int i = 0; i < _nightAmbience.Length; i++)
                    _nightAmbience[i].volume = Mathf.Lerp(_nightAmbience[i].volume, 0f, 0.07f * Time.deltaTime);

            _musicBeginBuffer = 0f;
            return;
        }

        // The buffer stops growing once music has started or the threshold is reached. It is reset
        // by buffering, by a host leaving the scene, and by OnWorldTimeChange.
        if (_musicBeginBuffer < _timeBeforeMusicStart && !_musicStarted)
            _musicBeginBuffer += Time.deltaTime;

        bool _isHost = isServer && isClient;
        bool _hostInScene = _isHost && Player._mainPlayer.gameObject.scene == this.gameObject.scene;

        // A host whose player is in another scene stops this instance's music outright rather than
        // fading it, and clears the start state so music starts over on return.
        if (!_hostInScene & _isHost)
        {
            _musicStarted = false;
            _musicBeginBuffer = 0f;

            if (_nullMusic)
                _nullMusic.Stop();
            if (_daytimeMusic)
                _daytimeMusic.Stop();
            if (_nightMusic)
                _nightMusic.Stop();
            return;
        }

        // When _nullMusic is assigned it starts first and sets _musicStarted in the same frame, so
        // the day and night Play calls below are never reached in such a scene.
        if (_musicBeginBuffer >= _timeBeforeMusicStart && _nullMusic && !_musicStarted)
        {
            _nullMusic.Play();
            _musicStarted = true;
        }

        // Without a start, the volumes set below have no audible effect; they only prepare each
        // source for when it plays.
        switch (_instanceWorldTime)
        {
            case WorldTime.DAY:
                if (_nightMusic)
                    _nightMusic.volume = Mathf.Lerp(_nightMusic.volume, 0f, 0.85f * Time.deltaTime);
                // Day music jumps straight to 0.75 while night music fades, so only one side of
                // the crossfade is gradual.
                if (_daytimeMusic)
                    _daytimeMusic.volume = 0.75f;

                if (_musicBeginBuffer >= _timeBeforeMusicStart && _daytimeMusic && !_musicStarted)
                {
                    _daytimeMusic.Play();
                    _musicStarted = true;
                }

                // Ambience lerps toward 0.65 at 0.07 per second. From silence, the first frame at
                // 60 fps gives about 0.00076, and roughly two thirds of the target is reached
                // after about 14 seconds.
                if (_dayAmbience != null)
                    for (int i = 0; i < _dayAmbience.Length; i++)
                        _dayAmbience[i].volume = Mathf.Lerp(_dayAmbience[i].volume, 0.65f, 0.07f * Time.deltaTime);
                if (_nightAmbience != null)
                    for (int i = 0; i < _nightAmbience.Length; i++)
                        _nightAmbience[i].volume = Mathf.Lerp(_nightAmbience[i].volume, 0f, 0.07f * Time.deltaTime);
                break;

            case WorldTime.NIGHT:
                // At night, day music fades at rate 1.5, faster than night music fades by day at
                // 0.85.
                if (_daytimeMusic)
                    _daytimeMusic.volume = Mathf.Lerp(_daytimeMusic.volume, 0f, 1.5f * Time.deltaTime);
                if (_nightMusic)
                    _nightMusic.volume = 0.75f;

                if (_musicBeginBuffer >= _timeBeforeMusicStart && _nightMusic && !_musicStarted)
                {
                    _nightMusic.Play();
                    _musicStarted = true;
                }

                if (_dayAmbience != null)
                    for (int i = 0; i < _dayAmbience.Length; i++)
                        _dayAmbience[i].volume = Mathf.Lerp(_dayAmbience[i].volume, 0f, 0.07f * Time.deltaTime);
                if (_nightAmbience != null)
                    for (int i = 0; i < _nightAmbience.Length; i++)
                        _nightAmbience[i].volume = Mathf.Lerp(_nightAmbience[i].volume, 0.65f, 0.07f * Time.deltaTime);
                break;
        }
    }

    /// <summary>
    /// Waits 0.8 seconds before copying GameWorldManager's smoothing rate, using the value current
    /// at the end of the wait. It then clears the guard so a later change can start a new wait.
    /// </summary>
    private IEnumerator Reset_DayNightSmoothing()
    {
        _resettingDayNightCycleSmoothing = true;
        yield return new WaitForSeconds(0.8f);
        _dayNightCycleSmooth = GameWorldManager._current._dayNightCycleSmooth;
        _resettingDayNightCycleSmoothing = false;
    }

    #endregion
    
    #region Visual Functions

    /// <summary>
    /// Built once per frame in Handle_VisualSettings and passed by ref, so each visual step sees
    /// the same host flags and visuals set.
    /// </summary>
    private struct VisualSettingsContext // Handle_VisualSettings
    {
        public bool _isHost;
        public MapInstance _mapInstance;
        public bool _hostInScene;
        public MapInstanceVisuals _runTimeVisuals;
    }
    /// <summary>
    /// Chooses this frame's visuals set and smoothing rate, packs the host state into a context and
    /// runs the visual steps. It runs for every loaded instance, so on a host the context decides
    /// which instance writes the global RenderSettings.
    /// </summary>
    [ClientCallback]
    private void Handle_VisualSettings()
    {
        if (!NetworkClient.active) return;
        
        if (GameWorldManager._current == null) return;
        if (CameraFunction._current == null) return;
        if (!Player._mainPlayer) return;

        VisualSettingsContext _context = default(VisualSettingsContext);
        _context._mapInstance = this;
        
        bool _isHost = isServer && isClient;
        bool _hostInScene = _isHost && Player._mainPlayer.gameObject.scene == this.gameObject.scene;
        MapInstanceVisuals _runTimeVisuals = new MapInstanceVisuals();
        
        if (!_useOverrideVisuals)
        {
            _runTimeVisuals = _mapVisuals;
            
            // A change in GameWorldManager's smoothing reaches this instance 0.8 seconds later,
            // while buffering copies it at once instead.
            if (_dayNightCycleSmooth != GameWorldManager._current._dayNightCycleSmooth && !_resettingDayNightCycleSmoothing) 
                StartCoroutine(Reset_DayNightSmoothing()); // Smooth day night cycle when adjusting values
            if (Player._mainPlayer._bufferingStatus)
                _dayNightCycleSmooth = GameWorldManager._current._dayNightCycleSmooth; // Snap visuals when buffering
        }
        else
        {
            _runTimeVisuals = _setOverrideVisuals;
            _dayNightCycleSmooth = 1.2f; // Unskippable
        }

        _context._isHost = _isHost;
        _context._hostInScene = _hostInScene;
        _context._runTimeVisuals = _runTimeVisuals;
        
        // Set_MainComponents runs first so the host's renderers and lights are switched before
        // colours change. Each later step returns early for a host whose player is elsewhere,
        // except the weather step, which stops its particles.
        Set_MainComponents(ref _context);
        Handle_EssentialScenaryVisuals(ref _context);
        Set_MapFog(ref _context);
        Set_AmbientLightning(ref _context);
        Handle_WeatherParticleVisuals(ref _context);
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position + Vector3.up * 1.5f, "_mapInstanceIco", false);
    }

    #region All Visual Functions
    private void Set_MainComponents(ref VisualSettingsContext _context)
    {
        #region Essential Components
        // On a client-only process, every frame sets this instance as InGameUI's instance. On the
        // host, only the instance holding the host player does.
        if (!_context._isHost) InGameUI._current._setInstance = this; // If not the host, set this map's visuals as main visuals
        else
        {
            if (_context._hostInScene)
            {
                InGameUI._current._setInstance = this;
            }
            // On the host, every instance toggles its skybox camera, lights, renderers and terrain
            // drawing, so only the scene holding the host player is drawn.
            _skyboxCamera.enabled = _context._hostInScene;

            foreach (Light _envLight in _environmentLights)
                _envLight.enabled = _context._hostInScene;
            for (int i = 0; i < _environmentRenders.Length; i++)
                _environmentRenders[i].enabled = _context._hostInScene;

            // The Terrain is looked up once from the terrain collider's object and then kept.
            if (!_terrainData)
                if (_terrainCollider)
                    _terrainData = _terrainCollider.GetComponent<Terrain>();

            if (_terrainData)
            {
                _terrainData.drawHeightmap = _context._hostInScene;
                _terrainData.drawTreesAndFoliage = _context._hostInScene;
            }
        }

        #endregion
    }
    /// <summary>
    /// Sets the daytime sky, light rotation and colour, fog and ambient colour outright, with no
    /// lerp. Used for interiors and while a load interaction is pending.
    /// </summary>
    private void Handle_DaytimeVisuals(ref VisualSettingsContext _context)
    {
        _skyboxCamera.backgroundColor = _context._runTimeVisuals._skySolidColor;
        _directionalLightObj.transform.rotation = Quaternion.Euler(_originDirectionalLightRotation);
        _directionalLightObj.color = _context._runTimeVisuals._directionalLightColor;
        
        if (_context._runTimeVisuals._shareFogWithSkyColor)
            RenderSettings.fogColor = _context._runTimeVisuals._skySolidColor;
        else
            RenderSettings.fogColor = _context._runTimeVisuals._fogColor;
        RenderSettings.ambientSkyColor = _context._runTimeVisuals._ambientColor;
    }
    /// <summary>
    /// Night counterpart of Handle_DaytimeVisuals. Fog always takes the night sky colour here,
    /// whatever _shareFogWithSkyColor says.
    /// </summary>
    private void Handle_NighttimeVisuals(ref VisualSettingsContext _context)
    {
        _skyboxCamera.backgroundColor = _context._runTimeVisuals._skySolidNightColor;
        _directionalLightObj.transform.rotation = Quaternion.Euler(_context._runTimeVisuals._directionalLightNightRotation);
        _directionalLightObj.color = _context._runTimeVisuals._directionalLightNightColor;
        
        RenderSettings.fogColor = _context._runTimeVisuals._skySolidNightColor;
        RenderSettings.ambientSkyColor = _context._runTimeVisuals._ambientNightColor;
    }
    /// <summary>
    /// Applies sky, light, fog and ambient colour for the current world time. Interiors always take
    /// the daytime set at once, and a pending load interaction snaps to the target. Otherwise every
    /// value lerps toward the target, and day or night particles are started or stopped.
    /// </summary>
    private void Handle_EssentialScenaryVisuals(ref VisualSettingsContext _context)
    {
        // The single & evaluates both sides but behaves like &&: it is true only on a host whose
        // player is in another scene.
        if (!_context._hostInScene & _context._isHost) return;
        
        if (_context._runTimeVisuals._isInteriorInstance)
        {
            Handle_DaytimeVisuals(ref _context);
            return;
        }
        // While LoadSceneManager's load interaction buffer is set, values snap to their targets;
        // once it clears, they lerp.
        if (LoadSceneManager._current._loadInteractionBuffer)
        {
            switch (_instanceWorldTime)
            {
                case WorldTime.DAY:

                    Handle_DaytimeVisuals(ref _context);
                    break;

                case WorldTime.NIGHT:

                    Handle_NighttimeVisuals(ref _context);
                    break;
            }

            // Weather audio is set straight to 0.45 only during the snap, so a map entered with
            // weather on starts its sound at once.
            if (_isWeatherEnabled)
                _weatherASrc.volume = 0.45f;
        }
        else
        {
            switch (_instanceWorldTime)
            {
                case WorldTime.DAY:
                    if (_dayTimeParticles != null)
                        for (int i = 0; i < _dayTimeParticles.Length; i++)
                        {
                            if (!_dayTimeParticles[i].isPlaying)
                                _dayTimeParticles[i].Play();
                        }
                    if (_nightTimeParticles != null)
                        for (int i = 0; i < _nightTimeParticles.Length; i++)
                        {
                            if (_nightTimeParticles[i].isPlaying)
                                _nightTimeParticles[i].Stop();
                        }

                    // With t = _dayNightCycleSmooth × deltaTime, a rate of 1.2 at 60 fps gives
                    // 0.02, so each frame closes about 2% of the remaining gap and the colour
                    // approaches its target gradually.
                    _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor,
                        _context._runTimeVisuals._skySolidColor, _dayNightCycleSmooth * Time.deltaTime);
                    _directionalLightObj.transform.rotation = Quaternion.Lerp(
                        _directionalLightObj.transform.rotation, Quaternion.Euler(_originDirectionalLightRotation),
                        _dayNightCycleSmooth * Time.deltaTime);
                    _directionalLightObj.color = Color.Lerp(_directionalLightObj.color,
                        _context._runTimeVisuals._directionalLightColor, _dayNightCycleSmooth * Time.deltaTime);
                    
                    if (_context._runTimeVisuals._shareFogWithSkyColor)
                        RenderSettings.fogColor =
                            Color.Lerp(RenderSettings.fogColor, _context._runTimeVisuals._skySolidColor,
                                _dayNightCycleSmooth * Time.deltaTime);
                    else
                        RenderSettings.fogColor =
                            Color.Lerp(RenderSettings.fogColor, _context._runTimeVisuals._fogColor,
                                _dayNightCycleSmooth * Time.deltaTime);
                    RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor,
                        _context._runTimeVisuals._ambientColor, _dayNightCycleSmooth * Time.deltaTime);
                    break;

                case WorldTime.NIGHT:
                    if (_dayTimeParticles != null)
                        for (int i = 0; i < _dayTimeParticles.Length; i++)
                        {
                            if (_dayTimeParticles[i].isPlaying)
                                _dayTimeParticles[i].Stop();
                        }

                    if (_nightTimeParticles != null)
                        for (int i = 0; i < _nightTimeParticles.Length; i++)
                        {
                            if (!_nightTimeParticles[i].isPlaying)
                                _nightTimeParticles[i].Play();
                        }

                    _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor,
                        _context._runTimeVisuals._skySolidNightColor, _dayNightCycleSmooth * Time.deltaTime);
                    _directionalLightObj.transform.rotation = Quaternion.Lerp(
                        _directionalLightObj.transform.rotation,
                        Quaternion.Euler(_context._runTimeVisuals._directionalLightNightRotation),
                        _dayNightCycleSmooth * Time.deltaTime);
                    _directionalLightObj.color = Color.Lerp(_directionalLightObj.color,
                        _context._runTimeVisuals._directionalLightNightColor, _dayNightCycleSmooth * Time.deltaTime);

                    // Without _shareFogWithSkyColor, night fog lerps to the same _fogColor used by
                    // day.
                    if (_context._runTimeVisuals._shareFogWithSkyColor)
                        RenderSettings.fogColor =
                            Color.Lerp(RenderSettings.fogColor, _context._runTimeVisuals._skySolidNightColor,
                                _dayNightCycleSmooth * Time.deltaTime);
                    else
                        RenderSettings.fogColor =
                            Color.Lerp(RenderSettings.fogColor, _context._runTimeVisuals._fogColor,
                                _dayNightCycleSmooth * Time.deltaTime);
                    RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor,
                        _context._runTimeVisuals._ambientNightColor, _dayNightCycleSmooth * Time.deltaTime);
                    break;
            }
        }
    }
    /// <summary>
    /// Returns before touching RenderSettings.fog when fog is disabled, so the global fog state set
    /// by an earlier instance stays in place.
    /// </summary>
    private void Set_MapFog(ref VisualSettingsContext _context)
    {
        if (!_context._runTimeVisuals._enableFog) return;
        if (!_context._hostInScene & _context._isHost) return;

        RenderSettings.fog = true;
        RenderSettings.fogMode = _context._runTimeVisuals._fogMode;
        // Global fog density comes from _skybox_fogDensity, while the skybox camera's own fog
        // component gets _mainCam_fogDensity.
        RenderSettings.fogDensity = _context._runTimeVisuals._skybox_fogDensity;
        
        if (_skyboxCamFogParams)
            _skyboxCamFogParams.fogDensity = _context._runTimeVisuals._mainCam_fogDensity;
    }
    /// <summary>
    /// Flat mode lights everything with the single ambientSkyColor that the day and night steps
    /// set, so their colour changes show directly.
    /// </summary>
    private void Set_AmbientLightning(ref VisualSettingsContext _context)
    {
        if (!_context._hostInScene & _context._isHost) return;
        
        #region Ambient Color

        RenderSettings.ambientMode = AmbientMode.Flat;

        #endregion
    }
    /// <summary>
    /// While _isWeatherEnabled is set, plays weather particles over the local player and fades
    /// weather audio in; otherwise it stops the particles and fades the audio out. On a host whose
    /// player is elsewhere, it only stops the particles and leaves the audio volume alone.
    /// </summary>
    private void Handle_WeatherParticleVisuals(ref VisualSettingsContext _context)
    {
        if (!_context._runTimeVisuals._weatherParticleSystem) return;
        
        if (!_context._hostInScene & _context._isHost) _context._runTimeVisuals._weatherParticleSystem.Stop();
        else
        {
            if (_isWeatherEnabled)
            {
                // This is mainly for optimization purposes; storing the player's pos in a value rather than subtracting every frame.
                Vector3 _playerPosition = Player._mainPlayer.gameObject.transform.position;
                // Only x and z follow the player; the emitter height is fixed at 320.5 world
                // units.
                _playerPosition.y = 320.5f;
                    
                // Play is called only when the system is not emitting, so it is not restarted
                // every frame.
                if (!_context._runTimeVisuals._weatherParticleSystem.isEmitting)
                {
                    _context._runTimeVisuals._weatherParticleSystem.Play();
                }
                
                _context._runTimeVisuals._weatherParticleSystem.gameObject.transform.position = _playerPosition;
                // Weather audio fades in at 0.075 per second and out at 0.3, so it dies away about
                // four times faster than it arrives.
                _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0.45f, 0.075f * Time.deltaTime);
            }
            else
            {
                _context._runTimeVisuals._weatherParticleSystem.Stop();
                _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0f, 0.3f * Time.deltaTime);
            }
        }
    }
    
    #endregion

    #endregion
}
