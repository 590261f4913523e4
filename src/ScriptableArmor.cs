/*
 * Base asset for wearable armor pieces, holding the armor texture, whether the piece can be dyed,
 * and its default colour-adjust profile.
 */
using UnityEngine;

public class ScriptableArmor : ScriptableEquipment
{
    [Header("Armor Visuals")]
    public Texture _armorTexture = null;
    public bool _canDyeArmor = true;
    public ColorAdjustShader_Profile _colorAdjustParams = new ColorAdjustShader_Profile()
    {
        _hue = 0f,
        _saturation = 1f,
        _brightness = 0f,
        _contrast = 1f,
    };

    #region ScriptableObject Functions
    /// <summary>
    /// The base validation runs first, then the item type is forced to GEAR.
    /// </summary>
    public override void OnValidate()
    {
        base.OnValidate();
        _itemType = ItemType.GEAR;
    }
    #endregion
}
