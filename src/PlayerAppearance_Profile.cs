/*
 * Serializable record of how a character looks. It holds the race tag and the index chosen for
 * each face and body part. It also holds body-shape weights, voice pitch, a dye index per armor
 * piece, which gear pieces to hide, and colour profiles for the hair, misc parts and skin.
 */
using System;

[Serializable]
public class PlayerAppearance_Profile
{
	public string _setRaceTag;

	public int _setEye;

	public int _setMouth;

	public int _setHairStyle;

	public int _setEar;

	public int _setTail;

	public int _setMisc;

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

	public int _setTexture;

	public bool _hideHelm;

	public bool _hideCape;

	public bool _hideChest;

	public bool _hideLeggings;

	public ColorAdjustShader_Profile _hairColorProfile;

	public bool _hairIsBodyColor;

	public ColorAdjustShader_Profile _miscColorProfile;

	public ColorAdjustShader_Profile _setSkinColorProfile;
}
