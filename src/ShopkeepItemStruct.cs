/*
 * One shop entry: item name, stock and its rules, equip modifier, full ItemData and a buyback
 * flag.
 */
using System;

[Serializable]
public struct ShopkeepItemStruct
{
    public string _itemName;
    public int _stockQuantity;
    public bool _isInfiniteStock;
    public bool _removeAtEmptyStock;
    public int _equipModifierIndex;
    public ItemData _itemData;
    public bool _isbuybackItem;
}
