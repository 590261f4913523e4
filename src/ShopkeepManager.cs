using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// Runs the shop window for the player. Awake wires the button listeners. Update polls every frame
/// once the main player and its inventory are found. Listing rows are built from the NPC's vendor
/// and buyback dictionaries and destroyed again when the window closes. Purchases and sales go
/// through PlayerInventory calls that carry the NPC's network identity.
/// </summary>
public class ShopkeepManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the instance that woke. Other code reaches the manager through it, and
    /// Init_PurchaseItem also reads the dialog buffer through it.
    /// </summary>
    public static ShopkeepManager _current;

    /// <summary>
    /// Filled lazily by Update: the main player is found on one frame and its PlayerInventory on a
    /// later frame. None of the other per-frame work runs until both are set.
    /// </summary>
    private Player _player;
    private PlayerInventory _pInventory;

    [SerializeField] private Button _gearTabButton   = null;
    [SerializeField] private Button _consumableTabButton = null;
    [SerializeField] private Button _tradeTabButton = null;
    [SerializeField] private Button _buybackButton = null;

    [SerializeField] private Button _purchaseButton = null;
    [SerializeField] private Button _purchaseQuantityButton = null;
    [SerializeField] private Button _cancelPromptButton = null;

    [SerializeField] private Button _sellQuantityOneButton = null;
    [SerializeField] private Button _sellQuantityButton = null;
    [SerializeField] private Button _cancelSellPromptButton = null;

    [Header("Shopkeep Management")]
    public MenuElement _shopKeepWindowElement = null;
    public ScriptableShopkeep _scriptShopkeep = null;
    /// <summary>
    /// The NPC whose shop is shown. Refresh_ShopkeepListings sets it, and Handle_ShopkeepUIBehavior
    /// clears it to null on every frame in which the dialog prompt is not SHOP.
    /// </summary>
    public FriendlyNPCBehavior _shopKeepNPC = null;

    /// <summary>
    /// Written only by Handle_ShopkeepUIBehavior, from the dialog prompt. Update reads it to decide
    /// whether to build or clear listings and whether to show the window.
    /// </summary>
    public bool _isOpen = false;

    [Space]
    [SerializeField] private Text _shopkeepHeaderText = null;
    [SerializeField] private Text _shopkeepTabHeaderText = null;
    [SerializeField] private Text _cleanupCounterText = null;
    [SerializeField] private MenuElement _cleanupCounterElement = null;

    [SerializeField] private RectTransform _tabButtonHighlight = null;

    /// <summary>
    /// Cast to byte and passed to Init_InventoryTab, so the gear, consumable and trade values
    /// double as inventory tab indices. It is reset to GEAR whenever the shop is not the current
    /// dialog prompt.
    /// </summary>
    [SerializeField] private ShopTab _currentShopTab = ShopTab.GEAR;

    [Header("Content Containers")]
    public Transform _shopkeep_gearContent;
    public Transform _shopkeep_consumableContent, _shopkeep_tradeContent;
    public Transform _shopkeep_buybackContent;

    [Header("Purchase Prompt Window Element")]
    [SerializeField] private MenuElement _promptWindowElement = null;
    /// <summary>
    /// Set by Init_PurchasePromptWindow. The purchase buttons act on this entry, and
    /// Cancel_PurchasePrompt clears it.
    /// </summary>
    public ShopListDataEntry _selectedPurchaseListEntry = null;
    [SerializeField] private Vector3 _promptOffsetPosition = Vector3.zero;

    [Header("Sell Prompt Window Element")]
    public MenuElement _sellPromptWindowElement = null;
    /// <summary>
    /// Set by Init_SellPromptWindow. The sell buttons act on this entry, and Cancel_SellPrompt
    /// clears it.
    /// </summary>
    public ItemListDataEntry _selectedSellItemListEntry = null;
    public GameObject _sellItemField = null;

    /// <summary>
    /// Seconds left before Init_SellItem accepts another sale. Each sale sets it to 0.2, and Update
    /// counts it down and clamps it at zero.
    /// </summary>
    public float _sellPromptBuffer = 0f;
    /// <summary>
    /// Seconds before another random shopkeep quip may play. Each quip sets it to 8.25, and Update
    /// counts it down.
    /// </summary>
    public float _dialogResponseBuffer = 0f;

    [Space]
    public GameObject _listDataPrefab = null;
    /// <summary>
    /// Every instantiated row for the current NPC, both stock and buyback. Update rebuilds the rows
    /// when the shop is open and this list is empty, and clears them when the shop is closed.
    /// </summary>
    public List<ShopListDataEntry> _listDataEntries = new List<ShopListDataEntry>();

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc = null;
    [SerializeField] private AudioClip _openShopSound = null, _closeShopSound = null;

    private void Awake() {
        _current = this;
        // Starts empty, so Update's open-and-empty check triggers the first build.
        _listDataEntries.Clear();
        
        _gearTabButton.onClick.AddListener(SetTab_Gear);
        // Each tab button also closes the sell prompt. The tab setters call the same method, and
        // since it only disables and nulls, the second call changes nothing.
        _gearTabButton.onClick.AddListener(Cancel_SellPrompt);

        _consumableTabButton.onClick.AddListener(SetTab_Consumable);
        _consumableTabButton.onClick.AddListener(Cancel_SellPrompt);

        _tradeTabButton.onClick.AddListener(SetTab_Trade);
        _tradeTabButton.onClick.AddListener(Cancel_SellPrompt);

        _buybackButton.onClick.AddListener(SetTab_Buyback);
        _buybackButton.onClick.AddListener(Cancel_SellPrompt);

        _purchaseButton.onClick.AddListener(Init_SinglePurchaseitem);
        _purchaseQuantityButton.onClick.AddListener(Init_PurchaseQuantity);
        _cancelPromptButton.onClick.AddListener(Cancel_PurchasePrompt);

        _sellQuantityOneButton.onClick.AddListener(Init_SellSingleItem);
        _sellQuantityButton.onClick.AddListener(Init_SellQuantity);
        _cancelSellPromptButton.onClick.AddListener(Cancel_SellPrompt);

        // The sell item field starts hidden.
        _sellItemField.SetActive(false);
    }

    private void SetTab_Gear() {
        _currentShopTab = ShopTab.GEAR;
        // Switches the player's item cell to the inventory tab with the same byte value as the
        // shop tab.
        TabMenu._current._itemCell.Init_InventoryTab((byte)_currentShopTab);
        Cancel_PurchasePrompt();
        Cancel_SellPrompt();
    }
    private void SetTab_Consumable() {
        _currentShopTab = ShopTab.CONSUMABLE;
        TabMenu._current._itemCell.Init_InventoryTab((byte)_currentShopTab);
        Cancel_PurchasePrompt();
        Cancel_SellPrompt();
    }
    private void SetTab_Trade() {
        _currentShopTab = ShopTab.TRADE;
        TabMenu._current._itemCell.Init_InventoryTab((byte)_currentShopTab);
        Cancel_PurchasePrompt();
        Cancel_SellPrompt();
    }
    /// <summary>
    /// Buyback has no inventory tab counterpart, so the player's inventory view is left as it was.
    /// </summary>
    private void SetTab_Buyback() {
        _currentShopTab = ShopTab.BUYBACK;
        Cancel_PurchasePrompt();
        Cancel_SellPrompt();
    }

    public void Cancel_SellPrompt() {
        _sellPromptWindowElement.isEnabled = false;
        _selectedSellItemListEntry = null;
    }

    public void Cancel_PurchasePrompt() {
        _promptWindowElement.isEnabled = false;
        _selectedPurchaseListEntry = null;
    }

    private void Update() {
        if (!_player) {
            _player = Player._mainPlayer;
        } else if (!_pInventory) {
            _pInventory = _player.GetComponent<PlayerInventory>();
        } else {
            // Counts down by frame time. Once the value reaches zero or below it is pinned to
            // exactly zero, so a negative remainder is never kept.
            if (_sellPromptBuffer > 0f) {
                _sellPromptBuffer -= Time.deltaTime;
            } else {
                _sellPromptBuffer = 0f;
            }

            if (_dialogResponseBuffer > 0f) {
                _dialogResponseBuffer -= Time.deltaTime;
            } else {
                _dialogResponseBuffer = 0f;
            }

            // Rows exist only while the shop is open. Closing destroys them, and when the shop is
            // open with an assigned NPC, the rows are rebuilt on the first frame the list is
            // empty.
            if (!_isOpen && _listDataEntries.Count > 0) {
                Clear_ShopkeepListings();
            }

            if (_isOpen && _listDataEntries.Count <= 0 && _shopKeepNPC) {
                Refresh_ShopkeepListings(_shopKeepNPC);
            }

            // Both the GameObject's active state and the element's enabled flag follow _isOpen on
            // every frame.
            _shopKeepWindowElement.gameObject.SetActive(_isOpen);
            _shopKeepWindowElement.isEnabled = _isOpen;

            // The prompt buttons are clickable only while the purchase prompt is shown, so a
            // hidden prompt can't start a purchase.
            Handle_PurchasePromptWindowButtons();

            // This runs after the listing checks above. A close detected on this frame clears the
            // NPC and sets _isOpen false, and the rows are then destroyed on the next frame.
            Handle_ShopkeepUIBehavior();
            Handle_TabDisplay();
        }
    }
    private void Handle_PurchasePromptWindowButtons() {
        _purchaseButton.interactable = _promptWindowElement.isEnabled;
        _purchaseQuantityButton.interactable = _promptWindowElement.isEnabled;
        _cancelPromptButton.interactable = _promptWindowElement.isEnabled;
    }

    public void Init_PurchasePromptWindow(ShopListDataEntry _listEntry) {
        ShopkeepItemStruct _vendorItem;
        // Buyback rows look up the NPC's buyback dictionary and stock rows look up its vendor
        // dictionary, both by the row's key.
        if (_listEntry._isbuybackItem) {
            _vendorItem = _shopKeepNPC._syncBuybackItems[_listEntry._keyID];
        } else {
            _vendorItem = _shopKeepNPC._vendorItems[_listEntry._keyID];
        }

        // Buying by quantity is offered only for non-gear items that stack beyond one and are in
        // stock or have infinite stock. Example: a consumable with max stack 20, stock 0 and
        // finite stock gives false, so the button is hidden.
        bool _isStackable = _listEntry._scriptableItem._itemType != ItemType.GEAR &&
                            _listEntry._scriptableItem._maxStackAmount > 1 &&
                            (_vendorItem._stockQuantity >= 1 || _vendorItem._isInfiniteStock);

        _purchaseQuantityButton.gameObject.SetActive(_isStackable);
        _promptWindowElement.isEnabled = true;
        _selectedPurchaseListEntry = _listEntry;
        // Places the prompt at the cursor's screen position plus the offset set in the inspector.
        var _position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + _promptOffsetPosition;
        _promptWindowElement.transform.position = _position;
    }
    public void Init_SellPromptWindow(ItemListDataEntry _listEntry) {
        // Stackability here comes from the item data's max quantity, not from the scriptable
        // item's stack size used for purchases.
        var _isStackable = (_listEntry._scriptableItem._itemType != ItemType.GEAR &&
                           _listEntry._itemData._maxQuantity > 1);

        _sellQuantityButton.gameObject.SetActive(_isStackable);
        _sellPromptWindowElement.isEnabled = true;
        _selectedSellItemListEntry = _listEntry;
        var _position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + _promptOffsetPosition;
        _sellPromptWindowElement.transform.position = _position;
        // Moves the sell prompt under the first Canvas found among the tab menu's children.
        _sellPromptWindowElement.transform.SetParent(TabMenu._current.gameObject.GetComponentInChildren<Canvas>().transform);
    }
    private void Init_SellSingleItem() {
        if (!_selectedSellItemListEntry) return;
        // Sells one unit of the selected entry. _dataID serves as the index into the player's held
        // items.
        Init_SellItem(1, _selectedSellItemListEntry._dataID);
        _selectedSellItemListEntry = null;
    }
    private void Init_SellQuantity() {
        if (!_selectedSellItemListEntry) return;
        // Shows the item cell's quantity prompt and hides this one. Unlike the single sale, the
        // selection is left set here.
        TabMenu._current._itemCell.Enable_QuantityPrompt();
        _sellPromptWindowElement.isEnabled = false;
    }

    public void Init_SellItem(int _quantity, int _index) {
        // Ignores calls made within 0.2 seconds of the last sale, so a double click can't sell
        // twice.
        if (_sellPromptBuffer > 0f) return;

        // _index must be a valid position in _heldItems. The stored name is resolved to its item
        // definition, and an unknown name ends the call.
        ScriptableItem _scrItem = GameManager._current.LocateItem(_pInventory._heldItems[_index]._itemName);
        if (!_scrItem) return;

        var _chatBehaviour = Player._mainPlayer.GetComponent<ChatBehaviour>();
        // Integer Random.Range excludes its max, so this is 0 or 1. About half of the rejections
        // play a quip, and only once the quip buffer has run out.
        int _dialogResponseChance = Random.Range(0, 2);

        if (!_scriptShopkeep._canBuyFromPlayer) {
            _chatBehaviour.Init_GameLogicMessage("This vendor doesn't buy items.");

            if (_dialogResponseChance == 1 && _dialogResponseBuffer <= 0f) {
                DialogManager._current.Start_QuickSentence(DialogManager._current._scriptableDialog._shopkeepRejections[Random.Range(0, DialogManager._current._scriptableDialog._shopkeepRejections.Length)]);
                _dialogResponseBuffer = 8.25f;
            }
        } else if (_scrItem._vendorCost <= 0) {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Value");
            _chatBehaviour.Init_GameLogicMessage("This vendor doesn't want this item.");

            if (_dialogResponseChance == 1 && _dialogResponseBuffer <= 0f) {
                DialogManager._current.Start_QuickSentence(DialogManager._current._scriptableDialog._shopkeepRejections[Random.Range(0, DialogManager._current._scriptableDialog._shopkeepRejections.Length)]);
                _dialogResponseBuffer = 8.25f;
            }
        } else {
            // The command reads _heldItems[_index] before Remove_Item runs, because removal may
            // change what sits at that index.
            _pInventory.Cmd_SellItem(_shopKeepNPC.netIdentity, _pInventory._heldItems[_index], _quantity);
            _pInventory.Remove_Item(_pInventory._heldItems[_index], _quantity);

            _sellPromptBuffer = 0.2f;
            Cancel_SellPrompt();
            // After a sale the view switches to the buyback tab, which lists sold items.
            SetTab_Buyback();
        }
    }

    public void Init_SinglePurchaseitem() {
        if (!_selectedPurchaseListEntry) return;

        // Buys one unit under the entry's key, then closes the prompt and clears the selection.
        Init_PurchaseItem(_selectedPurchaseListEntry._scriptableItem, 1, _selectedPurchaseListEntry._keyID);
        _promptWindowElement.isEnabled = false;
        _selectedPurchaseListEntry = null;
    }
    private void Init_PurchaseQuantity() {
        if (!_selectedPurchaseListEntry) return;

        // Moves the quantity prompt under the shop window's parent before showing it.
        TabMenu._current._itemCell._itemCell_quantityPromptElement.transform.SetParent(_shopKeepWindowElement.transform.parent);
        TabMenu._current._itemCell.Enable_QuantityPrompt();
        _promptWindowElement.isEnabled = false;
    }

    public void Init_PurchaseItem(ScriptableItem _scriptableItem, int _quantity, string _key) {
        // Each item type checks its own slot count, and a full category stops the purchase with an
        // error before the currency check. Types outside these three skip the slot check.
        switch (_scriptableItem._itemType) {
            case ItemType.GEAR:
                if (_pInventory._usedEquipmentSlots >= _pInventory._maxInventoryStruct._maxEquipmentSlots) {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Equipment Inventory Full");
                    return;
                }
                break;
            case ItemType.CONSUMABLE:
                if (_pInventory._usedConsumableItemSlots >= _pInventory._maxInventoryStruct._maxConsumableItemSlots) {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Consumable Inventory Full");
                    return;
                }
                break;
            case ItemType.TRADE:
                if (_pInventory._usedTradeItemSlots >= _pInventory._maxInventoryStruct._maxTradeItemSlots) {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Trade Item Inventory Full");
                    return;
                }
                break;
        }

        // The inventory view switches to the item's category even when the purchase is then
        // refused for lack of currency.
        TabMenu._current._itemCell.Init_InventoryTab((byte)_scriptableItem._itemType);

        // Example: a vendor cost of 50 against 40 held shows "Not enough " followed by the
        // currency name, and nothing is sent.
        if (_scriptableItem._vendorCost > _pInventory._heldCurrency) {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not enough " + GameManager._current._statLogics._currencyName);
        } else {
            // On the buyback tab the buyback command is sent; on any other tab Local_PurchaseItem
            // handles the purchase.
            if (_currentShopTab == ShopTab.BUYBACK) {
                _pInventory.Cmd_PurchaseBuybackItem(_shopKeepNPC.GetComponent<NetworkIdentity>(), _quantity, _key);
            } else {
                _pInventory.Local_PurchaseItem(_shopKeepNPC.GetComponent<NetworkIdentity>(), _quantity, _key);
            }

            // The value ranges from 0 to 4, so a thank-you quip has about a one-in-five chance,
            // subject to the quip buffer.
            int _dialogResponseChance = Random.Range(0, 5);

            if (_dialogResponseChance == 1 && _current._dialogResponseBuffer <= 0f) {
                DialogManager._current.Start_QuickSentence(DialogManager._current._scriptableDialog._shopkeepResponses[Random.Range(0, DialogManager._current._scriptableDialog._shopkeepResponses.Length)]);
                _current._dialogResponseBuffer = 8.25f;
            }

            ToolTipManager._current.Disable_AllTooltips();
        }
    }

    private void Handle_ShopkeepUIBehavior() {
        // The dialog prompt decides the open state on every frame. The sounds play only on a
        // change, because _isOpen is checked before it is updated.
        if (DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.SHOP) {
            if (!_isOpen) _aSrc.PlayOneShot(_openShopSound, 1f);
            TabMenu._current._itemTradeMode = true;
            _isOpen = true;
        } else {
            if (_isOpen) _aSrc.PlayOneShot(_closeShopSound, 1f);
            // Closing resets the tab to gear and drops the NPC, so the next shop opens on the gear
            // tab.
            _currentShopTab = ShopTab.GEAR;
            _shopKeepNPC = null;
            TabMenu._current._itemTradeMode = false;
            _isOpen = false;
        }

        // The headers are blanked on every frame and refilled below only when a shopkeep asset is
        // assigned.
        _shopkeepHeaderText.text = string.Empty;
        _shopkeepTabHeaderText.text = string.Empty;

        if (!TabMenu._current._itemTradeMode) {
            Cancel_SellPrompt();
            Cancel_PurchasePrompt();
        }

        if (!_scriptShopkeep) return;

        _shopkeepHeaderText.text = "- " + _scriptShopkeep._shopName + " -";

        // The reset counter is shown only while an NPC is set and its timer is positive. Otherwise
        // the text is a dash.
        _cleanupCounterElement.isEnabled = _shopKeepNPC && _shopKeepNPC._shopkeepResetTimer > 0;
        if (_shopKeepNPC && _shopKeepNPC._shopkeepResetTimer > 0) {
            _cleanupCounterText.text = $"{_shopKeepNPC._shopkeepResetTimer}";
        } else {
            _cleanupCounterText.text = "-";
        }

        switch (_currentShopTab) {
            case ShopTab.GEAR:
                _shopkeepTabHeaderText.text = "Equipment";
                break;
            case ShopTab.CONSUMABLE:
                _shopkeepTabHeaderText.text = "Consumables";
                break;
            case ShopTab.TRADE:
                _shopkeepTabHeaderText.text = "Trade Items";
                break;
            case ShopTab.BUYBACK:
                _shopkeepTabHeaderText.text = "Sold Items";
                break;
        }

    }
    /// <summary>
    /// Hides inactive tab containers by scaling them to zero instead of deactivating them, and
    /// moves the highlight onto the active tab's button.
    /// </summary>
    private void Handle_TabDisplay() {
        switch (_currentShopTab) {
            case ShopTab.GEAR:
                _shopkeep_gearContent.localScale = Vector3.one;
                _shopkeep_consumableContent.localScale = Vector3.zero;
                _shopkeep_tradeContent.localScale = Vector3.zero;
                _shopkeep_buybackContent.localScale = Vector3.zero;
                _tabButtonHighlight.position = _gearTabButton.transform.position;
                break;
            case ShopTab.CONSUMABLE:
                _shopkeep_gearContent.localScale = Vector3.zero;
                _shopkeep_consumableContent.localScale = Vector3.one;
                _shopkeep_tradeContent.localScale = Vector3.zero;
                _shopkeep_buybackContent.localScale = Vector3.zero;
                _tabButtonHighlight.position = _consumableTabButton.transform.position;
                break;
            case ShopTab.TRADE:
                _shopkeep_gearContent.localScale = Vector3.zero;
                _shopkeep_consumableContent.localScale = Vector3.zero;
                _shopkeep_tradeContent.localScale = Vector3.one;
                _shopkeep_buybackContent.localScale = Vector3.zero;
                _tabButtonHighlight.position = _tradeTabButton.transform.position;
                break;
            case ShopTab.BUYBACK:
                _shopkeep_gearContent.localScale = Vector3.zero;
                _shopkeep_consumableContent.localScale = Vector3.zero;
                _shopkeep_tradeContent.localScale = Vector3.zero;
                _shopkeep_buybackContent.localScale = Vector3.one;
                _tabButtonHighlight.position = _buybackButton.transform.position;
                break;
        }
    }
    /// <summary>
    /// Records the NPC and adds rows for dictionary keys that have no live row yet. Without a
    /// shopkeep asset, nothing is recorded or added.
    /// </summary>
    public void Refresh_ShopkeepListings(FriendlyNPCBehavior _shopkeepNPC) {
        if (!_scriptShopkeep) return;

        _shopKeepNPC = _shopkeepNPC;
        foreach (KeyValuePair<string, ShopkeepItemStruct> _entry in _shopkeepNPC._vendorItems) {
            var _isAlreadyAdded = false;
            for (int i = 0; i < _listDataEntries.Count; i++) {
                // An existing stock row counts as present only while the NPC has stock or infinite
                // stock for that key. Example: a key with stock 0, finite stock and an existing
                // row gets a second row added.
                if (_listDataEntries[i]._keyID == _entry.Key && !_listDataEntries[i]._isbuybackItem) {
                    if (_shopKeepNPC._vendorItems[_entry.Key]._stockQuantity > 0) {
                        _isAlreadyAdded = true;
                        break;
                    }
                    if (_shopkeepNPC._vendorItems[_entry.Key]._isInfiniteStock) {
                        _isAlreadyAdded = true;
                        break;
                    }
                }
            }

            if (!_isAlreadyAdded) Init_ShopkeepListing(_entry.Key, false, _shopkeepNPC);
        }

        // Applies the same check to the buyback dictionary, matched only against buyback rows. A
        // key can therefore have both a stock row and a buyback row.
        foreach (KeyValuePair<string, ShopkeepItemStruct> _entry in _shopkeepNPC._syncBuybackItems) {
            var _isAlreadyAdded = false;
            for (int i = 0; i < _listDataEntries.Count; i++) {
                if (_listDataEntries[i]._keyID == _entry.Key && _listDataEntries[i]._isbuybackItem) {
                    if (_shopKeepNPC._syncBuybackItems[_entry.Key]._stockQuantity > 0) {
                        _isAlreadyAdded = true;
                        break;
                    }
                    if (_shopkeepNPC._syncBuybackItems[_entry.Key]._isInfiniteStock) {
                        _isAlreadyAdded = true;
                        break;
                    }
                }
            }

            if (!_isAlreadyAdded) Init_ShopkeepListing(_entry.Key, true, _shopkeepNPC);
        }
    }
    /// <summary>
    /// Resolves the item definition from the name stored under the key, in whichever dictionary the
    /// flag selects.
    /// </summary>
    private void Init_ShopkeepListing(string _key, bool _isbuybackItem, FriendlyNPCBehavior _shopkeepNPC) {
        ScriptableItem _scriptItem = null;
        if (_isbuybackItem) {
            _scriptItem = GameManager._current.LocateItem(_shopkeepNPC._syncBuybackItems[_key]._itemName);
        } else {
            _scriptItem = GameManager._current.LocateItem(_shopkeepNPC._vendorItems[_key]._itemName);
        }

        // Created without a parent. Buyback rows always go to the buyback container whatever their
        // type; stock rows go by item type, and other types stay unparented.
        var _new = Instantiate(_listDataPrefab);
        var _dataEntry = _new.GetComponent<ShopListDataEntry>();
        _dataEntry._shopkeepNPC = _shopkeepNPC;
        _dataEntry._scriptableItem = _scriptItem;
        _dataEntry._keyID = _key;
        _dataEntry._isbuybackItem = _isbuybackItem;

        var _item = new ItemData();
        if (_isbuybackItem) {
            _item = new ItemData() { _itemName = _shopkeepNPC._syncBuybackItems[_key]._itemName, _modifierIndex = _shopkeepNPC._syncBuybackItems[_key]._equipModifierIndex };
            _new.transform.SetParent(_shopkeep_buybackContent);
        } else {
            _item = new ItemData() { _itemName = _shopkeepNPC._vendorItems[_key]._itemName, _modifierIndex = _shopkeepNPC._vendorItems[_key]._equipModifierIndex };
            switch (_scriptItem._itemType) {
                case ItemType.GEAR:
                    _new.transform.SetParent(_shopkeep_gearContent);
                    break;
                case ItemType.CONSUMABLE:
                    _new.transform.SetParent(_shopkeep_consumableContent);
                    break;
                case ItemType.TRADE:
                    _new.transform.SetParent(_shopkeep_tradeContent);
                    break;
            }
        }

        // After reparenting, the row's world position is set to the origin and its local scale to
        // one.
        _new.transform.position = Vector2.zero;
        _new.transform.localScale = Vector2.one;

        _dataEntry._itemData = _item;

        // Registered here so Clear_ShopkeepListings and Delete_ShopkeepListing can find and
        // destroy the row.
        _listDataEntries.Add(_dataEntry);
    }
    /// <summary>
    /// Destroys every row's GameObject and then empties the list. Unity's Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    public void Clear_ShopkeepListings() {
        for (int i = 0; i < _listDataEntries.Count; i++) {
            Destroy(_listDataEntries[i].gameObject);
        }
        _listDataEntries.Clear();
    }
    /// <summary>
    /// Removes only buyback rows with the key. Stock rows with the same key stay.
    /// </summary>
    public void Delete_ShopkeepListing(string _key) {
        for (int i = 0; i < _listDataEntries.Count; i++) {
            if (_listDataEntries[i]._keyID == _key && _listDataEntries[i]._isbuybackItem) {
                Destroy(_listDataEntries[i].gameObject);
                _listDataEntries.RemoveAt(i);
            }
        }
    }

    public void Disable_ShopToolTip() {
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
    }
    /// <summary>
    /// Values 0 to 3 map to the same labels as the tab headers. Any other value applies no text but
    /// still enables the tooltip at the fixed anchor.
    /// </summary>
    public void Init_ShopTooltip(int _tabValue) {
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector2(100f, 0f));

        switch (_tabValue) {
            case 0:
                ToolTipManager._current.Apply_GenericToolTip("Equipment");
                break;
            case 1:
                ToolTipManager._current.Apply_GenericToolTip("Consumables");
                break;
            case 2:
                ToolTipManager._current.Apply_GenericToolTip("Trade Items");
                break;
            case 3:
                ToolTipManager._current.Apply_GenericToolTip("Sold Items");
                break;
        }

        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }
}
