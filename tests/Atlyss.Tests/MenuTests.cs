// Jobs of the menus: boot and navigation, character creation, select and delete, leaving the game, tutorial tips,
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
    static string NewFolder() => Path.Combine(Path.GetTempPath(), "atlyss-menus-" + Guid.NewGuid().ToString("N"));
    static void Boot(string _folder) => GameScene.Boot(false, _folder); // a later session on the same PC
    static MainMenuManager Menu => MainMenuManager._current;
    static CharacterCreationManager Creation => Menu.GetComponent<CharacterCreationManager>();
    static CharacterSelectManager Select => Menu.GetComponent<CharacterSelectManager>();
    static List<CharacterSelectListDataEntry> Entries => Play.Field<List<CharacterSelectListDataEntry>>(Select, "_characterSelectEntries");
    static void Click(object _owner, string _button) => Play.Field<Button>(_owner, _button).onClick.Invoke();
    static void Press(KeyCode _key) { StandIn.SetKey(_key, true); StandIn.Frame(); StandIn.SetKey(_key, false); StandIn.Frame(); }
    static CharacterFile[] Files => Play.Field<CharacterFile[]>(ProfileDataManager._current, "_characterFiles");
    static void NoGameErrors() => Assert.Empty(StandIn.Errors.FindAll(e => !(e is InvalidOperationException && e.StackTrace.Contains("Console_GetInput"))));
    #endregion

    [Fact] // J01
    public void J01_Boot_NavigatesMenus_OpensSettings_AndQuits()
    {
        Play.Boot();
        Assert.Equal(MainMenuCondition.MainMenu, Menu._mainMenuCondition);
        Assert.Equal(Application.version, Play.Field<Text>(Menu, "_versionDisplayText").text);
        Assert.True(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);

        Menu.Set_HostMode(0);
        Menu.Set_MenuCondition(1); // "Singleplayer"
        Play.Frames(2);
        Assert.True(Menu._characterSelectUIObject.activeSelf);
        Assert.False(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);
        Assert.Equal("Singleplayer", Play.Field<Text>(Select, "_gameModeTypeHeader").text);

        Menu.Set_MenuCondition(0); // "Return"
        Menu.Open_SettingsMenu();
        StandIn.Frame();
        Assert.True(SettingsManager._current._isOpen);
        Assert.False(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);
        Press(KeyCode.Escape); // closes settings, back to the main menu
        Assert.False(SettingsManager._current._isOpen);
        Assert.True(Play.Field<GameObject>(Menu, "_mainMenuCanvasObject").activeSelf);

        Menu.Quit_Game();
        Assert.True(StandIn.QuitRequested);
        NoGameErrors();
    }
}
