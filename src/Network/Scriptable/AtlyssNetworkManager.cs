/*
 * Runs the game's Mirror networking session. When a server starts it registers profile messages
 * and announces the host. Outside solo mode it also spawns a networked object that carries the
 * server name, connection limit and message of the day, and it removes that object again when the
 * server stops, after which sub-scenes are unloaded and the main menu is reset. Clients register
 * the spawnable prefabs when they start; when they stop, spawned objects are cleared and scene 1
 * is reloaded. Every frame the manager checks a Ctrl+F5 shortcut that leaves the Steam lobby and
 * ends the session. On a running server it also reads console keystrokes into a line buffer that
 * is passed to the host console, but only after a delayed setup step that follows Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using Steamworks;
using UnityEngine.SceneManagement;

/// <summary>
/// Prefab references used by the manager: Register_InstanceHandlers registers four of them with the
/// client, and OnStartServer also instantiates the server info prefab.
/// </summary>
[System.Serializable]
public class NetworkObjectLibrary
{
    public GameObject _networkItemObject;
    public GameObject _localItemObject;
    public GameObject _creepObject;
    public GameObject _partyObject;
    public GameObject _serverInfoObject;
}

[System.Serializable]
public class BannedClientParameter
{
    public string _characterNickname;
    public string _steamID;
    public string _address;
}

// Package that contains all the data important for the AtlyssNetworkManager proper behavior for all systems.
public class AtlyssNetworkManager : NetworkManager
{
    #region Data Fields
    
    /// <summary>
    /// Set in Awake, so whichever instance woke last is the one other code reaches here.
    /// </summary>
    public static AtlyssNetworkManager _current;
    /// <summary>
    /// Both of these are fetched with GetComponent in Awake, so those components have to sit on the
    /// same GameObject as this manager; OnStartServer and OnStopServer call into them directly.
    /// </summary>
    [HideInInspector] public MapInstancingManager _mapInstanceManager = null;
    [HideInInspector] public ProfileDataSender    _profileDataSender  = null;

    [Header("Network Object Registry")]
    public NetworkObjectLibrary _networkObjectLibrary;

    [Header("Server Information")]
    public string _serverName          = "ATLYSS Server";

    public string _serverPassword      = string.Empty;
    public string _sentPassword        = string.Empty;

    public string _serverMotd          = string.Empty;
    public AtlyssSteamLobbyTag _steamLobbyTag = AtlyssSteamLobbyTag.PVE_LOBBY;
    /// <summary>
    /// Holds the spawned info object so OnStopServer can destroy it and reset the reference; stays
    /// null in solo mode.
    /// </summary>
    private ServerInfoObject _cachedInfoObject = null;

    public List<BannedClientParameter> _bannedClientList = new List<BannedClientParameter>();

    /// <summary>
    /// _soloMode skips the status notifications, the info object and the lobby leaving on stop;
    /// _serverMode turns on the audio fade while a server runs with no local client;
    /// _steamworksMode gates every Steam lobby call.
    /// </summary>
    [Space]
    
    public bool _soloMode       = false;
    public bool _serverMode     = false;
    public bool _steamworksMode = false;

    #endregion
    #region Core

    public override void Awake()
    {
        base.Awake();

        _current            = this;

        _mapInstanceManager = GetComponent<MapInstancingManager>();
        _profileDataSender  = GetComponent<ProfileDataSender>();

        // Called by name 1.35 seconds later; until Clear_ConsoleInit runs and finds an active
        // server, _allowConsoleInput stays false and console keys are ignored.
        Invoke("Clear_ConsoleInit", 1.35f);
    }

    public override void Update()
    {
        base.Update();

        Handle_NetworkManagerControl();
        Console_GetInput();
    }

    private void Handle_NetworkManagerControl()
    {
        // Needs F5 pressed this frame while Left Control is held. A host (server active and local
        // client connected) is stopped with StopHost and a pure client with StopClient; in
        // Steamworks mode the lobby is left before either stop.
        if(Input.GetKeyDown(KeyCode.F5) && Input.GetKey(KeyCode.LeftControl))
        {
            if ((NetworkServer.active && NetworkClient.isConnected))
            {
                if(_steamworksMode)
                {
                    SteamMatchmaking.LeaveLobby((CSteamID)SteamLobby._current._currentLobbyID);
                }
                StopHost();
            }
            else if (NetworkClient.isConnected)
            {
                if(_steamworksMode)
                {
                    SteamMatchmaking.LeaveLobby((CSteamID)SteamLobby._current._currentLobbyID);
                }
                StopClient();
            }
        }

        // With no local client on a server-mode host, volume eases toward zero each frame: at 60
        // fps, 12.5 * deltaTime is about 0.21, so each frame removes roughly a fifth of what
        // remains. OnStopServer puts it back to 1.
        if(NetworkServer.active && !NetworkClient.active && _serverMode)
        {
            AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0f, 12.5f * Time.deltaTime);
        }
    }

    void Clear_ConsoleInit()
    {
        // Without an active server this returns early, so console input is never enabled.
        if(!(NetworkServer.active))
            return;

        System.Console.Clear();
        HostConsole._current.New_InitalizeServerMessage();

        _allowConsoleInput         = true;
    }

    #endregion
    #region Headless Console

    [Header("Headless Console")]
    private string _consoleInputBuffer = "";
    private bool _allowConsoleInput    = false;

    void ProcessInput()
        => HostConsole._current.Init_ServerMessage(_consoleInputBuffer);

    void Console_GetInput()
    {
        // KeyAvailable is checked first so that ReadKey below doesn't block the frame; at most one
        // key is consumed per Update.
        if(!(System.Console.KeyAvailable))
            return;

        if(!_allowConsoleInput)
            return;

        // Any key read while input is enabled silences audio at once.
        AudioListener.volume = 0f;

        System.ConsoleKeyInfo _keyInfo = System.Console.ReadKey();
        switch(_keyInfo.Key)
        {
            // DELETING
            case System.ConsoleKey.Backspace:
                if (_consoleInputBuffer.Length > 0)
                {
                    // "\b \b" steps back, overwrites the character with a space and steps back
                    // again, while the buffer drops its last character to match; on an empty
                    // buffer nothing happens.
                    System.Console.Write("\b \b"); // delete the character on the console
                    _consoleInputBuffer = _consoleInputBuffer.Substring(0, _consoleInputBuffer.Length - 1);
                }
                return;

            // COMPLETE INPUT
            case System.ConsoleKey.Enter:
                // Enter on an empty buffer does nothing. Otherwise the line is trimmed before it
                // is sent, so "  hello " reaches the host console as "hello", and the buffer
                // starts fresh.
                if (_consoleInputBuffer.Length > 0)
                {
                    System.Console.WriteLine();
                    _consoleInputBuffer = _consoleInputBuffer.Trim();
                    ProcessInput();
                    _consoleInputBuffer = "";
                }
                return;
        }

        // The class [ -~] covers ASCII space through tilde, so control keys and non-ASCII
        // characters are dropped; Backspace and Enter have already returned above.
        if (System.Text.RegularExpressions.Regex.IsMatch(_keyInfo.KeyChar.ToString(), @"[ -~]")) // Check if the entered character is a printable character
        {
            System.Console.Write(_keyInfo.KeyChar);
            _consoleInputBuffer += _keyInfo.KeyChar.ToString();
        }
    }

    #endregion
    #region Dedicated 
    
    public override void OnStartServer()
    {
        base.OnStartServer();

        _profileDataSender.Init_RegisterProfileMessage();

        HostConsole._current.New_InitalizeServerMessage();

        // Solo sessions skip both the announcement and the info object.
        if(!(_soloMode))
        {
            // Add Notification
            HostConsole._current.Init_NetworkStatusMessage($"{_serverName} successfully hosted!");
            
            // Create Info Object
            GameObject _infoObject         = Instantiate(_networkObjectLibrary._serverInfoObject);
            _infoObject.transform.position = Vector3.zero;
            _infoObject.transform.localScale = Vector3.one;

            ServerInfoObject _localSpawn   = _infoObject.GetComponent<ServerInfoObject>();
            // These values are set before NetworkServer.Spawn, so they are part of the spawn that
            // clients receive.
            _localSpawn.Network_serverName = _serverName;
            _localSpawn.Network_maxConnections = this.maxConnections;
            _localSpawn.Network_serverMOTD = _serverMotd;

            _cachedInfoObject           = _localSpawn;
            NetworkServer.Spawn(_infoObject);
        }

    }
    public override void OnStopServer()
    {
        base.OnStopServer();

        if(!(_soloMode))
        {
            HostConsole._current.Init_NetworkStatusMessage("Stopped hosting " + _serverName + ".");

            if(_steamworksMode)
            {
                SteamMatchmaking.LeaveLobby((CSteamID)SteamUser.GetSteamID());
            }

            if(_cachedInfoObject)
            {
                NetworkServer.Destroy(_cachedInfoObject.gameObject);
                _cachedInfoObject = null;
            }
        }

        // Runs in solo mode too. The fade is undone by setting volume to 1, and ClearHandlers also
        // removes the profile message handler that OnStartServer registered.
        _mapInstanceManager.Init_UnloadAllSubScenes();
        MainMenuManager._current.Reset_MainMenuConditions();

        AudioListener.volume = 1f;
        HostConsole._current.Clear_Log();
        NetworkServer.ClearHandlers();
    }

    #endregion
    #region Client

    public override void OnStartClient()
    {
        base.OnStartClient();

        // Registration happens at client start so that these prefabs can be spawned on this client
        // once the server sends them.
        Register_InstanceHandlers();
    }

    public override void OnStopClient()
    {
        base.OnStopClient();

        if(!(_soloMode))
        {
            HostConsole._current.Init_NetworkStatusMessage("Disconnected.");

            if(_steamworksMode)
            {
                SteamMatchmaking.LeaveLobby((CSteamID)SteamLobby._current._currentLobbyID);
            }
        }

        MainMenuManager._current.Reset_MainMenuConditions();

        // Spawners and client-side objects are wiped before scene index 1 loads.
        NetworkClient.ClearSpawners();
        NetworkClient.DestroyAllClientObjects();

        SceneManager.LoadScene(1);
    }

    #endregion
    #region Register

    /// <summary>
    /// _localItemObject is the only library prefab not registered here.
    /// </summary>
    void Register_InstanceHandlers()
    {
        NetworkObjectLibrary _lib = _networkObjectLibrary;

        NetworkClient.RegisterPrefab(_lib._networkItemObject);
        NetworkClient.RegisterPrefab(_lib._creepObject);
        NetworkClient.RegisterPrefab(_lib._partyObject);
        NetworkClient.RegisterPrefab(_lib._serverInfoObject);
    }

    #endregion
    #region Server System

    public override void OnServerConnect(NetworkConnectionToClient _conn)
    {
        base.OnServerConnect(_conn);
    }

    public override void OnServerDisconnect(NetworkConnectionToClient _conn)
    {
        base.OnServerDisconnect(_conn);

        // Removes the host console's peer entry keyed by this connection's id.
        HostConsole._current.Destroy_PeerListEntry(_conn.connectionId);
    }

    #endregion
}
