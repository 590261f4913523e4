// Jobs of combat: weapons, stats and class, loot, creeps, death and respawn.
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class CombatTests
{
    readonly ITestOutputHelper _out;
    public CombatTests(ITestOutputHelper o) { _out = o; }

    static Player EnterField()
    {
        Play.Boot();
        Play.CreateCharacter("Fighter");
        Player _player = Play.EnterWorld(0);
        _player.Cmd_SceneTransport(GameScene._fieldMap, "startPoint", ZoneDifficulty.NORMAL);
        Play.Until(() => _player._playerMapInstance && _player._playerMapInstance._zoneType == ZoneType.Field && !_player._bufferingStatus, 3000, "the player in the field");
        return _player;
    }

    static Creep ActiveCreep()
    {
        Play.Until(() => Object.FindObjectOfType<CreepSpawner>() && Object.FindObjectOfType<CreepSpawner>()._spawnedCreeps.Any(c => c._currentCreepCondition == CreepCondition.ACTIVE && c._spawnInBuffer <= 0), 1500, "an active creep");
        return Object.FindObjectOfType<CreepSpawner>()._spawnedCreeps.First(c => c._currentCreepCondition == CreepCondition.ACTIVE);
    }

    static void EquipWeapon(Player _player, string _name)
    {
        ItemData _item = new ItemData { _itemName = _name, _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 };
        _player.GetComponent<PlayerInventory>().Add_Item(_item);
        Play.Frames(2);
        ItemData _held = _player.GetComponent<PlayerInventory>()._heldItems.First(i => i._itemName == _name);
        _player.GetComponent<PlayerEquipment>().Init_EquipItem(_held);
        Play.Until(() => _player.GetComponent<PlayerCombat>()._equippedWeapon, 300, "the weapon in hand");
    }

    /// <summary>The physics engine's part: a trigger touching a collider calls OnTriggerEnter on the trigger's object (only while both are enabled).</summary>
    static void Touch(Collider _trigger, Collider _other)
    {
        Assert.True(_trigger.enabled && _trigger.gameObject.activeInHierarchy, "the hitbox is on");
        _trigger.gameObject.SendMessage("OnTriggerEnter", _other);
    }

    void Dump()
    {
        foreach (var e in StandIn.Errors.Where(e => !(e is System.InvalidOperationException)).GroupBy(e => e.StackTrace).Select(g => g.First()).Take(20)) _out.WriteLine("ERR " + e.GetType().Name + " " + string.Join(" | ", e.StackTrace.Split('\n').Where(l => !l.Contains("System.")).Take(3)));
        StandIn.Errors.Clear();
    }

    [Fact]
    public void Weapon_AttackHitsCreep_AndDamagesIt()
    {
        Player _player = EnterField();
        EquipWeapon(_player, "Wood Sword");
        PlayerCombat _combat = _player.GetComponent<PlayerCombat>();
        Creep _creep = ActiveCreep();
        int _health = _creep._statusEntity._currentHealth;

        // the attack key: the weapon comes out and a swing starts
        StandIn.SetKey(InputControlManager.current._attack, true);
        Play.Until(() => _player._currentPlayerAction == PlayerAction.ATTACKING, 300, "the swing");
        StandIn.SetKey(InputControlManager.current._attack, false);
        // the swing clip's event opens the hitbox; the hitbox touches the creep
        _player.GetComponent<PlayerVisual>()._raceModelAnimManager.Init_HitboxCollider();
        Play.Frames(3);
        Touch(_combat._meleeHitBox, _creep._creepObject.GetComponentsInChildren<BoxCollider>().First(c => !c.isTrigger));
        Play.Frames(2);
        Assert.True(_creep._statusEntity._currentHealth < _health);
        Assert.Equal(_player, _creep._playerTagged);
    }
}
