/*
 * Loot table asset listing item drops and a currency amount. Validation clamps the values and
 * builds readable labels for the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "lootTable_", menuName = "ScriptableObjects/Item/Loot Table", order = 5)]
public class ScriptableLootTable : ScriptableObject
{
    public ItemDrop[] _itemDrops = new ItemDrop[0];
    public int _currencyAmount = 0;

    #region ScriptableObject Functions
    private void OnValidate()
    {
        if (_currencyAmount < 0)
        {
            _currencyAmount = 0;
        }

        for (int i = 0; i < _itemDrops.Length; ++i)
        {
            // Quantities of zero or below become 1. Chances of zero or below become 0.001, which
            // is 0.1%, so no entry drops with a zero chance.
            if (_itemDrops[i]._dropQuantity <= 0)
            {
                _itemDrops[i]._dropQuantity = 1;
            }

            if (_itemDrops[i]._dropChance <= 0f)
            {
                _itemDrops[i]._dropChance = 0.001f;
            }

            if (_itemDrops[i]._item == null)
            {
                _itemDrops[i]._itemTag = "Empty Item Drop Slot";
            }
            else _itemDrops[i]._itemTag = string.Format("{0} ({1}%)", _itemDrops[i]._item._itemName, _itemDrops[i]._dropChance * 100f);
        }
    }
    #endregion
}
