/*
 * Holds the data for one playable race: names and icons, starting items and skills, model,
 * materials and textures, character-creation switches and footstep pitch. The only logic is
 * Init_ParamsCheck. It takes an appearance profile and reads its skin, hair and misc colour values
 * and its body-shape weights and voice pitch. It holds each one inside a min/max pair from
 * _raceDisplayParams, then writes the results back into the profile and returns it.
 * _raceDisplayParams must be assigned before that call, because every range is read from it.
 */
using UnityEngine;

/// <summary>
/// Lets designers create this asset from the Create menu under the given path, with new files named
/// starting with the given prefix.
/// </summary>
[CreateAssetMenu (fileName = "playerRace_", menuName = "ScriptableObjects/Game Logic/Playable Race", order = 0)]
public class ScriptablePlayerRace : ScriptableObject
{
    [Header("Scriptable Player Race")]
    public string _raceName = null;
    [TextArea(3, 8)]
    public string _raceDescription = null;
    public string[] _raceDefaultNames = null;
    public Sprite _raceAvatar = null;
    public Sprite _raceEmblemIcon = null;

    [Header("Inventory")]
    public ScriptableItem[] _startingItems;
    /// <summary>
    /// These three arrays start empty rather than null, so a new asset has zero starting weapons,
    /// chestpieces and leggings, not a missing list.
    /// </summary>
    public ScriptableWeapon[] _startingWeapons = new ScriptableWeapon[0];
    public ScriptableChestpiece[] _startingChestpieces = new ScriptableChestpiece[0];
    public ScriptableLeggings[] _startingLeggings = new ScriptableLeggings[0];

    [Header("Starting Skills")]
    public ScriptableSkill[] _racialSkills = null;

    //Models used for in-game and Character Creation
    [Header("Display")]
    public GameObject _raceModel = null;
    [Header("Material")]
    public int _headMaterialIndex = 0;
    public int _bodyMaterialIndex = 0;
    public int _armMaterialIndex = 0;
    public int _upperLegMaterialIndex = 0;
    public int _lowerLegMaterialIndex = 0;
    public Mesh _helmHairMesh = null;
    public bool _muzzleWeightIsHead = false;
    /// <summary>
    /// Source of every range used by Init_ParamsCheck: x is read as the lower bound and y as the
    /// upper bound. If this is left unassigned, that method throws a NullReferenceException on its
    /// first range read.
    /// </summary>
    public CharacterParamsGroup _raceDisplayParams = null;

    [Space(15)] public Mesh[] _hairStyleMeshes = null;

    [Space(15)] public SkinTextureGroup[] _skinTextureGroups = null;
    public EyeTextureGroup[] _eyeTextures = null;
    public MouthTextureGroup[] _mouthTextures = null;

    public AudioClip[] _chatVoiceClips;
    [Space(15)] public PlayerAppearanceStruct[] _appearanceTemplates = new PlayerAppearanceStruct[0];

    [Header("Character Creation Parameters")]
    public string _miscName = "Misc";
    public bool _disableEarSelector = false;
    public bool _disableMouthSelector = false;
    public bool _randomizeHairStylesOnCC = false;
    public bool _defaultHairColorToBodyValue = false;
    public bool _defaultMiscColorValues = false;

    //Audio and Sounds
    [Header("Audio")]
    [Range(-3f, 3f)] public float _footstepPitch = 1f;

