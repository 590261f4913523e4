/*
 * Leggings asset with up to four leg-piece textures and renders. Validation fills each empty leg
 * texture with the base armor texture.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "leggings_", menuName = "ScriptableObjects/Item/Equipment/Armor/Leggings", order = 2)]
public class ScriptableLeggings : ScriptableArmor
{
    public Texture _legPieceTexture_01 = null;
    public Texture _legPieceTexture_02 = null;
    public Texture _legPieceTexture_03 = null;
    public Texture _legPieceTexture_04 = null;

    [Header("Leggings Params")]
    public ScriptableArmorRender _legPieceRender_01;
    [Space] public ScriptableArmorRender _legPieceRender_02;
    [Space] public ScriptableArmorRender _legPieceRender_03;
    [Space] public ScriptableArmorRender _legPieceRender_04;

    [Space]
    public bool _textureUpperLegOnly = false;
    public bool _textureFeet = true;

    #region ScriptableObject Functions
    /// <summary>
    /// Any leg texture left unset falls back to _armorTexture. For example, with only texture 01
    /// assigned, textures 02–04 become the armor texture. Once filled, a slot keeps that texture
    /// even if _armorTexture changes later, because it is no longer empty.
    /// </summary>
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.ARMOR;

        if (!_legPieceTexture_01 || !_legPieceTexture_01)
        {
            _legPieceTexture_01 = _armorTexture;
        }

        if (!_legPieceTexture_02 || !_legPieceTexture_02)
        {
            _legPieceTexture_02 = _armorTexture;
        }

        if (!_legPieceTexture_03 || !_legPieceTexture_03)
        {
            _legPieceTexture_03 = _armorTexture;
        }

        if (!_legPieceTexture_04 || !_legPieceTexture_04)
        {
            _legPieceTexture_04 = _armorTexture;
        }
    }
    #endregion
}
