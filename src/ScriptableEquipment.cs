/*
 * Defines equippable items with a level, stats, random modifier slots and an optional class
 * requirement. CanEquipItem validates against the main player.
 */
using UnityEngine;

[System.Serializable]
public class EquipModifierSlot
{
    [HideInInspector] public string _equipModifierTag = string.Empty;
    /// <summary>
    /// Each slot holds a modifier and its roll chance. The tag is a read-only inspector label
    /// rebuilt during validation.
    /// </summary>
    public ScriptableStatModifier _equipModifier = null;

    [Range(0.00f, 1f)] public float _modifierChance = 0.05f;
}

public abstract class ScriptableEquipment : ScriptableItem
{
    [Header("Scriptable Equipment")]
    public int _equipmentLevel = 1;

    [Header("Equip Stat Application")] public StatStruct _statArray;
    public EquipModifierSlot[] _equipModifierSlots;

    public ScriptablePlayerBaseClass _classRequirement = null;

    [HideInInspector]
    public ItemEquipType _equipType = ItemEquipType.ARMOR;

    #region ScriptableObject Functions
    /// <summary>
    /// Levels of zero or below are raised to 1. Each modifier slot is labelled as name plus
    /// percent: a chance of 0.05 on "Sharp" gives "Sharp (5%)".
    /// </summary>
    public virtual void OnValidate()
    {
        _itemType = ItemType.GEAR;

        if (_equipmentLevel <= 0)
        {
            _equipmentLevel = 1;
        }

        for (int i = 0; i < _equipModifierSlots.Length; ++i) _equipModifierSlots[i]._equipModifierTag = string.Format("{0} ({1}%)", _equipModifierSlots[i]._equipModifier._modifierTag, _equipModifierSlots[i]._modifierChance * 100f);
    }
    #endregion

    #region ScriptableEquipment Functions
    /// <summary>
    /// Returns false with no main player. It also fails when the item level exceeds the player's
    /// level (a level 5 item and a level 4 player). A required class must match the player's class,
    /// and a player with no class fails any requirement. Messages appear only for click prompts.
    /// </summary>
    public bool CanEquipItem(bool _isClickPrompt)
    {
        if (!Player._mainPlayer)
        {
            return false;
        }

        else
        {
            PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

            if (_equipmentLevel > _pStats._currentLevel)
            {
                if (_isClickPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Low Level");
                return false;
            }

            if (!_pStats._class && _classRequirement)
            {
                if (_isClickPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Invalid Class");
                return false;
            }

            if (_pStats._class && _classRequirement && _classRequirement != _pStats._class)
            {
                if (_isClickPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Invalid Class");
                return false;
            }
        }

        return true;
    }
    #endregion
}
