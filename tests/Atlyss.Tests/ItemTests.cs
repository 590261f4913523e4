// The items: inventory tab, pick-up, consumables, shop, bank, vanity mirror.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Every test here starts from InGame(), so each one begins with a freshly booted world and a new
/// character before it touches items, the tab menu, the bank, the shop or the mirror.
/// </summary>
public class ItemTests
{

    /// <summary>
    /// Boots the game, creates the character "Tester" and enters the world in mode 0, which the
    /// server tests show is solo mode. The five extra frames let the spawned player settle before a
    /// test reads its inventory.
    /// </summary>
    static Player InGame()
    {
        Play.Boot();
        Play.CreateCharacter("Tester");
        Player _player = Play.EnterWorld(0);
        Play.Frames(5);
        return _player;
    }

    /// <summary>
    /// The one extra frame after the key is released lets the game see the release, so two Press
    /// calls in a row count as two separate presses.
    /// </summary>
    static void Press(KeyCode _key)
    {
        StandIn.SetKey(_key, true); // held for a few frames, as a finger does
        Play.Frames(3);
        StandIn.SetKey(_key, false);
        Play.Frames(1);
    }

    /// <summary>
    /// Calls the handler directly with a pointer event that has no event system and carries only
    /// the button, so no raycast or EventSystem is needed.
    /// </summary>
    static void Click(IPointerDownHandler _target, PointerEventData.InputButton _button)
        => _target.OnPointerDown(new PointerEventData(null) { button = _button });

    /// <summary>
    /// Looks up the list entry of the open tab's item cell by item name. It returns null when no
    /// entry shows that item, which the drop step later relies on to prove the entry was removed.
    /// </summary>
    static ItemListDataEntry Entry(string _itemName)
        => TabMenu._current._itemCell._listDataEntries.Cast<ItemListDataEntry>().FirstOrDefault(e => e._itemData._itemName == _itemName);


    [Fact]
    public void InventoryTab_ListsHeldItems_EquipsOne_DropsTheOther()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        // Modifier index -1 goes with an item that has no stat modifier. The character already
        // holds a Health Potion, which the next steps use.
        _inventory.Add_Item(new ItemData { _itemName = "Leather Cap", _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 });
        Play.Frames(2);

        Press(InputControlManager.current._itemMenuHotkey);
        ItemMenuCell _cell = TabMenu._current._itemCell;
        Assert.True(TabMenu._current._isOpen);
        Assert.True(_cell._menuCellElement.isEnabled);
        Assert.NotNull(Entry("Leather Cap"));
        Assert.NotNull(Entry("Health Potion"));
        // The cell lists one entry per held item, so the counts must match after the cap is added.
        Assert.Equal(_inventory._heldItems.Count, _cell._listDataEntries.Count);
        Entry("Leather Cap").OnPointerEnter(new PointerEventData(null)); // hovering an item shows its tooltip and selects its slot
        Play.Frames(3);
        Play.NoErrorsFrom("ItemListDataEntry", "ItemSlotUI", "ToolTipManager");

        // A right click opens the item prompt window. Its buttons are private fields, so
        // Play.Field reaches them by name.
        Click(Entry("Leather Cap"), PointerEventData.InputButton.Right);
        Assert.True(_cell._itemPromptWindowElement.isEnabled);
        Play.Field<UnityEngine.UI.Button>(_cell, "_equipItemButton").onClick.Invoke();
        Play.Frames(3);
        // Equipping sets the flag on the held item and also writes the cap into the synced
        // equipment slot, so the equipment can be seen from both sides.
        Assert.True(_inventory._heldItems.First(i => i._itemName == "Leather Cap")._isEquipped);
        Assert.Equal("Leather Cap", _player._pEquipment._equipSyncStruct._helmTag);

