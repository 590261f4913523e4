/*
 * Keeps one persistent settings menu that copies a settings profile between its UI controls and a
 * JSON file, and applies those controls to the engine, cameras, audio mixer and input manager.
 * Awake sets up the single instance and the data folder. Start builds the resolution list and then
 * calls Load_SettingsData, which fills the controls from the file and pushes video settings once.
 * After that, Update re-applies audio, input and (while the menu is open) camera values from the
 * live controls every frame. Key rebinding is a small state machine shared by Update and OnGUI
 * through _waitingForKey, _currentKeyBindButton and _bindKeyBuffer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using MilkShake;
using UnityEngine.Audio;
using TMPro;
using UnityEngine.SceneManagement;
using System.IO;

/// <summary>
/// MonoBehaviour that works as a scene-surviving singleton; the controls themselves are the working
/// copy of the settings, and _settingsProfile is only filled from them on save.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to Awake; any later instance destroys its own GameObject, so this
    /// stays the one surviving object.
    /// </summary>
    public static SettingsManager _current;
    /// <summary>
    /// Cached from MainMenuManager._current in Open_SettingsMenu; Close_SettingsMenu reads it, so
    /// closing before any open would find it unset.
    /// </summary>
    private MainMenuManager _mainMenuManager;

    [SerializeField]
    private Canvas _settingsMenuCanvas = null;
    [SerializeField]
    private MenuElement _settingsMenuElement = null;
    /// <summary>
    /// Whatever the inspector holds here is replaced in Awake with the profileCollections folder
    /// under Application.dataPath.
    /// </summary>
    [SerializeField]
    private string _dataPath = string.Empty;

    /// <summary>
    /// Byte values match the tab index passed to Set_SettingMenuSelectionIndex, so index 2 selects
    /// Input.
    /// </summary>
    private enum SettingsMenuSelection : byte
    {
        Video = 0,
        Audio = 1,
        Input = 2,
        Network = 3
    }

    [SerializeField]
    private SettingsMenuSelection _currentSettingsMenuSelection = SettingsMenuSelection.Video;
    /// <summary>
    /// Read every frame by Update to show or hide the canvas and to decide whether camera values
    /// are applied from the sliders.
    /// </summary>
    public bool _isOpen = false;

    /// <summary>
    /// Serialized snapshot of the controls; Save_SettingsData writes the controls into it and
    /// Load_SettingsData replaces it with a freshly parsed object.
    /// </summary>
    [Header("Save Profile")]
    public SettingsProfile _settingsProfile;

    #region Video Customization
    [Header("Video Settings Elements")]
    [SerializeField] 
    private RectTransform _videoTabContent;
    [SerializeField] 
    private MenuElement _videoTabElement = null;
    [SerializeField]
    private Toggle _fullScreenToggle = null;
    [SerializeField]
    private Dropdown _fullScreenResolutionDropdown = null;
    [SerializeField]
    private Dropdown _antiAliasingDropdown = null;
    [SerializeField]
    private Dropdown _textureFilterDropdown = null;
    [SerializeField]
    private Dropdown _textureQualityDropdown = null;
    [SerializeField]
    private Toggle _anisoTropicTexturingToggle = null;
    [SerializeField]
    private Toggle _vSyncToggle = null;

    [SerializeField]
    private Slider _cameraFieldOfViewSlider = null;
    [SerializeField]
    private Text _cameraFieldOfViewText = null;
    [SerializeField]
    private Slider _cameraSmoothingSlider = null;
    [SerializeField]
    private Slider _cameraHorizPosSlider = null;
    [SerializeField]
    private Slider _cameraVertPosSlider = null;
    [SerializeField]
    private Dropdown _cameraRenderDistanceDropdown = null;
    [SerializeField]
    private Text _cameraSmoothingText = null;
    [SerializeField]
    private Text _cameraHorizText = null;
    [SerializeField]
    private Text _cameraVertText = null;
    [SerializeField]
    private Toggle _cameraBitCrushShaderToggle = null;
    [SerializeField]
    private Toggle _cameraUnderwaterShaderToggle = null;
    [SerializeField] 
    private Toggle _cameraShakeToggle = null;
    public Toggle _disableWeaponGlowToggle = null;
    public Toggle _jiggleBonesToggle = null;
    public Toggle _limitProportionsToggle = null;
    public Toggle _clearUnderClothesToggle = null;

    /// <summary>
    /// Every resolution the display reports; only the ones at the current refresh rate are copied
    /// into _filteredResolutions.
    /// </summary>
    private Resolution[] _resolutions;
    /// <summary>
    /// Backs the resolution dropdown one to one, so dropdown index i always maps to
    /// _filteredResolutions[i] in Set_Resolution.
    /// </summary>
    private List<Resolution> _filteredResolutions;
    private int _currentResolutionIndex = 0;
    /// <summary>
    /// Not kept between calls in practice: Apply_CameraParams refills this and _camShakes from a
    /// scene search every time it runs.
    /// </summary>
    [SerializeField] 
    private Scr_QualityCrush[] _camCrushes = null;
    [SerializeField]
    private Shaker[] _camShakes = null;
    /// <summary>
    /// Refresh rate read once at startup and used to filter the resolution list.
    /// </summary>
    private float _currentRefreshRate;
    #endregion

    #region Audio Customizations
    [Header("Audio Settings Elements")]
    [SerializeField] 
    private RectTransform _audioTabContent;
    [SerializeField] 
    private MenuElement _audioTabElement = null;
    /// <summary>
    /// Mixer whose exposed parameters (masterVolume, gameVolume, musicVolume and others) are set in
    /// decibels by Handle_AudioParameters.
    /// </summary>
    [SerializeField]
    private AudioMixer _masterMixer = null;
    [SerializeField]
    private Slider _masterVolumeSlider = null;
    [SerializeField]
    private Slider _gameVolumeSlider = null;
    [SerializeField]
    private Slider _guiVolumeSlider = null;
    [SerializeField]
    private Slider _ambienceVolumeSlider = null;
    [SerializeField]
    private Slider _musicVolumeSlider = null;
    [SerializeField]
    private Slider _voiceVolumeSlider = null;
    [SerializeField]
    private Toggle _muteAllSoundToggle = null;
    [SerializeField]
    private Toggle _muteMusicToggle = null;

    #endregion

    #region Input Customization
    [Header("Input Settings Elements")]
    public Dropdown _inputAxisTypeDropdown = null;
    [SerializeField] 
    private RectTransform _inputTabContent = null;
    [SerializeField]
    private MenuElement _inputTabElement = null;
    [SerializeField]
    private Slider _cameraSensitivitySlider = null;
    [SerializeField]
    private Text _cameraSensitivityText = null;
    public Toggle _invertXAxisToggle = null;
    public Toggle _invertYCameraAxisToggle = null;
    public Dropdown _inputStrafeMode = null;
    public Toggle _inputStrafeWhileHoldingWeapon = null;
    public Toggle _inputStrafeWhileCastingOffensiveSkill = null;

    /// <summary>
    /// Latest IMGUI event, refreshed in OnGUI before the waiting check.
    /// </summary>
    private Event _keyEvent;
    /// <summary>
    /// True between a rebind button click and a captured key; Update and OnGUI both look for the
    /// key while it is set, and the first to succeed clears it.
    /// </summary>
    private bool _waitingForKey;
    private KeyCode _pressedKey;
    /// <summary>
    /// Countdown in seconds; while above zero it blocks Escape from closing the menu and blocks new
    /// rebind clicks. Handle_InputParameters resets it to 0.25 each frame a button waits for a key.
    /// </summary>
    private float _bindKeyBuffer = 0f;

    [Space]
    [SerializeField]
    private KeyBindButton[] keyBindButtons = new KeyBindButton[5];
    /// <summary>
    /// The button currently waiting for a key, or null when no rebind is in progress.
    /// </summary>
    private KeyBindButton _currentKeyBindButton = null;
    #endregion

    #region Network Settings
    [Header("Network / UI Settings Elements")]
    [SerializeField] 
    private RectTransform _networkTabContent;
    [SerializeField] 
    private MenuElement _networkTabElement = null;
    public Toggle _displayEnemyNameTags = null;
    public Toggle _networkDisplayHostTag = null;
    public Toggle _networkDisplayLocalNameTag = null;
    public Toggle _hideDungeonMinimap = null;
    public Toggle _networkFlagPvPOnMapEnter = null;
    #endregion

    #region Audio SFX
    [Header("Audio")]
    [SerializeField] 
    private AudioSource _keyBindPressAsrc = null;
    #endregion


    /// <summary>
    /// Also reachable from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Save Settings Profile")]
    public void Save_SettingsData()
    {
        // Creates the folder on first save so WriteAllText does not fail on a missing directory.
        if (!Directory.Exists(_dataPath)) Directory.CreateDirectory(_dataPath);

        _settingsProfile._textureFilterSetting = _textureFilterDropdown.value;
        _settingsProfile._textureQualitySetting = _textureQualityDropdown.value;
        _settingsProfile._anisotropicTextureSetting = _anisoTropicTexturingToggle.isOn;
        _settingsProfile._antiAliasingSetting = _antiAliasingDropdown.value;
        _settingsProfile._isVsync = _vSyncToggle.isOn;
        _settingsProfile._cameraFieldOfView = _cameraFieldOfViewSlider.value;
        _settingsProfile._cameraSmoothing = _cameraSmoothingSlider.value;
        _settingsProfile._cameraHoriz = _cameraHorizPosSlider.value;
        _settingsProfile._cameraVert = _cameraVertPosSlider.value;
        _settingsProfile._cameraRenderDistanceValue = _cameraRenderDistanceDropdown.value;
        _settingsProfile._cameraBitCrushEnabled = _cameraBitCrushShaderToggle.isOn;
        _settingsProfile._cameraUnderwaterShaderEnabled = _cameraUnderwaterShaderToggle.isOn;
        _settingsProfile._cameraShakeEnabled = _cameraShakeToggle.isOn;
        _settingsProfile._disableWeaponGlow = _disableWeaponGlowToggle.isOn;
        _settingsProfile._disableJiggleBones = _jiggleBonesToggle.isOn;
        _settingsProfile._limitProportions = _limitProportionsToggle.isOn;
        _settingsProfile._clearUnderClothes = _clearUnderClothesToggle.isOn;


        _settingsProfile._masterVolume = _masterVolumeSlider.value;
        _settingsProfile._gameVolume = _gameVolumeSlider.value;
        _settingsProfile._guiVolume = _guiVolumeSlider.value;
        _settingsProfile._ambienceVolume= _ambienceVolumeSlider.value;
        _settingsProfile._musicVolume = _musicVolumeSlider.value;
        _settingsProfile._voiceVolume = _voiceVolumeSlider.value;
        _settingsProfile._muteApplication = _muteAllSoundToggle.isOn;
        _settingsProfile._muteMusic = _muteMusicToggle.isOn;

        _settingsProfile._setGamepadType = _inputAxisTypeDropdown.value;
        _settingsProfile._cameraSensitivity = _cameraSensitivitySlider.value;
        _settingsProfile._invertXAxis = _invertXAxisToggle.isOn;
        _settingsProfile._invertYAxis = _invertYCameraAxisToggle.isOn;
        _settingsProfile._inputStrafeMode = _inputStrafeMode.value;
        _settingsProfile._inputStrafeWhileHoldingWeapon = _inputStrafeWhileHoldingWeapon.isOn;
        _settingsProfile._inputStrafeWhileCastingOffensiveSkill = _inputStrafeWhileCastingOffensiveSkill.isOn;

        // Key bindings are not part of this JSON; the input manager saves them through its own
        // call.
        InputControlManager.current.SaveInputData();

        _settingsProfile._displayEnemyNameTags = _displayEnemyNameTags.isOn;
        _settingsProfile._networkDisplayHostTag = _networkDisplayHostTag.isOn;
        _settingsProfile._networkDisplayLocalPlayerNameTag = _networkDisplayLocalNameTag.isOn;
        _settingsProfile._hideDungeonMinimap = _hideDungeonMinimap.isOn;
        _settingsProfile._flagPvPOnEnterMap = _networkFlagPvPOnMapEnter.isOn;

        // The second argument requests indented, human-readable JSON.
        string _jsonData = JsonUtility.ToJson(_settingsProfile, true);

        // Overwrites settings.json completely each time; there is no merge with an older file.
        File.WriteAllText(_dataPath + "/settings.json", _jsonData);
    }

    /// <summary>
    /// Reads settings.json into the controls and applies video settings; called at Start and on
    /// every menu close.
    /// </summary>
    [ContextMenu("Load Settings Profile")]
    public void Load_SettingsData()
    {
        // On first run the current control values are saved as the new file and the method
        // returns, so nothing below, including the quality and camera settings, is applied on that
        // call.
        if (!File.Exists(_dataPath + "/settings.json")) { Save_SettingsData(); return; }

        string _jsonData = File.ReadAllText(_dataPath + "/settings.json");

        // Replaces the whole profile object; fields missing from the file take the defaults of
        // SettingsProfile.
        _settingsProfile = JsonUtility.FromJson<SettingsProfile>(_jsonData);

        #region Video Loader
        // Fullscreen is not stored in the profile; the toggle is simply matched to the window's
        // current state.
        _fullScreenToggle.isOn = Screen.fullScreen;

        _textureFilterDropdown.value = _settingsProfile._textureFilterSetting;
        _textureQualityDropdown.value = _settingsProfile._textureQualitySetting;
        _anisoTropicTexturingToggle.isOn = _settingsProfile._anisotropicTextureSetting;

        _antiAliasingDropdown.value = _settingsProfile._antiAliasingSetting;

        _vSyncToggle.isOn = _settingsProfile._isVsync;

        _cameraFieldOfViewSlider.value = _settingsProfile._cameraFieldOfView;
        _cameraSmoothingSlider.value = _settingsProfile._cameraSmoothing;
        _cameraHorizPosSlider.value = _settingsProfile._cameraHoriz;
        _cameraVertPosSlider.value = _settingsProfile._cameraVert;
        _cameraRenderDistanceDropdown.value = _settingsProfile._cameraRenderDistanceValue;
        _cameraBitCrushShaderToggle.isOn = _settingsProfile._cameraBitCrushEnabled;
        _cameraUnderwaterShaderToggle.isOn = _settingsProfile._cameraUnderwaterShaderEnabled;
        _cameraShakeToggle.isOn = _settingsProfile._cameraShakeEnabled;

        _disableWeaponGlowToggle.isOn = _settingsProfile._disableWeaponGlow;
        _jiggleBonesToggle.isOn = _settingsProfile._disableJiggleBones;
        _limitProportionsToggle.isOn = _settingsProfile._limitProportions;
        _clearUnderClothesToggle.isOn = _settingsProfile._clearUnderClothes;
        #endregion

        #region Audio Loader
        _masterVolumeSlider.value = _settingsProfile._masterVolume;
        _gameVolumeSlider.value = _settingsProfile._gameVolume;
        _guiVolumeSlider.value = _settingsProfile._guiVolume;
        _ambienceVolumeSlider.value = _settingsProfile._ambienceVolume;
        _musicVolumeSlider.value = _settingsProfile._musicVolume;
        _voiceVolumeSlider.value = _settingsProfile._voiceVolume;
        _muteAllSoundToggle.isOn = _settingsProfile._muteApplication;
        _muteMusicToggle.isOn = _settingsProfile._muteMusic;
        #endregion

        #region Input Loader
        _inputAxisTypeDropdown.value = _settingsProfile._setGamepadType;
        _cameraSensitivitySlider.value = _settingsProfile._cameraSensitivity;
        _invertXAxisToggle.isOn = _settingsProfile._invertXAxis;
        _invertYCameraAxisToggle.isOn = _settingsProfile._invertYAxis;

        _inputStrafeMode.value = _settingsProfile._inputStrafeMode;
        _inputStrafeWhileHoldingWeapon.isOn = _settingsProfile._inputStrafeWhileHoldingWeapon;
        _inputStrafeWhileCastingOffensiveSkill.isOn = _settingsProfile._inputStrafeWhileCastingOffensiveSkill;

        InputControlManager.current.LoadInputData();
        #endregion

        #region Network Settings Loader
        _displayEnemyNameTags.isOn = _settingsProfile._displayEnemyNameTags;
        _networkDisplayHostTag.isOn = _settingsProfile._networkDisplayHostTag;
        _networkDisplayLocalNameTag.isOn = _settingsProfile._networkDisplayLocalPlayerNameTag;
        _hideDungeonMinimap.isOn = _settingsProfile._hideDungeonMinimap;
        _networkFlagPvPOnMapEnter.isOn = _settingsProfile._flagPvPOnEnterMap;
        #endregion

        #region Video Recache Settings
        // With vsync on, one sync per frame and a 60 frame target; with it off, vSyncCount -1 and
        // a 9999 frame target.
        if (_vSyncToggle.isOn)
        {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
        }
        else
        {
            QualitySettings.vSyncCount = -1;
            Application.targetFrameRate = 9999;
        }

        // Maps dropdown index to sample count: 0→0, 1→2, 2→4, 3→8, so index 2 gives 4x. Any other
        // index leaves the current setting untouched.
        switch (_antiAliasingDropdown.value)
        {
            case 0:
                QualitySettings.antiAliasing = 0;
                break;
            case 1:
                QualitySettings.antiAliasing = 2;
                break;
            case 2:
                QualitySettings.antiAliasing = 4;
                break;
            case 3:
                QualitySettings.antiAliasing = 8;
                break;
            default:
                break;
        }

        // The dropdown index is used directly as the texture limit, so index 1 drops one mip level
        // from every texture.
        QualitySettings.masterTextureLimit = _textureQualityDropdown.value;

        if (_anisoTropicTexturingToggle.isOn)
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable;
        }
        else
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }

        // Texture filtering is applied 0.2 s later through a named Invoke, so renaming
        // Set_TextureFilterToggle would silently stop it.
        Invoke("Set_TextureFilterToggle", 0.2f);
        // Pushes camera values once even while the menu is closed, since Update only does so while
        // open or while the player is buffering.
        Apply_CameraParams();
        #endregion

    }


    /// <summary>
    /// Singleton guard: the first instance survives scene loads, any later one destroys itself
    /// before setting the data path.
    /// </summary>
    void Awake()
    {
        if (_current == null)
        {
            DontDestroyOnLoad(this);
            _current = this;
        }
        else { Destroy(gameObject); return; }

        // The path ends with a slash and callers append "/settings.json" to it.
        _dataPath = Application.dataPath + "/profileCollections/";
    }


    /// <summary>
    /// Order matters: tab setup and the resolution list come before Load_SettingsData, which sets
    /// dropdown values on them.
    /// </summary>
    void Start()
    {
        _settingsMenuElement.isEnabled = false;
        Set_SettingMenuSelectionIndex(0);

        Init_ResolutionCache();
        // The rebind buttons are wired 1.25 s later, after Load_SettingsData has already run, so
        // their listeners and labels come from the input profile as it is at that moment.
        Invoke("Init_InputBindingButtons", 1.25f);

        Load_SettingsData();
    }

    /// <summary>
    /// Gives each rebind button its click handler and copies its current key from the input
    /// profile.
    /// </summary>
    void Init_InputBindingButtons()
    {
        for (int i = 0; i < keyBindButtons.Length; i++)
        {
            KeyBindButton _buttonClass = keyBindButtons[i];
            // Copy of the loop counter so each lambda captures its own index; capturing i would
            // give every button the final value.
            int _index = i;

            // Adds a listener each time this runs, so calling it twice would make each click fire
            // twice.
            _buttonClass._button.onClick.AddListener(() => OnClick_KeybindButton(_index));

            KeyBindButton_SearchReference(_buttonClass);
        }
    }

    /// <summary>
    /// Shows only the chosen tab, scrolls all four tab contents back to the top, and drops any
    /// pending key capture.
    /// </summary>
    public void Set_SettingMenuSelectionIndex(int _index)
    {
        // The int is cast through byte to the enum; indexes outside 0 to 3 leave all four tabs
        // disabled.
        _currentSettingsMenuSelection = (SettingsMenuSelection)(byte)_index;

        _videoTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Video;
        _audioTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Audio;
        _inputTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Input;
        _networkTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Network;

        _videoTabContent.anchoredPosition = Vector2.zero;
        _audioTabContent.anchoredPosition = Vector2.zero;
        _inputTabContent.anchoredPosition = Vector2.zero;
        _networkTabContent.anchoredPosition = Vector2.zero;

        // Only the shared flag is cleared here; a button's own waitForKeyPress and the disabled
        // state of the buttons are left as they are.
        _waitingForKey = false;
    }

    /// <summary>
    /// Called to show the menu; it must run before Close_SettingsMenu because it caches the main
    /// menu manager that closing uses.
    /// </summary>
    public void Open_SettingsMenu()
    {
        _mainMenuManager = MainMenuManager._current;

        // Resets the panel's position to its anchor.
        _settingsMenuElement.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        _settingsMenuElement.isEnabled = true;
        Set_SettingMenuSelectionIndex(0);
        _isOpen = true;
    }

    /// <summary>
    /// Hides the menu and throws away unsaved edits: Load_SettingsData reloads the controls from
    /// disk, so only values already saved with Save_SettingsData survive.
    /// </summary>
    public void Close_SettingsMenu()
    {
        _settingsMenuElement.isEnabled = false;
        Set_SettingMenuSelectionIndex(0);
        _isOpen = false;
        _waitingForKey = false;

        Load_SettingsData();

        // Only when the main menu is in its MainMenu condition is that condition set again; in
        // other conditions the manager is left alone.
        if (_mainMenuManager._mainMenuCondition == MainMenuCondition.MainMenu)
        {
            _mainMenuManager.Set_MenuCondition((int)MainMenuCondition.MainMenu);
        }
    }

    /// <summary>
    /// Per-frame driver: shows or hides the canvas, handles Escape, counts down the bind buffer,
    /// then re-applies audio, input and video values from the controls.
    /// </summary>
    void Update()
    {
        _settingsMenuCanvas.enabled = _isOpen;

        // The buffer check keeps the Escape press used during key capture from also closing the
        // menu in the same moment.
        if (Input.GetKeyDown(KeyCode.Escape) && _isOpen && _bindKeyBuffer <= 0f)
        {
            Close_SettingsMenu();
        }


        if (_bindKeyBuffer > 0f)
        {
            _bindKeyBuffer -= Time.deltaTime;
        }

        // These run every frame whether or not the menu is open, so slider and toggle changes take
        // effect live before saving.
        Handle_AudioParameters();
        Handle_InputParameters();
        Handle_VideoParameters();

        // While the main player is buffering, camera values are re-applied every frame even with
        // the menu closed.
        if (Player._mainPlayer)
        {
            if (Player._mainPlayer._bufferingStatus)
            {
                Apply_CameraParams();
            }
        }
    }

    #region Video Functions

    /// <summary>
    /// Fills the resolution dropdown with every mode at the current refresh rate and selects the
    /// one matching the window size.
    /// </summary>
    private void Init_ResolutionCache()
    {
        _resolutions = Screen.resolutions;

        _filteredResolutions = new List<Resolution>();
        _fullScreenResolutionDropdown.ClearOptions();

        // Only resolutions at this exact rate are kept; for example on a 60 Hz display a 1920x1080
        // 144 Hz mode is left out of the list.
        _currentRefreshRate = Screen.currentResolution.refreshRate;
        for (int i = 0; i < _resolutions.Length; i++)
        {
            // Compares the rate from the resolution list with the stored current rate.
            if (_resolutions[i].refreshRate == _currentRefreshRate)
            {
                _filteredResolutions.Add(_resolutions[i]);
            }
        }

        List<string> _options = new List<string>();
        for (int i = 0; i < _filteredResolutions.Count; i++)
        {
            string _resolutionOption = _filteredResolutions[i].width + "x" + _filteredResolutions[i].height + " " + _filteredResolutions[i].refreshRate + " Hz";
            _options.Add(_resolutionOption);
            // No break: if several entries share the window size, the last one wins; if none
            // matches, the index keeps its previous value, 0 at startup.
            if (_filteredResolutions[i].width == Screen.width && _filteredResolutions[i].height == Screen.height)
            {
                _currentResolutionIndex = i;
            }
        }

        _fullScreenResolutionDropdown.AddOptions(_options);
        // Setting the value can raise the dropdown's change event, which may call Set_Resolution
        // if it is wired that way.
        _fullScreenResolutionDropdown.value = _currentResolutionIndex;
        _fullScreenResolutionDropdown.RefreshShownValue();
    }

    /// <summary>
    /// Switches fullscreen mode directly from the toggle; the choice is not written to the profile.
    /// </summary>
    public void Set_FullScreenToggle() => Screen.fullScreen = _fullScreenToggle.isOn;

    /// <summary>
    /// The index comes from the dropdown and must be within _filteredResolutions; fullscreen state
    /// is taken from the toggle.
    /// </summary>
    public void Set_Resolution(int _index)
    {
        Resolution _resolution = _filteredResolutions[_index];
        Screen.SetResolution(_resolution.width, _resolution.height, _fullScreenToggle.isOn);
    }

    /// <summary>
    /// Reads a VisualManager on this same GameObject; dropdown index 0 means bilinear filtering and
    /// any other index means point filtering.
    /// </summary>
    public void Set_TextureFilterToggle()
    {
        VisualManager _visualManager = GetComponent<VisualManager>();

        if (_textureFilterDropdown.value == 0)
        {
            _visualManager.Apply_FilteringMode(FilterMode.Bilinear);
        }
        else
        {
            _visualManager.Apply_FilteringMode(FilterMode.Point);
        }
    }

    /// <summary>
    /// Applies camera values every frame, but only while the menu is open.
    /// </summary>
    private void Handle_VideoParameters()
    {
        if (!_isOpen)
        {
            return;
        }
        Apply_CameraParams();
    }

    /// <summary>
    /// Refreshes the value labels, enables or disables bit-crush and shake components, and pushes
    /// field of view, smoothing, offset, render distance and underwater intensity to the current
    /// camera.
    /// </summary>
    private void Apply_CameraParams()
    {
        _cameraFieldOfViewText.text = $"{_cameraFieldOfViewSlider.value}";
        _cameraSensitivityText.text = $"{_cameraSensitivitySlider.value}";
        _cameraSmoothingText.text = $"{_cameraSmoothingSlider.value}";
        _cameraHorizText.text = $"{_cameraHorizPosSlider.value}";
        _cameraVertText.text = $"{_cameraVertPosSlider.value}";

        // Passing true also finds inactive components, so objects that are disabled at the moment
        // still receive the toggle state. This scene search runs on every call.
        _camCrushes = FindObjectsOfType<Scr_QualityCrush>(true);
        _camShakes = FindObjectsOfType<Shaker>(true);

        for (int i = 0; i < _camCrushes.Length; i++)
        {
            _camCrushes[i].enabled = _cameraBitCrushShaderToggle.isOn;
        }

        for (int i = 0; i < _camShakes.Length; i++)
        {
            _camShakes[i].enabled = _cameraShakeToggle.isOn;
        }

        // Without a CameraFunction instance only the labels and the crush and shake components are
        // updated.
        if (!CameraFunction._current)
        {
            return;
        }

        CameraFunction._current._mainCamera.fieldOfView = _cameraFieldOfViewSlider.value;
        CameraFunction._current.step = _cameraSmoothingSlider.value;

        CameraCollision _camCollision = CameraFunction._current._mainCamera.GetComponent<CameraCollision>();
        // The sliders set the horizontal and vertical parts of the camera offset; the depth part
        // is fixed at -0.4.
        _camCollision.dollyDir = new Vector3(_cameraHorizPosSlider.value, _cameraVertPosSlider.value, -0.4f);

        // Render distance index to far clip, applied to both the main and UI camera: 0→150, 1→350,
        // 2→650, 3→1000. Other indexes leave the clip planes unchanged.
        switch (_cameraRenderDistanceDropdown.value)
        {
            case 0:
                CameraFunction._current._mainCamera.farClipPlane = 150f;
                CameraFunction._current._UICamera.farClipPlane = 150f;
                break;
            case 1:
                CameraFunction._current._mainCamera.farClipPlane = 350f;
                CameraFunction._current._UICamera.farClipPlane = 350f;
                break;
            case 2:
                CameraFunction._current._mainCamera.farClipPlane = 650f;
                CameraFunction._current._UICamera.farClipPlane = 650f;
                break;
            case 3:
                CameraFunction._current._mainCamera.farClipPlane = 1000f;
                CameraFunction._current._UICamera.farClipPlane = 1000f;
                break;
        }

        // The underwater effect is only touched when a main player exists, and the camera must
        // carry a WaterCamera with a Wobble material.
        if (Player._mainPlayer)
        {
            GameObject _cam = CameraFunction._current._mainCamera.gameObject;

            // Toggle off writes intensity 0 and returns; toggle on writes 8.
            if (!_cameraUnderwaterShaderToggle.isOn)
            {
                _cam.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 0);
                return;
            }

            _cam.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 8);
        }
    }

    /// <summary>
    /// Asks every active PlayerVisual to rebuild its networked display; it only returns early when
    /// the client is neither active nor connected.
    /// </summary>
    public void Recache_PlayerDisplayRaceModels()
    {
        if (!NetworkClient.active && !NetworkClient.isConnected)
        {
            return;
        }

        // This overload skips inactive objects, so disabled player visuals are not refreshed.
        PlayerVisual[] _playerVisuals = GameObject.FindObjectsOfType<PlayerVisual>();
        for (int i = 0; i < _playerVisuals.Length; i++)
        {
            PlayerVisual _visual = _playerVisuals[i];
            _visual.Apply_NetworkedCharacterDisplay();
        }
    }
    #endregion

    #region Audio Functions

    /// <summary>
    /// Sets global listener volume and mixer levels from the controls every frame.
    /// </summary>
    private void Handle_AudioParameters()
    {
        // A process running only the server, with no client, is always silent regardless of the
        // mute toggle.
        if (NetworkServer.active && !NetworkClient.active)
        {
            AudioListener.volume = 0f;
        }
        else if (_muteAllSoundToggle.isOn)
        {
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = 1;
        }

        // Muting music forces its mixer level to -80 dB instead of the slider value.
        if (_muteMusicToggle.isOn)
        {
            _masterMixer.SetFloat("musicVolume", -80f);
        }
        else
        {
            // Slider values are linear gains turned into decibels by 20·log10: 1 gives 0 dB, 0.5
            // about -6 dB, 0.1 gives -20 dB.
            _masterMixer.SetFloat("musicVolume", Mathf.Log10(_musicVolumeSlider.value) * 20);
        }

        // The other five channels use the same conversion with no mute override except the global
        // listener volume.
        _masterMixer.SetFloat("masterVolume", Mathf.Log10(_masterVolumeSlider.value) * 20);
        _masterMixer.SetFloat("gameVolume", Mathf.Log10(_gameVolumeSlider.value) * 20);
        _masterMixer.SetFloat("ambienceVolume", Mathf.Log10(_ambienceVolumeSlider.value) * 20);
        _masterMixer.SetFloat("guiVolume", Mathf.Log10(_guiVolumeSlider.value) * 20);
        _masterMixer.SetFloat("voiceVolume", Mathf.Log10(_voiceVolumeSlider.value) * 20);
    }

    #endregion

    #region Input Functions
    /// <summary>
    /// Pushes strafe mode, gamepad type, sensitivity and axis inversion to the input manager,
    /// refreshes rebind labels, and when a rebind is pending captures the key from Update.
    /// </summary>
    public void Handle_InputParameters()
    {
        // Index 0 turns direction lock toggling off, 1 turns it on; any other index leaves it as
        // it is.
        switch (_inputStrafeMode.value)
        {
            case 0:
                InputControlManager.current.isLockDirectionToggled = false;
                break;
            case 1:
                InputControlManager.current.isLockDirectionToggled = true;
                break;
        }

        // Index 0 is keyboard, 1 Xbox One, 2 PS4; other indexes keep the previous type.
        switch (_inputAxisTypeDropdown.value)
        {
            case 0:
                InputControlManager.current._setGamepadType = GamepadType.Keyboard;
                break;
            case 1:
                InputControlManager.current._setGamepadType = GamepadType.XboxOne;
                break;
            case 2:
                InputControlManager.current._setGamepadType = GamepadType.PS4;
                break;
        }

        // Sensitivity only reaches the camera when one exists; the inversion flags are always set.
        if (CameraFunction._current)
        {
            CameraFunction._current.inputSensitivity = _cameraSensitivitySlider.value;
        }
        InputControlManager.current._invert_HorizInput = _invertXAxisToggle.isOn;
        InputControlManager.current._invert_VertInput = _invertYCameraAxisToggle.isOn;

        // Label refresh for every button; it needs every element of keyBindButtons to be non-null.
        for (int i = 0; i < keyBindButtons.Length; i++)
        {
            KeyBindButton _buttonClass = keyBindButtons[i];

            // Refreshing the buffer each waiting frame keeps it positive until 0.25 s after the
            // capture ends, which holds off Escape-close and new clicks.
            if (_buttonClass.waitForKeyPress)
            {
                _buttonClass._buttonLabel.text = "Press a key";
                _bindKeyBuffer = 0.25f;
            }

            // A cleared binding holds the text "None" rather than an empty string, so it goes
            // through Convert_KeyCodeName; only a truly empty binding shows "Unbound".
            if (_buttonClass._keyBind != string.Empty && !_buttonClass.waitForKeyPress)
            {
                _buttonClass._buttonLabel.text = InputControlManager.current.Convert_KeyCodeName(_buttonClass._keyBind);
            }

            if (_buttonClass._keyBind == string.Empty && !_buttonClass.waitForKeyPress)
            {
                _buttonClass._buttonLabel.text = "Unbound";
            }
        }

        // Update-side key capture; OnGUI runs a similar capture, and whichever finishes first
        // clears _waitingForKey so the other stops.
        if (_waitingForKey)
        {
            bool _foundKey = false;

            // Extra mouse buttons 3 to 6 are checked on their own and can be overridden by the key
            // scan below.
            if (Input.GetMouseButtonDown(3))
            {
                _pressedKey = KeyCode.Mouse3;
                _foundKey = true;
            }

            if (Input.GetMouseButtonDown(4))
            {
                _pressedKey = KeyCode.Mouse4;
                _foundKey = true;
            }

            if (Input.GetMouseButtonDown(5))
            {
                _pressedKey = KeyCode.Mouse5;
                _foundKey = true;
            }

            if (Input.GetMouseButtonDown(6))
            {
                _pressedKey = KeyCode.Mouse6;
                _foundKey = true;
            }

            // Scans every KeyCode for a held key, skipping Escape; when several are held, the last
            // one in enum order wins.
            foreach (KeyCode vKey in System.Enum.GetValues(typeof(KeyCode)))
                if (Input.GetKey(vKey) && vKey != KeyCode.Escape)
                {
                    _pressedKey = vKey;                                    
                    _foundKey = true;
                }

            // Nothing pressed this frame: keep waiting and try again next frame.
            if (!_foundKey)
            {
                return;
            }

            // Stores the key by its enum name, such as "Mouse3" or "Space".
            _currentKeyBindButton._keyBind = _pressedKey.ToString();

            // Re-enables all buttons that OnClick_KeybindButton disabled.
            for (int i = 0; i < keyBindButtons.Length; i++)
            {
                KeyBindButton _buttonClass = keyBindButtons[i];

                if (_buttonClass != null)
                {
                    _buttonClass._button.interactable = true;
                }
            }

            _currentKeyBindButton.waitForKeyPress = false;

            _currentKeyBindButton._buttonLabel.text = _currentKeyBindButton._keyBind;

            // Any other button already bound to the same key is cleared to "None", then every
            // button's binding is written into the input profile, so one key never drives two
            // actions.
            for (int k = 0; k < keyBindButtons.Length; k++)
            {
                KeyBindButton _buttonClass = keyBindButtons[k];

                if (_buttonClass != null)
                {
                    if (_buttonClass != _currentKeyBindButton)
                    {

                        if (_buttonClass._keyBind == _currentKeyBindButton._keyBind)
                        {
                            _buttonClass._keyBind = KeyCode.None.ToString();
                        }
                    }

                    // Apply keybind mapping.
                    Apply_KeyToProfile(_buttonClass, _buttonClass._inputReference);
                }
            }

            // Ends the rebind; the input profile is saved and then reloaded so the manager works
            // from the stored version.
            _currentKeyBindButton = null;
            _waitingForKey = false;

            InputControlManager inputController = InputControlManager.current;
            inputController.SaveInputData();
            inputController.LoadInputData();
        }
    }

    /// <summary>
    /// Starts capturing a key for the button at index; ignored while the bind buffer is still
    /// counting down.
    /// </summary>
    public void OnClick_KeybindButton(int index)
    {
        if (_bindKeyBuffer > 0f)
        {
            return;
        }

        // Disables every button so no second rebind can start while this one waits.
        for (int i = 0; i < keyBindButtons.Length; i++)
        {
            KeyBindButton _buttonClass = keyBindButtons[i];
            _buttonClass._button.interactable = false;
        }

        _keyBindPressAsrc.Play();

        // index must be within keyBindButtons; it comes from the listener added in
        // Init_InputBindingButtons.
        _currentKeyBindButton = keyBindButtons[index];
        _currentKeyBindButton.waitForKeyPress = true;
        _waitingForKey = true;
    }

    /// <summary>
    /// Restores default input bindings and refreshes every button's stored key from the profile;
    /// labels update on the next Update.
    /// </summary>
    public void ResetAllInputs()
    {
        InputControlManager.current.InputProfile_SetDefaults();

        for (int i = 0; i < keyBindButtons.Length; i++)
        {
            KeyBindButton _buttonClass = keyBindButtons[i];

            if (_buttonClass != null)
            {
                KeyBindButton_SearchReference(_buttonClass);
            }
        }
    }

    /// <summary>
    /// Copies the profile's binding for this button's action name into the button. The checks are
    /// independent, so an unmatched name leaves _keyBind unchanged.
    /// </summary>
    public void KeyBindButton_SearchReference(KeyBindButton _keybindButton)
    {
        InputControlManager _controller = InputControlManager.current;

        // The action names here must match the ones in Apply_KeyToProfile exactly, or a binding
        // can be shown but never written back, or the reverse.
        if (_keybindButton._inputReference == "Up")
        {
            _keybindButton._keyBind = _controller._inputProfile._forwardInput;
        }

        if (_keybindButton._inputReference == "Down")
        {
            _keybindButton._keyBind = _controller._inputProfile._backwardInput;
        }

        if (_keybindButton._inputReference == "Left")
        {
            _keybindButton._keyBind = _controller._inputProfile._leftInput;
        }

        if (_keybindButton._inputReference == "Right")

        {
            _keybindButton._keyBind = _controller._inputProfile._rightInput;
        }

        if (_keybindButton._inputReference == "Jump")
        {
            _keybindButton._keyBind = _controller._inputProfile._jumpInput;
        }

        if (_keybindButton._inputReference == "Dash")
        {
            _keybindButton._keyBind = _controller._inputProfile._dashInput;
        }

        if (_keybindButton._inputReference == "LockDirection")
        {
            _keybindButton._keyBind = _controller._inputProfile._lockDirection;
        }

        if (_keybindButton._inputReference == "Attack")
        {
            _keybindButton._keyBind = _controller._inputProfile._attackInput;
        }

        if (_keybindButton._inputReference == "ChargeAttack")
        {
            _keybindButton._keyBind = _controller._inputProfile._chargeAttackInput;
        }

        if (_keybindButton._inputReference == "Block")
        {
            _keybindButton._keyBind = _controller._inputProfile._blockInput;
        }

        if (_keybindButton._inputReference == "Target")
        {
            _keybindButton._keyBind = _controller._inputProfile._targetInput;
        }

        if (_keybindButton._inputReference == "Interact")
        {
            _keybindButton._keyBind = _controller._inputProfile._interactInput;
        }

        if (_keybindButton._inputReference == "PvpFlag")
        {
            _keybindButton._keyBind = _controller._inputProfile._flagPvpInput;
        }

        if (_keybindButton._inputReference == "ResetCamera")
        {
            _keybindButton._keyBind = _controller._inputProfile._resetCameraInput;
        }
        if (_keybindButton._inputReference == "SkillSlot01")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_0;
        }

        if (_keybindButton._inputReference == "SkillSlot02")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_1;
        }

        if (_keybindButton._inputReference == "SkillSlot03")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_2;
        }

        if (_keybindButton._inputReference == "SkillSlot04")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_3;
        }

        if (_keybindButton._inputReference == "SkillSlot05")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_4;
        }

        if (_keybindButton._inputReference == "SkillSlot06")
        {
            _keybindButton._keyBind = _controller._inputProfile.actionBarInput_5;
        }

        if (_keybindButton._inputReference == "Recall")
        {
            _keybindButton._keyBind = _controller._inputProfile._recallInput;
        }

        if (_keybindButton._inputReference == "QuickSwapWeapon")
        {
            _keybindButton._keyBind = _controller._inputProfile._quickSwapWeaponInput;
        }

        if (_keybindButton._inputReference == "SheatheWeapon")
        {
            _keybindButton._keyBind = _controller._inputProfile._sheatheWeaponInput;
        }
        if (_keybindButton._inputReference == "Sit")
        {
            _keybindButton._keyBind = _controller._inputProfile._sitInput;
        }

        if (_keybindButton._inputReference == "QuickSlot01")
        {
            _keybindButton._keyBind = _controller._inputProfile._consumableSlot_0;
        }

        if (_keybindButton._inputReference == "QuickSlot02")
        {
            _keybindButton._keyBind = _controller._inputProfile._consumableSlot_1;
        }

        if (_keybindButton._inputReference == "QuickSlot03")
        {
            _keybindButton._keyBind = _controller._inputProfile._consumableSlot_2;
        }

        if (_keybindButton._inputReference == "QuickSlot04")
        {
            _keybindButton._keyBind = _controller._inputProfile._consumableSlot_3;
        }

        if (_keybindButton._inputReference == "QuickSlot05")
        {
            _keybindButton._keyBind = _controller._inputProfile._consumableSlot_4;
        }

        if (_keybindButton._inputReference == "Lexicon")
        {
            _keybindButton._keyBind = _controller._inputProfile._lexiconHotkeyInput;
        }

        if (_keybindButton._inputReference == "TabMenu")
        {
            _keybindButton._keyBind = _controller._inputProfile._tabMenuInput;
        }

        if (_keybindButton._inputReference == "StatsTab")
        {
            _keybindButton._keyBind = _controller._inputProfile._statMenuHotkeyInput;
        }

        if (_keybindButton._inputReference == "SkillsTab")
        {
            _keybindButton._keyBind = _controller._inputProfile._skillMenuHotkeyInput;
        }

        if (_keybindButton._inputReference == "ItemTab")
        {
            _keybindButton._keyBind = _controller._inputProfile._itemMenuHotkeyInput;
        }

        if (_keybindButton._inputReference == "QuestTab")
        {
            _keybindButton._keyBind = _controller._inputProfile._questMenuHotkeyInput;
        }

        if (_keybindButton._inputReference == "WhoTab")
        {
            _keybindButton._keyBind = _controller._inputProfile._whoMenuHotkeyInput;
        }

        if (_keybindButton._inputReference == "HideUI")
        {
            _keybindButton._keyBind = _controller._inputProfile._hideUIInput;
        }
    }

    /// <summary>
    /// IMGUI-side key capture, run on each GUI event while a rebind is pending; it also handles
    /// Escape, which the Update path skips.
    /// </summary>
    private void OnGUI()
    {
        InputControlManager _controller = InputControlManager.current;
        // Stored every call, even when not waiting.
        _keyEvent = Event.current;

        // No rebind pending: nothing to capture.
        if (!_waitingForKey)
        {
            return;
        }

        // Reacts only to keyboard or mouse events, which can arrive several times in one frame.
        if (_keyEvent.isKey || _keyEvent.isMouse)
        {
            
            Array values = System.Enum.GetValues(typeof(KeyCode));
            // Picks the key that went down this frame; if none reports down during this event,
            // _pressedKey keeps whatever it held before.
            foreach (KeyCode vKey in values)
            {
                
                if (Input.GetKeyDown(vKey))
                {
                    _pressedKey = vKey;
                }
            }

            // BackQuote matches neither branch, so pressing it ends the capture with the binding
            // unchanged.
            if (_keyEvent.keyCode != KeyCode.Escape && _keyEvent.keyCode != KeyCode.BackQuote)
            {
                _currentKeyBindButton._keyBind = _pressedKey.ToString();
            }

            // Escape unbinds the action by setting it to "None".
            if (_keyEvent.keyCode == KeyCode.Escape)
            {
                _currentKeyBindButton._keyBind = KeyCode.None.ToString();
            }

            // Re-enables every non-null rebind button.
            for (int i = 0; i < keyBindButtons.Length; i++)
            {
                KeyBindButton _buttonClass = keyBindButtons[i];

                if (_buttonClass != null)
                {
                    _buttonClass._button.interactable = true;
                }
            }

            _currentKeyBindButton.waitForKeyPress = false;
            _currentKeyBindButton._buttonLabel.text = _currentKeyBindButton._keyBind;

            // Same duplicate clearing as the Update path: another action bound to the chosen key
            // is reset to "None", and every binding is written to the profile.
            for (int k = 0; k < keyBindButtons.Length; k++)
            {
                KeyBindButton _buttonClass = keyBindButtons[k];

                if (_buttonClass != null)
                {
                    if (_buttonClass != _currentKeyBindButton)
                    {
                        if (_buttonClass._keyBind == _currentKeyBindButton._keyBind)
                        {
                            _buttonClass._keyBind = KeyCode.None.ToString();
                        }
                    }

                    // Apply keybind mapping.                        
                    Apply_KeyToProfile(_buttonClass, _buttonClass._inputReference);
                }
            }

            // Clearing these first means later GUI events in the same frame return at the waiting
            // check.
            _currentKeyBindButton = null;
            _waitingForKey = false;

            // Saving then loading keeps the input manager working from the stored profile.
            _controller.SaveInputData();
            _controller.LoadInputData();
        }
    }

    /// <summary>
    /// Writes one button's binding into the profile field named by the action string; an unmatched
    /// string changes nothing.
    /// </summary>
    private void Apply_KeyToProfile(KeyBindButton _keybindButton, string _inputRef)
    {
        InputControlManager _controller = InputControlManager.current;

        // Each check is independent, and a new action must be added both here and in
        // KeyBindButton_SearchReference.
        if (_inputRef == "Up")
        {
            _controller._inputProfile._forwardInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Down")
        {
            _controller._inputProfile._backwardInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Left")
        {
            _controller._inputProfile._leftInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Right")
        {
            _controller._inputProfile._rightInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Jump")
        {
            _controller._inputProfile._jumpInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Dash")
        {
            _controller._inputProfile._dashInput = _keybindButton._keyBind;
        }

        if (_inputRef == "LockDirection")
        {
            _controller._inputProfile._lockDirection = _keybindButton._keyBind;
        }

        if (_inputRef == "Attack")
        {
            _controller._inputProfile._attackInput = _keybindButton._keyBind;
        }

        if (_inputRef == "ChargeAttack")
        {
            _controller._inputProfile._chargeAttackInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Block")
        {
            _controller._inputProfile._blockInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Target")
        {
            _controller._inputProfile._targetInput = _keybindButton._keyBind;
        }

        if (_inputRef == "Interact")
        {
            _controller._inputProfile._interactInput = _keybindButton._keyBind;
        }

        if (_inputRef == "PvpFlag")
        {
            _controller._inputProfile._flagPvpInput = _keybindButton._keyBind;
        }

        if (_inputRef == "ResetCamera")
        {
            _controller._inputProfile._resetCameraInput = _keybindButton._keyBind;
        }

        // From here the checks read the button's own reference instead of _inputRef; every caller
        // passes the button's own reference, so both give the same result.
        if (_keybindButton._inputReference == "SkillSlot01")
        {
            _controller._inputProfile.actionBarInput_0 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SkillSlot02")
        {
            _controller._inputProfile.actionBarInput_1 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SkillSlot03")
        {
            _controller._inputProfile.actionBarInput_2 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SkillSlot04")
        {
            _controller._inputProfile.actionBarInput_3 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SkillSlot05")
        {
            _controller._inputProfile.actionBarInput_4 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SkillSlot06")
        {
            _controller._inputProfile.actionBarInput_5 = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "Recall")
        {
            _controller._inputProfile._recallInput = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "QuickSwapWeapon")
        {
            _controller._inputProfile._quickSwapWeaponInput = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "SheatheWeapon")
        {
            _controller._inputProfile._sheatheWeaponInput = _keybindButton._keyBind;
        }

        if (_keybindButton._inputReference == "Sit")
        {
            _controller._inputProfile._sitInput = _keybindButton._keyBind;
        }

        if (_inputRef == "QuickSlot01")
        {
            _controller._inputProfile._consumableSlot_0 = _keybindButton._keyBind;
        }

        if (_inputRef == "QuickSlot02")
        {
            _controller._inputProfile._consumableSlot_1 = _keybindButton._keyBind;
        }

        if (_inputRef == "QuickSlot03")
        {
            _controller._inputProfile._consumableSlot_2 = _keybindButton._keyBind;
        }

        if (_inputRef == "QuickSlot04")
        {
            _controller._inputProfile._consumableSlot_3 = _keybindButton._keyBind;
        }

        if (_inputRef == "QuickSlot05")
        {
            _controller._inputProfile._consumableSlot_4 = _keybindButton._keyBind;
        }

        if (_inputRef == "Lexicon")
        {
            _controller._inputProfile._lexiconHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "TabMenu")
        {
            _controller._inputProfile._tabMenuInput = _keybindButton._keyBind;
        }

        if (_inputRef == "StatsTab")
        {
            _controller._inputProfile._statMenuHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "SkillsTab")
        {
            _controller._inputProfile._skillMenuHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "ItemTab")
        {
            _controller._inputProfile._itemMenuHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "QuestTab")
        {
            _controller._inputProfile._questMenuHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "WhoTab")
        {
            _controller._inputProfile._whoMenuHotkeyInput = _keybindButton._keyBind;
        }

        if (_inputRef == "HideUI")
        {
            _controller._inputProfile._hideUIInput = _keybindButton._keyBind;
        }
    }
    #endregion

}
