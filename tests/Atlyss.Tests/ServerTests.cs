// Hosting, joining and running a server: singleplayer, listen host, Steam lobbies, join by IP,
// admission of a second player, the dedicated server's console, AFK/latency, Steam stats.
using System;
using System.IO;
using System.Linq;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test starts with Play.Boot, either directly or through Server(), and then hosts, joins or
/// runs a console command. It checks the results through the console's text fields, the Mirror
/// server state and the Steam calls.
/// </summary>
public class ServerTests
{
    /// <summary>
    /// Shorthand for reading a non-public field by name, used for UI elements the managers keep
    /// private.
    /// </summary>
    static T F<T>(object _o, string _name) => Play.Field<T>(_o, _name);
    /// <summary>
    /// The host console's log text. Several tests check a message here because it may appear in the
    /// log or in the status message.
    /// </summary>
    static string Log => F<Text>(HostConsole._current, "_consoleTextField").text;
    /// <summary>
    /// The short network status line. A failed join leaves "Disconnected." there.
    /// </summary>
    static string Toast => F<Text>(HostConsole._current, "_networkStatusMessage").text;

    /// <summary>Fills the host window (name, password, max connections) as the player types them.</summary>
    static void HostWindow(string _name, string _password, string _max)
    {
        // The host window's fields are private inputs. They are set before EnterWorld(1), which
        // hosts with whatever they contain.
        MainMenuManager _menu = MainMenuManager._current;
        F<InputField>(_menu, "_serverNameInput").text = _name;
        F<InputField>(_menu, "_serverPasswordInput").text = _password;
        F<InputField>(_menu, "_serverMaxConnectionsInput").text = _max;
    }

    /// <summary>Runs frames of a tenth of a second until the condition holds (fails after the limit).</summary>
    static void Wait(Func<bool> _condition, float _seconds, string _what)
    {
        // The condition is checked before each 0.1 s frame, so a condition that is already true
        // costs no frames. A limit of 5 s allows about fifty frames before the test fails.
        for (float t = 0; t <= _seconds; t += 0.1f)
        {
            if (_condition()) return;
            StandIn.Frame(0.1f);
        }
        Assert.Fail("timed out waiting for " + _what);
    }

