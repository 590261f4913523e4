// Playing together: chat, party, PvP flag, HUD and in-game menus.
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

public class SocialTests
{
    #region Helpers
    static Player Host()
    {
        Play.Boot();
        Play.CreateCharacter("Host");
        return Play.EnterWorld(1);
    }

    /// <summary>Hosts a game as "Host" and has a second client join as "Guest" (its profile sent as ProfileDataSender sends it).</summary>
    static (Player _host, Player _guest) HostWithGuest()
    {
        Player _host = Host();
        NetworkConnectionToClient _conn = NetworkServer.AddLocalConnection();
        CharacterFile _file = ProfileDataManager._current._characterFile;
        _conn.SendToServer(new PlayerProfileDataMessage
        {
            _nickName = "Guest",
            _version = _file._version,
            _password = string.Empty,
            _currency = _file._currency,
            _vanityStruct = _file._vanityStruct,
            _statsProfile = _file._statsProfile,
            _appearanceProfile = _file._appearanceProfile,
            _skillsProfile = _file._skillsProfile,
        });
        // the guest's client reports its ping (Player.Cache_Latency runs on its own machine), or the player drops itself
        Play.Until(() => _conn.identity, 300, "the guest spawned");
        // The command is non-public, so it is called through reflection on the guest's Player,
        // with 40 as the ping.
        typeof(Player).GetMethod("Cmd_SetLatency", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(_conn.identity.GetComponent<Player>(), new object[] { 40 });
        // The guest is returned only once it reaches IN_GAME; before that it may still be loading.
        Play.Until(() => _conn.identity && _conn.identity.GetComponent<Player>()._currentGameCondition == GameCondition.IN_GAME, 3000, "the guest in game");
        return (_host, _conn.identity.GetComponent<Player>());
    }

    /// <summary>Types a line into the chat as the player does: Return opens the field, Return sends it.</summary>
    static void Type_Chat(ChatBehaviour _chat, string _line)
    {
        // The first Return must focus the field before the text is set; the second sends it and
        // releases focus.
        Press(KeyCode.Return);
        Assert.True(_chat._focusedInChat);
        Play.Field<UnityEngine.UI.InputField>(_chat, "_chatInputField").text = _line;
        Press(KeyCode.Return);
    }

    /// <summary>Clicks a button as the player can: only when it is interactable.</summary>
    static void Click(UnityEngine.UI.Button _button)
    {
        // A button that is not interactable fails the test here instead of firing a handler the
        // player could not reach.
        Assert.True(_button.interactable, _button.name + " is not interactable");
        _button.onClick.Invoke();
    }

    static string Prompt() => Play.Field<UnityEngine.UI.Text>(ErrorPromptTextManager.current, "errorPromptText").text;

    static void Press(KeyCode _key)
    {
        StandIn.SetKey(_key, true);
        Play.Frames(1);
        StandIn.SetKey(_key, false);
        Play.Frames(1);
    }
    #endregion

    [Fact]
    public void Chat_TypedLine_ReachesTheOtherPlayer_ServerMessageAndEmote()
    {
        (Player _host, Player _guest) = HostWithGuest();
        ChatBehaviour _chat = _host._cB;
        Type_Chat(_chat, "hi there");
        Assert.False(_chat._focusedInChat);
        Assert.Contains(_guest._cB._chatMessages, m => m.Contains("Host: hi there"));
        Assert.Contains("Host: hi there", Play.Field<UnityEngine.UI.Text>(_guest._cB, "_chatText").text);

        HostConsole._current.Init_ServerMessage("hello");
        Assert.Contains(_chat._chatMessages, m => m.Contains("[SERVER]: hello"));

        _host._pInventory.Add_Item(new ItemData { _itemName = "Slime Gel", _quantity = 1 }); // a pickup, as ItemObject hands it over
        Assert.Contains(_chat._chatMessages, m => m.Contains("Picked up Slime Gel. (+1)"));
        // The pickup line is local: it shows in the host's chat and never in the guest's.
        Assert.DoesNotContain(_guest._cB._chatMessages, m => m.Contains("Picked up"));

        Type_Chat(_chat, "/wave");
        Assert.Contains(_guest._cB._chatMessages, m => m.Contains("Host waves."));
        // The emote reaches others only as its text, never as the typed "/wave".
        Assert.DoesNotContain(_guest._cB._chatMessages, m => m.Contains("/wave"));
    }

    [Fact]
    public void Chat_ChannelSelector_ZoneReachesTheMap_PartyReachesTheParty()
    {
        (Player _host, Player _guest) = HostWithGuest();
        UnityEngine.UI.Dropdown _channel = Play.Field<UnityEngine.UI.Dropdown>(_host._cB, "_chatChannelDropdown");
        // Index 1 of the channel dropdown is Zone; index 2 below is Party.
        _channel.value = 1; // Zone: the guest in the same map hears it
        Type_Chat(_host._cB, "zone one");
        Assert.Contains(_guest._cB._chatMessages, m => m.Contains("(Zone)</color> Host: zone one"));
        _guest.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL); // the guest goes to the field
        // Zone chat is scoped by map, so the test waits until the guest's scene is the field
        // before typing again.
        Play.Until(() => _guest.gameObject.scene.path == GameScene._fieldMap, 2000, "the guest in the field");
        Type_Chat(_host._cB, "zone two");
        Assert.DoesNotContain(_guest._cB._chatMessages, m => m.Contains("zone two"));

        _channel.value = 2; // Party: none yet, then with the guest in the host's party, in another map
        Type_Chat(_host._cB, "party one");
        // Last() shows the refusal is the final line, so the party text itself was not added.
        Assert.Equal("You are not in a party.", _host._cB._chatMessages.Last());
        Assert.DoesNotContain(_guest._cB._chatMessages, m => m.Contains("party one"));
        _guest.Cmd_InviteToParty(_host); // the guest's who-list invite, on its own client
        Play.Frames(2);
        Click(PartyUIManager._current._acceptInviteButton);
        Play.Until(() => _host.Network_partyObject, 100, "the party");
        Type_Chat(_host._cB, "party two");
        Assert.Contains(_guest._cB._chatMessages, m => m.Contains("(Party)</color> Host: party two"));
    }

