/*
 * Armor asset for capes, adding a cape mesh and setting the equip slot type to ARMOR during
 * validation.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "cape_", menuName = "ScriptableObjects/Item/Equipment/Armor/Cape", order = 3)]
public class ScriptableCape : ScriptableArmor
{
    [Header("Cape Params")]
    public Mesh _capeMesh = null;

    #region ScriptableObject Functions
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.ARMOR;
    }
    #endregion
}
