// Stand-in for Mirror's NetworkServer, NetworkClient and connections: everything in one process (host mode), no transport.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        /// <summary>
        /// A fixed address in this stub, where Mirror reports the address the transport gives for
        /// the connection.
        /// </summary>
        public virtual string address => "localhost";
        protected NetworkConnection(int connectionId) { this.connectionId = connectionId; }
        /// <summary>
        /// The channel is ignored and the message is handed over at once in this process; Mirror
        /// serializes it into a batch and sends it through the transport on that channel.
        /// </summary>
        public void Send<T>(T message, int channelId = 0) => Deliver(message, true);
        internal abstract void Deliver<T>(T message, bool invokeHandlers);
        public abstract void Disconnect();
    }

    // The server's side of a client. Every client is in this process: what is sent to it runs the client handlers here.
    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }
        internal override void Deliver<T>(T message, bool invokeHandlers) => NetworkClient.Handle(this, message, invokeHandlers);
        // as with Telepathy, the server sees the disconnect (OnServerDisconnect) on the transport's next update
        public override void Disconnect() => NetworkServer.QueueDisconnect(this);
        // Extra (not Mirror API): as if this connection's client sent the message to the server.
        public void SendToServer<T>(T message) => NetworkServer.Handle(this, message);
    }

    // The client's side of its server connection (NetworkClient.connection).
    public class NetworkConnectionToServer : NetworkConnection
    {
        public NetworkConnectionToServer() : base(0) { }
        internal override void Deliver<T>(T message, bool invokeHandlers)
        {
            if (NetworkClient.isConnected && NetworkServer.localConnection != null) NetworkServer.Handle(NetworkServer.localConnection, message);
        }
        public override void Disconnect() => NetworkClient.Disconnect();
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static bool dontListen;
        public static int maxConnections;
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static NetworkConnectionToClient localConnection { get; internal set; }
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkIdentity.spawned;
        static readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();
        static int _nextConnectionId = 1;
        static ulong _nextSceneId = 1;

        internal static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            active = true;
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        // scene objects of a scene the server loads are spawned (as at server start)
        static void OnSceneLoaded(Scene scene, LoadSceneMode mode) { if (active) SpawnObjects(); }

        /// <summary>
        /// requireAuthentication is ignored here, so unauthenticated connections reach the handler;
        /// Mirror refuses such messages when it is true.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler, bool requireAuthentication = true) => _handlers[typeof(T)] = handler;
        public static void ClearHandlers() => _handlers.Clear();

        internal static void Handle<T>(NetworkConnectionToClient conn, T message)
        {
            if (!active || conn == null || !connections.ContainsKey(conn.connectionId)) return;
            if (_handlers.TryGetValue(typeof(T), out Delegate d)) ((Action<NetworkConnectionToClient, T>)d)(conn, message);
            else Debug.LogWarning($"NetworkServer: no handler for {typeof(T)}");
        }

        // The process has one client world: the message runs the client handlers once; each connection still takes its SceneMessage.
        public static void SendToAll<T>(T message, int channelId = 0, bool sendToReadyOnly = false)
        {
            bool first = true;
            foreach (var conn in connections.Values.OrderBy(c => c.connectionId).ToList())
            {
                if (sendToReadyOnly && !conn.isReady) continue;
                conn.Deliver(message, first);
                first = false;
            }
        }

        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            if (!active) { Debug.LogError("SpawnObject for " + (obj ? obj.name : "null") + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogError("SpawnObject " + (obj ? obj.name : "null") + " has no NetworkIdentity. Please add a NetworkIdentity to " + (obj ? obj.name : "null")); return; }
            if (identity.netId != 0 && spawned.ContainsKey(identity.netId)) return;
            identity.AssignNetId();
            if (ownerConnection != null) identity.connectionToClient = ownerConnection;
            if (ownerConnection != null && ownerConnection == localConnection && NetworkClient.active) identity.isOwned = true;
            identity.StartServer();
            if (NetworkClient.active && NetworkClient.isConnected && localConnection != null) NetworkClient._spawning.Add(identity); // the host client takes it in its next early update
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity != null && identity.netId != 0) identity.Unspawn();
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            UnSpawn(obj);
            UnityEngine.Object.Destroy(obj);
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogWarning("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            if (conn.identity != null) { Debug.Log("AddPlayer: player object already exists"); return false; }
            conn.identity = identity;
            identity.connectionToClient = conn;
            if (conn == localConnection && NetworkClient.active)
            {
                identity.isLocalPlayer = true;
                identity.isOwned = true;
                NetworkClient.localPlayer = identity;
            }
            SetClientReady(conn);
            if (identity.netId == 0) Spawn(player, conn);
            else if (identity.isClient) identity.StartClient();
            return true;
        }

        public static void SetClientReady(NetworkConnectionToClient conn) { if (conn != null) conn.isReady = true; }

        // Extra (not Mirror API): one more in-process client connection (a second player on this host).
        public static NetworkConnectionToClient AddLocalConnection()
        {
            if (!active) { Debug.LogError("AddLocalConnection: server is not active."); return null; }
            if (dontListen) { Debug.LogError("AddLocalConnection: the server does not listen (dontListen, single player)."); return null; }
            if (connections.Count >= maxConnections) { Debug.LogWarning("Server full, kicked client " + _nextConnectionId); return null; }
            var conn = new NetworkConnectionToClient(_nextConnectionId++);
            connections[conn.connectionId] = conn;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerConnect(conn);
            conn.isReady = true; // its client readies at once, as OnClientConnect does
            return conn;
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (var identity in spawned.Values.Where(i => i != null && i.connectionToClient == conn && i != conn.identity).ToList())
                Destroy(identity.gameObject);
            if (conn.identity != null) Destroy(conn.identity.gameObject);
            conn.identity = null;
        }

        static readonly List<NetworkConnectionToClient> _disconnecting = new List<NetworkConnectionToClient>();
        internal static void QueueDisconnect(NetworkConnectionToClient conn)
        {
            conn.isReady = false;
            if (!_disconnecting.Contains(conn)) _disconnecting.Add(conn);
        }

        // called each frame by the NetworkManager: the transport's disconnect events
        internal static void Update()
        {
            if (_disconnecting.Count == 0) return;
            var batch = _disconnecting.ToArray();
            _disconnecting.Clear();
            foreach (var conn in batch) OnDisconnected(conn);
        }

        internal static void OnDisconnected(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn.connectionId)) return;
            conn.isReady = false;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerDisconnect(conn);
            else DestroyPlayerForConnection(conn);
            if (conn == localConnection)
            {
                localConnection = null;
                NetworkClient.OnHostConnectionLost();
            }
        }

        internal static void AddHostConnection()
        {
            localConnection = new NetworkConnectionToClient(0);
            connections[0] = localConnection;
        }

        // spawns the scene's NetworkIdentities that are not spawned yet
        public static void SpawnObjects()
        {
            if (!active) return;
            foreach (var identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (identity == null || identity.netId != 0) continue;
                Spawn(identity.gameObject);
                // Scene ids are numbered here in the order the objects are spawned; Mirror gives
                // each scene object its sceneId in the editor and saves it in the scene.
                identity.sceneId = _nextSceneId++;
            }
        }

        // host client: objects spawned before it connected start on the client now
        internal static void ActivateHostScene()
        {
            foreach (var identity in spawned.Values.ToList()) if (identity != null) identity.StartClient();
        }

        public static void Shutdown()
        {
            foreach (var identity in spawned.Values.ToList())
            {
                if (identity == null) continue;
                bool sceneObject = identity.sceneId != 0;
                identity.Unspawn();
                // scene objects stay (unspawned) so that a restarted server spawns them again
                if (!sceneObject) UnityEngine.Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            connections.Clear();
            _disconnecting.Clear();
            localConnection = null;
            active = false;
            dontListen = false;
        }

        internal static void ResetStatics() { Shutdown(); _handlers.Clear(); _nextConnectionId = 1; } // a new game numbers its connections from 1
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool isConnected { get; internal set; }
        public static bool isConnecting { get; internal set; }
        public static bool ready { get; internal set; }
        public static NetworkConnection connection { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        internal static readonly List<GameObject> prefabs = new List<GameObject>();
        static readonly Dictionary<Type, Delegate> _handlers = new Dictionary<Type, Delegate>();
        static readonly List<(AsyncOperation op, NetworkConnectionToClient conn)> _loading = new List<(AsyncOperation, NetworkConnectionToClient)>();
        static int _failConnectFrames;
        internal static readonly List<NetworkIdentity> _spawning = new List<NetworkIdentity>();
        static NetworkClient() { StandIn.EarlyUpdate += EarlyUpdate; }

        // Mirror's NetworkEarlyUpdate, before any Update: the host client handles the spawns the server queued for it
        static void EarlyUpdate()
        {
            var batch = _spawning.ToArray();
            _spawning.Clear();
            foreach (var identity in batch) if (active && identity != null && identity.netId != 0) identity.StartClient();
        }

        public static void RegisterPrefab(GameObject prefab)
        {
            if (prefab == null) { Debug.LogError("Could not register prefab because it was null"); return; }
            if (!prefabs.Contains(prefab)) prefabs.Add(prefab);
        }
        public static void ClearSpawners() => prefabs.Clear();
        /// <summary>
        /// A second registration for a type silently replaces the handler in this stub; Mirror
        /// replaces it too but logs a warning that points to ReplaceHandler. requireAuthentication
        /// is ignored here.
        /// </summary>
        public static void RegisterHandler<T>(Action<T> handler, bool requireAuthentication = true) => _handlers[typeof(T)] = handler;
        public static void ReplaceHandler<T>(Action<T> handler, bool requireAuthentication = true) => _handlers[typeof(T)] = handler;
        public static void Send<T>(T message, int channelId = 0) => connection?.Send(message, channelId);

        internal static void Handle<T>(NetworkConnectionToClient conn, T message, bool invokeHandlers)
        {
            if (message is SceneMessage scene) { OnSceneMessage(conn, scene); return; }
            if (invokeHandlers && _handlers.TryGetValue(typeof(T), out Delegate d)) ((Action<T>)d)(message);
        }

        // As Mirror's client: load/unload the scene additively, then be ready. Scenes the server
        // (this same process) already has loaded are not loaded twice, nor unloaded under it.
        static void OnSceneMessage(NetworkConnectionToClient conn, SceneMessage msg)
        {
            if (msg.customHandling || string.IsNullOrEmpty(msg.sceneName)) { conn.isReady = true; return; }
            bool loaded = IsSceneLoaded(msg.sceneName);
            switch (msg.sceneOperation)
            {
                case SceneOperation.LoadAdditive:
                    if (loaded) { conn.isReady = true; break; }
                    conn.isReady = false;
                    _loading.Add((SceneManager.LoadSceneAsync(msg.sceneName, LoadSceneMode.Additive), conn));
                    break;
                case SceneOperation.UnloadAdditive:
                    if (loaded && !NetworkServer.active) SceneManager.UnloadSceneAsync(msg.sceneName);
                    conn.isReady = true;
                    break;
                default:
                    if (!NetworkServer.active) SceneManager.LoadScene(msg.sceneName);
                    conn.isReady = true;
                    break;
            }
        }

        static bool IsSceneLoaded(string sceneName)
        {
            string shortName = Path.GetFileNameWithoutExtension(sceneName);
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene s = SceneManager.GetSceneAt(i);
                if (s.IsValid() && (s.name == sceneName || s.path == sceneName || s.name == shortName)) return true;
            }
            return false;
        }

        // called each frame by the NetworkManager
        internal static void Update()
        {
            for (int i = _loading.Count - 1; i >= 0; i--)
                if (_loading[i].op == null || _loading[i].op.isDone) { _loading[i].conn.isReady = true; _loading.RemoveAt(i); }
            if (isConnecting && --_failConnectFrames <= 0)
            {
                // no server at that address
                isConnecting = false;
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnect();
                else Shutdown();
            }
        }

        internal static void ConnectHost()
        {
            active = true; isConnected = true; isConnecting = false;
            connection = new NetworkConnectionToServer();
            NetworkServer.AddHostConnection();
        }

        internal static void ConnectRemote(string address)
        {
            active = true; isConnected = false; isConnecting = true;
            connection = new NetworkConnectionToServer();
            // The address is never contacted in this stub: with three frames, the attempt fails on
            // the third NetworkClient.Update, where Mirror hands the address to the transport and
            // connects if a server answers.
            _failConnectFrames = 3;
        }

        public static bool Ready()
        {
            if (ready || connection == null) return false;
            ready = true;
            // The server-side ready flag is set directly in this stub, and only the host
            // connection's, whereas Mirror sends a ReadyMessage that the server handles for that
            // client's connection.
            NetworkServer.SetClientReady(NetworkServer.localConnection);
            return true;
        }

        public static void Disconnect()
        {
            if (!active) return;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnect();
            else Shutdown();
        }

        internal static void OnHostConnectionLost()
        {
            if (!active) return;
            isConnected = false;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnClientDisconnect();
        }

        public static void DestroyAllClientObjects()
        {
            foreach (var identity in NetworkIdentity.spawned.Values.ToList())
            {
                if (identity == null) continue;
                identity.StopClientSide();
                if (identity.sceneId == 0) UnityEngine.Object.Destroy(identity.gameObject);
            }
            localPlayer = null;
        }

        internal static void Shutdown()
        {
            foreach (var identity in NetworkIdentity.spawned.Values.ToList()) if (identity != null) identity.StopClientSide();
            active = isConnected = isConnecting = ready = false;
            connection = null;
            localPlayer = null;
            _handlers.Clear();
            _loading.Clear();
            _spawning.Clear();
        }
    }
}
