// Test helper: boots the game as the host does and acts as a player would (widgets, keys, frames).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // one engine, one game per process

public static class Play
{
    /// <summary>Boots to the main menu with a fresh save folder (as a Steam build with the start's --steam).</summary>
    public static void Boot(bool _server = false, bool _steam = false)
    {
        // Each boot gets its own new folder under the temp path, so characters and settings saved
        // by an earlier test never carry over; the "N" format gives 32 hex digits with no dashes.
        GameScene.Boot(_server, Path.Combine(Path.GetTempPath(), "atlyss-test-" + Guid.NewGuid().ToString("N")), _steam);
    }

    /// <summary>Runs frames until the condition holds (fails the test after the limit).</summary>
    public static void Until(Func<bool> _condition, int _maxFrames = 3000, string _what = "condition")
    {
        // The condition is checked before each frame, so one that already holds costs no frame,
        // and a limit of 0 fails at once.
        for (int i = 0; i < _maxFrames; i++)
        {
            if (_condition()) return;
            StandIn.Frame();
        }
        Assert.Fail("timed out waiting for " + _what);
    }

    public static void Frames(int _count) => StandIn.Frames(_count);

    /// <summary>No game exception thrown from the named classes (the code under test).</summary>
    public static void NoErrorsFrom(params string[] _classes)
    {
        // Matching " Class." with the leading space and trailing dot keeps "Creep" from also
        // matching a class such as "CreepSpawner". Errors without a stack trace never count.
        var _errors = StandIn.Errors.FindAll(e => Array.Exists(_classes, c => e.StackTrace != null && e.StackTrace.Contains(" " + c + ".")));
        Assert.True(_errors.Count == 0, string.Join("\n", _errors.ConvertAll(e => e.ToString())));
    }

    public static T Field<T>(object _target, string _name)
    {
        // DeclaredOnly plus walking up the base types finds private fields declared on a base
        // class, which a lookup on the derived type alone would not return.
        for (Type t = _target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(_name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(_target);
        }
        // Throwing here, not returning default, makes a renamed field fail the test by name.
        throw new MissingFieldException(_target.GetType().Name, _name);
    }

    /// <summary>Creates a character in the first slot through the creation screen, then returns to character select.</summary>
    public static void CreateCharacter(string _name, int _race = 0)
    {
        MainMenuManager _menu = MainMenuManager._current;
        // A frame after each menu step lets the screen that was just opened run its update before
        // the next step uses it.
        _menu.Set_MenuCondition(1);
        StandIn.Frame();
        _menu.Set_MenuCondition(2);
        CharacterCreationManager _creation = _menu.GetComponent<CharacterCreationManager>();
        _creation.SelectRace(_race);
        StandIn.Frame();
        // Typing the name into the field, not setting it on the file, runs the creation screen's
        // own validation on it.
        Field<UnityEngine.UI.InputField>(_creation, "_characterNameInputField").text = _name;
        StandIn.Frame();
        Field<UnityEngine.UI.Button>(_creation, "_createCharacterButton").onClick.Invoke();
        StandIn.Frame();
    }

    /// <summary>Enters the world with the selected character in the given mode (0 singleplayer, 1 host).</summary>
    public static Player EnterWorld(int _hostMode = 0)
    {
        MainMenuManager._current.Set_HostMode(_hostMode);
        MainMenuManager._current.Set_MenuCondition(1);
        StandIn.Frame();
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        // The Unity bool test treats a destroyed main player as absent, so a player torn down
        // while loading does not count.
        Until(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.IN_GAME, 3000, "the player in game");
        return Player._mainPlayer;
    }
}
