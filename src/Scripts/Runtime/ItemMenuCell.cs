/*
 * Runs the inventory tab of the tab menu. It lists the main player's held items as entries under
 * one content container per item type, shows slot and currency counters, mirrors equipped gear in
 * the equip slots as gear or vanity looks, and spins a race model preview. The first
 * Handle_CellUpdate only caches the inventory and equipment; later calls rebuild a wiped list,
 * close an orphaned prompt and refresh the display. A prompt window offers equip, use, transmog
 * and drop for the selected entry, and a quantity prompt serves stack drops and the shop.
 * Rebuilding or removing entries ends in Refresh_EquipCells, so equip slots always point at the
 * current entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemMenuCell : TabMenuCell
{
    /// <summary>
    /// Cached from _mainPlayer on the first Handle_CellUpdate; that call returns right after
    /// caching, so nothing is drawn until the next call.
    /// </summary>
    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;

    [Header("Item Cell")]
    [SerializeField] private ItemType _currentItemTab = ItemType.GEAR;
    [SerializeField] private Text _itemCell_tabHeaderText = null;
    [SerializeField] private Text _itemCell_slotCounterText = null;
    [SerializeField] private Text _itemCell_currencyCounterText = null;
    [SerializeField] private Button _gearTabButton = null;
    [SerializeField] private Button _consumableTabButton = null;
    [SerializeField] private Button _tradeTabButton = null;

    [Header("Item Slots")]
    public Transform _itemCell_gearContent;
    public Transform _itemCell_consumableContent;
    public Transform _itemCell_tradeContent;
    /// <summary>
    /// An item's _slotNumber must index this array; Create_ItemListData resets out-of-range numbers
    /// to 0.
    /// </summary>
    public ItemSlotUI[] _itemSlots = new ItemSlotUI[0];
    public ItemSlotUI _currentHighlightedItemSlot = null;
    public ItemListDataEntry _heldItemListDataEntry = null;
    /// <summary>
    /// The entry the prompt buttons act on. Init_ItemPromptWindow sets it; Cancel_ItemPromptWindow
    /// and a list rebuild clear it.
    /// </summary>
    public ItemListDataEntry _selectedItemListDataEntry = null;
    public GameObject _itemCellBackdrop = null;

    [Header("Equip Cells")]
    public EquipCellTab _currentEquipCellTab = EquipCellTab.GEAR;
    /// <summary>
    /// Each UI slot is matched to the player's equips by _equipSlot_tag; a slot whose tag has no
    /// entry is left untouched by Refresh_EquipCells.
    /// </summary>
    [SerializeField] private EquipUISlot[] _equipSlots = new EquipUISlot[0];
    [SerializeField] private Button _gearEquipTabButton = null;
    [SerializeField] private Button _vanityEquipTabButton = null;
    public GameObject _vanityInitEffect = null;
    public GameObject _vanityRemoveEffect = null;

    [Header("Race Model Display")]
    public Transform _raceModelDisplayContainer = null;
    public PlayerRaceModel[] _playerRaceModelDisplays = new PlayerRaceModel[0];
    private bool _isRotatingDisplay = false;
    /// <summary>
    /// Degrees per second about the up axis, signed for direction: 185.75 at a 0.02 s frame turns
    /// about 3.7 degrees.
    /// </summary>
    private float _rotationValue = 0f;

    [Header("Prompt Window")]
    public MenuElement _itemPromptWindowElement = null;
    [SerializeField] private Vector3 _promptOffsetPosition = Vector3.zero;
    [SerializeField] private Button _equipItemButton = null;
    [SerializeField] private Text _equipItemButtonText = null;
    [SerializeField] private Button _useItemButton = null;
    [SerializeField] private Button _transmogItemButton = null;
    [SerializeField] private Button _dropItemButton = null;
    [SerializeField] private Button _cancelPromptButton = null;

    [Header("Quantity Prompt")]
    public MenuElement _itemCell_quantityPromptElement = null;
    [SerializeField] private InputField _quantityInputField = null;
    [SerializeField] private Button _confirmQuantityButton = null;
    [SerializeField] private Button _cancelQuantityButton = null;
    /// <summary>
    /// Captured in Cell_OnAwake; Cancel_QuantityPrompt moves the quantity prompt back under this
    /// parent.
    /// </summary>
    private Transform _quantityPromptParent;

    [Header("Audio")]
    public AudioSource _aSrc_itemPick = null;
    public AudioSource _aSrc_itemPlace = null;

    #region Startup
    /// <summary>
    /// Wires every button and starts with both prompts, the backdrop and the vanity effects hidden.
    /// The tab buttons also close the item prompt, so it never stays open for an entry on a hidden
    /// tab.
    /// </summary>
    public override void Cell_OnAwake()
    {
        _gearTabButton.onClick.AddListener(delegate { Init_InventoryTab((int)ItemType.GEAR); Cancel_ItemPromptWindow(); });
        _consumableTabButton.onClick.AddListener(delegate { Init_InventoryTab((int)ItemType.CONSUMABLE); Cancel_ItemPromptWindow(); });
        _tradeTabButton.onClick.AddListener(delegate { Init_InventoryTab((int)ItemType.TRADE); Cancel_ItemPromptWindow(); });

        _gearEquipTabButton.onClick.AddListener(delegate { Set_EquipCellTab(EquipCellTab.GEAR); });
        _vanityEquipTabButton.onClick.AddListener(delegate { Set_EquipCellTab(EquipCellTab.VANITY); });

        _equipItemButton.onClick.AddListener(PromptButton_EquipItem);
        _useItemButton.onClick.AddListener(PromptButton_UseItem);
        _transmogItemButton.onClick.AddListener(PromptButton_TransmogItem);
        _dropItemButton.onClick.AddListener(PromptButton_DropItem);
        _cancelPromptButton.onClick.AddListener(Cancel_ItemPromptWindow);

        _confirmQuantityButton.onClick.AddListener(PromptButton_ConfirmQuantity);
        _cancelQuantityButton.onClick.AddListener(Cancel_QuantityPrompt);
        // A second listener on the same button: cancelling a quantity closes the item prompt too
        // and clears the selection.
        _cancelQuantityButton.onClick.AddListener(Cancel_ItemPromptWindow);

        _quantityPromptParent = _itemCell_quantityPromptElement.transform.parent;
        _itemPromptWindowElement.isEnabled = false;
        _itemCell_quantityPromptElement.isEnabled = false;
        _itemCellBackdrop.SetActive(false);
        _vanityInitEffect.SetActive(false);
        _vanityRemoveEffect.SetActive(false);
    }
    #endregion

    #region Cell Update
    public override void Handle_CellUpdate()
    {
        // While _pInventory is null, only the caching below runs.
        if (!_pInventory)
        {
            _pInventory = _mainPlayer._pInventory;
            _pEquipment = _mainPlayer._pEquipment;
            return;
        }

        // the list is wiped while the tab menu has no player yet (TabMenu / TabMenuCell Clear_ListData): list the held items again
        if (_listDataEntries.Count == 0 && _pInventory._heldItems.Count > 0)
            Create_AllItemListDataEntries();

        // A rebuild or removed entry can null the selection while the window is still open; this
        // closes the window to match.
        if (_selectedItemListDataEntry == null && _itemPromptWindowElement.isEnabled)
            Cancel_ItemPromptWindow();

        Handle_TabDisplay();
        Handle_RaceModelDisplay();
    }

    /// <summary>
    /// Hides the inactive tabs by zero scale rather than by deactivation, and writes the header and
    /// the counters. For example, 12 used of 40 equipment slots reads "12 / 40".
    /// </summary>
    private void Handle_TabDisplay()
    {
        _itemCell_gearContent.localScale = _currentItemTab == ItemType.GEAR ? Vector3.one : Vector3.zero;
        _itemCell_consumableContent.localScale = _currentItemTab == ItemType.CONSUMABLE ? Vector3.one : Vector3.zero;
        _itemCell_tradeContent.localScale = _currentItemTab == ItemType.TRADE ? Vector3.one : Vector3.zero;

        MaxInventorySlotStruct _maxSlots = _pInventory._maxInventoryStruct;
        switch (_currentItemTab)
        {
            case ItemType.GEAR:
                _itemCell_tabHeaderText.text = "Equipment";
                _itemCell_slotCounterText.text = $"{_pInventory._usedEquipmentSlots} / {_maxSlots._maxEquipmentSlots}";
                break;
            case ItemType.CONSUMABLE:
                _itemCell_tabHeaderText.text = "Consumables";
                _itemCell_slotCounterText.text = $"{_pInventory._usedConsumableItemSlots} / {_maxSlots._maxConsumableItemSlots}";
                break;
            case ItemType.TRADE:
                _itemCell_tabHeaderText.text = "Trade Items";
                _itemCell_slotCounterText.text = $"{_pInventory._usedTradeItemSlots} / {_maxSlots._maxTradeItemSlots}";
                break;
        }

        // For example, 250 held with the currency name "Gold" shows "250 Gold".
        _itemCell_currencyCounterText.text = $"{_pInventory._heldCurrency} {GameManager._current._statLogics._currencyName}";
    }

    /// <summary>
    /// Spins the container while a rotate button is held. It shows only the display whose race
    /// matches the main player's race model.
    /// </summary>
    private void Handle_RaceModelDisplay()
    {
        if (_isRotatingDisplay)
            _raceModelDisplayContainer.Rotate(_rotationValue * Time.deltaTime * Vector3.up);

        PlayerRaceModel _raceModel = _mainPlayer._pVisual._playerRaceModel;
        for (int i = 0; i < _playerRaceModelDisplays.Length; i++)
        {
            // With no race model, every display turns inactive.
            bool _isPlayerRace = _raceModel && _playerRaceModelDisplays[i]._scriptablePlayerRace == _raceModel._scriptablePlayerRace;
            // SetActive is called only when the state changes, not for every display on every
            // update.
            if (_playerRaceModelDisplays[i].gameObject.activeSelf != _isPlayerRace)
                _playerRaceModelDisplays[i].gameObject.SetActive(_isPlayerRace);
        }
    }

    /// <summary>
    /// Unchecked cast: a value outside 0–2 zero-scales all three containers and leaves the header
    /// and counter text as they were.
    /// </summary>
    public void Init_InventoryTab(int _tabIndex) => _currentItemTab = (ItemType)_tabIndex;

    /// <summary>
    /// The prompt closes because its buttons depend on the tab, and the slot icons redraw for the
    /// new look.
    /// </summary>
    private void Set_EquipCellTab(EquipCellTab _tab)
    {
        _currentEquipCellTab = _tab;
        Cancel_ItemPromptWindow();
        Refresh_EquipCells();
    }

    public void Start_RaceModelDisplayRotation_Left()
    {
        _isRotatingDisplay = true;
        _rotationValue = 185.75f;
    }

    public void Start_RaceModelDisplayRotation_Right()
    {
        _isRotatingDisplay = true;
        _rotationValue = -185.75f;
    }

    public void Stop_RaceModelDisplayRotation() => _isRotatingDisplay = false;

    /// <summary>
    /// Stops the spin and restores a world yaw of 25 degrees.
    /// </summary>
    public void Reset_RaceModelDisplayRotation()
    {
        _isRotatingDisplay = false;
        _raceModelDisplayContainer.rotation = Quaternion.Euler(new Vector3(0f, 25f, 0f));
    }
    #endregion

    #region Item List Data
    /// <summary>
    /// Rebuilds every entry from the held items, and does nothing without a main player.
    /// </summary>
    public void Create_AllItemListDataEntries()
    {
        if (!Player._mainPlayer) return;

        // free the slots now: the old entries only release them when they are destroyed at the end of the frame
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            ItemListDataEntry _oldEntry = (ItemListDataEntry)_listDataEntries[i];
            if (_oldEntry._parentItemSlotUI) _oldEntry._parentItemSlotUI._filledSlotTab[(int)_oldEntry._itemTypeTab] = false;
            _oldEntry._parentItemSlotUI = null;
        }
        Clear_ListData();
        // The old selected entry was among those cleared. Nulling it without
        // Cancel_ItemPromptWindow leaves an open window for Handle_CellUpdate to close.
        _selectedItemListDataEntry = null;

        PlayerInventory _inventory = Player._mainPlayer._pInventory;
        // One entry per held item in list order, so each new entry's _dataID equals its loop
        // index.
        for (int i = 0; i < _inventory._heldItems.Count; i++)
            Create_ItemListData(_inventory._heldItems[i]);

        // Rebinds the equip slots to the new entries, since the entries they held are being
        // destroyed.
        Refresh_EquipCells();
    }

    /// <summary>
    /// Looks up the item's ScriptableItem by name; an unknown name makes no entry.
    /// </summary>
    public void Create_ItemListData(ItemData _itemData)
    {
        ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemData._itemName);
        if (!_scriptItem) return;

        // This writes into the shared ItemData itself. With 20 slots, 20 or -1 becomes 0.
        if (_itemData._slotNumber < 0 || _itemData._slotNumber >= _itemSlots.Length)
            _itemData._slotNumber = 0;

        GameObject _listObject = Instantiate(_listDataObject_prefab);
        ItemListDataEntry _entry = _listObject.GetComponent<ItemListDataEntry>();
        _entry._itemData = _itemData;
        _entry._scriptableItem = _scriptItem;
        _entry._isStorageDataEntry = false;
        // IndexOf gives -1 for an item not held. The sell path of PromptButton_ConfirmQuantity
        // passes an entry's _dataID to Init_SellItem.
        _entry._dataID = Player._mainPlayer._pInventory._heldItems.IndexOf(_itemData);

        switch (_scriptItem._itemType)
        {
            case ItemType.GEAR:
                _listObject.transform.SetParent(_itemCell_gearContent);
                break;
            case ItemType.CONSUMABLE:
                _listObject.transform.SetParent(_itemCell_consumableContent);
                break;
            case ItemType.TRADE:
                _listObject.transform.SetParent(_itemCell_tradeContent);
                break;
        }
        // SetParent keeps world scale by default, so local scale is reset to one to fit the
        // container.
        _listObject.transform.localScale = Vector3.one;

        _entry.Apply_ItemDataInfo();
        _listDataEntries.Add(_entry);
    }

    /// <summary>
    /// Removes the first entry holding this ItemData, closing the prompt if that entry was
    /// selected. Equip cells refresh even when no entry matched.
    /// </summary>
    public void Destroy_ItemCells_SingleListData(ItemData _itemData)
    {
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            ItemListDataEntry _entry = (ItemListDataEntry)_listDataEntries[i];
            if (_entry._itemData != _itemData) continue;

            if (_selectedItemListDataEntry == _entry) Cancel_ItemPromptWindow();
            if (_heldItemListDataEntry == _entry) _heldItemListDataEntry = null;

            // The loop breaks right after RemoveAt, so the shifted indices are never read.
            _listDataEntries.RemoveAt(i);
            Destroy(_entry.gameObject);
            break;
        }

        Refresh_EquipCells();
    }

    /// <summary>
    /// For each matched slot, stores the entry holding that slot's item, when that entry is marked
    /// equipped, or null. It then shows the base equipment's icon, or the vanity piece's icon in
    /// the VANITY tab when one exists.
    /// </summary>
    public void Refresh_EquipCells()
    {
        if (!Player._mainPlayer) return;
        PlayerEquipment _equipment = Player._mainPlayer._pEquipment;

        for (int i = 0; i < _equipSlots.Length; i++)
        {
            EquipUISlot _slot = _equipSlots[i];
            if (!_equipment._equips.TryGetValue(_slot._equipSlot_tag, out EquipData _equipData)) continue;

            _slot._setEntry = null;
            for (int k = 0; k < _listDataEntries.Count; k++)
            {
                ItemListDataEntry _entry = (ItemListDataEntry)_listDataEntries[k];
                if (_equipData._heldItem != null && _entry._itemData == _equipData._heldItem && _entry._itemData._isEquipped)
                {
                    _slot._setEntry = _entry;
                    break;
                }
            }

            ScriptableEquipment _displayEquip = _equipData._scriptableEquip;
            // For example, armor with a vanity cloak shows the cloak in VANITY and the armor in
            // GEAR.
            if (_currentEquipCellTab == EquipCellTab.VANITY && _equipData._vanityEquip) _displayEquip = _equipData._vanityEquip;

            // Icon and empty placeholder are exclusive: with nothing to show, only the placeholder
            // is visible.
            _slot._equipSlot_Icon.enabled = _displayEquip;
            _slot._equipSlot_Icon.sprite = _displayEquip ? _displayEquip._itemIcon : null;
            _slot._equipSlot_emptyIcon.enabled = !_displayEquip;
        }
    }
    #endregion

    #region Prompt Window
    /// <summary>
    /// Equip/Unequip appears only for equipment in the gear view, and Transmog only for unequipped
    /// equipment in the vanity view. Use appears only for consumables, and Drop and Cancel always
    /// appear. For example, unequipped armor in vanity shows Transmog, Drop and Cancel.
    /// </summary>
    public void Init_ItemPromptWindow(ItemListDataEntry _listEntry)
    {
        if (!_listEntry || !_listEntry._scriptableItem) return;

        bool _isEquipment = _listEntry._scriptableItem is ScriptableEquipment;
        bool _inVanity = _currentEquipCellTab == EquipCellTab.VANITY;

        _selectedItemListDataEntry = _listEntry;
        // Closes a quantity prompt left open for an earlier entry.
        Cancel_QuantityPrompt();

        _equipItemButton.gameObject.SetActive(_isEquipment && !_inVanity);
        _equipItemButtonText.text = _listEntry._itemData._isEquipped ? "Unequip" : "Equip";
        _transmogItemButton.gameObject.SetActive(_isEquipment && _inVanity && !_listEntry._itemData._isEquipped);
        _useItemButton.gameObject.SetActive(_listEntry._scriptableItem._itemType == ItemType.CONSUMABLE);
        _dropItemButton.gameObject.SetActive(true);
        _cancelPromptButton.gameObject.SetActive(true);

        _itemPromptWindowElement.isEnabled = true;
        // Placed at the cursor in screen pixels plus _promptOffsetPosition.
        _itemPromptWindowElement.transform.position = Input.mousePosition + _promptOffsetPosition;
    }

    /// <summary>
    /// Hides only the item window; the quantity prompt keeps its own state.
    /// </summary>
    public void Cancel_ItemPromptWindow()
    {
        _itemPromptWindowElement.isEnabled = false;
        _selectedItemListDataEntry = null;
    }

    public void PromptButton_EquipItem()
    {
        if (_selectedItemListDataEntry) PromptCmd_EquipItem(_selectedItemListDataEntry);
        Cancel_ItemPromptWindow();
    }

    public void PromptButton_UseItem()
    {
        // The item type is checked again before the call.
        if (_selectedItemListDataEntry && _selectedItemListDataEntry._scriptableItem._itemType == ItemType.CONSUMABLE)
            Player._mainPlayer._pInventory.Init_UseConsumable((ScriptableConsumable)_selectedItemListDataEntry._scriptableItem, _selectedItemListDataEntry._itemData);
        Cancel_ItemPromptWindow();
    }

    public void PromptButton_TransmogItem()
    {
        if (_selectedItemListDataEntry) PromptCmd_TransmogEquip(_selectedItemListDataEntry);
        Cancel_ItemPromptWindow();
    }

    // a stack asks how many to drop, a single item drops at once
    public void PromptButton_DropItem()
    {
        // With no selection the window is left as it is.
        if (!_selectedItemListDataEntry) return;

        // For a stack, the window hides but the selection stays, because
        // PromptButton_ConfirmQuantity drops from it.
        if (_selectedItemListDataEntry._itemData._quantity > 1)
        {
            _itemPromptWindowElement.isEnabled = false;
            Enable_QuantityPrompt();
            return;
        }

        PromptCmd_DropItem(0, _selectedItemListDataEntry._itemData);
        Cancel_ItemPromptWindow();
    }

    public void PromptCmd_EquipItem(ItemListDataEntry _listEntry)
    {
        // Only GEAR items pass, and they are cast to ScriptableEquipment. An equipped item is
        // unequipped; otherwise CanEquipItem(true) must allow the equip.
        if (!_listEntry || _listEntry._scriptableItem._itemType != ItemType.GEAR) return;
        ScriptableEquipment _scriptEquip = (ScriptableEquipment)_listEntry._scriptableItem;
        PlayerEquipment _equipment = Player._mainPlayer._pEquipment;

        if (_listEntry._itemData._isEquipped)
            _equipment.Init_UnEquipItem(_listEntry._itemData);
        else if (_scriptEquip.CanEquipItem(true))
            _equipment.Init_EquipItem(_listEntry._itemData);
    }

    public void PromptCmd_TransmogEquip(ItemListDataEntry _listEntry)
    {
        // Transmog takes only unequipped equipment that is neither a weapon nor a ring.
        if (!_listEntry || !(_listEntry._scriptableItem is ScriptableEquipment)) return;
        if (_listEntry._scriptableItem is ScriptableWeapon || _listEntry._scriptableItem is ScriptableRing) return;
        if (_listEntry._itemData._isEquipped) return;

        Player._mainPlayer._pEquipment.Init_TransmogItem(_listEntry._itemData);
    }

    // _quantity 0 drops the whole stack
    public void PromptCmd_DropItem(int _quantity, ItemData _itemData)
    {
        if (_itemData == null || !Player._mainPlayer) return;
        PlayerInventory _inventory = Player._mainPlayer._pInventory;
        // An item no longer held is ignored, so a stale entry drops nothing.
        if (!_inventory._heldItems.Contains(_itemData)) return;

        // Of a stack of 5, asking for 5 or 7 becomes 0 (the whole stack), while 3 drops 3.
        if (_quantity >= _itemData._quantity) _quantity = 0;

        _inventory.Cmd_DropItem(_itemData, _quantity);
        // The same quantity goes to the command and to the local removal, so 0 removes the whole
        // stack in both.
        _inventory.Remove_Item(_itemData, _quantity);

        // Stop before Play restarts the sound on quick repeated drops.
        _aSrc_itemPlace.Stop();
        _aSrc_itemPlace.Play();
    }
    #endregion

    #region Quantity Prompt
    public void Enable_QuantityPrompt()
    {
        _quantityInputField.text = "1";
        _itemCell_quantityPromptElement.isEnabled = true;
    }

    /// <summary>
    /// Hides only the quantity prompt and returns it to its original parent.
    /// </summary>
    public void Cancel_QuantityPrompt()
    {
        _itemCell_quantityPromptElement.isEnabled = false;
        _itemCell_quantityPromptElement.transform.SetParent(_quantityPromptParent);
    }

    // the quantity prompt serves the shop (buy / sell) and the drop of a stack
    public void PromptButton_ConfirmQuantity()
    {
        // Text such as "abc" or "0" only closes the quantity prompt; the item selection is kept.
        if (!int.TryParse(_quantityInputField.text, out int _quantity) || _quantity <= 0)
        {
            Cancel_QuantityPrompt();
            return;
        }

        // Precedence: a pending shop purchase, then a pending sale, then a drop of the selected
        // stack.
        ShopkeepManager _shop = ShopkeepManager._current;
        if (_shop && _shop._selectedPurchaseListEntry)
        {
            ShopListDataEntry _purchaseEntry = _shop._selectedPurchaseListEntry;
            _shop.Init_PurchaseItem(_purchaseEntry._scriptableItem, _quantity, _purchaseEntry._keyID);
            _shop.Cancel_PurchasePrompt();
        }
        else if (_shop && _shop._selectedSellItemListEntry)
        {
            ItemListDataEntry _sellEntry = _shop._selectedSellItemListEntry;
            // The sale is capped at the stack: 10 asked of a stack of 4 sells 4.
            _shop.Init_SellItem(Mathf.Min(_quantity, _sellEntry._itemData._quantity), _sellEntry._dataID);
        }
        else if (_selectedItemListDataEntry)
        {
            // A quantity at or above the stack size drops the whole stack through
            // PromptCmd_DropItem.
            PromptCmd_DropItem(_quantity, _selectedItemListDataEntry._itemData);
            Cancel_ItemPromptWindow();
        }

        // Runs on every valid path, so the quantity prompt always closes after a confirmation.
        Cancel_QuantityPrompt();
    }
    #endregion
}
