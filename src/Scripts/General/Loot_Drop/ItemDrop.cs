/*
 * Serializable loot-table entry: an item, a drop chance from 0 to 1, and a quantity from 1 to 20,
 * with a tag hidden from the inspector. The Range attributes limit only inspector editing, not
 * values set in code.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDrop
{
    public ScriptableItem _item;
    [HideInInspector]
    public string _itemTag = string.Empty;
    [Range(0.0f, 1.0f)]
    public float _dropChance = 1.0f;
    [Range(1, 20)]
    public int _dropQuantity = 1;
}
