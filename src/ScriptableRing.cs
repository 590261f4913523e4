/*
 * Ring armor asset with no extra fields. Validation sets the equip type to ARMOR.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ring_", menuName = "ScriptableObjects/Item/Equipment/Armor/Ring", order = 4)]
public class ScriptableRing : ScriptableArmor
{
    #region ScriptableObject Functions
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.ARMOR;
    }
    #endregion
}