    [Fact]
    public void BanSavedByTheHost_ListUnchanged_ThroughTheTipsSaves()
    {
        (Player _host, Player _guest) = HostWithGuest();
        HostConsole._current.Init_ServerMessage("/ban " + _guest.connectionToClient.connectionId); // typed in the host's console
        Play.Frames(2);
        // The count is taken once the ban has settled, so the tips' profile saves below are
        // measured against it.
        int _bans = AtlyssNetworkManager._current._bannedClientList.Count; // (the ban's own save reloads the settings too, adding it again)
        TutorialManager._current.Init_TutorialMessage("Use WASD to move.", "tut_move"); // two tips, as their triggers show them (each saves the tutorial profile)
        TutorialManager._current.Init_TutorialMessage("Space jumps.", "tut_jump");
        Assert.Equal("Space jumps.", TutorialManager._current._tutorialText.text);
        // Each tip saves the tutorial profile; the ban list must come through both saves with no
        // entry added or lost.
        Assert.Equal(_bans, AtlyssNetworkManager._current._bannedClientList.Count);
    }

    [Fact]
    public void Party_InviteFromWhoList_DeclineAcceptAndLeave()
    {
        (Player _host, Player _guest) = HostWithGuest();
        WhoMenuCell _who = TabMenu._current._whoCell;
        Press(InputControlManager.current._whoMenuHotkey);
        Assert.True(TabMenu._current._isOpen);
        Play.Until(() => _who._listDataEntries.Count == 1, 200, "the who list");
        WhoListDataEntry _entry = (WhoListDataEntry)_who._listDataEntries[0];
        Assert.Same(_guest, _entry._player);
        // The entry is selected first; Click below fails unless the invite button is interactable
        // by then.
        _entry._dataEntryButton.onClick.Invoke();
        Play.Frames(1);
        Click(Play.Field<UnityEngine.UI.Button>(_who, "_inviteToPartyButton"));
        Assert.Equal(PartyInviteStatus.INVITED, _guest._partyInviteStatus);

        _guest.Cmd_SetPartyInviteCondition(PartyInviteStatus.DECLINED); // the guest's decline button, on its own client
        Play.Until(() => _host._partyInviteStatus == PartyInviteStatus.NULL, 100, "the decline");
        Assert.Contains(_host._cB._chatMessages, m => m.Contains("Guest declined your invite."));
        Assert.Null(_host.Network_partyObject);

        _guest.Cmd_InviteToParty(_host); // the guest's who-list invite, on its own client
        Play.Frames(2);
        Assert.True(PartyUIManager._current._partyInviteElement.isEnabled);
        Assert.Equal("Guest invited you to a party.", PartyUIManager._current._invitedByPrompt.text);
        Click(PartyUIManager._current._acceptInviteButton);
        Play.Until(() => _host.Network_partyObject, 100, "the party");
        PartyObjectBehavior _party = _host.Network_partyObject;
        Assert.Same(_party, _guest.Network_partyObject);
        // The guest sent the invite, so the guest leads the party the host joins.
        Assert.Same(_guest, _party.Network_partyLeaderPlayer);
        Assert.Equal(2, _party._syncPartyPeers.Count);
        Play.Frames(2);
        Assert.Equal(Vector3.one, PartyUIManager._current._partyDataEntries.Single(e => e._player == _guest).transform.localScale); // shown, not left at the cleared scale 0

        Play.Frames(200); // the who menu's command buffer runs out
        Click(Play.Field<UnityEngine.UI.Button>(_who, "_leavePartyButton"));
        Assert.Null(_host.Network_partyObject);
        // A destroyed Unity object compares as false, so this waits until the party object itself
        // is gone.
        Play.Until(() => !_party, 200, "the party of one disbanded");
        Assert.DoesNotContain(PartyUIManager._current._partyDataEntries, e => e._player == _guest);
    }