        Click(Entry("Health Potion"), PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_cell, "_dropItemButton").onClick.Invoke();
        Play.Frames(3);
        // Dropping removes the stack from the inventory and spawns a networked item object in the
        // world, which is found next by its synced item name.
        Assert.DoesNotContain(_inventory._heldItems, i => i._itemName == "Health Potion");
        Assert.Null(Entry("Health Potion"));
        Net_ItemObject _dropped = Object.FindObjectsOfType<Net_ItemObject>().First(o => o._syncItemData._itemName == "Health Potion");

        // close the tab, stand by the dropped potion and press interact: it is picked up again
        Press(InputControlManager.current._tabMenu);
        Play.Frames(120);
        _player.transform.position = _dropped.transform.position + new Vector3(1f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        // Interact stays held until the potion is back in the inventory, with a limit of 300
        // frames. It is released only afterwards, so it does not leak into later input.
        Play.Until(() => _inventory._heldItems.Any(i => i._itemName == "Health Potion"), 300, "the potion picked up");
        StandIn.SetKey(InputControlManager.current._interact, false);
        Assert.True(_dropped._isPickedUp);
        Play.NoErrorsFrom("ItemObject", "ItemObjectVisual", "NameTagElement"); // the potion lay on the ground
    }

    [Fact]
    public void Equipment_Unequip_Transmog_HideHelm()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        PlayerEquipment _equipment = _player._pEquipment;
        _inventory.Add_Item(new ItemData { _itemName = "Leather Cap", _quantity = 1, _maxQuantity = 1, _modifierIndex = -1 });
        // The only Illusion Stone held here is spent by the transmog below.
        _inventory.Add_Item(new ItemData { _itemName = "Illusion Stone", _quantity = 1, _maxQuantity = 99, _modifierIndex = -1 }); // a transmog's price
        Play.Frames(2);
        Press(InputControlManager.current._itemMenuHotkey);
        ItemMenuCell _cell = TabMenu._current._itemCell;
        ItemData _cap = _inventory._heldItems.First(i => i._itemName == "Leather Cap");

        // equip, then the same prompt button reads "Unequip" and takes it off
        Click(Entry("Leather Cap"), PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_cell, "_equipItemButton").onClick.Invoke();
        Play.Frames(3);
        Assert.Equal("Leather Cap", _equipment._equipSyncStruct._helmTag);
        // The second right click and the same equip button now take the cap off, so the helm tag
        // of the equipment ends empty.
        Click(Entry("Leather Cap"), PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_cell, "_equipItemButton").onClick.Invoke();
        Play.Frames(3);
        Assert.False(_cap._isEquipped);
        Assert.True(string.IsNullOrEmpty(_equipment._equipSyncStruct._helmTag));

        // vanity tab: the prompt offers Transmog (not Equip) for the unequipped cap
        Play.Field<UnityEngine.UI.Button>(_cell, "_vanityEquipTabButton").onClick.Invoke();
        Click(Entry("Leather Cap"), PointerEventData.InputButton.Right);
        Assert.True(Play.Field<UnityEngine.UI.Button>(_cell, "_transmogItemButton").gameObject.activeSelf);
        Assert.False(Play.Field<UnityEngine.UI.Button>(_cell, "_equipItemButton").gameObject.activeSelf);
        Play.Field<UnityEngine.UI.Button>(_cell, "_transmogItemButton").onClick.Invoke();
        Play.Frames(3);
        Assert.Equal("Leather Cap", _equipment._vanitySyncStruct._helmTag);
        // The transmog took the single stone, so the whole stack is gone from the inventory.
        Assert.DoesNotContain(_inventory._heldItems, i => i._itemName == "Illusion Stone");

