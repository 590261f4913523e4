/*
 * Root asset for all items, holding name, icon, rarity, description, stack limit, quest link, drop
 * behaviour and vendor price. Subclasses set the item type.
 */
using UnityEngine;

public abstract class ScriptableItem : ScriptableObject
{
    [HideInInspector] public ItemType _itemType = ItemType.TRADE;

    [Header("General Item Parameters")]
    public string _itemName = "New Item";
    public Sprite _itemIcon = null;
    public ItemRarity _itemRarity = ItemRarity.Common;

    [TextArea(1, 15)] public string _itemDescription = string.Empty;

    /// <summary>
    /// The stack size stays between 1 and 999 in the inspector.
    /// </summary>
    [Range(1, 999)] public int _maxStackAmount = 1;

    public ScriptableQuest _scriptableQuest = null;
    public string _questTriggerTag = string.Empty;

    public bool _destroyOnDrop = false;

    [Space] public int _vendorCost = 10;

    #region ScriptableObject Functions
    /// <summary>
    /// Private, so it runs only for assets whose subclass does not declare its own OnValidate. It
    /// clamps negative prices to 0.
    /// </summary>
    private void OnValidate()
    {
        if (_vendorCost < 0)
        {
            _vendorCost = 0;
        }
    }
    #endregion
}
