/*
 * Serializable slot limits for the equipment, consumable and trade inventory sections.
 */
using System;

[Serializable]
public struct MaxInventorySlotStruct
{
    public int _maxEquipmentSlots;
    public int _maxConsumableItemSlots;
    public int _maxTradeItemSlots;
}
