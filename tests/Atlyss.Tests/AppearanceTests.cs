// The player's race model: the game's model scripts run every frame on what the model prefab holds.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class AppearanceTests
{
    readonly ITestOutputHelper _out;
    public AppearanceTests(ITestOutputHelper o) { _out = o; }

    /// <summary>
    /// Matching is by substring on "Name.", so a trace line such as "PlayerVisual.Update" counts,
    /// and so does any class whose name ends in one of these names.
    /// </summary>
    static readonly string[] ModelClasses = { "PlayerRaceModel", "RaceModelEquipDisplay", "PlayerModelAnimManager", "PlayerVisual" };

    /// <summary>
    /// An exception with no stack trace is never counted, so only thrown exceptions can fail the
    /// test.
    /// </summary>
    static bool FromModel(Exception e) => e.StackTrace != null && ModelClasses.Any(c => e.StackTrace.Contains(c + "."));

    /// <summary>Runs frames, keeping the model classes' exceptions (the error list holds only the first thousand).</summary>
    static void Run(int _frames, System.Collections.Generic.List<Exception> _found)
    {
        for (int i = 0; i < _frames; i++)
        {
            // Clearing before each single frame means each exception is inspected once, and
            // exceptions from hundreds of earlier frames never pile up in the shared list.
            StandIn.Errors.Clear();
            StandIn.Frame();
            _found.AddRange(StandIn.Errors.Where(FromModel));
        }
    }

    /// <summary>
    /// The key is held for four frames and released for one, so a press and a release each fall in
    /// a frame of their own; exceptions from all five frames go into _found.
    /// </summary>
    static void Press(KeyCode _key, System.Collections.Generic.List<Exception> _found)
    {
        StandIn.SetKey(_key, true);
        Run(4, _found);
        StandIn.SetKey(_key, false);
        Run(1, _found);
    }

    /// <summary>Casts the first action-bar skill and waits for the skill object.</summary>
    static void Cast(Player _player, System.Collections.Generic.List<Exception> _found)
    {
        // The count is taken before the cast so that the later assertion checks for exactly one
        // new SkillObject, whatever earlier casts left alive.
        int _objects = UnityEngine.Object.FindObjectsOfType<SkillObject>().Length;
        StandIn.SetKey(InputControlManager.current.actionBar_0, true);
        Run(1, _found);
        StandIn.SetKey(InputControlManager.current.actionBar_0, false);
        // The cast must already have started within the single frame the key was held.
        Assert.True(_player._pCasting._isCasting);
        // At most 60 further frames are allowed for the cast to finish; if it is still running,
        // the count check below decides the outcome.
        for (int i = 0; i < 60 && _player._pCasting._isCasting; i++) Run(1, _found);
        Assert.Equal(_objects + 1, UnityEngine.Object.FindObjectsOfType<SkillObject>().Length);
    }

    [Fact]
    public void RaceModel_WithWeaponEquipped_RunsFramesWithoutModelErrors()
    {
        var _found = new System.Collections.Generic.List<Exception>();
        Play.Boot();
        Play.CreateCharacter("Model");
        MainMenuManager._current.Set_HostMode(0); // entering the world as Play.EnterWorld does, each frame's errors kept
        MainMenuManager._current.Set_MenuCondition(1);
        Run(1, _found);
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        // The implicit bool check on _mainPlayer comes first, so a player that is not spawned yet
        // does not throw while the condition is read.
        for (int i = 0; i < 3000 && !(Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.IN_GAME); i++) Run(1, _found);
        Player _player = Player._mainPlayer;
        Run(300, _found);
        ItemData _sword = new ItemData { _itemName = "Wood Sword", _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 };
        _player._pInventory.Add_Item(_sword);
        Run(2, _found);
        // The entry equipped is the one found by name in _heldItems after the two frames, not the
        // local _sword object.
        _player._pEquipment.Init_EquipItem(_player._pInventory._heldItems.First(i => i._itemName == "Wood Sword"));
        // This waits up to 300 frames for the combat component to report a weapon, then asserts
        // that it has one.
        for (int i = 0; i < 300 && !_player._pCombat._equippedWeapon; i++) Run(1, _found);
        Assert.NotNull(_player._pCombat._equippedWeapon);
        Run(300, _found);
        Run(1, _found);
        _player._pStats.GainExp(400, 5); // Strike learnt and cast from the action bar, the sword sheathed, then drawn
        Run(2, _found);
        // The skill is chosen by its position in _skillLibrary; FindIndex gives -1 if no skill
        // named Strike is there.
        _player._pCasting.Cmd_UpgradeSkillRank(_player._pCasting._skillLibrary.FindIndex(k => k._scriptSkill._skillName == "Strike"));
        Run(2, _found);
        Cast(_player, _found);
        // After the first cast the sword is asserted to be put away, which is the state the
        // sheathe key later reverses.
        Assert.Equal(WeaponSheatheCondition.PUT_AWAY, _player._pCombat._currentSheathCondition);
        Run(260, _found); // the cooldown
        Press(InputControlManager.current._sheatheWeapon, _found);
        Run(10, _found);
        Assert.Equal(WeaponSheatheCondition.TAKEN_OUT, _player._pCombat._currentSheathCondition);
        Cast(_player, _found);
        Run(100, _found);
        // Up to 20 distinct stack traces are printed with their counts before the assertion, so a
        // failure shows which model code threw and how often.
        foreach (var g in _found.GroupBy(e => e.StackTrace).Take(20)) _out.WriteLine(g.Count() + "x " + g.First());
        Assert.Empty(_found);
    }
}
