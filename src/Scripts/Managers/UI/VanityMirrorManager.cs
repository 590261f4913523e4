/*
 * Drives the vanity mirror customization window while the dialog prompt is the vanity mirror. On
 * each open frame it shows the menu, counts Illusion Stones and finds the race display model that
 * matches the player's race. Once that model and its race data are known,
 * Apply_RaceModelDisplayParams copies every slider, toggle and index onto the preview meshes. It
 * also rescales slider ranges from the race's parameter group and recounts the cost, one stone per
 * changed category of color, head and body. Randomize and Reset methods only move sliders and
 * model indices, and the next apply pass makes them visible. Send_NewCharacterAppearance removes
 * stones, builds and checks a new appearance profile, saves it and sends it through PlayerVisual.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VanityMirrorManager : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake; if more than one instance wakes, the last one to wake is the one
    /// stored here.
    /// </summary>
    public static VanityMirrorManager _current;
    /// <summary>
    /// Parent transform of the preview models, taken from the tab menu's item cell; rotating it
    /// turns the preview.
    /// </summary>
    Transform _raceModelDisplayContainer;
    /// <summary>
    /// The preview model whose race matches the player's. It stays null until
    /// Handle_RaceModelViewport finds a match, and nearly every customization method below
    /// dereferences it.
    /// </summary>
    PlayerRaceModel _setRaceModel;
    /// <summary>
    /// Equipment display on the preview model, fetched again on every apply pass; ToggleBoobs uses
    /// it, so at least one apply pass must have run first.
    /// </summary>
    RaceModelEquipDisplay _eD;
    PlayerVisual _pVisual;

    /// <summary>
    /// Race data of the preview model; Update returns early while it is null, so no labels or apply
    /// pass run until it is set.
    /// </summary>
    ScriptablePlayerRace _scriptRace = null;

    [Header("Vanity Mirror Management")]
    [SerializeField] MenuElement _menuElement = null;
    [SerializeField] Button _applyAppearanceButton = null;
    [SerializeField] Text _appearanceCostCounter = null;
    [SerializeField] Text _illusionStoneQuantityCounter = null;
    [SerializeField] Toggle _clothesOffToggle = null;
    /// <summary>
    /// The cost counts changed categories (color, head, body), so it stays between 0 and 3. The
    /// stone count is refreshed from the inventory on every open frame.
    /// </summary>
    int _currentAppearanceCost = 0, _illusionStoneCount = 0;

    /// <summary>
    /// Recomputed every frame from the dialog prompt, so a value set from outside lasts only until
    /// the next Update.
    /// </summary>
    public bool _isOpen = false;
    bool _isRotatingDisplay = false;
    /// <summary>
    /// Degrees per second handed to Rotate around the up axis; the sign picks the direction of
    /// turn.
    /// </summary>
    float _rotationValue = 0f;
    bool _clothesOff = false;

    /// <summary>
    /// Each flag remembers whether its category is currently counted in the cost. A category adds
    /// one stone when it first differs from the saved profile and takes it back when it matches
    /// again.
    /// </summary>
    bool _changedColor = false, _changedHead = false, _changedBody = false;
    /// <summary>
    /// Guards Init_MenuElement so it starts once per opening; cleared when the dialog closes.
    /// </summary>
    bool _initOpenWindow = false;

    [Header("Customization Tabs")]
    [SerializeField] MenuElement[] _customizationTabs = new MenuElement[4];
    [SerializeField] int _currentCustomizationTab = 0;

    [Header("Color Customization")]
    [SerializeField] Image _bodyHueSliderImage = null;
    [SerializeField] Image _hairHueSliderImage = null;
    [SerializeField] Text _colorMiscTag = null;
    /// <summary>
    /// Body color sliders; their ranges are rewritten on every apply pass from the race's body
    /// ranges.
    /// </summary>
    [SerializeField] Slider _hueSlider = null, _brightnessSlider = null, _contrastSlider = null, _saturationSlider = null;
    [SerializeField] Slider _hairHueSlider = null, _hairBrightnessSlider = null, _hairContrastSlider = null, _hairSaturationSlider = null;
    [Space]
    [SerializeField] Toggle _hairIsBodyColorToggle = null;
    /// <summary>
    /// Misc color sliders borrow the body color ranges on every apply pass.
    /// </summary>
    [SerializeField] Slider _miscHueSlider = null, _miscBrightnessSlider = null, _miscContrastSlider = null, _miscSaturationSlider = null;

    [Header("Body Customization")]
    [SerializeField] Slider _bodySlider_height = null;
    /// <summary>
    /// Body shape sliders; their values feed blend shape weights and the armature scale, and their
    /// ranges come from the race parameters.
    /// </summary>
    [SerializeField] Slider _bodySlider_width = null, _bodySlider_armWidth = null, _bodySlider_chestSize = null, _bodySlider_bellySize = null, _bodySlider_bottomWidth = null;
    /// <summary>
    /// Shows the breast or torso sprite depending on the chest mode in effect during the apply
    /// pass.
    /// </summary>
    [SerializeField] Image _chestIcon = null;
    [SerializeField] Sprite _boobIcoSprite = null, _torsoIcoSprite = null;

    [Header("Head Customization")]
    [SerializeField] GameObject _earSelectorObj = null;
    [SerializeField] GameObject _mouthSelectorObj = null;
    [SerializeField] Text _miscTag = null;
    /// <summary>
    /// Head width scales the head bone; muzzle drives face and body blend shapes.
    /// </summary>
    [SerializeField] Slider _headSlider_headWidth = null, _headSlider_muzzle = null;

    [Header("Audio")]
    [SerializeField] Slider _voicePitchSlider = null;
    /// <summary>
    /// Chooses whether the chest slider drives the breast mesh or the torso blend shape; copied to
    /// the model on every apply pass and saved in the profile.
    /// </summary>
    bool _displayBoobs = false;

    private void Awake()
    {
        _current = this;
    }
    void Update()
    {
        // Nothing runs until a local player exists, since every lookup below hangs off it.
        if (!Player._mainPlayer)
        {
            return;
        }
        // PlayerVisual and the container are cached once found and reused on later frames.
        if (!_pVisual)
        {
            _pVisual = Player._mainPlayer.GetComponent<PlayerVisual>();
        }
        if (!_raceModelDisplayContainer)
        {
            _raceModelDisplayContainer = TabMenu._current._itemCell._raceModelDisplayContainer;
        }
        //Check if we are chatting with Vanity Mirror NPC
        _isOpen = DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.VANITY_MIRROR;
        // The window object follows the dialog state every frame, so ending the dialog anywhere
        // else also hides it.
        _menuElement.gameObject.SetActive(_isOpen);

        //Initialize our open window state
        if (_isOpen && !_initOpenWindow)
        {
            // The coroutine sets _initOpenWindow straight away, so this starts once per opening
            // and not on every frame.
            StartCoroutine(Init_MenuElement());
        }
        //If the dialog window is NOT open
        if (!_isOpen)
        {
            // Closing sends the next opening back to the first tab with clothes shown. It also
            // lets the delayed enable run again, and keeps the menu element disabled until then.
            _currentCustomizationTab = 0;
            _clothesOffToggle.isOn = false;
            _initOpenWindow = false;
            _menuElement.isEnabled = false;
        }
        else
        {
            //Count Illusion Stones
            _illusionStoneCount = Count_IllusionStones();
            // Stone total and cost are redrawn every frame; the apply button is clickable only
            // while at least one category has changed.
            _illusionStoneQuantityCounter.text = string.Format("x{0}", _illusionStoneCount);
            _appearanceCostCounter.text = string.Format("Cost: x{0}", _currentAppearanceCost);
            _applyAppearanceButton.interactable = (_currentAppearanceCost > 0);

            // _currentCustomizationTab must be a valid index into _customizationTabs for the line
            // after this loop.
            foreach (MenuElement _menu in _customizationTabs)
            {
                _menu.isEnabled = false;
            }
            _customizationTabs[_currentCustomizationTab].isEnabled = true;

            //Most of our functionality requires the race model To be active.
            Handle_RaceModelViewport();
            // On the frame the model is first found, _scriptRace is still null, so the labels and
            // the apply pass start on the following frame.
            if (!_scriptRace)
            {
                return;
            }
            // A null misc name shows as empty text on both the color and head tabs.
            _colorMiscTag.text = _scriptRace._miscName != null ? _scriptRace._miscName : "";
            _miscTag.text = _scriptRace._miscName != null ? _scriptRace._miscName : "";

            //Apply global appearance settings
            _earSelectorObj.SetActive(!_scriptRace._disableEarSelector);
            _mouthSelectorObj.SetActive(!_scriptRace._disableMouthSelector);

            // Both hue slider backgrounds use the race's body hue sprite.
            _bodyHueSliderImage.sprite = _scriptRace._raceDisplayParams._bodyHueSliderSprite;
            _hairHueSliderImage.sprite = _scriptRace._raceDisplayParams._bodyHueSliderSprite;
        }
    }

    /// <summary>
    /// Waits 0.3 seconds of scaled time before enabling the menu element. _initOpenWindow is set
    /// before the wait so Update does not start a second copy in the meantime.
    /// </summary>
    IEnumerator Init_MenuElement()
    {
        _initOpenWindow = true;
        yield return new WaitForSeconds(0.3f);
        _menuElement.isEnabled = true;
    }

    /// <summary>
    /// Returns at once while the player has no race model. Otherwise it finds the matching display
    /// once and hides the others, and on every later call it refreshes _scriptRace and runs the
    /// apply pass.
    /// </summary>
    void Handle_RaceModelViewport()
    {
        if (!_pVisual._playerRaceModel)
        {
            return;
        }
        if (!_setRaceModel)
        {
            // Walks every display and hides those of other races. If several match, the last one
            // is kept; if none match, _setRaceModel stays null and the search repeats next frame.
            for (int i = 0; i < TabMenu._current._itemCell._playerRaceModelDisplays.Length; i++)
            {
                PlayerRaceModel[] _raceModelDisplays = TabMenu._current._itemCell._playerRaceModelDisplays;
                if (_pVisual._playerRaceModel._scriptablePlayerRace != _raceModelDisplays[i]._scriptablePlayerRace)
                {
                    _raceModelDisplays[i].gameObject.SetActive(false);
                    continue;
                }
                _setRaceModel = TabMenu._current._itemCell._playerRaceModelDisplays[i];
            } 
        }
        else
        {
            // This branch only runs on frames after the model was found, which is why the first
            // apply pass comes one frame later.
            _scriptRace = _setRaceModel._scriptablePlayerRace;
            Apply_RaceModelDisplayParams();
        }
    }

    /// <summary>
    /// Update enables the chosen tab on the next frame.
    /// </summary>
    public void Set_CustomizationTab(int _index)
    {
        _currentCustomizationTab = _index;
    }

    /// <summary>
    /// Apply_RaceModelDisplayParams turns the container by this rate times deltaTime; at 60 frames
    /// per second, 185.75 / 60 is about 3.1 degrees per frame. Turning continues until
    /// Stop_RaceModelDisplayRotation is called.
    /// </summary>
    public void Start_RaceModelDisplayRotation_Left()
    {
        _isRotatingDisplay = true;
        _rotationValue = 185.75f;
    }
    public void Start_RaceModelDisplayRotation_Right()
    {
        _isRotatingDisplay = true;
        _rotationValue = -185.75f;
    }
    public void Stop_RaceModelDisplayRotation()
    {
        _isRotatingDisplay = false;
    }
    /// <summary>
    /// Sets an absolute rotation of 25 degrees about the up axis, discarding any turning done so
    /// far.
    /// </summary>
    public void Reset_RaceModelDisplayRotation()
    {
        _raceModelDisplayContainer.rotation = Quaternion.Euler(new Vector3(0f, 25f, 0f));
    }
    
    /// <summary>
    /// Only moves sliders, toggles and indices, and the preview changes on the next apply pass.
    /// Needs both _setRaceModel and _scriptRace to be set.
    /// </summary>
    public void RandomizeAll()
    {
        Randomize_ColorSliders();
        Randomize_HeadSettings();
        Randomize_BodySliders();
    }

    #region Color Settings
    /// <summary>
    /// Subtracts the argument from the index, so 1 steps the texture index down by one and -1 steps
    /// it up. What happens past either end depends on the PlayerRaceModel setter. The ear, eye,
    /// mouth, hair, misc and tail methods follow the same pattern.
    /// </summary>
    public void Apply_TextureValue(int _value)
    {
        _setRaceModel.SetTextureIndex -= _value;
    }
    /// <summary>
    /// The texture index uses the integer Random.Range, whose upper bound is exclusive; with three
    /// skin texture groups it yields 0, 1 or 2.
    /// </summary>
    public void Randomize_ColorSliders()
    {
        Randomize_BodyColor();
        Randomize_HairColor();
        Randomize_MiscColor();
        _setRaceModel.SetTextureIndex = Random.Range(0, _setRaceModel._scriptablePlayerRace._skinTextureGroups.Length);
    }
    /// <summary>
    /// The float Random.Range includes both ends, so any value within each slider's current range
    /// can come out. The ranges used are the ones set by the last apply pass.
    /// </summary>
    void Randomize_BodyColor()
    {
        _hueSlider.value = Random.Range(_hueSlider.minValue, _hueSlider.maxValue);
        _brightnessSlider.value = Random.Range(_brightnessSlider.minValue, _brightnessSlider.maxValue);
        _contrastSlider.value = Random.Range(_contrastSlider.minValue, _contrastSlider.maxValue);
        _saturationSlider.value = Random.Range(_saturationSlider.minValue, _saturationSlider.maxValue);
    }
    /// <summary>
    /// Races flagged to default hair to body color always get the link switched on, and others get
    /// it on half the time. The hair sliders are randomized either way, though while linked they
    /// are greyed out and not interactable.
    /// </summary>
    void Randomize_HairColor()
    {
        if (_setRaceModel._scriptablePlayerRace._defaultHairColorToBodyValue)
        {
            _hairIsBodyColorToggle.isOn = true;
        }
        else
        {
            int _rand = Random.Range(0, 2);
            if (_rand == 1)
            {
                _hairIsBodyColorToggle.isOn = true;
            }
            else
            {
                _hairIsBodyColorToggle.isOn = false;
            }
        }
        
        _hairHueSlider.value = Random.Range(_hairHueSlider.minValue, _hairHueSlider.maxValue);
        _hairBrightnessSlider.value = Random.Range(_hairBrightnessSlider.minValue, _hairBrightnessSlider.maxValue);
        _hairContrastSlider.value = Random.Range(_hairContrastSlider.minValue, _hairContrastSlider.maxValue);
        _hairSaturationSlider.value = Random.Range(_hairSaturationSlider.minValue, _hairSaturationSlider.maxValue);
    }
    /// <summary>
    /// Races flagged for default misc colors get the fixed values hue 1, brightness 0, contrast 1
    /// and saturation 1 instead of random ones.
    /// </summary>
    void Randomize_MiscColor()
    {
        if (_setRaceModel._scriptablePlayerRace._defaultMiscColorValues)
        {
            _miscHueSlider.value = 1f;
            _miscBrightnessSlider.value = 0f;
            _miscContrastSlider.value = 1f;
            _miscSaturationSlider.value = 1f;
        }
        else
        {
            _miscHueSlider.value = Random.Range(_miscHueSlider.minValue, _miscHueSlider.maxValue);
            _miscBrightnessSlider.value = Random.Range(_miscBrightnessSlider.minValue, _miscBrightnessSlider.maxValue);
            _miscContrastSlider.value = Random.Range(_miscContrastSlider.minValue, _miscContrastSlider.maxValue);
            _miscSaturationSlider.value = Random.Range(_miscSaturationSlider.minValue, _miscSaturationSlider.maxValue);
        }
    }
    /// <summary>
    /// Restores the texture and all three color groups from the saved appearance profile. Once the
    /// apply pass copies the sliders to the model, Is_ColorChanged finds no difference and the
    /// color stone is dropped.
    /// </summary>
    public void Reset_Colors()
    {
        ProfileDataManager _profileDManager = ProfileDataManager._current;
        PlayerAppearance_Profile _pAppProfile = _profileDManager._characterFile._appearanceProfile;
        _setRaceModel.SetTextureIndex = _pAppProfile._setTexture;

        _hueSlider.value = _pAppProfile._setSkinColorProfile._hue;
        _brightnessSlider.value = _pAppProfile._setSkinColorProfile._brightness;
        _contrastSlider.value = _pAppProfile._setSkinColorProfile._contrast;
        _saturationSlider.value = _pAppProfile._setSkinColorProfile._saturation;

        _hairHueSlider.value = _pAppProfile._hairColorProfile._hue;
        _hairBrightnessSlider.value = _pAppProfile._hairColorProfile._brightness;
        _hairContrastSlider.value = _pAppProfile._hairColorProfile._contrast;
        _hairSaturationSlider.value = _pAppProfile._hairColorProfile._saturation;

        _hairIsBodyColorToggle.isOn = _pAppProfile._hairIsBodyColor;

        _miscHueSlider.value = _pAppProfile._miscColorProfile._hue;
        _miscBrightnessSlider.value = _pAppProfile._miscColorProfile._brightness;
        _miscContrastSlider.value = _pAppProfile._miscColorProfile._contrast;
        _miscSaturationSlider.value = _pAppProfile._miscColorProfile._saturation;
    }
    #endregion

    #region Head Settings
    /// <summary>
    /// Head index methods subtract their argument like Apply_TextureValue.
    /// </summary>
    public void Apply_EarValue(int _value)
    {
        _setRaceModel.SetEarIndex -= _value;
    }
    public void Apply_EyeValue(int _value)
    {
        _setRaceModel.SetEyeIndex -= _value;
    }
    public void Apply_MouthValue(int _value)
    {
        _setRaceModel.SetMouthIndex -= _value;
    }
    public void Apply_HairValue(int _value)
    {
        _setRaceModel.SetHairIndex -= _value;
    }
    public void Apply_MiscValue(int _value)
    {
        _setRaceModel.SetMiscIndex -= _value;
    }
    /// <summary>
    /// Restores head sliders, voice pitch and feature indices from the saved profile. Head width
    /// and muzzle are also written straight onto the model besides going through the sliders.
    /// </summary>
    public void Reset_Head()
    {
        ProfileDataManager _profileDManager = ProfileDataManager._current;
        PlayerAppearance_Profile _pAppProfile = _profileDManager._characterFile._appearanceProfile;

        _headSlider_headWidth.value = _pAppProfile._headWidth;
        _headSlider_muzzle.value = _pAppProfile._muzzleWeight;

        _voicePitchSlider.value = _pAppProfile._voicePitch;

        _setRaceModel._headWidth = _pAppProfile._headWidth;
        _setRaceModel._muzzleWeight = _pAppProfile._muzzleWeight;
        _setRaceModel.SetHairIndex = _pAppProfile._setHairStyle;
        _setRaceModel.SetEyeIndex = _pAppProfile._setEye;
        _setRaceModel.SetEarIndex = _pAppProfile._setEar;
        _setRaceModel.SetMouthIndex = _pAppProfile._setMouth;
        _setRaceModel.SetMiscIndex = _pAppProfile._setMisc;
    }
    /// <summary>
    /// The ear index is drawn from the preview model's ear displays, with the same exclusive upper
    /// bound as the other index picks.
    /// </summary>
    public void Randomize_HeadSettings()
    {
        Randomize_Face();
        Randomize_HairStyle();
        Randomize_Misc();
        _headSlider_headWidth.value = Random.Range(_headSlider_headWidth.minValue, _headSlider_headWidth.maxValue);
        _headSlider_muzzle.value = Random.Range(_headSlider_muzzle.minValue, _headSlider_muzzle.maxValue);
        _voicePitchSlider.value = Random.Range(_voicePitchSlider.minValue, _voicePitchSlider.maxValue);
        _setRaceModel.SetEarIndex = Random.Range(0, _setRaceModel._earDisplays.Length);
    }
    /// <summary>
    /// A race with no hair style meshes keeps its current hair index.
    /// </summary>
    public void Randomize_HairStyle()
    {
        if (_scriptRace._hairStyleMeshes.Length > 0)
        {
            int _rand = Random.Range(0, _scriptRace._hairStyleMeshes.Length);
            _setRaceModel.SetHairIndex = _rand;
        } 
    }
    /// <summary>
    /// When both misc lists have entries, the skinned list's pick is assigned last and is the one
    /// kept. When both are empty, the index is left alone.
    /// </summary>
    public void Randomize_Misc()
    {
        if (_setRaceModel._miscDisplays.Length > 0)
        {
            int _rand = Random.Range(0, _setRaceModel._miscDisplays.Length);
            _setRaceModel.SetMiscIndex = _rand;
        }
        if (_setRaceModel._miscSkinnedDisplays.Length > 0)
        {
            int _rand = Random.Range(0, _setRaceModel._miscSkinnedDisplays.Length);
            _setRaceModel.SetMiscIndex = _rand;
        }
    }
    /// <summary>
    /// Eye and mouth indices come from the race's texture arrays, and the expression is reset
    /// afterwards.
    /// </summary>
    public void Randomize_Face()
    {
        _setRaceModel.SetEyeIndex = Random.Range(0, _scriptRace._eyeTextures.Length);
        _setRaceModel.SetMouthIndex = Random.Range(0, _scriptRace._mouthTextures.Length);
        _setRaceModel.Reset_Expression();
    }
    #endregion

    #region Body Settings
    /// <summary>
    /// Switches to torso mode and pushes height and arm width to their maximums and bottom width to
    /// its minimum. The chest maximum is set to the torso range top before the value, so the value
    /// is not clamped to the old breast-mode maximum.
    /// </summary>
    public void SelectBodyPreset_Male()
    {
        CharacterParamsGroup _params = _setRaceModel._scriptablePlayerRace._raceDisplayParams;
        _displayBoobs = false;

        _bodySlider_height.value = _bodySlider_height.maxValue;
        _bodySlider_armWidth.value = _bodySlider_armWidth.maxValue;
        _bodySlider_bottomWidth.value = _bodySlider_bottomWidth.minValue;
        _bodySlider_chestSize.maxValue = _params._torsoRange.y;
        _bodySlider_chestSize.value = _bodySlider_chestSize.maxValue;
    }
    /// <summary>
    /// Sets fixed values: arm width 0, bottom width 28.5, chest 12 and height 1. Unity's Slider
    /// clamps each into its current range, and the next apply pass swaps the chest slider into
    /// breast mode and its breast range.
    /// </summary>
    public void SelectBodyPreset_Female()
    {
        _displayBoobs = true;
        _bodySlider_armWidth.value = 0f;
        _bodySlider_bottomWidth.value = 28.5f;
        _bodySlider_chestSize.value = 12;
        _bodySlider_height.value = 1;
    }
    public void Apply_TailValue(int _value)
    {
        _setRaceModel.SetTailIndex -= _value;
    }
    /// <summary>
    /// Each body slider gets a value within its current range. Half the time ToggleBoobs flips the
    /// chest mode. The tail index then has a random number from 0 to the tail display count minus
    /// one subtracted from it through Apply_TailValue.
    /// </summary>
    public void Randomize_BodySliders()
    {
        _bodySlider_height.value = Random.Range(_bodySlider_height.minValue, _bodySlider_height.maxValue);
        _bodySlider_width.value = Random.Range(_bodySlider_width.minValue, _bodySlider_width.maxValue);
        _bodySlider_armWidth.value = Random.Range(_bodySlider_armWidth.minValue, _bodySlider_armWidth.maxValue);
        _bodySlider_chestSize.value = Random.Range(_bodySlider_chestSize.minValue, _bodySlider_chestSize.maxValue);
        _bodySlider_bellySize.value = Random.Range(_bodySlider_bellySize.minValue, _bodySlider_bellySize.maxValue);
        _bodySlider_bottomWidth.value = Random.Range(_bodySlider_bottomWidth.minValue, _bodySlider_bottomWidth.maxValue);
        //1 in 2 chance to toggle the chest display.
        int _maleChance = Random.Range(0, 2);
        if (_maleChance == 0)
        {
            ToggleBoobs();
        }
        Apply_TailValue(Random.Range(0, _setRaceModel._tailDisplays.Length));
    }
    /// <summary>
    /// Sets _displayBoobs to the opposite of whether the base breast mesh is enabled right now. It
    /// then zeroes the breast shape and the torso chest shape on the base and armor meshes. The
    /// next apply pass writes the chest slider value into whichever shape the new mode uses.
    /// </summary>
    public void ToggleBoobs()
    {
        ProfileDataManager _profileDManager = ProfileDataManager._current;

        if (_setRaceModel._baseBoobMesh.enabled)
        {
            _displayBoobs = false;
        }
        else
        {
            _displayBoobs = true;
        }
        _setRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0);
        _eD._armorBoobMesh.SetBlendShapeWeight(0, 0);

        _setRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0);
        _eD._armorBodyMesh.SetBlendShapeWeight(2, 0);
    }
    /// <summary>
    /// Height, width and arm come from the saved profile, but belly, bottom and chest come from the
    /// player's live race model, the same sources Is_BodyCustomizationChanged compares against. The
    /// chest slider takes the breast or torso weight according to the saved chest mode.
    /// </summary>
    public void Reset_Body()
    {
        ProfileDataManager _profileDManager = ProfileDataManager._current;
        PlayerAppearance_Profile _pAppProfile = _profileDManager._characterFile._appearanceProfile;
        PlayerRaceModel _mainRaceModel = Player._mainPlayer.GetComponentInChildren<PlayerRaceModel>();

        _bodySlider_height.value = _pAppProfile._heightWeight;
        _bodySlider_width.value = _pAppProfile._widthWeight;
        _bodySlider_armWidth.value = _pAppProfile._armWeight;
        _bodySlider_bellySize.value = _mainRaceModel._bellyWeight;
        _bodySlider_bottomWidth.value = _mainRaceModel._bottomWeight;
        _displayBoobs = _pAppProfile._displayBoobs;
        if (_displayBoobs)
        {
            _bodySlider_chestSize.value = _mainRaceModel._boobWeight;
        }
        else
        {
            _bodySlider_chestSize.value = _mainRaceModel._torsoWeight;
        }
        _setRaceModel.SetTailIndex = _pAppProfile._setTail;
    }
    #endregion

    /// <summary>
    /// Started once per preview model from the apply pass. After the short wait it loads the saved
    /// profile into every slider, toggle and index.
    /// </summary>
    IEnumerator Init_ResetParams()
    {
        //Fixes a bug that causes the hueshift to not apply if the game first loads and immediately opens the vanitymirror.
        yield return new WaitForSeconds(0.05f);
        //Reset All (Purely for decorative purposes - not relevent to Apply_RaceModelDisplayParams);
        Reset_Colors();
        Reset_Head();
        Reset_Body();
    }

    /// <summary>
    /// Runs every frame while the window is open and the model is known. It rotates the preview,
    /// recounts the cost, starts the one-time reset and applies the character display. It then
    /// pushes sliders onto bones and blend shapes and re-derives every slider range from the race
    /// parameters.
    /// </summary>
    void Apply_RaceModelDisplayParams()
    {
        if (_isRotatingDisplay)
        {
            _raceModelDisplayContainer.Rotate(_rotationValue * Time.deltaTime * Vector3.up);
        }
        ProfileDataManager _profileDManager = ProfileDataManager._current;
        PlayerAppearance_Profile _pAppProfile = _profileDManager._characterFile._appearanceProfile;
        // _eD is fetched again here each frame, and ToggleBoobs and the mesh writes below depend
        // on it.
        _eD = _setRaceModel.GetComponent<RaceModelEquipDisplay>();
        //Check for changes
        if (!_changedColor)
        {
            // The two checks per category form a latch. Moving the hue slider makes
            // Is_ColorChanged true, so the cost goes from 0 to 1 and _changedColor is set. Further
            // color edits add nothing, and moving hue back to its saved value drops the cost to 0.
            if (Is_ColorChanged())
            {
                _currentAppearanceCost++;
                _changedColor = true;
            }
        }
        if (_changedColor)
        {
            if (!Is_ColorChanged())
            {
                _currentAppearanceCost--;
                _changedColor = false;
            }
        }
        if (!_changedHead)
        {
            if (Is_HeadCustomizationChanged())
            {
                _currentAppearanceCost++;
                _changedHead = true;
            }
        }
        if (_changedHead)
        {
            if (!Is_HeadCustomizationChanged())
            {
                _currentAppearanceCost--;
                _changedHead = false;
            }
        }
        PlayerRaceModel _mainRaceModel = Player._mainPlayer.GetComponentInChildren<PlayerRaceModel>();
        if (!_changedBody)
        {
            if (Is_BodyCustomizationChanged())
            {
                _currentAppearanceCost++;
                _changedBody = true;
            }
        }
        if (_changedBody)
        {
            if (!Is_BodyCustomizationChanged())
            {
                _currentAppearanceCost--;
                _changedBody = false;
            }
        }
        //Start the color coroutine
        if (!_setRaceModel._isCharacterCreationDisplay)
        {
            // _isCharacterCreationDisplay is set right after starting the coroutine, so each
            // preview model gets the delayed reset only once.
            StartCoroutine(Init_ResetParams());
            _setRaceModel._isCharacterCreationDisplay = true;
        }

        _setRaceModel.Apply_CharacterDisplay();

        //Körper
        _setRaceModel._armatureTransform.localScale = new Vector3(_bodySlider_width.value,
                                                                    _bodySlider_height.value,
                                                                    _bodySlider_width.value);
        // Width drives both x and z of the armature scale and height drives y; the chest mode is
        // handed to the model every frame.
        _setRaceModel._displayBoobs = _displayBoobs;


        // Head width scales only the head bone's x axis.
        _setRaceModel._headBoneTransform.localScale = new Vector3(_headSlider_headWidth.value, 1, 1);

        // These weights are read before this pass writes body blend shapes 0 and 1 below, so the
        // bones follow last frame's belly and bottom values. Each bone is enabled at a weight of
        // 45 or more.
        _setRaceModel._assDynamicBones[0].enabled = (_setRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45);
        _setRaceModel._assDynamicBones[1].enabled = (_setRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45);
        _setRaceModel._bellyDynamicBone[0].enabled = (_setRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45);

        // Robe skirt and arm cuff shapes track bottom width, belly and arm width. Helm and cape
        // are always hidden on the preview.
        _eD._robeSkirtMeshRender.SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);
        _eD._robeSkirtMeshRender.SetBlendShapeWeight(1, _bodySlider_bellySize.value);
        _eD._armCuffMeshRender.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._hideHelmVisual = true;
        _eD._hideCapeVisual = true;

        // Ranges are reapplied every frame from the race parameters. Unity's Slider clamps its
        // value when minValue or maxValue changes, so a value outside the race's range is pulled
        // to the nearest bound.
        CharacterParamsGroup _params = _scriptRace._raceDisplayParams;
        _hueSlider.minValue = _params._bodyHueRange.x;
        _brightnessSlider.minValue = _params._bodyBrightnessRange.x;
        _contrastSlider.minValue = _params._bodyContrastRange.x;
        _saturationSlider.minValue = _params._bodySaturationRange.x;

        _hueSlider.maxValue = _params._bodyHueRange.y;
        _brightnessSlider.maxValue = _params._bodyBrightnessRange.y;
        _contrastSlider.maxValue = _params._bodyContrastRange.y;
        _saturationSlider.maxValue = _params._bodySaturationRange.y;

        // Hair and misc sliders share the body color ranges instead of having ranges of their own.
        _hairHueSlider.minValue = _hueSlider.minValue;
        _hairHueSlider.maxValue = _hueSlider.maxValue;
        _hairBrightnessSlider.minValue = _brightnessSlider.minValue;
        _hairBrightnessSlider.maxValue = _brightnessSlider.maxValue;
        _hairContrastSlider.minValue = _contrastSlider.minValue;
        _hairContrastSlider.maxValue = _contrastSlider.maxValue;
        _hairSaturationSlider.minValue = _saturationSlider.minValue;
        _hairSaturationSlider.maxValue = _saturationSlider.maxValue;

        _miscHueSlider.minValue = _hueSlider.minValue;
        _miscHueSlider.maxValue = _hueSlider.maxValue;
        _miscBrightnessSlider.minValue = _brightnessSlider.minValue;
        _miscBrightnessSlider.maxValue = _brightnessSlider.maxValue;
        _miscContrastSlider.minValue = _contrastSlider.minValue;
        _miscContrastSlider.maxValue = _contrastSlider.maxValue;
        _miscSaturationSlider.minValue = _saturationSlider.minValue;
        _miscSaturationSlider.maxValue = _saturationSlider.maxValue;

        _headSlider_headWidth.minValue = _params._headWidthRange.x;
        _headSlider_headWidth.maxValue = _params._headWidthRange.y;

        _headSlider_muzzle.minValue = _params._headModRange.x;
        _headSlider_muzzle.maxValue = _params._headModRange.y;

        _voicePitchSlider.minValue = _params._pitchRange.x;
        _voicePitchSlider.maxValue = _params._pitchRange.y;

        _bodySlider_height.minValue = _params._heightRange.x;
        _bodySlider_height.maxValue = _params._heightRange.y;
        _bodySlider_width.minValue = _params._widthRange.x;
        _bodySlider_width.maxValue = _params._widthRange.y;

        // Only one of the two chest forms carries a weight at a time, and the other is zeroed on
        // both the base and armor meshes.
        if (_displayBoobs)
        {
            _setRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);

            _setRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, 0);

            // In breast mode the whole chest range comes from the boob range. In torso mode only
            // the minimum is set here, and the maximum is set in the proportion block below.
            _bodySlider_chestSize.minValue = _params._boobRange.x;
            _bodySlider_chestSize.maxValue = _params._boobRange.y;
            _chestIcon.sprite = _boobIcoSprite;

        }
        else
        {
            _setRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);

            _setRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, 0);

            _bodySlider_chestSize.minValue = _params._torsoRange.x;
            _chestIcon.sprite = _torsoIcoSprite;
        }
        _bodySlider_armWidth.minValue = _params._armRange.x;
        _bodySlider_armWidth.maxValue = _params._armRange.y;
        _bodySlider_bellySize.minValue = _params._bellyRange.x;
        _bodySlider_bottomWidth.minValue = _params._bottomRange.x;

        // With limit proportions on, belly and bottom width cap at 35 and 40 and breast size caps
        // at 40, while torso mode keeps the race maximum. With it off, every maximum comes from
        // the race. For example, a belly value of 50 drops to 35 once the setting is turned on.
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            _bodySlider_bellySize.maxValue = 35f;

            if (_displayBoobs)
            {
                _bodySlider_chestSize.maxValue = 40f;
            }
            else
            {
                _bodySlider_chestSize.maxValue = _params._torsoRange.y;
            }

            _bodySlider_bottomWidth.maxValue = 40f;
        }
        else
        {
            if (_displayBoobs)
            {
                _bodySlider_chestSize.maxValue = _params._boobRange.y;
            }
            else
            {
                _bodySlider_chestSize.maxValue = _params._torsoRange.y;
            }
            _bodySlider_bellySize.maxValue = _params._bellyRange.y;
            _bodySlider_bottomWidth.maxValue = _params._bottomRange.y;
        }

        // Muzzle weight drives face shape 1 and also shape 3 on the body, armor body and chest leg
        // meshes.
        _setRaceModel._faceMesh.SetBlendShapeWeight(1, _headSlider_muzzle.value);
        _setRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _setRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _setRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);
        _eD._chestPieceLegRender.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._chestPieceLegRender.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._chestPieceLegRender.SetBlendShapeWeight(3, _headSlider_muzzle.value);
        _setRaceModel._baseArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._armorArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);

        //Negative bottom width uses its own blend shape
        int _thinBottomIndex = 4;
        // Meshes with head blend weights hold the thin-bottom shape at index 5 instead of 4.
        if (_eD._hasHeadBlendWeights)
        {
            _thinBottomIndex = 5;
        }
        // With a bottom width of -20, the positive bottom shapes and skirt shape 0 are zeroed, and
        // the thin shape and skirt shape 2 are set to 20. Any non-negative value clears the thin
        // shapes and keeps the weights written above.
        if (_bodySlider_bottomWidth.value < 0f)
        {
            _setRaceModel._baseBodyMesh.SetBlendShapeWeight(1, 0);
            _eD._armorBodyMesh.SetBlendShapeWeight(1, 0);
            _eD._chestPieceLegRender.SetBlendShapeWeight(1, 0);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(0, 0);

            _setRaceModel._baseBodyMesh.SetBlendShapeWeight(_thinBottomIndex, -_bodySlider_bottomWidth.value);
            _eD._armorBodyMesh.SetBlendShapeWeight(_thinBottomIndex, -_bodySlider_bottomWidth.value);
            _eD._chestPieceLegRender.SetBlendShapeWeight(_thinBottomIndex, -_bodySlider_bottomWidth.value);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(2, -_bodySlider_bottomWidth.value);
        }
        else
        {
            _setRaceModel._baseBodyMesh.SetBlendShapeWeight(_thinBottomIndex, 0);
            _eD._armorBodyMesh.SetBlendShapeWeight(_thinBottomIndex, 0);
            _eD._chestPieceLegRender.SetBlendShapeWeight(_thinBottomIndex, 0);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(2, 0);
        }

        //Colors
        _setRaceModel._setSkinColorProfile._hue = _hueSlider.value;
        // Slider values become the model's color profiles. The change check near the top of this
        // method reads them on the next frame, so the cost trails slider edits by one frame.
        _setRaceModel._setSkinColorProfile._brightness = _brightnessSlider.value;
        _setRaceModel._setSkinColorProfile._contrast = _contrastSlider.value;
        _setRaceModel._setSkinColorProfile._saturation = _saturationSlider.value;

        _setRaceModel._setHairColorProfile._hue = _hairHueSlider.value;
        _setRaceModel._setHairColorProfile._brightness = _hairBrightnessSlider.value;
        _setRaceModel._setHairColorProfile._contrast = _hairContrastSlider.value;
        _setRaceModel._setHairColorProfile._saturation = _hairSaturationSlider.value;
        _setRaceModel._hairHueIsBodyHue = _hairIsBodyColorToggle.isOn;

        // While hair follows body color, the hair handles turn grey and the hair sliders stop
        // taking input. Their values are still copied into the hair profile above.
        if (!_setRaceModel._hairHueIsBodyHue)
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairBrightnessSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairContrastSlider.handleRect.GetComponent<Image>().color = Color.white;
            _hairSaturationSlider.handleRect.GetComponent<Image>().color = Color.white;
        }
        else
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairBrightnessSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairContrastSlider.handleRect.GetComponent<Image>().color = Color.grey;
            _hairSaturationSlider.handleRect.GetComponent<Image>().color = Color.grey;
        }

        _setRaceModel._setMiscColorProfile._hue = _miscHueSlider.value;
        _setRaceModel._setMiscColorProfile._brightness = _miscBrightnessSlider.value;
        _setRaceModel._setMiscColorProfile._contrast = _miscContrastSlider.value;
        _setRaceModel._setMiscColorProfile._saturation = _miscSaturationSlider.value;

        _hairHueSlider.interactable = !_setRaceModel._hairHueIsBodyHue;
        _hairBrightnessSlider.interactable = !_setRaceModel._hairHueIsBodyHue;
        _hairContrastSlider.interactable = !_setRaceModel._hairHueIsBodyHue;
        _hairSaturationSlider.interactable = !_setRaceModel._hairHueIsBodyHue;

        // The clothes-off toggle hides chest and leggings on the preview model only.
        _clothesOff = _clothesOffToggle.isOn;
        _eD._hideChestVisual = _clothesOff;
        _eD._hideLeggingsVisual = _clothesOff;
    }
    /// <summary>
    /// Refuses when stones are short. Otherwise it removes exactly _currentAppearanceCost stones
    /// across stacks and builds a profile from the sliders and model indices. It lets the race
    /// check that profile, saves the checked version, sends it as a struct and ends the dialog. Dye
    /// and hide settings carry over from the current appearance struct.
    /// </summary>
    public void Send_NewCharacterAppearance()
    {
        if (_illusionStoneCount < _currentAppearanceCost)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not Enough Illusion Stones");
            return;
        }
        PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();
        int _remStones = 0;

        // Take a cost of 3 with stone stacks of 2 and 5. The first stack is smaller than the 3
        // still owed, so all 2 are removed, _remStones becomes 2, and i is stepped back so the
        // next pass reads the same index. A 5-stack there covers the remaining 1, which is
        // removed, and the loop ends. Other items are skipped.
        for (int i = 0; i < _pInv._heldItems.Count; i++)
        {
            if (_pInv._heldItems[i]._itemName != "Illusion Stone")
            {
                continue;
            }
            if (_remStones == _currentAppearanceCost)
            {
                break;
            }
            if (_pInv._heldItems[i]._quantity >= _currentAppearanceCost - _remStones)
            {
                _pInv.Remove_Item(_pInv._heldItems[i], _currentAppearanceCost - _remStones);
                break;
            }
            if (_remStones < _currentAppearanceCost)
            {
                _remStones += _pInv._heldItems[i]._quantity;
                if (_remStones > _currentAppearanceCost)
                {
                    _remStones = _currentAppearanceCost;
                }
                _pInv.Remove_Item(_pInv._heldItems[i], _pInv._heldItems[i]._quantity);
                i--;
            }
        }

        // The chest slider value is stored twice, as both boob weight and torso weight in the
        // profile, whichever mode is active.
        float _bodyArmW = _bodySlider_armWidth.value, _bodyBellySize = _bodySlider_bellySize.value,
                _bodyChestSize = _bodySlider_chestSize.value, _headBottomWidth = _bodySlider_bottomWidth.value,
                _headHeadWidth = _headSlider_headWidth.value, _bodyHeightW = _bodySlider_height.value,
                _muzzleWeight = _headSlider_muzzle.value, _boobWeight = _bodySlider_chestSize.value,
                _bodyWidthW = _bodySlider_width.value;

        // Color profiles are built from the model's values, which the apply pass copied from the
        // sliders.
        ColorAdjustShader_Profile _colorProfile = new ColorAdjustShader_Profile
        {
            _hue = _setRaceModel._setSkinColorProfile._hue,
            _brightness = _setRaceModel._setSkinColorProfile._brightness,
            _contrast = _setRaceModel._setSkinColorProfile._contrast,
            _saturation = _setRaceModel._setSkinColorProfile._saturation
        };
        ColorAdjustShader_Profile _hairColorProfile = new ColorAdjustShader_Profile
        {
            _hue = _setRaceModel._setHairColorProfile._hue,
            _brightness = _setRaceModel._setHairColorProfile._brightness,
            _contrast = _setRaceModel._setHairColorProfile._contrast,
            _saturation = _setRaceModel._setHairColorProfile._saturation
        };
        ColorAdjustShader_Profile _miscColorProfile = new ColorAdjustShader_Profile
        {
            _hue = _setRaceModel._setMiscColorProfile._hue,
            _brightness = _setRaceModel._setMiscColorProfile._brightness,
            _contrast = _setRaceModel._setMiscColorProfile._contrast,
            _saturation = _setRaceModel._setMiscColorProfile._saturation
        };


        PlayerAppearance_Profile _pAppProfile = new PlayerAppearance_Profile
        {
            _setRaceTag = _scriptRace._raceName,
            _armWeight = _bodyArmW,
            _bellyWeight = _bodyBellySize,
            _boobWeight = _bodyChestSize,
            _bottomWeight = _headBottomWidth,
            _capeDyeIndex = _pVisual._playerAppearanceStruct._capeDyeIndex,
            _chestDyeIndex = _pVisual._playerAppearanceStruct._chestDyeIndex,
            _displayBoobs = _displayBoobs,
            _hairColorProfile = _hairColorProfile,
            _hairIsBodyColor = _setRaceModel._hairHueIsBodyHue,
            _headWidth = _headHeadWidth,
            _heightWeight = _bodyHeightW,
            _helmDyeIndex = _pVisual._playerAppearanceStruct._helmDyeIndex,
            _hideCape = _pVisual._playerAppearanceStruct._hideCape,
            _hideChest = _pVisual._playerAppearanceStruct._hideChest,
            _hideHelm = _pVisual._playerAppearanceStruct._hideHelm,
            _hideLeggings = _pVisual._playerAppearanceStruct._hideLeggings,
            _legsDyeIndex = _pVisual._playerAppearanceStruct._legsDyeIndex,
            _miscColorProfile = _miscColorProfile,
            _muzzleWeight = _muzzleWeight,
            _setEar = _setRaceModel.SetEarIndex,
            _setEye = _setRaceModel.SetEyeIndex,
            _setHairStyle = _setRaceModel.SetHairIndex,
            _setMisc = _setRaceModel.SetMiscIndex,
            _setMouth = _setRaceModel.SetMouthIndex,
            _setSkinColorProfile = _colorProfile,
            _setTail = _setRaceModel.SetTailIndex,
            _setTexture = _setRaceModel.SetTextureIndex,
            _torsoWeight = _boobWeight,
            _voicePitch = _voicePitchSlider.value,
            _widthWeight = _bodyWidthW
        };

        // Both the saved profile and the sent struct come from the checked profile, not the raw
        // one. Whatever Init_ParamsCheck changes is what gets saved and sent.
        PlayerAppearance_Profile _checkedProfile = _scriptRace.Init_ParamsCheck(_pAppProfile);
        PlayerAppearanceStruct _cmdStruct = new PlayerAppearanceStruct
        {
            _setRaceTag = _checkedProfile._setRaceTag,
            _textureID = _checkedProfile._setTexture,
            _bodyColorHue = _checkedProfile._setSkinColorProfile._hue,
            _bodyColorBrightness = _checkedProfile._setSkinColorProfile._brightness,
            _bodyColorContrast = _checkedProfile._setSkinColorProfile._contrast,
            _bodyColorSaturation = _checkedProfile._setSkinColorProfile._saturation,
            _hairStyleHue = _checkedProfile._hairColorProfile._hue,
            _hairStyleBrightness = _checkedProfile._hairColorProfile._brightness,
            _hairStyleContrast = _checkedProfile._hairColorProfile._contrast,
            _hairStyleSaturation = _checkedProfile._hairColorProfile._saturation,
            _hairIsBodyColor = _checkedProfile._hairIsBodyColor,
            _miscHue = _checkedProfile._miscColorProfile._hue,
            _miscBrightness = _checkedProfile._miscColorProfile._brightness,
            _miscContrast = _checkedProfile._miscColorProfile._contrast,
            _miscSaturation = _checkedProfile._miscColorProfile._saturation,
            _helmDyeIndex = _checkedProfile._helmDyeIndex,
            _chestDyeIndex = _checkedProfile._chestDyeIndex,
            _capeDyeIndex = _checkedProfile._capeDyeIndex,
            _legsDyeIndex = _checkedProfile._legsDyeIndex,
            _headWidth = _checkedProfile._headWidth,
            _muzzleWeight = _checkedProfile._muzzleWeight,
            _hairStyleID = _checkedProfile._setHairStyle,
            _miscID = _checkedProfile._setMisc,
            _mouthID = _checkedProfile._setMouth,
            _earID = _checkedProfile._setEar,
            _eyeID = _checkedProfile._setEye,
            _voicePitch = _checkedProfile._voicePitch,
            _heightWeight = _checkedProfile._heightWeight,
            _widthWeight = _checkedProfile._widthWeight,
            _torsoWeight = _checkedProfile._torsoWeight,
            _displayBoobs = _checkedProfile._displayBoobs,
            _boobWeight = _checkedProfile._boobWeight,
            _armWeight = _checkedProfile._armWeight,
            _bellyWeight = _checkedProfile._bellyWeight,
            _bottomWeight = _checkedProfile._bottomWeight,
            _tailID = _checkedProfile._setTail,
            _hideHelm = _checkedProfile._hideHelm,
            _hideCape = _checkedProfile._hideCape,
            _hideChest = _checkedProfile._hideChest,
            _hideLeggings = _checkedProfile._hideLeggings
        };

        // The profile is saved before the network command. Ending the dialog closes the window on
        // the next Update.
        ProfileDataManager._current._characterFile._appearanceProfile = _checkedProfile;
        ProfileDataManager._current.Save_ProfileData();

        _pVisual.Cmd_SendNew_PlayerAppearanceStruct(_cmdStruct);
        DialogManager._current.End_Dialog();
    }

    /// <summary>
    /// Compares field by field with exact float equality and returns at the first difference, in
    /// the order skin, hair, hair link, misc and texture index. Values restored from the profile
    /// match exactly, and any slider movement off them counts as a change.
    /// </summary>
    bool Is_ColorChanged()
    {
        PlayerAppearance_Profile _pAppProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        if (_setRaceModel._setSkinColorProfile._hue != _pAppProfile._setSkinColorProfile._hue)
        {
            return true;
        }
        else if (_setRaceModel._setSkinColorProfile._brightness != _pAppProfile._setSkinColorProfile._brightness)
        {
            return true;
        }
        else if (_setRaceModel._setSkinColorProfile._contrast != _pAppProfile._setSkinColorProfile._contrast)
        {
            return true;
        }
        else if (_setRaceModel._setSkinColorProfile._saturation != _pAppProfile._setSkinColorProfile._saturation)
        {
            return true;
        }

        if (_setRaceModel._setHairColorProfile._hue != _pAppProfile._hairColorProfile._hue)
        {
            return true;
        }
        else if (_setRaceModel._setHairColorProfile._brightness != _pAppProfile._hairColorProfile._brightness)
        {
            return true;
        }
        else if (_setRaceModel._setHairColorProfile._contrast != _pAppProfile._hairColorProfile._contrast)
        {
            return true;
        }
        else if (_setRaceModel._setHairColorProfile._saturation != _pAppProfile._hairColorProfile._saturation)
        {
            return true;
        }

        if (_setRaceModel._hairHueIsBodyHue != _pAppProfile._hairIsBodyColor)
        {
            return true;
        }

        if (_setRaceModel._setMiscColorProfile._hue != _pAppProfile._miscColorProfile._hue)
        {
            return true;
        }
        else if (_setRaceModel._setMiscColorProfile._brightness != _pAppProfile._miscColorProfile._brightness)
        {
            return true;
        }
        else if (_setRaceModel._setMiscColorProfile._contrast != _pAppProfile._miscColorProfile._contrast)
        {
            return true;
        }
        else if (_setRaceModel._setMiscColorProfile._saturation != _pAppProfile._miscColorProfile._saturation)
        {
            return true;
        }
        if (_setRaceModel.SetTextureIndex != _pAppProfile._setTexture)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Head width, muzzle and voice pitch are read from the sliders, while feature indices are read
    /// from the preview model.
    /// </summary>
    bool Is_HeadCustomizationChanged()
    {
        PlayerAppearance_Profile _pAppProfile = ProfileDataManager._current._characterFile._appearanceProfile;

        if (_headSlider_headWidth.value != _pAppProfile._headWidth)
        {
            return true;
        }
        if (_headSlider_muzzle.value != _pAppProfile._muzzleWeight)
        {
            return true;
        }
        if (_setRaceModel.SetHairIndex != _pAppProfile._setHairStyle)
        {
            return true;
        }
        if (_setRaceModel.SetEarIndex != _pAppProfile._setEar)
        {
            return true;
        }
        if (_setRaceModel.SetEyeIndex != _pAppProfile._setEye)
        {
            return true;
        }
        if (_setRaceModel.SetMouthIndex != _pAppProfile._setMouth)
        {
            return true;
        }
        if (_setRaceModel.SetMiscIndex != _pAppProfile._setMisc)
        {
            return true;
        }
        if (_voicePitchSlider.value != _pAppProfile._voicePitch)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Height, width, arm and chest mode are compared with the saved profile, while belly, bottom
    /// and chest size are compared with the live player race model. Chest size is checked against
    /// the breast or torso weight according to the saved chest mode, so a mode switch alone already
    /// counts through the _displayBoobs check.
    /// </summary>
    bool Is_BodyCustomizationChanged()
    {
        PlayerAppearance_Profile _pAppProfile = ProfileDataManager._current._characterFile._appearanceProfile;
        PlayerRaceModel _mainRaceModel = Player._mainPlayer.GetComponentInChildren<PlayerRaceModel>();

        if (_bodySlider_height.value != _pAppProfile._heightWeight)
        {
            return true;
        }
        if (_bodySlider_width.value != _pAppProfile._widthWeight)
        {
            return true;
        }
        if (_bodySlider_armWidth.value != _pAppProfile._armWeight)
        {
            return true;
        }
        if (_bodySlider_bellySize.value != _mainRaceModel._bellyWeight)
        {
            return true;
        }
        if (_bodySlider_bottomWidth.value != _mainRaceModel._bottomWeight)
        {
            return true;
        }
        if (_displayBoobs != _pAppProfile._displayBoobs)
        {
            return true;
        }
        if (_pAppProfile._displayBoobs)
        {
            if (_bodySlider_chestSize.value != _mainRaceModel._boobWeight)
            {
                return true;
            }
        }
        else
        {
            if (_bodySlider_chestSize.value != _mainRaceModel._torsoWeight)
            {
                return true;
            }
        }
        if (_setRaceModel.SetTailIndex != _pAppProfile._setTail)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Sums the quantities of every inventory entry named exactly "Illusion Stone" and returns 0
    /// when none are held. It is called every frame while the window is open.
    /// </summary>
    int Count_IllusionStones()
    {
        int _stoneCount = 0;
        PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();
        for (int i = 0; i < _pInv._heldItems.Count; i++)
        {
            if (_pInv._heldItems[i]._itemName == "Illusion Stone")
            {
                _stoneCount += _pInv._heldItems[i]._quantity;
            }
        }
        return _stoneCount;
    }
}
