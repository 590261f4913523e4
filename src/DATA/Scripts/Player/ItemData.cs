/*
 * Serializable record of one held item; ScriptableSkill finds held items by its _itemName.
 */
using System;

[Serializable]
public class ItemData
{
    public string _itemName;
    public int _quantity;
    public int _maxQuantity;
    public int _slotNumber;
    public int _modifierIndex;
    public bool _isEquipped;
    public bool _isAltWeapon;
}
