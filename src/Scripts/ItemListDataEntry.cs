/*
 * Drives one item cell in the inventory or storage grid. It fills its icon from the item asset and
 * claims a grid slot, then lets the player drag it between slots, stack it, move it into or out of
 * storage, sell it, bind it to a quick slot or equip it. Each frame, Update syncs the item's slot
 * number from the slot the entry sits on, refreshes highlight, quantity and icons, and either
 * snaps the entry to its slot or makes it follow the mouse. Slot occupancy is shared through each
 * ItemSlotUI's _filledSlotTab, indexed by item type, so every move clears the old flag and sets
 * the new one. A drag starts in OnPointerDown, which releases the slot and sets _isHeldByPointer,
 * and ends in OnPointerUp, which picks the drop target and saves profile data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class ItemListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// Slot index a cancelled drag returns to. It is captured on pointer down and refreshed each
	/// frame in Handle_ItemData from the slot the entry occupies.
	/// </summary>
	int _originSlotNumber = 0;
	/// <summary>
	/// Set from a left-button press until release or cancel. While set, Handle_HeldEntryUpdate
	/// makes the entry follow the mouse, and the backdrop stops catching raycasts so the drop
	/// target beneath can be hit.
	/// </summary>
	bool _isHeldByPointer = false;

	/// <summary>
	/// Index into a slot's _filledSlotTab. It is copied from the asset's type in
	/// Apply_ItemDataInfo, so each slot tracks occupancy separately for each item type.
	/// </summary>
	public ItemType _itemTypeTab = ItemType.GEAR;

	/// <summary>
	/// Chooses the storage grid or the player inventory for slot lookups, parenting and the
	/// direction of transfers.
	/// </summary>
	public bool _isStorageDataEntry = false;
	/// <summary>
	/// When set, Handle_GraphicUpdate hides the main icon and shows both dual icons with its
	/// sprite. It is recomputed each frame for weapons whose display mode is DUAL.
	/// </summary>
	public bool _displayDoubleIco = false;
	/// <summary>
	/// Display entries return early from every drag, drop, stack and relocate path, so they never
	/// change slot flags.
	/// </summary>
	public bool _isDisplayDataEntry = false;           // if UI is meant to be displayed only

	[Space()]
	public ItemSlotUI _parentItemSlotUI = null;
	/// <summary>
	/// Slot left at the start of a drag. On a swap with another entry of the same side, that entry
	/// receives this slot; it is cleared on release.
	/// </summary>
	ItemSlotUI _originItemSlotUI = null;

	[Space()]
	[SerializeField] Image _selectedHighlightGraphic = null;

	[SerializeField] Image _dualItemIco_02 = null;

	[SerializeField] Image _itemIconBackdrop = null;
	[SerializeField] Text _quantityCounter = null;

	[SerializeField] Image _equipIcon = null;
	[SerializeField] Image _errorIcon = null;

	[SerializeField] Image _transmoggedIcon = null;

	/// <summary>
	/// Cached in Apply_ItemDataInfo and used without a null check by Handle_HeldEntryUpdate, so
	/// Apply_ItemDataInfo has to run first.
	/// </summary>
	RectTransform _dataEntryTransform;
	/// <summary>
	/// Backdrop colour taken from rarity each frame, shifted one rarity step up for gear with a
	/// valid modifier.
	/// </summary>
	Color _setItemRarityColor;

	[Header("Item Cell ListData")]
	public ScriptableItem _scriptableItem;
	public ItemData _itemData;

	[SerializeField] Image _itemIcon;
	[SerializeField] Image _dualItemIco_01;
	/// <summary>
	/// Run after _itemData and _scriptableItem are set. It caches the transform, copies the item
	/// type and shows the icon, then, for non-display entries, resolves a slot and marks it filled.
	/// If another entry of the same type in the same list already has this slot number, this entry
	/// moves to the first free slot instead. Example: if two consumables were saved with slot 3,
	/// the one that finds the clash moves to the lowest free consumable slot.
	/// </summary>
	public void Apply_ItemDataInfo()
	{
		// apply setup info to UI
		_dataEntryTransform = GetComponent<RectTransform>();

		// An empty name marks an unset item; the entry then gets neither an icon nor a slot.
		if(_itemData._itemName == string.Empty)
		{
			return;
		}

		_itemTypeTab = _scriptableItem._itemType;

		// apply icon
		if (_itemIcon)
		{
			_itemIcon.enabled = true;
			_itemIcon.sprite = _scriptableItem._itemIcon;
		}

		// Display entries stop here, keeping the icon but claiming no slot.
		if(_isDisplayDataEntry)
		{
			// if not apply data to parent slot UI like normal entries
			return;
		}

		if (_isStorageDataEntry == false)
		{
			// Only entries other than this one are checked. The loop stops at the first clash,
			// because Relocate_DataEntryToEmptySlot already picks a free slot.
			for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++)
			{
				ItemListDataEntry _tempEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];

				if (_tempEntry.gameObject != this.gameObject)
				{
					if (_tempEntry._itemData._slotNumber == _itemData._slotNumber && _tempEntry._itemTypeTab == _itemTypeTab)
					{
						Relocate_DataEntryToEmptySlot();
						
						break;
					}
				}
			}

			// A relocation above rewrites _slotNumber, so this lookup uses the new slot; the
			// number must be a valid index into _itemSlots.
			_parentItemSlotUI = TabMenu._current._itemCell._itemSlots[_itemData._slotNumber];
		}
		else
		{
			// Same clash check, run against the storage manager's entry list.
			for (int i = 0; i < ItemStorageManager._current._storageListEntries.Count; i++)
			{
				ItemListDataEntry _tempEntry = ItemStorageManager._current._storageListEntries[i];

				if (_tempEntry.gameObject != this.gameObject)
				{
					if (_tempEntry._itemData._slotNumber == _itemData._slotNumber && _tempEntry._itemTypeTab == _itemTypeTab)
					{
						Relocate_DataEntryToEmptySlot();

						break;
					}
				}
			}
		}

		// Marks this type's occupancy so that later relocations skip this slot.
		_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
	}

	/// <summary>
	/// On the vanity equip tab, a generic tooltip marks the item Valid or Invalid according to
	/// whether the transmog icon is showing, which Handle_GraphicUpdate sets from the vanity
	/// screening. Otherwise gear gets the equipment tooltip and other items get the item tooltip.
	/// The tooltip goes to the left of the entry, or to the right for storage entries.
	/// </summary>
	public void OnPointerEnter(PointerEventData eventData)
	{
		bool _tempIsEquip = _scriptableItem._itemType == ItemType.GEAR;

		_isHighlighted = true;

		if (TabMenu._current._itemCell._currentEquipCellTab == EquipCellTab.VANITY)
		{
			if (_transmoggedIcon.enabled)
			{
				ToolTipManager._current.Apply_GenericToolTip((_scriptableItem._itemName + "\n(Valid)"));
			}
			else
			{
				ToolTipManager._current.Apply_GenericToolTip((_scriptableItem._itemName + "\n(Invalid)"));
			}

			ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector3(-55, 35));
			ToolTipManager._current._genericToolTip.Enable_ToolTip();
		}
		else
		{


			if (_tempIsEquip)
			{
				float _newXPos = -215;

				if (_isStorageDataEntry)
				{
					_newXPos = 245;
				}

				// display equip tool tip
				ToolTipManager._current._equipToolTip.Set_TooltipAnchorPos(new Vector3(_newXPos, 0));
				ToolTipManager._current._equipToolTip.Enable_ToolTip();

				// Vendor value is cost times the buyback percentage, truncated to an int and
				// raised to at least 1. Example: cost 3 at 0.25 gives 0.75, which truncates to 0
				// and is shown as 1.
				int _noNaNBuyback = (int)(_scriptableItem._vendorCost * GameManager._current._statLogics._vendorBuybackPercent);

				if (_noNaNBuyback <= 0)
				{
					_noNaNBuyback = 1;
				}

				ToolTipManager._current._equipToolTip._vendorValue = _noNaNBuyback;
				// This cast relies on gear assets being ScriptableEquipment.
				ToolTipManager._current.Apply_EquipDataToolTip((ScriptableEquipment)_scriptableItem);
				ToolTipManager._current._equipToolTip._setItemData = _itemData;
			}
			else
			{
				float _newXPos = -160;

				if (_isStorageDataEntry)
				{
					_newXPos = 180;
				}

				int _noNaNBuyback = (int)(_scriptableItem._vendorCost * GameManager._current._statLogics._vendorBuybackPercent);

				if (_noNaNBuyback <= 0)
				{
					_noNaNBuyback = 1;
				}

				//display item tool tip
				ToolTipManager._current._itemToolTip.Set_TooltipAnchorPos(new Vector3(_newXPos, 0));
				ToolTipManager._current._itemToolTip.Enable_ToolTip();
				ToolTipManager._current._itemToolTip._setItemQuantity = _itemData._quantity;
				ToolTipManager._current._itemToolTip._vendorValue = _noNaNBuyback;
				ToolTipManager._current.Apply_ItemDataToolTip(_scriptableItem);
			}
		}
	}

	/// <summary>
	/// Hides all three tooltips, since entering may have shown any of them.
	/// </summary>
	public void OnPointerExit(PointerEventData eventData)
	{
		_isHighlighted = false;
		ToolTipManager._current._genericToolTip.Disable_ToolTip();
		ToolTipManager._current._itemToolTip.Disable_ToolTip();
		ToolTipManager._current._equipToolTip.Disable_ToolTip();
	}

	/// <summary>
	/// A left press normally picks the entry up: it plays the pick sound, shows the cell backdrop
	/// as a drop target, clears the current slot flag and remembers that slot as the origin. In
	/// trade mode, Shift with the left button short-circuits this: it sells the whole stack at a
	/// shop, or moves the item between storage and inventory. A right press opens the item prompt
	/// outside trade mode, or the sell prompt in a shop.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		bool _inTradeMode = TabMenu._current._itemTradeMode;

		if(_isDisplayDataEntry)
		{
			return;
		}

		// Storage entries ignore presses while the storage cooldown is positive. Transfers set it
		// to 0.25 and pick-ups to 0.1.
		if(_isStorageDataEntry)
		{
			if(ItemStorageManager._current._commandBuffer > 0.0f)
			{
				return;
			}
		}

		switch (eventData.button)
		{
			case PointerEventData.InputButton.Left: // LMB
				if (_inTradeMode)
				{
					switch (DialogManager._current._currentDialogUIPrompt)
					{
						case DialogUIPrompt.SHOP:
							// Sells the full quantity by list ID. This path returns before the
							// pick-up code runs, so the origin used is the slot synced on the last
							// frame.
							if (Input.GetKey(KeyCode.LeftShift))
							{
								ShopkeepManager._current.Init_SellItem(_itemData._quantity, _dataID);

								Relocate_ToOriginSlot();
								return;
							}
							else
							{
								// Without Shift, shows the sell drop field and cancels any open
								// sell prompt, then falls through to a normal pick-up.
								ShopkeepManager._current._sellItemField.SetActive(true);
								ShopkeepManager._current.Cancel_SellPrompt();
							}

							break;

						case DialogUIPrompt.STORAGE:
							// The direction of the move comes from which list the entry belongs
							// to.
							if(Input.GetKey(KeyCode.LeftShift) && ItemStorageManager._current._commandBuffer <= 0.0f)
							{
								if (_isStorageDataEntry)
								{
									// take item from storage
									Init_TakeItemFromStorage();
								}
								else
								{
									// put item into storage
									Init_PutItemIntoStorage(0);
								}

								return;
							}
							break;
					}
				}

				// Stopping before Play restarts the pick clip even if it is still playing.
				TabMenu._current._itemCell._aSrc_itemPick.Stop();
				TabMenu._current._itemCell._aSrc_itemPick.Play();

				TabMenu._current._itemCell._itemCellBackdrop.SetActive(true);
				TabMenu._current._itemCell.Cancel_ItemPromptWindow();

				// The origin is recorded only if the entry had a slot; the parent stays null while
				// the entry is held.
				if (_parentItemSlotUI)
				{
					_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = false;
					_originItemSlotUI = _parentItemSlotUI;
				}

				_parentItemSlotUI = null;
				_isHeldByPointer = true;

				_originSlotNumber = _itemData._slotNumber;
				
				if(_isStorageDataEntry)
				{
					// A release while this cooldown is still positive sends the storage entry back
					// to its origin in OnPointerUp.
					ItemStorageManager._current._commandBuffer = 0.1f;
				}
				break;
			case PointerEventData.InputButton.Right:	// RMB
				if(_inTradeMode == false)
				{
					TabMenu._current._itemCell.Init_ItemPromptWindow(this);
					return;
				}

				switch(DialogManager._current._currentDialogUIPrompt)
				{
					case DialogUIPrompt.SHOP:
						ShopkeepManager._current.Init_SellPromptWindow(this);
						break;

					case DialogUIPrompt.STORAGE:
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Moves this storage item into the player's inventory if that item type still has a free slot.
	/// The storage entry is deleted first. A fresh, unequipped ItemData copying name, quantity, max
	/// quantity and modifier is then added at the index of the highlighted inventory slot, or at 0
	/// when none is highlighted. It sets a 0.25 cooldown and saves, and the saves also run when the
	/// inventory is full.
	/// </summary>
	void Init_TakeItemFromStorage()
	{
		if (ItemStorageManager._current._commandBuffer > 0.0f)
		{
			return;
		}

		PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();

		bool _inventoryFull = false;

		switch (_scriptableItem._itemType)
		{
			case	ItemType.GEAR:
				// Each type compares its used slot count with its own maximum from the stat logic.
				if (_pInv._usedEquipmentSlots >= GameManager._current._statLogics._maxInventorySlotStruct._maxEquipmentSlots)
				{
					_inventoryFull = true;
				}

				break;

			case	ItemType.CONSUMABLE:
				if(_pInv._usedConsumableItemSlots >= GameManager._current._statLogics._maxInventorySlotStruct._maxConsumableItemSlots)
				{
					_inventoryFull = true;
				}
				break;

			case	ItemType.TRADE:
				if(_pInv._usedTradeItemSlots >= GameManager._current._statLogics._maxInventorySlotStruct._maxTradeItemSlots)
				{
					_inventoryFull = true;
				}
				break;
		}

		if(_inventoryFull)
		{
			ErrorPromptTextManager.current.Init_ErrorPrompt("Inventory Full");
		}
		else
		{
			ItemStorageManager._current.Delete_StorageEntry(_itemData);   // destroy current so you may open online menu and edit storage menu without paradoxical problems

			int _itemID = 0;

			for (int i = 0; i < TabMenu._current._itemCell._itemSlots.Length; i++)
			{
				if (TabMenu._current._itemCell._currentHighlightedItemSlot == TabMenu._current._itemCell._itemSlots[i])
				{
					_itemID = i;
					break;
				}
			}

			ItemData _tempData = new ItemData()
			{
				// fresh item
				_itemName = _itemData._itemName,
				_quantity = _itemData._quantity,
				_maxQuantity = _itemData._maxQuantity,
				_isEquipped = false,
				_isAltWeapon = false,
				_modifierIndex = _itemData._modifierIndex,          // -1 is not modified
				_slotNumber = _itemID
			};

			_pInv.Add_Item(_tempData);

			ItemStorageManager._current._commandBuffer = 0.25f;
		}

		ProfileDataManager._current.Save_ProfileData();

		if (ItemStorageManager._current._isOpen)
		{
			ProfileDataManager._current.Save_ItemStorageData();
		}
	}

	/// <summary>
	/// Moves this inventory item into storage. It refuses during the cooldown and for display or
	/// storage entries. If the storage count for the item's type is 48 or more, it shows an error
	/// and snaps the entry back. Otherwise it creates a storage entry at _index, removes the item
	/// from the inventory and saves. _index is the storage slot index on a drop and 0 on a
	/// Shift-click.
	/// </summary>
	void Init_PutItemIntoStorage(int _index)
	{
		if (ItemStorageManager._current._commandBuffer > 0.0f)
		{
			return;
		}

		if(_isDisplayDataEntry)
		{
			// meaning you cant do this from shops since it is a display entry
			return;
		}

		PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();

		if (_isStorageDataEntry)
		{
			// meaning it is a storage entry
			return;
		}

		if (ItemStorageManager._current._storageSizes[(int)_scriptableItem._itemType] >= 48)
		{
			ErrorPromptTextManager.current.Init_ErrorPrompt("Storage Full");

			Relocate_ToOriginSlot();
			return;
		}

		// Set before the storage entry is created, so OnPointerDown ignores presses on the new
		// entry straight away.
		ItemStorageManager._current._commandBuffer = 0.25f;

		ItemStorageManager._current.Create_StorageEntry(_itemData, _scriptableItem, ItemStorageManager._current._storageListEntries.Count, _index);

		_pInv.Remove_Item(_itemData, 0);

		ProfileDataManager._current.Save_ProfileData();

		if (ItemStorageManager._current._isOpen)
		{
			ProfileDataManager._current.Save_ItemStorageData();
		}
	}

	/// <summary>
	/// Handles a left-button drop in priority order: a highlighted inventory slot, then a
	/// highlighted storage slot, then whatever GameObject the pointer ray hit (cell backdrop,
	/// another entry, quick slot, equipment slot, or nothing). Afterwards it hides the sell field,
	/// clears the held-entry reference and the backdrop, plays the place sound and ends the hold.
	/// Other buttons return without saving.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{

		bool _shopTradeMode = TabMenu._current._itemTradeMode;

		if (_isDisplayDataEntry)
		{
			return;
		}

		if (_isStorageDataEntry)
		{
			if (ItemStorageManager._current._commandBuffer > 0.0f)
			{
				Relocate_ToOriginSlot();
				_isHeldByPointer = false;
				return;
			}
		}

		if (_isStorageDataEntry == false)
		{
			// Inventory entries act only while a drag is registered and the menu is open.
			// Handle_HeldEntryUpdate sets _heldItemListDataEntry each frame while the entry is
			// held.
			if (TabMenu._current._itemCell._heldItemListDataEntry == null)
			{
				return;
			}

			if (TabMenu._current._isOpen == false)
			{
				return;
			}
		}

		switch (eventData.button)
		{
			case PointerEventData.InputButton.Left: // LMB
				// On a highlighted inventory slot, an inventory entry takes that slot, while a
				// storage entry is taken into the inventory instead.
				if (TabMenu._current._itemCell._currentHighlightedItemSlot)
				{
					if (_isStorageDataEntry == false)
					{
						// The index of this slot becomes _slotNumber on the next Handle_ItemData
						// frame.
						_parentItemSlotUI = TabMenu._current._itemCell._currentHighlightedItemSlot;
						_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
					}
					else
					{
						Init_TakeItemFromStorage();
					}
				}
				else if (ItemStorageManager._current._currentHighlightedItemSlot)
				{
					// Finds the index of the highlighted storage slot for Init_PutItemIntoStorage.
					// Storage entries break out at once and simply take the slot below.
					for (int i = 0; i < ItemStorageManager._current._storageItemSlots.Length; i++)
					{
						if (_isStorageDataEntry == true)
						{
							break;
						}

						if (ItemStorageManager._current._storageItemSlots[i] == ItemStorageManager._current._currentHighlightedItemSlot)
						{
							Init_PutItemIntoStorage(i);
							break;
						}
					}

					if(_isStorageDataEntry)
					{
						_parentItemSlotUI = ItemStorageManager._current._currentHighlightedItemSlot;
						_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
					}
				}
				else
				{
					// Each flag checks that the raycast target exists before calling GetComponent.
					// The entry flag excludes this entry itself.
					bool _anchoredToCell = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject == TabMenu._current._itemCell._itemCellBackdrop;
					bool _anchoredToSell = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject == ShopkeepManager._current._sellItemField;
					bool _anchorToEquipment = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<EquipUISlot>();
					bool _anchorToQuickSlot = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>();
					bool _anchoredToEntry = (eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>()) && (eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>() != this);

					if (_anchoredToCell)
					{
						Relocate_DataEntryToEmptySlot();
					}
					else if (_anchoredToEntry)
					{
						// other entry
						ItemListDataEntry _otherEntry = eventData.pointerCurrentRaycast.gameObject.GetComponentInParent<ItemListDataEntry>();

						// Stacks only when both entries share the same asset, the item is not gear
						// and neither stack is full. Otherwise, entries on the same side swap
						// slots. In any case that leaves the parent null, such as a stack or a
						// cross-side drop, the next frame returns this entry to its origin.
						bool _bothEntriesHaveSpace = _otherEntry._scriptableItem == _scriptableItem && _scriptableItem._itemType != ItemType.GEAR && _otherEntry._itemData._quantity < _otherEntry._itemData._maxQuantity && _itemData._quantity < _itemData._maxQuantity;

						if (_bothEntriesHaveSpace)
						{
							StackOn_Entry(_otherEntry);
						}
						else if (_otherEntry._isStorageDataEntry == _isStorageDataEntry)
						{
							ItemSlotUI _originUISlot = _otherEntry._parentItemSlotUI;

							_otherEntry._parentItemSlotUI = _originItemSlotUI;
							_parentItemSlotUI = _originUISlot;

							_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;

							if(_otherEntry._parentItemSlotUI)
							{
								_otherEntry._parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
							}
						}
					}

					// Consumables and trade items bind the quick slot by item name, set its scale
					// and its origin reference, and this entry moves to the first free slot. Gear
					// only moves to the first free slot.
					if (_anchorToQuickSlot)
					{
						if (_scriptableItem._itemType == ItemType.CONSUMABLE || _scriptableItem._itemType == ItemType.TRADE)
						{
							QuickItemSlot _quickItemSlot = eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>();
							_quickItemSlot.GetComponent<MenuElement>().transform.localScale = Vector2.one * 2.5f;
							_quickItemSlot._setItemName = string.Empty;
							_quickItemSlot._setItemName = _itemData._itemName;
							_quickItemSlot._originParentIDLE = this;
							Relocate_DataEntryToEmptySlot();
						}
						else
						{
							Relocate_DataEntryToEmptySlot();
						}
					}
					if (_anchorToEquipment && !_isStorageDataEntry)
					{
						// if drop from storage, do not dupe equipment
						eventData.pointerCurrentRaycast.gameObject.GetComponent<EquipUISlot>().Init_EquipOnEntryDrop(this);
					}


					// Nothing was hit. In trade mode, a drop on the sell field sells the whole
					// stack once the sell prompt cooldown has run out, and any other spot returns
					// the entry to its origin. Outside trade mode, an open menu starts the drop
					// prompt, and the entry, still without a parent, returns to its origin on the
					// next frame.
					if (_anchoredToCell == false && _anchoredToEntry == false && _anchorToQuickSlot == false && _anchorToEquipment == false)
					{
						//execute despawn
						if(_shopTradeMode)
						{
							if (_anchoredToSell && ShopkeepManager._current._sellPromptBuffer <= 0.0f)
							{
								ShopkeepManager._current.Init_SellItem(_itemData._quantity, _dataID);
								TabMenu._current._selectedListID = _dataID;

								Relocate_ToOriginSlot();
							}
							else
							{
								Relocate_ToOriginSlot();
							}
						}
						else
						{
							if (TabMenu._current._isOpen)
							{
								TabMenu._current._selectedListID = _dataID;
								TabMenu._current._itemCell.PromptCmd_DropItem(0, _itemData);
							}
						}

						ToolTipManager._current._itemToolTip.Disable_ToolTip();
						ToolTipManager._current._equipToolTip.Disable_ToolTip();
					}
				}

				ShopkeepManager._current._sellItemField.SetActive(false);
				TabMenu._current._itemCell._heldItemListDataEntry = null;
				TabMenu._current._itemCell._itemCellBackdrop.SetActive(false);

				TabMenu._current._itemCell._aSrc_itemPlace.Stop();
				TabMenu._current._itemCell._aSrc_itemPlace.Play();

				_originItemSlotUI = null;
				_isHeldByPointer = false;
				break;

			default:
				return;
		}

		// Reached only after a left-button release.
		ProfileDataManager._current.Save_ProfileData();

		if (ItemStorageManager._current._isOpen)
		{
			ProfileDataManager._current.Save_ItemStorageData();
		}
	}

	/// <summary>
	/// Moves as much of this stack onto the other entry as its maximum allows. The target becomes
	/// min(sum, its max), and this entry loses exactly what was added. Example: 7 onto 8 with max
	/// 10 gives 10 and leaves 5 here; 2 onto 8 gives 10 and leaves 0, which removes this item from
	/// storage or inventory.
	/// </summary>
	public void StackOn_Entry(ItemListDataEntry _otherEntry)
	{
		if (_isDisplayDataEntry)
		{
			return;
		}

		PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();

		// Rechecked because this method is public and can be called without OnPointerUp's test.
		bool _bothEntriesHaveSpace = _otherEntry._scriptableItem == _scriptableItem && _scriptableItem._itemType != ItemType.GEAR && _otherEntry._itemData._quantity < _otherEntry._itemData._maxQuantity && _itemData._quantity < _itemData._maxQuantity;

		if (!_bothEntriesHaveSpace)
		{
			return;
		}

		int _otherEntryOriginQuantity = _otherEntry._itemData._quantity;

		int _calculation = _itemData._quantity + _otherEntry._itemData._quantity;
		_calculation = Mathf.Clamp(_calculation, 0, _otherEntry._itemData._maxQuantity);

		_otherEntry._itemData._quantity = _calculation;
		_itemData._quantity -= _calculation - _otherEntryOriginQuantity;

		if (_itemData._quantity <= 0)
		{
			if (_isStorageDataEntry)
			{
				ItemStorageManager._current.Delete_StorageEntry(_itemData);
			}
			else
			{
				_pInv.Remove_Item(_itemData, 0);
			}
		}
	}

	/// <summary>
	/// Restores _slotNumber from _originSlotNumber, reattaches the entry to that slot in its grid
	/// and marks the slot filled. An inventory entry returns early while storage is open and the
	/// cooldown is running, which leaves the parent unset. Handle_HeldEntryUpdate calls this again
	/// each frame while the parent is null, so the entry settles once the cooldown ends.
	/// </summary>
	public void Relocate_ToOriginSlot()
	{
		if(_isDisplayDataEntry)
		{
			return;
		}

		_itemData._slotNumber = _originSlotNumber;

		if (_isStorageDataEntry)
		{
			_parentItemSlotUI = ItemStorageManager._current._storageItemSlots[_itemData._slotNumber];
		}
		else
		{
			if (ItemStorageManager._current._isOpen && ItemStorageManager._current._commandBuffer > 0.0f)
            {
				return;
            }

			_parentItemSlotUI = TabMenu._current._itemCell._itemSlots[_itemData._slotNumber];
		}
             
		_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
	}

	/// <summary>
	/// Scans from index 0 for the first slot whose flag for this type is clear, claims it and
	/// writes its index to _slotNumber. If every slot is full, nothing changes. Example: consumable
	/// flags [true, true, false, ...] put the entry in slot 2.
	/// </summary>
	public void Relocate_DataEntryToEmptySlot()
	{
		if (_isDisplayDataEntry)
		{
			return;
		}

		if (_isStorageDataEntry)
		{
			for (int i = 0; i < ItemStorageManager._current._storageItemSlots.Length; i++)
			{
				if (ItemStorageManager._current._storageItemSlots[i]._filledSlotTab[(int)_itemTypeTab] == false)
				{
					_parentItemSlotUI = ItemStorageManager._current._storageItemSlots[i];
					_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;

					_itemData._slotNumber = i;

					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < TabMenu._current._itemCell._itemSlots.Length; i++)
			{
				if (TabMenu._current._itemCell._itemSlots[i]._filledSlotTab[(int)_itemTypeTab] == false)
				{
					_parentItemSlotUI = TabMenu._current._itemCell._itemSlots[i];
					_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;

					_itemData._slotNumber = i;

					break;
				}
			}
		}
	}

	void Update()
	{
		Handle_ItemData();
	}

	/// <summary>
	/// Cancels a held drag while the player is buffering. With the menu open and a named item, it
	/// finds this ItemData in the held items by reference to refresh _dataID and write back its
	/// parent slot index; for storage entries it rewrites _slotNumber from the parent. It then
	/// updates highlight, scale, quantity text and the equip marker before running the remaining
	/// passes.
	/// </summary>
	void Handle_ItemData()
	{
		if (!Player._mainPlayer)
		{
			return;
		}

		if (_isHeldByPointer && Player._mainPlayer._bufferingStatus)
        {
			Relocate_ToOriginSlot();
			_isHeldByPointer = false;
        }

		if (TabMenu._current._isOpen == false)
		{
			return;
		}

		if (_itemData._itemName == string.Empty)
		{
			return;
		}

		if (_isStorageDataEntry == false)
		{
			// player entry manage
			for (int i = 0; i < Player._mainPlayer._pInventory._heldItems.Count; i++)
			{
				if (_isDisplayDataEntry)
				{
					break;
				}

				// Reference equality: _dataID becomes the list index of this exact ItemData
				// object, and the sell and drop commands use it.
				if (_itemData == Player._mainPlayer._pInventory._heldItems[i])
				{
					_dataID = i;

					// real time change in inventory
					for (int k = 0; k < TabMenu._current._itemCell._itemSlots.Length; k++)
					{
						// While the entry is held its parent is null, so no slot matches, and the
						// stored slot and origin keep their values from before the pick-up.
						if (TabMenu._current._itemCell._itemSlots[k] == _parentItemSlotUI)
						{
							Player._mainPlayer._pInventory._heldItems[i]._slotNumber = k;
							_originSlotNumber = k;
							break;
						}
					}

					break;
				}
			}
		}
		else
		{
			// storage entry manage
			for (int i = 0; i < ItemStorageManager._current._storageItemSlots.Length; i++)
			{
				if(_isDisplayDataEntry)
				{
					break;
				}

				if (ItemStorageManager._current._storageItemSlots[i] == _parentItemSlotUI)
				{
					_itemData._slotNumber = i;
					_originSlotNumber = i;
					break;
				}
			}
		}

		// handle highlight
		if (ShopkeepManager._current._selectedSellItemListEntry == this || TabMenu._current._itemCell._selectedItemListDataEntry == this)
		{
			_selectedHighlightGraphic.enabled = true;
		}
		else
		{
			_selectedHighlightGraphic.enabled = false;
		}


		if (_dataEntryTransform)
		{
			_dataEntryTransform.localScale = Vector3.one;
		}

		if (_quantityCounter)
		{
			// Only stackable items (max above 1) show a number; Handle_ItemStateUpdate separately
			// decides whether the counter is enabled.
			if (_itemData._maxQuantity > 1)
			{
				_quantityCounter.text = string.Format("{0}", _itemData._quantity);
			}
			else
			{
				_quantityCounter.text = string.Empty;
			}
		}


		if (_equipIcon)
		{
			_equipIcon.enabled = _itemData._isEquipped;
		}

		// Order matters: Handle_ItemStateUpdate runs after the graphic pass, so its grey tint for
		// unusable consumables overrides the white set there.
		Handle_GraphicUpdate();
		Handle_ItemStateUpdate();
		Handle_HeldEntryUpdate();
		Handle_SelectedEntryActionSelection();
	}

	/// <summary>
	/// Carries the illusion stone count into Pass_VanityScreeningConditions.
	/// </summary>
	struct IllusionStoneState
	{
		public int _currentIllusionStones;
	}
	/// <summary>
	/// Copies the main icon's sprite and tint to the dual icons, which are visible only in dual
	/// mode, and hides the main icon in that mode. The transmog marker appears only on the vanity
	/// tab, for gear, outside trade mode. Items that fail screening are dimmed to 20% alpha.
	/// </summary>
	void Handle_GraphicUpdate()
	{
		if (_dualItemIco_01)
		{
			if (_displayDoubleIco == false)
			{
				_dualItemIco_01.color = Color.clear;
			}
			else
			{
				_dualItemIco_01.color = _itemIcon.color;
			}

			_dualItemIco_01.sprite = _itemIcon.sprite;
		}

		if (_dualItemIco_02)
		{
			if (_displayDoubleIco == false)
			{
				_dualItemIco_02.color = Color.clear;
			}
			else
			{
				_dualItemIco_02.color = _itemIcon.color;
			}

			_dualItemIco_02.sprite = _itemIcon.sprite;
		}

		if (_displayDoubleIco)
		{
			_itemIcon.enabled = false;
		}
		else
		{
			_itemIcon.enabled = true;
		}

		if (!_transmoggedIcon)
		{
			_itemIcon.color = Color.white;
		}
		else if (TabMenu._current._itemCell._currentEquipCellTab != EquipCellTab.VANITY)
		{
			_itemIcon.color = Color.white;
			_transmoggedIcon.enabled = false;
		}
		else if (_scriptableItem._itemType != ItemType.GEAR)
		{
			_itemIcon.color = Color.white;
			_transmoggedIcon.enabled = false;
		}
		else if (TabMenu._current._itemTradeMode == true)
		{
			_itemIcon.color = Color.white;
			_transmoggedIcon.enabled = false;
		}
		else
		{
			IllusionStoneState _stoneState;
			_stoneState._currentIllusionStones = Calc_IllusionStoneCount();

			if(Pass_VanityScreeningConditions(ref _stoneState) == false)
            {
				_itemIcon.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
				_transmoggedIcon.enabled = false;
			}
			else
            {
				_itemIcon.color = Color.white;
				_transmoggedIcon.enabled = true;
			}
		}
	}
	/// <summary>
	/// Sums the quantity of every held item named exactly "Illusion Stone" across all stacks.
	/// Example: stacks of 3 and 5 give 8.
	/// </summary>
	internal static int Calc_IllusionStoneCount()
	{
		int _finalValue = 0;

		PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();

		for (int i = 0; i < _pInv._heldItems.Count; i++)
		{
			if (_pInv._heldItems[i]._itemName == "Illusion Stone")
			{
				_finalValue += _pInv._heldItems[i]._quantity;
			}
		}

		return _finalValue;
	}
	/// <summary>
	/// True when this item's name matches any of the five vanity tags: helm, chest, leggings, cape
	/// or shield.
	/// </summary>
	bool Is_InVanityPresets()
    {
		if (Player._mainPlayer._pEquipment._vanitySyncStruct._helmTag == _scriptableItem._itemName)
		{
			return true;
		}
		if (Player._mainPlayer._pEquipment._vanitySyncStruct._chestTag == _scriptableItem._itemName)
		{
			return true;
		}
		if (Player._mainPlayer._pEquipment._vanitySyncStruct._leggingTag == _scriptableItem._itemName)
		{
			return true;
		}
		if (Player._mainPlayer._pEquipment._vanitySyncStruct._capeTag == _scriptableItem._itemName)
		{
			return true;
		}
		if (Player._mainPlayer._pEquipment._vanitySyncStruct._shieldTag == _scriptableItem._itemName)
		{
			return true;
		}

		return false;
	}
	/// <summary>
	/// Fails when there are no stones or the item is already in a vanity preset. For helm, chest,
	/// leggings, cape and shield, it fails when that equip slot is empty, holds this same asset, or
	/// holds equipment of a lower level. Weapons, rings, items the player cannot equip and equipped
	/// items also fail, while non-gear passes. Types are compared exactly, so subclasses skip the
	/// per-slot checks.
	/// </summary>
	bool Pass_VanityScreeningConditions(ref IllusionStoneState _stoneState)
    {
		if (_stoneState._currentIllusionStones <= 0)
		{
			return false;
		}

		if(Is_InVanityPresets() == true)
        {
			return false;
        }

		if (_scriptableItem._itemType == ItemType.GEAR) // check same type
		{
			ScriptableEquipment _thisEquip = (ScriptableEquipment)_scriptableItem;

			if (_thisEquip.GetType() == typeof(ScriptableHelm))
			{
				if (Player._mainPlayer._pEquipment._equips["Helm"]._scriptableEquip == false)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Helm"]._scriptableEquip == _thisEquip)
				{
					return false;
				}

				// Example: equipped helm level 10 with this helm at level 12 fails, while this
				// helm at level 8 passes.
				if (Player._mainPlayer._pEquipment._equips["Helm"]._scriptableEquip._equipmentLevel < _thisEquip._equipmentLevel)
				{
					return false;
				}
			}
			if (_thisEquip.GetType() == typeof(ScriptableChestpiece))
			{
				if (Player._mainPlayer._pEquipment._equips["Chest"]._scriptableEquip == false)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Chest"]._scriptableEquip == _thisEquip)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Chest"]._scriptableEquip._equipmentLevel < _thisEquip._equipmentLevel)
				{
					return false;
				}
			}
			if (_thisEquip.GetType() == typeof(ScriptableLeggings))
			{
				if (Player._mainPlayer._pEquipment._equips["Leggings"]._scriptableEquip == false)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Leggings"]._scriptableEquip == _thisEquip)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Leggings"]._scriptableEquip._equipmentLevel < _thisEquip._equipmentLevel)
				{
					return false;
				}
			}
			if (_thisEquip.GetType() == typeof(ScriptableCape))
			{
				if (Player._mainPlayer._pEquipment._equips["Cape"]._scriptableEquip == false)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Cape"]._scriptableEquip == _thisEquip)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Cape"]._scriptableEquip._equipmentLevel < _thisEquip._equipmentLevel)
				{
					return false;
				}
			}
			if (_thisEquip.GetType() == typeof(ScriptableShield))
			{
				if (Player._mainPlayer._pEquipment._equips["Shield"]._scriptableEquip == false)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Shield"]._scriptableEquip == _thisEquip)
				{
					return false;
				}

				if (Player._mainPlayer._pEquipment._equips["Shield"]._scriptableEquip._equipmentLevel < _thisEquip._equipmentLevel)
				{
					return false;
				}
			}
			if (_thisEquip.GetType() == typeof(ScriptableWeapon))
			{
				return false;
			}
			if (_thisEquip.GetType() == typeof(ScriptableRing))
			{
				return false;
			}
			if (_thisEquip.CanEquipItem(false) == false)
			{
				return false;
			}
			if (_itemData._isEquipped == true)
			{
				return false;
			}
		}

		return true;
	}
	/// <summary>
	/// Skipped on the vanity tab so Handle_GraphicUpdate's dimming stays. It sets the rarity
	/// backdrop colour, the counter visibility, the error icon for gear that cannot be equipped,
	/// dual-icon mode for weapons, and a grey tint for consumables that cannot be used now.
	/// </summary>
	void Handle_ItemStateUpdate()
	{
		if (TabMenu._current._itemCell._currentEquipCellTab == EquipCellTab.VANITY)
		{
			return;
		}

		if (!_scriptableItem)
		{
			return;
		}

		_setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_scriptableItem._itemRarity];
		_quantityCounter.enabled = _scriptableItem._itemType == ItemType.CONSUMABLE || _scriptableItem._itemType == ItemType.TRADE;

		if (_scriptableItem._itemType == ItemType.GEAR) // check same type
		{
			ScriptableEquipment _thisEquip = (ScriptableEquipment)_scriptableItem;

			if (_scriptableItem._itemRarity == ItemRarity.Cosmetic)
			{
				_itemData._modifierIndex = -1;
			}

			// A modifier index from 0 up to the modifier slot count inclusive shifts the colour
			// one rarity step up, and a larger index resets to -1. Example: with 2 slots, index 2
			// is kept and index 3 is reset.
			if (_itemData._modifierIndex > -1 && !(_scriptableItem._itemRarity == ItemRarity.Cosmetic))
			{
				if (_itemData._modifierIndex <= _thisEquip._equipModifierSlots.Length)
				{
					_setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_thisEquip._itemRarity + 1];
				}
				else
				{
					_itemData._modifierIndex = -1;
				}
			}

			_errorIcon.enabled = !_thisEquip.CanEquipItem(false);

			if (_thisEquip.GetType() == typeof(ScriptableWeapon))
			{
				ScriptableWeapon _tempWeapon = (ScriptableWeapon)_thisEquip;

				_displayDoubleIco = _tempWeapon.weaponType._weaponDisplayMode == WeaponRenderDisplaymode.DUAL;
			}
		}

		if (_scriptableItem._itemType == ItemType.CONSUMABLE)
		{
			ScriptableConsumable _thisConsumable = (ScriptableConsumable)_scriptableItem;

			if (_thisConsumable.CanUseConsumable(Player._mainPlayer.GetComponent<StatusEntity>(), false) == false)
			{
				_itemIcon.color = Color.grey;
			}
			else
			{
				_itemIcon.color = Color.white;
			}

			_errorIcon.enabled = false;
		}

		if (_scriptableItem._itemType == ItemType.TRADE)
		{
			_errorIcon.enabled = false;
		}

		_itemIconBackdrop.color = _setItemRarityColor;

		if (_isDisplayDataEntry)
		{
			_errorIcon.enabled = false;
		}
	}

	/// <summary>
	/// Frees the slot flag so another entry can claim the slot. It does nothing when there is no
	/// slot or the game UI is disconnecting.
	/// </summary>
	void OnDestroy()
	{
		if (_parentItemSlotUI == false)
		{
			return;
		}

		if(InGameUI._current._isDisconnecting)
        {
			return;
        }

		if (_isHighlighted)
		{
			ToolTipManager._current._itemToolTip.Disable_ToolTip();
			ToolTipManager._current._equipToolTip.Disable_ToolTip();
		}

		_parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = false;
		_parentItemSlotUI = null;
	}

	/// <summary>
	/// When not held, the entry snaps to its parent slot's position, or falls back to its origin,
	/// and is reparented into the container for its type and side. When held, an inventory entry
	/// registers itself as the held entry. A drag is cancelled if its menu has closed; otherwise
	/// the entry follows the mouse on the held-entry canvas at unit scale.
	/// </summary>
	void Handle_HeldEntryUpdate()
	{
		if(_isDisplayDataEntry)
		{
			return;
		}

		// Raycasts are turned off while held so the pointer-up raycast finds the target beneath
		// the entry.
		_itemIconBackdrop.raycastTarget = !_isHeldByPointer;

		if (_isHeldByPointer == false)
		{
			// reparent to image slot
			if (_parentItemSlotUI)
			{
				_dataEntryTransform.position = _parentItemSlotUI.transform.position;
			}
			else
			{
				Relocate_ToOriginSlot();
			}

			switch (_scriptableItem._itemType)
			{
				case ItemType.GEAR:
					if (_isStorageDataEntry)
					{
						transform.SetParent(ItemStorageManager._current._gearTabContainer);
					}
					else
					{
						transform.SetParent(TabMenu._current._itemCell._itemCell_gearContent);
					}
					break;
				case ItemType.CONSUMABLE:
					if(_isStorageDataEntry)
					{
						transform.SetParent(ItemStorageManager._current._consumableTabContainer);
					}
					else
					{
						transform.SetParent(TabMenu._current._itemCell._itemCell_consumableContent);
					}
					break;
				case ItemType.TRADE:
					if(_isStorageDataEntry)
					{
						transform.SetParent(ItemStorageManager._current._tradeItemTabContainer);
					}
					else
					{
						transform.SetParent(TabMenu._current._itemCell._itemCell_tradeContent);
					}
					break;
			}
		}
		else
		{
			if(_isStorageDataEntry == false)
            {
				if (TabMenu._current._isOpen == false)
				{
					TabMenu._current._itemCell._heldItemListDataEntry = null;
					Relocate_ToOriginSlot();
					_isHeldByPointer = false;
					return;
				}
				else
				{
					TabMenu._current._itemCell._heldItemListDataEntry = this;
				}
			}
			else
            {
				if (ItemStorageManager._current._isOpen == false)
				{
					Relocate_ToOriginSlot();
					_isHeldByPointer = false;
					return;
				}
			}

			_dataEntryTransform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			_dataEntryTransform.SetParent(InGameUI._current._heldListEntryCanvas);
			_dataEntryTransform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// While the entry is hovered and the player is idle, selects the parent slot's Button every
	/// frame, keeping UI focus on that slot.
	/// </summary>
	void Handle_SelectedEntryActionSelection()
	{
		if (_isHighlighted == false)
		{
			return;
		}

		if (Player._mainPlayer._currentPlayerAction != PlayerAction.IDLE)
		{
			return;
		}

		if (_parentItemSlotUI)
		{
			_parentItemSlotUI.GetComponent<Button>().Select();
		}
	}
}
