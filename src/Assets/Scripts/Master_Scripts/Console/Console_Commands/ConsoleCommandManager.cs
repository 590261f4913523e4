/*
 * Interprets host console commands for a Mirror server. Init_ConsoleCommand takes a command name
 * and its argument text, parses the argument as an integer, and branches on the name, either
 * replying in the HostConsole log or acting on the server. Kick and ban find their target by
 * matching the argument against the console's peer list entries, and ban saves its record to the
 * host settings profile before kicking. A timed shutdown runs as a coroutine tied to the
 * _isEmittingShutdown flag, which /cancelsd clears and Update also resets whenever the server
 * stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class ConsoleCommandManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake from the same GameObject, so a HostConsole must be there; every command replies
    /// through it and reads its peer and instance list entries.
    /// </summary>
    private HostConsole _hostConsole;
    /// <summary>
    /// True while a countdown coroutine runs; it blocks a second countdown, and clearing it is how
    /// /cancelsd ends the coroutine at its next check.
    /// </summary>
    private bool _isEmittingShutdown = false;

    private void Awake() => _hostConsole = GetComponent<HostConsole>();

    private void Update()
    {
        // Once the server stops, any pending countdown no longer applies, so the coroutine is
        // stopped and the flag reset, letting a later /shutdown start fresh.
        if (!NetworkServer.active)
        {
            StopAllCoroutines();
            _isEmittingShutdown = false;
        }
    }

    public void Init_ConsoleCommand(string _name, string _output)
    {
        int _filteredInt = 0;
        int.TryParse(_output, out _filteredInt);

        // Any argument that is not an integer becomes -1: "abc" or an empty string gives -1 and
        // "5" gives 5, while "-3" parses and stays -3; later branches test against 0 or -1 to
        // reject these.
        bool _isInteger = int.TryParse(_output, out _filteredInt);
        if (!_isInteger) _filteredInt = -1;

        string _invalidCommand = "'/" + _name + "' is invalid command.";
        string _invalidOutput = "Invalid output.";


        if (_name == "help")
        {
            string _helpMessage = "Commands: " +
                                 "\n/shutdown - shuts down the server. Add a number output to apply a countdown. (ex: /shutdown 5)" +
                                 "\n/cancelsd - cancels an ongoing server shutdown counter. Must have a countdown going." +
                                 "\n/starthost - initalizes the server. Server instance must be shut down to initalize." +
                                 "\n/kick - kicks a connected client. Must have a output of the connection ID number. (ex: /kick 2)" +
                                 "\n/ban - same as kick, but also bans the client's address from connecting to the server. (ex: /ban 2)" +
                                 "\n/clearbanlist - clears the list of bans saved in your host settings profile." +
                                 "\n/clients - displays all clients that are connected to the server with Connnection IDs." +
                                 "\n/maplist - displays all loaded map instances on the server." +
                                 "\n/savelog - saves an audit log file from the server session to the game build directory." +
                                 "\n/clear - clears console log.";
  
            _hostConsole.New_LogMessage(_helpMessage);
        }

        else if (_name == "shutdown")
        {
            // Only a positive count starts a countdown; /shutdown with no argument, 0, or a
            // negative or non-numeric argument disconnects at once.
            if (_filteredInt > 0)
            {
                // A second timed shutdown is refused while one is counting down.
                if (!_isEmittingShutdown)
                    StartCoroutine(ShutDown_Countdown(_filteredInt));

                else _hostConsole.New_LogMessage("Server already undergoing shutdown phase.");
            }

            else _hostConsole.Init_ServerDisconnect();
        }

        else if (_name == "cancelsd")
        {
            if (!_isEmittingShutdown) _hostConsole.New_LogMessage("Server is not undergoing a shutdown.");

            else
            {
                // Clearing the flag does not stop the coroutine here; ShutDown_Countdown sees it
                // at its next check and exits without disconnecting.
                _hostConsole.Init_ServerMessage("Server shutdown cancelled.");
                _isEmittingShutdown = false;
            }
        }

        else if (_name == "starthost")
        {
            if (NetworkServer.active) _hostConsole.New_LogMessage("Server is already running.");
            
            else AtlyssNetworkManager._current.StartServer();
        }
        
        else if (_name == "kick")
        {
            // The argument must be a non-empty integer of 0 or more, and there must be at least
            // one connection, before the peer list is searched.
            if (_output == string.Empty) _hostConsole.New_LogMessage(_invalidOutput);

            else if (!(_filteredInt > -1)) _hostConsole.New_LogMessage(_invalidOutput);
        
            else if (NetworkServer.connections.Count <= 0) _hostConsole.New_LogMessage("There are no connected clients.");
            
            else
            {
                bool _clientFound = false;

                // Peers are matched by each entry's _dataID, not by position; the matching loop
                // index i is what Init_KickClient then uses to reach the entry.
                for (int i = 0; i < _hostConsole._peerListEntries.Count; i++)
                {
                    if(_hostConsole._peerListEntries[i]._dataID == _filteredInt)
                    {
                        _clientFound = true;

                        // A matching host entry still counts as found, so only the refusal is
                        // logged and not the "does not exist" message.
                        if(_hostConsole._peerListEntries[i]._peerPlayer._isHostPlayer)
                        {
                            _hostConsole.New_LogMessage("Cannot kick the host!");
                            break;
                        }

                        Init_KickClient(i, _filteredInt);
                        break;
                    }
                }

                if (!_clientFound)
                    _hostConsole.New_LogMessage(string.Format("connectionID {0} does not exist.", _filteredInt));
            }
        }

        else if (_name == "ban")
        {
            // Validation and lookup are the same as for /kick; only the final action differs.
            if (_output == string.Empty) _hostConsole.New_LogMessage(_invalidOutput);

            else if (!(_filteredInt > -1)) _hostConsole.New_LogMessage(_invalidOutput);

            else if (NetworkServer.connections.Count <= 0) _hostConsole.New_LogMessage("There are no connected clients.");

            else
            {
                bool _clientFound = false;

                for (int i = 0; i < _hostConsole._peerListEntries.Count; i++)
                {
                    if(_hostConsole._peerListEntries[i]._dataID == _filteredInt)
                    {
                        _clientFound = true;

                        if(_hostConsole._peerListEntries[i]._peerPlayer._isHostPlayer)
                        {
                            _hostConsole.New_LogMessage("Cannot ban the host!");
                            break;
                        }
                        
                        // Init_BanClient records and saves the ban, then performs the kick itself
                        // through Init_KickClient.
                        Init_BanClient(i, _filteredInt);
                        break;
                    }
                }

                if (!_clientFound)
                    _hostConsole.New_LogMessage(string.Format("connectionID {0} does not exist.", _filteredInt));
            }
        }

        else if (_name == "clearbanlist")
        {
            // Nothing is rewritten to the profile when the live ban list is already empty.
            if (AtlyssNetworkManager._current._bannedClientList.Count <= 0) _hostConsole.New_LogMessage("There are no banned clients on the list.");

            else Init_ClearBanList();
        }

        else if (_name == "clients")
        {
            if (NetworkServer.connections.Count <= 0) _hostConsole.New_LogMessage("There are no connected clients.");

            else
            {
                // The reported count and the printed names come from the peer list entries rather
                // than from NetworkServer.connections, and each entry's label is printed as it
                // stands.
                _hostConsole.New_LogMessage(string.Format("{0} connected clients found.", _hostConsole._peerListEntries.Count));

                for (int i = 0; i < _hostConsole._peerListEntries.Count; i++)
                {
                    string _clientName = _hostConsole._peerListEntries[i]._dataNameText.text ?? "";
                    _hostConsole.New_LogMessage(_clientName);
                }
            }
        }

        else if (_name == "maplist")
        {
            // Each line prints the label that HC_InstanceListEntry builds for its map instance.
            if(_hostConsole._instanceListEntries.Count <= 0) _hostConsole.New_LogMessage("There are no loaded map instances.");

            else
            {
                _hostConsole.New_LogMessage(string.Format("{0} map instances found.", _hostConsole._instanceListEntries.Count));

                for (int i = 0; i < _hostConsole._instanceListEntries.Count; i++)
                {
                    string _mapName = _hostConsole._instanceListEntries[i]._dataNameText.text ?? "";
                    _hostConsole.New_LogMessage(_mapName);
                }
            }
        }

        else if (_name == "savelog") _hostConsole.Save_AuditFile();

        else if(_name == "clear"){
            _hostConsole.Clear_Log();
            // Besides the in-game log, the process's standard console output is cleared too.
            System.Console.Clear();
        }

        else _hostConsole.New_LogMessage(_invalidCommand);
    }

    /// <summary>
    /// Rewrites the saved host settings with the current server name, password, MOTD and connection
    /// limit plus an empty ban array, then empties the live ban list so the two agree.
    /// </summary>
    private void Init_ClearBanList()
    {
        ServerHostSettings_Profile _profile = new ServerHostSettings_Profile
        {
            _serverName = AtlyssNetworkManager._current._serverName,
            _serverPassword = AtlyssNetworkManager._current._serverPassword,
            _serverMotd = AtlyssNetworkManager._current._serverMotd,
            _maxAllowedConnections = AtlyssNetworkManager._current.maxConnections,

            _banList = new BannedClientParameter[0]
        };

        ProfileDataManager._current.Save_HostSettingsData(_profile);
        AtlyssNetworkManager._current._bannedClientList.Clear();

        _hostConsole.New_LogMessage("Cleared banlist.");
    }

    /// <summary>
    /// Broadcasts the ban, appends a record of nickname, connection address and Steam ID to the
    /// live ban list, saves the whole list into the host settings profile, and finally kicks.
    /// </summary>
    private void Init_BanClient(int _peerEntryIndex, int _conID)
    {
        string _kickMessage = _hostConsole._peerListEntries[_peerEntryIndex]._peerPlayer._nickname + " is banned from the server.";
        ServerMessage _serverMessage = new ServerMessage
        {
            servMsg = _kickMessage
        };
        
        NetworkServer.SendToAll(_serverMessage);

        // All fields are read from the peer entry here, before Init_KickClient disconnects the
        // connection and removes that entry.
        BannedClientParameter _bannedClientParameter = new BannedClientParameter
        {
            _characterNickname = _hostConsole._peerListEntries[_peerEntryIndex]._peerPlayer._nickname,
            _address = _hostConsole._peerListEntries[_peerEntryIndex]._peerPlayer.connectionToClient.address,
            _steamID = _hostConsole._peerListEntries[_peerEntryIndex]._peerPlayer._steamID
        };

        AtlyssNetworkManager._current._bannedClientList.Add(_bannedClientParameter);
        _hostConsole.New_LogMessage(string.Format("Banned connectionID {0}.", _conID));

        // Each ban rewrites the full profile from the live list, so earlier bans stay in the saved
        // data next to the new one.
        ServerHostSettings_Profile _profile = new ServerHostSettings_Profile
        {
            _serverName = AtlyssNetworkManager._current._serverName,
            _serverPassword = AtlyssNetworkManager._current._serverPassword,
            _serverMotd = AtlyssNetworkManager._current._serverMotd,
            _maxAllowedConnections = AtlyssNetworkManager._current.maxConnections,

            _banList = AtlyssNetworkManager._current._bannedClientList.ToArray(),
        };

        ProfileDataManager._current.Save_HostSettingsData(_profile);
        Init_KickClient(_peerEntryIndex, _conID);
    }

    /// <summary>
    /// Announces the kick to all clients, disconnects the connection and removes the peer's console
    /// entry; _peerEntryIndex must point at the entry whose _dataID equals _conID.
    /// </summary>
    private void Init_KickClient(int _peerEntryIndex, int _conID)
    {
        // The nickname is read first because the entry is destroyed at the end.
        string _kickMessage = _hostConsole._peerListEntries[_peerEntryIndex]._peerPlayer._nickname + " was kicked from the server.";
        ServerMessage _serverMessage = new ServerMessage
        {
            servMsg = _kickMessage
        };
        
        NetworkServer.SendToAll(_serverMessage);


        _hostConsole.New_LogMessage(string.Format("Kicked connectionID {0}.", _conID));
        // NetworkServer.connections is keyed by connection ID, so _conID indexes it directly
        // rather than the list position; a key with no connection throws KeyNotFoundException.
        NetworkServer.connections[_conID].Disconnect();

        // Removal goes through the static HostConsole._current rather than the cached
        // _hostConsole, keyed by the entry's _dataID.
        HostConsole._current.Destroy_PeerListEntry(_hostConsole._peerListEntries[_peerEntryIndex]._dataID);
    }

    /// <summary>
    /// Broadcasts an opening notice, waits one second, then ticks once per second from _timer down
    /// to 0 before disconnecting, and stops without disconnecting whenever _isEmittingShutdown is
    /// cleared.
    /// </summary>
    private IEnumerator ShutDown_Countdown(int _timer)
    {
        _isEmittingShutdown = true;

        int _currentTimer = _timer;
        _hostConsole.Init_ServerMessage(string.Format("The server will be shutting down soon (Set Timer: {0}).", _currentTimer));

        yield return new WaitForSeconds(1f);

        // Trace for _timer 3: after the first wait it announces 3, 2, 1 and 0, waiting a second
        // after each, so the disconnect comes about five seconds after the command; for 25 it
        // announces 20, then every second from 10 down.
        do
        {
            // Checked at the top of each tick, so /cancelsd takes effect within about a second.
            if (!_isEmittingShutdown)
                yield break;

            if (_currentTimer <= 10)
                _hostConsole.Init_ServerMessage(string.Format("Server shut down in {0} seconds...", _currentTimer));

            else if (_currentTimer % 10 == 0)
                _hostConsole.Init_ServerMessage(string.Format("Server shut down in {0} seconds...", _currentTimer));
    
            _currentTimer -= 1;
            yield return new WaitForSeconds(1f);
        }

        while(_currentTimer > -1);

        // A cancel during the final one-second wait is caught here, before disconnecting.
        if (!_isEmittingShutdown) yield break;

        _hostConsole.Init_ServerDisconnect();
        _isEmittingShutdown = false;
    }
}
