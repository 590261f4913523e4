// Jobs of hosting, joining and running a server: singleplayer, listen host, Steam lobbies, join by IP,
// admission of a second player, the dedicated server's console, AFK/latency, Steam stats.
using System;
using System.IO;
using System.Linq;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ServerTests
{
    static T F<T>(object _o, string _name) => Play.Field<T>(_o, _name);
    static string Log => F<Text>(HostConsole._current, "_consoleTextField").text;
    static string Toast => F<Text>(HostConsole._current, "_networkStatusMessage").text;

    /// <summary>Fills the host window (name, password, max connections) as the player types them.</summary>
    static void HostWindow(string _name, string _password, string _max)
    {
        MainMenuManager _menu = MainMenuManager._current;
        F<InputField>(_menu, "_serverNameInput").text = _name;
        F<InputField>(_menu, "_serverPasswordInput").text = _password;
        F<InputField>(_menu, "_serverMaxConnectionsInput").text = _max;
    }

    /// <summary>Runs frames of a tenth of a second until the condition holds (fails after the limit).</summary>
    static void Wait(Func<bool> _condition, float _seconds, string _what)
    {
        for (float t = 0; t <= _seconds; t += 0.1f)
        {
            if (_condition()) return;
            StandIn.Frame(0.1f);
        }
        Assert.Fail("timed out waiting for " + _what);
    }

    [Fact]
    public void J05_Singleplayer_SoloHost_WithoutServerInfo()
    {
        Play.Boot();
        Play.CreateCharacter("Solo");
        Play.EnterWorld(0);
        Assert.True(AtlyssNetworkManager._current._soloMode);
        Assert.True(NetworkServer.active);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ServerInfoObject>());
    }

    [Fact]
    public void J06_HostMultiplayer_SavesHostSettings_SpawnsServerInfo()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("My Server", "", "4");
        Play.EnterWorld(1);
        string _json = File.ReadAllText(Application.dataPath + "/profileCollections/hostSettings.json");
        Assert.Contains("My Server", _json);
        ServerInfoObject _info = UnityEngine.Object.FindObjectOfType<ServerInfoObject>();
        Assert.Equal("My Server", _info._serverName);
        Assert.Equal(4, _info._maxConnections);
        Assert.False(AtlyssNetworkManager._current._soloMode);
        Assert.Contains("My Server successfully hosted!", Toast + Log);
    }

    [Fact]
    public void J06_HostWithPassword_HostItselfEntersTheWorld()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Locked", "secret", "4");
        Player _host = Play.EnterWorld(1);
        Assert.True(_host._isHostPlayer);
    }

    [Fact]
    public void J08_JoinByIp_ToAnotherAddress_FailsAndReturnsToMenu()
    {
        Play.Boot();
        Play.CreateCharacter("Joiner");
        MainMenuManager _menu = MainMenuManager._current;
        _menu.Set_HostMode(2);
        _menu.Set_MenuCondition(1);
        Play.Frames(1);
        _menu.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Play.Frames(1);
        F<InputField>(_menu, "_ipAddressField").text = "10.1.2.3";
        _menu.Connect_ToServer();
        Play.Until(() => !NetworkClient.active && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 200, "the menu");
        Assert.Equal("Disconnected.", Toast);
    }

    /// <summary>A second client's profile message, as its ProfileDataSender builds it from its character file.</summary>
    static PlayerProfileDataMessage Profile(string _nickname, string _password)
    {
        CharacterFile _file = ProfileDataManager._current._characterFile;
        return new PlayerProfileDataMessage
        {
            _nickName = _nickname, _version = _file._version, _password = _password, _currency = _file._currency,
            _vanityStruct = _file._vanityStruct, _statsProfile = _file._statsProfile, _appearanceProfile = _file._appearanceProfile, _skillsProfile = _file._skillsProfile,
        };
    }

    /// <summary>The player's client reports its ping (its Cache_Latency command), as a remote client does every 6 s.</summary>
    static void Ping(Player _player, int _ms) => typeof(Player).GetMethod("Cmd_SetLatency", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(_player, new object[] { _ms });

    static Player Find(string _nickname) => UnityEngine.Object.FindObjectsOfType<Player>().FirstOrDefault(p => p._nickname == _nickname);

    [Fact]
    public void J10_SecondPlayer_IsAdmitted_AndSpawned()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Open", "", "4");
        Play.EnterWorld(1);
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        _conn.SendToServer(Profile("Guest", ""));
        Wait(() => Find("Guest"), 5, "the second player");
        Ping(Find("Guest"), 40);
        Wait(() => HostConsole._current._peerListEntries.Count == 2, 10, "the second peer entry");
        Assert.Same(_conn, Find("Guest").connectionToClient);
        Assert.Contains("[connID: 1] Guest", HostConsole._current._peerListEntries[1]._dataNameText.text);
        Wait(() => Find("Guest")._currentGameCondition == GameCondition.IN_GAME, 10, "the second player in game");
    }

    [Fact]
    public void J10_WrongPassword_IsKicked()
    {
        Play.Boot();
        Play.CreateCharacter("Hosty");
        HostWindow("Locked", "secret", "4");
        Play.EnterWorld(1);
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        _conn.SendToServer(Profile("Guest", "guess"));
        Play.Frames(5);
        Assert.Contains($"kicked connection ID {_conn.connectionId}: incorrect password.", Log);
        Assert.False(NetworkServer.connections.ContainsKey(_conn.connectionId));
        Assert.Null(Find("Guest"));
    }
}
