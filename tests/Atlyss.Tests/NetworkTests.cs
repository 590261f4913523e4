// Mirror replacement in host mode: the game's network manager starts the server and spawns the player,
// SyncVar hooks fire once per change, and the game's messages round-trip through NetworkWriter/NetworkReader.
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Messages are matched by substring, so a longer chat line holding the text is counted too.
    /// </summary>
    static int Count(ChatBehaviour _chat, string _text) => _chat._chatMessages.Count(m => m.Contains(_text));

    [Fact]
    public void Host_RunsOnStartServer_AndSpawnsThePlayerPrefab()
    {
        Play.Boot();
        Play.CreateCharacter("Hoster");
        Player _player = Play.EnterWorld(1);

        AtlyssNetworkManager _manager = AtlyssNetworkManager._current;
        // Host mode 1 is not solo mode: the server and the client both run in this process.
        Assert.False(_manager._soloMode);
        Assert.True(NetworkServer.active && NetworkClient.active);
        // the game's OnStartServer spawned its server info object with the host's settings
        Assert.True(ServerInfoObject._current);
        Assert.Equal(_manager._serverName, ServerInfoObject._current._serverName);
        // A nonzero netId shows the server info object was spawned on the network, not just
        // created.
        Assert.NotEqual(0u, ServerInfoObject._current.netId);
        // the profile message handler it registered spawned the player prefab for the host connection
        Assert.Equal("Hoster", _player._nickname);
        // The host's player is at once server-side, local and owned.
        Assert.True(_player.isServer && _player.isLocalPlayer && _player.isOwned);
        // The host connection's identity is this very player.
        Assert.Same(_player.netIdentity, NetworkServer.localConnection.identity);
        // The player is a spawned instance, not the prefab itself.
        Assert.NotSame(_manager.playerPrefab, _player.gameObject);
    }

    [Fact]
    public void SyncVarHook_FiresOncePerChange_ThroughPropertyAndFieldWrite()
    {
        Play.Boot();
        Play.CreateCharacter("Afker");
        Player _player = Play.EnterWorld(1);
        ChatBehaviour _chat = _player._cB;

        _player.Network_isAfk = true;          // the weaver's setter
        // Setting the same value again does not count as a change, so the hook does not fire.
        _player.Network_isAfk = true;          // no change: no hook
        Play.Frames(3);
        Assert.Equal(1, Count(_chat, "You are now AFK."));

        // A plain field write is picked up too and fires the hook once.
        _player._isAfk = false;                // a direct field write, as the game's code does
        Play.Frames(3);
        Assert.Equal(1, Count(_chat, "You are no longer AFK."));
        // The earlier message is still counted once, so the field write did not replay the first
        // hook.
        Assert.Equal(1, Count(_chat, "You are now AFK."));
    }

    [Fact]
    public void PlayerProfileDataMessage_RoundTrips_WithNestedProfiles()
    {
        // The password is left null and _miscColorProfile is never set, so the round trip must
        // also carry nulls.
        var _sent = new PlayerProfileDataMessage
        {
            _nickName = "Wire",
            _version = Application.version,
            _password = null,
            _currency = 1234,
            _isAltWeaponEquipped = true,
            _appearanceProfile = new PlayerAppearance_Profile { _setRaceTag = "Imp", _setEye = 2, _voicePitch = 1.25f, _hideHelm = true, _hairColorProfile = new ColorAdjustShader_Profile { _hue = 0.5f, _contrast = 2f } },
            _statsProfile = new PlayerStats_Profile { _currentLevel = 7, _classID = "Fighter", _currentExp = 99, _attributes = new[] { new AttributeStruct { _attributeName = "STR", _attributeID = 1, _attributeValue = 5 } } },
            _skillsProfile = new PlayerCasting_SkillsProfile { _setSkillsProfile = new[] { new SkillStruct { _skillName = "Slash", _rank = 3, _isAppliedToLoadout = true } }, _bonusSkillProfile = new[] { "Recall" } },
            _vanityStruct = new EquipSyncStruct { _helmTag = "Cap", _helmModifier = 1, _shieldTag = "Buckler" },
        };

        var _writer = new NetworkWriter();
        _writer.Write(_sent);
        var _reader = new NetworkReader(_writer.ToArray());
        PlayerProfileDataMessage _got = _reader.Read<PlayerProfileDataMessage>();

        // Nothing is left unread, so the write and read sides agree on the message's length.
        Assert.Equal(0, _reader.Remaining);
        Assert.Equal("Wire", _got._nickName);
        Assert.Null(_got._password);
        Assert.Equal(1234, _got._currency);
        Assert.True(_got._isAltWeaponEquipped);
        Assert.Equal("Imp", _got._appearanceProfile._setRaceTag);
        Assert.Equal(1.25f, _got._appearanceProfile._voicePitch);
        Assert.Equal(2f, _got._appearanceProfile._hairColorProfile._contrast);
        // The unset nested profile comes back as null rather than as an empty object.
        Assert.Null(_got._appearanceProfile._miscColorProfile);
        Assert.Equal("Fighter", _got._statsProfile._classID);
        Assert.Equal(5, _got._statsProfile._attributes[0]._attributeValue);
        Assert.Equal("Slash", _got._skillsProfile._setSkillsProfile[0]._skillName);
        Assert.True(_got._skillsProfile._setSkillsProfile[0]._isAppliedToLoadout);
        Assert.Equal("Recall", _got._skillsProfile._bonusSkillProfile[0]);
        Assert.Equal("Buckler", _got._vanityStruct._shieldTag);
    }
}