    [Fact]
    public void Pvp_ToggleInField_RefusedInHub_AutoFlagInArena()
    {
        Player _host = Host();
        KeyCode _flag = InputControlManager.current._flagPvp;
        Press(_flag);
        // The hub refuses the toggle with a prompt and leaves the state PVE.
        Assert.Equal("Cannot PvP Here", Prompt());
        Assert.Equal(VersusCondition.PVE, _host._pPvp._currentVersusCondition);

        Travel(_host, GameScene._fieldMap);
        Press(_flag);
        Assert.Equal(VersusCondition.PVP, _host._pPvp._currentVersusCondition);
        Assert.Contains("Flagged for PvP.", _host._cB._chatMessages.Last());
        Play.Frames(80); // the toggle buffer
        Press(_flag);
        Assert.Equal(VersusCondition.PVE, _host._pPvp._currentVersusCondition);
        Assert.Contains("Unflagged for PvP.", _host._cB._chatMessages.Last());

        Travel(_host, GameScene._hubMap);
        Portal _arenaPortal = Object.FindObjectsOfType<Portal>().Single(p => p.gameObject.scene == _host.gameObject.scene && p._scenePortal._subScene == GameScene._arenaMap);
        _host.transform.position = _arenaPortal.transform.position + new Vector3(1f, 0f, 0f); // the hub's arena portal: walk up, interact
        // The interact key stays held for the whole trip and is released only once the player is
        // in the arena.
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => _host._currentGameCondition == GameCondition.IN_GAME && _host.gameObject.scene.path == GameScene._arenaMap, 2000, "the player in the arena");
        StandIn.SetKey(InputControlManager.current._interact, false);
        // Arriving in the arena leaves the player PVE; the flag comes from the arena's timer, not
        // the key.
        Assert.Equal(VersusCondition.PVE, _host._pPvp._currentVersusCondition);
        Press(_flag);
        Assert.Equal("Cannot toggle PvP in Arena", Prompt());
        Play.Until(() => _host._pPvp._currentVersusCondition == VersusCondition.PVP, 2000, "the arena auto flag");
        // Once the auto flag has fired, the timer reads zero.
        Assert.Equal(0, _host._pPvp._arena_autoFlagTimer);
    }

    /// <summary>Goes to another map as a portal sends the player.</summary>
    static void Travel(Player _player, string _map)
    {
        _player.Cmd_SceneTransport(_map, "startPoint", ZoneDifficulty.NORMAL);
        // Waiting for LOADING_GAME first proves the transport began, so the next wait cannot pass
        // on the state from before it.
        Play.Until(() => _player._currentGameCondition == GameCondition.LOADING_GAME, 50, "the loading");
        Play.Until(() => _player._currentGameCondition == GameCondition.IN_GAME && _player.gameObject.scene.path == _map, 2000, "the player in " + _map);
    }

    [Fact]
    public void Hud_ShowsBarsAndCurrency_MenusOpenAndClose_HideUI_DamageNumbers()
    {
        Play.Boot();
        Play.CreateCharacter("Hero");
        Player _player = Play.EnterWorld(0);
        InGameUI _ui = InGameUI._current;
        Play.Frames(100); // the HUD's player-info buffer
        Assert.True(_ui._displayUI);
        Assert.Equal($"{_player._statusEntity._currentHealth}", Play.Field<UnityEngine.UI.Text>(_ui, "_text_currentHealthCounter").text);
        Assert.Equal($"{_player._pStats._statStruct._maxHealth}", Play.Field<UnityEngine.UI.Text>(_ui, "_text_maxHealthCounter").text);
        Assert.Equal($"{_player._pStats._statStruct._maxMana}", Play.Field<UnityEngine.UI.Text>(_ui, "_text_maxManaCounter").text);
        // At full health the fill is 1, to two decimal places.
        Assert.Equal(1f, Play.Field<UnityEngine.UI.Image>(_ui, "_barFill_health").fillAmount, 2);
        Assert.Equal($"{_player._pStats._currentLevel}", Play.Field<UnityEngine.UI.Text>(_ui, "_text_mainPlayerLevel").text);
        Assert.StartsWith($"{_player._pStats._currentExp} (", Play.Field<UnityEngine.UI.Text>(_ui, "_text_experienceCounter").text);

        _player._pInventory.Add_Currency(12);
        Play.Frames(60);
        Assert.Equal("12", Play.Field<UnityEngine.UI.Text>(_ui, "_text_currencyCounter").text);

        // the weapon quick-swap slots: the main one shows with its key's name; the key switches to the alt slot
        QuickSwapWeaponGUI _swap = Object.FindObjectOfType<QuickSwapWeaponGUI>();
        Assert.True(Play.Field<MenuElement>(_swap, "_weaponQuickSwapSlot").isEnabled);
        Assert.Equal(InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._quickSwapWeapon.ToString()), Play.Field<UnityEngine.UI.Text>(_swap, "_quickSwapHotkeyText").text);
        Press(InputControlManager.current._quickSwapWeapon);
        Play.Frames(2);
        Assert.True(_player._pCombat._isUsingAltWeapon);
        Assert.True(Play.Field<MenuElement>(_swap, "_altWeaponQuickSwapSlot").isEnabled);
        Assert.False(Play.Field<MenuElement>(_swap, "_weaponQuickSwapSlot").isEnabled);
        // Any logged error from QuickSwapWeaponGUI code fails the test, even when the asserts
        // above passed.
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("QuickSwapWeaponGUI."));

        // damage: a floating number over the player, the health bar follows
        int _health = _player._statusEntity._currentHealth;
        _player._statusEntity.Cmd_TakeDamage(7, 0f, DamageWeight.LIGHT, _player.transform.position, Vector3.forward);
        // Damage lands unreduced: the health drops by exactly 7.
        Assert.Equal(_health - 7, _player._statusEntity._currentHealth);
        // Single fails if more than one floating number is active, so this is the one the 7 damage
        // made.
        FloatingValue _number = Object.FindObjectsOfType<FloatingValue>().Single(f => f.gameObject.activeInHierarchy);
        Assert.Equal(7, _number._value);
        Play.Frames(1);
        Assert.Equal($"{_health - 7}", Play.Field<UnityEngine.UI.Text>(_ui, "_text_currentHealthCounter").text);
        Assert.True(Play.Field<UnityEngine.UI.Image>(_ui, "_barFill_health").fillAmount < 1f);
        Play.Frames(30);
        Assert.Equal("7", _number._textMesh.text);

        // tab menu: its key opens and closes it; Escape closes it too
        KeyCode _tab = InputControlManager.current._tabMenu;
        Press(_tab);
        Assert.True(TabMenu._current._isOpen);
        Press(_tab);
        // One more frame before the closed state is checked.
        Play.Frames(1);
        Assert.False(TabMenu._current._isOpen);
        Press(_tab);
        Assert.True(TabMenu._current._isOpen);
        MenuElement _escape = Play.Field<MenuElement>(_ui, "_escapeMenuElement");
        Assert.False(_escape.isEnabled);
        Press(KeyCode.Escape); // closes the tab menu, the cursor stays free: the escape menu shows
        Play.Frames(1);
        Assert.False(TabMenu._current._isOpen);
        Assert.True(_escape.isEnabled);

        // escape menu closes and opens with Escape
        Press(KeyCode.Escape);
        Assert.False(_escape.isEnabled);
        Press(KeyCode.Escape);
        Assert.True(_escape.isEnabled);
        Press(KeyCode.Escape);
        Assert.False(_escape.isEnabled);

        // hide-UI toggle
        Press(InputControlManager.current._hideUI);
        Assert.False(_ui._displayUI);
        // Hidden means the base canvas group at alpha 0, not only the flag.
        Assert.Equal(0f, Play.Field<CanvasGroup>(_ui, "_baseCanvasGroup").alpha);
        Press(InputControlManager.current._hideUI);
        Assert.True(_ui._displayUI);
        Assert.Equal(1f, Play.Field<CanvasGroup>(_ui, "_baseCanvasGroup").alpha);
    }

    [Fact]
    public void Chat_StripsTags_CutsLongLines_PartyChannelNeedsAParty()
    {
        Play.Boot();
        Play.CreateCharacter("Hero");
        ChatBehaviour _chat = Play.EnterWorld(0)._cB;
        _chat.Send_ChatMessage("<b>bold</b> " + new string('x', 200));
        string _line = _chat._chatMessages.Last();
        // Only the angle brackets are stripped, so "<b>bold</b>" survives as "bbold/b" rather than
        // being removed whole.
        Assert.StartsWith("Hero: bbold/b xxx", _line);
        // The line is cut to 125 characters after the name: "bbold/b " (8 characters) plus 117
        // x's, so 6 + 125 = 131 in all.
        Assert.Equal("Hero: ".Length + 125, _line.Length);

        Play.Field<UnityEngine.UI.Dropdown>(_chat, "_chatChannelDropdown").value = 2; // the chat's channel selector: Party
        _chat.Send_ChatMessage("anyone?");
        Assert.Equal("You are not in a party.", _chat._chatMessages.Last());
    }
}
