/*
 * Drives one character model's look and face: it picks skin, ear, hair, tail and extra-part
 * variants from a race asset, tints their materials, sets body blend shapes, and animates
 * blinking, spare idle moves and eye and mouth expressions. Awake fills the variant renderer
 * arrays, Update runs the blink, idle and expression handlers every frame, and
 * Apply_CharacterDisplay pushes the chosen indices and colour profiles onto the meshes. The body
 * mesh's first material is the shared colour source, so Apply_CharacterDisplay tints it first and
 * the arm, feet, chest, ear, hair and tail steps then copy from it. Expressions are set through
 * Set_EyeCondition or Set_MouthCondition and fall back to neutral once their timers run out.
 */
using System;
using UnityEngine;

public class PlayerRaceModel : MonoBehaviour
{
    /// <summary>
    /// Shader property IDs are looked up once and reused for every SetFloat and GetFloat call on
    /// the tinted materials.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    
    #region Variables

        /// <summary>
        /// Looked up in Awake. Handle_CharacterBlinkEffect looks the Player up again each frame
        /// rather than reading this field.
        /// </summary>
        private Player                  _player                     = null;
        /// <summary>
        /// Gives access to the armour flags read by Set_DynamicBoneParams and
        /// Update_MeshBlendShapeWeights, so this script expects that component on the same
        /// GameObject.
        /// </summary>
        private RaceModelEquipDisplay   _equipDisplay               = null;

        /// <summary>
        /// When true, Update_MeshBlendShapeWeights does nothing and the dead-eye check in the blink
        /// handler is skipped.
        /// </summary>
        public bool                     _isCharacterCreationDisplay = false;

        [Header("Base Display")]
        public Transform                _armatureTransform          = null;
        public Transform                _headBoneTransform          = null;
        public SkinnedMeshRenderer      _baseBodyMesh               = null;
        public SkinnedMeshRenderer      _baseArmMesh                = null;
        public SkinnedMeshRenderer      _baseBoobMesh               = null;
        public SkinnedMeshRenderer      _baseFeetMesh               = null;
        /// <summary>
        /// Update copies this to the chest renderer every frame and zeroes either _torsoWeight or
        /// _boobWeight, so only one of the two shapes can have weight.
        /// </summary>
        public bool                     _displayBoobs               = false;

        public ScriptablePlayerRace     _scriptablePlayerRace       = null;
        private bool                    _restBlink                  = false;
        private bool                    _isIdleAnim                 = true;
        public bool                     _canAltIdleAnim             = true;

        #region Textures
        private int                     _setTextureIndex            = 0;
        public int                      SetTextureIndex
        {
            get => _setTextureIndex;
            // The setter wraps instead of clamping. With 4 skin groups, -1 becomes 3 and 4 becomes
            // 0. Any negative value gives the last index and any value at or above the length
            // gives 0, so 10 becomes 0, not 2. Apply_CharacterDisplay must be called before the
            // change shows.
            set
            {
                if (value < 0)
                    value = _scriptablePlayerRace._skinTextureGroups.Length - 1;
                if (value >= _scriptablePlayerRace._skinTextureGroups.Length)
                    value = 0;

                _setTextureIndex = value;
            }
        }

        /// <summary>
        /// Hue, brightness, contrast and saturation from this profile go on every body material.
        /// Arm, feet, chest, ear, body-coloured hair and body-coloured tail then copy those values.
        /// </summary>
        public ColorAdjustShader_Profile    _setSkinColorProfile    = null;
        #endregion

        [Header("Animator Params")]
        public float                    _baseMovementMultiplier     = 1;
        public float                    _ledgeClimbOffset           = 1f;
        public Animator                 _raceAnimator               = null;
        public bool                     _hasAltMovementAnim         = false;

        [Header("Hands")]
        public Transform                _leftHandBone               = null;
        public Transform                _rightHandBone              = null;

        [Header("Blendshape Weights")]

