/*
 * Shield asset that blocks damage by threshold and chance, with an element, mesh, texture and
 * colour profile. Validation sets the OFFHAND slot.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "shield_", menuName = "ScriptableObjects/Item/Equipment/Shield", order = 5)]
public class ScriptableShield : ScriptableEquipment
{
    [Header("Shield Parameters")]
    public int _blockDamageThreshold = 1;
    [Range(0f, 1f)] public float _blockDamageChance = 0.15f;

    public ScriptableCombatElement _elementType;

    [Header("Shield Visuals")]
    public Mesh _shieldMesh;
    public Texture _shieldTexture;

    public ColorAdjustShader_Profile _textureColorAdjust = new ColorAdjustShader_Profile()
    {
        _hue = 1f,
        _brightness = 0f,
        _contrast = 1f,
        _saturation = 1f
    };

    #region ScriptableObject Functions
    public override void OnValidate()
    {
        base.OnValidate();
        _equipType = ItemEquipType.OFFHAND;

        // A threshold of zero or below becomes 1. A chance of zero or below resets to 0.10, not to
        // the 0.15 field default.
        if (_blockDamageThreshold <= 0)
        {
            _blockDamageThreshold = 1;
        }   

        if (_blockDamageChance <= 0f)
        {
            _blockDamageChance = 0.10f;
        }
    }
    #endregion
}
