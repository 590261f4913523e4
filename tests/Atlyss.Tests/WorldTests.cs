// The world: talk to NPCs, quests, travel between maps, waypoints, dungeons, puzzles, lexicon, day/night.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WorldTests
{
    static Player InHub()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        return Play.EnterWorld(0);
    }

    /// <summary>One key press: down for a frame, then up.</summary>
    static void Press(KeyCode _key)
    {
        StandIn.SetKey(_key, true);
        StandIn.Frame();
        StandIn.SetKey(_key, false);
        StandIn.Frame();
    }

    /// <summary>
    /// Several map scenes can be loaded at once, so lookups keep to the player's own scene.
    /// </summary>
    static T InScene<T>(Player _player) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => c.gameObject.scene == _player.gameObject.scene);

    /// <summary>Walks up to the merchant and presses interact until the dialog opens.</summary>
    static DialogManager TalkToMerchant(Player _player)
    {
        DialogTrigger _merchant = InScene<DialogTrigger>(_player);
        // The player stands 1.5 units from the merchant, with interact held until the dialog
        // opens.
        _player.transform.position = _merchant.transform.position + new Vector3(-1.5f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => DialogManager._current._isDialogEnabled, 200, "the dialog to open");
        StandIn.SetKey(InputControlManager.current._interact, false);
        return DialogManager._current;
    }

    static Text DialogText(DialogManager _dialog) => Play.Field<Text>(_dialog, "_dialogTextField");
    static List<Button> DialogButtons(DialogManager _dialog) => Play.Field<List<Button>>(_dialog, "_selectionButtons");

    [Fact]
    public void TalkToMerchant_TypesDialog_ChoiceOpensShop()
    {
        Player _player = InHub();
        DialogManager _dialog = TalkToMerchant(_player);
        Play.Until(() => DialogText(_dialog).text == "Welcome to Sanctum, traveler! I trade in potions and fine blades.", 2000, "the first sentence typed");
        Assert.Equal("Merchant", Play.Field<Text>(_dialog, "_characterNameText").text);
        Press(InputControlManager.current._interact);
        Play.Until(() => DialogButtons(_dialog).Count == 3, 2000, "the choices");
        Assert.Equal("What can I do for you?", DialogText(_dialog).text);
        Assert.Contains("Merchant", _dialog._dialogIntroductionTags);
        DialogButtons(_dialog)[0].onClick.Invoke(); // "Let me see your wares."
        Play.Until(() => _dialog._currentDialogUIPrompt == DialogUIPrompt.SHOP, 2000, "the shop prompt");
        Assert.Equal("Merchant", ShopkeepManager._current._scriptShopkeep._shopName);
        Press(KeyCode.Escape);
        Assert.False(_dialog._isDialogEnabled);
        // Escape both closes the dialog and clears the shop.
        Assert.Null(ShopkeepManager._current._scriptShopkeep);
    }

    /// <summary>Talks to the merchant through the intro and picks "Any work for me?": the quest panel opens with its listing.</summary>
    static QuestSelectionManager OpenQuestPanel(Player _player)
    {
        DialogManager _dialog = TalkToMerchant(_player);
        // The dialog may already be past the first sentence, so either state ends the wait.
        Play.Until(() => DialogButtons(_dialog).Count == 3 || DialogText(_dialog).text.StartsWith("Welcome") && DialogText(_dialog).text.EndsWith("blades."), 2000, "the first sentence");
        // Interact is pressed only while the choices are not shown yet.
        if (DialogButtons(_dialog).Count != 3) Press(InputControlManager.current._interact);
        Play.Until(() => DialogButtons(_dialog).Count == 3, 2000, "the choices");
        DialogButtons(_dialog)[1].onClick.Invoke(); // "Any work for me?"
        QuestSelectionManager _quests = QuestSelectionManager._current;
        Play.Until(() => _quests._questSelectionElement.isEnabled, 2000, "the quest panel");
        Play.Frames(5);
        return _quests;
    }

    static void ClickAccept(QuestSelectionManager _quests)
    {
        Play.Frames(30); // the panel's command buffer
        Play.Field<Button>(_quests, "_questAcceptButton").onClick.Invoke();
    }

    [Fact]
    public void Quest_AcceptFromMerchant_ProgressByKillsAndItems_CompleteForRewards()
    {
        Player _player = InHub();
        QuestSelectionManager _quests = OpenQuestPanel(_player);
        QuestListDataEntry _entry = Play.Field<List<QuestListDataEntry>>(_quests, "_questEntries").Single(e => e._scriptableQuest._questName == "Slime Cull");
        _entry.OnPointerDown(null);
        ClickAccept(_quests);
        PlayerQuesting _pQuest = _player.GetComponent<PlayerQuesting>();
        Assert.Equal("Slime Cull", _pQuest._questProgressData.Single()._questTag);
        Play.Until(() => QuestTrackerManager._current._questTrackElements.Count == 1, 200, "the quest on the tracker");
        Play.Frames(2);
        Assert.Contains("Slime Gel: (0 / 2)", QuestTrackerManager._current._questTrackElements[0]._trackElementText.text);

        // Four kills are reported, yet the expected progress is 3: reports past the need are not
        // counted.
        for (int i = 0; i < 4; i++) _pQuest.Target_Query_CreepKillProgress("Slime"); // what a slain slime sends its tagger
        _player._pInventory.Add_Item(new ItemData { _itemName = "Slime Gel", _quantity = 2, _maxQuantity = 99, _modifierIndex = -1 });
        Assert.Equal(new[] { 3 }, _pQuest._questProgressData[0]._creepKillProgressValues);
        Assert.True(_pQuest._questProgressData[0]._questComplete);

        int _currency = _player._pInventory._heldCurrency, _exp = _player._pStats._currentExp;
        ClickAccept(_quests); // "Complete Quest"
        Assert.Empty(_pQuest._questProgressData);
        Assert.True(_pQuest._finishedQuests.ContainsKey("Slime Cull"));
        // The quest pays exactly 50 currency.
        Assert.Equal(_currency + 50, _player._pInventory._heldCurrency);
        // Either higher experience or a higher level passes, since a level-up can leave less
        // experience than before.
        Assert.True(_player._pStats._currentExp > _exp || _player._pStats._currentLevel > 1);
        // Completing takes the two gels handed in.
        Assert.DoesNotContain(_player._pInventory._heldItems, it => it._itemName == "Slime Gel");
        Assert.Contains(_player._pInventory._heldItems, it => it._itemName == "Health Potion" && it._quantity >= 3);
    }

    [Fact]
    public void Quest_TriggerQuest_TheFieldShrineOpensDuringTheQuest_WalkingInCompletesIt()
    {
        Player _player = InHub();
        QuestSelectionManager _quests = OpenQuestPanel(_player);
        Play.Field<List<QuestListDataEntry>>(_quests, "_questEntries").Single(e => e._scriptableQuest._questName == "Shrine Visit").OnPointerDown(null);
        ClickAccept(_quests);
        // At most 50 presses to get through the reply; the loop stops once the dialog closes.
        for (int f = 0; f < 50 && DialogManager._current._isDialogEnabled; f++) Press(InputControlManager.current._interact); // through the reply
        Press(KeyCode.Escape); // the escape menu the freed cursor shows: closed, the camera locks again
        PlayerQuesting _pQuest = _player.GetComponent<PlayerQuesting>();
        Assert.False(_pQuest._questProgressData.Single()._questComplete);

        TakePortal(_player, Named<Portal>(_player, "_portal_field"), GameScene._fieldMap);
        QuestTrigger _shrine = InScene<QuestTrigger>(_player);
        NetTrigger _group = _shrine.GetComponent<NetTrigger>(); // in the map's QuestPrefabGroup: on while a player here is on the quest
        Assert.False(_group._deactivateTrigger);
        Assert.True(_shrine.GetComponent<Collider>().enabled);
        Assert.False(_group._deactiveVisualContainer.activeSelf);
        _player.transform.position = _shrine.transform.position; // physics: the player's trigger collider walks in
        // The shrine answers the player's trigger-layer collider, not the CharacterController that
        // WalkInto sends.
        _shrine.gameObject.SendMessage("OnTriggerEnter", _player.GetComponentsInChildren<Collider>().First(c => c.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider")));
        Assert.Equal(new[] { 1 }, _pQuest._questProgressData[0]._triggerProgressValues);
        Assert.True(_pQuest._questProgressData[0]._questComplete);
        Assert.Contains("The old shrine hums as you draw near.", _player.GetComponent<ChatBehaviour>()._chatMessages.Last());
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("QuestTrigger.") || e.StackTrace.Contains("QuestPrefabGroup."));
    }

    [Fact]
    public void Quest_AbandonFromQuestLog_RemovesItAndTheTracker()
    {
        Player _player = InHub();
        QuestSelectionManager _quests = OpenQuestPanel(_player);
        Play.Field<List<QuestListDataEntry>>(_quests, "_questEntries")[0].OnPointerDown(null);
        ClickAccept(_quests);
        Press(KeyCode.Escape);
        Play.Until(() => QuestTrackerManager._current._questTrackElements.Count == 1, 200, "the quest on the tracker");
        Play.Frames(40);
        Press(InputControlManager.current._questMenuHotkey); // the quest log
        QuestMenuCell _log = TabMenu._current._questCell;
        Play.Field<QuestMenuCellSlot[]>(_log, "_questMenuCellSlots")[0].OnPointerClick();
        Play.Until(() => Play.Field<Button>(_log, "_abandonQuestButton").interactable, 200, "the abandon button");
        Play.Field<Button>(_log, "_abandonQuestButton").onClick.Invoke();
        // Abandoning removes the quest at once; the tracker catches up after some frames.
        Assert.Empty(_player.GetComponent<PlayerQuesting>()._questProgressData);
        Play.Frames(40);
        Assert.Empty(QuestTrackerManager._current._questTrackElements);
    }

    static T Named<T>(Player _player, string _name) where T : Component =>
        Object.FindObjectsOfType<T>().First(c => c.gameObject.scene == _player.gameObject.scene && c.name.StartsWith(_name));

    /// <summary>
    /// Arrival counts only once the scene matches, the player is IN_GAME and no longer buffering.
    /// </summary>
    static bool InMap(Player _player, string _map) => _player.gameObject.scene.path == _map && _player._currentGameCondition == GameCondition.IN_GAME && !_player._bufferingStatus;

    /// <summary>Walks up to the object and holds interact until the player is in the map.</summary>
    static void TakePortal(Player _player, Component _portal, string _toMap)
    {
        _player.transform.position = _portal.transform.position + new Vector3(1f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => InMap(_player, _toMap), 1500, "arrival in " + _toMap);
        StandIn.SetKey(InputControlManager.current._interact, false);
        Play.Frames(5);
    }

    /// <summary>What the engine's physics calls when the player's collider walks into a trigger.</summary>
    static void WalkInto(Player _player, Component _trigger)
    {
        _player.transform.position = _trigger.transform.position;
        // The CharacterController is passed as the collider physics would report.
        _trigger.gameObject.SendMessage("OnTriggerEnter", _player.GetComponent<CharacterController>());
    }

    [Fact]
    public void Waypoint_WalkingIn_AttunesAndSaves()
    {
        Player _player = InHub();
        TakePortal(_player, Named<Portal>(_player, "_portal_field"), GameScene._fieldMap);
        WorldPortalWaypoint _waypoint = InScene<WorldPortalWaypoint>(_player);
        Assert.False(_waypoint._isAttuned);
        WalkInto(_player, _waypoint);
        Assert.True(_waypoint._isAttuned);
        Assert.Contains("field", _player._waypointAttunements);
        Assert.Contains("field", ProfileDataManager._current._characterFile._waypointAttunementProfile);
    }

    [Fact]
    public void Travel_PortalToField_BackToHub_ThenWorldPortalPicker()
    {
        Player _player = InHub();
        Assert.Equal(GameScene._hubMap, _player.gameObject.scene.path);
        TakePortal(_player, Named<Portal>(_player, "_portal_field"), GameScene._fieldMap);
        Assert.Equal(ZoneType.Field, _player._playerZoneType);
        Teleporter _teleporter = InScene<Teleporter>(_player); // the field's teleporter sends the walker to its point
        Play.Frames(70); // its start-up buffer
        WalkInto(_player, _teleporter);
        // The teleporter puts the player exactly on its point.
        Assert.Equal(Play.Field<Transform>(_teleporter, "_teleportPoint").position, _player.transform.position);
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("Teleporter."));
        // Attuning the field waypoint here is what puts the field in the world portal's picker.
        WalkInto(_player, InScene<WorldPortalWaypoint>(_player));
        TakePortal(_player, Named<Portal>(_player, "_portal_hub"), GameScene._hubMap);

        // the world portal: walking up opens the zone picker with the attuned zone; pick it, then interact
        WorldPortal _worldPortal = InScene<WorldPortal>(_player);
        _player.transform.position = _worldPortal.transform.position + new Vector3(1f, 0f, 0f);
        // Only the field was attuned in this test, so the picker lists exactly one zone.
        Play.Until(() => ZoneSelectionManager._current._isOpen && ZoneSelectionManager._current._zoneSelectPrefabs.Count == 1, 200, "the zone picker");
        ZoneSelectionEntry _entry = ZoneSelectionManager._current._zoneSelectPrefabs[0].GetComponent<ZoneSelectionEntry>();
        Assert.Equal("Greenfields", _entry._zoneTitleText.text);
        _entry.Select_Entry();
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => InMap(_player, GameScene._fieldMap), 1500, "arrival in the field");
        StandIn.SetKey(InputControlManager.current._interact, false);
    }

    [Fact]
    public void Dungeon_PortalDialogHard_SetsPattern_KeyOpensLockedDoor()
    {
        Player _player = InHub();
        PatternInstanceManager _dungeon = EnterDungeonHard(_player);

        // the locked door needs a key; the key is picked up by interacting; then the door opens and the key is spent
        DoorTrigger _door = Named<DoorTrigger>(_player, "_lockedDoor");
        // Without a key the locked door stays shut.
        Interact(_player, _door);
        Assert.False(_door._isOpen);
        Interact(_player, InScene<DungeonKey>(_player));
        Assert.Equal(1, _dungeon._dungeonKeysAquired);
        Assert.True(InScene<DungeonKey>(_player)._isPickedUp);
        Interact(_player, _door);
        Play.Frames(3);
        Assert.True(_door._isOpen);
        // Opening the door spends the key, bringing the count back to zero.
        Assert.Equal(0, _dungeon._dungeonKeysAquired);
    }

    [Fact]
    public void Dungeon_BossRoomTeleporter_BossFightsAndDies_ChestLootPickedUp_BeamStatueTargets()
    {
        Player _player = InHub();
        PatternInstanceManager _dungeon = EnterDungeonHard(_player);
        Collider _body = _player.GetComponent<CharacterController>();

        // the beam statue (the engine's OnTriggerStay while the player is in its radius) locks on and fires its beam
        BeamStatue _statue = InScene<BeamStatue>(_player);
        _player.transform.position = _statue.transform.position + new Vector3(0f, -1f, 6f);
        // The message is sent inside the predicate so the stay repeats every frame, as the
        // engine's would, until the beam fires.
        Play.Until(() => { _statue.SendMessage("OnTriggerStay", _body); return _statue._isShootingBeam; }, 200, "the beam");
        Assert.Same(_player, _statue._focusedTarget);
        _statue.SendMessage("OnTriggerExit", _body);

        // standing in the boss-room teleporter (OnTriggerStay each frame), alone in the instance: taken into the boss room
        BossRoomTeleporter _teleporter = _dungeon._bossRoomTeleporter;
        Assert.Same(InScene<BossRoomTeleporter>(_player), _teleporter);
        _player.transform.position = _teleporter.transform.position;
        // Being past z 60 is what marks the player as taken into the boss room.
        Play.Until(() => { _teleporter.SendMessage("OnTriggerStay", _body); return _player.transform.position.z > 60f; }, 200, "the teleport");

        // stepping into the boss arena (its and its spawner's OnTriggerStay) starts it: the boss spawns, aggroed on the player
        CreepSpawner _spawner = _dungeon._bossSpawner;
        Play.Until(() => { _spawner.SendMessage("OnTriggerStay", _body); return _spawner._spawnedCreeps.Any(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._aggroedNetObj); }, 1500, "the boss");
        Creep _boss = _spawner._spawnedCreeps.Single();
        Assert.Equal("Slime Diva", _boss._creepDisplayName);
        Assert.IsType<CreepBehavior_slimeDiva>(_boss._creepBehavior);
        Play.Until(() => _dungeon._isBossEngaged, 100, "the fight");
        ItemDropEntity_Chest _chest = _dungeon._bossLootChest;
        Assert.True(_chest._isChestHidden);

        // it fights with its own pattern: an attack, then a hop to another of its nodes, ignoring its target meanwhile
        Play.Until(() => _boss._ignoreAggroedTarget, 600, "the diva's hop");
        Assert.Contains(_boss._pathFindCtrl._target, _boss._pathFindCtrl._pathFindNodes);

        // swings (the clip's hitbox event, the hitbox touching its hurtbox) kill it; the arena ends and shows the boss chest
        Collider _hurtbox = _boss._creepObject.GetComponentsInChildren<BoxCollider>().First(c => !c.isTrigger);
        PlayerCombat _combat = _player.GetComponent<PlayerCombat>();
        // Up to 80 swings of 14 frames each; the loop stops as soon as the boss is dead.
        for (int i = 0; i < 80 && _boss._currentCreepCondition != CreepCondition.DEAD; i++)
        {
            // The y offset puts the player at height 0 whatever the boss's height, 2 units back on
            // z.
            _player.transform.position = _boss.transform.position + new Vector3(0f, -_boss.transform.position.y, -2f); // beside it, wherever it hopped
            // This does what the swing clip's hitbox event does, ahead of the hitbox touching the
            // hurtbox below.
            _player.GetComponent<PlayerVisual>()._raceModelAnimManager.Init_HitboxCollider();
            Play.Frames(2);
            _combat._meleeHitBox.gameObject.SendMessage("OnTriggerEnter", _hurtbox);
            Play.Frames(12);
        }
        Assert.Equal(CreepCondition.DEAD, _boss._currentCreepCondition);
        Play.Until(() => _dungeon._isBossDefeated && !_chest._isChestHidden, 200, "the boss chest");

        // the chest opens on interact and drops the pattern's boss loot, which the player picks up
        Interact(_player, _chest);
        Assert.True(_chest._isChestOpen);
        ItemObject _loot = null; // the table's potion or cap, whichever it rolls
        // The assignment inside the predicate keeps the loot found; an empty name or a tag for
        // another player does not count.
        Play.Until(() => (_loot = Object.FindObjectsOfType<ItemObject>().FirstOrDefault(o => !string.IsNullOrEmpty(o._local_itemData?._itemName) && o._local_taggedID == _player.netIdentity)) != null, 100, "the loot");
        string _name = _loot._local_itemData._itemName;
        // Summed over all stacks, so a pickup that joins an existing stack is still seen.
        int _held = _player._pInventory._heldItems.Where(i => i._itemName == _name).Sum(i => i._quantity);
        _player.transform.position = _loot.transform.position + new Vector3(1f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => _player._pInventory._heldItems.Where(i => i._itemName == _name).Sum(i => i._quantity) > _held, 300, "the loot picked up");
        StandIn.SetKey(InputControlManager.current._interact, false);
        Assert.DoesNotContain(StandIn.Errors, e => new[] { "CreepBehavior", "CreepArena", "BossRoomTeleporter", "BeamStatue", "ItemDropEntity", "ItemObject" }.Any(e.StackTrace.Contains)); // none in the code under test
    }

    /// <summary>Takes the hub's dungeon portal on HARD and waits for the pattern.</summary>
    static PatternInstanceManager EnterDungeonHard(Player _player)
    {
        Portal _portal = Named<Portal>(_player, "_portal_dungeon");
        _player.transform.position = _portal.transform.position + new Vector3(1f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.DUNGEON_PORTAL, 1000, "the dungeon portal panel");
        StandIn.SetKey(InputControlManager.current._interact, false);
        Play.Until(() => DungeonPortalManager._current._isOpen, 100, "the difficulty buttons");
        // The panel is bound to the portal the player walked up to.
        Assert.Equal(_portal, DungeonPortalManager._current._setPortal);
        Play.Field<Button>(DungeonPortalManager._current, "_enterDungeonButton_hard").onClick.Invoke();
        // The HARD button closes the dialog at once, before the transport finishes.
        Assert.False(DialogManager._current._isDialogEnabled);
        Play.Until(() => InMap(_player, GameScene._dungeonMap), 2000, "arrival in the dungeon");

        PatternInstanceManager _dungeon = InScene<PatternInstanceManager>(_player);
        Assert.Equal(ZoneDifficulty.HARD, _dungeon._setDungeonDifficulty);
        Assert.Equal(ZoneType.Dungeon, _player._playerZoneType);
        // The pattern is ready only once it is set and generation has stopped.
        Play.Until(() => _dungeon._setInstancePattern != null && !_dungeon._generatingPattern, 500, "the pattern");
        // HARD is expected to take the first pattern, with its single local object shown.
        Assert.Same(_dungeon._instancePatterns[0], _dungeon._setInstancePattern);
        Assert.True(_dungeon._instancePatterns[0]._localObjects.Single().gameObject.activeInHierarchy);
        return _dungeon;
    }

    [Fact]
    public void Puzzles_TimedTrapTurns_SwitchOpensDoor_BlockPushes_ObjectBreaks()
    {
        Player _player = InHub();
        EnterDungeonHard(_player);
        // the timed trap: every 2 seconds the server's timer turns it, setting its animator's "_on" or "_off" trigger
        TimerNetObject _trap = Named<TimerNetObject>(_player, "_timedFlameTrap");
        // The starting state is read first, so the test waits for a turn and a turn back wherever
        // the timer was.
        bool _on = Play.Field<bool>(_trap, "_isInit");
        Play.Until(() => Play.Field<bool>(_trap, "_isInit") != _on, 150, "the trap to turn");
        // After the turn the animator holds the trigger opposite to the starting state.
        Assert.True(_trap.GetComponent<Animator>().GetBool(_on ? "_off" : "_on"));
        Play.Until(() => Play.Field<bool>(_trap, "_isInit") == _on, 150, "the trap to turn back");
        // standing on the floor switch (the engine's OnTriggerStay each frame) presses it after its step buffer; its NetTrigger opens the door
        FloorSwitch _switch = InScene<FloorSwitch>(_player);
        DoorTrigger _door = Named<DoorTrigger>(_player, "_switchDoor");
        _player.transform.position = _switch.transform.position;
        Collider _feet = _player.GetComponent<CharacterController>();
        // The stay is sent each frame inside the predicate, since the switch presses only after
        // its step buffer.
        Play.Until(() => { _switch.gameObject.SendMessage("OnTriggerStay", _feet); return _door._isOpen; }, 200, "the switch to open the door");
        Assert.True(_switch._isPressed);
        // stepping off releases the switch and the door closes again
        _switch.gameObject.SendMessage("OnTriggerExit", _feet);
        Play.Until(() => !_door._isOpen, 200, "the door to close");
        Assert.False(_switch._isPressed);

        // holding interact at the push block grabs it; pushing (up) moves it one step onto the next nav tile
        PushBlock _block = InScene<PushBlock>(_player);
        Vector3 _from = _block.transform.position;
        // The player stands 8.5 units along z from the block, at ground height (the block's y
        // subtracted out).
        _player.transform.position = _from + new Vector3(0f, -_from.y, 8.5f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => _block.Network_parentPlayer == _player, 200, "the block grabbed");
        StandIn.SetKey(InputControlManager.current._up, true);
        Play.Until(() => !_block._isMoving && Vector3.Distance(_block.transform.position, _from) > 1f, 300, "the block pushed");
        StandIn.SetKey(InputControlManager.current._up, false);
        StandIn.SetKey(InputControlManager.current._interact, false);
        // One push moves the block 15 units on the flat from where it stood before the grab.
        Assert.Equal(15f, Vector3.Distance(_block.transform.position, _from), 2);
        Assert.Equal(_from.y, _block.transform.position.y, 2);

        // a swing's hitbox (a CombatCollider) entering the pot breaks it; the server removes it after 5 seconds
        BreakableObject _pot = InScene<BreakableObject>(_player);
        Collider _hitbox = _player.GetComponentsInChildren<CombatCollider>(true).First().GetComponent<Collider>();
        // A body collider is not a CombatCollider, so the pot stays whole.
        _pot.gameObject.SendMessage("OnTriggerEnter", _player.GetComponent<CharacterController>()); // not a hitbox: nothing
        Assert.False(_pot._isBroken);
        _pot.gameObject.SendMessage("OnTriggerEnter", _hitbox);
        Assert.True(_pot._isBroken);
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), d => d._local_itemData != null && d._local_itemData._itemName != "" && d._local_taggedID == _player.netIdentity); // its loot, for the breaker
        Play.Frames(2);
        Assert.False(_pot.GetComponent<Collider>().enabled);
        // One 6-second frame passes the 5 seconds after which the server removes the broken pot.
        StandIn.Frame(6f);
        Play.Frames(2);
        // Unity's equality reports a destroyed object as null.
        Assert.True(_pot == null);
    }

    [Fact] // The designer's "Generate Dialog File" action, run a second time, keeps the file's text
    public void DialogFile_GeneratedTwice_KeepsItsText()
    {
        InHub();
        ScriptableDialogData _dialog = Resources.Load<ScriptableDialogData>("_NPC/dialog_merchant");
        string _file = Application.dataPath + "/profileCollections/dialogCache/dialogData_" + _dialog._nameTag + ".txt";
        _dialog.Generate_DialogFile();
        string _text = System.IO.File.ReadAllText(_file);
        Assert.Contains("<KEY:", _text);
        _dialog.Generate_DialogFile();
        // The second run must write the same text as the first.
        Assert.Equal(_text, System.IO.File.ReadAllText(_file));
    }

    /// <summary>Walks up to the object and presses interact (then steps back and waits out the command buffer).</summary>
    static void Interact(Player _player, Component _target)
    {
        // The player stands 1 unit along z from the target; the 60 frames let the command buffer
        // run out before the press.
        _player.transform.position = _target.transform.position + new Vector3(0f, 0f, 1f);
        Play.Frames(60);
        Press(InputControlManager.current._interact);
        Play.Frames(3);
    }

    [Fact]
    public void DayNight_ClockTurnsToNight_FieldWeatherTurns_GroveOverridesTheFog()
    {
        Player _player = InHub();
        GameWorldManager _world = GameWorldManager._current;
        // The clock starts at a known 7 PM in daytime, whatever the boot left it at.
        _world._worldTime = WorldTime.DAY; _world._clockSetting = ClockSetting.PM; _world._timeDisplay = 7; // 7 PM
        MapInstance _hub = _player._playerMapInstance;
        for (int i = 0; i < 3; i++) StandIn.Frame(_world._dayNightCycleInterval); // the server clock: one hour per interval
        Assert.Equal(8, _world._timeDisplay);
        Assert.Equal(WorldTime.NIGHT, _world._worldTime);
        Assert.Equal(WorldTime.NIGHT, _hub._instanceWorldTime);
        Assert.Equal(8, _hub._instanceTime);
        // Checked for null first, so a missing sound fails apart from a wrong one.
        Assert.NotNull(_world._dayNightASrc.lastOneShot);
        Assert.Same(_world._wolf, _world._dayNightASrc.lastOneShot); // the hook's night sound
        Assert.Equal(Color.black, RenderSettings.fogColor); // the hub's night sky colour

        // the field's weather turns during play: each interval, a chance to start or stop the rain
        TakePortal(_player, Named<Portal>(_player, "_portal_field"), GameScene._fieldMap);
        MapInstance _field = _player._playerMapInstance;
        ParticleSystem _rain = Play.Field<MapInstanceVisuals>(_field, "_mapVisuals")._weatherParticleSystem;
        bool _weather = _field._isWeatherEnabled;
        // Up to 40 intervals of 45 seconds; the loop stops at the first change of the weather
        // flag.
        for (int i = 0; i < 40 && _field._isWeatherEnabled == _weather; i++) StandIn.Frame(45f);
        Assert.NotEqual(_weather, _field._isWeatherEnabled);
        // One more frame lets the rain particles follow the flag before they are compared.
        StandIn.Frame();
        Assert.Equal(_field._isWeatherEnabled, _rain.isEmitting);

        // the grove's visual override zone: its own fog while the player is inside (physics: the trigger's enter and exit)
        MapVisualOverrideTrigger _grove = InScene<MapVisualOverrideTrigger>(_player);
        WalkInto(_player, _grove);
        Play.Frames(2);
        Assert.True(_field._useOverrideVisuals);
        // Inside the grove the fog is 0.06; after leaving, it returns to the field's 0.03.
        Assert.Equal(0.06f, RenderSettings.fogDensity, 3);
        _grove.gameObject.SendMessage("OnTriggerExit", _player.GetComponent<CharacterController>());
        Play.Frames(2);
        Assert.False(_field._useOverrideVisuals);
        Assert.Equal(0.03f, RenderSettings.fogDensity, 3);
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("MapInstance.") || e.StackTrace.Contains("MapVisualOverrideTrigger."));
    }

    [Fact]
    public void Lexicon_HintPickedUp_HotkeyOpensAndCloses()
    {
        Player _player = InHub();
        PlayerLexicon _lexicon = _player.GetComponent<PlayerLexicon>();
        GameObject _window = Play.Field<GameObject>(_lexicon, "_lexiconWindowObject");
        LexiconTrigger _hint = InScene<LexiconTrigger>(_player);
        _player.transform.position = _hint.transform.position;
        // The hint is picked up by the trigger-layer collider, as with the quest shrine.
        _hint.gameObject.SendMessage("OnTriggerEnter", _player.GetComponentsInChildren<Collider>().First(c => c.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider")));
        Play.Frames(2);
        Press(InputControlManager.current._lexiconHotkey);
        Assert.True(_window.activeSelf);
        Assert.Equal("The Sanctum portal stones answer only to attuned travelers.", Play.Field<Text>(_lexicon, "_lexiconTextField").text);
        Press(InputControlManager.current._lexiconHotkey);
        Assert.False(_window.activeSelf);
    }
}