        [HideInInspector] public float  _headWidth                  = 1f;
        [HideInInspector] public float  _muzzleWeight               = 0f;
        [HideInInspector] public float  _heightWeight               = 1f;
        [HideInInspector] public float  _widthWeight                = 1f;
        [HideInInspector] public float  _torsoWeight                = 0f;
        [HideInInspector] public float  _armWeight                  = 0f;
        [HideInInspector] public float  _boobWeight                 = 0f;
        [HideInInspector] public float  _bellyWeight                = 0f;
        [HideInInspector] public float  _bottomWeight               = 0f;

        [Header("Dynamic Bones")]
        public DynamicBone[]            _boobDynamicBones           = new DynamicBone[2];
        public DynamicBone[]            _assDynamicBones            = new DynamicBone[2];
        public DynamicBone[]            _bellyDynamicBone           = null;

        [Header("Eyes / Mouth")]
        public SkinnedMeshRenderer      _faceMesh                   = null;
        /// <summary>
        /// Handle_CharacterExpression reads these every frame to pick face textures. The buffers
        /// below time them back to Center and Closed.
        /// </summary>
        private EyeCondition            _currentEyeCondition        = EyeCondition.Center;
        private MouthCondition          _currentMouthCondition      = MouthCondition.Closed;

        private int                     _setEyeIndex                = 0;
        public int                      SetEyeIndex
        {
            get => _setEyeIndex;
            // Wraps the same way as SetTextureIndex, using the race's eye texture sets, so
            // stepping past either end of a selector cycles round.
            set
            {
                if (value < 0)
                    value = _scriptablePlayerRace._eyeTextures.Length - 1;
                if (value >= _scriptablePlayerRace._eyeTextures.Length)
                    value = 0;

                _setEyeIndex = value;
            }
        }

        private int                     _setMouthIndex              = 0;
        public int                      SetMouthIndex
        {
            get => _setMouthIndex;
            set
            {
                if (value < 0)
                    value = _scriptablePlayerRace._mouthTextures.Length - 1;
                if (value >= _scriptablePlayerRace._mouthTextures.Length)
                    value = 0;

                _setMouthIndex = value;
            }
        }

        /// <summary>
        /// Each pair holds the wanted duration and the time spent so far. The counter only grows in
        /// Handle_CharacterExpression and is set back to zero by the Set_ methods.
        /// </summary>
        private float                   _eyeConditionBuffer         = 0f;
        private float                   _mouthConditionBuffer       = 0f;
        private float                   _currentEyeConditionBuffer  = 0;
        private float                   _currentMouthConditionBuffer= 0;
        /// <summary>
        /// When true the expression stays until another Set_ call or Reset_Expression. The Set_
        /// methods set it for any duration of zero or less.
        /// </summary>
        [HideInInspector] public bool   _eyeConditionIsInfinite     = false;
        [HideInInspector] public bool   _mouthConditionIsInfinite   = false;
        
        [Header("Ears")]
        [SerializeField] private Transform      _earDisplayContainer    = null;
        /// <summary>
        /// Filled in Awake from the container's children, including inactive ones, so index order
        /// follows the hierarchy order.
        /// </summary>
        public SkinnedMeshRenderer[]            _earDisplays            = null;
        public bool                             _hideEars               = false;

        private int                             _setEarIndex            = 0;
        public int                              SetEarIndex
        {
            get => _setEarIndex;
            // Wraps against the renderer count found in Awake, so it should only be set after
            // Awake has run.
            set
            {
                if (value < 0)
                    value = _earDisplays.Length - 1;
                if (value >= _earDisplays.Length)
                    value = 0;

                _setEarIndex = value;
            }
        }

        [Header("HairStyles")]
        public MeshFilter                       _hairStyleMeshFilter    = null;
        public MeshRenderer                     _hairStyleMeshRenderer  = null;
        /// <summary>
        /// When true, Update_HairStyleDisplays swaps in the race's helm hair mesh instead of the
        /// chosen style. This is skipped if the chosen style's mesh is null.
        /// </summary>
        public bool                             _useHelmHair            = false;
        public ColorAdjustShader_Profile        _setHairColorProfile    = null;

