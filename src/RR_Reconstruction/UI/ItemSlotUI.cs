/*
 * Tracks which item slot the pointer is over. On enter the slot registers itself as the
 * highlighted slot, and on exit it clears that reference. _isStorageSlot decides whether the
 * storage manager or the tab menu's item cell holds the reference.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Mirror;

public class ItemSlotUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool[] _filledSlotTab;

    public bool _isStorageSlot = false;

    /// <summary>
    /// Holds one flag per declared ItemType value, and the array is rebuilt on every Awake.
    /// </summary>
    void Awake() => this._filledSlotTab = new bool[System.Enum.GetValues(typeof(ItemType)).Length];

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_isStorageSlot == true) { ItemStorageManager._current._currentHighlightedItemSlot = this; }
        else { TabMenu._current._itemCell._currentHighlightedItemSlot = this; }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isStorageSlot == true) { ItemStorageManager._current._currentHighlightedItemSlot = null; }
        else { TabMenu._current._itemCell._currentHighlightedItemSlot = null; }
    }
}
