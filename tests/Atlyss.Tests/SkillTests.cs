// Skills: cast from the action bar, manage skills, recall and return.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SkillTests
{
    /// <summary>A key held for a few frames, as a finger does, then lifted.</summary>
    static void Press(KeyCode _key) { StandIn.SetKey(_key, true); Play.Frames(4); StandIn.SetKey(_key, false); StandIn.Frame(); }

    /// <summary>
    /// The prompt text is private, so it is read by reflection.
    /// </summary>
    static string ErrorPrompt() => Play.Field<Text>(ErrorPromptTextManager.current, "errorPromptText").text;

    /// <summary>A new character in the hub whose skill library is loaded; levelled to 3 by experience (skill points).</summary>
    static Player EnterWithSkillPoints()
    {
        Play.Boot();
        Play.CreateCharacter("Caster");
        Player _player = Play.EnterWorld(0);
        // Casting can be refused while the arrival is still buffering, so the test also waits for
        // that to end.
        Play.Until(() => _player._pCasting._skillLibrary.Count > 0 && !_player._bufferingStatus, 1000, "the skill library");
        // 400 experience brings a new character to level 3 with 3 skill points, as asserted in the
        // skills-menu test.
        _player._pStats.GainExp(400, 5); // what slain creeps give
        StandIn.Frame();
        return _player;
    }

    /// <summary>Opens the skills tab (its hotkey) and finds the list entry of a skill.</summary>
    static SkillListDataEntry OpenSkillEntry(string _skillName)
    {
        Press(InputControlManager.current._skillMenuHotkey);
        Play.Until(() => TabMenu._current._skillsCell._listDataEntries.Count > 0, 60, "the skill list");
        // First throws if the skill is not in the list, which names a missing skill at once.
        return TabMenu._current._skillsCell._listDataEntries.Cast<SkillListDataEntry>().First(e => e._scriptSkill._skillName == _skillName);
    }

    /// <summary>Ranks Strike up through its list entry's rank-up button and closes the tab menu.</summary>
    static void LearnStrike()
    {
        // A first rank places Strike in slot 0, which the action-bar key tests rely on.
        OpenSkillEntry("Strike").Init_UpgradeSkillRank();
        Play.Frames(2);
        Press(InputControlManager.current._tabMenu);
    }

    static SkillStruct Struct(Player _player, string _skillName) => _player._pCasting._playerSkillStructs.First(s => s._skillName == _skillName);

    /// <summary>Steps beside the slime, facing it.</summary>
    static void StandBeside(Player _player, Creep _slime)
    {
        // Four units back along the slime's forward axis, looking the same way. With the slime at
        // (0,0,0) facing +z, the player stands at (0,0,-4) looking toward it.
        _player.transform.position = _slime.transform.position - _slime.transform.forward * 4f;
        _player.transform.rotation = Quaternion.LookRotation(_slime.transform.forward);
    }

    /// <summary>The physics engine's part: the Strike's hitbox, once up, touches the slime.</summary>
    static void StrikeTouches(Creep _slime)
    {
        Play.Frames(2);
        // Single makes a second or leftover skill object fail the test.
        CombatTests.Touch(Object.FindObjectsOfType<SkillObject>().Single().GetComponentInChildren<CombatCollider>().GetComponent<Collider>(), CombatTests.Hurtbox(_slime));
    }

    [Fact]
    public void ActionBarKey_CastsStrike_ItsHitDamagesASlime_AndRunsItsCooldown()
    {
        Player _player = EnterWithSkillPoints();
        LearnStrike();
        _player.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL); // out to the field's slimes
        Play.Until(() => _player._playerMapInstance._zoneType == ZoneType.Field && !_player._bufferingStatus, 3000, "the player in the field");
        Creep _slime = CombatTests.ActiveCreep();
        int _health = _slime._statusEntity._currentHealth;
        PlayerCasting _cast = _player._pCasting;
        Assert.Equal("Strike", _cast._skillLoadoutSlots[0]._scriptSkill._skillName);
        int _mana = _player._statusEntity._currentMana;

        StandBeside(_player, _slime);
        StandIn.SetKey(InputControlManager.current.actionBar_0, true);
        // One frame with the key down starts the cast, so the checks below see it mid-cast.
        StandIn.Frame();
        Assert.True(_cast._isCasting);
        Assert.Equal(PlayerAction.CASTING, _player._currentPlayerAction);
        Assert.Equal("Strike", Play.Field<Text>(ActionBarManager._current, "_castBarTag").text); // the cast bar
        StandIn.SetKey(InputControlManager.current.actionBar_0, false);

        Play.Until(() => !_cast._isCasting, 60, "the cast time to pass");
        // The 5 mana is taken only once the cast completes; the interrupt test shows a cut-short
        // cast costs nothing.
        Assert.Equal(_mana - 5, _player._statusEntity._currentMana);
        SkillObject _object = Object.FindObjectsOfType<SkillObject>().Single();
        Assert.Equal("Strike", _object._scriptSkill._skillName);
        Assert.Same(_player, _object._parentPlayer);
        // Right after the cast, Strike's cooldown is between 3 and 4 seconds.
        Assert.InRange(_cast._skillCoolDowns[0], 3f, 4f);
        StrikeTouches(_slime);

        Press(InputControlManager.current.actionBar_0); // again, while it cools down
        Assert.False(_cast._isCasting);
        Assert.Equal("On Cooldown", ErrorPrompt());
        Play.Until(() => _cast._skillCoolDowns[0] <= 0, 250, "the cooldown to run out");
        // The skill object is destroyed by the time the cooldown runs out.
        Assert.False(_object); // the strike's object is gone
        // At most two extra strikes, and only while the slime's health is unchanged.
        for (int i = 0; i < 2 && _slime._statusEntity._currentHealth >= _health; i++) // a strike can miss (the slime's evasion roll): strike again
        {
            StandBeside(_player, _slime);
            Press(InputControlManager.current.actionBar_0);
            Play.Until(() => !_cast._isCasting, 60, "the cast time to pass");
            StrikeTouches(_slime);
            Play.Until(() => _cast._skillCoolDowns[0] <= 0, 250, "the cooldown to run out");
        }
        Assert.True(_slime._statusEntity._currentHealth < _health);
        Play.NoErrorsFrom("CombatCollider");
    }

    [Fact]
    public void SkillsMenu_RanksUpStrike_DragsItToAnotherSlot_AndUnassignsIt()
    {
        Player _player = EnterWithSkillPoints();
        PlayerStats _stats = _player._pStats;
        // Level 3 from EnterWithSkillPoints gives 3 points, and the rank-up below spends 1.
        Assert.Equal(3, _stats._currentSkillPoints);
        SkillListDataEntry _entry = OpenSkillEntry("Strike");

        _entry.Init_UpgradeSkillRank(); // the rank-up button
        Play.Frames(2);
        Assert.Equal(1, Struct(_player, "Strike")._rank);
        Assert.Equal(2, _stats._currentSkillPoints);
        Assert.Equal(0, Struct(_player, "Strike")._loadoutIndex); // a first rank goes to the first open slot
        Assert.Contains(ProfileDataManager._current._characterFile._skillsProfile._setSkillsProfile, s => s._skillName == "Strike" && s._rank == 1); // saved

        // drag the icon (left button down on it) onto slot 3 and let go
        StandIn.SetMouseButton(0, true);
        // The left button held on the icon starts a drag.
        _entry.OnClick_SkillIcon();
        // Hovering slot index 2, the third slot, makes it the drop target when the button is
        // released.
        ActionBarManager._current.Init_SkillToolTip(2);
        StandIn.Frame();
        StandIn.SetMouseButton(0, false);
        Play.Frames(2);
        Assert.Equal(2, Struct(_player, "Strike")._loadoutIndex);
        Assert.Equal("Strike", _player._pCasting._skillLoadoutSlots[2]._scriptSkill._skillName);
        // Dragging moves the skill: its old slot is emptied.
        Assert.Null(_player._pCasting._skillLoadoutSlots[0]._scriptSkill);

        // right-click the icon: the prompt's Unassign button
        ActionBarManager._current.Disable_SkillToolTip();
        StandIn.SetMouseButton(1, true);
        _entry.OnClick_SkillIcon();
        StandIn.SetMouseButton(1, false);
        // The prompt opens within the click itself, before any frame.
        Assert.True(TabMenu._current._skillsCell._itemPromptWindowElement.isEnabled);
        Play.Frames(1);
        Play.Field<Button>(TabMenu._current._skillsCell, "_unassignSkillButton").onClick.Invoke();
        Play.Frames(2);
        Assert.False(Struct(_player, "Strike")._isAppliedToLoadout);
        Assert.All(_player._pCasting._skillLoadoutSlots, s => Assert.Null(s._scriptSkill));
    }

    [Fact]
    public void Recall_FromField_GoesToHub_AndRecallPortal_ReturnsToField()
    {
        Play.Boot();
        Play.CreateCharacter("Traveller");
        Player _player = Play.EnterWorld(0);
        _player.Cmd_SceneTransport(GameScene._fieldMap, "respawnPoint", ZoneDifficulty.NORMAL); // as a portal to the field does
        Play.Until(() => _player.gameObject.scene.path == GameScene._fieldMap && !_player._bufferingStatus && _player._playerZoneType == ZoneType.Field, 2000, "the field");

        Press(InputControlManager.current._recall);
        // The recall key casts the dedicated recall skill, not a loadout slot.
        Assert.Same(_player._pCasting._recallSkill, _player._pCasting._currentCastSkill);
        Play.Until(() => _player.gameObject.scene.path == GameScene._hubMap && !_player._bufferingStatus, 1000, "the hub");
        // Recall remembers the map and spawn point it left from, for the return portal.
        Assert.Equal(GameScene._fieldMap, _player._recalledMapInstance);
        Assert.Equal("respawnPoint", _player._recalledSpawnPointTag);

        RecallPortal _portal = Object.FindObjectOfType<RecallPortal>();
        Play.Until(() => _portal._isPortalOpen, 10, "the recall portal to open");
        // One unit from the portal, close enough for interact to reach it.
        _player.transform.position = _portal.transform.position + Vector3.forward; // walk up to the portal and press interact
        Play.Frames(60); // the arrival's buffers run out
        Press(InputControlManager.current._interact);
        Play.Until(() => _player.gameObject.scene.path == GameScene._fieldMap && !_player._bufferingStatus, 1000, "the field again");
        // The portal returns the player to the spawn point remembered at recall.
        Assert.Equal("respawnPoint", _player._cachedSpawnPointTag);
    }

    [Fact]
    public void Casting_AttackKey_InterruptsTheCast_WithoutCostOrCooldown()
    {
        Player _player = EnterWithSkillPoints();
        LearnStrike();
        PlayerCasting _cast = _player._pCasting;
        int _mana = _player._statusEntity._currentMana;
        Press(InputControlManager.current.actionBar_0);
        Assert.True(_cast._isCasting);

        Press(InputControlManager.current._attack);
        Assert.False(_cast._isCasting);
        Assert.Equal("Interrupted", ErrorPrompt());
        // Even 40 frames later, an interrupted cast has taken no mana and started no cooldown.
        Play.Frames(40);
        Assert.Equal(_mana, _player._statusEntity._currentMana);
        // Exactly zero: an interrupted cast starts no cooldown.
        Assert.Equal(0f, _cast._skillCoolDowns[0]);
        Assert.Empty(Object.FindObjectsOfType<SkillObject>());
    }

    [Fact]
    public void Casting_Refused_EmptySlot_RecallInTheHub_NotEnoughMana()
    {
        Player _player = EnterWithSkillPoints();
        LearnStrike();
        PlayerCasting _cast = _player._pCasting;

        Press(InputControlManager.current.actionBar_1);
        Assert.Equal("No Skill", ErrorPrompt());
        Play.Frames(60); // the global cooldown of the refused try
        Press(InputControlManager.current._recall);
        Assert.Equal("Cannot Recall Here", ErrorPrompt());
        _player._statusEntity.Change_Mana(4); // Strike costs 5
        Play.Frames(60);
        Press(InputControlManager.current.actionBar_0);
        Assert.Equal("Not Enough Mana", ErrorPrompt());
        Assert.False(_cast._isCasting);
    }

    [Fact]
    public void SkillBook_RankUpNeedsPointsAndLevel_ClearLoadoutEmptiesTheBar()
    {
        Player _player = EnterWithSkillPoints(); // level 3, 3 points
        SkillListDataEntry _entry = OpenSkillEntry("Strike");
        _entry.Init_UpgradeSkillRank();
        Play.Frames(10);
        _entry.Init_UpgradeSkillRank(); // rank 2 asks for level 4
        Play.Frames(10);
        // The refused rank-up keeps both the rank and the points unchanged.
        Assert.Equal(1, Struct(_player, "Strike")._rank);
        Assert.Equal(2, _player._pStats._currentSkillPoints);

        TabMenu._current._skillsCell.Clear_SkillLoadout(); // the Clear button
        Play.Frames(2);
        Assert.False(Struct(_player, "Strike")._isAppliedToLoadout);
        Assert.All(_player._pCasting._skillLoadoutSlots, s => Assert.Null(s._scriptSkill));
        Assert.Equal(1, Struct(_player, "Strike")._rank); // clearing the bar keeps the ranks
    }

    [Fact]
    public void SkillScroll_TeachesABonusSkill_AndUnlearnRemovesIt()
    {
        Player _player = EnterWithSkillPoints();
        PlayerInventory _inventory = _player._pInventory;
        _inventory.Add_Item(new ItemData { _itemName = "Second Wind Scroll", _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 });
        ItemData _scroll = _inventory._heldItems.First(i => i._itemName == "Second Wind Scroll");

        // The item is looked up by name and cast to a consumable, which throws if it is anything
        // else.
        _inventory.Init_UseConsumable((ScriptableConsumable)GameManager._current.LocateItem(_scroll._itemName), _scroll); // the item's Use
        Play.Frames(2);
        Assert.Contains("Second Wind", _player._pCasting._bonusSkillTags);
        Assert.Contains(_player._pCasting._skillLibrary, s => s._skillTag == "Second Wind");
        // Using the scroll consumes it from the inventory.
        Assert.DoesNotContain(_inventory._heldItems, i => i._itemName == "Second Wind Scroll");
        Assert.Contains("Second Wind", ProfileDataManager._current._characterFile._skillsProfile._bonusSkillProfile); // saved

        SkillListDataEntry _entry = OpenSkillEntry("Second Wind");
        Play.Frames(2);
        // Bonus skills offer Unlearn in their prompt instead of Unassign.
        Assert.True(_entry._isBonusSkillStruct);
        StandIn.SetMouseButton(1, true); // right-click: the prompt's Unlearn button
        _entry.OnClick_SkillIcon();
        StandIn.SetMouseButton(1, false);
        Play.Frames(1);
        Play.Field<Button>(TabMenu._current._skillsCell, "_unlearnSkillButton").onClick.Invoke();
        Play.Frames(2);
        Assert.DoesNotContain("Second Wind", _player._pCasting._bonusSkillTags);
        Assert.DoesNotContain(_player._pCasting._skillLibrary, s => s._skillTag == "Second Wind");
    }
}