        /// <summary>
        /// Makes the hair copy the body material's colour values instead of using
        /// _setHairColorProfile.
        /// </summary>
        public bool                             _hairHueIsBodyHue       = false;
        public bool                             _muzzleWeightIsHead     = false;

        private int                             _setHairIndex           = 0;
        public int                              SetHairIndex
        {
            get => _setHairIndex;
            set
            {
                if (value < 0)
                    value = _scriptablePlayerRace._hairStyleMeshes.Length - 1;
                if (value >= _scriptablePlayerRace._hairStyleMeshes.Length)
                    value = 0;

                _setHairIndex = value;
            }
        }

        [Header("Misc Objects")]
        public Transform                        _miscDisplayContainer   = null;
        /// <summary>
        /// When true, mouth changes also drive blend shape 0 of the selected skinned misc renderer:
        /// 0 when closed, 100 when open.
        /// </summary>
        public bool                             _miscDisplayIsMouth     = false;
        /// <summary>
        /// Both misc arrays share _setMiscIndex, so any mix of plain and skinned misc variants must
        /// line up by index.
        /// </summary>
        public MeshRenderer[]                   _miscDisplays;
        public SkinnedMeshRenderer[]            _miscSkinnedDisplays;
        public ColorAdjustShader_Profile        _setMiscColorProfile    = null;
        public bool                             _copyBodyColorProfile   = false;

        private int                             _setMiscIndex           = 0;
        public int                              SetMiscIndex
        {
            get => _setMiscIndex;
            // When both arrays are non-empty, a negative value takes the skinned array's last
            // index, because that assignment comes second. An index past the end of either
            // non-empty array becomes 0. With 3 plain and 2 skinned entries, -1 gives 1 and 2
            // gives 0.
            set
            {
                if (value < 0)
                {
                    if (_miscDisplays.Length != 0)
                        value = _miscDisplays.Length - 1;
                    if (_miscSkinnedDisplays.Length != 0)
                        value = _miscSkinnedDisplays.Length - 1;
                }
                if (_miscDisplays.Length != 0)
                    if (value >= _miscDisplays.Length)
                        value = 0;

                if (_miscSkinnedDisplays.Length != 0)
                    if (value >= _miscSkinnedDisplays.Length)
                        value = 0;

                _setMiscIndex = value;
            }
        }

        [Header("Tails")]
        [SerializeField] private Transform      _tailDisplayContainer   = null;
        public SkinnedMeshRenderer[]            _tailDisplays           = null;
        /// <summary>
        /// When false, Update_TailDisplays leaves the tail material's colour values as they were.
        /// </summary>
        [SerializeField] private bool           _tailIsBodyColor        = false;

        private int                             _setTailIndex           = 0;
        public int                              SetTailIndex
        {
            get => _setTailIndex;
            set
            {
                // Wraps against the tail renderer count found in Awake. This works the same way as
                // SetEarIndex.
                if (value < 0)
                    value = _tailDisplays.Length - 1;
                if (value >= _tailDisplays.Length)
                    value = 0;

                _setTailIndex = value;
            }
        }

    #endregion

    #region GameLoop
    
