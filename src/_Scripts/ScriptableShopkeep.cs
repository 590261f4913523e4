/*
 * Describes a shop as tables of stocked items, each table with a level requirement. In the editor,
 * OnValidate raises each table's level to at least 1. It then rebuilds the table's tag from its
 * index and level, and copies each referenced item's name into that entry's tag.
 */
using UnityEngine;

[System.Serializable]
public class ShopkeepItem
{
    public string _itemNameTag = string.Empty;
    public ScriptableItem _scriptItem = null;

    /// <summary>
    /// Stock is limited to 1..9999 in the inspector.
    /// </summary>
    [Range(1, 9999)] public int _initialStock = 1;
    public float _stockRefreshTimer = 25.5f;
    public bool _isInfiniteStock = false;
    public bool _removeAtEmptyStock = false;

    [Header("Equipment Modifier Params")]
    public int _setEquipmentModifierIndex = -1;
    public bool _randomizeModifier = false;
}

[System.Serializable]
public class ShopkeepItemTable
{
    public ShopkeepItem[] _shopkeepItems = null;
    public string _shopkeepTableTag = string.Empty;
    public int _levelRequirement = 1;
}

[CreateAssetMenu (fileName = "shopKeep_", menuName = "ScriptableObjects/Game Logic/Shopkeep", order = 0)]
public class ScriptableShopkeep : ScriptableObject
{
    [Header("Scriptable Shopkeep")]
    public string _shopName = "New Shop";
    public bool _canBuyFromPlayer = true;
    public ShopkeepItemTable[] _shopkeepItemTables = null;

    void OnValidate ()
    {
        for(int i = 0 ; i < _shopkeepItemTables.Length ; i++)
        {
            if(_shopkeepItemTables[i]._levelRequirement < 1) { _shopkeepItemTables[i]._levelRequirement = 1; }

            // Index i is zero-based, so the first table at level 3 gets the tag "Shopkeep Table #0
            // (LV-3)". The tag is rewritten on every validate, so typing a different tag by hand
            // does not stick.
            string _setTag = string.Format("Shopkeep Table #{0} (LV-{1})", i, _shopkeepItemTables[i]._levelRequirement);
            _shopkeepItemTables[i]._shopkeepTableTag = _setTag;
            
            for(int i2 = 0 ; i2 < _shopkeepItemTables[i]._shopkeepItems.Length ; i2++)
            {
                // Entries with no item assigned keep their current tag. Otherwise the item's name
                // is copied, and a null name becomes an empty string.
                if(!_shopkeepItemTables[i]._shopkeepItems[i2]._scriptItem) {}

                else _shopkeepItemTables[i]._shopkeepItems[i2]._itemNameTag = _shopkeepItemTables[i]._shopkeepItems[i2]._scriptItem._itemName ?? "";
            }
        }
    }
}