    [Fact]
    public void Singleplayer_SoloHost_WithoutServerInfo()
    {
        Play.Boot();
        Play.CreateCharacter("Solo");
        Play.EnterWorld(0);
        // Mode 0 runs a server for the one player: the server is active, but no ServerInfoObject
        // is spawned.
        Assert.True(AtlyssNetworkManager._current._soloMode);
        Assert.True(NetworkServer.active);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ServerInfoObject>());
    }

    [Fact]
    public void EnterWorld_SoloAndHost_ActionBarThrowsNothing()
    {
        // Mode 0 (solo) and mode 1 (host) each boot afresh. Ten frames give the action bar time to
        // run before its errors are checked.
        foreach (int _mode in new[] { 0, 1 })
        {
            Play.Boot();
            Play.CreateCharacter("Enter");
            Play.EnterWorld(_mode);
            Play.Frames(10);
            Assert.Empty(StandIn.Errors.FindAll(e => e.StackTrace.Contains("ActionBarManager")));
        }
    }

    [Fact]
    public void HostMultiplayer_SavesHostSettings_SpawnsServerInfo()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("My Server", "", "4");
        Play.EnterWorld(1);
        // Hosting writes the host window's values to hostSettings.json under the data path.
        string _json = File.ReadAllText(Application.dataPath + "/profileCollections/hostSettings.json");
        Assert.Contains("My Server", _json);
        ServerInfoObject _info = UnityEngine.Object.FindObjectOfType<ServerInfoObject>();
        Assert.Equal("My Server", _info._serverName);
        Assert.Equal(4, _info._maxConnections);
        Assert.False(AtlyssNetworkManager._current._soloMode);
        // The success message may land in the status line or in the log, so both are searched
        // together.
        Assert.Contains("My Server successfully hosted!", Toast + Log);
    }

    [Fact]
    public void HostWithEmptyMaxConnections_StillHosts()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Open", "", ""); // the player cleared the field
        Play.EnterWorld(1);
        Assert.True(NetworkServer.active);
        // An empty max connections field is parsed without throwing, and the server still starts.
        Assert.DoesNotContain(StandIn.Errors, e => e is FormatException);
    }

    [Fact]
    public void HostWithPassword_HostItselfEntersTheWorld()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Locked", "secret", "4");
        Player _host = Play.EnterWorld(1);
        // The host does not pass the password check it sets for others. It enters as the host
        // player.
        Assert.True(_host._isHostPlayer);
    }

    [Fact]
    public void JoinByIp_ToAnotherAddress_FailsAndReturnsToMenu()
    {
        Play.Boot();
        Play.CreateCharacter("Joiner");
        MainMenuManager _menu = MainMenuManager._current;
        _menu.Set_HostMode(2);
        _menu.Set_MenuCondition(1);
        Play.Frames(1);
        _menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Play.Frames(1);
        // The client tries this address, no server answers, and the connection fails.
        F<InputField>(_menu, "_ipAddressField").text = "10.1.2.3";
        _menu.Connect_ToServer();
        // The client must be inactive and the menu back at its main screen, within 200 frames.
        Play.Until(() => !NetworkClient.active && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 200, "the menu");
        Assert.Equal("Disconnected.", Toast);
    }

    /// <summary>A second client's profile message, as its ProfileDataSender builds it from its character file.</summary>
    static PlayerProfileDataMessage Profile(string _nickname, string _password)
    {
        // The guest's profile is built from the local character file, with this build's version
        // and the given password, so only the nickname and password differ between joins.
        CharacterFile _file = ProfileDataManager._current._characterFile;
        return new PlayerProfileDataMessage
        {
            _nickName = _nickname, _version = Application.version, _password = _password, _currency = _file._currency,
            _vanityStruct = _file._vanityStruct, _statsProfile = _file._statsProfile, _appearanceProfile = _file._appearanceProfile, _skillsProfile = _file._skillsProfile,
        };
    }

    /// <summary>The player's client reports its ping (its Cache_Latency command), as a remote client does every 6 s.</summary>
    static void Ping(Player _player, int _ms) => typeof(Player).GetMethod("Cmd_SetLatency", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(_player, new object[] { _ms });

    /// <summary>
    /// Returns null when no player has that nickname. Unity's bool conversion of the result lets
    /// the Wait calls use it directly.
    /// </summary>
    static Player Find(string _nickname) => UnityEngine.Object.FindObjectsOfType<Player>().FirstOrDefault(p => p._nickname == _nickname);

    [Fact]
    public void SecondPlayer_IsAdmitted_AndSpawned()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Open", "", "4");
        Play.EnterWorld(1);
        // The added connection stands for a second client on the server. Its profile message is
        // handed in as if the client had sent it.
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        _conn.SendToServer(Profile("Guest", ""));
        Wait(() => Find("Guest"), 5, "the second player");
        // A reported ping is sent before the peer entry is awaited. The console lists the ping
        // with each client, as in the "[40ms]" that the /clients check expects.
        Ping(Find("Guest"), 40);
        // A listen host has two entries, its own and the guest's, so entry 1 is the guest.
        Wait(() => HostConsole._current._peerListEntries.Count == 2, 10, "the second peer entry");
        Assert.Same(_conn, Find("Guest").connectionToClient);
        Assert.Contains($"[connID: {_conn.connectionId}] Guest", HostConsole._current._peerListEntries[1]._dataNameText.text);
        Wait(() => Find("Guest")._currentGameCondition == GameCondition.IN_GAME, 10, "the second player in game");
    }

    [Fact]
    public void WrongPassword_IsKicked()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Locked", "secret", "4");
        Play.EnterWorld(1);
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        _conn.SendToServer(Profile("Guest", "guess"));
        Play.Frames(5);
        // A wrong password is logged with the connection ID, the connection is removed and no
        // player is spawned for it.
        Assert.Contains($"kicked connection ID {_conn.connectionId}: incorrect password.", Log);
        Assert.False(NetworkServer.connections.ContainsKey(_conn.connectionId));
        Assert.Null(Find("Guest"));
    }

    #region Dedicated server and host console
    /// <summary>Boots the dedicated server (headless: Mirror starts the server at start-up) and waits for its console.</summary>
    static void Server()
    {
        // Boot(true) starts the dedicated server without a client. Console input is allowed only
        // once the field checked next is set.
        Play.Boot(true);
        Play.CreateCharacter("Guest"); // the joining clients' character file
        Wait(() => F<bool>(AtlyssNetworkManager._current, "_allowConsoleInput"), 3, "the console");
    }

    /// <summary>A typed console line (what ProcessInput hands over); returns what the console printed.</summary>
    static string Type(string _line)
    {
        // Console.Out is swapped for a writer that captures the command's printed answer. The
        // finally restores it even if the command throws.
        TextWriter _out = Console.Out;
        var _capture = new StringWriter();
        Console.SetOut(_capture);
        try { HostConsole._current.Init_ServerMessage(_line); }
        finally { Console.SetOut(_out); }
        return _capture.ToString();
    }

    /// <summary>A second player joins the running server (its client sends its profile and its ping).</summary>
    static Player Join(string _nickname, string _password = "")
    {
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        _conn.SendToServer(Profile(_nickname, _password));
        Wait(() => Find(_nickname), 5, _nickname);
        Ping(Find(_nickname), 40);
        // A join counts only when the console has a peer entry for the nickname and the player is
        // in game. Either one alone can come first.
        Wait(() => HostConsole._current._peerListEntries.Any(e => e._peerPlayer && e._peerPlayer._nickname == _nickname) && Find(_nickname)._currentGameCondition == GameCondition.IN_GAME, 15, _nickname + " in game");
        return Find(_nickname);
    }

    [Fact]
    public void DedicatedServer_StartsHeadless_AndTakesConsoleCommands()
    {
        Server();
        Assert.True(NetworkServer.active);
        Assert.False(NetworkClient.active);
        Assert.Contains("Type '/help' for listing of console commands.", Log);
        // An unknown command is answered with an "invalid command" message and is not broadcast.
        Assert.Contains("'/nope' is invalid command.", Type("/nope"));
    }

    [Fact]
    public void PlainLine_IsBroadcast_AndLogged()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        Player _host = Play.EnterWorld(1);
        string _printed = Type("Welcome all");
        // A line without a slash is printed, added to the console log and sent as chat, so it also
        // appears among the host's chat messages.
        Assert.Contains("Welcome all", _printed);
        Assert.Contains("Welcome all", Log);
        Assert.Contains(_host._cB._chatMessages, m => m.Contains("Welcome all"));

        // the host opens the console (`), focuses its field (Return), types /clients and Return: the answer shows in its log
        foreach (KeyCode _key in new[] { KeyCode.BackQuote, KeyCode.Return }) { StandIn.SetKey(_key, true); Play.Frames(1); StandIn.SetKey(_key, false); Play.Frames(1); }
        InputField _field = F<InputField>(HostConsole._current, "_consoleInputField");
        Assert.True(_field.isFocused);
        _field.text = "/clients";
        StandIn.SetKey(KeyCode.Return, true);
        Play.Frames(1);
        _field.DeactivateInputField(); // the engine's part: Return in a focused input field ends its edit
        StandIn.SetKey(KeyCode.Return, false);
        Play.Frames(1);
        Assert.Contains("connected clients found.", Log);
        // Submitting clears the field, ready for the next line.
        Assert.Equal(string.Empty, _field.text);
    }

    [Fact]
    public void Help_Clients_Maplist()
    {
        Server();
        Assert.Contains("/clearbanlist - clears the list of bans", Type("/help"));
        // On a fresh dedicated server both lists are empty, because no host player exists.
        Assert.Contains("There are no connected clients.", Type("/clients"));
        Assert.Contains("There are no loaded map instances.", Type("/maplist"));
        int _id = Join("Guest").connectionToClient.connectionId;
        string _clients = Type("/clients");
        Assert.Contains("1 connected clients found.", _clients);
        // The ID is the guest's connection ID, and 40ms is the ping Join reported.
        Assert.Contains($"[connID: {_id}] Guest [40ms]", _clients);
        string _maps = Type("/maplist");
        Assert.Contains("1 map instances found.", _maps);
        // The guest's arrival loads one map instance, named Sanctum.
        Assert.Contains("Sanctum", _maps);
    }

    [Fact]
    public void DedicatedServer_GuestInField_CreepsThrowNothing()
    {
        Server();
        Player _guest = Join("Guest");
        _guest.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL); // the guest goes to the field
        Wait(() => _guest._playerZoneType == ZoneType.Field && !_guest._bufferingStatus, 30, "the guest in the field");
        CombatTests.ActiveCreep();
        Play.Frames(50);
        Play.NoErrorsFrom("Creep"); // no main player on a dedicated server
    }

    [Fact]
    public void Kick_Ban_ClearBanList()
    {
        Server();
        Player _guest = Join("Guest");
        // Both IDs are read before the kick, because the kicked player object is destroyed.
        int _id = _guest.connectionToClient.connectionId, _rogueId = Join("Rogue").connectionToClient.connectionId;
        Assert.Contains($"Kicked connectionID {_id}.", Type("/kick " + _id));
        Play.Frames(2);
        // After the kick the player is destroyed, so Unity's bool conversion of the stale
        // reference is false.
        Assert.False(_guest);
        // A dedicated server lists no host entry, so only Rogue is left.
        Assert.Single(HostConsole._current._peerListEntries);

        Assert.Contains($"Banned connectionID {_rogueId}.", Type("/ban " + _rogueId));
        Play.Frames(2);
        string _settings = Application.dataPath + "/profileCollections/hostSettings.json";
        // A ban is saved by nickname to the host settings file, and the ban list in memory keeps
        // it too.
        Assert.Contains("Rogue", File.ReadAllText(_settings));
        Assert.Contains(AtlyssNetworkManager._current._bannedClientList, b => b._characterNickname == "Rogue");

        Assert.Contains("Cleared banlist.", Type("/clearbanlist"));
        Assert.DoesNotContain("Rogue", File.ReadAllText(_settings));
        // Clearing an empty list reports that nothing is banned.
        Assert.Contains("There are no banned clients on the list.", Type("/clearbanlist"));
    }

    [Fact]
    public void Shutdown_Countdown_Cancel_AndStop()
    {
        Server();
        Assert.Contains("The server will be shutting down soon (Set Timer: 30).", Type("/shutdown 30"));
        // The first warning appears in the log within 3 s of the command.
        Wait(() => Log.Contains("Server shut down in 30 seconds..."), 3, "the first warning");
        Assert.Contains("Server shutdown cancelled.", Type("/cancelsd"));
        // Forty frames after the cancel the server must still be running.
        Play.Frames(40);
        Assert.True(NetworkServer.active);

        Type("/shutdown 2");
        // A 2 s countdown stops the server within the 6 s limit. After that, /cancelsd finds no
        // shutdown to cancel.
        Wait(() => !NetworkServer.active, 6, "the server to stop");
        Assert.Contains("Server is not undergoing a shutdown.", Type("/cancelsd"));
        Type("/starthost");
        // /starthost starts the server again at once, from the console.
        Assert.True(NetworkServer.active);
    }

    [Fact]
    public void SaveLog_AndClear()
    {
        Server();
        Type("Audit me");
        Assert.Contains("Audit log saved.", Type("/savelog"));
        // The saved log is an .rtf file whose name starts with AuditLog_. Exactly one such file
        // must exist and hold the earlier line.
        string[] _files = Directory.GetFiles(Application.dataPath + "/AuditLogs/", "AuditLog_*.rtf");
        Assert.Single(_files);
        Assert.Contains("Audit me", File.ReadAllText(_files[0]));
        Type("/clear");
        Assert.Equal(string.Empty, Log);
    }
    #endregion

    #region Steam lobbies
    /// <summary>In a Steam build (the start's --steam), the main menu's host button opens the lobby host window, which is filled.</summary>
    static LobbyListManager SteamHostWindow(string _name, string _password)
    {
        LobbyListManager _lobbies = LobbyListManager._current;
        F<Button>(MainMenuManager._current, "_hostOptionButton").onClick.Invoke();
        // In a Steam build the host button opens the lobby host window instead of the plain host
        // window.
        Assert.True(_lobbies._lobbyHostWindow_element.isEnabled);
        _lobbies._lobbyNameInput.text = _name;
        _lobbies._lobbyPasswordInput.text = _password;
        _lobbies._lobbyMotdInput.text = "Be nice";
        _lobbies._lobbyTypeDropdown.value = (int)ELobbyType.k_ELobbyTypePublic;
        // Six slots, which later shows up as the lobby's member limit and in "Players: 1 / 6".
        _lobbies._lobbyMaxConnectionSlider.value = 6;
        return _lobbies;
    }

    [Fact]
    public void HostSteamLobby_ListsTheServerName()
    {
        Play.Boot(_steam: true);
        Play.CreateCharacter("Hosty");
        LobbyListManager _lobbies = SteamHostWindow("Steam Room", "secret");
        _lobbies._hostLobbyButton.onClick.Invoke();
        // The lobby host button only sets the host mode. Selecting the character file then starts
        // the game.
        Assert.Equal(NetworkInitCondition.Host_Multiplayer, MainMenuManager._current._networkInitCondition);
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Play.Until(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.IN_GAME, 3000, "the host in game");

        // The lobby ID kept by SteamLobby is turned back into a CSteamID to read the lobby's data.
        CSteamID _lobby = new CSteamID(SteamLobby._current._currentLobbyID);
        Assert.Equal("Steam Room", SteamMatchmaking.GetLobbyData(_lobby, "name"));
        // Joiners connect to the host's Steam ID, which is stored as the lobby's address.
        Assert.Equal(SteamUser.GetSteamID().ToString(), SteamMatchmaking.GetLobbyData(_lobby, "HostAddress"));
        Assert.Equal("1", SteamMatchmaking.GetLobbyData(_lobby, "password")); // only a mark that a password is set; the password stays with the host
        Assert.Equal(6, SteamMatchmaking.GetLobbyMemberLimit(_lobby));
        Assert.Equal("Be nice", ServerInfoObject._current._serverMOTD);

        // the lobby list (as a browsing client's refresh) finds it
        SteamLobby._current.GetLobbiesList();
        SteamAPI.RunCallbacks(); // the match list
        SteamAPI.RunCallbacks(); // the lobby's data
        // Assert.Single returns the only entry, and its texts are checked next.
        LobbyDataEntry _entry = Assert.Single(_lobbies._lobbyListEntries).GetComponent<LobbyDataEntry>();
        Assert.Equal("Steam Room", _entry._lobbyNameText.text);
        Assert.Equal("Players: 1 / 6", _entry._lobbyPlayerCountText.text);
    }
    [Fact]
    public void BrowseSteamLobbies_JoinOne_AndPasswordCheck()
    {
        Play.Boot(_steam: true);
        Play.CreateCharacter("Joiner");
        // A fixed Steam ID for another user, who owns the three listed lobbies.
        CSteamID _owner = new CSteamID(76561190000000777UL);
        (string, string)[] Data(string _name, string _password, string _version) => new[] { ("HostAddress", _owner.ToString()), ("name", _name), ("password", _password), ("AtlyssGame", "1"), ("ver", _version), ("lobbyType", "0") };
        CSteamID _open = SteamMatchmaking.AddOtherUsersLobby(_owner, ELobbyType.k_ELobbyTypePublic, 4, Data("Open Room", "", Application.version));
        CSteamID _locked = SteamMatchmaking.AddOtherUsersLobby(_owner, ELobbyType.k_ELobbyTypePublic, 4, Data("Locked Room", "1", Application.version));
        // The third lobby reports a different version, which the list must refuse.
        SteamMatchmaking.AddOtherUsersLobby(_owner, ELobbyType.k_ELobbyTypePublic, 4, Data("Old Room", "", "0.0.1"));

        MainMenuManager._current.Set_HostMode((int)NetworkInitCondition.Join_Multiplayer);
        MainMenuManager._current.Set_MenuCondition(1);
        Play.Frames(1);
        // Selecting the character file in join mode opens the lobby list and starts a search. The
        // list must show all three lobbies within 10 frames.
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile(); // opens the lobby list and searches
        LobbyListManager _lobbies = LobbyListManager._current;
        Play.Until(() => _lobbies._lobbyListEntries.Count == 3, 10, "the lobby list");
        LobbyDataEntry Entry(string _name) => _lobbies._lobbyListEntries.Select(e => e.GetComponent<LobbyDataEntry>()).Single(e => e._lobbyName == _name);
        Assert.Equal("Players: 1 / 4", Entry("Open Room")._lobbyPlayerCountText.text);
        Assert.Equal("Password Lobby", Entry("Locked Room")._joinLobbyButton.GetComponentInChildren<Text>().text);
        // A version mismatch disables the join button and relabels it.
        Assert.False(Entry("Old Room")._joinLobbyButton.interactable);
        Assert.Equal("Different Version", Entry("Old Room")._joinLobbyButton.GetComponentInChildren<Text>().text);

        // a password lobby asks for its password and joins with it; the host's server judges it (not reachable here: the client fails)
        Entry("Locked Room")._joinLobbyButton.onClick.Invoke();
        // A password lobby opens a password input instead of joining at once.
        Assert.True(_lobbies._isPasswordInput);
        _lobbies._joinLobbyPasswordInput.text = "nope";
        F<Button>(_lobbies, "_joinPasswordLobbyButton").onClick.Invoke();
        // The typed password is kept as the sent password and the lobby is entered. The connection
        // then fails, and the lobby's member count returns to the owner alone.
        Play.Until(() => NetworkClient.isConnecting, 100, "the connection to the locked lobby's host");
        Assert.Equal(_locked.m_SteamID, SteamLobby._current._currentLobbyID);
        Assert.Equal("nope", AtlyssNetworkManager._current._sentPassword);
        Play.Until(() => !NetworkClient.active, 100, "the failed connection");
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(_locked));
        // back in the main menu, the player opens the lobby list again
        MainMenuManager._current.Set_HostMode((int)NetworkInitCondition.Join_Multiplayer);
        // The menu is set up again exactly as before the first join, so the list is rebuilt with
        // three entries.
        MainMenuManager._current.Set_MenuCondition(1);
        Play.Frames(1);
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        _lobbies = LobbyListManager._current;
        Play.Until(() => _lobbies._lobbyListEntries.Count == 3, 10, "the lobby list");

        // joining the open lobby enters it and connects to its host's address (not reachable here: the client fails and returns to the menu)
        Entry("Open Room")._joinLobbyButton.onClick.Invoke();
        Play.Until(() => NetworkClient.isConnecting, 100, "the connection to the lobby's host");
        Assert.Equal(_open.m_SteamID, SteamLobby._current._currentLobbyID);
        // Entering the lobby makes two members, the owner and the joiner, and the client connects
        // to the owner's Steam ID.
        Assert.Equal(2, SteamMatchmaking.GetNumLobbyMembers(_open));
        Assert.Equal(_owner.ToString(), AtlyssNetworkManager._current.networkAddress);
        Play.Until(() => !NetworkClient.active, 100, "the failed connection");
        Assert.Equal("Disconnected.", Toast);
        Assert.Equal(1, SteamMatchmaking.GetNumLobbyMembers(_open)); // left the lobby again
    }
    #endregion

    #region AFK, latency, Steam stats
    [Fact]
    public void IdleHost_GoesAfk_AndBackOnAKey()
    {
        Play.Boot();
        Play.CreateCharacter("Sleepy");
        Player _host = Play.EnterWorld(1);
        // The host does nothing for up to 130 s of frames, after which it must be flagged AFK with
        // a chat notice.
        Wait(() => _host._isAfk, 130, "AFK");
        Assert.Contains(_host._cB._chatMessages, m => m.Contains("Sleepy is AFK."));
        StandIn.SetKey(KeyCode.W, true);
        // Holding W for two frames is enough input to clear the AFK flag and post the "no longer
        // AFK" notice.
        Play.Frames(2);
        StandIn.SetKey(KeyCode.W, false);
        Assert.False(_host._isAfk);
        Assert.Contains(_host._cB._chatMessages, m => m.Contains("Sleepy is no longer AFK."));
    }

    [Fact]
    public void HighLatencyClient_IsDropped()
    {
        Server();
        Player _laggy = Join("Laggy");
        int _id = _laggy.connectionToClient.connectionId;
        // A 400 ms ping, against the 40 ms Join reports, gets the client dropped within 30 s, and
        // its peer entry goes with it.
        Ping(_laggy, 400);
        Wait(() => !NetworkServer.connections.ContainsKey(_id), 30, "the drop");
        Play.Frames(2);
        Assert.False(_laggy);
        Assert.Empty(HostConsole._current._peerListEntries);
    }

    [Fact]
    public void SteamAchievement_AndStat_NotWipedByF5InARelease()
    {
        Play.Boot();
        Play.Frames(60); // the stats download
        // A GUID makes the achievement and stat names unique, so nothing earned earlier can be
        // counted, and the stat reads exactly 2 after two additions.
        string _ach = "ACH_" + Guid.NewGuid().ToString("N"), _stat = "STAT_" + Guid.NewGuid().ToString("N");
        SteamAchievementManager.current.Init_EarnAchievement(_ach);
        SteamAchievementManager.current.AddStatValue(_stat);
        SteamAchievementManager.current.AddStatValue(_stat);
        SteamUserStats.GetAchievement(_ach, out bool _earned);
        SteamUserStats.GetStat(_stat, out int _value);
        Assert.True(_earned);
        Assert.Equal(2, _value);

        StandIn.SetKey(KeyCode.F5, true); // F5 wipes all stats and achievements only in a debug build
        Play.Frames(1);
        StandIn.SetKey(KeyCode.F5, false);
        SteamUserStats.GetAchievement(_ach, out _earned);
        SteamUserStats.GetStat(_stat, out _value);
        // The achievement and the stat are both unchanged after F5.
        Assert.True(_earned);
        Assert.Equal(2, _value);
    }
    #endregion
}