        private void Awake()
        {
            // The Player may be absent, for example on a creation-screen model. Code that uses it
            // checks for null first.
            _player                 = GetComponentInParent<Player>();
            _equipDisplay           = GetComponent<RaceModelEquipDisplay>();

            // Passing true also collects renderers on inactive children. Variants that start
            // hidden still get an index and can be turned on later.
            _earDisplays            = _earDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            _tailDisplays           = _tailDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            _miscDisplays           = _miscDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);
            _miscSkinnedDisplays    = _miscDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            
            // Overrides any Animator assigned in the inspector with the first one found on this
            // object or its children.
            _raceAnimator           = GetComponentInChildren<Animator>();
        }

        /// <summary>
        /// Expression and blink run before the jiggle logic, because the jiggle section may return
        /// early when no SettingsManager exists.
        /// </summary>
        private void Update()
        {
            Handle_CharacterBlinkEffect();
            Handle_CharacterAltIdle();
            Handle_CharacterExpression();
            
            _baseBoobMesh.enabled = _displayBoobs;
            // Runs every frame, so a weight set for the shape that is not in use is zeroed again
            // before it can be applied.
            if (_displayBoobs) _torsoWeight = 0f; else _boobWeight = 0;

            // Dynamic Bone Management
            if (!SettingsManager._current)
                return;

            // When this toggle is on, all five jiggle components are turned off each frame. When
            // it is off, the per-weight rules in Set_DynamicBoneParams decide.
            if (SettingsManager._current._jiggleBonesToggle.isOn)
            {
                _assDynamicBones[0].enabled     = false;
                _assDynamicBones[1].enabled     = false;
                _bellyDynamicBone[0].enabled    = false;
                _boobDynamicBones[0].enabled    = false;
                _boobDynamicBones[1].enabled    = false;
                return;
            }
            else
                Set_DynamicBoneParams();
        }

        /// <summary>
        /// Face material 0 shows the eyes and material 1 the mouth. The texture set comes from the
        /// current eye or mouth index, and the state picks which texture in that set. Setting the
        /// textures every frame means an index change shows at once, with no call to
        /// Apply_CharacterDisplay.
        /// </summary>
        private void Handle_CharacterExpression()
        {
            // Changes the face texture based on the current conditions.
            Material[] _faceMats = _faceMesh.materials;
            switch (_currentEyeCondition)
            {
                case EyeCondition.Center:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._center;
                    break;
                case EyeCondition.Up:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._up;
                    break;
                case EyeCondition.Down:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._down;
                    break;
                case EyeCondition.Left:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._left;
                    break;
                case EyeCondition.Right:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._right;
                    break;
                case EyeCondition.Hurt:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._hurt;
                    break;
                case EyeCondition.Happy:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._happy;
                    break;
                case EyeCondition.Pissed:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._pissed;
                    break;
                case EyeCondition.Closed:
                    _faceMats[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._closed;
                    break;
                default:
                    break;
            }

            switch (_currentMouthCondition)
            {
                case MouthCondition.Closed:
                    _faceMats[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._closed;
                    // Small fix used for misc display's that relate to mouth (like tongues or muzzles shaped fangs)
                    if (_miscDisplayIsMouth)
                        _miscSkinnedDisplays[_setMiscIndex].SetBlendShapeWeight(0, 0f);
                    break;
                case MouthCondition.Open:
                    _faceMats[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._open;
                    // Small fix used for misc display's that relate to mouth (like tongues or muzzles shaped fangs)
                    if (_miscDisplayIsMouth)
                        _miscSkinnedDisplays[_setMiscIndex].SetBlendShapeWeight(0, 100f);
                    break;
                case MouthCondition.Hurt:
                    _faceMats[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._hurt;
                    break;
                case MouthCondition.Happy:
                    _faceMats[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._happy;
                    break;
                case MouthCondition.Pissed:
                    _faceMats[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._pissed;
                    break;
                default:
                    break;
            }

            // Count the buffer to eventually reset the condition to normal if it's not set to infinite.
            if (_currentEyeConditionBuffer < _eyeConditionBuffer && _eyeConditionIsInfinite == false)
                _currentEyeConditionBuffer += Time.deltaTime;
            // A timer stops counting once it reaches its target. It does not count while the
            // condition is infinite.
            if (_currentMouthConditionBuffer < _mouthConditionBuffer && _mouthConditionIsInfinite == false)
                _currentMouthConditionBuffer += Time.deltaTime;

            // When those buffers hit the point, set the condition back to normal center/closed (eyes/mouth)
            if (_eyeConditionIsInfinite == false && _currentEyeConditionBuffer >= _eyeConditionBuffer && _currentEyeCondition != EyeCondition.Center)
                _currentEyeCondition = EyeCondition.Center;
            if (_mouthConditionIsInfinite == false && _currentMouthConditionBuffer >= _mouthConditionBuffer && _currentMouthCondition != MouthCondition.Closed)
                _currentMouthCondition = MouthCondition.Closed;

        }

        private void ResetRestBlink() => _restBlink = false;
        /// <summary>
        /// Random blinking: each frame with no blink pending has a 50 in 1200 chance to snap the
        /// eyelid shape (blend shape 0) to 100. The final Lerp then eases it toward 0, so the eye
        /// closes quickly and reopens smoothly.
        /// </summary>
        private void Handle_CharacterBlinkEffect()
        {
            // Handle Dead Eyes for non-creation displays
            if (_isCharacterCreationDisplay == false && (bool)GetComponentInParent<Player>())
                if (GetComponentInParent<Player>()._currentPlayerCondition == PlayerCondition.DEAD)
                {
                    _faceMesh.SetBlendShapeWeight(0, 1f);
                    Set_EyeCondition(EyeCondition.Closed, 1f);
                    return;
                }

            // Handle random eye isBlinking for all types
            if (_restBlink == false)
            {
                int _chance = UnityEngine.Random.Range(0, 1200);
                if (_chance >= 1150)
                {
                    _faceMesh.SetBlendShapeWeight(0, 100f);
                    // _restBlink blocks new blinks until this Invoke clears it, 0.10 to 4.85
                    // seconds later. The delay is a random pause between blinks.
                    Invoke("ResetRestBlink", UnityEngine.Random.Range(0.10f, 4.85f));
                    _restBlink = true;
                }
            }
            // Lerp by 9.5 times deltaTime per frame. At 60 fps this removes about 16 percent of
            // the remaining weight each frame, so a full blink fades mostly away within about a
            // quarter second.
            _faceMesh.SetBlendShapeWeight(0, Mathf.Lerp(_faceMesh.GetBlendShapeWeight(0), 0f, 9.5f * Time.deltaTime));
        }

        private void ResetIdleAlt() => _isIdleAnim = true;
        /// <summary>
        /// Occasionally crossfades to the Idle_02 state. The same 50 in 1200 per-frame roll is
        /// used, then a 6.85 to 20.25 second cooldown. A model with no PlayerVisual parent, such as
        /// a creation display, skips the busy checks.
        /// </summary>
        private void Handle_CharacterAltIdle()
        {
            // Don't play the alt idle while the player is busy or air attacked
            if (GetComponentInParent<PlayerVisual>())
            {
                PlayerVisual _playerVisual = GetComponentInParent<PlayerVisual>();
                PlayerCombat _playerCombat = GetComponentInParent<PlayerCombat>();
                // For the local player this checks Player._mainPlayer's action, not the action of
                // the player this model belongs to.
                if (_playerVisual.isLocalPlayer && Player._mainPlayer._currentPlayerAction != PlayerAction.IDLE)
                    return;
                if (_playerCombat._isAirAttacked)
                    return;
            }
            
            if (!_isIdleAnim || !_canAltIdleAnim)
                return;

            int _chance = UnityEngine.Random.Range(0, 1200);
            if (_chance >= 1150)
            {
                // A roll that lands while moving is simply dropped. Because of the return,
                // _isIdleAnim stays true, so the next frame can roll again.
                if (_raceAnimator.GetBool("_inMovement"))
                    return;

                // Crossfades over 0.12 seconds on layer 0. This script never returns the animator
                // to the normal idle, so the animator's own transitions must handle that.
                _raceAnimator.CrossFade("Idle_02", 0.12f, 0);
                _isIdleAnim = false;
                Invoke("ResetIdleAlt", UnityEngine.Random.Range(6.85f, 20.25f));
            }
        }
    #endregion

    #region Visuals

        /// <summary>
        /// Pushes every chosen look onto the meshes at once. Call it after changing an index,
        /// colour profile or weight, since only the face textures update each frame. Skin textures
        /// go in by the material slots the race asset names, and the upper and lower leg slots
        /// share the leg texture.
        /// </summary>
        public void Apply_CharacterDisplay()
        {
            // Skin Tint object grab.
            Material[] _bodyMats = _baseBodyMesh.materials;

            // Skin Texture Changes.
            _bodyMats[_scriptablePlayerRace._headMaterialIndex].mainTexture     = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._headTexture;
            _bodyMats[_scriptablePlayerRace._bodyMaterialIndex].mainTexture     = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
            _bodyMats[_scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
            _bodyMats[_scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
            _baseArmMesh.materials[_scriptablePlayerRace._armMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
            _baseFeetMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;

            // Skin Color Profile Changes.
            foreach (Material mat in _bodyMats)
            {
                mat.SetFloat(_HUE, _setSkinColorProfile._hue);
                mat.SetFloat(_BRIGHTNESS, _setSkinColorProfile._brightness);
                mat.SetFloat(_CONTRAST, _setSkinColorProfile._contrast);
                mat.SetFloat(_SATURATION, _setSkinColorProfile._saturation);
            }

            // Reapply Shader Changes.
            _baseBodyMesh.materials = _bodyMats;
            Material[] _armMats = _baseArmMesh.materials;
            // Arm and feet copy colour from _baseBodyMesh.material, the first body material. The
            // copy only matches the profile because the loop above already tinted every body
            // material.
            _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
            _baseArmMesh.materials = _armMats;

            _baseFeetMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _baseFeetMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _baseFeetMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _baseFeetMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));

            // Grab BlendShape Weights for Body
            Update_MeshBlendShapeWeights();

            // Boob Displays
            Update_BoobDisplay();

            // Ear Display Changes.
            Update_EarDisplays();

            // Hair Style Changes.
            Update_HairStyleDisplays();

            // Misc Object Changes. (like a tail, or crests of a dragon tribe)
            Update_MiscDisplays();

            // Tail Object Changes.
            Update_TailDisplays();

        }

        /// <summary>
        /// Blend shapes on the body: 0 is belly, 1 is bottom, 2 is torso and 3 is muzzle. Shape 4
        /// is read as a head shape. The negative-bottom shape sits at 4, or at 5 when the equipment
        /// display reports head blend weights. Creation-screen models are skipped entirely.
        /// </summary>
        private void Update_MeshBlendShapeWeights()
        {
            if (_isCharacterCreationDisplay == true)
                return;

            _baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
            _baseBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
            _baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
            // Refreshed from the race asset each time, so any value set on this component is
            // overwritten here.
            _muzzleWeightIsHead = _scriptablePlayerRace._muzzleWeightIsHead;

            // if muzzle weight is head, and the head weight post character creation is anything but 0, make sure muzzle weight stays 0 as well
            if (_muzzleWeightIsHead == true)
                if (_baseBodyMesh.GetBlendShapeWeight(4) != 0)
                    _baseBodyMesh.SetBlendShapeWeight(3, 0f);
                else
                    _baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
            else
                _baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);

            int _bottomIndex = 4;
            if (_equipDisplay._hasHeadBlendWeights == true)
                _bottomIndex = 5;

            // Bottom weight is signed. For example, -30 clears shape 1 and puts 30 on the
            // alternate shape, while +20 leaves shape 1 at 20 and clears the alternate. Only one
            // of the two is ever non-zero after this.
            if (_bottomWeight < 0f)
            {
                _baseBodyMesh.SetBlendShapeWeight(1, 0f);
                _baseBodyMesh.SetBlendShapeWeight(_bottomIndex, _bottomWeight * -1f);
            }
            else
                _baseBodyMesh.SetBlendShapeWeight(_bottomIndex, 0f);

            // The face mesh shares the muzzle weight on its own blend shape 1, so the face
            // textures follow the head shape.
            _faceMesh.SetBlendShapeWeight(1, _muzzleWeight);
            _baseArmMesh.SetBlendShapeWeight(0, _armWeight);
            _baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
        }

        /// <summary>
        /// The chest mesh uses the skin group's body texture and the body material's colour. It is
        /// only refreshed while _displayBoobs is on.
        /// </summary>
        private void Update_BoobDisplay()
        {
            if (_displayBoobs == false)
                return;
            _baseBoobMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;

            _baseBoobMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _baseBoobMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _baseBoobMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _baseBoobMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }

        /// <summary>
        /// Chest jiggle follows the armour lock flag. Bottom and belly jiggle turn on only at
        /// weights of 35 or more, so 34.9 stays still and 35 jiggles.
        /// </summary>
        private void Set_DynamicBoneParams()
        {
            _boobDynamicBones[0].enabled    = !_equipDisplay._jiggleLockArmor;
            _boobDynamicBones[1].enabled    = !_equipDisplay._jiggleLockArmor;
            _assDynamicBones[0].enabled     = _bottomWeight >= 35f;
            _assDynamicBones[1].enabled     = _bottomWeight >= 35f;
            _bellyDynamicBone[0].enabled    = _bellyWeight >= 35f;
        }

        private void Update_EarDisplays()
        {
            if (_earDisplays.Length == 0)
                return;

            // Each ear renderer is switched through its parent GameObject, so every ear variant
            // needs its own parent object. Only the selected one stays active.
            for (int i = 0; i < _earDisplays.Length; i++)
            {
                if (i != SetEarIndex)
                    _earDisplays[i].transform.parent.gameObject.SetActive(false);
                else
                    _earDisplays[i].transform.parent.gameObject.SetActive(true);
            }

            SkinnedMeshRenderer _earDisplay = _earDisplays[_setEarIndex];
            if (!_earDisplay)
                return;

            // Apply Any Changes to Ear Meshs
            _earDisplay.enabled = !_hideEars;
            // Races without an ear texture in the current skin group keep the ear material's
            // existing texture. Colour still follows the body.
            bool _hasEarTextures = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture ? true : false;
            if (_hasEarTextures)
                _earDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture;

            _earDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            _earDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            _earDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            _earDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }

        /// <summary>
        /// Uses the hair texture from the current skin group, not a per-style texture. The mesh
        /// comes from the style list, or from the helm mesh while _useHelmHair is set.
        /// </summary>
        private void Update_HairStyleDisplays()
        {
            if (_scriptablePlayerRace._hairStyleMeshes == null)
                return;

            // Texture Setting
            _hairStyleMeshRenderer.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._hairTexture;
            
            // Helm Hair Checks
            if (_useHelmHair == true)
            {
                if (_scriptablePlayerRace._hairStyleMeshes[_setHairIndex] != null)
                    _hairStyleMeshFilter.mesh = _scriptablePlayerRace._helmHairMesh;
            }
            else
                _hairStyleMeshFilter.mesh = _scriptablePlayerRace._hairStyleMeshes[_setHairIndex];

            if (_hairHueIsBodyHue == true)
            {
                _hairStyleMeshRenderer.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
                _hairStyleMeshRenderer.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
                _hairStyleMeshRenderer.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
                _hairStyleMeshRenderer.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
            }
            else
            {
                // Color Setting
                _hairStyleMeshRenderer.material.SetFloat(_HUE, _setHairColorProfile._hue);
                _hairStyleMeshRenderer.material.SetFloat(_BRIGHTNESS, _setHairColorProfile._brightness);
                _hairStyleMeshRenderer.material.SetFloat(_CONTRAST, _setHairColorProfile._contrast);
                _hairStyleMeshRenderer.material.SetFloat(_SATURATION, _setHairColorProfile._saturation);
            }
        }

        private void Update_MiscDisplays()
        {
            // Plain and skinned misc variants are handled in turn with the same index and colour
            // profile. An empty array is skipped, so a race can use either kind or both.
            if (_miscDisplays.Length != 0)
            {
                // Color Setting
                MeshRenderer _miscDisplay = _miscDisplays[_setMiscIndex];
                _miscDisplay.material.SetFloat(_HUE, _setMiscColorProfile._hue);
                _miscDisplay.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
                _miscDisplay.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
                _miscDisplay.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);

                for (int i = 0; i < _miscDisplays.Length; i++)
                {
                    if (i != _setMiscIndex)
                        _miscDisplays[i].gameObject.SetActive(false);
                    else
                        _miscDisplays[i].gameObject.SetActive(true);
                }
            }

            if (_miscSkinnedDisplays.Length != 0)
            {
                // Color Setting
                SkinnedMeshRenderer _miscDisplay = _miscSkinnedDisplays[_setMiscIndex];
                _miscDisplay.material.SetFloat(_HUE, _setMiscColorProfile._hue);
                _miscDisplay.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
                _miscDisplay.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
                _miscDisplay.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);

                for (int i = 0; i < _miscSkinnedDisplays.Length; i++)
                {
                    if (i != _setMiscIndex)
                        _miscSkinnedDisplays[i].gameObject.SetActive(false);
                    else
                        _miscSkinnedDisplays[i].gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Tail variants are toggled through their parent objects, like the ears. Texture changes
        /// only when the skin group has a tail texture, and colour only when _tailIsBodyColor is
        /// set.
        /// </summary>
        private void Update_TailDisplays()
        {
            if (_tailDisplays.Length == 0)
                return;

            for (int i = 0; i < _tailDisplays.Length; i++)
            {
                if (i != _setTailIndex)
                    _tailDisplays[i].transform.parent.gameObject.SetActive(false);
                else
                    _tailDisplays[i].transform.parent.gameObject.SetActive(true);
            }

            SkinnedMeshRenderer _tailDisplay = _tailDisplays[_setTailIndex];
            
            // Texture Setting
            if (_scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture)
                _tailDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture;

            // Color Setting
            if (_tailIsBodyColor)
            {
                _tailDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
                _tailDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
                _tailDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
                _tailDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
            }
        }
        #endregion

        #region Expression
        /// <summary>
        /// A duration of zero or less makes the expression stay until changed. A positive duration
        /// starts a fresh countdown, so calling again during an expression restarts its timer. The
        /// new state shows on the next Update through Handle_CharacterExpression.
        /// </summary>
        public void Set_EyeCondition(EyeCondition _eyeCondition, float _time)
        {
            if (_time <= 0f)
                _time = 0f;

            _eyeConditionIsInfinite     = (_time <= 0f ? true : false);
            _currentEyeCondition        = _eyeCondition;
            _eyeConditionBuffer         = _time;
            _currentEyeConditionBuffer  = 0f;
        }
        /// <summary>
        /// Works the same way as Set_EyeCondition, but for the mouth state and its timer.
        /// </summary>
        public void Set_MouthCondition(MouthCondition _mouthCondition, float _time)
        {
            if (_time <= 0f)
                _time = 0f;

            _mouthConditionIsInfinite       = (_time <= 0f ? true : false);
            _currentMouthCondition          = _mouthCondition;
            _mouthConditionBuffer           = _time;
            _currentMouthConditionBuffer    = 0f;
        }
        /// <summary>
        /// Returns both states to neutral and clears the infinite flags. The timer fields are left
        /// as they were, which does not matter because neutral states are never timed back.
        /// </summary>
        public void Reset_Expression()
        {
            _eyeConditionIsInfinite     = false;
            _mouthConditionIsInfinite   = false;
            _currentEyeCondition        = EyeCondition.Center;
            _currentMouthCondition      = MouthCondition.Closed;
        }
        #endregion
}
