/*
 * Drives one equipment slot in the tab menu. Every frame it repaints itself in standard or vanity
 * mode, depending on the item cell's current equip tab. In standard mode it shows the entry held
 * in _setEntry with a rarity tint, and a click opens the item prompt. In vanity mode it looks up
 * the player's equipment by _equipSlot_tag and tints by the vanity item's rarity. Dropped entries
 * are matched by exact scriptable type against the slot tag and passed to the item cell as equip
 * or transmog commands. _pEquipment is found lazily in Update, so the pointer-enter handler does
 * nothing until it is set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquipUISlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    /// <summary>
    /// Compared against the literal tags in the drop handler, and used as the key into the player's
    /// _equips dictionary.
    /// </summary>
    public string _equipSlot_tag = string.Empty;
    public Image _slot_image = null;
    public Image _equipSlot_Icon = null;
    public Image _equipSlot_emptyIcon = null;
    public Image _equipSlot_rarityOverlay = null;
    public Image _errorIcon = null;
    public bool _inVanityMode = false;

    [SerializeField] private Vector3 _promptOffsetPosition = Vector3.zero;
    /// <summary>
    /// Entry shown in this slot; Update drops it once its item data stops reporting as equipped.
    /// </summary>
    public ItemListDataEntry _setEntry = null;
    private PlayerEquipment _pEquipment;
    public int _equipSlot_ID;

    // Event Handling
    #region
    private void Update()
    {
        // Init the player equipment object.
        if (!_pEquipment && Player._mainPlayer)
        {
            // Looked up only while still unset, so the GetComponent call happens once after the
            // main player exists.
            _pEquipment = Player._mainPlayer.GetComponent<PlayerEquipment>();
        }

        // Re-read every frame, so a tab switch takes effect on the next Update; the click, tooltip
        // and drop handlers read this cached value.
        _inVanityMode = TabMenu._current._itemCell._currentEquipCellTab == EquipCellTab.VANITY;
        if (_inVanityMode) Handle_VanityEquipDisplay();
        else Handle_StandardEquipDisplay();

        // Runs after the display handler, so an entry that was just unequipped still tints for
        // this frame and loses its tint on the next one, when the else branch clears the overlay.
        if (_setEntry)
        {
            if (!_setEntry._itemData._isEquipped) _setEntry = null;
        }
        else _equipSlot_rarityOverlay.color = Color.clear;
    }
    private void Handle_StandardEquipDisplay()
    {
        _slot_image.color = Color.white;

        if (_equipSlot_tag != "Shield") _errorIcon.enabled = false; // Don't disable shield's error when we are ignoring it. This way we can switch our shield hand while in combat without unequipping a non-used shield.
        if (_setEntry != null)
        {
            if (_setEntry._scriptableItem)
            {
                // Base tint is the rarity colour indexed by the rarity's byte value.
                _equipSlot_rarityOverlay.color = GameManager._current._statLogics._itemRarityColors[(byte)_setEntry._scriptableItem._itemRarity];
                // A modified, equipped item shifts one step up the colour table, for example
                // rarity byte 2 uses index 3.
                if (_setEntry._itemData._modifierIndex > -1 && _setEntry._itemData._isEquipped)
                {
                    ScriptableEquipment scriptableEquip = (ScriptableEquipment)_setEntry._scriptableItem;
                    _equipSlot_rarityOverlay.color = GameManager._current._statLogics._itemRarityColors[(byte)scriptableEquip._itemRarity + 1];
                }
            }
        }
    }
    private void Handle_VanityEquipDisplay()
    {
        if (!_pEquipment)
            return;

        // Returning here leaves the slot and overlay colours from the previous frame unchanged.
        if (!_pEquipment._equips.ContainsKey(_equipSlot_tag))
            return;

        _slot_image.color = Color.magenta;

        // The error icon marks a slot whose underlying real equipment is missing, whether or not a
        // vanity item is set.
        if (!_pEquipment._equips[_equipSlot_tag]._scriptableEquip)
            _errorIcon.enabled = true;
        else
            _errorIcon.enabled = false;


        if (!_pEquipment._equips[_equipSlot_tag]._vanityEquip)
        {
            _equipSlot_rarityOverlay.color = Color.clear;
        }
        else
        {
            // Vanity tint uses the vanity item's own rarity, with no modifier step.
            _equipSlot_rarityOverlay.color = GameManager._current._statLogics._itemRarityColors[(byte)_pEquipment._equips[_equipSlot_tag]._vanityEquip._itemRarity];
        }

    }

    // Prompt Window Events
    #region
    public void OnPointerDown(PointerEventData eventData)
    {
        // Clear this slot
        if (_inVanityMode)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                // Right-click removal applies only when a vanity item is present. The command is
                // sent, the local entry is cleared at once, and the cells are refreshed so the
                // slot updates without waiting.
                if (_pEquipment._equips[_equipSlot_tag]._vanityEquip)
                {
                    _pEquipment.Cmd_QueryEquipChange_VanityCheck(_equipSlot_tag);
                    _pEquipment._equips[_equipSlot_tag]._vanityEquip = null;
                    TabMenu._current._itemCell.Refresh_EquipCells();
                }
            }
        }
        else
        {
            if (_setEntry == null) return;
            // Clicks on an empty standard slot return above, so the prompt always opens for a real
            // entry.
            TabMenu._current._itemCell.Init_ItemPromptWindow(_setEntry);

            // The prompt appears at the mouse's screen position shifted by the serialized offset.
            Vector3 promptPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z) + _promptOffsetPosition;
            TabMenu._current._itemCell._itemPromptWindowElement.transform.position = promptPos;
        }
    }
    #endregion

    // OnDrop Events
    #region
    public void Init_EquipOnEntryDrop(ItemListDataEntry _ILDE)
    {
        if (!_ILDE._scriptableItem) return;
        // Every rejected drop sends the entry back to its origin slot before returning.
        if (_ILDE._scriptableItem._itemType != ItemType.GEAR) { _ILDE.Relocate_ToOriginSlot(); return; }   // Prevent non-equipable items from being put in a slot.
        if (_ILDE._itemData._isEquipped) { _ILDE.Relocate_ToOriginSlot(); return; }                        // Prevent this item from being equipped if it's already equipped.
        // Exact GetType comparisons, so subclasses of these scriptable types match no slot.
        bool _isHelmItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableHelm);
        bool _isChestItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableChestpiece);
        bool _isLeggingItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableLeggings);
        bool _isCapeItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableCape);
        bool _isRingItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableRing);
        bool _isShieldItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableShield);
        bool _isWeaponItem = _ILDE._scriptableItem.GetType() == typeof(ScriptableWeapon);

        // Equip the armor normally.
        if ((_isHelmItem && _equipSlot_tag == "Helm") || (_isChestItem && _equipSlot_tag == "Chest") || (_isLeggingItem && _equipSlot_tag == "Leggings") || (_isCapeItem && _equipSlot_tag == "Cape") || (_isShieldItem && _equipSlot_tag == "Shield"))
        {
            // Only the armour and shield branch honours vanity mode; rings and weapons always go
            // through a normal equip.
            if (_inVanityMode)
            {
                TabMenu._current._itemCell.PromptCmd_TransmogEquip(_ILDE);
            }
            else
            {
                TabMenu._current._itemCell.PromptCmd_EquipItem(_ILDE);
            }
        }

        #region UNLIMITED RING SLOT COx
        if (_isRingItem && _equipSlot_tag == "Ring") TabMenu._current._itemCell.PromptCmd_EquipItem(_ILDE);
        #endregion

        // Alt Weapon
        if (_isWeaponItem && _equipSlot_tag == "Weapon") StartCoroutine(Init_EquipAltWeaponSlot(false, _ILDE));
        if (_isWeaponItem && _equipSlot_tag == "Alt Weapon") StartCoroutine(Init_EquipAltWeaponSlot(true, _ILDE));

        // Finish the drag and drop by moving the origin back to it's roots.
        _ILDE.Relocate_ToOriginSlot();
    }
    private IEnumerator Init_EquipAltWeaponSlot(bool _isAltWeapon, ItemListDataEntry _ILDE)
    {
        // The flag is set before the wait so that the later equip command reads the chosen hand.
        _ILDE._itemData._isAltWeapon = _isAltWeapon;
        // The equip command is sent 0.085 seconds after the drop.
        yield return new WaitForSeconds(0.085f);
        TabMenu._current._itemCell.PromptCmd_EquipItem(_ILDE);
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!_pEquipment)
            return;

        if (_inVanityMode)
            Handle_VanityTooltip();
        else
            Handle_StandardTooltip();    // We are populating the item stat with some data

    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // Both tooltips are disabled because either one may be showing, depending on the mode and
        // the slot's contents.
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
        ToolTipManager._current._equipToolTip.Disable_ToolTip();
    }

    #endregion
    #endregion

    // Custom Methods
    #region
    private void Handle_VanityTooltip()
    {
        // An empty vanity slot shows only its tag; a filled one names the illusion and the
        // right-click removal that OnPointerDown performs.
        if (_pEquipment._equips[_equipSlot_tag]._vanityEquip == null)
        {
            ToolTipManager._current.Apply_GenericToolTip($"{_equipSlot_tag}");                                // Set the Tool Tip Window text to the containing slot
            ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector3(-55, 35f, 0f));    // Apply Tool Tip window Y Offset
            ToolTipManager._current._genericToolTip.Enable_ToolTip();                                             // Enable the tool tip window
        }
        else
        {
            ToolTipManager._current.Apply_GenericToolTip("Illusion: " + _pEquipment._equips[_equipSlot_tag]._vanityEquip._itemName + "\n (Right click: Remove)");                                // Set the Tool Tip Window text to the containing slot
            ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector3(-55, 35f, 0f));    // Apply Tool Tip window Y Offset
            ToolTipManager._current._genericToolTip.Enable_ToolTip();  
        }

    }
    private void Handle_StandardTooltip()
    {
        // With no entry, or an entry without a scriptable item, the generic tooltip shows the slot
        // tag at the same anchor the vanity tooltip uses.
        if (!_setEntry || !_setEntry._scriptableItem)
        {
            ToolTipManager._current.Apply_GenericToolTip($"{_equipSlot_tag}");                                // Set the Tool Tip Window text to the containing slot
            ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector3(-55, 35f, 0f));    // Apply Tool Tip window Y Offset
            ToolTipManager._current._genericToolTip.Enable_ToolTip();                                             // Enable the tool tip window
        }
        else
        {
            // The item is cast to ScriptableEquipment for the equip tooltip, which also receives
            // the entry's item data and sits further left than the generic one.
            ToolTipManager._current.Apply_EquipDataToolTip((ScriptableEquipment)_setEntry._scriptableItem);
            ToolTipManager._current._equipToolTip._setItemData = _setEntry._itemData;
            ToolTipManager._current._equipToolTip.Set_TooltipAnchorPos(new Vector3(-215, 0f, 0f));
            ToolTipManager._current._equipToolTip.Enable_ToolTip();
        }

    }
    #endregion
}
