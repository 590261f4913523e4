/*
 * Each frame, shows which of the main player's two weapon slots is active and labels the
 * quick-swap hotkey. Both icons are greyed while the combat component reports that swapping is not
 * allowed. Each slot shows its equipped weapon's icon, or hides it when that slot is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickSwapWeaponGUI : MonoBehaviour
{
  [Header("Weapon Quick Swapper")]
  [SerializeField] private MenuElement _weaponQuickSwapSlot;
  [SerializeField] private MenuElement _altWeaponQuickSwapSlot;
  [SerializeField] private Image _weaponQuickSwapIcon;
  [SerializeField] private Image _altWeaponQuickSwapIcon;
  [SerializeField] private Text _quickSwapHotkeyText = null;
  private void Update() => Handle_WeaponQuickSwapDisplay();
  private void Handle_WeaponQuickSwapDisplay() 
  {
    if(!Player._mainPlayer) 
      return;

    Player _mainPlayer = Player._mainPlayer;
    PlayerCombat _foundCombat = _mainPlayer.GetComponent<PlayerCombat>();
    _altWeaponQuickSwapSlot.isEnabled = _foundCombat._isUsingAltWeapon;
    _weaponQuickSwapSlot.isEnabled = !_foundCombat._isUsingAltWeapon;

    _quickSwapHotkeyText.text = InputControlManager.current.Convert_KeyCodeName(InputControlManager.current._quickSwapWeapon.ToString());

    bool _cannotQuickSwap = !_foundCombat.CanQuickSwapWeapon(false);
    if(_cannotQuickSwap) 
    {
      _weaponQuickSwapIcon.color = Color.gray;
      _altWeaponQuickSwapIcon.color = Color.gray;
    } else {
      _weaponQuickSwapIcon.color = Color.white;
      _altWeaponQuickSwapIcon.color = Color.white;
    }
    // The two enabled flags are opposites, so exactly one slot is moved to sibling index 1, which
    // changes its draw order among its parent's children.
    if(_weaponQuickSwapSlot.isEnabled) 
    {
      _weaponQuickSwapSlot.transform.SetSiblingIndex(1);
    }
    if(_altWeaponQuickSwapSlot.isEnabled) 
    {
      _altWeaponQuickSwapSlot.transform.SetSiblingIndex(1);
    }

    // When a slot has no equip definition, its icon is hidden instead of keeping an old sprite.
    if(_foundCombat._foundWeaponEquip._scriptableEquip) 
    {
      _weaponQuickSwapIcon.enabled = true;
      _weaponQuickSwapIcon.sprite = _foundCombat._foundWeaponEquip._scriptableEquip._itemIcon;
    } else {
      _weaponQuickSwapIcon.enabled = false;
    }
    if(_foundCombat._foundAltWeaponEquip._scriptableEquip) 
    {
      _altWeaponQuickSwapIcon.enabled = true;
      _altWeaponQuickSwapIcon.sprite = _foundCombat._foundAltWeaponEquip._scriptableEquip._itemIcon;
    } else {
      _altWeaponQuickSwapIcon.enabled = false;
    }
  }
}