    /// <summary>
    /// Clamps each value with a pair of ifs: raise it to range.x if below, then lower it to range.y
    /// if above. Example: with _bodyHueRange (0.2, 0.8), a hue of 0.95 becomes 0.8, 0.1 becomes
    /// 0.2, and 0.5 is kept. All values are first copied into locals and only written back at the
    /// end, so the profile is changed in one block after every check has run.
    /// </summary>
    public PlayerAppearance_Profile Init_ParamsCheck (PlayerAppearance_Profile _aP)
    {
        //Hue/Brightness/Contrast/Saturation Check
        float _bodyHue = _aP._setSkinColorProfile._hue,
              _bodyBrightness = _aP._setSkinColorProfile._brightness,
              _bodyContrast = _aP._setSkinColorProfile._contrast,
              _bodySaturation = _aP._setSkinColorProfile._saturation,
              _hairHue = _aP._hairColorProfile._hue,
              _hairBrightness = _aP._hairColorProfile._brightness,
              _hairContrast = _aP._hairColorProfile._contrast,
              _hairSaturation = _aP._hairColorProfile._saturation,
              _miscHue = _aP._miscColorProfile._hue,
              _miscBrightness = _aP._miscColorProfile._brightness,
              _miscContrast = _aP._miscColorProfile._contrast,
              _miscSaturation = _aP._miscColorProfile._saturation;

        //Body Color Clamping
        if(_bodyHue < _raceDisplayParams._bodyHueRange.x) { _bodyHue = _raceDisplayParams._bodyHueRange.x; }
        // The upper check runs after the lower one, so if a range is entered with x greater than
        // y, the result ends at y. Example: range (0.8, 0.2) with input 0.1 is raised to 0.8, then
        // lowered to 0.2.
        if(_bodyHue > _raceDisplayParams._bodyHueRange.y) { _bodyHue = _raceDisplayParams._bodyHueRange.y; }
        if(_bodyBrightness < _raceDisplayParams._bodyBrightnessRange.x) { _bodyBrightness = _raceDisplayParams._bodyBrightnessRange.x; }
        if(_bodyBrightness > _raceDisplayParams._bodyBrightnessRange.y) { _bodyBrightness = _raceDisplayParams._bodyBrightnessRange.y; }
        if(_bodyContrast < _raceDisplayParams._bodyContrastRange.x) { _bodyContrast = _raceDisplayParams._bodyContrastRange.x; }
        if(_bodyContrast > _raceDisplayParams._bodyContrastRange.y) { _bodyContrast = _raceDisplayParams._bodyContrastRange.y; }
        if(_bodySaturation < _raceDisplayParams._bodySaturationRange.x) { _bodySaturation = _raceDisplayParams._bodySaturationRange.x; }
        if(_bodySaturation > _raceDisplayParams._bodySaturationRange.y) { _bodySaturation = _raceDisplayParams._bodySaturationRange.y; }

        //Hair Color Clamping
        if(_hairHue < _raceDisplayParams._bodyHueRange.x) { _hairHue = _raceDisplayParams._bodyHueRange.x; }
        // Hair colour is held to the same _body* ranges as skin, not to separate hair ranges.
        if(_hairHue > _raceDisplayParams._bodyHueRange.y) { _hairHue = _raceDisplayParams._bodyHueRange.y; }
        if(_hairBrightness < _raceDisplayParams._bodyBrightnessRange.x) { _hairBrightness = _raceDisplayParams._bodyBrightnessRange.x; }
        if(_hairBrightness > _raceDisplayParams._bodyBrightnessRange.y) { _hairBrightness = _raceDisplayParams._bodyBrightnessRange.y; }
        if(_hairContrast < _raceDisplayParams._bodyContrastRange.x) { _hairContrast = _raceDisplayParams._bodyContrastRange.x; }
        if(_hairContrast > _raceDisplayParams._bodyContrastRange.y) { _hairContrast = _raceDisplayParams._bodyContrastRange.y; }
        if(_hairSaturation < _raceDisplayParams._bodySaturationRange.x) { _hairSaturation = _raceDisplayParams._bodySaturationRange.x; }
        if(_hairSaturation > _raceDisplayParams._bodySaturationRange.y) { _hairSaturation = _raceDisplayParams._bodySaturationRange.y; }

        //Misc Color Clamping
        if(_miscHue < _raceDisplayParams._bodyHueRange.x) { _miscHue = _raceDisplayParams._bodyHueRange.x; }
        // Misc colour is likewise held to the _body* ranges.
        if(_miscHue > _raceDisplayParams._bodyHueRange.y) { _miscHue = _raceDisplayParams._bodyHueRange.y; }
        if(_miscBrightness < _raceDisplayParams._bodyBrightnessRange.x) { _miscBrightness = _raceDisplayParams._bodyBrightnessRange.x; }
        if(_miscBrightness > _raceDisplayParams._bodyBrightnessRange.y) { _miscBrightness = _raceDisplayParams._bodyBrightnessRange.y; }
        if(_miscContrast < _raceDisplayParams._bodyContrastRange.x) { _miscContrast = _raceDisplayParams._bodyContrastRange.x; }
        if(_miscContrast > _raceDisplayParams._bodyContrastRange.y) { _miscContrast = _raceDisplayParams._bodyContrastRange.y; }
        if(_miscSaturation < _raceDisplayParams._bodySaturationRange.x) { _miscSaturation = _raceDisplayParams._bodySaturationRange.x; }
        if(_miscSaturation > _raceDisplayParams._bodySaturationRange.y) { _miscSaturation = _raceDisplayParams._bodySaturationRange.y; }
        
        //Display Param Check
        float _setHeadWidthWeight = _aP._headWidth,
              _setMuzzleWeight = _aP._muzzleWeight,
              _setHeightWeight = _aP._heightWeight,
              _setWidthWeight = _aP._widthWeight,
              _setTorsoWeight = _aP._torsoWeight,
              _setBoobWeight = _aP._boobWeight,
              _setArmWeight = _aP._armWeight,
              _setBellyWeight = _aP._bellyWeight,
              _setBottomWeight = _aP._bottomWeight,
              _setVoicePitch = _aP._voicePitch;
        
        //Character Display Param Clamping
        if(_setHeadWidthWeight < _raceDisplayParams._headWidthRange.x) { _setHeadWidthWeight = _raceDisplayParams._headWidthRange.x; }
        if(_setHeadWidthWeight > _raceDisplayParams._headWidthRange.y) { _setHeadWidthWeight = _raceDisplayParams._headWidthRange.y; }
        // Muzzle weight is bounded by _headModRange.
        if(_setMuzzleWeight < _raceDisplayParams._headModRange.x) { _setMuzzleWeight = _raceDisplayParams._headModRange.x; }
        if(_setMuzzleWeight > _raceDisplayParams._headModRange.y) { _setMuzzleWeight = _raceDisplayParams._headModRange.y; }
        if(_setHeightWeight < _raceDisplayParams._heightRange.x) { _setHeightWeight = _raceDisplayParams._heightRange.x; }
        if(_setHeightWeight > _raceDisplayParams._heightRange.y) { _setHeightWeight = _raceDisplayParams._heightRange.y; }
        if(_setWidthWeight < _raceDisplayParams._widthRange.x) { _setWidthWeight = _raceDisplayParams._widthRange.x; }
        if(_setWidthWeight > _raceDisplayParams._widthRange.y) { _setWidthWeight = _raceDisplayParams._widthRange.y; }
        if(_setTorsoWeight < _raceDisplayParams._torsoRange.x) { _setTorsoWeight = _raceDisplayParams._torsoRange.x; }
        // Torso is clamped here, before the boob check below. When _displayBoobs is set, the torso
        // weight is then forced to 0 and is not clamped again, so it stays 0 even if _torsoRange
        // does not include 0.
        if(_setTorsoWeight > _raceDisplayParams._torsoRange.y) { _setTorsoWeight = _raceDisplayParams._torsoRange.y; }

        //Torso/Boob Check
        if(_aP._displayBoobs) //If boobs is activated, set torso to 0
        { _setTorsoWeight = 0f;
        }else //If boobs is deactived, set boob to 0
        {_setBoobWeight = 0f;
        }
        // Boob weight is clamped after being zeroed. So when _displayBoobs is off and _boobRange.x
        // is above 0, the weight ends at _boobRange.x rather than 0. Example: range (0.1, 1) turns
        // the zeroed value into 0.1.
        if(_setBoobWeight < _raceDisplayParams._boobRange.x) { _setBoobWeight = _raceDisplayParams._boobRange.x; }
        if(_setBoobWeight > _raceDisplayParams._boobRange.y) { _setBoobWeight = _raceDisplayParams._boobRange.y; }
        
        //More Range Clamping
        if(_setArmWeight < _raceDisplayParams._armRange.x) { _setArmWeight = _raceDisplayParams._armRange.x; }
        if(_setArmWeight > _raceDisplayParams._armRange.y) { _setArmWeight = _raceDisplayParams._armRange.y; }
        if(_setBellyWeight < _raceDisplayParams._bellyRange.x) { _setBellyWeight = _raceDisplayParams._bellyRange.x; }
        if(_setBellyWeight > _raceDisplayParams._bellyRange.y) { _setBellyWeight = _raceDisplayParams._bellyRange.y; }
        if(_setBottomWeight < _raceDisplayParams._bottomRange.x) { _setBottomWeight = _raceDisplayParams._bottomRange.x; }
        if(_setBottomWeight > _raceDisplayParams._bottomRange.y) { _setBottomWeight = _raceDisplayParams._bottomRange.y; }
        // Voice pitch uses _pitchRange, the last range checked before the write-back.
        if(_setVoicePitch < _raceDisplayParams._pitchRange.x) { _setVoicePitch = _raceDisplayParams._pitchRange.x; }
        if(_setVoicePitch > _raceDisplayParams._pitchRange.y) { _setVoicePitch = _raceDisplayParams._pitchRange.y; }

        //Assign Values
        _aP._setSkinColorProfile._hue = _bodyHue;
        // Copies the clamped locals back into the profile's colour and shape fields. Only these
        // values change; every other field of the profile is left as it was passed in.
        _aP._setSkinColorProfile._brightness = _bodyBrightness;
        _aP._setSkinColorProfile._contrast = _bodyContrast;
        _aP._setSkinColorProfile._saturation = _bodySaturation;

        _aP._hairColorProfile._hue = _hairHue;
        _aP._hairColorProfile._brightness = _hairBrightness;
        _aP._hairColorProfile._contrast = _hairContrast;
        _aP._hairColorProfile._saturation = _hairSaturation;

        _aP._miscColorProfile._hue = _miscHue;
        _aP._miscColorProfile._brightness = _miscBrightness;
        _aP._miscColorProfile._contrast = _miscContrast;
        _aP._miscColorProfile._saturation = _miscSaturation;
        
        _aP._headWidth = _setHeadWidthWeight;
        _aP._muzzleWeight = _setMuzzleWeight;
        _aP._heightWeight = _setHeightWeight;
        _aP._widthWeight = _setWidthWeight;
        _aP._torsoWeight = _setTorsoWeight;
        _aP._boobWeight = _setBoobWeight;
        _aP._armWeight = _setArmWeight;
        _aP._bellyWeight = _setBellyWeight;
        _aP._bottomWeight = _setBottomWeight;
        _aP._voicePitch = _setVoicePitch;

        // Returns the same profile that was passed in, now carrying the clamped values.
        return _aP;
    }
}
