/*
 * One quick-bar slot, bound to an item by name. Each frame it resolves that name to an item
 * definition, counts how many the main player holds, and updates the icon, count label and greyed
 * state. Using the slot finds the first matching consumable entry in the tab menu's item list and
 * hands it to the inventory. Right-click clears the assignment and saves the profile, and
 * left-click uses the slot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuickItemSlot : MonoBehaviour, IPointerDownHandler
{
  [Header("Quick Item Slot")]
  public Text _quantityCounter = null;
  public Text _hotkeyTag = null;
  public Image _itemIcon = null;
  public string _setItemName = string.Empty;
  public int _quantityFound = 0;
  private ScriptableItem _setScriptItem = null;
  public ItemListDataEntry _originParentIDLE = null;

  // Component Manager
  private PlayerInventory _pInventory;
  private void Update() 
  {
    if(!Player._mainPlayer) 
      return;

    _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
    Iterate_ItemHandleInfo();
  }
  private void Iterate_ItemHandleInfo() 
  {
    // An empty name resets the slot to a blank, icon-less state and unlinks its origin list entry.
    if(string.IsNullOrEmpty(_setItemName))
    {
      _quantityCounter.text = string.Empty;
      _setScriptItem = null;
      _itemIcon.enabled = false;
      _quantityCounter.enabled = false;
      _quantityCounter.enabled = false;
      _originParentIDLE = null;
      return;
    }
    _setScriptItem = GameManager._current.LocateItem(_setItemName);
    _quantityFound = 0;
    if(_pInventory._heldItems.Count <= 0) 
    {
      _quantityFound = 0;
    } else {
      // Gear is tracked by the specific list entry it came from rather than by name. The count is
      // 1 only while _originParentIDLE is still among the tab menu's item entries.
      if(_setScriptItem._itemType == ItemType.GEAR) 
      {
        for(int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++) 
        {
          ItemListDataEntry _newEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];
          if(_newEntry == _originParentIDLE) 
          {
            _quantityFound = 1;
            break;
          }
          else if(i >= TabMenu._current._itemCell._listDataEntries.Count && _newEntry != _originParentIDLE) 
          {
            _quantityFound = 0;
            break;
          }
        }
      } else {
        // Stackable items are summed across every held stack with the same name, so stacks of 5
        // and 3 show 8.
        for(int i = 0; i < _pInventory._heldItems.Count; i++) 
        {
          if(_setItemName == _pInventory._heldItems[i]._itemName) 
          {
            _quantityFound += _pInventory._heldItems[i]._quantity;
          } 
          else if(i >= _pInventory._heldItems.Count && _setItemName != _pInventory._heldItems[i]._itemName) 
          {
              _quantityFound = 0;
          }
        }
      }
    }
    if(_setScriptItem._itemType == ItemType.GEAR) 
    {
      _quantityCounter.enabled = false;
    } else {
      _quantityCounter.enabled = true;
      _quantityCounter.text = string.Format("{0}", _quantityFound);
    }
    _itemIcon.enabled = true;
    _itemIcon.sprite = _setScriptItem._itemIcon;
    bool _hasCD = false;
    if(_setScriptItem._itemType == ItemType.CONSUMABLE) 
    {
      ScriptableConsumable _foundConsumable = (ScriptableConsumable)_setScriptItem;
      // A town-only consumable is greyed outside safe zones, and the early return skips the
      // cooldown and quantity colouring below.
      if(_foundConsumable._useOnlyInTown && Player._mainPlayer._playerZoneType != ZoneType.Safe)
      {
        _itemIcon.color = Color.grey;
        return;
      }
      // An active buffer for the same consumable counts as a cooldown, as does a failed usability
      // check.
      for(int i = 0; i < _pInventory._consumableBuffers.Count; i++) 
        if(_pInventory._consumableBuffers[i]._scriptableConsumable == _foundConsumable) 
        {
          _hasCD = true;
          break;
        }
      if(!_foundConsumable.CanUseConsumable(Player._mainPlayer._statusEntity, false)) 
      {
        _hasCD = true;
      }
    }
    if(_quantityFound <= 0 || _hasCD) 
    {
      _itemIcon.color = Color.grey;
    } else {
      _itemIcon.color = Color.white;
    }
  }
  public void Use_QuickSlotItem() 
  {
    if(!Player._mainPlayer) 
      return;
    if(Player._mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE) 
      return;
    if(Player._mainPlayer._bufferingStatus || Player._mainPlayer._inUI) 
      return;
    // The half scale is set as press feedback even when a check below rejects the use.
    base.transform.localScale = Vector2.one * 0.5f;
    if(string.IsNullOrEmpty(_setItemName))
    {
      ErrorPromptTextManager.current.Init_ErrorPrompt("No Item Assigned");
      return;
    }
    // _quantityFound is the count from the most recent Update, not a fresh one.
    if(_quantityFound <= 0) 
    {
      ErrorPromptTextManager.current.Init_ErrorPrompt("Out of Item");
      return;
    }
    for(int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++) 
    {
      ItemListDataEntry _itemEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];
      // Only consumables are used, and the first list entry whose item name matches is consumed.
      // Other item types have no effect.
      if(_setScriptItem._itemType == ItemType.CONSUMABLE) 
      {
        if(_setItemName == _itemEntry._itemData._itemName) 
        {
          ScriptableConsumable _usedConsumable = (ScriptableConsumable)_setScriptItem;
          _pInventory.Init_UseConsumable(_usedConsumable, _itemEntry._itemData);
          return;
        }
      }
    }
  }

  public void OnPointerDown(PointerEventData eventData) 
  {
    switch (eventData.button) 
    {
      case PointerEventData.InputButton.Right:
        _setItemName = string.Empty;
        ProfileDataManager._current.Save_ProfileData();
        break;
      case PointerEventData.InputButton.Left:
        Use_QuickSlotItem();
        break;
    }
  }
}
