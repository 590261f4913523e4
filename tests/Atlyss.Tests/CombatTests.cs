// Combat: weapons, attribute points and class, chests and loot, creeps, death and respawn.
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests
{
    /// <summary>
    /// Used by Dump and by the chest test to write diagnostic lines into xUnit's per-test output.
    /// </summary>
    readonly ITestOutputHelper _out;
    public CombatTests(ITestOutputHelper o) { _out = o; }

    #region Helpers
    /// <summary>A new character whose save holds these stats (as a character that played before), entered in singleplayer.</summary>
    static Player Enter(int _level = 1, int _exp = 0)
    {
        // The fresh save's slot 0 has its level and exp overwritten in the cached array. This must
        // happen before EnterWorld(0), so the player enters with those stats.
        Play.Boot();
        Play.CreateCharacter("Fighter");
        CharacterFile _file = Play.Field<CharacterFile[]>(ProfileDataManager._current, "_characterFiles")[0];
        _file._statsProfile._currentLevel = _level;
        _file._statsProfile._currentExp = _exp;
        return Play.EnterWorld(0);
    }

    static Player EnterField(int _level = 1, int _exp = 0)
    {
        // Scene transport does not finish at once, so the helper waits until the player has a map
        // instance of field type and is no longer buffering. The map instance is checked for
        // existence before its zone type is read.
        Player _player = Enter(_level, _exp);
        _player.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => _player._playerMapInstance && _player._playerMapInstance._zoneType == ZoneType.Field && !_player._bufferingStatus, 3000, "the player in the field");
        return _player;
    }

    /// <summary>
    /// Returns whichever CreepSpawner FindObjectOfType yields, so where several spawners exist the
    /// helpers built on it see only that one.
    /// </summary>
    static CreepSpawner Spawner() => Object.FindObjectOfType<CreepSpawner>();

    internal static Creep ActiveCreep()
    {
        // A creep is usable only when it is ACTIVE and its spawn-in buffer has run down to zero or
        // below. The wait and the pick use the same predicate, so First finds a match once Until
        // succeeds.
        Play.Until(() => Spawner() && Spawner()._spawnedCreeps.Any(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._spawnInBuffer <= 0), 1500, "an active creep");
        return Spawner()._spawnedCreeps.First(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._spawnInBuffer <= 0);
    }

    static ItemData Give(Player _player, string _name)
    {
        // Adds one unstackable item (max quantity 1, modifier index -1), then waits two frames
        // before looking it up. First by name returns the earliest held item with that name, which
        // could be one already in the inventory.
        _player.GetComponent<PlayerInventory>().Add_Item(new ItemData { _itemName = _name, _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 });
        Play.Frames(2);
        return _player.GetComponent<PlayerInventory>()._heldItems.First(i => i._itemName == _name);
    }

    static void EquipWeapon(Player _player, string _name)
    {
        // The wait checks only that PlayerCombat has some equipped weapon, not which one. The wand
        // test adds its own check of the name.
        _player.GetComponent<PlayerEquipment>().Init_EquipItem(Give(_player, _name));
        Play.Until(() => _player.GetComponent<PlayerCombat>()._equippedWeapon, 300, "the weapon in hand");
    }

    /// <summary>The physics engine's part: a trigger touching a collider calls OnTriggerEnter on the trigger's object (only while both are enabled).</summary>
    internal static void Touch(Collider _trigger, Collider _other)
    {
        // Checks the engine's rule that disabled or inactive triggers get no contact, so a hitbox
        // that never opened fails here instead of silently dealing no damage.
        Assert.True(_trigger.enabled && _trigger.gameObject.activeInHierarchy, "the hitbox is on");
        _trigger.gameObject.SendMessage("OnTriggerEnter", _other);
    }

    /// <summary>
    /// The hurtbox is the first non-trigger BoxCollider under the creep's model. Trigger boxes are
    /// skipped.
    /// </summary>
    internal static Collider Hurtbox(Creep _creep) => _creep._creepObject.GetComponentsInChildren<BoxCollider>().First(c => !c.isTrigger);

    /// <summary>One swing: the swing clip's event opens the player's hitbox, which touches the creep.</summary>
    static void Swing(Player _player, Creep _creep)
    {
        // Init_HitboxCollider is called directly, as the animation event would call it. Two frames
        // let the hitbox open before the touch, and the twelve frames after give the hit time to
        // apply before another swing.
        _player.GetComponent<PlayerVisual>()._raceModelAnimManager.Init_HitboxCollider();
        Play.Frames(2);
        Touch(_player.GetComponent<PlayerCombat>()._meleeHitBox, Hurtbox(_creep));
        Play.Frames(12);
    }

    static void Kill(Player _player, Creep _creep)
    {
        // At most 60 swings. Misses count toward that limit, and a creep still alive after them
        // fails the assert instead of looping forever.
        for (int i = 0; i < 60 && _creep._currentCreepCondition != CreepCondition.DEAD; i++) Swing(_player, _creep);
        Assert.Equal(CreepCondition.DEAD, _creep._currentCreepCondition);
    }

    /// <summary>The creep's attack clip turns its hitbox on; the hitbox touches the player.</summary>
    static void CreepHits(Creep _creep, Player _player)
    {
        // Passing true lets GetComponentInChildren find the CombatCollider even on an inactive
        // object. The collider is enabled by hand, and 25 frames pass after the touch.
        Collider _hitbox = _creep._creepObject.GetComponentInChildren<CombatCollider>(true).GetComponent<Collider>();
        _hitbox.enabled = true;
        Touch(_hitbox, _player.GetComponent<CharacterController>());
        Play.Frames(25);
    }

    void Dump()
    {
        // Writes at most 20 errors, one per distinct stack trace, skipping
        // InvalidOperationException and showing up to three stack lines not from System
        // namespaces. It asserts nothing, and clearing the list means the next Dump shows only new
        // errors.
        foreach (var e in StandIn.Errors.Where(e => !(e is System.InvalidOperationException)).GroupBy(e => e.StackTrace).Select(g => g.First()).Take(20)) _out.WriteLine("ERR " + e.GetType().Name + " " + string.Join(" | ", e.StackTrace.Split('\n').Where(l => !l.Contains("System.")).Take(3)));
        StandIn.Errors.Clear();
    }
    #endregion

    [Fact]
    public void WeaponSwing_HitsCreep_AndDamagesIt()
    {
        Player _player = EnterField();
        EquipWeapon(_player, "Wood Sword");
        PlayerCombat _combat = _player.GetComponent<PlayerCombat>();
        Creep _creep = ActiveCreep();
        int _health = _creep._statusEntity._currentHealth;

        // the attack key (pressed, released): the weapon comes out and a swing starts
        StandIn.SetKey(InputControlManager.current._attack, true);
        // The key is held for two frames and then released. The swing is confirmed through the
        // player's action state before any hit is simulated.
        Play.Frames(2);
        StandIn.SetKey(InputControlManager.current._attack, false);
        Play.Until(() => _player._currentPlayerAction == PlayerAction.ATTACKING, 300, "the swing");

        for (int i = 0; i < 3 && _creep._statusEntity._currentHealth >= _health; i++) Swing(_player, _creep); // a swing can miss (the slime's evasion roll)
        Assert.True(_creep._statusEntity._currentHealth < _health);
        // A landed hit records the player as the one who tagged the creep.
        Assert.Equal(_player, _creep._playerTagged);
        Assert.Equal(_player.netIdentity, _creep._aggroedNetObj); // the hit draws its aggro

        // two swings in quick succession (the swing clip's event, 0.08 s apart): the hitbox stays open for the second's full time (0.15 s)
        PlayerModelAnimManager _anim = _player.GetComponent<PlayerVisual>()._raceModelAnimManager;
        _anim.Init_HitboxCollider();
        // Four frames pass between the two calls, which falls inside the first swing's open
        // window.
        Play.Frames(4);
        _anim.Init_HitboxCollider();
        Play.Frames(5); // past the first swing's 0.15 s, within the second's
        Assert.True(_combat._meleeHitBox.enabled, "the second swing's hitbox is still open");
        Play.Frames(5);
        Assert.False(_combat._meleeHitBox.enabled); // then it closes
        Play.NoErrorsFrom("PlayerModelAnimManager", "PlayerCombat");
    }

    /// <summary>The physics engine's part: the player's trigger collider stays inside the creep's line-of-sight capsule.</summary>
    static void InSight(Creep _creep, Player _player) =>
        _creep.GetComponentInChildren<CreepLineOfSight>().gameObject.SendMessage("OnTriggerStay", _player.transform.Find("_triggerCollider").GetComponent<Collider>());

    /// <summary>
    /// Aggro is asserted null before and set after a single OnTriggerStay, so the sight trigger
    /// alone must cause the aggro.
    /// </summary>
    [Fact]
    public void CreepLineOfSight_FindsPlayerInFront_AndAggroes()
    {
        Player _player = EnterField();
        Creep _creep = ActiveCreep();
        // Places the player 15 units along the creep's facing direction, straight in front of it.
        _player.transform.position = _creep.transform.position + _creep.transform.forward * 15f;
        Play.Frames(2);
        Assert.Null(_creep.Network_aggroedNetObj);
        InSight(_creep, _player);
        Assert.Equal(_player.netIdentity, _creep.Network_aggroedNetObj);
        Assert.Empty(StandIn.Errors.FindAll(e => e.StackTrace.Contains("Creep")));
    }

    [Fact]
    public void Slime_LandsOnGround_ChasesPlayerWhoWalksAway_AndItsAttackReaches()
    {
        Player _player = EnterField();
        Creep _creep = ActiveCreep();
        // Grounding is awaited first, because the height, distance and hitbox checks below assume
        // the slime rests on the ground.
        Play.Until(() => _creep._pathFindCtrl._isGrounded, 300, "the slime on the ground");
        Assert.Equal(0f, _creep.transform.position.y, 2); // spawned 5 up, it rests on the ground
        // The player is placed 12 units ahead, and two frames pass so the move is in effect before
        // the sight trigger fires.
        _player.transform.position = _creep.transform.position + _creep.transform.forward * 12f;
        Play.Frames(2);
        InSight(_creep, _player);
        Assert.Equal(_player.netIdentity, _creep.Network_aggroedNetObj);
        StandIn.SetKey(InputControlManager.current._up, true); // the player walks off
        // Forty frames of walking must carry the player past the slime's stopping distance,
        // checked next, so the later close-in is a real chase.
        Play.Frames(40);
        StandIn.SetKey(InputControlManager.current._up, false);
        float _gap = Vector3.Distance(_creep.transform.position, _player.transform.position);
        Assert.True(_gap > _creep._pathFindCtrl._targetStoppingDistance, "walked out of reach: " + _gap);
        // The wait ends only once the slime is within stopping distance and its attack action
        // buffer has been set above zero.
        Play.Until(() => Vector3.Distance(_creep.transform.position, _player.transform.position) <= _creep._pathFindCtrl._targetStoppingDistance && _creep._attackActionBuffer > 0f, 600, "the slime to close in and attack");
        Collider _hitbox = _creep._creepObject.GetComponentInChildren<CombatCollider>(true).GetComponent<Collider>();
        // Bounds.Contains tests the player's pivot point against the hitbox's axis-aligned box.
        Assert.True(_hitbox.bounds.Contains(_player.transform.position), "its attack reaches the player");
        int _health = _player.GetComponent<StatusEntity>()._currentHealth;
        CreepHits(_creep, _player);
        Assert.True(_player.GetComponent<StatusEntity>()._currentHealth < _health);
    }

    [Fact]
    public void RangedWeapon_FiresAProjectile_ThatDamagesTheCreep()
    {
        Player _player = EnterField();
        EquipWeapon(_player, "Slime Wand");
        // EquipWeapon waits only for some weapon, so this wait confirms that the weapon is the
        // wand.
        Play.Until(() => _player.GetComponent<PlayerCombat>()._equippedWeapon?._itemName == "Slime Wand", 100, "the wand in hand");
        Creep _creep = ActiveCreep();
        int _health = _creep._statusEntity._currentHealth;
        // Subtracting the creep's height puts the player at ground level, 10 units behind the
        // creep on the z axis.
        _player.transform.position = _creep.transform.position + new Vector3(0f, -_creep.transform.position.y, -10f); // within range of it, wherever it wandered

        // the wand's attack clip fires its ranged event: the weapon's projectile set shoots a ProjectileObject that flies forward
        _player.GetComponent<PlayerVisual>()._raceModelAnimManager.Init_RangedWeaponAttack(0);
        // Single requires exactly one projectile, so a missing or doubled shot fails here.
        ProjectileObject _bolt = Object.FindObjectsOfType<ProjectileObject>().Single();
        Play.Frames(3);
        // The dot product of velocity and the player's forward must exceed 10, so the bolt moves
        // forward at more than 10 units per second along that direction.
        Assert.True(Vector3.Dot(_bolt.GetComponent<Rigidbody>().velocity, _player.transform.forward) > 10f, "it flies forward");

        // it reaches the creep (the engine's trigger touch): the hit damages the creep and stops the projectile
        Touch(_bolt.GetComponent<Collider>(), Hurtbox(_creep));
        Assert.True(_creep._statusEntity._currentHealth < _health);
        Assert.Equal(_player, _creep._playerTagged);
        // A zero velocity afterward shows the hit also stopped the bolt's rigidbody.
        Assert.Equal(Vector3.zero, _bolt.GetComponent<Rigidbody>().velocity);
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("Projectile") || e.StackTrace.Contains("CombatCollider"));
    }

    [Fact]
    public void SpawnerSpawnsSlimes_KilledOneGivesExp_AndRespawns()
    {
        Player _player = EnterField();
        PlayerStats _stats = _player.GetComponent<PlayerStats>();
        Creep _creep = ActiveCreep();
        // The field spawner must hold exactly two creeps.
        Assert.Equal(2, Spawner()._spawnedCreeps.Count);
        Assert.Equal("Slime", _creep._creepDisplayName);
        Assert.Equal(60, _creep._statStruct._maxHealth); // level 1 health curve + the data's bonus
        EquipWeapon(_player, "Wood Sword");
        Spawner().SendMessage("OnTriggerStay", _player.GetComponent<CharacterController>()); // the player walks into the spawner's radius

        Kill(_player, _creep);
        Assert.Equal(20, _stats._currentExp); // gain curve at level 1 (12) + the slime's 8
        Assert.Equal(1, Spawner()._currentKillCount);
        Play.Frames(30); // its loot: coins for the killer only
        // Coins are picked out by a positive currency amount, and the killer by the drop's tagged
        // network identity.
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), d => d._currencyDropAmount > 0 && d._local_taggedID == _player.netIdentity);

        // The wait is on the same Creep object that was killed. It must turn ACTIVE again with its
        // health back at the full 60.
        Play.Until(() => _creep._currentCreepCondition == CreepCondition.ACTIVE, 1000, "the slime to respawn");
        Assert.Equal(60, _creep._statusEntity._currentHealth);
        Dump();
    }

    [Fact]
    public void BossBehaviors_MekboarCharges_GeistLordSummonsItsMinions()
    {
        // the field's Mekboar: hit once (aggroed), next to its target it revs up and charges with its push collider off
        Player _player = EnterField();
        EquipWeapon(_player, "Wood Sword");
        // The Mekboar spawner is matched by its creep's name among the field's spawners, because
        // Spawner() could return a different one.
        CreepSpawner _boars = Object.FindObjectsOfType<CreepSpawner>().Single(s => s._creepToSpawn._creepName == "Mekboar");
        Play.Until(() => _boars._spawnedCreeps.Any(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._spawnInBuffer <= 0), 1500, "the mekboar");
        Creep _boar = _boars._spawnedCreeps[0];
        Assert.IsType<CreepBehavior_Mekboar>(_boar._creepBehavior);
        // Puts the player three units from the boar on z for the swing.
        _player.transform.position = _boar.transform.position + new Vector3(0f, 0f, 3f);
        Swing(_player, _boar);
        // The charge is detected by its effects together: pathing disabled and the push collider's
        // object inactive.
        Play.Until(() => _boar._pathFindCtrl._disablePathing && !_boar._creepPushCollider.gameObject.activeSelf, 300, "the charge");

        // the arena's Geist Lord: after its intro, hit below half health it teleports away and enables its linked minions' spawner
        _player.Cmd_SceneTransport(GameScene._arenaMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => _player._playerZoneType == ZoneType.Arena && !_player._bufferingStatus, 3000, "the player in the arena");
        // The null check skips spawners with no creep set before their name is read.
        CreepSpawner _spawner = Object.FindObjectsOfType<CreepSpawner>().Single(s => s._creepToSpawn && s._creepToSpawn._creepName == "Geist Lord");
        // The Geist Lord's spawner must link exactly one other spawner, which is asserted to start
        // disabled.
        CreepSpawner _minions = _spawner._linkedSpawners.Single();
        Play.Until(() => _spawner._spawnedCreeps.Any(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._isTargetable), 1500, "the geist lord");
        Creep _lord = _spawner._spawnedCreeps[0];
        Assert.IsType<CreepBehavior_GeistLord>(_lord._creepBehavior);
        Assert.True(_minions._disableSpawner);
        _player.transform.position = _lord.transform.position + new Vector3(0f, 0f, 3f);
        // Integer division sets the threshold: with a max health of 151, the loop swings until
        // health is 75 or less, or until 200 steps have passed.
        for (int i = 0; i < 200 && _lord._statusEntity._currentHealth > _lord._statStruct._maxHealth / 2; i++)
            if (_lord._isTargetable) Swing(_player, _lord); else Play.Frames(10); // (it may teleport away when hurt)
        // Exactly two minions must appear once the lord is at half health or below.
        Play.Until(() => _minions._spawnedCreeps.Count == 2, 1500, "the minions");
        Assert.Equal("Slime", _minions._spawnedCreeps[0]._creepDisplayName);
        Assert.DoesNotContain(StandIn.Errors, e => e.StackTrace.Contains("CreepBehavior")); // none in the behaviours' code
    }

    [Fact]
    public void KillLevelsUp_PointsApplied_WeaponRaisesAttack()
    {
        // Starting with 90 exp, the slime's 20 brings the total to 110. Level 2 with 10 exp left
        // means 100 was spent on the level-up and the rest kept.
        Player _player = EnterField(1, 90);
        PlayerStats _stats = _player.GetComponent<PlayerStats>();
        EquipWeapon(_player, "Wood Sword");
        Kill(_player, ActiveCreep());
        Assert.Equal(2, _stats._currentLevel);
        Assert.Equal(10, _stats._currentExp);
        int _points = _stats._currentAttributePoints;
        // At least five points must be available after the level-up; two are spent below.
        Assert.True(_points >= 5);

        // the stats tab: two points into Strength, then Apply
        StatsMenuCell _cell = TabMenu._current._statsCell;
        Play.Until(() => _cell._listDataEntries.Count == 4, 100, "the attribute entries");
        _cell.Apply_StatsCellData();
        // Strength is found by data ID 0, which matches index 0 of _playerAttributes checked
        // below.
        AttributeListDataEntry _strength = _cell._listDataEntries.Cast<AttributeListDataEntry>().First(e => e._dataID == 0);
        int _attack = _stats._statStruct._attackPower;
        // Each click is followed by 10 frames. The points are committed only when
        // Apply_AttributePoints runs.
        for (int i = 0; i < 2; i++) { _strength.Init_ApplyAttributePoint(); Play.Frames(10); }
        _cell.Apply_AttributePoints();
        Play.Frames(2);
        // A value of 3 after two points means Strength started at 1.
        Assert.Equal(3, _stats._playerAttributes[0]._attributeValue);
        Assert.Equal(_points - 2, _stats._currentAttributePoints);
        Assert.True(_stats._statStruct._attackPower > _attack);
        Dump();
    }

    [Fact]
    public void EquippingWeapon_RaisesAttackPower()
    {
        Player _player = Enter();
        PlayerStats _stats = _player.GetComponent<PlayerStats>();
        PlayerEquipment _equipment = _player.GetComponent<PlayerEquipment>();
        ItemData _sword = _player.GetComponent<PlayerInventory>()._heldItems.First(i => i._itemName == "Wood Sword" && i._isEquipped); // the race's starting weapon
        int _attack = _stats._statStruct._attackPower;
        _equipment.Init_UnEquipItem(_sword);
        Play.Frames(5);
        // The sword adds exactly 1 attack power: unequipping lowers it by 1, and re-equipping
        // restores the starting value.
        Assert.Equal(_attack - 1, _stats._statStruct._attackPower); // the sword's stat array is off
        _equipment.Init_EquipItem(_sword);
        Play.Frames(5);
        Assert.Equal(_attack, _stats._statStruct._attackPower);
    }

    [Fact]
    public void ClassTome_InTheHub_MakesAFighter()
    {
        // The character enters at level 10 with no class set.
        Player _player = Enter(10);
        PlayerStats _stats = _player.GetComponent<PlayerStats>();
        Assert.Null(_stats._class);
        ItemData _tome = Give(_player, "Fighter Tome");
        // The consumable's ScriptableConsumable is looked up by name from GameManager and used
        // together with the held entry from Give. That entry must then be gone from the inventory.
        _player.GetComponent<PlayerInventory>().Init_UseConsumable((ScriptableConsumable)GameManager._current.LocateItem("Fighter Tome"), _tome);
        Play.Frames(2);
        Assert.Equal("Fighter", _stats._class._className);
        Assert.DoesNotContain(_player.GetComponent<PlayerInventory>()._heldItems, i => i._itemName == "Fighter Tome");
        Dump();
    }

    [Fact]
    public void OpenChest_DropsLootTaggedToTheOpener()
    {
        Player _player = EnterField();
        ItemDropEntity_Chest _chest = Object.FindObjectOfType<ItemDropEntity_Chest>();
        // The chest must show within the wait before the player interacts with it.
        Play.Until(() => !_chest._isChestHidden, 100, "the chest to show");
        _player.transform.position = _chest.transform.position + Vector3.forward;
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Frames(3);
        StandIn.SetKey(InputControlManager.current._interact, false);
        Play.Until(() => _chest._isChestOpen, 50, "the chest to open");
        // Sixty frames pass before FindObjectsOfType collects the drops.
        Play.Frames(60);
        ItemObject[] _drops = Object.FindObjectsOfType<ItemObject>();
        _out.WriteLine(string.Join(",", _drops.Select(d => d._local_itemData?._itemName + ":" + d._currencyDropAmount + ":" + d._local_taggedID)));
        Assert.Contains(_drops, d => d._local_itemData != null && (d._local_itemData._itemName == "Health Potion" || d._local_itemData._itemName == "Leather Cap") && d._local_taggedID == _player.netIdentity); // the table's consumable or its gear, not both
        Assert.Contains(_drops, d => d._currencyDropAmount > 0);
        Play.NoErrorsFrom("ItemObject", "ItemObjectVisual", "NameTagElement"); // the items lie on the ground

        // the crowns pick themselves up; the HUD tallies them; back in the hub they buy a potion from the merchant
        PlayerInventory _inventory = _player._pInventory;
        // At least 30 crowns must be picked up without any input.
        Play.Until(() => _inventory._heldCurrency >= 30, 300, "the crowns picked up");
        int _crowns = _inventory._heldCurrency;
        // The HUD text must equal the held amount exactly, written as a plain integer.
        Play.Until(() => Play.Field<UnityEngine.UI.Text>(InGameUI._current, "_text_currencyCounter").text == $"{_crowns}", 600, "the HUD's currency");
        _player.Cmd_SceneTransport(GameScene._hubMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => _player.gameObject.scene.path == GameScene._hubMap && !_player._bufferingStatus, 3000, "the hub");
        // The merchant is the first dialog trigger with a FriendlyNPCBehavior in its parents.
        DialogTrigger _merchant = Object.FindObjectsOfType<DialogTrigger>().First(t => t.GetComponentInParent<FriendlyNPCBehavior>());
        _player.transform.position = _merchant.transform.position + new Vector3(-1.5f, 0f, 0f);
        var _choices = Play.Field<System.Collections.Generic.List<UnityEngine.UI.Button>>(DialogManager._current, "_selectionButtons");
        Play.Until(() => { StandIn.SetKey(InputControlManager.current._interact, Time.frameCount % 4 == 0); return _choices.Count > 0; }, 3000, "the merchant's choices"); // interact pressed again and again: it opens the dialog and steps through it
        StandIn.SetKey(InputControlManager.current._interact, false);
        // The first dialog choice is taken, and the shop must then open with entries listed.
        _choices[0].onClick.Invoke();
        Play.Until(() => ShopkeepManager._current._isOpen && ShopkeepManager._current._listDataEntries.Count > 0, 2000, "the shop");
        ShopListDataEntry _potion = ShopkeepManager._current._listDataEntries.First(e => e._scriptableItem._itemName == "Health Potion");
        // The potion entry gets a right-button pointer-down before the purchase button is clicked.
        _potion.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Right });
        Play.Field<UnityEngine.UI.Button>(ShopkeepManager._current, "_purchaseButton").onClick.Invoke();
        Play.Frames(2);
        // One potion costs 15 crowns, so the held currency must be exactly 15 lower than before.
        Assert.Equal(_crowns - 15, _inventory._heldCurrency);
        Play.NoErrorsFrom("ItemObject", "ItemObjectVisual", "PlayerInventory", "InGameUI", "ShopkeepManager", "ShopListDataEntry");
    }

    [Fact]
    public void AngelasTear_HeldOnDeath_RevivesInPlace()
    {
        Player _player = EnterField();
        Give(_player, "Angela's Tear");
        // while alive, the replenish command heals nothing: the tear is for the dead
        _player._statusEntity.Cmd_TakeDamage(10, 0f, DamageWeight.LIGHT, _player.transform.position, Vector3.zero);
        int _hurt = _player._statusEntity._currentHealth;
        Assert.True(_hurt < _player.GetComponent<PlayerStats>()._statStruct._maxHealth);
        _player._statusEntity.Cmd_ReplenishAll();
        Assert.Equal(_hurt, _player._statusEntity._currentHealth);
        Creep _creep = ActiveCreep();
        for (int i = 0; i < 60 && _player._currentPlayerCondition != PlayerCondition.DEAD; i++) CreepHits(_creep, _player);
        Assert.Equal(PlayerCondition.DEAD, _player._currentPlayerCondition);

        // The revive must come with no release prompt used. The player then stays in the field
        // zone at full health.
        Play.Until(() => _player._currentPlayerCondition == PlayerCondition.ACTIVE, 200, "the tear to revive the player");
        Assert.Equal(ZoneType.Field, _player._playerMapInstance._zoneType);
        Assert.Equal(_player.GetComponent<PlayerStats>()._statStruct._maxHealth, _player._statusEntity._currentHealth);
        // The revive uses up the tear.
        Assert.DoesNotContain(_player.GetComponent<PlayerInventory>()._heldItems, i => i._itemName == "Angela's Tear");
    }

    [Fact]
    public void KilledByCreep_ReleaseSoul_RespawnsInTheHub()
    {
        Player _player = EnterField();
        Creep _creep = ActiveCreep();
        for (int i = 0; i < 60 && _player._currentPlayerCondition != PlayerCondition.DEAD; i++) CreepHits(_creep, _player);
        Assert.Equal(PlayerCondition.DEAD, _player._currentPlayerCondition);
        Dump();

        DeathPromptManager _prompt = Object.FindObjectOfType<DeathPromptManager>();
        Play.Until(() => Play.Field<UnityEngine.UI.Button>(_prompt, "_releaseSoulButton").interactable, 500, "the release button");
        Play.Field<UnityEngine.UI.Button>(_prompt, "_releaseSoulButton").onClick.Invoke();
        // The respawn counts only when the map is a Safe zone and the player is ACTIVE at the same
        // time.
        Play.Until(() => _player._playerMapInstance && _player._playerMapInstance._zoneType == ZoneType.Safe && _player._currentPlayerCondition == PlayerCondition.ACTIVE, 3000, "the respawn in the hub");
        Assert.Equal(_player.GetComponent<PlayerStats>()._statStruct._maxHealth, _player._statusEntity._currentHealth);
        Dump();
    }

    [Fact]
    public void DiedInDungeon_ReleaseSoul_RespawnsAtThePatternsRespawnPoint()
    {
        Player _player = Enter();
        _player.Cmd_SceneTransport(GameScene._dungeonMap, "startPoint", ZoneDifficulty.NORMAL);
        // The wait also requires the dungeon's pattern to be set, because its respawn point is
        // read next.
        Play.Until(() => _player._playerMapInstance && _player._playerMapInstance._zoneType == ZoneType.Dungeon && !_player._bufferingStatus
            && _player._playerMapInstance._patternInstance._setInstancePattern != null, 3000, "the player in the dungeon");
        MapInstance _dungeon = _player._playerMapInstance;
        Transform _respawn = _dungeon._patternInstance._setInstancePattern._setRespawnPoint.transform;
        // Moving the respawn point to (7, 0, 7) makes the final position, within 0.5 units, show
        // that this point was used.
        _respawn.position = new Vector3(7f, 0f, 7f);
        _player._statusEntity.Cmd_TakeDamage(10000, 0f, DamageWeight.LIGHT, _player.transform.position, Vector3.zero);
        Play.Until(() => _player._currentPlayerCondition == PlayerCondition.DEAD, 50, "the death");

        DeathPromptManager _prompt = Object.FindObjectOfType<DeathPromptManager>();
        Play.Until(() => Play.Field<UnityEngine.UI.Button>(_prompt, "_releaseSoulButton").interactable, 500, "the release button");
        Play.Field<UnityEngine.UI.Button>(_prompt, "_releaseSoulButton").onClick.Invoke();
        Play.Until(() => _player._currentPlayerCondition == PlayerCondition.ACTIVE, 300, "the respawn");
        // Five frames let the respawn settle before the position is read.
        Play.Frames(5);
        Assert.Same(_dungeon, _player._playerMapInstance); // stays in the dungeon
        Assert.True(Vector3.Distance(_respawn.position, _player.transform.position) < 0.5f, $"at the respawn point, was {_player.transform.position}");
        Assert.Equal(_player.GetComponent<PlayerStats>()._statStruct._maxHealth, _player._statusEntity._currentHealth);
        Dump();
    }

    [Fact]
    public void SoulPearl_RevivesADeadPlayerNearby()
    {
        Play.Boot();
        Play.CreateCharacter("Host");
        Player _host = Play.EnterWorld(1);
        // A second connection is added on the server. It sends a profile message built from the
        // host's file under another nickname, and the server spawns a guest player from it.
        Mirror.NetworkConnectionToClient _conn = Mirror.NetworkServer.AddLocalConnection();
        CharacterFile _file = ProfileDataManager._current._characterFile;
        _conn.SendToServer(new PlayerProfileDataMessage { _nickName = "Guest", _version = _file._version, _password = string.Empty, _currency = _file._currency,
            _vanityStruct = _file._vanityStruct, _statsProfile = _file._statsProfile, _appearanceProfile = _file._appearanceProfile, _skillsProfile = _file._skillsProfile });
        Play.Until(() => _conn.identity, 300, "the guest spawned");
        // Cmd_SetLatency is not public, so it is invoked by reflection with 40 on the guest's
        // Player.
        typeof(Player).GetMethod("Cmd_SetLatency", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(_conn.identity.GetComponent<Player>(), new object[] { 40 });
        Player _guest = _conn.identity.GetComponent<Player>();
        Play.Until(() => _guest._currentGameCondition == GameCondition.IN_GAME, 3000, "the guest in game");
        _guest.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => _guest._playerZoneType == ZoneType.Field && _guest._currentGameCondition == GameCondition.IN_GAME && !_guest._bufferingStatus, 3000, "the guest in the field");
        _guest._statusEntity.Cmd_TakeDamage(10000, 0f, DamageWeight.LIGHT, _guest.transform.position, Vector3.zero);
        // Death is confirmed together with the guest's interact collider object turning active.
        Play.Until(() => _guest._currentPlayerCondition == PlayerCondition.DEAD && _guest._interactColliderObject.activeSelf, 100, "the guest dead");
        // the revive command reaches no one outside the reviver's map, and a missing target is let be
        _host._statusEntity.Cmd_RevivePlayer(_guest);
        _host._statusEntity.Cmd_RevivePlayer(null);
        Play.Frames(2);
        // Both calls were made while the host was on another map, so the guest must still be dead.
        Assert.Equal(PlayerCondition.DEAD, _guest._currentPlayerCondition);

        _host.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => new[] { _host, _guest }.All(p => p._playerZoneType == ZoneType.Field && p._currentGameCondition == GameCondition.IN_GAME && !p._bufferingStatus), 3000, "both in the field");
        Give(_host, "Soul Pearl");
        // One unit on x puts the guest beside the host. Interact is then held until the revive.
        _guest.transform.position = _host.transform.position + new Vector3(1f, 0f, 0f);
        Play.Frames(2);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => _guest._currentPlayerCondition == PlayerCondition.ACTIVE, 200, "the revive");
        StandIn.SetKey(InputControlManager.current._interact, false);
        Assert.Equal(_guest._pStats._statStruct._maxHealth, _guest._statusEntity._currentHealth);
        // The revive uses up the pearl.
        Assert.DoesNotContain(_host._pInventory._heldItems, i => i._itemName == "Soul Pearl");
        // nor does it heal a living player
        _guest._statusEntity.Cmd_TakeDamage(10, 0f, DamageWeight.LIGHT, _guest.transform.position, Vector3.zero);
        int _hurt = _guest._statusEntity._currentHealth;
        Assert.True(_hurt < _guest._pStats._statStruct._maxHealth);
        _host._statusEntity.Cmd_RevivePlayer(_guest);
        Assert.Equal(_hurt, _guest._statusEntity._currentHealth);
        Dump();
    }
}
