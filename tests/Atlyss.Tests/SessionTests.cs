// The main menu and the game session: boot, create a character, enter the world.
using UnityEngine;
using Xunit;

/// <summary>
/// Menu and session flow, each test from a fresh boot.
/// </summary>
public class SessionTests
{
    [Fact]
    public void Boot_ShowsMainMenu_WithVersionAndHostSettings()
    {
        Play.Boot();
        MainMenuManager _menu = MainMenuManager._current;
        Assert.Equal(MainMenuCondition.MainMenu, _menu._mainMenuCondition);
        // The version label shows Application.version.
        Assert.Equal(Application.version, Play.Field<UnityEngine.UI.Text>(_menu, "_versionDisplayText").text);
        // Passes if the host settings were written to disk or loaded into the profile manager.
        Assert.True(System.IO.File.Exists(Application.dataPath + "/profileCollections/hostSettings.json") || ProfileDataManager._current._hostSettingsProfile != null);
    }

    [Fact]
    public void Singleplayer_CreatesCharacter_AndEntersTheWorld()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        Player _player = Play.EnterWorld(0);
        Assert.Equal("Tester", _player._nickname);
        Assert.Equal(GameCondition.IN_GAME, _player._currentGameCondition);
        // Mode 0 enters as a solo host.
        Assert.True(AtlyssNetworkManager._current._soloMode);
    }
}

public class SessionAgainTests
{
    [Fact]
    public void AfterLeavingTheGame_TheSameSessionCanEnterAgain()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        Play.EnterWorld(0);
        InGameUI._current.Disconnect_Game();
        // Leaving counts as finished only once the client stops, the main player is destroyed and
        // a menu is back on MainMenu.
        Play.Until(() => !Mirror.NetworkClient.active && !Player._mainPlayer && MainMenuManager._current && MainMenuManager._current._mainMenuCondition == MainMenuCondition.MainMenu, 3000, "the main menu");
        Play.Frames(5); // the reloaded menu reads the saved characters
        Player _player = Play.EnterWorld(0);
        Assert.Equal("Tester", _player._nickname);
        // The network manager survives the round trip, and the same character enters again.
        Assert.True(AtlyssNetworkManager._current);
    }
}
