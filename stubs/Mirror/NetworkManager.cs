// Stand-in for Mirror's NetworkManager: starts/stops server, host and client in this process and calls the callbacks in Mirror's order.
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }

        public bool dontDestroyOnLoad = true;
        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public GameObject playerPrefab;
        // the game spawns its players itself (on its profile message), so its manager does not auto-create them
        public bool autoCreatePlayer = false;

        public bool isNetworkActive => NetworkServer.active || NetworkClient.active;
        bool _stoppingClient;

        #region Unity callbacks
        public virtual void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            if (dontDestroyOnLoad && transform.parent == null) DontDestroyOnLoad(gameObject);
            Transport.active = GetComponent<Transport>();
        }

        // a server build (headless) starts the server by itself
        public virtual void Start()
        {
            if (Application.isBatchMode) StartServer();
        }

        public virtual void Update() { }

        public virtual void LateUpdate() { NetworkServer.Update(); NetworkClient.Update(); }

        public virtual void OnDestroy()
        {
            if (singleton != this) return;
            NetworkClient.Shutdown();
            NetworkServer.ResetStatics();
            singleton = null;
        }
        #endregion

        #region Start / Stop
        public void StartServer()
        {
            if (NetworkServer.active) { Debug.LogWarning("Server already started."); return; }
            NetworkServer.Listen(maxConnections);
            OnStartServer();
            NetworkServer.SpawnObjects();
        }

        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active) { Debug.LogWarning("Server or Client already started."); return; }
            NetworkServer.Listen(maxConnections);
            OnStartServer();
            NetworkServer.SpawnObjects();
            NetworkClient.ConnectHost();
            OnStartHost();
            OnStartClient();
            NetworkServer.ActivateHostScene();
            OnServerConnect(NetworkServer.localConnection);
            OnClientConnect();
        }

        // Only this process's own server is reachable ("localhost" while it runs); any other address fails to connect.
        public void StartClient()
        {
            if (NetworkClient.active) { Debug.LogWarning("Client already started."); return; }
            string address = (networkAddress ?? "").Trim().ToLowerInvariant();
            if (NetworkServer.active && (address == "localhost" || address == "127.0.0.1" || address == "::1" || address == ""))
            {
                NetworkClient.ConnectHost();
                OnStartClient();
                NetworkServer.ActivateHostScene();
                OnServerConnect(NetworkServer.localConnection);
                OnClientConnect();
                return;
            }
            NetworkClient.ConnectRemote(networkAddress);
            OnStartClient();
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
        }

        public void StopClient()
        {
            if (!NetworkClient.active || _stoppingClient) return;
            _stoppingClient = true;
            try
            {
                if (NetworkServer.localConnection != null) NetworkServer.OnDisconnected(NetworkServer.localConnection);
                OnStopClient();
                NetworkClient.Shutdown();
            }
            finally { _stoppingClient = false; }
        }
        #endregion

        #region Callbacks (overridden by the game)
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            // The player is created at the prefab's own position in this stub, while Mirror's
            // OnServerAddPlayer places it at a start position when the manager has one.
            GameObject player = Instantiate(playerPrefab);
            player.name = $"{playerPrefab.name} [connId={conn.connectionId}]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        public virtual void OnClientConnect()
        {
            if (!NetworkClient.ready) NetworkClient.Ready();
            // Only the host's own connection gets a player here, through a direct call to
            // OnServerAddPlayer; Mirror's OnClientConnect sends an AddPlayer message, so any
            // client may get one.
            if (autoCreatePlayer && NetworkServer.localConnection != null && NetworkServer.localConnection.identity == null)
                OnServerAddPlayer(NetworkServer.localConnection);
        }

        public virtual void OnClientDisconnect() => StopClient();
        #endregion
    }
}
