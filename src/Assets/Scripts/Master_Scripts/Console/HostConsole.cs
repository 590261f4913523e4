/*
 * Runs a single persistent host console for a networked game. Each frame Update reads the network
 * manager, fades a status banner, and shows the console only to a hosting player. For that player
 * it also updates the button states, prunes stale instance entries, handles the open and close
 * keys, and refreshes the server info labels. Typed input goes from Send_ServerMessage to
 * Init_ServerMessage, which either passes a slash command to ConsoleCommandManager or broadcasts a
 * ServerMessage to all clients. Both paths log through New_LogMessage, which timestamps each line.
 * The peer and instance lists hold spawned UI rows made by the public Create_ methods and cleared
 * on server disconnect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using Mirror;


public class HostConsole : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; any later instance destroys itself.
    /// </summary>
    public static HostConsole _current;
    private ConsoleCommandManager _cmdManager;
    private AtlyssNetworkManager _nM;

    [Header("Host Console")]
    [SerializeField] private MenuElement _hostConsoleElement = null;
    [SerializeField] private Camera _hostConsoleCamera = null;
    public bool _isOpen = false;
    public bool _focusedInInput = false;

    [Header("Network Status Message")]
    [SerializeField] private CanvasGroup _networkStatusGroup = null;
    [SerializeField] private Text _networkStatusMessage = null;
    [SerializeField] private float _networkStatusTimer = 3.5f;
    private float _currentNetworkStatusTimer = 0f;

    [Header("Console Log")]
    [SerializeField] private Text _consoleTextField = null;
    [SerializeField] private InputField _consoleInputField = null;
    [SerializeField] private ScrollRect _consoleLogContent = null;
    [SerializeField] private Button _consoleClearFieldButton = null;
    [SerializeField] private Button _consoleAuditSaveButton = null;
    [SerializeField] private UnityEngine.UI.Text _serverNameText = null;
    [SerializeField] private UnityEngine.UI.Text _serverPasswordText = null;
    [SerializeField] private UnityEngine.UI.Text _serverPortText = null;
    [SerializeField] private UnityEngine.UI.Text _serverConnectionsText = null;
    private string _dataPath = string.Empty;

    [SerializeField] private Transform _peerListContent = null;
    [SerializeField] private Transform _instanceListContent = null;
    [Header("Data Entry Lists")]
    [SerializeField] private GameObject _peerListDataEntryPrefab = null;
    [SerializeField] private GameObject _instanceListDataEntryPrefab = null;
    
    // Game lists
    public List<HC_PeerListEntry> _peerListEntries = new List<HC_PeerListEntry>();
    public List<HC_InstanceListEntry> _instanceListEntries = new List<HC_InstanceListEntry>();

    

    /// <summary>
    /// Only the first instance keeps itself across scene loads; duplicates return before _dataPath
    /// and _cmdManager are set.
    /// </summary>
    private void Awake()
    {
        if (_current == null)
        {
            _current = this;
            DontDestroyOnLoad(gameObject);
        }

        else
        {
            Destroy(gameObject);
            return;
        }

        // Ends with a slash because Save_AuditFile appends the file name directly.
        _dataPath = Application.dataPath + "/AuditLogs/";
        _cmdManager = GetComponent<ConsoleCommandManager>();
    }

    /// <summary>
    /// With a vertical scrollbar's default bottom-to-top direction, a value of 0 is the bottom.
    /// </summary>
    private void ScrollToBottom() => _consoleLogContent.verticalScrollbar.value = 0;
    
    
    private void Update()
    {
        // Fetched every frame, and nothing below runs until it exists, so the handlers can rely on
        // _nM.
        _nM = AtlyssNetworkManager._current;
        if (!_nM)
        {
            return;
        }

        // While the timer is positive the banner stays fully opaque. Afterwards alpha moves toward
        // 0 by 12.5 × deltaTime of what remains, so at 60 fps about 21% fades each frame.
        if(_currentNetworkStatusTimer > 0f)
        {
            _networkStatusGroup.alpha = 1f;
            _currentNetworkStatusTimer -= Time.deltaTime;
        }

        else
        {
            _currentNetworkStatusTimer = 0f;
            _networkStatusGroup.alpha = Mathf.Lerp(_networkStatusGroup.alpha, 0f, 12.5f * Time.deltaTime);
        }

        _hostConsoleCamera.enabled = MainMenuManager._current._mainMenuCondition == MainMenuCondition.ServerMenu;

        // The host needs an active client, no solo mode, and a main player flagged as host;
        // otherwise the console is hidden and the rest of Update is skipped.
        bool _isHostPlayer = (NetworkClient.active && !_nM._soloMode && Player._mainPlayer && Player._mainPlayer._isHostPlayer);
        _hostConsoleElement.gameObject.SetActive(_isHostPlayer);

        if (!_isHostPlayer)
            return;

        _consoleClearFieldButton.interactable = !string.IsNullOrWhiteSpace(_consoleTextField.text);
        _consoleAuditSaveButton.interactable = !string.IsNullOrWhiteSpace(_consoleTextField.text);

        Iterate_DataListEntries();
        Handle_HostConsoleControl();
        Handle_ServerInfo();

        // Read after Handle_HostConsoleControl so it includes this frame's toggle; that method
        // itself used the previous frame's value.
        _isOpen = _hostConsoleElement.isEnabled;
        _focusedInInput = _consoleInputField.isFocused && _isOpen;

        // At 500 characters the whole log is cleared rather than trimmed.
        if (_consoleTextField.text.Length >= 500)
            _consoleTextField.text = string.Empty;
    }

    #region // Wack Functions
    /// <summary>
    /// Restarts the countdown (3.5 s by default); Update handles the display and fade.
    /// </summary>
    public void Init_NetworkStatusMessage(string _msg)
    {
        _networkStatusMessage.text = _msg;
        _currentNetworkStatusTimer = _networkStatusTimer;
    }

    private void Handle_HostConsoleControl()
    {
        // In solo mode the console state is left untouched.
        if (AtlyssNetworkManager._current._soloMode)
        {
            return;
        }

        _consoleInputField.interactable = _isOpen;

        // With no server running, the console is forced closed and the log cleared every frame.
        if (!NetworkServer.active)
        {
            _hostConsoleElement.isEnabled = false;
            _consoleTextField.text = string.Empty;

            return;
        }

        // While open, Return focuses the input field; while closed, unsent input is discarded.
        if (_isOpen)
        {
            if (Input.GetKeyDown(KeyCode.Return))
            {
                if (!_consoleInputField.isFocused)
                    _consoleInputField.ActivateInputField();
   
            }
        }

        else
        {
            _consoleInputField.text = string.Empty;
        }

        // In server mode the console is kept open and the backquote toggle is never reached.
        if (_nM._serverMode)
        {
            _hostConsoleElement.isEnabled = true;
            return;
        }

        if (Input.GetKeyDown(KeyCode.BackQuote))
            _hostConsoleElement.isEnabled = !_hostConsoleElement.isEnabled;


        // A closed console resets to the bottom so it reopens on the latest lines.
        if (!_hostConsoleElement.isEnabled)
        {
            _consoleLogContent.verticalScrollbar.value = 0f;
        }
    }

    private void Handle_ServerInfo()
    {
        _serverNameText.text = _nM._serverName ?? "";

        if (!string.IsNullOrWhiteSpace(_nM._serverPassword))
            _serverPasswordText.text = "Password: " + _nM._serverPassword;

        else _serverPasswordText.text = "No password";


        // Steam lobbies have no port to show; otherwise the port is read from the
        // TelepathyTransport on the manager's object.
        if (AtlyssNetworkManager._current._steamworksMode) _serverPortText.text = "Steamworks Lobby";

        else _serverPortText.text = string.Format("Port: {0} (TCP)", _nM.GetComponent<TelepathyTransport>().port);

        _serverConnectionsText.text = string.Format("Connections: {0} / {1}", NetworkServer.connections.Count, NetworkServer.maxConnections);
    }

    /// <summary>
    /// Lists are cleared first. A connected local client means host mode, so StopHost is used;
    /// otherwise only the server is stopped.
    /// </summary>
    public void Init_ServerDisconnect()
    {
        if (!NetworkServer.active) return;

        Clear_DataEntryLists();

        if (NetworkClient.isConnected)
            _nM.StopHost();

        else _nM.StopServer();
    }

    public void Clear_Log() => _consoleTextField.text = string.Empty;
    #endregion

    public void New_InitalizeServerMessage()
    {
        if (AtlyssNetworkManager._current._steamworksMode)
        {
            New_LogMessage("Steam Lobby (" + _nM._serverName + ") Initialized...");
        }

        New_LogMessage("Type '/help' for listing of console commands.");
    }

    public void New_LogMessage(string _message)
    {
        // Auto-scroll happens only when the view is within 0.15 of the bottom, so a user reading
        // older lines is not pulled down.
        bool _isScrolling = _consoleLogContent.verticalScrollbar.value <= 0.15f;
        // Not zero-padded: 9:05 is written as "[9:5] ".
        string _time = string.Format("[{0}:{1}] ", DateTime.Now.Hour, DateTime.Now.Minute);

        _consoleTextField.text += _time + _message + "\n";

        // The same line is also written to standard output in yellow, then the color is reset.
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("{0}", _time + _message + "\n");
        Console.ResetColor();

        if (_isScrolling)
        {
            // Cancelling the pending call means a burst of messages produces one scroll, 0.085 s
            // after the last.
            if (IsInvoking("ScrollToBottom"))
                CancelInvoke("ScrollToBottom");

            Invoke("ScrollToBottom", 0.085f); // Late invoke on the fact we need to update the ScrollRect canvas.
        }
    }

    public void Save_AuditFile()
    {
        if (string.IsNullOrWhiteSpace(_consoleTextField.text)) 
            return;

        if (!Directory.Exists(_dataPath))
            Directory.CreateDirectory(_dataPath);

        // Named only down to the minute, so a second save in the same minute overwrites the first
        // file.
        string _fileName = string.Format("AuditLog_[{0}-{1}-{2}-{3}].rtf", DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute);
        File.WriteAllText(_dataPath + _fileName, _consoleTextField.text);

        New_LogMessage("Audit log saved. (" + _fileName + ").");
    }

    public void Send_ServerMessage(string _message)
    {
        // Does nothing unless Return was pressed this frame.
        if (!Input.GetKeyDown(KeyCode.Return)) return;

        if (string.IsNullOrWhiteSpace(_message)) 
            return;

        EventSystem.current.SetSelectedGameObject(null);

        // Text with angle brackets becomes empty, so Init_ServerMessage sends nothing, though the
        // input is still cleared below.
        if (_message.Contains('<') || _message.Contains('>'))
            _message = string.Empty;
        
        Init_ServerMessage(_message);
        _consoleInputField.text = string.Empty;
    }

    public void Init_ServerMessage(string _message)
    {
        if (_message == string.Empty) return;

        // For "/kick Bob", splitting on '/' and ' ' gives ["", "kick", "Bob"], so the name is
        // "kick". Splitting on ' ' gives ["/kick", "Bob"], so the argument is "Bob". Words after
        // the second are dropped.
        string[] _cmdType = _message.Split(new char[] { '/', ' '});
        string[] _cmdOp = _message.Split(' ');
        string _cmdName = string.Empty;
        string _cmdOutput = string.Empty;

        if (_cmdType.Length > 1)
        {
            _cmdName = _cmdType[1];
        }

        if (_cmdOp.Length > 1)
        {
            _cmdOutput = _cmdOp[1];
        }
  
        // "hello world" yields the name "world" but contains no '/', so it is broadcast instead of
        // run as a command.
        if (_cmdName != string.Empty && _message.Contains('/'))
        {
            New_LogMessage(_message);
            _cmdManager.Init_ConsoleCommand(_cmdName, _cmdOutput);
        }

        else
        {
            // Plain text goes to every client as a ServerMessage and is logged locally.
            ServerMessage _serverMessage = new ServerMessage
            {
                servMsg = _message
            };

            NetworkServer.SendToAll(_serverMessage);

            string _sanitized = _message ?? "";
            New_LogMessage(_sanitized);
        }
    }

    /// <summary>
    /// Runs each frame while the server is active.
    /// </summary>
    private void Iterate_DataListEntries()
    {
        if (!NetworkServer.active)
            return;

        for (int i = 0; i < _instanceListEntries.Count; i++)
        {
            // A destroyed entry compares equal to null and is only removed. A live entry whose
            // identity is gone has its object destroyed first.
            if (_instanceListEntries[i] == null || _instanceListEntries[i]._netId == null)
            {
                if (_instanceListEntries[i] != null)
                    Destroy(_instanceListEntries[i].gameObject);
                _instanceListEntries.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Destroys every row's game object before emptying both lists.
    /// </summary>
    public void Clear_DataEntryLists()
    {
        for (int i = 0; i < _peerListEntries.Count; i++)
        {
            Destroy(_peerListEntries[i].gameObject);
        }

        for (int i = 0; i < _instanceListEntries.Count; i++)
        {
            Destroy(_instanceListEntries[i].gameObject);
        }

        _peerListEntries.Clear();
        _instanceListEntries.Clear();
    }

    public void Create_PeerListEntry(int _connID, Player _playerObject)
    {
        GameObject _entryObject = Instantiate(_peerListDataEntryPrefab);
        // SetParent keeps the world scale by default, so localScale is reset to 1 after parenting.
        _entryObject.transform.SetParent(_peerListContent);
        _entryObject.transform.position = Vector3.zero;
        _entryObject.transform.localScale = Vector3.one;

        HC_PeerListEntry _peerEntry = _entryObject.GetComponent<HC_PeerListEntry>();

        // The connection id is the key Destroy_PeerListEntry matches on.
        _peerEntry._dataID = _connID;
        _peerEntry._peerPlayer = _playerObject;
        _peerEntry._netId = _playerObject.netIdentity;

        _peerEntry.Apply_PeerDataEntry();

        _peerListEntries.Add(_peerEntry);
    }

    /// <summary>
    /// Every entry with this connection id is announced, destroyed and removed.
    /// </summary>
    public void Destroy_PeerListEntry(int _connID)
    {
        for (int i = 0; i < _peerListEntries.Count; i++)
        {
            if(_peerListEntries[i]._dataID == _connID) 
            {
                // Sent through Init_ServerMessage, so clients receive the notice and it is logged.
                _current.Init_ServerMessage(_peerListEntries[i]._peerPlayer._nickname + " disconnected from the server.");
                Destroy(_peerListEntries[i].gameObject);
                _peerListEntries.RemoveAt(i);
            }
        }
    }

    public void Create_InstanceListEntry(NetworkIdentity _netId)
    {
        // A null or destroyed identity creates no row.
        if (!_netId)
            return;

        GameObject _entryObject = Instantiate(_instanceListDataEntryPrefab);
        _entryObject.transform.SetParent(_instanceListContent);
        _entryObject.transform.position = Vector3.zero;
        _entryObject.transform.localScale = Vector3.one;

        HC_InstanceListEntry _mapInstanceEntry = _entryObject.GetComponent<HC_InstanceListEntry>();

        _mapInstanceEntry._netId = _netId;

        _mapInstanceEntry.Apply_MapInstanceData();

        _instanceListEntries.Add(_mapInstanceEntry);
    }
}
