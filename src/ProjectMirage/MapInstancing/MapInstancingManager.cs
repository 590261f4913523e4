using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

public class MapInstancingManager : MonoBehaviour
{
    public static MapInstancingManager _current;

    // Maps
    // ==============================================================================
    [Header("Maps / Instancing")]
    [Scene] public string _hubMap; // hub map
    public string _hubMainSpawnPointTag = "startPoint"; // main hub spawn reference
    public string _hubRespawnPointTag = "respawnPoint"; // hub respawn reference

    // Instances
    public List<MapInstance> _loadedInstances = new List<MapInstance>(); // all loaded instances

    // Instance Queue
    public List<string> _instanceQueue = new List<string>(); // instance queue

    // Start
    // ==============================================================================
    private void Awake()
    {
        _current = this;
    }

    // Update
    // ==============================================================================
    private void Update()
    {
        // server iterator
        Iterate_LoadedInstances();
    }
    
    // Instance Iterator
    // ==============================================================================
    [ServerCallback]
    private void Iterate_LoadedInstances()
    {
        // check if there are any instances loaded
        if (!NetworkServer.active) return;
        
        // Loop through instances
        for (int i = 0; i < _loadedInstances.Count; i ++)
        {
            // check if scene is unloaded
            if (_loadedInstances[i] == null)
            {
                // Remove from dataset
                _loadedInstances.RemoveAt(i);
            }
        }
    }

    // Server -- Scene Management
    // ==============================================================================
    // Load Scene
    [ServerCallback] public void Init_LoadSubScene(string _sceneName) { if (!NetworkServer.active) return; StartCoroutine(Server_LoadScene(_sceneName)); }
    // Load Scene
    [ServerCallback] private IEnumerator Server_LoadScene(string _sceneName)
    {
        // safety check
        if (!NetworkServer.active) yield break;

        // Load the map using Unity's SceneManager 
        AsyncOperation _aSync = SceneManager.LoadSceneAsync(_sceneName, new LoadSceneParameters { loadSceneMode = LoadSceneMode.Additive, localPhysicsMode = LocalPhysicsMode.Physics3D });
        yield return _aSync;
    }
    
    // =================
    // Unload Scene
    public void Init_UnloadSubScene(Scene _scene) { StartCoroutine(Server_UnloadSubScene(_scene)); }
    // =================
    // Unload All
    public void Init_UnloadAllSubScenes() { StartCoroutine(Server_UnloadAllSubScenes()); }
    // ================
    private IEnumerator Server_UnloadSubScene(Scene _scene)
    {
        // destroy map assets
        AsyncOperation _aSync = SceneManager.UnloadSceneAsync(_scene);
        
        while (!_aSync.isDone) {
            yield return null; }
    }
    // =================
    private IEnumerator Server_UnloadAllSubScenes()
    {
        // find loaded scene
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            if (_loadedInstances[i]._loadedScene.IsValid())
            {
                // Destroy active colliders
                _loadedInstances[i].Destroy_HostCameraColliders();
                // Unload scene
                yield return SceneManager.UnloadSceneAsync(_loadedInstances[i]._loadedScene);
            }
        }
        // clean up instance data
        _loadedInstances.Clear();

