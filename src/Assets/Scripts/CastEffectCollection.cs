/*
 * Holds one skill's cast presentation data: charge and cast effect prefabs, a spinning ground
 * glyph's texture, speed, spot angle, intensity and colour, and the channel and cast sounds with
 * their pitches. It is created as an asset through the menu entry below.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "castEffect_", menuName = "ScriptableObjects/Skill/Cast Effect Collection", order = 1)]
public class CastEffectCollection : ScriptableObject
{
    [Header("Cast Effect Collection")]
    public GameObject _chargeSkillEffect = null;
    public GameObject _castSkillEffect = null;

    [Header("Ground Glyph Display")]
    public Texture _channelGroundGlyphTexture = null;
    public float _channelGroundGlyphRotationSpeed = 1.25f;
    public float _groundGlyphSpotAngleSize = 35.5f;
    public float _groundGlyphIntensity = 85.5f;
    public Color _groundGlyphColor = Color.white;

    [Header("Cast Effect Audio")]
    public AudioClip _channelSound = null;
    public AudioClip _castSound = null;
    public float _channelSoundPitch = 1f;
    public float _castSoundPitch = 1f;
}
