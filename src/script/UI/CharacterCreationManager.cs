/*
 * Runs the character creation screen as a per-frame loop. While the main menu is in its
 * CharacterCreation state, Update refreshes the race panel and tab panels, writes every slider
 * value onto the active race preview model, keeps slider ranges inside the race's limits, and
 * steps any running stat roll. Button and slider callbacks only change slider values, index fields
 * or model indices, and the next frame's recalculation makes those changes visible.
 * Create_Character then copies sliders, model indices, attributes and the chosen gear into
 * ProfileDataManager's character file, saves it and switches the menu back to character select.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Drives the character creation screen: race selection, live appearance
/// customization through sliders, starting equipment and dye choice,
/// attribute point allocation (manual or rolled), and writing the finished
/// character into the active profile before returning to the menu.
/// </summary>

public class CharacterCreationManager : MonoBehaviour
{
    /// =======================================================================
    /// == EXTERNAL SYSTEM COMPONENTS ========================================
    /// ======================================================================

    public CharacterSelectManager _charSelectManager;    // Camera placement for the creation preview
    
    /// =======================================================================
    /// == CHARACTER CREATION SYSTEM CORE ====================================
    /// ======================================================================

    [Header("Character Creation Manager")]
    public ScriptablePlayerRace[] _scriptablePlayerRaces = new ScriptablePlayerRace[5];         // ScriptablePlayerRace Data Access
    /// <summary>
    /// Indexed by the same race index as _scriptablePlayerRaces. SelectRace activates only the
    /// entry at _currentRaceSelected and hides the others.
    /// </summary>
    public PlayerRaceModel[] _raceDisplayModels = new PlayerRaceModel[5];         // Preview model for each race
    /// <summary>
    /// Assigned by SelectRace and again at the start of every Handle_CharacterCreationDisplay from
    /// _currentRaceSelected, so after one frame in the creation state it always matches the
    /// selected race. Methods that run before then find it null.
    /// </summary>
    private PlayerRaceModel _currentRaceModel = null;                             // Currently active race model requiring customization
    /// <summary>
    /// Looked up from the active model together with _currentRaceModel, both in SelectRace and in
    /// every frame's recalculation.
    /// </summary>
    private RaceModelEquipDisplay _eD = null;                                     // Equipment display and dye indices of the active model
    /// <summary>
    /// Set only in SelectRace, never in the per-frame refresh, so the slider hold/release animation
    /// callbacks use the animator of the race last picked through SelectRace.
    /// </summary>
    private Animator _raceModelAnim = null;                                       // Animation component for character interaction responses
    
    [Space]
    public ParticleSystem _characterRefreshEffect = null;                        // Visual feedback for character model refresh and switching
    public AudioSource _characterRefreshSound = null;                            // Audio feedback for refresh operations and transitions

    /// <summary>
    /// Create_Character stores its text as the character's nickname. It must contain a
    /// non-whitespace character before the create button is enabled.
    /// </summary>
    [SerializeField] private InputField _characterNameInputField = null;         // Character name input field
    /// <summary>
    /// Handle_InterfaceParameters recomputes its interactable state every frame. Awake wires its
    /// click to Create_Character.
    /// </summary>
    [SerializeField] private Button _createCharacterButton = null;               // Primary button to finalize and create character        
    
    /// =======================================================================
    /// == RACE SELECTION SYSTEM =============================================
    /// ======================================================================

    [Header("Race Selection Tab")]
    [SerializeField] private int _currentRaceSelected = 0;                       // Currently selected race index for character creation
    /// <summary>
    /// Receives the selected race's emblem sprite every frame in UI_LiveColorChange.
    /// </summary>
    [SerializeField] private Image _raceEmblemIcon = null;                       // Large race emblem icon display
    /// <summary>
    /// All icons are tinted grey every frame, and only the selected race's icon is then set back to
    /// white.
    /// </summary>
    [SerializeField] private Image[] _raceIcons= new Image[5];                   // Individual race selection buttons
    [Space]
    [SerializeField] private Text _raceDescriptionHeader = null;                 // Race name and title display
    /// <summary>
    /// Filled with the race description, or with an empty string when the race has none.
    /// </summary>
    [SerializeField] private Text _raceDescriptorField = null;                   // Lore and personality description text
    [Space]
    [SerializeField] private Image _raceInitialSkillIcon = null;                 // Racial skill icon display
    /// <summary>
    /// Both skill texts come from the race's first racial skill entry.
    /// </summary>
    [SerializeField] private Text _raceInitialSkillTag = null;                   // Racial skill name display
    [SerializeField] private Text _raceInitialSkillDescriptor = null;            // Racial skill effect description

    /// =======================================================================
    /// == CUSTOMIZATION TAB SYSTEM ==========================================
    /// ======================================================================
    
    [Header("Customization Tabs")]
    [SerializeField] private MenuElement[] _customizationTabs = new MenuElement[4]; // Customization tab panels
    /// <summary>
    /// Selects which entry of _customizationTabs is shown. Value 1 also moves the camera toward
    /// _cameraHeadPosition, and value 3 is the tab that shows weapons on the preview.
    /// </summary>
    [SerializeField] private int _currentCustomizationTab = 0;                      // Currently active customization tab index
    
    /// =======================================================================
    /// == EQUIPMENT DYE SYSTEM ==============================================
    /// ======================================================================
    
    private ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];
    /// <summary>
    /// _armorDyes starts empty and is replaced by GameManager's dye list inside Apply_ArmorDyeValue
    /// before each index change. The setter below wraps against that list's length.
    /// </summary>
    private int _setArmorDyeIndex = 0;

    /// <summary>
    /// Wraps a value past either end to the opposite end instead of clamping it. Any negative value
    /// becomes the last index and any value at or past the length becomes 0. For example, with 4
    /// dyes, -1 gives 3, 4 gives 0, and 6 also gives 0, not 2. With an empty list, a negative value
    /// ends as -1.
    /// </summary>
    public int SetArmorDyeIndex
    {
        get => _setArmorDyeIndex;
        set
        {
            if (value < 0)
            {
                value = _armorDyes.Length - 1;
            }

            if (value >= _armorDyes.Length)
            {
                value = 0;
            }
            
            _setArmorDyeIndex = value;
        }
    }
    
    /// =======================================================================
    /// == EQUIPMENT DATA ARRAYS =============================================
    /// ======================================================================
    
    private int _setWeaponIndex = 0;
    private int _setChestpieceIndex = 0;
    private int _setLeggingsIndex = 0;

    /// <summary>
    /// Same wrap rule as SetArmorDyeIndex, measured against the current race's _startingWeapons
    /// length. That length is read on every set, so _currentRaceModel must already be assigned.
    /// </summary>
    public int SetWeaponIndex
    {
        get => _setWeaponIndex;
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingWeapons.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingWeapons.Length)
            {
                value = 0;
            }
            
            _setWeaponIndex = value;
        }
    }
    
    /// <summary>
    /// Wraps against the current race's _startingChestpieces length. For example, with 3 entries,
    /// -1 becomes 2 and 3 becomes 0.
    /// </summary>
    public int SetChestpieceIndex
    {
        get => _setChestpieceIndex;
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length)
            {
                value = 0;
            }
            
            _setChestpieceIndex = value;
        }
    }

    /// <summary>
    /// Wraps against the current race's _startingLeggings length, using the same rule as the other
    /// equipment setters.
    /// </summary>
    public int SetLeggingsIndex
    {
        get => _setLeggingsIndex;
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingLeggings.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingLeggings.Length)
            {
                value = 0;
            }
            
            _setLeggingsIndex = value;
        }
    }

    /// =======================================================================
    /// == COLOR CUSTOMIZATION UI ============================================
    /// ======================================================================
    
    [Header("Color Customization")]
    [SerializeField] private Image _bodyHueSliderImage = null;                  // Body hue gradient slider sprite
    [SerializeField] private Image _hairHueSliderImage = null;                  // Hair hue gradient slider sprite
    /// <summary>
    /// Set every frame to the race's _miscName, just like _miscTag on the head tab.
    /// </summary>
    [SerializeField] private Text _colorMiscTag = null;                         // Misc color slider tag
    /// <summary>
    /// The four body color slider ranges come each frame from the race's display params. The hair
    /// and misc sliders then copy these ranges in UI_BodyDisplayRestrictions.
    /// </summary>
    [SerializeField] private Slider _hueSlider = null;                          // Base body hue adjustment slider
    [SerializeField] private Slider _brightnessSlider = null;                   // Base body brightness adjustment slider
    [SerializeField] private Slider _contrastSlider = null;                     // Base body contrast adjustment slider
    [SerializeField] private Slider _saturationSlider = null;                   // Base body saturation adjustment slider
    [Space]
    [SerializeField] private Toggle _hairIsBodyColorToggle = null;              // Link hair colors directly to body colors
    /// <summary>
    /// Hair slider values are still saved and copied to the model's hair color profile even while
    /// the link toggle is on.
    /// </summary>
    [SerializeField] private Slider _hairHueSlider = null;                      // Hair hue adjustment slider
    [SerializeField] private Slider _hairBrightnessSlider = null;               // Hair brightness adjustment slider
    [SerializeField] private Slider _hairContrastSlider = null;                 // Hair contrast adjustment slider
    [SerializeField] private Slider _hairSaturationSlider = null;               // Hair saturation adjustment slider
    /// <summary>
    /// Misc sliders share the body color slider ranges. The race flag _defaultMiscColorValues makes
    /// randomizing set them to fixed values instead.
    /// </summary>
    [SerializeField] private Slider _miscHueSlider = null;                      // Accessories hue adjustment slider
    [SerializeField] private Slider _miscBrightnessSlider = null;               // Accessories brightness adjustment slider
    [SerializeField] private Slider _miscContrastSlider = null;                 // Accessories contrast adjustment slider
    [SerializeField] private Slider _miscSaturationSlider = null;               // Accessories saturation adjustment slider
    
    /// =======================================================================
    /// == BODY CUSTOMIZATION UI =============================================
    /// ======================================================================
    
    [Header("Body Customization")]
    [SerializeField] private Slider _bodySlider_height = null;                  // Character height scaling slider with race-specific ranges
    [SerializeField] private Slider _bodySlider_width = null;                   // Character width scaling slider with race-specific ranges
    /// <summary>
    /// Written each frame as blend shape 0 of both the base arm mesh and the armor arm mesh.
    /// </summary>
    [SerializeField] private Slider _bodySlider_armWidth = null;                // Arm width blend shape slider with race-specific ranges
    /// <summary>
    /// Drives either the boob mesh shape or torso shape 2 of the body meshes, depending on the
    /// model's _displayBoobs flag. Its range is reset to match that mode every frame.
    /// </summary>
    [SerializeField] private Slider _bodySlider_chestSize = null;               // Chest size slider controlling boobs mesh or torso blend shape
    [SerializeField] private Slider _bodySlider_bellySize = null;               // Belly blend shape slider with race-specific constraints
    /// <summary>
    /// Values below zero drive a separate blend key, and zero and above drive key 1. See the branch
    /// in Handle_CharacterCreationDisplay.
    /// </summary>
    [SerializeField] private Slider _bodySlider_bottomWidth = null;             // Bottom/hip blend shape slider with race-specific ranges
    /// <summary>
    /// UI_BodyDisplayRestrictions switches this icon between the two sprites below to match the
    /// chest mode.
    /// </summary>
    [SerializeField] private Image _chestIcon = null;                            // Chest slider icon reference
    [SerializeField] private Sprite _boobIcoSprite = null;                       // Icon sprite for boob size customization
    [SerializeField] private Sprite _torsoIcoSprite = null;                      // Icon sprite for torso size customization
    
    /// =======================================================================
    /// == HEAD CUSTOMIZATION UI =============================================
    /// ======================================================================
    
    [Header("Head Customization")]
    [SerializeField] private GameObject _earSelectorObj = null;                  // Race check - disable on _disableEarSelector
    [SerializeField] private GameObject _mouthSelectorObj = null;                // Race check - disable on _disableMouthSelector
    [SerializeField] private Text _miscTag = null;                               // Misc selector tag
    [SerializeField] private Slider _headSlider_headWidth = null;               // Head width horizontal scaling slider with race-specific ranges
    [SerializeField] private Slider _headSlider_muzzle = null;                  // Muzzle weight blend shape slider with race-specific constraints
    /// <summary>
    /// The camera's local position target while tab 1 is open. On other tabs the camera eases back
    /// to CharacterSelectManager's default position.
    /// </summary>
    [SerializeField] private Vector3 _cameraHeadPosition = Vector3.zero;
    
    /// =======================================================================
    /// == AUDIO & FINALIZATION UI ===========================================
    /// ======================================================================
    
    [Header("Audio")]
    [SerializeField] private Slider _voicePitchSlider = null;                    // Voice pitch adjustment slider with race-specific ranges
    /// <summary>
    /// Plays one random chat clip from the current race when the voice slider is released.
    /// </summary>
    [SerializeField] private AudioSource _aSrcCharacterVoice = null;            // Voice playback for testing and preview

    /// =======================================================================
    /// == TRAIT CUSTOMIZATION UI ============================================
    /// ======================================================================    
    
    [Header("Trait Customization")]
    [SerializeField] private Text _unspentPointsCounter = null;                  // Remaining attribute points display
    /// <summary>
    /// The four counters show _attributeBaseValues entries 0 to 3 in order: strength, mind,
    /// dexterity, vitality.
    /// </summary>
    [SerializeField] private Text _strengthCounter = null;                       // Strength attribute point counter
    [SerializeField] private Text _mindCounter = null;                           // Mind attribute point counter
    [SerializeField] private Text _dexterityCounter = null;                      // Dexterity attribute point counter
    [SerializeField] private Text _vitalityCounter = null;                       // Vitality attribute point counter
    /// <summary>
    /// Must have at least as many entries as _attributeBaseValues, because entry i is paired with
    /// attribute i each frame.
    /// </summary>
    [SerializeField] private Button[] _addPointButtons = null;                   // Per-attribute add point buttons
    [SerializeField] private Button[] _subtractPointButtons = null;              // Per-attribute subtract point buttons
    
    /// <summary>
    /// Awake wires this button to Reset_AttributePoints, which refills the pool and sets every
    /// attribute back to 1.
    /// </summary>
    [SerializeField] private Button _statResetPointButton = null;                // Reset and reclaim all allocated attribute points
    /// <summary>
    /// Disabled for as long as a roll is running.
    /// </summary>
    [SerializeField] private Button _statRollButton = null;                      // Random stat allocation button
    
    /// <summary>
    /// Read every frame. While on, the chest and leg displays are removed. Apply_ArmorDyeValue
    /// turns it off so a dye change is always visible.
    /// </summary>
    [SerializeField] private Toggle _clothesOffToggle = null;
    
    /// == ATTRIBUTE CUSTOMIZATION ==
    
    private bool _isRollingStats = false;         // Currently rolling random stat values across all attributes
    /// <summary>
    /// Mirrors _clothesOffToggle each frame. It is not read anywhere else.
    /// </summary>
    private bool _clothesOff = false;
    /// <summary>
    /// Refilled to twice the per-level attribute points on every reset. The create button needs it
    /// at 0 or below, so every point must be placed first.
    /// </summary>
    private int _availableAttributePoints = 0;   // Active character creation point pool for attribute allocation
    /// <summary>
    /// Four attribute values in counter order. Each is reset to 1, and the subtract buttons stop
    /// there. UpdateSaveFile_AttributeSettings reads it by stat attribute position.
    /// </summary>
    private readonly int[] _attributeBaseValues = new int[4];           // Current stat values during character creation allocation process

    /// =======================================================================
    /// == TEMPLATE & PRESET SYSTEM ==========================================
    /// ======================================================================
    
    private int _currentTemplateIndex = 0;       // Current template index for sequential template application cycling
    /// <summary>
    /// Recomputed from the race's template count on every ApplyRaceTemplate call.
    /// </summary>
    private int _maxTemplateIndex = 0;           // Maximum template index determined by race-specific template array length
    
    /// =======================================================================
    /// == PERFORMANCE OPTIMIZATION CONSTANTS ================================
    /// ======================================================================
    
    // == Shader Property Integer Identifiers ==
    
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    
    /// =======================================================================
    /// == LIFECYCLE & INITIALIZATION ========================================
    /// ======================================================================
    
    private void Awake()
    {
        // == Event Listener Registration
        _statResetPointButton.onClick.AddListener(Reset_AttributePoints);
        _statRollButton.onClick.AddListener(Roll_AttributePoints);
        _createCharacterButton.onClick.AddListener(Create_Character);
    }
    
    // ========================================================================
    // == UPDATE COORDINATION =================================================
    // ========================================================================
    
    private void Update()
    {
        // Outside the CharacterCreation menu state, none of the per-frame work below runs,
        // including slider ranges, model updates and stat rolling.
        if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
        {
            return;
        }
        
        // The order matters. The interface pass switches panels and race texts, the display pass
        // reassigns _currentRaceModel and _eD and writes the model, and the attribute pass runs
        // last so counters show this frame's rolled values.
        Handle_InterfaceParameters();           // Interface Parameter Conditions
        Handle_CharacterCreationDisplay();     // Live Character Model Recalculations
        Handle_AttributeSetParams();           // Attribute Points Available Check
    }
    
    /// =======================================================================
    /// == INTERFACE MANAGEMENT ==============================================
    /// ======================================================================
    
    // ========================================================================
    // == INTERFACE PARAMETER CONTROL =========================================
    // ========================================================================
    
    private void Handle_InterfaceParameters()
    {
        // Example: a name of only spaces, a running roll, or a single unspent point each keep the
        // create button disabled.
        _createCharacterButton.interactable = !string.IsNullOrWhiteSpace(_characterNameInputField.text) 
                                             && !_isRollingStats 
                                             && _availableAttributePoints <= 0;
        
        // Every tab panel is disabled before the current one is enabled, so exactly one stays
        // visible. _currentCustomizationTab must be a valid index into _customizationTabs.
        foreach (MenuElement menuElement in _customizationTabs)
        {
            menuElement.isEnabled = false;
        }
        
        _customizationTabs[_currentCustomizationTab].isEnabled = true;

        // == Camera Head Lerp
        if (_currentCustomizationTab == 1)
        {
            // Lerp by 8.5 × deltaTime covers a fixed share of the remaining distance each frame,
            // about 14% at 60 fps (8.5 / 60). The camera therefore eases in and slows as it nears
            // the target.
            _charSelectManager._mainCamTransform.localPosition =
                Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition, _cameraHeadPosition,
                             8.5f * Time.deltaTime);
        }
        else
        {
            _charSelectManager._mainCamTransform.localPosition =
                Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition,
                             _charSelectManager._defaultCameraPosition, 8.5f * Time.deltaTime);
        }
        
        // Refreshes the race panel every frame, so the texts follow _currentRaceSelected whether
        // or not SelectRace was used.
        UI_LiveColorChange();
    }
    
    private void Handle_AttributeSetParams()
    {
        for (int i = 0; i < _attributeBaseValues.Length; i++)
        {
            // Subtracting is allowed only while an attribute is above 1, which is the floor that
            // Subtract_PointToAttribute itself does not check. Adding is allowed while any point
            // is left.
            _subtractPointButtons[i].interactable = _attributeBaseValues[i] > 1;
            _addPointButtons[i].interactable = _availableAttributePoints > 0;
        }
        
        // While rolling, each frame walks the four attributes, and each gets one point on a 0-or-1
        // roll (the int Random.Range excludes 2). The pool is therefore spent over several frames.
        // For example, a pool of 10 drops by about 2 per frame and empties in roughly five frames.
        if (_isRollingStats)
        {
            for (int i = 0; i < _attributeBaseValues.Length; i++)
            {
                if (_availableAttributePoints <= 0)
                {
                    break;
                }

                int roll = Random.Range(0, 2);
                if (roll == 0)
                {
                    continue;
                }

                _attributeBaseValues[i]++;
                _availableAttributePoints--;
            }

            // Once the pool is empty, the roll ends 0.35 s later. The IsInvoking check stops a new
            // Stop_StatRoll from being queued on each frame of that delay.
            if (_availableAttributePoints <= 0 && !IsInvoking("Stop_StatRoll"))
            {
                Invoke("Stop_StatRoll", 0.35f);
            }
        }

        _unspentPointsCounter.text = $"Unspent Points: {_availableAttributePoints}";
        
        // == Scrolling Attribute Counter Effect
        _strengthCounter.rectTransform.localScale = Vector2.Lerp(_strengthCounter.rectTransform.localScale, Vector2.one, 10.5f * Time.deltaTime);
        _mindCounter.rectTransform.localScale = Vector2.Lerp(_mindCounter.rectTransform.localScale, Vector2.one, 8.5f * Time.deltaTime);
        _dexterityCounter.rectTransform.localScale = Vector2.Lerp(_dexterityCounter.rectTransform.localScale, Vector2.one, 6.5f * Time.deltaTime);
        _vitalityCounter.rectTransform.localScale = Vector2.Lerp(_vitalityCounter.rectTransform.localScale, Vector2.one, 5.5f * Time.deltaTime);

        // Attribute text is rewritten every frame, so any change to _attributeBaseValues shows on
        // the next frame.
        _strengthCounter.text = $"{_attributeBaseValues[0]}";
        _mindCounter.text = $"{_attributeBaseValues[1]}";
        _dexterityCounter.text = $"{_attributeBaseValues[2]}";
        _vitalityCounter.text = $"{_attributeBaseValues[3]}";
        
        // Roll button is disabled until Stop_StatRoll clears the flag.
        _statRollButton.interactable = !_isRollingStats;
    }
    
    /// =======================================================================
    /// == ATTRIBUTE SYSTEM ==================================================
    /// ======================================================================
    
    public void Add_PointToAttribute(int _index)
    {
        // Spends one pool point on attribute _index, which must be 0 to 3. There is no
        // per-attribute cap, so the whole pool can go into one attribute.
        if (_availableAttributePoints <= 0)
        {
            return;
        }
        _attributeBaseValues[_index]++;
        _availableAttributePoints--;
    }

    public void Subtract_PointToAttribute(int _index)
    {
        // Leaves everything unchanged only when the pool is above twice the per-level points.
        // Otherwise it moves one point back into the pool. The floor of 1 per attribute comes from
        // the subtract buttons being disabled in Handle_AttributeSetParams.
        if (_availableAttributePoints > GameManager._current._statLogics._attributePointsEachLevel * 2)
        {
            return;
        }
        _attributeBaseValues[_index]--;
        _availableAttributePoints++;
    }

    public void Roll_AttributePoints()
    {
        // A second roll request while one is running is ignored. Otherwise the reset refills the
        // pool and sets every attribute to 1, and Handle_AttributeSetParams spends the pool over
        // the following frames.
        if (_isRollingStats)
        {
            return;
        }
        
        Reset_AttributePoints();
        _isRollingStats = true;
            
        _strengthCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _mindCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _dexterityCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _vitalityCounter.rectTransform.localScale = Vector2.one * 3.5f;
    }

    private void Stop_StatRoll() => _isRollingStats = false;

    private void Reset_AttributePoints()
    {
        // Example: with 5 points per level the pool becomes 10, so a finished character holds 4 +
        // 10 = 14 points across the four attributes.
        _availableAttributePoints = GameManager._current._statLogics._attributePointsEachLevel * 2;
        for (int i = 0; i < _attributeBaseValues.Length; i++)
        {
            _attributeBaseValues[i] = 1;
        }
        
        // Enlarging the counters makes them shrink back through the per-frame Lerp in
        // Handle_AttributeSetParams.
        _strengthCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _mindCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _dexterityCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _vitalityCounter.rectTransform.localScale = Vector2.one * 3.5f;
    }
    
    /// =======================================================================
    /// == TEMPLATE SYSTEM ===================================================
    /// ======================================================================
    
    public void ClearCharacterNameInputField() => _characterNameInputField.text = string.Empty;

    /// <summary>
    /// The int Random.Range excludes the array length, so any default name can be picked. A null
    /// entry gives an empty field, which keeps the create button disabled.
    /// </summary>
    public void RandomizeCharacterName()
    {
        ScriptablePlayerRace _playerRace = _scriptablePlayerRaces[_currentRaceSelected];
        _characterNameInputField.text = _playerRace._raceDefaultNames[(Random.Range(0, _playerRace._raceDefaultNames.Length))] ?? string.Empty;
    }
    
    // ========================================================================
    // == RACE TEMPLATE APPLICATION ===========================================
    // ========================================================================
    
    public void SelectRace(int _i)
    {
        // Switching race clears the preview's equipment and dyes, resets attributes, zeroes every
        // equipment and dye index, and then applies the race's next appearance template.
        _currentRaceSelected = _i;

        // Hides every preview model so that only the selected race's model remains active.
        foreach (PlayerRaceModel model in _raceDisplayModels)
        {
            model.gameObject.SetActive(false);
        }
        _raceDisplayModels[_currentRaceSelected].gameObject.SetActive(true);
        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        // Caches the animator and equip display of the newly active model. The animator is cached
        // only here.
        _raceModelAnim = _currentRaceModel.GetComponentInChildren<Animator>();
        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();
        
        // == Remove Armor
        _eD.Remove_HelmDisplay();
        _eD.Remove_ChestPieceDisplay();
        _eD.Remove_LeggingsDisplay();
        _eD.Remove_WeaponDisplay();
        _eD.Remove_ShieldDisplay();
        _eD.Remove_CapeDisplay();
        
        // == Reset Dye Index
        _eD._helmDyeIndex = 0;
        _eD._chestDyeIndex = 0;
        _eD._legsDyeIndex = 0;
        _eD._capeDyeIndex = 0;

        _currentRaceModel.Reset_Expression();
        // Each race change returns all attributes to 1 and refills the full pool.
        Reset_AttributePoints();

        // == Default Armor Selection
        _setArmorDyeIndex = 0;
        _setChestpieceIndex = 0;
        _setLeggingsIndex = 0;
        _setWeaponIndex = 0;
        // The template also sets slider ranges and values, so the race's limits are applied before
        // the first frame.
        ApplyRaceTemplate();
        
        // == Character Refresh VFX & SFX
        _characterRefreshEffect.Play();
        _characterRefreshSound.Stop();
        _characterRefreshSound.Play();
    }
    
    public void ApplyRaceTemplate()
    {
        // Each call applies the race's next template in turn and advances _currentTemplateIndex,
        // so repeated calls cycle through the templates.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        ScriptablePlayerRace _playerRace = _scriptablePlayerRaces[_currentRaceSelected];

        // == Check For Existing Templates in SPR Data file.
        if (_playerRace._appearanceTemplates == null)
        {
            return;
        }

        if (_playerRace._appearanceTemplates.Length == 0)
        {
            return;
        }

        // Example: with 3 templates the last index is 2. An index of 3 wraps to 0, so calls apply
        // templates 0, 1, 2, 0 and so on.
        _maxTemplateIndex = _playerRace._appearanceTemplates.Length - 1;
        if (_currentTemplateIndex > _maxTemplateIndex)
        {
            _currentTemplateIndex = 0;
        }
        
        PlayerAppearanceStruct _playerAppearance = _playerRace._appearanceTemplates[_currentTemplateIndex];
        _currentTemplateIndex++; // ** Shift template selection

        // Appearance part indices go straight into the model's index setters. No range check is
        // made in this class.
        _currentRaceModel.SetEyeIndex = _playerAppearance._eyeID;
        _currentRaceModel.SetEarIndex = _playerAppearance._earID;
        _currentRaceModel.SetHairIndex = _playerAppearance._hairStyleID;
        _currentRaceModel.SetMiscIndex = _playerAppearance._miscID;
        _currentRaceModel.SetMouthIndex = _playerAppearance._mouthID;
        _currentRaceModel.SetTailIndex = _playerAppearance._tailID;
        _currentRaceModel.SetTextureIndex = _playerAppearance._textureID;

        // The template's helm dye index is passed as an offset added to the current dye index, not
        // as an absolute value. After SelectRace zeroed it, an offset of 2 gives dye 2. Applied
        // again later, it adds 2 more and then wraps.
        Apply_ArmorDyeValue(_playerAppearance._helmDyeIndex);
        
        // Ranges for this race are set before any value, because Slider.value clamps to the
        // current min and max. A value from the previous race's range would otherwise be cut.
        UI_BodyDisplayRestrictions(ref _pap);

        // -- Body Color --
        _hueSlider.value = _playerAppearance._bodyColorHue;
        _brightnessSlider.value = _playerAppearance._bodyColorBrightness;
        _contrastSlider.value = _playerAppearance._bodyColorContrast;
        _saturationSlider.value = _playerAppearance._bodyColorSaturation;
        
        // -- Hair Color --
        _hairIsBodyColorToggle.isOn = _playerAppearance._hairIsBodyColor;
        _hairHueSlider.value = _playerAppearance._hairStyleHue;
        _hairBrightnessSlider.value = _playerAppearance._hairStyleBrightness;
        _hairContrastSlider.value = _playerAppearance._hairStyleContrast;
        _hairSaturationSlider.value = _playerAppearance._hairStyleSaturation;
        
        // -- Misc Color --
        _miscHueSlider.value = _playerAppearance._miscHue;
        _miscBrightnessSlider.value = _playerAppearance._miscBrightness;
        _miscContrastSlider.value = _playerAppearance._miscContrast;
        _miscSaturationSlider.value = _playerAppearance._miscSaturation;
        
        // -- Head Parameters --
        _headSlider_headWidth.value = _playerAppearance._headWidth;
        _headSlider_muzzle.value = _playerAppearance._muzzleWeight;
        _voicePitchSlider.value = _playerAppearance._voicePitch;
        
        // -- Body Size Parameters --
        _bodySlider_height.value = _playerAppearance._heightWeight;
        _bodySlider_width.value = _playerAppearance._widthWeight;
        _bodySlider_armWidth.value = _playerAppearance._armWeight;
        _bodySlider_bellySize.value = _playerAppearance._bellyWeight;
        _bodySlider_bottomWidth.value = _playerAppearance._bottomWeight;
        
        // -- Boob / Torso Switching --
        _pap._displayBoobs = _playerAppearance._displayBoobs;
        _currentRaceModel._displayBoobs = _pap._displayBoobs;
        UI_BodyDisplayRestrictions(ref _pap);
        // Only the weight for the template's chest mode is used. The other stored weight is
        // ignored.
        if (_playerAppearance._displayBoobs)
        {
            _bodySlider_chestSize.value = _playerAppearance._boobWeight;
        }
        else
        {
            _bodySlider_chestSize.value = _playerAppearance._torsoWeight;
        }
    }

    // ========================================================================
    // == RANDOMIZATION TOOLS =================================================
    // ========================================================================

    public void RandomizeAll()
    {
        // Randomizes colors, head, body, dye, tail and stats together. The weapon is randomized
        // only when its tab is open.
        Randomize_ColorSliders();
        Randomize_HeadSettings();
        Randomize_BodySliders();
        // The random value is added to the current dye index before wrapping. For example, with 4
        // dyes, current 3 plus 2 gives 5, which wraps to 0.
        Apply_ArmorDyeValue(Random.Range(0, GameManager._current._statLogics._armorDyes.Length));
        
        if (_currentCustomizationTab == 3)
        {
            // Only the weapon tab shows weapons. On the other tabs SelectCustomizationTab removes
            // the weapon display, so the index is left alone there.
            Apply_WeaponValue(Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._startingWeapons.Length));
        }
        
        // The tail index moves by a random offset up to the number of tail displays. Unlike the
        // other parts, it is not set directly.
        Apply_TailValue(Random.Range(0, _currentRaceModel._tailDisplays.Length));
        Roll_AttributePoints();
    }

    public void DefaultAll()
    {
        // Restores the body and color sliders only. Head sliders, part indices, equipment and
        // attributes are left unchanged.
        DefaultBodySliders();
        DefaultColorSliders();
    }

    public void SelectCustomizationTab(int _i)
    {
        // The tab index is stored before the null check, so the panel still switches even before
        // any race model is active.
        _currentCustomizationTab = _i;

        if (_currentRaceModel == null)
        {
            return;
        }

        // == Weapon Armor Selection Tab
        if (_i == 3)
        {
            Apply_WeaponValue(0);
        }
        else  // == Cleanup Armor
        {
            // The crossfade to Hold_None runs on animator layer 2, and only while the animator is
            // active and enabled, before the weapon display is removed.
            if (_currentRaceModel._raceAnimator.isActiveAndEnabled)
            {
                _currentRaceModel._raceAnimator.CrossFade("Hold_None", 0.1f, 2);
            }

            _eD.Remove_WeaponDisplay();
        }

        _currentRaceModel._canAltIdleAnim = false;
    }

    // ========================================================================
    // == BODY PRESET SELECTION ===============================================
    // ========================================================================

    public void SelectBodyPreset_Male()
    {
        // Height and arms go to their maximum and bottom width to its minimum. The chest then
        // switches to torso mode with its maximum raised to the race's torso limit before the
        // value is set, so the value lands on that limit.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        
        CharacterParamsGroup _raceParams = _currentRaceModel._scriptablePlayerRace._raceDisplayParams;
        
        _bodySlider_height.value = _bodySlider_height.maxValue;
        _bodySlider_armWidth.value = _bodySlider_armWidth.maxValue;
        _bodySlider_bottomWidth.value = _bodySlider_bottomWidth.minValue;

        _pap._displayBoobs = false;
        _bodySlider_chestSize.maxValue = _raceParams._torsoRange.y;
        _bodySlider_chestSize.value = _bodySlider_chestSize.maxValue;
    }

    public void SelectBodyPreset_Female()
    {
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        
        // Fixed values that Slider.value clamps into the race's current ranges. For example, a
        // bottom width of 28.5 is reduced if the race's maximum is lower.
        _bodySlider_armWidth.value = 0.0f; 
        _bodySlider_bottomWidth.value = 28.5f; 
        _bodySlider_chestSize.value = 12.0f;
        _bodySlider_height.value = 1.0f;
        
        _pap._displayBoobs = true;
    }

    // ========================================================================
    // == DEFAULT / RANDOMIZATION FUNCTIONS ===================================
    // ========================================================================

    public void Randomize_ColorSliders()
    {
        // Texture index is drawn from the race's skin texture groups, with the int Random.Range
        // excluding the count.
        Randomize_BodyColor();
        Randomize_HairColor();
        Randomize_MiscColor();
        _currentRaceModel.SetTextureIndex = Random.Range(0, _currentRaceModel._scriptablePlayerRace._skinTextureGroups.Length);
    }

    private void Randomize_BodyColor()
    {
        // The float Random.Range includes both ends, so any value from the slider's current min to
        // max can be picked.
        _hueSlider.value = Random.Range(_hueSlider.minValue, _hueSlider.maxValue);
        _brightnessSlider.value = Random.Range(_brightnessSlider.minValue, _brightnessSlider.maxValue);
        _contrastSlider.value = Random.Range(_contrastSlider.minValue, _contrastSlider.maxValue);
        _saturationSlider.value = Random.Range(_saturationSlider.minValue, _saturationSlider.maxValue);
    }

    private void Randomize_HairColor()
    {
        // Races with _defaultHairColorToBodyValue always link hair to body color. Other races link
        // it on a 0-or-1 roll.
        if (_currentRaceModel._scriptablePlayerRace._defaultHairColorToBodyValue)
        {
            _hairIsBodyColorToggle.isOn = true;
        }
        else
        {
            int _randBool = Random.Range(0,2);
            if (_randBool == 1)
            {
                _hairIsBodyColorToggle.isOn = true;
            }
            else
            {
                _hairIsBodyColorToggle.isOn = false;
            }
        }
        
        // Hair sliders get random values even when linked. Those values are still saved.
        _hairHueSlider.value = Random.Range(_hairHueSlider.minValue, _hairHueSlider.maxValue);
        _hairBrightnessSlider.value = Random.Range(_hairBrightnessSlider.minValue, _hairBrightnessSlider.maxValue);
        _hairContrastSlider.value = Random.Range(_hairContrastSlider.minValue, _hairContrastSlider.maxValue);
        _hairSaturationSlider.value = Random.Range(_hairSaturationSlider.minValue, _hairSaturationSlider.maxValue);
    }

    private void Randomize_MiscColor()
    {
        // With the race flag set, misc colors take the same fixed values DefaultColorSliders uses,
        // rather than random ones.
        if (_currentRaceModel._scriptablePlayerRace._defaultMiscColorValues)
        {
            _miscHueSlider.value = 1.0f;
            _miscBrightnessSlider.value = 0.0f;
            _miscContrastSlider.value = 1.0f;
            _miscSaturationSlider.value = 1.0f;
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
    /// Hue 1, brightness 0, contrast 1 and saturation 1 are set for body, hair and misc alike. Each
    /// is clamped by the race's slider ranges.
    /// </summary>
    public void DefaultColorSliders()
    {
        DefaultBodyColorSliders();
        
        _hairHueSlider.value = 1.0f;
        _hairBrightnessSlider.value = 0.0f;
        _hairContrastSlider.value = 1.0f;
        _hairSaturationSlider.value = 1.0f;
        _miscHueSlider.value = 1.0f;
        _miscBrightnessSlider.value = 0.0f;
        _miscContrastSlider.value = 1.0f;
        _miscSaturationSlider.value = 1.0f;
    }

    private void DefaultBodyColorSliders()
    {
        _hueSlider.value = 1.0f;
        _brightnessSlider.value = 0.0f;
        _contrastSlider.value = 1.0f;
        _saturationSlider.value = 1.0f;
        // Returns the skin to the race's first texture group.
        _currentRaceModel.SetTextureIndex = 0;
    }

    // == Body Customization Functions ==
    
    public void Randomize_BodySliders()
    {
        // Values are drawn from each slider's current range, which already reflects the race, the
        // chest mode and the proportion limit setting.
        _bodySlider_height.value = Random.Range(_bodySlider_height.minValue, _bodySlider_height.maxValue);
        _bodySlider_width.value = Random.Range(_bodySlider_width.minValue, _bodySlider_width.maxValue);
        _bodySlider_armWidth.value = Random.Range(_bodySlider_armWidth.minValue, _bodySlider_armWidth.maxValue);
        _bodySlider_chestSize.value = Random.Range(_bodySlider_chestSize.minValue, _bodySlider_chestSize.maxValue);
        _bodySlider_bellySize.value = Random.Range(_bodySlider_bellySize.minValue, _bodySlider_bellySize.maxValue);
        _bodySlider_bottomWidth.value = Random.Range(_bodySlider_bottomWidth.minValue, _bodySlider_bottomWidth.maxValue);

        // Half the time the chest mode flips. The chest value was drawn before the flip, from the
        // previous mode's range.
        int _rand = Random.Range(0, 2);
        if (_rand == 0)
        {
            ToggleBoobs();
        }
    }

    public void DefaultBodySliders()
    {
        // Height and width of 1 mean an unscaled armature. The zero weights are clamped into the
        // race ranges.
        _bodySlider_height.value = 1.0f;
        _bodySlider_width.value = 1.0f;
        _bodySlider_armWidth.value = 0.0f;
        _bodySlider_chestSize.value = 0.0f;
        _bodySlider_bellySize.value = 0.0f;
        _bodySlider_bottomWidth.value = 0.0f;
    }

    public void ToggleBoobs()
    {
        // Which way the flag goes is decided by whether the base boob mesh renderer is enabled,
        // not by reading the flag itself.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;

        if (_currentRaceModel._baseBoobMesh.enabled)
        {
            _pap._displayBoobs = false;
        }
        else
        {
            _pap._displayBoobs = true;
        }
        
        // Both chest shapes are zeroed so the outgoing mode keeps no weight. On the next frame,
        // UI_BodyDisplayRestrictions writes the chest value into whichever shape is active.
        _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0.0f);
        _eD._armorBoobMesh.SetBlendShapeWeight(0, 0.0f);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0.0f);
        _eD._armorBodyMesh.SetBlendShapeWeight(2, 0.0f);
    }

    // == Animation Highlighting Functions ==
    
    public void BoobSurpriseEffect() => _raceModelAnim.CrossFade("cc_boobSurprise", 0.0f, 5);

    /// <summary>
    /// These slider callbacks drive bool parameters and layer 5 crossfades on the animator cached
    /// by SelectRace. Each hold sets its flag true and the matching release sets it false.
    /// </summary>
    public void OnBoobSliderHold() => _raceModelAnim.SetBool("_cc_isModifyingBoob", true);

    public void OnBoobSliderRelease() => _raceModelAnim.SetBool("_cc_isModifyingBoob", false);

    public void BottomSurpriseEffect() => _raceModelAnim.CrossFade("cc_bottomSurprise", 0.1f, 5);

    public void OnBottomSliderHold() => _raceModelAnim.SetBool("_cc_isModifyingBottom", true);

    public void OnBottomSliderRelease() => _raceModelAnim.SetBool("_cc_isModifyingBottom", false);

    /// <summary>
    /// Arm hold starts the arm-check animation on layer 5 with a 0.2 s blend and also raises the
    /// arm bool.
    /// </summary>
    public void OnArmSliderHold()
    {
        _raceModelAnim.CrossFade("cc_armCheck", 0.2f, 5);
        _raceModelAnim.SetBool("_cc_isModifyingArm", true);
    }

    public void OnArmSliderRelease() => _raceModelAnim.SetBool("_cc_isModifyingArm", false);

    /// <summary>
    /// Races without chat clips return early. Otherwise a random clip plays once at the slider's
    /// pitch and 0.65 volume, and the mouth is opened for the sample.
    /// </summary>
    public void OnVoiceSliderRelease()
    {
        // == Error Check ==
        if (_currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length == 0)
        {
            return;
        }
        
        _aSrcCharacterVoice.Stop();
        _aSrcCharacterVoice.pitch = _voicePitchSlider.value;
        _aSrcCharacterVoice.PlayOneShot(_currentRaceModel._scriptablePlayerRace._chatVoiceClips[Random.Range(0, _currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length)], 0.65f);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45f);
    }
    /// <summary>
    /// Face, hair and misc are randomized first, then the head sliders and voice pitch within their
    /// ranges, and finally the ear index among the model's ear displays.
    /// </summary>
    public void Randomize_HeadSettings()
    {
        Randomize_Face();
        Randomize_HairStyle();
        Randomize_Misc();
        
        _headSlider_headWidth.value = Random.Range(_headSlider_headWidth.minValue, _headSlider_headWidth.maxValue);
        _headSlider_muzzle.value = Random.Range(_headSlider_muzzle.minValue, _headSlider_muzzle.maxValue);
        _voicePitchSlider.value = Random.Range(_voicePitchSlider.minValue, _voicePitchSlider.maxValue);
        
        _currentRaceModel.SetEarIndex = Random.Range(0, _currentRaceModel._earDisplays.Length);
    }
    // ========================================================================
    // == APPEARANCE INDEX STEPPING ===========================================
    // ========================================================================
    public void Apply_TextureValue(int _value) => _currentRaceModel.SetTextureIndex += _value;
    /// <summary>
    /// Each stepper adds an offset, such as +1 or -1, to the model's current part index. This class
    /// makes no range check, and the result goes straight to the model's setter.
    /// </summary>
    public void Apply_EarValue(int _value) => _currentRaceModel.SetEarIndex += _value;
    public void Apply_EyeValue(int _value) => _currentRaceModel.SetEyeIndex += _value;
    public void Apply_MouthValue(int _value) => _currentRaceModel.SetMouthIndex += _value;
    public void Apply_HairValue(int _value) => _currentRaceModel.SetHairIndex += _value;
    public void Apply_MiscValue(int _value) => _currentRaceModel.SetMiscIndex += _value;
    public void Apply_TailValue(int _value) => _currentRaceModel.SetTailIndex += _value;

    public void Randomize_HairStyle()
    {
        // Returns without change when the race has no hair meshes. Otherwise it picks any index
        // below the mesh count.
        if (_scriptablePlayerRaces[_currentRaceSelected]._hairStyleMeshes.Length == 0)
        {
            return;
        }
        int _setRand = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._hairStyleMeshes.Length);
        _currentRaceModel.SetHairIndex = _setRand;
    }

    public void Randomize_Misc()
    {
        // The misc index is drawn from both lists in turn. When both lists are non-empty, the
        // second draw replaces the first, so the index comes from the skinned display count.
        if (_currentRaceModel._miscDisplays.Length != 0)
        {
            int _setRand = Random.Range(0, _currentRaceModel._miscDisplays.Length);
            _currentRaceModel.SetMiscIndex = _setRand;
        }
        
        if (_currentRaceModel._miscSkinnedDisplays.Length != 0)
        {
            int _setRand = Random.Range(0, _currentRaceModel._miscSkinnedDisplays.Length);
            _currentRaceModel.SetMiscIndex = _setRand;
        }
    }

    public void Randomize_Face()
    { 
        // The eye and mouth indices come from the race's texture arrays, and the expression is
        // reset after the face changes.
        _currentRaceModel.SetEyeIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._eyeTextures.Length);
        _currentRaceModel.SetMouthIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._mouthTextures.Length);
        _currentRaceModel.Reset_Expression();
    }

    /// =======================================================================
    /// == ARMOR & WEAPON CUSTOMIZATION ======================================
    /// ======================================================================
    
    // == Weapon Option Function ==
    
    public void Apply_WeaponValue(int _value)
    {
        // Moves the weapon index through the wrapping setter. A null entry in the race's weapon
        // list removes the weapon and returns layer 2 to Hold_None.
        SetWeaponIndex += _value;
        if (_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex] != null)
        {
            _eD.Apply_WeaponDisplay(_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex], -1);
        }
        else
        {
            _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("Hold_None", 0.1f, 2);
            _eD.Remove_WeaponDisplay();
        }
    }

    // == Chestpiece Option Function ==
    
    public void Apply_ChestpieceValue(int _value)
    {
        // Wraps the chestpiece index and shows that piece, or removes the chest display for a null
        // entry. Called with 0 every frame unless clothes are off.
        SetChestpieceIndex += _value;
        if (_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex] != null)
        {
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        }
        else
        {
            _eD.Remove_ChestPieceDisplay();
        }
    }

    // == Leggings Option Function ==
    
    public void Apply_LeggingsValue(int _value)
    {
        // Same as the chestpiece step, using the leggings list and display.
        SetLeggingsIndex += _value;
        if (_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex] != null)
        {
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
        }
        else
        {
            _eD.Remove_LeggingsDisplay();
        }
    }

    // == Helm, ChestPiece, Leggings Dye ==
    public void Apply_ArmorDyeValue(int _value)
    {
        // The dye list is refreshed before the setter runs, so wrapping uses the current number of
        // dyes.
        _armorDyes = GameManager._current._statLogics._armorDyes;
        SetArmorDyeIndex += _value;

        // One dye index is shared by chest, legs and helm. The cape dye is not changed here.
        _eD._chestDyeIndex = _setArmorDyeIndex;
        _eD._legsDyeIndex = _setArmorDyeIndex;
        _eD._helmDyeIndex = _setArmorDyeIndex;
        // Clearing the clothes-off toggle and then reapplying chest and legs makes the new dye
        // visible at once.
        _clothesOffToggle.isOn = false;
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
    }
    
    /// =======================================================================
    /// == CHARACTER MODEL MANAGEMENT ========================================
    /// ======================================================================

    // ========================================================================
    // == REALTIME CHARACTER MODEL RECALCULATION ==============================
    // ========================================================================
    
    private void Handle_CharacterCreationDisplay()
    {
        // Rebuilds the preview from the slider values every frame, so slider changes from any
        // source show without separate callbacks.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        
        // == Integrity Set currentRaceModel
        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();
        
        // == Real-Time Model Checks (cc_bodyUPDATE) ==
        _currentRaceModel._isCharacterCreationDisplay = true;
        _currentRaceModel.Apply_CharacterDisplay();
        // Example: width 1.1 and height 0.9 give an armature scale of (1.1, 0.9, 1.1).
        _currentRaceModel._armatureTransform.localScale = new Vector3(_bodySlider_width.value, _bodySlider_height.value,
                                                                      _bodySlider_width.value);
        _currentRaceModel._displayBoobs = _pap._displayBoobs;
        // Head width scales the head bone on X only.
        _currentRaceModel._headBoneTransform.localScale = new Vector3(_headSlider_headWidth.value, 1.0f, 1.0f);
        // The bottom and belly dynamic bones turn on at blend weight 45 or more. The weights are
        // read before this frame writes them, so they reflect the previous frame's values.
        _currentRaceModel._assDynamicBones[0].enabled   = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45.0f;
        _currentRaceModel._assDynamicBones[1].enabled   = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45.0f;
        _currentRaceModel._bellyDynamicBone[0].enabled  = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45.0f;
        _eD._robeSkirtMeshRender.SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);
        _eD._robeSkirtMeshRender.SetBlendShapeWeight(1, _bodySlider_bellySize.value);
        
        // Ranges and chest weights are updated before the other blend weights are written.
        UI_BodyDisplayRestrictions(ref _pap);
        
        // Body blend keys are 0 for belly, 1 for bottom, 2 for torso and 3 for muzzle. Face key 1
        // is also the muzzle. Armor and leg meshes use the same keys, so equipment follows the
        // body shape.
        _currentRaceModel._faceMesh.SetBlendShapeWeight(1, _headSlider_muzzle.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);
        _eD._chestPieceLegRender.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._chestPieceLegRender.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _currentRaceModel._baseArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._armorArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        int _bodyBlendKey = 4;
        if (_eD._hasHeadBlendWeights)
        {
            _bodyBlendKey = 5; // -- Skips muzzle weight keys
        }
        
        // A negative bottom width zeroes key 1 and drives the extra key with the magnitude
        // instead. For example, -20 puts 20 on _bodyBlendKey and on skirt key 2. Zero or more
        // clears those extra keys.
        if (_bodySlider_bottomWidth.value < 0.0f)
        {
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(1, 0.0f);
            _eD._armorBodyMesh.SetBlendShapeWeight(1, 0.0f);
            _eD._chestPieceLegRender.SetBlendShapeWeight(1, 0.0f);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(0, 0.0f);
            
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(_bodyBlendKey, _bodySlider_bottomWidth.value * -1.0f);
            _eD._armorBodyMesh.SetBlendShapeWeight(_bodyBlendKey, _bodySlider_bottomWidth.value * -1.0f);
            _eD._chestPieceLegRender.SetBlendShapeWeight(_bodyBlendKey, _bodySlider_bottomWidth.value * -1.0f);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(2, _bodySlider_bottomWidth.value * -1.0f);
        }
        else
        {
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(_bodyBlendKey, 0.0f);
            _eD._armorBodyMesh.SetBlendShapeWeight(_bodyBlendKey, 0.0f);
            _eD._chestPieceLegRender.SetBlendShapeWeight(_bodyBlendKey, 0.0f);
            _eD._robeSkirtMeshRender.SetBlendShapeWeight(2, 0.0f);
        }
        
        // == Realtime Color Profile Updates ==
        _currentRaceModel._setSkinColorProfile._hue = _hueSlider.value;
        _currentRaceModel._setSkinColorProfile._brightness = _brightnessSlider.value;
        _currentRaceModel._setSkinColorProfile._contrast = _contrastSlider.value;
        _currentRaceModel._setSkinColorProfile._saturation = _saturationSlider.value;

        _currentRaceModel._setHairColorProfile._hue = _hairHueSlider.value;
        _currentRaceModel._setHairColorProfile._brightness = _hairBrightnessSlider.value;
        _currentRaceModel._setHairColorProfile._contrast = _hairContrastSlider.value;
        _currentRaceModel._setHairColorProfile._saturation = _hairSaturationSlider.value;
        
        // A white handle marks the hair sliders as editable, and a grey handle marks them as
        // following the body color.
        _currentRaceModel._hairHueIsBodyHue = _hairIsBodyColorToggle.isOn;
        
        if (!_currentRaceModel._hairHueIsBodyHue)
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
        
        _currentRaceModel._setMiscColorProfile._hue = _miscHueSlider.value;
        _currentRaceModel._setMiscColorProfile._brightness = _miscBrightnessSlider.value;
        _currentRaceModel._setMiscColorProfile._contrast = _miscContrastSlider.value;
        _currentRaceModel._setMiscColorProfile._saturation = _miscSaturationSlider.value;
        
        // == Interface (EXP) ==
        
        _hairHueSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairBrightnessSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairContrastSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        _hairSaturationSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;

        // == ClothesOff ==
        _clothesOff = _clothesOffToggle.isOn;

        // == If ClothesOff, hide equipment.
        if (_clothesOff)
        {
            _eD.Remove_ChestPieceDisplay();
            _eD.Remove_LeggingsDisplay();
            return;
        }

        Apply_ChestpieceValue(0);
        Apply_LeggingsValue(0);
    }
    
    // ========================================================================
    // == CHARACTER CREATION COMPLETION =======================================
    // ========================================================================

    public void Create_Character()
    {
        // Appearance, attributes and inventory are written into the character file before one
        // save. The button is enabled only once the name, roll and point conditions are met.
        ProfileDataManager _pdm = ProfileDataManager._current;
        PlayerAppearance_Profile _pap = _pdm._characterFile._appearanceProfile;
        ScriptablePlayerRace _scriptRace = _currentRaceModel._scriptablePlayerRace;
        
        UpdateSaveFile_CharacterCreationTab(ref _pap, ref _pdm);
        UpdateSaveFile_AttributeSettings(ref _pdm);
        Update_StartingInventory(ref _pdm, ref _scriptRace);
        
        // == Save Requirements
        _pdm.Save_ProfileData();
        
        // == Cleanup
        ClearCharacterNameInputField();
        
        // == Scene Management
        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.CharacterSelect); 
    }

    /// =======================================================================
    /// == UTILITY & TOOLTIP METHODS =========================================
    /// ======================================================================

    public void Init_AttributeToolTip(int _index)
    {
        // _index selects a stat attribute description. The tooltip is anchored at a fixed offset,
        // filled and then shown.
        string attributeDescription = GameManager._current._statLogics._statAttributes[_index]._attributeDescriptor;
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector2(185.0f, 25.0f));
        ToolTipManager._current.Apply_GenericToolTip(attributeDescription);
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }

    /// <summary>
    /// Hides the shared generic tooltip that Init_AttributeToolTip showed.
    /// </summary>
    public void Disable_Tooltip() => ToolTipManager._current._genericToolTip.Disable_ToolTip();

    // ========================================================================
    // == UI LIVE UPDATE SYSTEMS ==============================================
    // ========================================================================
  
    private void UI_LiveColorChange() // -- Slider UI Rep on Char -- //
    {
        // Refreshes the race panel each frame: race icons, emblem, texts, misc labels, selector
        // visibility, hue slider sprites and the first racial skill. A null text becomes an empty
        // string.
        ScriptablePlayerRace _playerRace = _scriptablePlayerRaces[_currentRaceSelected];

        // == Color Tab Slider Sprites ==
        foreach (Image race in _raceIcons)
        {
            race.color = Color.grey;
        }
        _raceIcons[_currentRaceSelected].color = Color.white;
        _raceEmblemIcon.sprite = _playerRace._raceEmblemIcon;
        _raceDescriptionHeader.text = _playerRace._raceName ?? string.Empty;
        _raceDescriptorField.text = _playerRace._raceDescription ?? string.Empty;
        _colorMiscTag.text = _playerRace._miscName ?? string.Empty;
        _miscTag.text = _playerRace._miscName ?? string.Empty;
        _earSelectorObj.SetActive(!_playerRace._disableEarSelector);
        _mouthSelectorObj.SetActive(!_playerRace._disableMouthSelector);
        _bodyHueSliderImage.sprite = _playerRace._raceDisplayParams._bodyHueSliderSprite;
        _hairHueSliderImage.sprite = _playerRace._raceDisplayParams._bodyHueSliderSprite;
        // Reads the first racial skill entry, so every race needs at least one.
        _raceInitialSkillIcon.sprite = _playerRace._racialSkills[0]._skillIcon;
        _raceInitialSkillTag.text = _playerRace._racialSkills[0]._skillName ?? string.Empty;
        _raceInitialSkillDescriptor.text = _playerRace._racialSkills[0]._skillDescription ?? string.Empty;
    }

    private void UI_BodyDisplayRestrictions(ref PlayerAppearance_Profile _pap)
    {
        // Recomputes every slider range from the current race's display params. It is called every
        // frame and twice within ApplyRaceTemplate.
        CharacterParamsGroup _raceParams = _currentRaceModel._scriptablePlayerRace._raceDisplayParams;
        
        _hueSlider.minValue = _raceParams._bodyHueRange.x;
        _brightnessSlider.minValue = _raceParams._bodyBrightnessRange.x;
        _contrastSlider.minValue = _raceParams._bodyContrastRange.x;
        _saturationSlider.minValue = _raceParams._bodySaturationRange.x;
        _hueSlider.maxValue = _raceParams._bodyHueRange.y;
        _brightnessSlider.maxValue = _raceParams._bodyBrightnessRange.y;
        _contrastSlider.maxValue = _raceParams._bodyContrastRange.y;
        _saturationSlider.maxValue = _raceParams._bodySaturationRange.y;

        // Hair and misc sliders take the body color ranges, so all three color groups share one
        // race range.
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

        _headSlider_headWidth.minValue = _raceParams._headWidthRange.x;
        _headSlider_headWidth.maxValue = _raceParams._headWidthRange.y;
        _headSlider_muzzle.minValue = _raceParams._headModRange.x;
        _headSlider_muzzle.maxValue = _raceParams._headModRange.y;

        _voicePitchSlider.minValue = _raceParams._pitchRange.x;
        _voicePitchSlider.maxValue = _raceParams._pitchRange.y;

        _bodySlider_height.minValue = _raceParams._heightRange.x;
        _bodySlider_height.maxValue = _raceParams._heightRange.y;
        _bodySlider_width.minValue = _raceParams._widthRange.x;
        _bodySlider_width.maxValue = _raceParams._widthRange.y;
        // The chest slider writes into the shape for the model's mode and zeroes the other. The
        // minimum is set here per mode, and the maximum is set below from the profile's
        // _displayBoobs flag.
        if (_currentRaceModel._displayBoobs)
        {
            _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, _bodySlider_chestSize.value);
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, 0.0f);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, 0.0f);
            
            _bodySlider_chestSize.minValue = _raceParams._boobRange.x;
            _bodySlider_chestSize.maxValue = _raceParams._boobRange.y;
            _chestIcon.sprite = _boobIcoSprite;
        }
        else
        {
            _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);
            _eD._armorBodyMesh.SetBlendShapeWeight(2, _bodySlider_chestSize.value);
            _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, 0.0f);
            _eD._armorBoobMesh.SetBlendShapeWeight(0, 0.0f);
            
            _bodySlider_chestSize.minValue = _raceParams._torsoRange.x;
            _chestIcon.sprite = _torsoIcoSprite;
        }
        
        // Arm range is set at both ends. Belly and bottom set only the minimum here and their
        // maximum in the settings branch below.
        _bodySlider_armWidth.minValue = _raceParams._armRange.x;
        _bodySlider_armWidth.maxValue = _raceParams._armRange.y;
        _bodySlider_bellySize.minValue = _raceParams._bellyRange.x;
        _bodySlider_bottomWidth.minValue = _raceParams._bottomRange.x;

        // == Read Settings Toggle ==
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            _bodySlider_bellySize.maxValue = 35.0f;
            if (_pap._displayBoobs)
            {
                _bodySlider_chestSize.maxValue = 40.0f;
            }
            else
            {
                _bodySlider_chestSize.maxValue = _raceParams._torsoRange.y;
            }
            _bodySlider_bottomWidth.maxValue = 40.0f;
        }
        else
        {
            if (_pap._displayBoobs)
            {
                _bodySlider_chestSize.maxValue = _raceParams._boobRange.y;
            }
            else
            {
                _bodySlider_chestSize.maxValue = _raceParams._torsoRange.y;
            }
            _bodySlider_bellySize.maxValue = _raceParams._bellyRange.y;
            _bodySlider_bottomWidth.maxValue = _raceParams._bottomRange.y;
        }
    }
    
    // ========================================================================
    // == File System Communication ===========================================
    // ========================================================================

    private void UpdateSaveFile_CharacterCreationTab(ref PlayerAppearance_Profile _pap, ref ProfileDataManager _pdm)
    {
        // Re-reads the model and equip display so the saved values come from the race that is
        // currently selected.
        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();
        
        // The race is stored by its race name, not by its array index.
        _pap._setRaceTag = _scriptablePlayerRaces[_currentRaceSelected]._raceName;

        // == Character Identification UI ==
        _pdm._characterFile._nickName = _characterNameInputField.text;
        _pdm._characterFile._version = Application.version;
        
        _pdm._characterFile._currency = 0;
        _pdm._characterFile._statsProfile._currentLevel = 1;

        // == Appearance Profile Assignments 
        _pap._setEar = _currentRaceModel.SetEarIndex;
        _pap._setHairStyle = _currentRaceModel.SetHairIndex;
        _pap._setMisc = _currentRaceModel.SetMiscIndex;
        _pap._setEye = _currentRaceModel.SetEyeIndex;
        _pap._setMouth = _currentRaceModel.SetMouthIndex;
        _pap._setTail = _currentRaceModel.SetTailIndex;

        // The chest slider value goes into the weight for the model's current mode, and the other
        // weight is stored as 0.
        _pap._displayBoobs = _currentRaceModel._displayBoobs;
        if (_pap._displayBoobs)
        {
            _pap._torsoWeight = 0.0f;
            _pap._boobWeight = _bodySlider_chestSize.value;
        }
        else
        {
            _pap._torsoWeight = _bodySlider_chestSize.value;
            _pap._boobWeight = 0.0f;
        }
        
        _pap._headWidth = _headSlider_headWidth.value;
        _pap._muzzleWeight = _headSlider_muzzle.value; 
        
        _pap._heightWeight = _bodySlider_height.value;
        _pap._widthWeight = _bodySlider_width.value;
        _pap._armWeight = _bodySlider_armWidth.value;
        _pap._bellyWeight = _bodySlider_bellySize.value;
        _pap._bottomWeight = _bodySlider_bottomWidth.value;
        _pap._voicePitch = _voicePitchSlider.value;

        // Texture index and the three color profiles are copied straight from the model and
        // sliders.
        _pap._setTexture = _currentRaceModel.SetTextureIndex; 
        _pap._setSkinColorProfile._hue = _hueSlider.value;
        _pap._setSkinColorProfile._brightness = _brightnessSlider.value;
        _pap._setSkinColorProfile._contrast = _contrastSlider.value;
        _pap._setSkinColorProfile._saturation = _saturationSlider.value;
        _pap._hairColorProfile._hue = _hairHueSlider.value;
        _pap._hairColorProfile._brightness = _hairBrightnessSlider.value;
        _pap._hairColorProfile._contrast = _hairContrastSlider.value;
        _pap._hairColorProfile._saturation = _hairSaturationSlider.value; 
        _pap._hairIsBodyColor = _hairIsBodyColorToggle.isOn; 
        _pap._miscColorProfile._hue = _miscHueSlider.value;
        _pap._miscColorProfile._brightness = _miscBrightnessSlider.value;
        _pap._miscColorProfile._contrast = _miscContrastSlider.value;
        _pap._miscColorProfile._saturation = _miscSaturationSlider.value;
        
        // Dye indices come from the equip display. The cape dye stays at the 0 set by SelectRace.
        _pap._helmDyeIndex = _eD._helmDyeIndex;
        _pap._chestDyeIndex = _eD._chestDyeIndex;
        _pap._legsDyeIndex = _eD._legsDyeIndex;
        _pap._capeDyeIndex = _eD._capeDyeIndex;
    }
    
    private void Update_StartingInventory(ref ProfileDataManager _pdm, ref ScriptablePlayerRace _scriptRace)
    {
        // Replaces the whole inventory. Each race starting item is added once, unequipped, with
        // quantity 1, followed by the chosen chest, legs and weapon, equipped with modifier -1.
        // Null choices add nothing.
        List<ItemData> _initItems = new List<ItemData>();
        ItemData _startingChest = new ItemData();
        ItemData _startingLegs = new ItemData();
        ItemData _startingWeapon = new ItemData();
        
        // == Set Starting Items ==
        if (_scriptRace._startingItems.Length > 0)
        {
            for (int i = 0; i < _scriptRace._startingItems.Length; i++)
            {
                ItemData _item = new ItemData
                {
                    _itemName = _scriptRace._startingItems[i]._itemName,
                    _isEquipped = false,
                    _quantity = 1
                };
                _initItems.Add(_item);
            }
        }
        
        // == Set Starting Equipment ==
        if (_scriptRace._startingChestpieces[_setChestpieceIndex] != null)
        {
            _startingChest._itemName = _scriptRace._startingChestpieces[_setChestpieceIndex]._itemName;
            _startingChest._modifierIndex = -1;
            _startingChest._isEquipped = true;
            _initItems.Add(_startingChest);
        }
        if (_scriptRace._startingLeggings[_setLeggingsIndex] != null)
        {
            _startingLegs._itemName = _scriptRace._startingLeggings[_setLeggingsIndex]._itemName;
            _startingLegs._modifierIndex = -1;
            _startingLegs._isEquipped = true;
            _initItems.Add(_startingLegs);
        }
        if (_scriptRace._startingWeapons[_setWeaponIndex] != null)
        {
            _startingWeapon._itemName = _scriptRace._startingWeapons[_setWeaponIndex]._itemName;
            _startingWeapon._modifierIndex = -1;
            _startingWeapon._isEquipped = true;
            _initItems.Add(_startingWeapon);
        }
        
        _pdm._characterFile._inventoryProfile = _initItems.ToArray();
    }
    
    private void UpdateSaveFile_AttributeSettings(ref ProfileDataManager _pdm)
    {
        // Builds one entry per stat attribute, using its position as the ID and
        // _attributeBaseValues at that position as the value. The stat attribute list must have no
        // more than four entries.
        List<AttributeStruct> _attributeStructs = new List<AttributeStruct>();
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeStruct _statAttribute = new AttributeStruct
            {
                _attributeName = GameManager._current._statLogics._statAttributes[i]._attributeName,
                _attributeID = i,
                _attributeValue = _attributeBaseValues[i]
            };
            _attributeStructs.Add(_statAttribute);
        }
        _pdm._characterFile._statsProfile._attributes = _attributeStructs.ToArray();
    }
}