        // Unload Unused Assets
        yield return Resources.UnloadUnusedAssets();
    }

    // Server -- Find Instance
    // ==============================================================================
    // Server -- Find Instance
    private MapInstance Find_LoadedInstance(string _newScene, Player _p)
    {
        // loop through loaded instances
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            // check if maps are matching
            if (_loadedInstances[i]._loadedScene.path == _newScene)
            {
                // check if pattern instance
                if (_loadedInstances[i]._patternInstance)
                {
                    // check if party pattern
                    if (_loadedInstances[i]._patternInstance.Network_instanceParty)
                    {
                        // Make sure we are the right party
                        if (_p.Network_partyObject == _loadedInstances[i]._patternInstance.Network_instanceParty)
                        {
                            return _loadedInstances[i];
                        }
                    }
                    // Non Party instance
                    else
                    {
                        // Check if there is open space inside?
                        if (_loadedInstances[i]._peersInInstance.Count <= 0)
                        {
                            return _loadedInstances[i];
                        }
                    }
                }
                // Hub
                else
                {
                    return _loadedInstances[i];
                }
            }
        }
        // follow up failure
        return null;
    }

    // Server -- Send To Map
    // ==============================================================================
    // Send Characters To Map Scene
    [ServerCallback] public void Init_SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag, ZoneDifficulty _difficultyValue) { if (!NetworkServer.active) return; StartCoroutine(SendPeer_ToScene(_conn, _oldScene, _newScene, _spawnTag, _difficultyValue)); }
    // =============
    // Send Peer To Map
    [ServerCallback] public IEnumerator SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag, ZoneDifficulty _difficultyValue)
    {
        // safety check
        if (!NetworkServer.active) yield break;

        // get peer
        Player _p = _conn.identity.GetComponent<Player>();
        // values
        MapInstance _instance = null;

        // Set Loading Stage
        _p.Network_currentGameCondition = GameCondition.LOADING_GAME;

        // Check if host
        if (_p._isHostPlayer)
        {
            // Expect The Host To Leave -- Money Wait
            yield return new WaitForSeconds(1.5f);
        }

        // Wait a few seconds before doing anything
        yield return new WaitForSeconds(0.85f);

        // move gameobject to active scene so it is independent from subScene
        if (_p._isHostPlayer)
        {
            // Find our current instance - and destroy camera colliders
            for (int i = 0; i < _loadedInstances.Count; i++)
            {
                if (_loadedInstances[i]._loadedScene == _p.gameObject.scene)
                {
                    // Destroy the camera colliders
                    _loadedInstances[i].Destroy_HostCameraColliders();
                }
            }
        }

        SceneManager.MoveGameObjectToScene(_p.gameObject, SceneManager.GetActiveScene());

        // Load New Scene If Unloaded -- Next 5 -- This part is just in case someone joins and the scene is unloaded when they get there
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            // Check if this is the same scene
            bool _isSameScene = _loadedInstances[i]._loadedScene.path == _newScene;
            // check if pattern instance
            if (_isSameScene && _loadedInstances[i]._patternInstance && _loadedInstances[i]._patternInstance.gameObject.scene.path == _newScene)
            {
                // Check if same party and already found a map
                if (_loadedInstances[i]._patternInstance.Network_instanceParty && _p.Network_partyObject == _loadedInstances[i]._patternInstance.Network_instanceParty) break;
                // Queue the instance so we cant make more than one
                _instanceQueue.Add(_newScene);
                // Load New Map Since The Instance Doesn't Exsist Or Is Full
                yield return Server_LoadScene(_newScene);
                // Done
                break;
            }
            // follow up -- are we the last instance in the group and is the scene unloaded?
            if (_isSameScene) break;
            if (i >= _loadedInstances.Count - 1 && !_instanceQueue.Contains(_newScene))
            {
                // Queue the instance so we cant make more than one
                _instanceQueue.Add(_newScene);
                // Load New Map Since The Instance Doesn't Exsist Or Is Full
                yield return Server_LoadScene(_newScene);
                break;
            }
        }
        yield return new WaitForSeconds(0.65f);

        // Find Instance In Loaded Instances
        while (_instance == null)
        {
            // Find
            _instance = Find_LoadedInstance(_newScene, _p);
            // Check
            yield return new WaitForSeconds(0.25f);
        }

        // Move player to scene
        SceneManager.MoveGameObjectToScene(_p.gameObject, _instance._loadedScene);
        // Set player as last sibling in hierarchy so the host always uses the last spawned scene in the hierarchy
        _p.gameObject.transform.SetAsLastSibling();

        // Add Player To Instance
        _instance._peersInInstance.Add(_p.netIdentity);
        // Send Our Peer To Join This Instance -- Handles Pet Spawning
        _instance.Server_BroadcastPeerOnEnter(PeerEnterType.ENTER, _p);

        // Set Party Instance Status
        if (_p.Network_partyObject)
        {
            // Check if leader
            if (_p.Network_partyObject.Network_partyLeaderPlayer == _p)
            {
                // Set Status
                _p.Network_partyObject.Network_inPatternInstance = (_instance._patternInstance) ? true : false;
            }
        }

        // Set Instance Loaded If Pattern
        if (_instance._patternInstance)
        {
            // Get Reference
            PatternInstanceManager _instanceManager = _instance._patternInstance;
            // Check if party instance
            if (_p.Network_partyObject)
            {
                // set difficulty by party (should be party leader all other members will have the same difficulty if this doesn't belong to leader)
                if (_p.Network_partyObject.Network_partyLeaderPlayer == _p)
                {
                    // apply decision
                    _instanceManager.Network_setDungeonDifficulty = _difficultyValue;
                    // apply host
                    _instanceManager.Network_instanceParty = _p.Network_partyObject;
                }
            }
            else
            {
                // apply decision
                _instanceManager.Network_setDungeonDifficulty = _difficultyValue;
            }
            
            // check pattern
            if (!_instanceManager._setInstancePattern._patternContainerObject)
            {
                // create list
                List<int> _myList = new List<int>();
                // Loop through every pattern
                for (int i = 0; i < _instanceManager._instancePatterns.Length; i ++)
                {
                    // ignore last pattern instance
                    if (_p._lastPatternIndex == i) continue;
                    // add pattern index to list
                    _myList.Add(i);
                }
                // Select Random Pattern
                _instanceManager.Network_instancePatternID = _myList[UnityEngine.Random.Range(0, _myList.Count)];
                // Sync Last Pattern
                _p._lastPatternIndex = _instanceManager._instancePatternID; // Will send to player class via Sync Var
                // Clean Up Last
                _myList = null;
            }
        }
        else
        {
            // Send To Spawn Point Enter
            _instance.SendPeer_ToSpawnPoint(_p.gameObject, _spawnTag);
        }

        // Set Zone Type
        _p.Network_playerZoneType = _instance._zoneType;
        
        // if new zone -- or hub -- heal up
        if (_instance._zoneType == ZoneType.Safe || _instance._zoneType == ZoneType.Dungeon)
        {
            // Heal
            _p._statusEntity.Replenish_All();
        }

        // Client load new scene
        _conn.Send(new SceneMessage { sceneName = _newScene, sceneOperation = SceneOperation.LoadAdditive });

        // Wait for task to complete :)
        while (!_conn.isReady) { yield return null; }

        // Wait a second after client is ready before sending enemy sync object message - to prevent mid sync update errors
        yield return new WaitForSeconds(1.25f);

        // Sync Objects To Client
        _instance.Send_ObjectSyncUpdateMessage(_conn);

        // Unspawn Last Scene Instances
        if (_oldScene != string.Empty)
        {
            // Let client know to unload the scene
            _conn.Send(new SceneMessage { sceneName = _oldScene, sceneOperation = SceneOperation.UnloadAdditive });
        }

        // Await new scene
        yield return new WaitForSeconds(0.85f);

        // Send Player To Generated Pattern?
        if (_instance._patternInstance)
        {
            // Await check
            while (_instance._patternInstance._generatingPattern)
            {
                // await...
                yield return null;
            }
            // send to spawn point
            _instance.SendPeer_ToSpawnPoint(_p.gameObject, _instance._patternInstance._instancePatterns[_instance._patternInstance._instancePatternID]._setSpawnPoint._spawnPointTag);
            // await
            yield return new WaitForSeconds(2.5f);
        }

        // spawn mini-map overlay camera
        if (Player._mainPlayer)
        {
            if (_p == Player._mainPlayer && Player._mainPlayer._isHostPlayer)
            {
                _instance.Spawn_HostCameraColliders();
            }
        }
        
        // set as cached and ready
        _p._cachedSpawnPointTag = _spawnTag;
        _p.Network_currentGameCondition = GameCondition.IN_GAME;
        _p.Network_currentPlayerCondition = PlayerCondition.ACTIVE;

        // Remove from instance queue
        if (_instanceQueue.Contains(_newScene))
        {
            // remove 
            _instanceQueue.Remove(_newScene);
        }
    }
}
