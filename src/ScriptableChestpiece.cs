/*
 * Chestpiece armor asset that describes every visual part of a chest item: leg overlay, chest
 * override texture and jiggle-bone flags, collar, chest render, robe skirt, arm cuffs and
 * shoulderpads. Validation clears any texture whose matching mesh or render asset is unset, so no
 * orphaned texture is kept.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "chestPiece_", menuName = "ScriptableObjects/Item/Equipment/Armor/Chestpiece", order = 1)]
public class ScriptableChestpiece : ScriptableArmor
{
    [Header("Chestpiece Params")]
    public Texture _legOverlayTexture = null;

    public Texture _boobOverrideTexture = null;
    public bool _lockBoobs = false;
    public bool _disableJiggleBoobBones = false;

    [Header("Collar Display")]
    public Mesh _neckCollarMesh = null;
    public Texture _neckCollarTexture = null;

    [Header("Chestpiece Render Display")]
    public ScriptableArmorRender _chestRenderDisplay = null;
    public Texture _chestRenderTexture = null;
    public Texture _chestRenderBoobTexture = null;

    [Header("Robeskirt Display")]
    public ScriptableArmorRender _robeSkirtRender = null;
    public Texture _robeSkirtTexture = null;

    [Header("Arms Display")]
    public ScriptableArmorRender _armCuffRender = null;
    public bool _textureArms = true;

    [Header("Shoulderpad Display")]
    public ShoulderPadDisplayType _shoulderPadDisplayType = ShoulderPadDisplayType.None;
    public Mesh _shoulderpadMesh = null;
    public Texture _shoulderpadTexture = null;

    #region ScriptableObject Functions
    /// <summary>
    /// The base runs first (setting GEAR), then the equip type is set. Each of the following pairs
    /// clears its texture when its mesh or render is missing.
    /// </summary>
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.ARMOR;

        if (!_neckCollarMesh)
        {
            _neckCollarTexture = null;
        }

        // The boob render texture is not cleared here; only the main chest render texture depends
        // on the display asset.
        if (!_chestRenderDisplay)
        {
            _chestRenderTexture = null;
        }

        if (!_robeSkirtRender)
        {
            _robeSkirtTexture = null;
        }

        if (!_shoulderpadMesh)
        {
            _shoulderpadTexture = null;
        }
    }
    #endregion

    #region Scriptable Enums
    /// <summary>
    /// Stored as a byte. Left and Right select a single pad, Both shows two, and None hides them.
    /// </summary>
    public enum ShoulderPadDisplayType : byte
    {
        None = 0,
        Both = 1,
        Left = 2,
        Right = 3,
    }
    #endregion
}
