/*
 * Helm armor asset with its render, override mesh, a 0–100 blend value and flags for hiding hair,
 * ears or misc parts. Validation sets the equip type to ARMOR.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "helm_", menuName = "ScriptableObjects/Item/Equipment/Armor/Helm", order = 0)]
public class ScriptableHelm : ScriptableArmor
{
    [Header("Helm Params")]
    public ScriptableArmorRender _helmRender = null;
    public Mesh _helmOverrideMesh = null;

    [Range(0, 100)]
    public float _blendHelmValue = 0f;

    public bool _useHelmHairDisplay = false;

    public bool _hideHair = false;
    public bool _hideEars = false;
    public bool _hideMisc = false;

    #region ScriptableObject Functions
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.ARMOR;
    }
    #endregion
}