        // hide the helm (the game's command; no UI in the sources calls it)
        _player._pVisual.Cmd_HideArmorRender(0, true);
        Play.Frames(2);
        Assert.True(_player._pVisual._playerAppearanceStruct._hideHelm);
    }

    [Fact]
    public void Consumable_UsedFromTabPrompt_AndFromQuickSlotKey()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        ItemData _potions = _inventory._heldItems.First(i => i._itemName == "Health Potion");
        // Three potions are set so that one can be used from the prompt, one from the quick slot
        // and one for the Regeneration check.
        _potions._quantity = 3;
        Press(InputControlManager.current._itemMenuHotkey);
        ItemMenuCell _cell = TabMenu._current._itemCell;

        Click(Entry("Health Potion"), PointerEventData.InputButton.Right);
        // Health is lowered to 10 first, so a rise to at least 50 can only come from the potion.
        _player._statusEntity.Network_currentHealth = 10;
        Play.Field<UnityEngine.UI.Button>(_cell, "_useItemButton").onClick.Invoke();
        Play.Frames(2);
        Assert.True(_player._statusEntity._currentHealth >= 50);
        Assert.Equal(2, _potions._quantity);

        // drag the potions onto the first quick slot, then wait out the cooldown and press the slot's key
        QuickItemSlot _slot = QuickItemActionBarGUI._current._quickItemSlots[0];
        Click(Entry("Health Potion"), PointerEventData.InputButton.Left);
        Play.Frames(1);
        // The drag is finished by a pointer up whose raycast hit is the first quick slot. That is
        // how the slot learns the item name.
        Entry("Health Potion").OnPointerUp(new PointerEventData(null) { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = _slot.gameObject } });
        Assert.Equal("Health Potion", _slot._setItemName);
        Press(InputControlManager.current._tabMenu); // close the tab
        Play.Frames(100);
        // The slot counts the potions in the inventory: 3 minus the one used from the prompt gives
        // 2.
        Assert.Equal(2, _slot._quantityFound);
        _player._statusEntity.Network_currentHealth = 10;
        Press(InputControlManager.current._consumableSlot_0);
        // The quick slot key uses one potion from the same stack: 2 becomes 1.
        Assert.Equal(1, _potions._quantity);
        Assert.True(_player._statusEntity._currentHealth >= 50);

        // hurt as a creep's hit would, then the last potion: its Regeneration heals 4 once a second
        Play.Frames(300); // the cooldown and the running Regeneration end
        // The hub keeps health full, so the player is sent to the field first. There the damage
        // below stays.
        _player.Cmd_SceneTransport(GameScene._fieldMap, "respawnPoint", ZoneDifficulty.NORMAL); // as a portal to the field does (the hub keeps health full)
        Play.Until(() => _player._playerZoneType == ZoneType.Field && !_player._bufferingStatus, 3000, "the field");
        // The damage is current health minus 10, aimed at leaving the player at 10, so the heals
        // can be measured.
        _player._statusEntity.Cmd_TakeDamage(_player._statusEntity._currentHealth - 10, 0f, DamageWeight.LIGHT, _player.transform.position, Vector3.forward);
        Press(InputControlManager.current._consumableSlot_0);
        // The heal from the potion itself lands at once. This value is the baseline for the
        // Regeneration tick that follows.
        int _healed = _player._statusEntity._currentHealth;
        // 75 frames of 0.02 s is 1.5 s. At one tick a second, exactly one tick of 4 falls in the
        // window, so the assertion expects +4 and not +8.
        Play.Frames(75); // 1.5 s of 0.02 s frames
        Assert.Equal(_healed + 4, _player._statusEntity._currentHealth);
        Play.NoErrorsFrom("StatusEntity", "ScriptableStatusCondition", "ScriptableStatusConsumable");
    }

    static DialogTrigger Talk(string _nameTag)
    {
        // Picks the first trigger whose dialog data has the given name tag. First throws when none
        // exists, so a missing NPC fails the test here.
        DialogTrigger _trigger = Object.FindObjectsOfType<DialogTrigger>().First(t => t._scriptDialogData && t._scriptDialogData._nameTag == _nameTag);
        _trigger.BeginDialog(_trigger._scriptDialogData); // what PlayerInteract does when the player interacts with it
        return _trigger;
    }

    static void ShiftClick(ItemListDataEntry _entry)
    {
        // Shift is held only for the click itself, so it cannot turn a later click into a
        // shift-click.
        StandIn.SetKey(KeyCode.LeftShift, true);
        Click(_entry, PointerEventData.InputButton.Left);
        StandIn.SetKey(KeyCode.LeftShift, false);
    }

    [Fact]
    public void Bank_StoresAndTakesBackItems_KeptInTheSharedItemBank()
    {
        Player _player = InGame();
        Talk("Item Bank");
        ItemStorageManager _bank = ItemStorageManager._current;
        Play.Until(() => _bank._isOpen, 600, "the bank window");
        // The bank puts the tab into trade mode. In that mode a shift-click moves an entry between
        // the inventory and the bank instead of opening a prompt.
        Assert.True(TabMenu._current._itemTradeMode);
        Play.Frames(10);

        ShiftClick(Entry("Health Potion"));
        Assert.DoesNotContain(_player._pInventory._heldItems, i => i._itemName == "Health Potion");
        Assert.Contains(_bank._itemDatas, i => i._itemName == "Health Potion");
        // Reloading the item storage from the profile and finding the potion there shows the
        // deposit reached the stored bank, not only the open window.
        ProfileDataManager._current.Load_ItemStorageData();
        Assert.Contains(ProfileDataManager._current._itemStorageProfile._heldItemStorage, i => i._itemName == "Health Potion");

        Play.Frames(20);
        // Withdrawing is the same shift-click, done on the bank's own list entry. The bank must be
        // empty afterwards.
        ShiftClick(_bank._storageListEntries.First(e => e._itemData._itemName == "Health Potion"));
        Play.Frames(2);
        Assert.Contains(_player._pInventory._heldItems, i => i._itemName == "Health Potion");
        Assert.Empty(_bank._itemDatas);

        // stored again, the bank holds it for any character of this machine: it lists it at the next start, before a character is chosen
        Play.Frames(20);
        ShiftClick(Entry("Health Potion"));
        // Booting again with the same data folder makes the bank load what was stored there. It
        // lists the potion before any character is selected.
        string _folder = StandIn.DataFolder;
        GameScene.Boot(false, _folder);
        Assert.Contains(ItemStorageManager._current._itemDatas, i => i._itemName == "Health Potion");
    }

    [Fact]
    public void VanityMirror_IllusionStonesBoughtAtTheMerchant_PayForANewHairStyle()
    {
        Player _player = InGame();
        // 150 coins buy exactly three stones, since currency must reach 0 after three purchases,
        // which makes each stone cost 50.
        _player._pInventory.Add_Currency(150); // coins, as a chest drops them
        ShopkeepManager _shop = OpenShop(_player); // the merchant stocks the stones the mirror takes
        Assert.Contains(_shop._listDataEntries, e => e._scriptableItem._itemName == "Angela's Tear");
        Assert.Contains(_shop._listDataEntries, e => e._scriptableItem._itemName == "Soul Pearl");
        Assert.Contains(_shop._listDataEntries, e => e._scriptableItem._itemName == "Fighter Tome");
        for (int i = 0; i < 3; i++)
        {
            Click(_shop._listDataEntries.First(e => e._scriptableItem._itemName == "Illusion Stone"), PointerEventData.InputButton.Right);
            Play.Field<UnityEngine.UI.Button>(_shop, "_purchaseButton").onClick.Invoke();
            Play.Frames(2);
        }
        Assert.Equal(0, _player._pInventory._heldCurrency);
        Press(KeyCode.Escape);
        Assert.False(DialogManager._current._isDialogEnabled);
        int _hair = _player._pVisual._playerAppearanceStruct._hairStyleID;
        Talk("Vanity Mirror");
        VanityMirrorManager _mirror = VanityMirrorManager._current;
        Play.Until(() => _mirror._isOpen, 600, "the vanity mirror window");
        Play.Frames(30);
        // Before any change the preview costs nothing.
        Assert.Equal(0, Play.Field<int>(_mirror, "_currentAppearanceCost"));

        // The arrow goes down unless the style is 0, in which case it goes up. The assertion below
        // only needs the style to differ from _hair.
        _mirror.Apply_HairValue(_hair == 0 ? -1 : 1); // the hair style arrow
        Play.Frames(3);
        // One hair change costs one stone.
        Assert.Equal(1, Play.Field<int>(_mirror, "_currentAppearanceCost"));
        _mirror.Send_NewCharacterAppearance(); // the apply button
        Play.Frames(3);

        // Three stones bought minus the one spent on applying leaves 2.
        Assert.Equal(2, _player._pInventory._heldItems.First(i => i._itemName == "Illusion Stone")._quantity);
        Assert.NotEqual(_hair, _player._pVisual._playerAppearanceStruct._hairStyleID);
        // The new style is written both to the synced appearance and to the character file's
        // appearance profile, so it survives a reload.
        Assert.Equal(_player._pVisual._playerAppearanceStruct._hairStyleID, ProfileDataManager._current._characterFile._appearanceProfile._setHairStyle);
        Assert.False(_player._pVisual._playerAppearanceStruct._hideCape); // the cape setting is kept (off for a new character), not the preview's
        Assert.False(ProfileDataManager._current._characterFile._appearanceProfile._hideCape);
        Assert.False(_mirror._isOpen);
    }

    /// <summary>Walks up to the merchant, interacts, goes through the intro and picks "Let me see your wares.": the shop lists its stock.</summary>
    static ShopkeepManager OpenShop(Player _player)
    {
        // The merchant is the first dialog trigger with a FriendlyNPCBehavior above it in the
        // hierarchy.
        DialogTrigger _merchant = Object.FindObjectsOfType<DialogTrigger>().First(t => t.GetComponentInParent<FriendlyNPCBehavior>());
        // The player is placed 1.5 units beside the merchant so that holding interact reaches it.
        _player.transform.position = _merchant.transform.position + new Vector3(-1.5f, 0f, 0f);
        StandIn.SetKey(InputControlManager.current._interact, true);
        Play.Until(() => DialogManager._current._isDialogEnabled, 200, "the dialog to open");
        StandIn.SetKey(InputControlManager.current._interact, false);
        System.Collections.Generic.List<UnityEngine.UI.Button> _choices = Play.Field<System.Collections.Generic.List<UnityEngine.UI.Button>>(DialogManager._current, "_selectionButtons");
        // Interact is pressed again and again to step through the intro until the choice buttons
        // exist. The counter grows by 5 per press, which caps the loop at 600 presses.
        for (int f = 0; f < 3000 && _choices.Count == 0; f += 5) Press(InputControlManager.current._interact);
        // The first choice is "Let me see your wares.", which opens the shop window.
        _choices[0].onClick.Invoke();
        ShopkeepManager _shop = ShopkeepManager._current;
        // The shop is ready only when it is open and shows its six listings. Stock that loads
        // later would otherwise make First() in the tests miss items.
        Play.Until(() => _shop._isOpen && _shop._listDataEntries.Count == 6, 2000, "the shop listings");
        return _shop;
    }

    /// <summary>
    /// Sums across all potion stacks, so a purchase that starts a new stack still counts.
    /// </summary>
    static int Potions(Player _player) => _player._pInventory._heldItems.Where(i => i._itemName == "Health Potion").Sum(i => i._quantity);

    [Fact]
    public void Shop_BuySingleAndQuantity_Sell_AndBuyBack()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        _inventory.Network_heldCurrency = 200;
        ShopkeepManager _shop = OpenShop(_player);

        ShopListDataEntry _potionListing = _shop._listDataEntries.First(e => e._scriptableItem._itemName == "Health Potion");
        Click(_potionListing, PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_shop, "_purchaseButton").onClick.Invoke();
        Play.Frames(2);
        Assert.Equal(2, Potions(_player));
        // One potion costs 15: 200 becomes 185, and the starting potion plus this one makes 2.
        Assert.Equal(185, _inventory._heldCurrency);

        Click(_potionListing, PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_shop, "_purchaseQuantityButton").onClick.Invoke();
        ItemMenuCell _cell = TabMenu._current._itemCell;
        Assert.True(_cell._itemCell_quantityPromptElement.isEnabled);
        Play.Field<UnityEngine.UI.InputField>(_cell, "_quantityInputField").text = "3";
        Play.Field<UnityEngine.UI.Button>(_cell, "_confirmQuantityButton").onClick.Invoke();
        Play.Frames(2);
        Assert.Equal(5, Potions(_player));
        // Three more at 15 each cost 45: 185 becomes 140, and the potions number 5.
        Assert.Equal(140, _inventory._heldCurrency);

        // sell one potion from the inventory's sell prompt; it shows in the buyback tab, where it is bought back
        Play.Frames(20);
        // With the shop open, a right click on an inventory entry opens the shop's sell prompt
        // instead of the item prompt.
        Click(Entry("Health Potion"), PointerEventData.InputButton.Right);
        Assert.True(_shop._sellPromptWindowElement.isEnabled);
        Play.Field<UnityEngine.UI.Button>(_shop, "_sellQuantityOneButton").onClick.Invoke();
        Play.Frames(3);
        Assert.Equal(4, Potions(_player));
        int _afterSale = _inventory._heldCurrency;
        Assert.True(_afterSale > 140);
        ShopListDataEntry _buyback = null;
        // The lambda assigns the listing it finds to _buyback, so the same entry can be clicked
        // after the wait.
        Play.Until(() => (_buyback = _shop._listDataEntries.FirstOrDefault(e => e._isbuybackItem)) != null, 200, "the buyback listing");
        // a sale of none or of a negative count pays nothing and leaves the buyback stock as it is
        foreach (int _none in new[] { 0, -1 }) _inventory.Cmd_SellItem(_shop._shopKeepNPC.netIdentity, _inventory._heldItems.First(i => i._itemName == "Health Potion"), _none);
        Assert.Equal(_afterSale, _inventory._heldCurrency);
        // The single potion sold is the only buyback stock. The two empty sales above left it at
        // 1.
        Assert.Equal(1, _shop._shopKeepNPC._syncBuybackItems["Health Potion"]._stockQuantity);
        Click(_buyback, PointerEventData.InputButton.Right);
        Play.Field<UnityEngine.UI.Button>(_shop, "_purchaseButton").onClick.Invoke();
        Play.Frames(3);
        Assert.Equal(5, Potions(_player));
        // Buying back restores the fifth potion and costs something, so currency drops below the
        // amount held after the sale.
        Assert.True(_inventory._heldCurrency < _afterSale);
    }

    [Fact]
    public void Shop_LimitedStock_StopsAtTheStock()
    {
        Player _player = InGame();
        PlayerInventory _inventory = _player._pInventory;
        _inventory.Network_heldCurrency = 1000;
        ShopkeepManager _shop = OpenShop(_player);
        Play.Frames(2);

        ShopListDataEntry _tears = _shop._listDataEntries.First(e => e._scriptableItem._itemName == "Angela's Tear"); // stock 2, 250 each
        // The stock text starts at 2. The three purchase attempts below try to buy one more than
        // that.
        Assert.Equal("2", _tears._stockQuantityText.text);
        for (int i = 0; i < 3; i++)
        {
            Click(_tears, PointerEventData.InputButton.Right);
            Play.Field<UnityEngine.UI.Button>(_shop, "_purchaseButton").onClick.Invoke();
            Play.Frames(2);
            // Stock after each attempt: i=0 gives max(1,0) = "1", i=1 gives "0", i=2 gives
            // max(-1,0) = "0". The third attempt is refused and leaves the text at 0.
            Assert.Equal($"{System.Math.Max(1 - i, 0)}", _tears._stockQuantityText.text);
        }
        Assert.Equal(2, _inventory._heldItems.Where(i => i._itemName == "Angela's Tear").Sum(i => i._quantity));
        // Only two tears at 250 each were charged: 1000 - 500 = 500.
        Assert.Equal(500, _inventory._heldCurrency);
        Play.NoErrorsFrom("PlayerInventory", "ShopkeepManager", "ShopListDataEntry");
    }
}
