/*
 * Singleton for the five-slot quick item bar. It loads slot assignments from the character profile
 * 0.65 seconds after Start. Each frame, while the main player is active, not buffering and not in
 * chat, it uses the slot whose consumable hotkey was pressed and refreshes every slot's hotkey
 * label from the current binding.
 */
using UnityEngine;

public class QuickItemActionBarGUI : MonoBehaviour
{
  public QuickItemSlot[] _quickItemSlots = new QuickItemSlot[5];
  public static QuickItemActionBarGUI _current;
  private void Awake() => _current = this;
  /// <summary>
  /// Invoke finds the method by name, so renaming Load_SavedQuickSlotItems without updating this
  /// string silently stops the load.
  /// </summary>
  private void Start() => base.Invoke("Load_SavedQuickSlotItems", 0.65f);
  private void Update() 
  {
    if(!Player._mainPlayer) 
      return;
    if(Player._mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE) 
      return;
    if(Player._mainPlayer._bufferingStatus) 
      return;
    if(Player._mainPlayer._inChat) 
      return;

    if(Input.GetKeyDown(InputControlManager.current._consumableSlot_0)) 
    {
      _quickItemSlots[0].Use_QuickSlotItem();
    }
    if(Input.GetKeyDown(InputControlManager.current._consumableSlot_1)) 
    {
      _quickItemSlots[1].Use_QuickSlotItem();
    }
    if(Input.GetKeyDown(InputControlManager.current._consumableSlot_2)) 
    {
      _quickItemSlots[2].Use_QuickSlotItem();
    }
    if(Input.GetKeyDown(InputControlManager.current._consumableSlot_3)) 
    {
      _quickItemSlots[3].Use_QuickSlotItem();
    }
    if(Input.GetKeyDown(InputControlManager.current._consumableSlot_4)) 
    {
      _quickItemSlots[4].Use_QuickSlotItem();
    }
    // Labels are rewritten every frame, so a rebound key shows at once. The switch maps each slot
    // index to its matching binding field.
    for(int i = 0; i < _quickItemSlots.Length; i++) 
    {
      switch (i) 
      {
        case 0:
          _quickItemSlots[i]._hotkeyTag.text = string.Format("{0}", InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._consumableSlot_0.ToString())) ?? "";
          break;
        case 1:
          _quickItemSlots[i]._hotkeyTag.text = string.Format("{0}", InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._consumableSlot_1.ToString())) ?? "";
          break;
        case 2:
          _quickItemSlots[i]._hotkeyTag.text = string.Format("{0}", InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._consumableSlot_2.ToString())) ?? "";
          break;
        case 3:
          _quickItemSlots[i]._hotkeyTag.text = string.Format("{0}", InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._consumableSlot_3.ToString())) ?? "";
          break;
        case 4:
          _quickItemSlots[i]._hotkeyTag.text = string.Format("{0}", InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._consumableSlot_4.ToString())) ?? "";
          break;
      }
    }
  }
  public void Load_SavedQuickSlotItems() 
  {
    // A missing or empty saved profile leaves the current slot names unchanged.
    if(ProfileDataManager._current._characterFile._quickItemSlotProfile == null) 
      return;
    if(ProfileDataManager._current._characterFile._quickItemSlotProfile.Length == 0) 
      return;

    // One saved name is copied per slot by index, so the saved array must hold at least as many
    // entries as there are slots.
    for(int i = 0; i < _quickItemSlots.Length; i++) 
    {
      _quickItemSlots[i]._setItemName = ProfileDataManager._current._characterFile._quickItemSlotProfile[i];
    }
  }
}
