using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemStorageManager : MonoBehaviour {
	[Header("Storage UI Management")]
	[SerializeField]
	private MenuElement _storageWindowElement = null;
	public GameObject _storageEntryPrefab = null;
	[Space]
	public int[] _storageSizes = new int[3];					// 'Hard limits' for available spaces left for each tab type.
	public List<ItemListDataEntry> _storageListEntries = new List<ItemListDataEntry>();         // List of entries associated with inventory.
	public bool _isOpen = false;
	[Space]
	[SerializeField]
	private CanvasGroup _gearTabGroup = null;
	[SerializeField]
	private CanvasGroup _consumableTabGroup = null;
	[SerializeField]
	private CanvasGroup _tradeItemGroup = null;
	public Transform _gearTabContainer = null;
	public Transform _consumableTabContainer = null;
	public Transform _tradeItemTabContainer = null;

	[Space]
	[SerializeField]
	private ItemType _currentItemTab = ItemType.GEAR;
	[SerializeField]
	private Text _itemTabHeaderText = null;
	[SerializeField]
	private Button _gearTabButton = null;
	[SerializeField]
	private Button _consumableTabButton = null;
	[SerializeField]
	private Button _tradeItemTabButton = null;
	public static ItemStorageManager _current;

	[Header("Storage Item Slots")]
	[SerializeField]
	private Transform _slotContainer = null;
	public ItemSlotUI[] _storageItemSlots;
	public ItemSlotUI _currentHighlightedItemSlot = null;       // Make sure this is nulled when the bank window is closed, or id_switched.
	public List<ItemData> _itemDatas = new List<ItemData>();

	[Header("Prompt Window")]
	public MenuElement _promptWindowElement = null;
	[SerializeField]
	private Button _takeItemButton = null;
	[SerializeField]
	private Button _storeItemButton = null;
	[SerializeField]
	private Button _cancelButton = null;

	[SerializeField]
	private RectTransform _tabButtonHighlight = null;
	// Used to make sure the content from last clicked tab button is highlighted instead of the new one.
	// The highlight update takes 2 frames to reflect the new layout ;_;.
	public float _commandBuffer = 0f;
	// Called as soon as reference and dependencies are initialized.
	void Awake() {
		_current = this;

		// Subscribe tab button functions.
		_gearTabButton.onClick.AddListener(() => SetTab_Gear());
		_consumableTabButton.onClick.AddListener(() => SetTab_Consumable());
		_tradeItemTabButton.onClick.AddListener(() => SetTab_Trade());
	}

	#region 'Tab Button Set Functions'
	private void SetTab_Gear() => _currentItemTab = ItemType.GEAR;
	private void SetTab_Consumable() => _currentItemTab = ItemType.CONSUMABLE;
	private void SetTab_Trade() => _currentItemTab = ItemType.TRADE;
	#endregion
	// Called after all Awake's finish.
	void Start()
    {
        _storageItemSlots = _slotContainer.GetComponentsInChildren<ItemSlotUI>(true);
        Init_StorageListing();
    }
    public void Init_StorageListing() {
        ProfileDataManager._current.Load_ItemStorageData();

        // Memory Safety Check: If there is no data in the item profile storage, store one instead in the save data.
        if (ProfileDataManager._current._itemStorageProfile == null) {
            ProfileDataManager._current.Save_ItemStorageData();
            return;
        }

        // Memory Safety Check: If there is no item in profile then exit.
        if (ProfileDataManager._current._itemStorageProfile._heldItemStorage == null) {
            return;
        }
        // Memory Safety Check: If the bank item data is filled with nothing then exit.
        if (ProfileDataManager._current._itemStorageProfile._heldItemStorage.Length == 0) {
            return;
        }

        for (int i = 0; i < ProfileDataManager._current._itemStorageProfile._heldItemStorage.Length; i++) {
            // Memory Safety Check: If the data entry is deemed corrupt check to see if the box is packed in properly then stop loaded in wrong boxes.
            if (ProfileDataManager._current._itemStorageProfile._heldItemStorage[i]._quantity <= 0) {
                return;
            }

            ItemData _itemData = ProfileDataManager._current._itemStorageProfile._heldItemStorage[i];
            ScriptableItem _scriptItem = GameManager._current.LocateItem(_itemData._itemName);
            // Memory Safety Check: If the item data is unknown for any reason whatsoever then exit.
            if (!_scriptItem) {
                return;
            }
            // Memory Safety Check: If the type of page has exceeded its limit then exit.
            if (_storageSizes[(int)_scriptItem._itemType] >= 48) {
                return;
            }
            Create_StorageEntry(_itemData, _scriptItem, i, _itemData._slotNumber);
        }
    }
    public void Create_StorageEntry(ItemData _itemData, ScriptableItem _scriptItem, int _index, int _slotNumber) {
        // Memory Safety Check: If the type of page has exceeded its limit then exit.
        if (_storageSizes[(int)_scriptItem._itemType] >= 48) {
            return;
        }

        GameObject _itemSlotObj = Instantiate(_storageEntryPrefab);
        switch (_scriptItem._itemType) {
            case ItemType.GEAR:
                _itemSlotObj.transform.SetParent(_gearTabContainer);
                break;
            case ItemType.CONSUMABLE:
                _itemSlotObj.transform.SetParent(_consumableTabContainer);
                break;
            case ItemType.TRADE:
                _itemSlotObj.transform.SetParent(_tradeItemTabContainer);
                break;
        }
        _storageSizes[(byte)_scriptItem._itemType]++;
        ItemListDataEntry _itemListData = _itemSlotObj.GetComponent<ItemListDataEntry>();
        _itemListData._dataID = _index;
        _itemListData._itemData = _itemData;
        _itemListData._scriptableItem = _scriptItem;
        _itemListData._isStorageDataEntry = true;

        ItemSlotUI itemSlotUI = _storageItemSlots[_slotNumber];
        _itemListData._parentItemSlotUI = itemSlotUI;
        _itemListData._itemData._slotNumber = _slotNumber;

        _itemListData.transform.localScale = Vector3.one;
        _itemListData.Apply_ItemDataInfo();
        _storageListEntries.Add(_itemListData);
        _itemDatas.Add(_itemData);
    }
    public void Delete_StorageEntry(ItemData _itemData) {
        _itemDatas.Remove(_itemData);
        for (int i = 0; i < _storageListEntries.Count; i++) {
            if (_storageListEntries[i]._itemData == _itemData) {
                _storageSizes[(byte)_storageListEntries[i]._scriptableItem._itemType]--;
                Destroy(_storageListEntries[i].gameObject);
                _storageListEntries.RemoveAt(i);
                return;
            }
        }
    }
    void Update() {
		_isOpen = DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.STORAGE;
		_storageWindowElement.gameObject.SetActive(_isOpen);
		_storageWindowElement.isEnabled = _isOpen;
		if (_isOpen) {
            TabMenu._current._itemTradeMode = true;
        }
		else {
			_currentHighlightedItemSlot = null;
			_commandBuffer = 0.1f;
			return;
		}

		Handle_TabVisibility();
    }
	// Handle the opacity of the bank interface tab's canvas group.
	private void Handle_TabVisibility() {
		_gearTabGroup.interactable = _currentItemTab == ItemType.GEAR;
		_gearTabGroup.blocksRaycasts = _currentItemTab == ItemType.GEAR;
		_consumableTabGroup.interactable = _currentItemTab == ItemType.CONSUMABLE;
		_consumableTabGroup.blocksRaycasts = _currentItemTab == ItemType.CONSUMABLE;
		_tradeItemGroup.interactable = _currentItemTab == ItemType.TRADE;
		_tradeItemGroup.blocksRaycasts = _currentItemTab == ItemType.TRADE;
		TabMenu._current._itemCell.Init_InventoryTab((byte)_currentItemTab);

		float _tabOpacity = 1f;
		if (_commandBuffer > 0f) {
			_commandBuffer -= Time.deltaTime;
			_tabOpacity = 0.65f;
		}

		switch (_currentItemTab) {
			case ItemType.GEAR:
                _itemTabHeaderText.text = "Equipment";

                _tabButtonHighlight.position = _gearTabButton.GetComponent<RectTransform>().position;

                _gearTabGroup.alpha = _tabOpacity;
				_consumableTabGroup.alpha = 0f;
				_tradeItemGroup.alpha = 0f;
				break;
			case ItemType.CONSUMABLE:
                _itemTabHeaderText.text = "Consumables";

                _tabButtonHighlight.position = _consumableTabButton.GetComponent<RectTransform>().position;

                _gearTabGroup.alpha = 0f;
				_consumableTabGroup.alpha = _tabOpacity;
				_tradeItemGroup.alpha = 0f;
				break;
			case ItemType.TRADE:
                _itemTabHeaderText.text = "Trade Items";

                _tabButtonHighlight.position = _tradeItemTabButton.GetComponent<RectTransform>().position;

                _gearTabGroup.alpha = 0f;
				_consumableTabGroup.alpha = 0f;
				_tradeItemGroup.alpha = _tabOpacity;
				break;
		}
	}
}
