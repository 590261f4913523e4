// The menus: boot and navigation, character creation, select and delete, leaving the game, tutorial tips,
// settings and key bindings. Each test boots fresh and acts through the game's own widgets, keys and public methods.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    #region Helpers
    /// <summary>
    /// Each call gives a new path under the temp folder: "N" formats the Guid as 32 hex digits with
    /// no hyphens, so tests never share save files. The folder is not created here; Boot is given
    /// the path as is.
    /// </summary>
    static string NewFolder() => Path.Combine(Path.GetTempPath(), "atlyss-menus-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Booting twice on the same folder lets a test check what an earlier session wrote, as the
    /// create, tutorial and settings tests do after their second Boot.
    /// </summary>
    static void Boot(string _folder) => GameScene.Boot(false, _folder); // a later session on the same PC
    /// <summary>
    /// These properties are read again on every access, so after a second Boot they follow the new
    /// MainMenuManager._current instead of keeping the old one.
    /// </summary>
    static MainMenuManager Menu => MainMenuManager._current;
    /// <summary>
    /// Creation and select are components on the main menu manager's own object, not separate
    /// singletons.
    /// </summary>
    static CharacterCreationManager Creation => Menu.GetComponent<CharacterCreationManager>();
    static CharacterSelectManager Select => Menu.GetComponent<CharacterSelectManager>();
    static List<CharacterSelectListDataEntry> Entries => Play.Field<List<CharacterSelectListDataEntry>>(Select, "_characterSelectEntries");
    /// <summary>
    /// onClick.Invoke runs the listeners without checking interactable, so tests that care assert
    /// interactable first.
    /// </summary>
    static void Click(object _owner, string _button) => Play.Field<Button>(_owner, _button).onClick.Invoke();
    /// <summary>
    /// The key is held for one frame and released for the next, so the press and the release each
    /// fall in a frame of their own.
    /// </summary>
    static void Press(KeyCode _key) { StandIn.SetKey(_key, true); StandIn.Frame(); StandIn.SetKey(_key, false); StandIn.Frame(); }
    static CharacterFile[] Files => Play.Field<CharacterFile[]>(ProfileDataManager._current, "_characterFiles");
    /// <summary>No exception from game code (but the expected Console.KeyAvailable one); in the world, only from the named classes.</summary>
    static void NoGameErrors(params string[] _from)
    {
        // The Console_GetInput InvalidOperationException is always dropped. With no names, every
        // other error counts. With names, only errors whose stack trace has " Name." count: for
        // example " InGameUI." matches a frame in InGameUI but not in a class that merely ends
        // with that name.
        List<Exception> _errors = StandIn.Errors.FindAll(e => !(e is InvalidOperationException && e.StackTrace.Contains("Console_GetInput"))
            && (_from.Length == 0 || Array.Exists(_from, c => e.StackTrace.Contains(" " + c + "."))));
        // The failure message joins every kept error, one per line, so all of them show at once.
        Assert.True(_errors.Count == 0, string.Join("\n", _errors.ConvertAll(e => e.ToString())));
    }
    /// <summary>
    /// World tests pass this list so that only errors thrown from these menu, profile, tutorial,
    /// network and settings classes fail them.
    /// </summary>
    static readonly string[] InWorldMenuCode = { "TutorialManager", "TutorialTrigger", "ProfileDataManager", "InGameUI", "LoadSceneManager", "MainMenuManager", "CharacterSelectManager", "AtlyssNetworkManager", "SettingsManager" };
    #endregion

    [Fact]
    public void Boot_NavigatesMenus_OpensSettings_AndQuits()
    {
        Play.Boot();
        Assert.Equal(MainMenuCondition.MainMenu, Menu._mainMenuCondition);
        Assert.Equal(Application.version, Play.Field<Text>(Menu, "_versionDisplayText").text);
        Assert.True(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);

        // Host mode 0 comes before the condition change, so the select screen's header reads
        // "Singleplayer".
        Menu.Set_HostMode(0);
        Menu.Set_MenuCondition(1); // "Singleplayer"
        // Two frames let the menu switch canvases before the checks.
        Play.Frames(2);
        Assert.True(Menu._characterSelectUIObject.activeSelf);
        Assert.False(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);
        Assert.Equal("Singleplayer", Play.Field<Text>(Select, "_gameModeTypeHeader").text);

        // Going back to the main menu first means settings opens from, and Escape returns to, the
        // main menu canvas.
        Menu.Set_MenuCondition(0); // "Return"
        Menu.Open_SettingsMenu();
        StandIn.Frame();
        Assert.True(SettingsManager._current._isOpen);
        Assert.False(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);
        Press(KeyCode.Escape); // closes settings, back to the main menu
        Assert.False(SettingsManager._current._isOpen);
        Assert.True(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);

        // Quit_Game is observed through StandIn.QuitRequested rather than by the test process
        // exiting.
        Menu.Quit_Game();
        Assert.True(StandIn.QuitRequested);
        NoGameErrors();
    }

    /// <summary>Opens creation from character select on the selected slot, as the "Create" button does.</summary>
    static void OpenCreation()
    {
        // Creation is reached through character select (1, then 2), with a frame after each
        // switch, as the real buttons would do it.
        Menu.Set_MenuCondition(1);
        StandIn.Frame();
        Menu.Set_MenuCondition(2);
        StandIn.Frame();
    }
    /// <summary>
    /// No attribute points are spent here; the create listener is invoked directly, and the later
    /// select and delete tests find the saved file in slot 0.
    /// </summary>
    static void CreateNamed(string _name, int _race = 0)
    {
        OpenCreation();
        Creation.SelectRace(_race);
        Play.Field<InputField>(Creation, "_characterNameInputField").text = _name;
        StandIn.Frame();
        Click(Creation, "_createCharacterButton");
        StandIn.Frame();
    }

    [Fact]
    public void CreateCharacter_SavesRaceNameLooksAttributesAndStartingGear()
    {
        string _folder = NewFolder();
        // A fresh folder means slot 0 starts empty, so the save below goes to characterProfile_0.
        Boot(_folder);
        OpenCreation();
        Creation.SelectRace(0); // Imp
        Play.Field<InputField>(Creation, "_characterNameInputField").text = "Pip";
        Creation.Apply_HairValue(1);
        Creation.Apply_EyeValue(1); // the Imp has one eye texture: wraps to 0
        Play.Field<Slider>(Creation, "_hairHueSlider").value = 0.5f;
        StandIn.Frame();
        Button _create = Play.Field<Button>(Creation, "_createCharacterButton");
        Assert.False(_create.interactable); // 10 unspent points

        Click(Creation, "_statRollButton"); // roll spends all points at random
        // Play.Until waits up to 500 frames for the roll to finish and names what it waited for if
        // it fails.
        Play.Until(() => !Play.Field<bool>(Creation, "_isRollingStats"), 500, "the roll to end");
        Assert.Equal(0, Play.Field<int>(Creation, "_availableAttributePoints"));
        Click(Creation, "_statResetPointButton");
        Assert.Equal(10, Play.Field<int>(Creation, "_availableAttributePoints"));
        // Even i goes to attribute 0 and odd i to attribute 3, so each gets 5 points. From a base
        // of 1 each, that gives 6, 1, 1, 6.
        for (int i = 0; i < 10; i++) Creation.Add_PointToAttribute(i % 2 == 0 ? 0 : 3); // STR +5, VIT +5
        Creation.Add_PointToAttribute(1); // none left: no effect
        // Freeing a VIT point (6 to 5) and spending it on attribute 2 (1 to 2) leaves 6, 1, 2, 5,
        // the array checked after reading the file back.
        Creation.Subtract_PointToAttribute(3);
        Creation.Add_PointToAttribute(2);
        StandIn.Frame();
        Assert.True(_create.interactable);
        _create.onClick.Invoke();
        StandIn.Frame();

        Assert.Equal(MainMenuCondition.CharacterSelect, Menu._mainMenuCondition);
        Assert.True(File.Exists(Application.dataPath + "/profileCollections/characterProfile_0"));
        // After the second Boot, Files holds what was read from disk, not the objects built during
        // creation.
        Boot(_folder); // read back from disk
        CharacterFile _file = Files[0];
        Assert.False(_file._isEmptySlot);
        Assert.Equal("Pip", _file._nickName);
        Assert.Equal("Imp", _file._appearanceProfile._setRaceTag);
        Assert.Equal(1, _file._appearanceProfile._setHairStyle);
        Assert.Equal(0, _file._appearanceProfile._setEye);
        Assert.Equal(0.5f, _file._appearanceProfile._hairColorProfile._hue);
        // Base 1 each, plus 5 to STR, 1 to attribute 2, and 5 net to VIT (5 added, 1 taken back).
        Assert.Equal(new[] { 6, 1, 2, 5 }, Array.ConvertAll(_file._statsProfile._attributes, a => a._attributeValue));
        Assert.Equal(new[] { "Health Potion", "Leather Tunic", "Leather Leggings", "Wood Sword" },
            Array.ConvertAll(_file._inventoryProfile, it => it._itemName));
        NoGameErrors();
    }

    [Fact]
    public void CharacterSelect_ListsSavedSlots_AndSelectingShowsTheCharacter()
    {
        string _folder = NewFolder();
        Boot(_folder);
        CreateNamed("Pip", 0);
        Boot(_folder);
        Menu.Set_MenuCondition(1);
        Play.Frames(2);
        // One entry per slot, including the 14 empty ones.
        Assert.Equal(15, Entries.Count);
        Assert.Equal("Pip", Play.Field<Text>(Entries[0], "_characterNicknameText").text);
        // The info line reads level, race and class: a new character starts at level 1 as a
        // Novice.
        Assert.Equal("Lv-1 Imp Novice", Play.Field<Text>(Entries[0], "_characterInfoText").text);
        Assert.Equal("Empty Slot", Play.Field<Text>(Entries[1], "_characterNicknameText").text);

        Entries[1].Select_CharacterData(); // an empty slot: create, not enter
        StandIn.Frame();
        // Selecting an empty slot still moves the selected file index to it.
        Assert.Equal(1, ProfileDataManager._current.SelectedFileIndex);
        Assert.True(Play.Field<Button>(Select, "_characterCreateButton").interactable);
        Assert.False(Play.Field<Button>(Select, "_enterGameButton").interactable);

        Entries[0].Select_CharacterData();
        StandIn.Frame();
        Assert.Equal("Pip", ProfileDataManager._current._characterFile._nickName);
        Assert.True(Creation._raceDisplayModels[0].gameObject.activeSelf); // the Imp preview
        Assert.False(Creation._raceDisplayModels[1].gameObject.activeSelf);
        Assert.True(Play.Field<Button>(Select, "_enterGameButton").interactable);
        // The selected entry's own button is turned off, so it cannot be picked twice.
        Assert.False(Entries[0]._characterFileSelectButton.interactable); // the selected one
        NoGameErrors();
    }

    [Fact]
    public void DeleteCharacter_NeedsTheTypedName()
    {
        Play.Boot();
        CreateNamed("Pip");
        // CreateNamed already leaves the menu on character select; setting it again makes sure the
        // list is built before slot 0 is picked.
        Menu.Set_MenuCondition(1);
        Entries[0].Select_CharacterData();
        StandIn.Frame();
        Select.Init_DeleteCharacterPrompt(true);
        InputField _confirm = Play.Field<InputField>(Select, "_characterDeleteConfirmInput");
        Button _confirmButton = Play.Field<Button>(Select, "_characterDeleteConfirmButton");
        // A prefix of the name is not enough: the confirm button waits for the exact name.
        _confirm.text = "Pi";
        StandIn.Frame();
        Assert.False(_confirmButton.interactable);
        _confirm.text = "Pip";
        StandIn.Frame();
        Assert.True(_confirmButton.interactable);

        // Init_DeleteCharacter is called directly, as the confirm button would call it.
        Select.Init_DeleteCharacter();
        Play.Frames(2);
        Assert.False(File.Exists(Application.dataPath + "/profileCollections/characterProfile_0"));
        Assert.True(Files[0]._isEmptySlot);
        // Deleting keeps all 15 entries and turns slot 0 back into "Empty Slot".
        Assert.Equal(15, Entries.Count);
        Assert.Equal("Empty Slot", Play.Field<Text>(Entries[0], "_characterNicknameText").text);
        NoGameErrors();
    }

    [Fact]
    public void DisconnectGame_SavesTheCharacter_AndReturnsToTheMenu()
    {
        Play.Boot();
        Play.CreateCharacter("Pip");
        // Host mode 0 is the singleplayer mode the boot test selects.
        Player _player = Play.EnterWorld(0);
        Play.Until(() => !_player._bufferingStatus, 1000, "loading done");
        // The currency is set to an odd value so the save on disconnect can be told apart from the
        // starting amount.
        _player.GetComponent<PlayerInventory>()._heldCurrency = 77;
        InGameUI._current.Disconnect_Game(); // escape menu "Disconnect"
        // The wait needs three things: the main player gone, a menu manager present, and that menu
        // back on the main menu, all within 1000 frames.
        Play.Until(() => !Player._mainPlayer && Menu && Menu._mainMenuCondition == MainMenuCondition.MainMenu, 1000, "the main menu");
        Assert.False(Mirror.NetworkServer.active);
        Assert.False(Mirror.NetworkClient.active);
        // Five more frames let the scene change finish before the active scene's name is checked.
        Play.Frames(5);
        Assert.Equal(GameScene._menuScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(77, Files[0]._currency); // read back from the saved file at menu load
        Assert.Equal("Pip", Files[0]._nickName);
        // Only errors from the in-world menu classes count; errors from other world code are not
        // checked here.
        NoGameErrors(InWorldMenuCode);
    }

    [Fact] // Ctrl+F5 leaves a hosted game at once (no save)
    public void CtrlF5_StopsTheHost_AndReturnsToTheMenu()
    {
        Play.Boot();
        Play.CreateCharacter("Pip");
        // Host mode 1 hosts a server, which is what Ctrl+F5 stops.
        Play.EnterWorld(1);
        // Control is held across the whole F5 press and let go only after F5 is released.
        StandIn.SetKey(KeyCode.LeftControl, true);
        Press(KeyCode.F5);
        StandIn.SetKey(KeyCode.LeftControl, false);
        Play.Until(() => !Player._mainPlayer && Menu && Menu._mainMenuCondition == MainMenuCondition.MainMenu, 300, "the main menu");
        Assert.False(Mirror.NetworkServer.active);
        // Unlike the disconnect test, there is no save check and no error check here.
        Assert.Equal("Stopped hosting Atlyss Server.", Play.Field<Text>(HostConsole._current, "_networkStatusMessage").text);
    }

    [Fact] // The loading screen gives up after 12.65 s without a player
    public void LoadingWithoutAPlayer_TimesOutToTheMenu()
    {
        Play.Boot();
        Play.CreateCharacter("Pip");
        Menu.Set_HostMode(1);
        // Host mode 1 starts the host, but no character file reaches the server, so no player is
        // ever spawned.
        Menu.Init_MultiplayerHost(); // connected, but the character file never reaches the server
        StandIn.Frame();
        LoadSceneManager._current.Init_LoadScreen();
        // Six hundred frames stand for 12 s, so a frame is 0.02 s. The client is still connected
        // here, and the 12.65 s limit falls about 33 frames later, well inside the 100 allowed
        // below.
        Play.Frames(600); // 12 s
        Assert.True(Mirror.NetworkClient.active);
        Play.Until(() => !Mirror.NetworkClient.active, 100, "the timeout");
        Assert.Equal("Connection Timed Out.", Play.Field<Text>(HostConsole._current, "_networkStatusMessage").text);
        Play.Frames(5);
        // Five frames after the disconnect, the menu has returned to the main menu.
        Assert.Equal(MainMenuCondition.MainMenu, Menu._mainMenuCondition);
        NoGameErrors();
    }

    /// <summary>The player walks into the hub's tutorial trigger by the start point: physics calls its OnTriggerEnter with the player's collider.</summary>
    static TutorialTrigger EnterTutorialTrigger()
    {
        // FindObjectOfType returns the first TutorialTrigger it finds, and the test takes it as
        // the hub's trigger.
        TutorialTrigger _trigger = UnityEngine.Object.FindObjectOfType<TutorialTrigger>();
        // The player is moved onto the trigger before the message, so the game sees a believable
        // position.
        Player._mainPlayer.transform.position = _trigger.transform.position;
        // SendMessage calls OnTriggerEnter by name with the player's collider, standing in for the
        // physics step.
        _trigger.gameObject.SendMessage("OnTriggerEnter", Player._mainPlayer.GetComponent<Collider>());
        return _trigger;
    }

    [Fact]
    public void TutorialTip_ShowsOnce_RememberedAcrossSessions()
    {
        string _folder = NewFolder();
        Boot(_folder);
        Play.CreateCharacter("Pip");
        Play.EnterWorld(0);
        Play.Until(() => !LoadSceneManager._current._isLoadingScreen && !Player._mainPlayer._bufferingStatus, 1000, "loading done");
        TutorialTrigger _tip = EnterTutorialTrigger();
        // The tip's own prompt appears in the tutorial text at once.
        Assert.Equal(_tip._tutorialPrompt, TutorialManager._current._tutorialText.text);
        // The tag is written to tutorialProfile.json as soon as the tip shows, not when it fades.
        Assert.Contains(_tip._tutorialTag, File.ReadAllText(Application.dataPath + "/profileCollections/tutorialProfile.json"));
        // At 0.02 s a frame, 600 frames are 12 s, past the 9.5 s display and the fade.
        Play.Frames(600); // the tip shows 9.5 s, then fades
        Assert.True(TutorialManager._current._displayBuffer <= 0f);
        EnterTutorialTrigger();
        // A second entry in the same session does not restart the display buffer.
        Assert.True(TutorialManager._current._displayBuffer <= 0f); // once a session

        Boot(_folder); // next session
        Play.EnterWorld(0);
        Play.Until(() => !LoadSceneManager._current._isLoadingScreen && !Player._mainPlayer._bufferingStatus, 1000, "loading done");
        // The new session reads the finished tags back from the file.
        Assert.Contains(_tip._tutorialTag, TutorialManager._current._finishedTutorialTags);
        EnterTutorialTrigger();
        // In a new session a finished tip never fills the text at all, so it stays empty.
        Assert.Equal(string.Empty, TutorialManager._current._tutorialText.text); // not shown again
        NoGameErrors(InWorldMenuCode);
    }

    [Fact]
    public void SettingsAndKeyRebinding_PersistAcrossSessions()
    {
        string _folder = NewFolder();
        Boot(_folder);
        SettingsManager _settings = SettingsManager._current;
        // Boot alone writes settings.json, before any setting is changed.
        Assert.True(File.Exists(Application.dataPath + "/profileCollections/settings.json"));
        Assert.Equal(KeyCode.Space, InputControlManager.current._jump);
        Menu.Open_SettingsMenu();
        // Seventy frames are 1.4 s, past the 1.25 s delay.
        Play.Frames(70); // the key-bind buttons get their listeners after 1.25 s
        Play.Field<Slider>(_settings, "_masterVolumeSlider").value = 0.25f;
        _settings._invertXAxisToggle.isOn = true;
        // Index 2 selects the input tab, whose key-bind buttons are used below.
        _settings.Set_SettingMenuSelectionIndex(2); // the input tab
        KeyBindButton[] _buttons = Play.Field<KeyBindButton[]>(_settings, "keyBindButtons");
        KeyBindButton _jump = Array.Find(_buttons, b => b._inputReference == "Jump");
        Assert.Equal("Space", _jump._keyBind);
        // Clicking a bind button puts it into listening mode, shown by its label.
        _jump._button.onClick.Invoke();
        StandIn.Frame();
        Assert.Equal("Press a key", _jump._buttonLabel.text);
        // Fifteen frames are 0.3 s.
        Play.Frames(15); // past the bind buffer
        // J is held for one frame and taken as the new jump key.
        StandIn.SetKey(KeyCode.J, true);
        StandIn.Frame();
        StandIn.SetKey(KeyCode.J, false);
        Assert.Equal("J", _jump._keyBind);
        // The rebind reaches InputControlManager at once, before any save.
        Assert.Equal(KeyCode.J, InputControlManager.current._jump);
        _settings.Save_SettingsData(); // "Apply"
        Play.Frames(15);
        // Escape closes settings only after the save, so the change is kept.
        Press(KeyCode.Escape);
        Assert.False(_settings._isOpen);

        Boot(_folder); // next session
        Assert.Equal(KeyCode.J, InputControlManager.current._jump);
        Assert.Equal(0.25f, Play.Field<Slider>(SettingsManager._current, "_masterVolumeSlider").value);
        Assert.True(SettingsManager._current._invertXAxisToggle.isOn);
        // The invert toggle is restored, and so is the input flag it drives.
        Assert.True(InputControlManager.current._invert_HorizInput);
        NoGameErrors();
    }

    #region Rules the menus rest on
    [Fact] // The main menu loads the saved host settings, cleaning a bad name and clamping the slots
    public void MainMenu_LoadsHostSettings_CleansNameAndClampsConnections()
    {
        string _folder = NewFolder();
        // The profileCollections folder is made before Boot, so the game finds this host settings
        // file on its first read.
        Directory.CreateDirectory(Path.Combine(_folder, "profileCollections"));
        File.WriteAllText(Path.Combine(_folder, "profileCollections", "hostSettings.json"),
            "{ \"_serverName\": \"<b>Mine</b>\", \"_serverPassword\": \"pw\", \"_serverMotd\": \"hi\", \"_maxAllowedConnections\": 40 }");
        Boot(_folder);
        // A name holding markup is replaced by "Atlyss Server" as a whole, not just stripped of
        // its tags.
        Assert.Equal("Atlyss Server", AtlyssNetworkManager._current._serverName);
        Assert.Equal("pw", AtlyssNetworkManager._current._serverPassword);
        // The requested 40 connections are clamped to 16, and the input field shows the clamped
        // value.
        Assert.Equal(16, AtlyssNetworkManager._current.maxConnections);
        Assert.Equal("16", Play.Field<InputField>(Menu, "_serverMaxConnectionsInput").text);
        Assert.Equal("pw", Play.Field<InputField>(Menu, "_serverPasswordInput").text);
    }

    [Fact] // Creation opens on a random race with an empty name; no name or unspent points keep "Create" off
    public void Creation_NeedsANameAndAllPointsSpent()
    {
        Play.Boot();
        OpenCreation();
        InputField _name = Play.Field<InputField>(Creation, "_characterNameInputField");
        Button _create = Play.Field<Button>(Creation, "_createCharacterButton");
        Assert.Equal(string.Empty, _name.text);
        // Exactly one race preview is active, the race creation opened on.
        Assert.Single(Array.FindAll(Creation._raceDisplayModels, m => m.gameObject.activeSelf));
        Creation.RandomizeCharacterName();
        // A randomized name is one of the current race's default names.
        Assert.Contains(_name.text, Creation._scriptablePlayerRaces[Play.Field<int>(Creation, "_currentRaceSelected")]._raceDefaultNames);
        // Ten points on attribute 1 spend everything, leaving only the name to decide the button.
        for (int i = 0; i < 10; i++) Creation.Add_PointToAttribute(1);
        // A name of only spaces counts as no name.
        _name.text = "   ";
        StandIn.Frame();
        Assert.False(_create.interactable);
        // With no points left, every add button is off; index 0 is checked.
        Assert.False(Play.Field<Button[]>(Creation, "_addPointButtons")[0].interactable);
        Assert.False(Play.Field<Button[]>(Creation, "_subtractPointButtons")[0].interactable); // at 1, cannot go lower
        // Attribute 1, raised above 1, can still be lowered.
        Assert.True(Play.Field<Button[]>(Creation, "_subtractPointButtons")[1].interactable);
        _name.text = "Nib";
        StandIn.Frame();
        Assert.True(_create.interactable);
    }

    [Fact] // A character file is written only while creating (or for the player in game)
    public void SaveProfile_OutsideCreationWithoutAPlayer_WritesNothing()
    {
        Play.Boot();
        Menu.Set_MenuCondition(1);
        // Save is called on character select with no player in the world, so no file is written.
        ProfileDataManager._current.Save_ProfileData();
        Assert.False(File.Exists(Application.dataPath + "/profileCollections/characterProfile_0"));
    }

    [Fact] // Holding the right mouse button turns the preview
    public void CharacterSelect_RightMouseTurnsThePreview()
    {
        Play.Boot();
        Menu.Set_MenuCondition(1);
        StandIn.Frame();
        Transform _base = Play.Field<Transform>(Select, "_baseCamTransform");
        float _before = _base.eulerAngles.y;
        // The axis is set first; without the button held, it must not turn the camera.
        StandIn.SetAxis("Mouse X", 1f);
        Play.Frames(3);
        Assert.Equal(_before, _base.eulerAngles.y); // not without the button
        // Button 1 is the right mouse button.
        StandIn.SetMouseButton(1, true);
        Play.Frames(3);
        Assert.NotEqual(_before, _base.eulerAngles.y);
        // The cursor stays locked only while the button is held.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        StandIn.SetMouseButton(1, false);
        StandIn.Frame();
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact] // Cancelling the prompt clears the typed name and keeps the file
    public void DeletePrompt_Cancel_KeepsTheCharacter()
    {
        Play.Boot();
        CreateNamed("Pip");
        Select.Init_DeleteCharacterPrompt(true);
        Play.Field<InputField>(Select, "_characterDeleteConfirmInput").text = "Pip";
        StandIn.Frame();
        // While the prompt is open, entering the game is off, even with the name typed.
        Assert.False(Play.Field<Button>(Select, "_enterGameButton").interactable);
        // Passing false closes the prompt as a cancel.
        Select.Init_DeleteCharacterPrompt(false);
        StandIn.Frame();
        Assert.Equal(string.Empty, Play.Field<InputField>(Select, "_characterDeleteConfirmInput").text);
        Assert.True(Play.Field<Button>(Select, "_enterGameButton").interactable);
        Assert.True(File.Exists(Application.dataPath + "/profileCollections/characterProfile_0"));
    }

    [Fact] // A key taken from another input unbinds it; closing without saving discards edits; reset restores defaults
    public void KeyBinding_TakenKeyUnbindsTheOther_CloseDiscards_ResetRestores()
    {
        Play.Boot();
        SettingsManager _settings = SettingsManager._current;
        Menu.Open_SettingsMenu();
        Play.Frames(70);
        KeyBindButton[] _buttons = Play.Field<KeyBindButton[]>(_settings, "keyBindButtons");
        KeyBindButton _jump = Array.Find(_buttons, b => b._inputReference == "Jump"), _dash = Array.Find(_buttons, b => b._inputReference == "Dash");
        _jump._button.onClick.Invoke();
        Play.Frames(15);
        StandIn.SetKey(KeyCode.E, true); // the dash key
        StandIn.Frame();
        StandIn.SetKey(KeyCode.E, false);
        // Taking E for jump unbinds it from dash, which then shows "None".
        Assert.Equal("E", _jump._keyBind);
        Assert.Equal("None", _dash._keyBind);
        Assert.Equal(KeyCode.E, InputControlManager.current._jump);
        Assert.Equal(KeyCode.None, InputControlManager.current._dash);

        Play.Field<Slider>(_settings, "_masterVolumeSlider").value = 0.1f;
        Play.Frames(15);
        // Closing without Save_SettingsData drops the slider change, which the next check
        // confirms.
        _settings.Close_SettingsMenu(); // not saved
        Assert.NotEqual(0.1f, Play.Field<Slider>(_settings, "_masterVolumeSlider").value);

        // Reset restores both defaults: jump back to Space, and dash back to E.
        _settings.ResetAllInputs();
        Assert.Equal("Space", _jump._keyBind);
        Assert.Equal(KeyCode.Space, InputControlManager.current._jump);
        Assert.Equal(KeyCode.E, InputControlManager.current._dash);
    }
    #endregion
}
