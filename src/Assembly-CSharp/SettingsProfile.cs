/*
 * Serializable set of mute, video, audio, input and network/UI options, each with a
 * field-initializer default; it holds data only and has no methods.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SettingsProfile
{
	public bool _muteApplication;
	public bool _muteMusic;
	/// <summary>
	/// Header attributes only add group captions in the Unity Inspector and do not change
	/// serialization or values.
	/// </summary>
	[Header("Video Settings")]
	public int _textureFilterSetting;
	public int _antiAliasingSetting;
	public int _textureQualitySetting;
	public bool _anisotropicTextureSetting = true;
	public bool _isVsync = true;
	public float _cameraFieldOfView = 90f;
	public float _cameraSmoothing = 15f;
	public float _cameraHoriz;
	public float _cameraVert;
	public int _cameraRenderDistanceValue = 2;
	public bool _cameraBitCrushEnabled;
	public bool _cameraUnderwaterShaderEnabled = true;
	public bool _cameraShakeEnabled = true;
	public bool _disableWeaponGlow;
	public bool _disableJiggleBones;
	public bool _limitProportions = true;
	public bool _clearUnderClothes;
	[Header("Audio Settings")]
	public float _masterVolume = 1f;
	public float _gameVolume = 1f;
	public float _guiVolume = 0.85f;
	public float _ambienceVolume = 0.65f;
	public float _musicVolume = 0.75f;
	public float _voiceVolume = 1f;
	public bool _fadeMusicOutOfWindow = true;
	[Header("Input Settings")]
	public int _setGamepadType;
	public float _cameraSensitivity = 5f;
	public bool _invertXAxis;
	public bool _invertYAxis;
	public int _inputStrafeMode;
	public bool _inputStrafeWhileHoldingWeapon = true;
	public bool _inputStrafeWhileCastingOffensiveSkill = true;
	[Header("Network / UI Settings")]
	public bool _displayEnemyNameTags = true;
	public bool _networkDisplayHostTag;
	public bool _networkDisplayLocalPlayerNameTag;
	public bool _hideDungeonMinimap;
	public bool _flagPvPOnEnterMap;
}
