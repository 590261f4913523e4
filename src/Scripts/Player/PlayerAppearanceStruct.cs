/*
 * Serializable set of values for a character's look. It holds the race tag, part IDs, dye indices
 * per armor piece and body shape weights. It also holds hue, brightness, contrast and saturation
 * for body, hair and misc parts, voice pitch, and flags that hide armor pieces.
 */
using System;

[Serializable]
public struct PlayerAppearanceStruct
{
    /// <summary>
    /// The race is named by a string tag, while the other parts are chosen by int IDs.
    /// </summary>
    public string _setRaceTag;
    public int _eyeID;
    public int _mouthID;
    public int _hairStyleID;
    public int _earID;
    public int _tailID;
    public int _miscID;
    public bool _displayBoobs;
    public float _voicePitch;
    public int _helmDyeIndex;
    public int _chestDyeIndex;
    public int _legsDyeIndex;
    public int _capeDyeIndex;
    public float _headWidth;
    public float _muzzleWeight;
    public float _heightWeight;
    public float _widthWeight;
    public float _torsoWeight;
    public float _armWeight;
    public float _boobWeight;
    public float _bellyWeight;
    public float _bottomWeight;
    public int _textureID;
    public float _bodyColorHue;
    public float _bodyColorBrightness;
    public float _bodyColorContrast;
    public float _bodyColorSaturation;
    public float _hairStyleHue;
    public float _hairStyleBrightness;
    public float _hairStyleContrast;
    public float _hairStyleSaturation;
    public bool _hairIsBodyColor;
    public float _miscHue;
    public float _miscBrightness;
    public float _miscContrast;
    public float _miscSaturation;
    public bool _hideHelm;
    public bool _hideCape;
    public bool _hideChest;
    public bool _hideLeggings;
}
