// Jobs of the items: inventory tab, pick-up, consumables, shop, bank, vanity mirror.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Xunit.Abstractions;

public class ItemTests
{
    readonly ITestOutputHelper _out;
    public ItemTests(ITestOutputHelper o) { _out = o; }

    static Player InGame()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        Player _player = Play.EnterWorld(0);
        Play.Frames(5);
        return _player;
    }

    static void Press(KeyCode _key)
    {
        StandIn.SetKey(_key, true);
        Play.Frames(1);
        StandIn.SetKey(_key, false);
        Play.Frames(1);
    }

    static void Click(IPointerDownHandler _target, PointerEventData.InputButton _button)
        => _target.OnPointerDown(new PointerEventData(null) { button = _button });

    static ItemListDataEntry Entry(string _itemName)
        => TabMenu._current._itemCell._listDataEntries.Cast<ItemListDataEntry>().FirstOrDefault(e => e._itemData._itemName == _itemName);

    void Dump()
    {
        foreach (var e in StandIn.Errors.Where(e => !(e is System.InvalidOperationException)).GroupBy(e => e.StackTrace).Take(10)) _out.WriteLine(e.First().ToString());
    }

    [Fact]
    public void InventoryTab_ListsHeldItems_EquipsOne_DropsTheOther()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        _inventory.Add_Item(new ItemData { _itemName = "Leather Cap", _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 });
        Play.Frames(2);

        Press(InputControlManager.current._itemMenuHotkey);
        ItemMenuCell _cell = TabMenu._current._itemCell;
        Assert.True(TabMenu._current._isOpen);
        Assert.True(_cell._menuCellElement.isEnabled);
        Assert.NotNull(Entry("Leather Cap"));
        Assert.NotNull(Entry("Health Potion"));
        Assert.Equal(_inventory._heldItems.Count, _cell._listDataEntries.Count);

        Click(Entry("Leather Cap"), PointerEventData.InputButton.Right);
        Assert.True(_cell._itemPromptWindowElement.isEnabled);
        Play.Field<UnityEngine.UI.Button>(_cell, "_equipItemButton").onClick.Invoke();
        Play.Frames(3);
        Assert.True(_inventory._heldItems.First(i => i._itemName == "Leather Cap")._isEquipped);
        Assert.Equal("Leather Cap", _player._pEquipment._equipSyncStruct._helmTag);

        Click(Entry("Health Potion"), PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_cell, "_dropItemButton").onClick.Invoke();
        Play.Frames(3);
        Assert.DoesNotContain(_inventory._heldItems, i => i._itemName == "Health Potion");
        Assert.Null(Entry("Health Potion"));
        Assert.Contains(Object.FindObjectsOfType<Net_ItemObject>(), o => o._syncItemData._itemName == "Health Potion");
        Dump();
    }
}
