/*
 * Drives a character model's equipment visuals every frame. It reads the helm, chest, leggings,
 * cape, shield and weapon slots of a PlayerEquipment and prefers each slot's vanity item over its
 * base item. It then swaps meshes, textures and the hue, saturation, brightness and contrast
 * floats on renderers wired in the Inspector. Update runs Apply_EquipmentVisualDisplay, which
 * gates on map instance, resolves the equipment and combat components lazily, refreshes armor and
 * weapons through Check_ObtainEquipment, drives two animator layers, counts down two hide timers
 * and copies body blend-shape weights from PlayerRaceModel onto the overlay meshes. The Apply and
 * Remove methods share cached state (_cullUpperLegs, _cachedLegs, _cachedChestpiece), so removing
 * one piece can restore or re-apply another.
 */
using UnityEngine;

public class RaceModelEquipDisplay : MonoBehaviour
{
    /// <summary>
    /// Filled in lazily by Check_ObtainEquipment. On the call that finds it, no slots are
    /// processed, so armor first appears one frame later.
    /// </summary>
    private PlayerEquipment _pEquip;
    private PlayerRaceModel _pRM;
    /// <summary>
    /// Filled in lazily by Check_WeaponDisplay, which also only locates it on its first pass. While
    /// it is null, the animator and weapon code falls back to Player._mainPlayer or to
    /// _scriptWeaponType.
    /// </summary>
    private PlayerCombat _pCombat;
    private RenderModify _rendModify;
    /// <summary>
    /// Shader property IDs are resolved once per type, so the many per-frame SetFloat and SetColor
    /// calls below skip string lookups. _TINT is only ever set to Color.clear or Color.white, to
    /// hide or restore leg materials.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// When true, equipment and combat come from Player._mainPlayer instead of the parent
    /// hierarchy. This lets a display that is not under a Player mirror the local player;
    /// Player._mainPlayer must then exist when the lookup runs.
    /// </summary>
    public bool _locateLocalPlayerEquipment = false;
    public bool _disableVanity = false;

    [Header("Armor Overlay / Meshes")]
    public SkinnedMeshRenderer _armorBodyMesh = null;
    public SkinnedMeshRenderer _armorArmMesh = null;
    public SkinnedMeshRenderer _armorBoobMesh = null;
    public SkinnedMeshRenderer _armorFeetMesh = null;

    [Space]
    [SerializeField]
    private Texture _clearTexture = null;

    [Header("Armor Dye Display")]
    [HideInInspector]
    public int _helmDyeIndex = 0;
    [HideInInspector]
    public int _chestDyeIndex = 0;
    [HideInInspector]
    public int _legsDyeIndex = 0;
    [HideInInspector]
    public int _capeDyeIndex = 0;

    [Header("Underwear Texture")]
    public Texture _underwearTexture_boob = null;

    public Texture _underwearTexture_bottom = null;
    public Texture _underwearTexture_bottomMidWeight = null;
    public Texture _underwearTexutre_bottomLowWeight = null;

    [Header("Helm Display Rendering")]
    public MeshFilter _helmMesh = null;

    /// <summary>
    /// When true, the body meshes carry an extra head shape. The hip shape moves from index 4 to 5,
    /// and the helm writes its blend value to base-body index 4.
    /// </summary>
    public bool _hasHeadBlendWeights = false;
    public bool _hideHelmVisual = false;

    [Header("Chestpiece Display Rendering")]
    public MeshFilter _neckCollarMesh = null;

    public SkinnedMeshRenderer _chestPieceMeshRender = null;
    public SkinnedMeshRenderer _chestPieceLegRender = null;
    public SkinnedMeshRenderer _robeSkirtMeshRender = null;
    public SkinnedMeshRenderer _armCuffMeshRender = null;
    /// <summary>
    /// Element 0 is treated as the left pad and element 1 as the right pad by the shoulder-pad
    /// switch. Both entries must be set and carry a MeshRenderer.
    /// </summary>
    public MeshFilter[] _shoulderPadRenders = new MeshFilter[2];

    /// <summary>
    /// When true, a chest piece with _textureArms leaves the arm overlay textures exactly as they
    /// were, instead of texturing them.
    /// </summary>
    public bool _preventArmTexturing = false;
    public bool _jiggleLockArmor = false;
    /// <summary>
    /// Copied from the chest piece's _lockBoobs and reset by Remove_ChestPieceDisplay. While true,
    /// Update keeps animator layer 6 in "Boob_Armor" whatever weapon is held.
    /// </summary>
    private bool _usingBoobLockArmor = false;
    /// <summary>
    /// True when boobs are displayed and the race's chest render has an override mesh. Update then
    /// writes only blend index 0, with the boob weight, instead of belly, bottom and torso.
    /// </summary>
    private bool _usingBoobOverrideChestMesh = false;
    public bool _hideChestVisual = false;
    /// <summary>
    /// Last chest piece applied; null after Remove_ChestPieceDisplay. Remove_LeggingsDisplay reads
    /// it to keep leg materials clear while the chest piece supplies its own leg overlay.
    /// </summary>
    private ScriptableChestpiece _cachedChestpiece = null;

    [Header("Legging Display Rendering")]
    public SkinnedMeshRenderer _legPieceMeshRender_01 = null;

    public SkinnedMeshRenderer _legPieceMeshRender_02 = null;
    public SkinnedMeshRenderer _legPieceMeshRender_03 = null;
    public SkinnedMeshRenderer _legPieceMeshRender_04 = null;
    /// <summary>
    /// True while a robe skirt has hidden the upper legs by setting their tint to Color.clear.
    /// Whichever code later restores the tint to Color.white resets it, so the restore runs once
    /// per cull.
    /// </summary>
    private bool _cullUpperLegs = false;
    public bool _hideLeggingsVisual = false;

    [Header("Cape Display Rendering")]
    public SkinnedMeshRenderer _capeMeshRender = null;

    public bool _hideCapeVisual = false;

    private ScriptableArmorDye _helmDye = null;
    private ScriptableArmorDye _chestDye = null;
    private ScriptableArmorDye _legsDye = null;
    /// <summary>
    /// Last leggings applied; null after Remove_LeggingsDisplay. Remove_ChestPieceDisplay
    /// re-applies these after resetting leg tints, which puts the leggings' textures back on the
    /// shared leg materials.
    /// </summary>
    private ScriptableArmor _cachedLegs;

    public Transform _backWeaponRenderContainer;

    public Transform _rightHandWeaponRenderContainer;
    public Transform _leftHandWeaponRenderContainer;
    [Space]
    public MeshRenderer _rightHandWeaponRender;

    public MeshRenderer _leftHandWeaponRender;
    [SerializeField]
    MeshRenderer _rightHandGlowRender;
    [SerializeField]
    MeshRenderer _leftHandGlowRender;
    [Space]
    public MeshRenderer[] _backWeaponRenders;

    public MeshRenderer[] _backWeaponGlowRenders;
    [Header("Weapon Mesh Display")]
    public ScriptableWeaponType _scriptWeaponType = null;
    /// <summary>
    /// Countdown timers in seconds; Update lowers them by frame time and clamps them at 0. The
    /// taken-out buffer is set to 0.85 while a cast with _hideWeapon is running. While it is
    /// positive, hand weapons stay hidden and the shield is drawn put away. A positive put-away
    /// buffer skips the back-weapon display during that window.
    /// </summary>
    public float _hideTakenOutWeaponBuffer = 0f;
    public float _hidePutAwayWeaponBuffer = 0f;

    [Header("Shield Display")]
    public MeshRenderer _putAwayShieldRender;

    public MeshRenderer _takenOutShieldRender;
    [Space]
    public MeshRenderer _putAwayShieldGlowRender;

    public MeshRenderer _takenOutShieldGlowRender;
    /// <summary>
    /// Set by Apply_ShieldDisplay and cleared by Remove_ShieldDisplay. Both Display_* methods do
    /// nothing while it is null.
    /// </summary>
    public ScriptableShield _cachedScriptShield = null;

    void Awake()
    {
        // Both are fetched from this same GameObject, not from parents. The rest of the class
        // dereferences them without checks, so the object must also carry PlayerRaceModel and
        // RenderModify.
        _pRM = GetComponent<PlayerRaceModel>();
        _rendModify = GetComponent<RenderModify>();

        // Every back-weapon renderer is switched on here. They are only hidden again when
        // Remove_WeaponDisplay runs during a weapon refresh.
        for (int i = 0; i < _backWeaponRenders.Length; i++)
        {
            _backWeaponRenders[i].gameObject.SetActive(true);
        }
    }

    void Start()
    {
        // Runs once. It registers the hand, shield and back weapon renderers with RenderModify's
        // dynamic list and hides both shield renderers until a shield is applied. Glow renderers
        // are not registered. Calling it again would add the same renderers a second time.
        Apply_WeaponMeshesToRenderModifier();
    }

    void Update()
    {
        // The whole equipment state is re-applied every frame with no change detection. Material,
        // mesh and animator writes therefore repeat each frame, even when nothing has changed.
        Apply_EquipmentVisualDisplay();
    }

    private void Apply_EquipmentVisualDisplay()
    {
        // Remote players on another map instance are skipped completely. Their hide timers do not
        // count down and their visuals freeze until they share the main player's instance again.
        if (!Check_MainPlayerEquipVisualCheck())
            return;

        // The weapon type comes from the parent PlayerCombat when there is one, otherwise from the
        // main player. A character-creation display without combat keeps whatever
        // _scriptWeaponType already held, which can be the Inspector value.
        if (GetComponentInParent<PlayerCombat>())
            _scriptWeaponType = GetComponentInParent<PlayerCombat>()._currentScriptableWeaponType;
        else
        {
            if (Player._mainPlayer && !_pRM._isCharacterCreationDisplay)
            {
                _scriptWeaponType = Player._mainPlayer._pCombat._currentScriptableWeaponType;
            }
        }

        // Slots are refreshed before the animator checks, so _usingBoobLockArmor and _pCombat
        // reflect the chest and weapon applied this frame.
        Check_ObtainEquipment();

        bool _boobsEnabled = _pRM._displayBoobs;

        _armorBoobMesh.enabled = _boobsEnabled;

        // Layer 2 holds the weapon-hold states (such as "Hold_None"). Layer 6 switches between
        // "Empty" and "Boob_Armor". Both are read before any CrossFade this frame.
        AnimatorStateInfo currentBaseState = _pRM._raceAnimator.GetCurrentAnimatorStateInfo(2);
        AnimatorStateInfo currentBaseState2 = _pRM._raceAnimator.GetCurrentAnimatorStateInfo(6);

        // A locking chest, or a weapon type with _lockBoobOnTakeOut, forces layer 6 to
        // "Boob_Armor". The weapon counts when it is drawn per PlayerCombat, or, with no combat
        // component, when layer 2 is not in "Hold_None". Otherwise the layer returns to "Empty".
        // The state checks keep the zero-length CrossFade from restarting the clip every frame.
        if (_usingBoobLockArmor)
        {
            if (currentBaseState2.IsName("Empty"))
            {
                _pRM._raceAnimator.CrossFade("Boob_Armor", 0f, 6);
            }
        }
        else
        {
            // Example: a non-locking chest and a sword type with _lockBoobOnTakeOut. Drawing it
            // moves layer 6 from "Empty" to "Boob_Armor". Sheathing it skips both weapon branches,
            // so the last branch fades back to "Empty".
            if (_pCombat && _pCombat._currentScriptableWeaponType._lockBoobOnTakeOut && _pCombat._currentSheathCondition == WeaponSheatheCondition.TAKEN_OUT)
            {
                if (currentBaseState2.IsName("Empty"))
                {
                    _pRM._raceAnimator.CrossFade("Boob_Armor", 0f, 6);
                }
            }
            else if (!_pCombat && !currentBaseState.IsName("Hold_None") && _scriptWeaponType._lockBoobOnTakeOut)
            {
                if (currentBaseState2.IsName("Empty"))
                {
                    _pRM._raceAnimator.CrossFade("Boob_Armor", 0f, 6);
                }
            }
            else if (currentBaseState2.IsName("Boob_Armor"))
            {
                _pRM._raceAnimator.CrossFade("Empty", 0f, 6);
            }
        }

        // Example: after a hiding cast sets 0.85, the buffer reaches 0 after roughly 51 frames at
        // 60 fps (0.85 × 60). The clamp makes it land exactly on 0, so later "> 0" and "<= 0"
        // tests split cleanly.
        if (_hideTakenOutWeaponBuffer > 0f)
        {
            _hideTakenOutWeaponBuffer -= Time.deltaTime;
        }
        if (_hideTakenOutWeaponBuffer < 0f)
        {
            _hideTakenOutWeaponBuffer = 0f;
        }
        if (_hidePutAwayWeaponBuffer > 0f)
        {
            _hidePutAwayWeaponBuffer -= Time.deltaTime;
        }
        if (_hidePutAwayWeaponBuffer < 0f)
        {
            _hidePutAwayWeaponBuffer = 0f;
        }

        // Character-creation displays stop after the animator and timers. The blend-shape copying
        // below, and the buffering-status weapon removal, are skipped for them.
        if (_pRM._isCharacterCreationDisplay)
            return;

        // While the owning Player is in buffering status, weapons are hidden every frame. The slot
        // refresh earlier in this frame has already run, so a redisplay only comes on the next
        // frame once buffering ends.
        if (GetComponentInParent<Player>())
        {
            Player _p = GetComponentInParent<Player>();
            if (_p._bufferingStatus)
            {
                Remove_WeaponDisplay();
            }
        }

        // Overlays must deform with the base body, so its shape weights are copied each frame. The
        // index order differs per mesh: the body and chest-leg overlays use 0 belly, 1 bottom, 2
        // torso and 3 muzzle, while the robe skirt uses 0 bottom and 1 belly.
        _armorArmMesh.SetBlendShapeWeight(0, _pRM._armWeight);
        _armorBodyMesh.SetBlendShapeWeight(0, _pRM._bellyWeight);
        _armorBodyMesh.SetBlendShapeWeight(1, _pRM._bottomWeight);
        _armorBodyMesh.SetBlendShapeWeight(2, _pRM._torsoWeight);
        _armorBodyMesh.SetBlendShapeWeight(3, _pRM._muzzleWeight);
        _armorBoobMesh.SetBlendShapeWeight(0, _pRM._boobWeight);

        _chestPieceLegRender.SetBlendShapeWeight(0, _pRM._bellyWeight);
        _chestPieceLegRender.SetBlendShapeWeight(1, _pRM._bottomWeight);
        _chestPieceLegRender.SetBlendShapeWeight(2, _pRM._torsoWeight);
        _chestPieceLegRender.SetBlendShapeWeight(3, _pRM._muzzleWeight);

        _robeSkirtMeshRender.SetBlendShapeWeight(0, _pRM._bottomWeight);
        _robeSkirtMeshRender.SetBlendShapeWeight(1, _pRM._bellyWeight);

        // A negative bottom weight drives a separate hip shape by its magnitude. Example: bottom
        // weight -30 without head weights sets index 1 to 0, index 4 to 30 and skirt index 2 to
        // 30. A bottom weight of 0 or more sets the hip shapes to 0.
        int _hipIndex = 4;
        if (_hasHeadBlendWeights)
        {
            _hipIndex = 5;
        }

        if (_pRM._bottomWeight < 0)
        {
            _armorBodyMesh.SetBlendShapeWeight(1, 0);
            _chestPieceLegRender.SetBlendShapeWeight(1, 0);
            _robeSkirtMeshRender.SetBlendShapeWeight(0, 0);

            _armorBodyMesh.SetBlendShapeWeight(_hipIndex, _pRM._bottomWeight * -1f);
            _chestPieceLegRender.SetBlendShapeWeight(_hipIndex, _pRM._bottomWeight * -1f);
            _robeSkirtMeshRender.SetBlendShapeWeight(2, _pRM._bottomWeight * -1f);
        }
        else
        {
            _armorBodyMesh.SetBlendShapeWeight(_hipIndex, 0);
            _chestPieceLegRender.SetBlendShapeWeight(_hipIndex, 0);
            _robeSkirtMeshRender.SetBlendShapeWeight(2, 0);
        }

        // Chest piece weights are written only while its object is active in the hierarchy. The
        // override mesh takes just index 0, fed by the boob weight.
        if (_chestPieceMeshRender.gameObject.activeInHierarchy)
        {
            if (!_usingBoobOverrideChestMesh)
            {
                _chestPieceMeshRender.SetBlendShapeWeight(0, _pRM._bellyWeight);
                _chestPieceMeshRender.SetBlendShapeWeight(1, _pRM._bottomWeight);
                _chestPieceMeshRender.SetBlendShapeWeight(2, _pRM._torsoWeight);
            }
            else
            {
                _chestPieceMeshRender.SetBlendShapeWeight(0, _pRM._boobWeight);
            }
        }

        // Leg pieces get their weights only when active; the arm cuff is written whatever its
        // active state.
        Check_Legs_Display();
        _armCuffMeshRender.SetBlendShapeWeight(0, _pRM._armWeight);
    }

    /// <summary>
    /// Returns false only when the display belongs to a non-local Player, a main player exists, and
    /// the two are on different map instances. Displays with no Player parent always pass.
    /// </summary>
    private bool Check_MainPlayerEquipVisualCheck()
    {
        if (GetComponentInParent<Player>())
        {
            Player _p = GetComponentInParent<Player>();
            if (!_p.isLocalPlayer && Player._mainPlayer)
            {
                if (Player._mainPlayer.Network_playerMapInstance != _p.Network_playerMapInstance)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The first call only finds _pEquip; slots are processed from the next call onward. Each slot
    /// name must exist as a key in _equips, or the dictionary lookup throws. With
    /// _locateLocalPlayerEquipment, Player._mainPlayer must be set at that moment.
    /// </summary>
    private void Check_ObtainEquipment()
    {
        if (!_pEquip)
        {
            if (!_locateLocalPlayerEquipment)
            {
                _pEquip = GetComponentInParent<PlayerEquipment>();
            }
            else
            {
                _pEquip = Player._mainPlayer.GetComponent<PlayerEquipment>();
            }
        }
        else
        {
            // Each armor slot follows the same pattern. If either the base or the vanity item is
            // set, the vanity item wins, and the hide flag sends the slot to its Remove method. An
            // empty slot also calls Remove, every frame.
            if (_pEquip._equips["Helm"]._scriptableEquip || _pEquip._equips["Helm"]._vanityEquip)
            {
                // Helm and cape also toggle their mesh object from the hide flag. Chest and
                // leggings rely on their Apply and Remove methods for visibility.
                _helmMesh.gameObject.SetActive(!_hideHelmVisual);
                if (_hideHelmVisual)
                {
                    Remove_HelmDisplay();
                }
                else
                {
                    // The item in this slot must be a ScriptableArmor or the cast throws. A null
                    // base with a vanity item set still works, because the vanity item replaces it
                    // before use.
                    ScriptableArmor _helmArmor = (ScriptableArmor)_pEquip._equips["Helm"]._scriptableEquip;
                    if (_pEquip._equips["Helm"]._vanityEquip)
                    {
                        _helmArmor = (ScriptableArmor)_pEquip._equips["Helm"]._vanityEquip;
                    }
                    Apply_ArmorDisplay(_helmArmor);
                }
            }
            else
            {
                Remove_HelmDisplay();
            }

            if (_pEquip._equips["Chest"]._scriptableEquip || _pEquip._equips["Chest"]._vanityEquip)
            {
                if (_hideChestVisual)
                {
                    Remove_ChestPieceDisplay();
                }
                else
                {
                    ScriptableArmor _chestArmor = (ScriptableArmor)_pEquip._equips["Chest"]._scriptableEquip;
                    if (_pEquip._equips["Chest"]._vanityEquip)
                    {
                        _chestArmor = (ScriptableArmor)_pEquip._equips["Chest"]._vanityEquip;
                    }
                    Apply_ArmorDisplay(_chestArmor);
                }
            }
            else
            {
                Remove_ChestPieceDisplay();
            }

            if (_pEquip._equips["Leggings"]._scriptableEquip || _pEquip._equips["Leggings"]._vanityEquip)
            {
                if (_hideLeggingsVisual)
                {
                    Remove_LeggingsDisplay();
                }
                else
                {
                    ScriptableArmor _legsArmor = (ScriptableArmor)_pEquip._equips["Leggings"]._scriptableEquip;
                    if (_pEquip._equips["Leggings"]._vanityEquip)
                    {
                        _legsArmor = (ScriptableArmor)_pEquip._equips["Leggings"]._vanityEquip;
                    }
                    Apply_ArmorDisplay(_legsArmor);
                }
            }
            else
            {
                Remove_LeggingsDisplay();
            }

            if (_pEquip._equips["Cape"]._scriptableEquip || _pEquip._equips["Cape"]._vanityEquip)
            {
                _capeMeshRender.gameObject.SetActive(!_hideCapeVisual);
                if (_hideCapeVisual)
                {
                    Remove_CapeDisplay();
                }
                else
                {
                    ScriptableArmor _capeArmor = (ScriptableArmor)_pEquip._equips["Cape"]._scriptableEquip;
                    if (_pEquip._equips["Cape"]._vanityEquip)
                    {
                        _capeArmor = (ScriptableArmor)_pEquip._equips["Cape"]._vanityEquip;
                    }
                    Apply_ArmorDisplay(_capeArmor);
                }
            }
            else
            {
                Remove_CapeDisplay();
            }

            // The shield is handled before the weapon. It uses the _scriptWeaponType that
            // Apply_EquipmentVisualDisplay took from combat earlier in this frame.
            Check_WeaponShield_Display();
            Check_WeaponDisplay();
        }
    }

    private void Check_WeaponShield_Display()
    {
        // A slot with an item but no held-item record neither applies nor removes the shield, so
        // the previous shield visuals stay.
        if (_pEquip._equips["Shield"]._scriptableEquip || _pEquip._equips["Shield"]._vanityEquip)
        {
            ScriptableShield _scriptShield = (ScriptableShield)_pEquip._equips["Shield"]._scriptableEquip;
            if (_pEquip._equips["Shield"]._vanityEquip)
            {
                _scriptShield = (ScriptableShield)_pEquip._equips["Shield"]._vanityEquip;
            }

            if (_scriptShield != null && _pEquip._equips["Shield"]._heldItem != null)
            {
                // The held item's modifier index passes through unchanged. The display methods
                // show a glow only for values above -1.
                Apply_ShieldDisplay(_scriptShield, _pEquip._equips["Shield"]._heldItem._modifierIndex);
            }
        }
        else
        {
            Remove_ShieldDisplay();
        }
    }

    /// <summary>
    /// The first call only finds _pCombat; from then on it picks the alt slot while
    /// _isUsingAltWeapon is set and the main slot otherwise. An empty chosen slot leaves the weapon
    /// null and the modifier index -1. Apply_WeaponDisplay then returns at once, keeping the
    /// previous weapon visuals.
    /// </summary>
    private void Check_WeaponDisplay()
    {
        if (!_pCombat)
        {
            if (!_locateLocalPlayerEquipment)
            {
                _pCombat = GetComponentInParent<PlayerCombat>();
            }
            else
            {
                _pCombat = Player._mainPlayer.GetComponentInParent<PlayerCombat>();
            }
        }
        else
        {
            ScriptableWeapon _scriptWeapon = null;
            int _modifierIndex = -1;
            if (_pCombat._isUsingAltWeapon && _pEquip._equips["Alt Weapon"]._scriptableEquip)
            {
                _scriptWeapon = (ScriptableWeapon)_pEquip._equips["Alt Weapon"]._scriptableEquip;
                _modifierIndex = _pEquip._equips["Alt Weapon"]._heldItem._modifierIndex;
            }
            if (!_pCombat._isUsingAltWeapon && _pEquip._equips["Weapon"]._scriptableEquip)
            {
                _scriptWeapon = (ScriptableWeapon)_pEquip._equips["Weapon"]._scriptableEquip;
                _modifierIndex = _pEquip._equips["Weapon"]._heldItem._modifierIndex;
            }
            Apply_WeaponDisplay(_scriptWeapon, _modifierIndex);
        }
    }

    /// <summary>
    /// Only active leg pieces receive weights, at index 0 bottom and index 1 belly. Pieces hidden
    /// by a robe skirt or by empty leggings are skipped.
    /// </summary>
    private void Check_Legs_Display()
    {
        if (_legPieceMeshRender_01.gameObject.activeInHierarchy)
        {
            _legPieceMeshRender_01.SetBlendShapeWeight(0, _pRM._bottomWeight);
            _legPieceMeshRender_01.SetBlendShapeWeight(1, _pRM._bellyWeight);
        }
        if (_legPieceMeshRender_02.gameObject.activeInHierarchy)
        {
            _legPieceMeshRender_02.SetBlendShapeWeight(0, _pRM._bottomWeight);
            _legPieceMeshRender_02.SetBlendShapeWeight(1, _pRM._bellyWeight);
        }
        if (_legPieceMeshRender_03.gameObject.activeInHierarchy)
        {
            _legPieceMeshRender_03.SetBlendShapeWeight(0, _pRM._bottomWeight);
            _legPieceMeshRender_03.SetBlendShapeWeight(1, _pRM._bellyWeight);
        }
        if (_legPieceMeshRender_04.gameObject.activeInHierarchy)
        {
            _legPieceMeshRender_04.SetBlendShapeWeight(0, _pRM._bottomWeight);
            _legPieceMeshRender_04.SetBlendShapeWeight(1, _pRM._bellyWeight);
        }
    }

    /// <summary>
    /// A linear search compares each entry's race to the player's race by reference and returns the
    /// first match. It returns null when none matches. Every caller dereferences the result
    /// directly, so each render asset needs an entry for every race that can wear it.
    /// </summary>
    private RaceArmorRender Retrieve_RaceArmorRender(RaceArmorRender[] _armorRenders)
    {
        for (int i = 0; i < _armorRenders.Length; i++)
        {
            if (_armorRenders[i]._scriptableRace == _pRM._scriptablePlayerRace)
            {
                return _armorRenders[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The armor kind is chosen by exact runtime type, so only those four types match a branch. The
    /// colour starts from the armor's own params. A dyeable piece switches to the default dye, and
    /// the slot's dye then overrides that when it is non-null. Example: a dyeable chest with a dye
    /// at _chestDyeIndex uses that dye's four values; a non-dyeable one keeps _colorAdjustParams.
    /// The cape branch ignores all of this.
    /// </summary>
    public void Apply_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        // setup procedure
        _helmDye = GameManager._current._statLogics._armorDyes[_helmDyeIndex];
        _chestDye = GameManager._current._statLogics._armorDyes[_chestDyeIndex];
        _legsDye = GameManager._current._statLogics._armorDyes[_legsDyeIndex];

        bool _boobsEnabled = _pRM._displayBoobs;

        ScriptablePlayerRace _raceEntry = _pRM._scriptablePlayerRace;

        // Renderer.materials returns the renderer's own instanced materials in a new array.
        // Setting properties on those elements changes what the renderer draws, so most branches
        // never assign the array back.
        Material[] _bodyMats = _pRM._baseBodyMesh.materials;
        Material[] _legOverlayMats = _chestPieceLegRender.materials;

        Material[] _armorBodymats = _armorBodyMesh.materials;

        Material[] _armorFeetMats = _armorFeetMesh.materials;

        Material[] _armorBoobMats = _armorBoobMesh.materials;

        // These starting values are overwritten in both branches below. The net result is the
        // armor's params unless the piece is dyeable.
        float h = _scriptArmor._colorAdjustParams._hue;
        float s = _scriptArmor._colorAdjustParams._saturation;
        float b = _scriptArmor._colorAdjustParams._brightness;
        float c = _scriptArmor._colorAdjustParams._contrast;

        if (_scriptArmor._canDyeArmor)
        {
            // default settings
            h = GameManager._current._statLogics._defaultArmorDye._dyeParams._hue;
            s = GameManager._current._statLogics._defaultArmorDye._dyeParams._saturation;
            b = GameManager._current._statLogics._defaultArmorDye._dyeParams._brightness;
            c = GameManager._current._statLogics._defaultArmorDye._dyeParams._contrast;
        }
        else
        {
            // script armor piece settings
            h = _scriptArmor._colorAdjustParams._hue;
            s = _scriptArmor._colorAdjustParams._saturation;
            b = _scriptArmor._colorAdjustParams._brightness;
            c = _scriptArmor._colorAdjustParams._contrast;
        }

        // helm, chestpiece, legpieces, cape
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            ScriptableHelm _scriptHelm = (ScriptableHelm)_scriptArmor;

            if (_scriptArmor._canDyeArmor)
            {
                if (_helmDye != null)
                {
                    h = _helmDye._dyeParams._hue;
                    s = _helmDye._dyeParams._saturation;
                    b = _helmDye._dyeParams._brightness;
                    c = _helmDye._dyeParams._contrast;
                }
            }

            // The helm object is visible only when the helm has a render asset.
            _helmMesh.gameObject.SetActive(_scriptHelm._helmRender ? true : false);
            if (_scriptHelm._helmRender)
            {
                RaceArmorRender _raceSetting = Retrieve_RaceArmorRender(_scriptHelm._helmRender._raceArmorRenders);

                Transform _helmTransformMesh = _helmMesh.transform;

                // An override mesh replaces the race mesh. The position, rotation and scale still
                // come from the race entry, so that entry is needed either way.
                if (_scriptHelm._helmOverrideMesh)
                {
                    _helmMesh.mesh = _scriptHelm._helmOverrideMesh;
                }
                else
                {
                    _helmMesh.mesh = _raceSetting._raceArmorMesh;
                }

                _helmTransformMesh.localPosition = _raceSetting._meshPosition;
                _helmTransformMesh.localRotation = Quaternion.Euler(_raceSetting._meshRotation);
                _helmTransformMesh.localScale = _raceSetting._meshScale;
            }

            // display hair index
            if (_pRM._scriptablePlayerRace._hairStyleMeshes != null)
            {
                _pRM._useHelmHair = _scriptHelm._useHelmHairDisplay;
            }

            // display misc index
            if (_pRM._miscSkinnedDisplays.Length == 0)
            {
                _pRM._miscDisplayContainer.gameObject.SetActive(!_scriptHelm._hideMisc);
            }

            // Base-body blend index 4 takes the helm's blend value. Remove_HelmDisplay sets it
            // back to 0.
            if (_hasHeadBlendWeights)
            {
                _pRM._baseBodyMesh.SetBlendShapeWeight(4, _scriptHelm._blendHelmValue);
            }

            _pRM._hideEars = _scriptHelm._hideEars;

            MeshRenderer helmRender = _helmMesh.GetComponent<MeshRenderer>();
            // Renderer.material gives the helm renderer its own material instance, so this texture
            // and colour affect only this helm.
            helmRender.material.mainTexture = _scriptHelm._armorTexture;

            helmRender.material.SetFloat(_HUE, h);
            helmRender.material.SetFloat(_BRIGHTNESS, b);
            helmRender.material.SetFloat(_CONTRAST, c);
            helmRender.material.SetFloat(_SATURATION, s);
        }
        else if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            ScriptableChestpiece _scriptChest = (ScriptableChestpiece)_scriptArmor;

            if (_scriptArmor._canDyeArmor)
            {
                if (_chestDye != null)
                {
                    h = _chestDye._dyeParams._hue;
                    s = _chestDye._dyeParams._saturation;
                    b = _chestDye._dyeParams._brightness;
                    c = _chestDye._dyeParams._contrast;
                }
            }

            // A jiggle-locking chest disables both dynamic bones. A non-locking chest re-enables
            // them only when the jiggle settings toggle is off; with the toggle on, the bones keep
            // their current state.
            _usingBoobLockArmor = _scriptChest._lockBoobs;

            _jiggleLockArmor = _scriptChest._disableJiggleBoobBones;

            if (_jiggleLockArmor)
            {
                _pRM._boobDynamicBones[0].enabled = false;
                _pRM._boobDynamicBones[1].enabled = false;
            }
            else
            {
                // check jiggle bone settings
                if (!SettingsManager._current._jiggleBonesToggle.isOn)
                {
                    _pRM._boobDynamicBones[0].enabled = true;
                    _pRM._boobDynamicBones[1].enabled = true;
                }
            }

            {
                // textures
                Texture _boobTexture = _scriptArmor._armorTexture;
                if (_boobsEnabled && _scriptChest._boobOverrideTexture)
                {
                    _boobTexture = _scriptChest._boobOverrideTexture;
                }

                // set textures for armor override meshes
                _armorBodymats[_raceEntry._bodyMaterialIndex].mainTexture = _boobTexture;
                _armorBodymats[_raceEntry._bodyMaterialIndex].SetFloat(_HUE, h);
                _armorBodymats[_raceEntry._bodyMaterialIndex].SetFloat(_SATURATION, s);
                _armorBodymats[_raceEntry._bodyMaterialIndex].SetFloat(_BRIGHTNESS, b);
                _armorBodymats[_raceEntry._bodyMaterialIndex].SetFloat(_CONTRAST, c);

                _armorBoobMats[0].mainTexture = _boobTexture;
                _armorBoobMats[0].SetFloat(_HUE, h);
                _armorBoobMats[0].SetFloat(_SATURATION, s);
                _armorBoobMats[0].SetFloat(_BRIGHTNESS, b);
                _armorBoobMats[0].SetFloat(_CONTRAST, c);

                // Arms are textured when the chest asks for it and arm texturing is not blocked,
                // and cleared when the chest does not ask for it. With _textureArms set and
                // _preventArmTexturing true, neither branch runs and the arm textures stay as
                // before.
                if (_scriptChest._textureArms && !_preventArmTexturing)
                {
                    Material[] _materials = _armorArmMesh.materials;
                    for (int i = 0; i < _materials.Length; i++)
                    {
                        _materials[i].mainTexture = _scriptArmor._armorTexture;
                        _materials[i].SetFloat(_HUE, h);
                        _materials[i].SetFloat(_SATURATION, s);
                        _materials[i].SetFloat(_BRIGHTNESS, b);
                        _materials[i].SetFloat(_CONTRAST, c);
                    }

                    _armorArmMesh.materials = _materials;
                }
                if (!_scriptChest._textureArms)
                {
                    // clear tex
                    Material[] _materials = _armorArmMesh.materials;
                    for (int i = 0; i < _materials.Length; i++)
                    {
                        _materials[i].mainTexture = _clearTexture;
                    }

                    _armorArmMesh.materials = _materials;
                }
            }

            // LegOverlay
            _chestPieceLegRender.gameObject.SetActive(_scriptChest._legOverlayTexture == null ? false : true);
            if (_scriptChest._legOverlayTexture)
            {
                if (_robeSkirtMeshRender.gameObject.activeInHierarchy)
                {
                    _chestPieceLegRender.gameObject.SetActive(false);
                }
                else
                {
                    _legOverlayMats[_raceEntry._upperLegMaterialIndex].mainTexture = _scriptChest._legOverlayTexture;
                    _legOverlayMats[_raceEntry._upperLegMaterialIndex].SetFloat(_HUE, h);
                    _legOverlayMats[_raceEntry._upperLegMaterialIndex].SetFloat(_SATURATION, s);
                    _legOverlayMats[_raceEntry._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, b);
                    _legOverlayMats[_raceEntry._upperLegMaterialIndex].SetFloat(_CONTRAST, c);

                    _legOverlayMats[_raceEntry._lowerLegMaterialIndex].mainTexture = _scriptChest._legOverlayTexture;
                    _legOverlayMats[_raceEntry._lowerLegMaterialIndex].SetFloat(_HUE, h);
                    _legOverlayMats[_raceEntry._lowerLegMaterialIndex].SetFloat(_SATURATION, s);
                    _legOverlayMats[_raceEntry._lowerLegMaterialIndex].SetFloat(_BRIGHTNESS, b);
                    _legOverlayMats[_raceEntry._lowerLegMaterialIndex].SetFloat(_CONTRAST, c);
                }
            }

            // NeckCollar
            _neckCollarMesh.gameObject.SetActive(_scriptChest._neckCollarMesh == null ? false : true);
            if (_scriptChest._neckCollarMesh)
            {
                _neckCollarMesh.gameObject.SetActive(true);
                _neckCollarMesh.mesh = _scriptChest._neckCollarMesh;
                _neckCollarMesh.GetComponent<MeshRenderer>().material.mainTexture = _scriptChest._neckCollarTexture;
            }

            // chestPieceOverride
            _chestPieceMeshRender.gameObject.SetActive(_scriptChest._chestRenderDisplay == null ? false : true);
            if (_scriptChest._chestRenderDisplay)
            {
                RaceArmorRender _raceSettingChest = Retrieve_RaceArmorRender(_scriptChest._chestRenderDisplay._raceArmorRenders);

                Mesh _chestMesh = _raceSettingChest._raceArmorMesh;
                _usingBoobOverrideChestMesh = _boobsEnabled && _raceSettingChest._boobOverrideMesh;
                if (_usingBoobOverrideChestMesh)
                {
                    _chestMesh = _raceSettingChest._boobOverrideMesh;
                }

                // Assigning sharedMesh swaps the geometry directly; the blend weights for the new
                // mesh are written by Update on the next frame.
                _chestPieceMeshRender.sharedMesh = _chestMesh;
                _chestPieceMeshRender.material.mainTexture = _scriptChest._chestRenderTexture;
                _chestPieceMeshRender.material.SetFloat(_HUE, h);
                _chestPieceMeshRender.material.SetFloat(_SATURATION, s);
                _chestPieceMeshRender.material.SetFloat(_BRIGHTNESS, b);
                _chestPieceMeshRender.material.SetFloat(_CONTRAST, c);

                // A chest render with its own boob texture overwrites the boob overlay texture
                // that was set in the textures block above.
                if (_scriptChest._chestRenderBoobTexture)
                {
                    _armorBoobMesh.material.mainTexture = _scriptChest._chestRenderBoobTexture;
                    _armorBoobMesh.material.SetFloat(_HUE, h);
                    _armorBoobMesh.material.SetFloat(_SATURATION, s);
                    _armorBoobMesh.material.SetFloat(_BRIGHTNESS, b);
                    _armorBoobMesh.material.SetFloat(_CONTRAST, c);
                }
            }

            // RobeSkirt
            _robeSkirtMeshRender.gameObject.SetActive(_scriptChest._robeSkirtRender == null ? false : true);
            if (_scriptChest._robeSkirtRender)
            {
                RaceArmorRender _raceSetting = Retrieve_RaceArmorRender(_scriptChest._robeSkirtRender._raceArmorRenders);

                _cullUpperLegs = true;

                _legPieceMeshRender_01.gameObject.SetActive(!_cullUpperLegs);
                _legPieceMeshRender_02.gameObject.SetActive(!_cullUpperLegs);
                _legPieceMeshRender_03.gameObject.SetActive(!_cullUpperLegs);
                _legPieceMeshRender_04.gameObject.SetActive(!_cullUpperLegs);

                _robeSkirtMeshRender.sharedMesh = _raceSetting._raceArmorMesh;

                if (_scriptChest._robeSkirtTexture)
                {
                    _robeSkirtMeshRender.material.mainTexture = _scriptChest._robeSkirtTexture;
                }
                else
                {
                    _robeSkirtMeshRender.material.mainTexture = _scriptArmor._armorTexture;
                }

                _robeSkirtMeshRender.material.SetFloat(_HUE, h);
                _robeSkirtMeshRender.material.SetFloat(_SATURATION, s);
                _robeSkirtMeshRender.material.SetFloat(_BRIGHTNESS, b);
                _robeSkirtMeshRender.material.SetFloat(_CONTRAST, c);

                _bodyMats[_raceEntry._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
                _armorBodymats[_raceEntry._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
            }
            else
            {
                // A chest without a skirt restores the white upper-leg tint once, only if a
                // previous skirt had culled it.
                if (_cullUpperLegs)
                {
                    _bodyMats[_raceEntry._upperLegMaterialIndex].SetColor(_TINT, Color.white);
                    _armorBodymats[_raceEntry._upperLegMaterialIndex].SetColor(_TINT, Color.white);
                    _cullUpperLegs = false;
                }
            }

            // ArmCuff
            _armCuffMeshRender.gameObject.SetActive(_scriptChest._armCuffRender == null ? false : true);
            if (_scriptChest._armCuffRender)
            {
                RaceArmorRender _raceSetting = Retrieve_RaceArmorRender(_scriptChest._armCuffRender._raceArmorRenders);

                _armCuffMeshRender.sharedMesh = _raceSetting._raceArmorMesh;

                _armCuffMeshRender.material.mainTexture = _scriptArmor._armorTexture;
                _armCuffMeshRender.material.SetFloat(_HUE, h);
                _armCuffMeshRender.material.SetFloat(_SATURATION, s);
                _armCuffMeshRender.material.SetFloat(_BRIGHTNESS, b);
                _armCuffMeshRender.material.SetFloat(_CONTRAST, c);
            }

            // ShoulderPadRenders
            MeshRenderer _renderLeftShoulder = _shoulderPadRenders[0].GetComponent<MeshRenderer>();
            MeshRenderer _renderRightShoulder = _shoulderPadRenders[1].GetComponent<MeshRenderer>();
            switch (_scriptChest._shoulderPadDisplayType)
            {
                case ScriptableChestpiece.ShoulderPadDisplayType.None:
                    {
                        _shoulderPadRenders[0].gameObject.SetActive(false);
                        _shoulderPadRenders[1].gameObject.SetActive(false);
                        break;
                    }
                case ScriptableChestpiece.ShoulderPadDisplayType.Both:
                    {
                        _shoulderPadRenders[0].gameObject.SetActive(true);
                        _shoulderPadRenders[1].gameObject.SetActive(true);
                        break;
                    }
                case ScriptableChestpiece.ShoulderPadDisplayType.Left:
                    {
                        _shoulderPadRenders[0].gameObject.SetActive(true);
                        _shoulderPadRenders[1].gameObject.SetActive(false);
                        break;
                    }
                case ScriptableChestpiece.ShoulderPadDisplayType.Right:
                    {
                        _shoulderPadRenders[0].gameObject.SetActive(false);
                        _shoulderPadRenders[1].gameObject.SetActive(true);
                        break;
                    }
            }
            if (_scriptChest._shoulderpadMesh)
            {
                _shoulderPadRenders[0].mesh = _scriptChest._shoulderpadMesh;
                _shoulderPadRenders[1].mesh = _scriptChest._shoulderpadMesh;

                _renderLeftShoulder.material.mainTexture = _scriptChest._shoulderpadTexture;
                _renderRightShoulder.material.mainTexture = _scriptChest._shoulderpadTexture;
            }

            // Cached so Remove_LeggingsDisplay can check the chest's leg overlay.
            _cachedChestpiece = _scriptChest;
        }
        else if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            ScriptableLeggings _scriptLeggings = (ScriptableLeggings)_scriptArmor;

            // The leggings are cached before any material work so Remove_ChestPieceDisplay can
            // re-apply them.
            _cachedLegs = _scriptArmor;

            if (_scriptArmor._canDyeArmor)
            {
                if (_legsDye != null)
                {
                    h = _legsDye._dyeParams._hue;
                    s = _legsDye._dyeParams._saturation;
                    b = _legsDye._dyeParams._brightness;
                    c = _legsDye._dyeParams._contrast;
                }
            }

            // Lowerleg
            if (!_scriptLeggings._textureUpperLegOnly)
            {
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].SetFloat(_HUE, h);
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].SetFloat(_SATURATION, s);
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].SetFloat(_BRIGHTNESS, b);
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].SetFloat(_CONTRAST, c);
            }
            else
            {
                _armorBodymats[_raceEntry._lowerLegMaterialIndex].mainTexture = _clearTexture;
            }

            // Upperleg
            if (_robeSkirtMeshRender.gameObject.activeInHierarchy)
            {
                _legPieceMeshRender_01.gameObject.SetActive(false);
                _legPieceMeshRender_02.gameObject.SetActive(false);
                _legPieceMeshRender_03.gameObject.SetActive(false);
                _legPieceMeshRender_04.gameObject.SetActive(false);
            }
            else
            {
                _armorBodymats[_raceEntry._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                _armorBodymats[_raceEntry._upperLegMaterialIndex].SetFloat(_HUE, h);
                _armorBodymats[_raceEntry._upperLegMaterialIndex].SetFloat(_SATURATION, s);
                _armorBodymats[_raceEntry._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, b);
                _armorBodymats[_raceEntry._upperLegMaterialIndex].SetFloat(_CONTRAST, c);

                // LegPieceDisplay_01
                _legPieceMeshRender_01.gameObject.SetActive(_scriptLeggings._legPieceRender_01 == null ? false : true);
                _legPieceMeshRender_02.gameObject.SetActive(_scriptLeggings._legPieceRender_02 == null ? false : true);
                _legPieceMeshRender_03.gameObject.SetActive(_scriptLeggings._legPieceRender_03 == null ? false : true);
                _legPieceMeshRender_04.gameObject.SetActive(_scriptLeggings._legPieceRender_04 == null ? false : true);
                // Indices 0 to 3 select _legPieceRender_01 to _04 inside Check_LegPiece.
                if (_scriptLeggings._legPieceRender_01)
                {
                    Check_LegPiece(_legPieceMeshRender_01, 0, h, s, b, c, _scriptArmor);
                }
                if (_scriptLeggings._legPieceRender_02)
                {
                    Check_LegPiece(_legPieceMeshRender_02, 1, h, s, b, c, _scriptArmor);
                }
                if (_scriptLeggings._legPieceRender_03)
                {
                    Check_LegPiece(_legPieceMeshRender_03, 2, h, s, b, c, _scriptArmor);
                }
                if (_scriptLeggings._legPieceRender_04)
                {
                    Check_LegPiece(_legPieceMeshRender_04, 3, h, s, b, c, _scriptArmor);
                }
            }

            // Feet
            if (_scriptLeggings._textureFeet)
            {
                _armorFeetMats[0].mainTexture = _scriptArmor._armorTexture;
                _armorFeetMats[0].SetFloat(_HUE, h);
                _armorFeetMats[0].SetFloat(_SATURATION, s);
                _armorFeetMats[0].SetFloat(_BRIGHTNESS, b);
                _armorFeetMats[0].SetFloat(_CONTRAST, c);
            }
            else
            {
                _armorFeetMats[0].mainTexture = _clearTexture;
            }
        }
        else if (_scriptArmor.GetType() == typeof(ScriptableCape))
        {
            // The cape uses its own _colorAdjustParams, so dyes and the h, s, b and c values above
            // do not apply.
            ScriptableCape _scriptCape = (ScriptableCape)_scriptArmor;

            _capeMeshRender.gameObject.SetActive(true);

            _capeMeshRender.sharedMesh = _scriptCape._capeMesh;
            _capeMeshRender.material.mainTexture = _scriptCape._armorTexture;
            Set_MaterialColorProfile(_capeMeshRender.material, _scriptArmor._colorAdjustParams);

            // The tail animator is looked for on the parent of the current tail display; a tail
            // with no animator there is left alone. The same lookup is used in Remove_CapeDisplay
            // to turn _capeTailMode off.
            if (_pRM._tailDisplays[_pRM.SetTailIndex].transform.parent.GetComponent<Animator>())
            {
                Animator _tailAnimator = _pRM._tailDisplays[_pRM.SetTailIndex].transform.parent.GetComponent<Animator>();
                _tailAnimator.SetBool("_capeTailMode", true);
            }
        }

        // apply character display
        _pRM.Apply_CharacterDisplay();

        _rendModify.FindRenders();
    }

    private void Check_LegPiece(SkinnedMeshRenderer _render, int _index, float h, float s, float b, float c, ScriptableArmor _scriptArmor)
    {
        // _index must be 0 to 3. Any other value leaves _raceSetting null and the sharedMesh
        // assignment throws; Apply_ArmorDisplay passes only those four values.
        ScriptableLeggings _scriptLeggings = (ScriptableLeggings)_scriptArmor;
        RaceArmorRender _raceSetting = null;

        switch (_index)
        {
            case 0:
                {
                    _raceSetting = Retrieve_RaceArmorRender(_scriptLeggings._legPieceRender_01._raceArmorRenders);
                    _render.material.mainTexture = _scriptLeggings._legPieceTexture_01;
                    break;
                }
            case 1:
                {
                    _raceSetting = Retrieve_RaceArmorRender(_scriptLeggings._legPieceRender_02._raceArmorRenders);
                    _render.material.mainTexture = _scriptLeggings._legPieceTexture_02;
                    break;
                }
            case 2:
                {
                    _raceSetting = Retrieve_RaceArmorRender(_scriptLeggings._legPieceRender_03._raceArmorRenders);
                    _render.material.mainTexture = _scriptLeggings._legPieceTexture_03;
                    break;
                }
            case 3:
                {
                    _raceSetting = Retrieve_RaceArmorRender(_scriptLeggings._legPieceRender_04._raceArmorRenders);
                    _render.material.mainTexture = _scriptLeggings._legPieceTexture_04;
                    break;
                }
        }

        _render.sharedMesh = _raceSetting._raceArmorMesh;
        _render.material.SetFloat(_HUE, h);
        _render.material.SetFloat(_SATURATION, s);
        _render.material.SetFloat(_BRIGHTNESS, b);
        _render.material.SetFloat(_CONTRAST, c);
    }

    /// <summary>
    /// Handles the helm, chest and leggings types; any other type only triggers the renderer
    /// rescan.
    /// </summary>
    public void Remove_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            Remove_HelmDisplay();
        }
        if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            Remove_ChestPieceDisplay();
        }
        if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            Remove_LeggingsDisplay();
        }

        _rendModify.FindRenders();
    }

    /// <summary>
    /// Undoes the helm's effects: hides the mesh, restores hair, ears and the misc container, and
    /// zeroes head blend index 4. It then refreshes the character display.
    /// </summary>
    public void Remove_HelmDisplay()
    {
        _helmMesh.gameObject.SetActive(false);
        _pRM._useHelmHair = false;

        _pRM._hideEars = false;
        _pRM._miscDisplayContainer.gameObject.SetActive(true);

        if (_hasHeadBlendWeights)
        {
            _pRM._baseBodyMesh.SetBlendShapeWeight(4, 0);
        }
        _pRM.Apply_CharacterDisplay();
    }

    /// <summary>
    /// Runs every frame while the chest slot is empty or hidden, so everything below, including
    /// re-applying cached leggings, repeats each frame.
    /// </summary>
    public void Remove_ChestPieceDisplay()
    {
        Material[] _bodyMats = _pRM._baseBodyMesh.materials;
        Material[] _armorBodymats = _armorBodyMesh.materials;
        Material[] _armorBoobMats = _armorBoobMesh.materials;
        Material[] _armorArmMats = _armorArmMesh.materials;

        // if show clothes setting is off, use different un material
        if (SettingsManager._current._clearUnderClothesToggle.isOn)
        {
            _armorBodymats[_pRM._scriptablePlayerRace._bodyMaterialIndex].mainTexture = _clearTexture;
            _armorBoobMats[0].mainTexture = _clearTexture;
        }
        else
        {
            if (_pRM._displayBoobs)
            {
                ColorAdjustShader_Profile boobSetting = new()
                {
                    _hue = 1f,
                    _saturation = 1f,
                    _brightness = 0.0f,
                    _contrast = 1.0f
                };

                Set_MaterialColorProfile(_armorBoobMats[0], boobSetting);

                Set_MaterialColorProfile(_armorBodymats[_pRM._scriptablePlayerRace._bodyMaterialIndex], boobSetting);

                _armorBoobMats[0].mainTexture = _underwearTexture_boob;

                _armorBodymats[_pRM._scriptablePlayerRace._bodyMaterialIndex].mainTexture = _underwearTexture_boob;
            }
            else
            {
                _armorBodymats[_pRM._scriptablePlayerRace._bodyMaterialIndex].mainTexture = _clearTexture;
                _armorBoobMats[0].mainTexture = _clearTexture;
            }
        }

        // Arm overlays are always cleared, and the array is assigned back to the renderer.
        for (int i = 0; i < _armorArmMats.Length; i++)
        {
            // clear arms
            _armorArmMats[i].mainTexture = _clearTexture;
        }

        _armorArmMesh.materials = _armorArmMats;

        // The skirt must be off before the cached leggings are re-applied below. Otherwise the
        // leggings branch would see an active skirt and skip the upper-leg textures.
        _chestPieceMeshRender.gameObject.SetActive(false);
        _robeSkirtMeshRender.gameObject.SetActive(false);
        _armCuffMeshRender.gameObject.SetActive(false);
        _neckCollarMesh.gameObject.SetActive(false);
        _shoulderPadRenders[0].gameObject.SetActive(false);
        _shoulderPadRenders[1].gameObject.SetActive(false);

        // overlay
        _chestPieceLegRender.gameObject.SetActive(false);

        // Both upper- and lower-leg tints go back to white on the base body and the armor overlay,
        // then _cullUpperLegs is reset so the restore runs once.
        if (_cullUpperLegs)
        {
            _bodyMats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);
            _bodyMats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].SetColor(_TINT, Color.white);
            _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);
            _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].SetColor(_TINT, Color.white);
            _cullUpperLegs = false;
        }

        // underwear check after removal of bottom
        if (_cachedLegs != null)
        {
            Apply_ArmorDisplay(_cachedLegs);
        }
        else
        {
            _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _clearTexture;
            _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _clearTexture;
        }

        // The lock is dropped, and the dynamic bones come back only when the jiggle settings
        // toggle is off.
        _usingBoobLockArmor = false;

        // check jiggle bone settings
        if (!SettingsManager._current._jiggleBonesToggle.isOn)
        {
            _pRM._boobDynamicBones[0].enabled = true;
            _pRM._boobDynamicBones[1].enabled = true;
        }

        _cachedChestpiece = null;
    }

    /// <summary>
    /// Runs every frame while the leggings slot is empty or hidden.
    /// </summary>
    public void Remove_LeggingsDisplay()
    {
        Material[] _armorBodymats = _armorBodyMesh.materials;
        Material[] _armorFeetMats = _armorFeetMesh.materials;

        // With the clear-underclothes toggle on, both leg materials are blanked. Otherwise they
        // get the same colour profile as the chest underwear and a bottom texture picked by
        // base-body blend shape 1.
        if (SettingsManager._current._clearUnderClothesToggle.isOn)
        {
            _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _clearTexture;
            _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _clearTexture;
        }
        else
        {
            ColorAdjustShader_Profile boobSetting = new()
            {
                _hue = 1f,
                _saturation = 1f,
                _brightness = 0.0f,
                _contrast = 1.0f
            };

            Set_MaterialColorProfile(_armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex], boobSetting);
            Set_MaterialColorProfile(_armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex], boobSetting);

            _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _underwearTexutre_bottomLowWeight;
            _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _underwearTexutre_bottomLowWeight;

            // The two checks overwrite in turn. Example: weight 55 gives mid-weight, weight 80
            // gives the plain bottom texture, and 39.9 stays low-weight.
            if (_pRM._baseBodyMesh.GetBlendShapeWeight(1) >= 40)
            {
                _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _underwearTexture_bottomMidWeight;
                _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _underwearTexture_bottomMidWeight;
            }
            if (_pRM._baseBodyMesh.GetBlendShapeWeight(1) >= 80)
            {
                _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _underwearTexture_bottom;
                _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _underwearTexture_bottom;
            }
        }

        // upperleg
        _legPieceMeshRender_01.gameObject.SetActive(false);
        _legPieceMeshRender_02.gameObject.SetActive(false);
        _legPieceMeshRender_03.gameObject.SetActive(false);
        _legPieceMeshRender_04.gameObject.SetActive(false);

        // The leg pieces are hidden and the feet cleared. The cache is emptied so a later chest
        // removal no longer re-applies these leggings.
        _armorFeetMats[0].mainTexture = _clearTexture;

        _cachedLegs = null;

        // underwear check after removal of bottom
        if (_cachedChestpiece != null)
        {
            // A cached chest with a leg overlay supplies its own leg look, so the underwear just
            // assigned is replaced by the clear texture.
            if (_cachedChestpiece._legOverlayTexture)
            {
                _armorBodymats[_pRM._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _clearTexture;
                _armorBodymats[_pRM._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _clearTexture;
            }
        }
    }

    public void Remove_CapeDisplay()
    {
        // Hides the cape and turns _capeTailMode off on the tail's animator, when one exists.
        _capeMeshRender.gameObject.SetActive(false);

        if (_pRM._tailDisplays[_pRM.SetTailIndex].transform.parent.GetComponent<Animator>())
        {
            Animator _tailAnimator = _pRM._tailDisplays[_pRM.SetTailIndex].transform.parent.GetComponent<Animator>();
            _tailAnimator.SetBool("_capeTailMode", false);
        }
    }

    #region Weapons Display

    private void Apply_WeaponMeshesToRenderModifier()
    {
        // receive lighting changing process
        _rendModify._dynamicObjRenders.Add(_rightHandWeaponRender);
        _rendModify._dynamicObjRenders.Add(_leftHandWeaponRender);
        _rendModify._dynamicObjRenders.Add(_takenOutShieldRender);
        _rendModify._dynamicObjRenders.Add(_putAwayShieldRender);
        foreach (var renderer in _backWeaponRenders)
        {
            _rendModify._dynamicObjRenders.Add(renderer);
        }

        _takenOutShieldRender.gameObject.SetActive(false);
        _putAwayShieldRender.gameObject.SetActive(false);
    }

    /// <summary>
    /// A null weapon returns before any change, so the previous visuals and _scriptWeaponType stay.
    /// Otherwise the weapon's type becomes current and all weapon visuals are hidden; a disarmed
    /// player stays that way. The draw path follows the parent combat, then the main player's
    /// combat. With neither, the weapon is drawn in hand.
    /// </summary>
    public void Apply_WeaponDisplay(ScriptableWeapon _scriptWeapon, int _modifierIndex)
    {
        if (!_scriptWeapon)
        {
            return;
        }

        _scriptWeaponType = _scriptWeapon.weaponType;

        Remove_WeaponDisplay();

        if (_pCombat && _pCombat._isDisarmed)
        {
            return;
        }

        if (_scriptWeapon.weaponMesh)
        {
            // get weapon mesh filter, texture
            MeshFilter _weaponFilter = null;
            MeshFilter _weaponGlowFilter = null;
            Material _weaponMaterial = null;
            Material _weaponGlowMaterial = null;
            MeleeWeaponTrail _wepTrail = null;

            MeshFilter _altWeaponFilter = null;
            MeshFilter _altWeaponGlowFilter = null;
            Material _altWeaponMaterial = null;
            Material _altWeaponGlowMaterial = null;
            MeleeWeaponTrail _altWeaponTrail = null;

            if (GetComponentInParent<PlayerCombat>())
            {
                Player _p = GetComponentInParent<Player>();
                PlayerCombat _c = GetComponentInParent<PlayerCombat>();
                PlayerCasting _pc = GetComponentInParent<PlayerCasting>();
                // While a cast with _hideWeapon is active, the buffer is reset to 0.85 on each
                // call. Hand weapons therefore stay hidden until 0.85 s after the cast stops
                // renewing it.
                if (_p._currentPlayerAction == PlayerAction.CASTING && _pc._currentCastSkill && _pc._currentCastSkill._hideWeapon)
                {
                    _hideTakenOutWeaponBuffer = 0.85f;
                }
                if (_hideTakenOutWeaponBuffer > 0f)
                {
                    _rightHandWeaponRender.gameObject.SetActive(false);
                    _leftHandWeaponRender.gameObject.SetActive(false);
                    // During the hide window, the weapon is shown on the back only when the
                    // put-away buffer has run out. The method then returns before the sheath
                    // switch.
                    if (_hidePutAwayWeaponBuffer <= 0f)
                    {
                        Check_PutAwayWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail);
                    }
                    return;
                }
                switch (_c._currentSheathCondition)
                {
                    case WeaponSheatheCondition.TAKEN_OUT:
                        {
                            Check_TakenOutWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail,
                                ref _altWeaponFilter, ref _altWeaponMaterial, ref _altWeaponGlowFilter, ref _altWeaponGlowMaterial, ref _altWeaponTrail);
                            break;
                        }
                    case WeaponSheatheCondition.PUT_AWAY:
                        {
                            Check_PutAwayWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail);
                            break;
                        }
                }
            }
            else if (Player._mainPlayer)
            {
                switch (Player._mainPlayer.GetComponent<PlayerCombat>()._currentSheathCondition)
                {
                    case WeaponSheatheCondition.TAKEN_OUT:
                        {
                            Check_TakenOutWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail,
                                ref _altWeaponFilter, ref _altWeaponMaterial, ref _altWeaponGlowFilter, ref _altWeaponGlowMaterial, ref _altWeaponTrail);
                            break;
                        }
                    case WeaponSheatheCondition.PUT_AWAY:
                        {
                            Check_PutAwayWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail);
                            break;
                        }
                }
            }
            else
            {
                Check_TakenOutWeaponDisplay(_scriptWeapon, _modifierIndex, ref _weaponFilter, ref _weaponMaterial, ref _weaponGlowFilter, ref _weaponGlowMaterial, ref _wepTrail,
                    ref _altWeaponFilter, ref _altWeaponMaterial, ref _altWeaponGlowFilter, ref _altWeaponGlowMaterial, ref _altWeaponTrail);
            }
        }
        else
        {
            // Weapon visuals were already hidden by Remove_WeaponDisplay above, so a weapon
            // without a mesh shows nothing.
            Debug.LogError("Weapon Display Scriptable Weapon Object " + _scriptWeapon._itemName + " does not have a mesh.");
            return;
        }
    }

    /// <summary>
    /// The local _pCombat shadows the field and is read from the parent. With a weapon and type
    /// equipped, PUT_AWAY hides back and hand renderers, and TAKEN_OUT hides only the back ones,
    /// leaving the hands to Check_TakenOutWeaponDisplay. In every other case all of them are
    /// hidden.
    /// </summary>
    public void Remove_WeaponDisplay()
    {
        // remove weapon trails
        if (GetComponentInParent<PlayerCombat>())
        {
            PlayerCombat _pCombat = GetComponentInParent<PlayerCombat>();
            if (_pCombat._equippedWeapon && _pCombat._currentScriptableWeaponType)
            {
                switch (_pCombat._currentSheathCondition)
                {
                    case WeaponSheatheCondition.PUT_AWAY:
                        {
                            for (int i = 0; i < _backWeaponRenders.Length; i++)
                            {
                                _backWeaponRenders[i].gameObject.SetActive(false);
                            }

                            _rightHandWeaponRender.gameObject.SetActive(false);
                            _leftHandWeaponRender.gameObject.SetActive(false);

                            break;
                        }
                    case WeaponSheatheCondition.TAKEN_OUT:
                        {
                            for (int i = 0; i < _backWeaponRenders.Length; i++)
                            {
                                _backWeaponRenders[i].gameObject.SetActive(false);
                            }

                            break;
                        }
                }
            }
            else
            {
                Remove_All_WeaponDisplays();
            }
        }
        else
        {
            Remove_All_WeaponDisplays();
        }

        // Alt idle is allowed again here; Check_TakenOutWeaponDisplay turns it off once a weapon
        // is drawn in hand.
        _pRM._canAltIdleAnim = true;
    }

    public void Apply_ShieldDisplay(ScriptableShield _scriptShield, int _modifierIndex)
    {
        // When a parent PlayerCombat exists, the Player and PlayerCasting from the parents are
        // dereferenced as well, so all three must be present together.
        Player _p = GetComponentInParent<Player>();
        PlayerCombat _pC = GetComponentInParent<PlayerCombat>();
        PlayerCasting _pCasting = GetComponentInParent<PlayerCasting>();

        // The shield is cached before any display call, because both Display_* methods read only
        // the cached value.
        _cachedScriptShield = _scriptShield;

        if (_pC)
        {
            if (_p._currentPlayerAction == PlayerAction.CASTING && _pCasting._currentCastSkill && _pCasting._currentCastSkill._hideWeapon)
            {
                _hideTakenOutWeaponBuffer = 0.85f;
            }

            // During the weapon-hide window the shield is drawn put away. It is removed instead
            // when the current weapon type disallows shields.
            if (_hideTakenOutWeaponBuffer > 0)
            {
                // check if weapon that doesnt allow shields
                if (_scriptWeaponType && !_scriptWeaponType._allowShield)
                {
                    Remove_ShieldDisplay();
                    return;
                }

                Display_PutAwayShield(_modifierIndex);
            }
            else
            {
                // The shield follows the sheath state and is removed whenever the current weapon
                // type disallows shields. With neither a parent combat nor a main player, nothing
                // is changed.
                switch (_pC._currentSheathCondition)
                {
                    case WeaponSheatheCondition.TAKEN_OUT:
                        {
                            if (_cachedScriptShield)
                            {
                                // check if weapon that doesnt allow shields
                                if (_scriptWeaponType && !_scriptWeaponType._allowShield)
                                {
                                    Remove_ShieldDisplay();
                                    break;
                                }
                            }

                            Display_TakenOutShield(_modifierIndex);
                            break;
                        }
                    case WeaponSheatheCondition.PUT_AWAY:
                        {
                            // check if weapon that doesnt allow shields
                            if (_scriptWeaponType && !_scriptWeaponType._allowShield)
                            {
                                Remove_ShieldDisplay();
                                break;
                            }

                            Display_PutAwayShield(_modifierIndex);
                            break;
                        }
                }
            }
        }
        else if (Player._mainPlayer)
        {
            switch (Player._mainPlayer.GetComponent<PlayerCombat>()._currentSheathCondition)
            {
                case WeaponSheatheCondition.TAKEN_OUT:
                    {
                        if (_cachedScriptShield)
                        {
                            // check if weapon that doesnt allow shields
                            if (_scriptWeaponType && !_scriptWeaponType._allowShield)
                            {
                                Remove_ShieldDisplay();
                                break;
                            }
                        }

                        Display_TakenOutShield(_modifierIndex);
                        break;
                    }
                case WeaponSheatheCondition.PUT_AWAY:
                    {
                        // check if weapon that doesnt allow shields
                        if (_scriptWeaponType && !_scriptWeaponType._allowShield)
                        {
                            Remove_ShieldDisplay();
                            break;
                        }

                        Display_PutAwayShield(_modifierIndex);
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Does nothing without a cached shield. It sets the shield's mesh, texture and colour on the
    /// taken-out renderer and swaps visibility with the put-away renderer.
    /// </summary>
    public void Display_TakenOutShield(int _modifierIndex)
    {
        if (!_cachedScriptShield)
        {
            return;
        }

        // shield, meshfilter and set material
        MeshFilter _shieldFilter = _takenOutShieldRender.GetComponent<MeshFilter>();
        _shieldFilter.mesh = _cachedScriptShield._shieldMesh;
        _takenOutShieldRender.material.mainTexture = _cachedScriptShield._shieldTexture;
        Set_MaterialColorProfile(_takenOutShieldRender.material, _cachedScriptShield._textureColorAdjust);

        _takenOutShieldRender.gameObject.SetActive(true);
        _putAwayShieldRender.gameObject.SetActive(false);

        // The glow is shown when the modifier index is above -1 and the glow-disable toggle is
        // off. Its colour is the rarity glow entry at rarity value plus one; for example, rarity
        // value 2 reads entry 3.
        _takenOutShieldGlowRender.gameObject.SetActive(_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn ? true : false);
        _putAwayShieldGlowRender.gameObject.SetActive(false);

        if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
        {
            // glow, meshfilter and set material
            MeshFilter _shieldGlowFilter = _takenOutShieldGlowRender.GetComponent<MeshFilter>();
            _shieldGlowFilter.mesh = _shieldFilter.mesh;
            _takenOutShieldGlowRender.material.SetColor("_Color", GameManager._current._statLogics._itemRarityGlowColors[(byte)_cachedScriptShield._itemRarity + 1]);
        }

        // Animator layer 4 moves to "Hold_Shield" only when the animator is active and a main
        // player exists.
        if (_pRM._raceAnimator.isActiveAndEnabled)
        {
            if (Player._mainPlayer)
            {
                _pRM._raceAnimator.CrossFade("Hold_Shield", 0f, 4);
            }
        }
    }
    /// <summary>
    /// Mirrors Display_TakenOutShield for the put-away renderer and glow.
    /// </summary>
    public void Display_PutAwayShield(int _modifierIndex)
    {
        if (!_cachedScriptShield)
        {
            return;
        }

        // shield, meshfilter and set material
        MeshFilter _shieldFilter = _putAwayShieldRender.GetComponent<MeshFilter>();
        _shieldFilter.mesh = _cachedScriptShield._shieldMesh;
        _putAwayShieldRender.material.mainTexture = _cachedScriptShield._shieldTexture;
        Set_MaterialColorProfile(_putAwayShieldRender.material, _cachedScriptShield._textureColorAdjust);

        _takenOutShieldRender.gameObject.SetActive(false);
        _putAwayShieldRender.gameObject.SetActive(true);

        _takenOutShieldGlowRender.gameObject.SetActive(false);
        _putAwayShieldGlowRender.gameObject.SetActive(_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn ? true : false);

        if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
        {
            // glow, meshfilter and set material
            MeshFilter _shieldGlowFilter = _putAwayShieldGlowRender.GetComponent<MeshFilter>();
            _shieldGlowFilter.mesh = _shieldFilter.mesh;
            _putAwayShieldGlowRender.material.SetColor("_Color", GameManager._current._statLogics._itemRarityGlowColors[(byte)_cachedScriptShield._itemRarity + 1]);
        }

        // While the hide buffer is positive, layer 4 and alt idle are left alone, so the put-away
        // shield does not reset the hold pose during a hiding cast.
        if (_hideTakenOutWeaponBuffer <= 0)
        {
            if (_pRM._raceAnimator.isActiveAndEnabled)
            {
                if (Player._mainPlayer)
                {
                    _pRM._raceAnimator.CrossFade("Hold_None", 0f, 4);
                }
            }

            _pRM._canAltIdleAnim = true;
        }
    }

    /// <summary>
    /// Picks the hand renderers from the current type's display mode; only DUAL fills the alt
    /// outputs. A mode outside these three cases leaves _weaponFilter null, and the mesh assignment
    /// below throws. When glow applies, the matching glow renderers are enabled and their filters
    /// returned.
    /// </summary>
    private void Check_TakenOutWeaponDisplay(ScriptableWeapon _scriptWeapon, int _modifierIndex, ref MeshFilter _weaponFilter, ref Material _weaponMaterial, ref MeshFilter _weaponGlowFilter, ref Material _weaponGlowMaterial, ref MeleeWeaponTrail _wepTrail,
        ref MeshFilter _altWeaponFilter, ref Material _altWeaponMaterial, ref MeshFilter _altWeaponGlowFilter, ref Material _altWeaponGlowMaterial, ref MeleeWeaponTrail _altWeaponTrail)
    {
        switch (_scriptWeaponType._weaponDisplayMode)
        {
            case WeaponRenderDisplaymode.RIGHT:
                {
                    _rightHandWeaponRender.gameObject.SetActive(true);
                    _leftHandWeaponRender.gameObject.SetActive(false);

                    _wepTrail = _rightHandWeaponRender.gameObject.GetComponent<MeleeWeaponTrail>();

                    _weaponFilter = _rightHandWeaponRender.GetComponent<MeshFilter>();
                    _weaponMaterial = _rightHandWeaponRender.material;

                    // glow display
                    if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
                    {
                        _rightHandGlowRender.gameObject.SetActive(true);

                        _weaponGlowFilter = _rightHandGlowRender.GetComponent<MeshFilter>();
                        _weaponGlowMaterial = _rightHandGlowRender.material;
                    }
                    else
                    {
                        _rightHandGlowRender.gameObject.SetActive(false);
                    }
                    break;
                }
            case WeaponRenderDisplaymode.LEFT:
                {
                    _leftHandWeaponRender.gameObject.SetActive(true);
                    _rightHandWeaponRender.gameObject.SetActive(false);

                    _wepTrail = _leftHandWeaponRender.gameObject.GetComponent<MeleeWeaponTrail>();

                    _weaponFilter = _leftHandWeaponRender.GetComponent<MeshFilter>();
                    _weaponMaterial = _leftHandWeaponRender.material;

                    // glow display
                    if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
                    {
                        _leftHandGlowRender.gameObject.SetActive(true);

                        _weaponGlowFilter = _leftHandGlowRender.GetComponent<MeshFilter>();
                        _weaponGlowMaterial = _leftHandGlowRender.material;
                    }
                    else
                    {
                        _leftHandGlowRender.gameObject.SetActive(false);
                    }
                    break;
                }
            case WeaponRenderDisplaymode.DUAL:
                {
                    _rightHandWeaponRender.gameObject.SetActive(true);
                    _leftHandWeaponRender.gameObject.SetActive(true);

                    _wepTrail = _rightHandWeaponRender.gameObject.GetComponent<MeleeWeaponTrail>();

                    _weaponFilter = _rightHandWeaponRender.GetComponent<MeshFilter>();
                    _weaponMaterial = _rightHandWeaponRender.material;

                    _altWeaponTrail = _leftHandWeaponRender.gameObject.GetComponent<MeleeWeaponTrail>();

                    _altWeaponFilter = _leftHandWeaponRender.GetComponent<MeshFilter>();
                    _altWeaponMaterial = _leftHandWeaponRender.material;

                    // glow display
                    if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
                    {
                        _rightHandGlowRender.gameObject.SetActive(true);

                        _weaponGlowFilter = _rightHandGlowRender.GetComponent<MeshFilter>();
                        _weaponGlowMaterial = _rightHandGlowRender.material;

                        _leftHandGlowRender.gameObject.SetActive(true);

                        _altWeaponGlowFilter = _leftHandGlowRender.GetComponent<MeshFilter>();
                        _altWeaponGlowMaterial = _leftHandGlowRender.material;
                    }
                    else
                    {
                        _rightHandGlowRender.gameObject.SetActive(false);
                        _leftHandGlowRender.gameObject.SetActive(false);
                    }
                    break;
                }
        }

        // Trail colours come from the weapon and trail end points from its type. In DUAL mode the
        // same values go to both trails.
        if (_wepTrail)
        {
            _wepTrail._colors = _scriptWeapon.trailColors;
            _wepTrail._base.localPosition = _scriptWeaponType._weaponTrailBasePosition;
            _wepTrail._tip.localPosition = _scriptWeaponType._weaponTrailEndPosition;
        }

        // On the host, the main weapon renderer is enabled only when this object is in the same
        // scene as the main player. In DUAL mode the left-hand renderer is not affected.
        if (GetComponentInParent<Player>())
        {
            if (Player._mainPlayer && Player._mainPlayer._isHostPlayer)
            {
                _weaponFilter.GetComponent<MeshRenderer>().enabled = Player._mainPlayer.gameObject.scene == gameObject.scene;
            }
        }

        _weaponFilter.mesh = _scriptWeapon.weaponMesh;
        _weaponMaterial.mainTexture = _scriptWeapon.weaponTexture;
        Set_MaterialColorProfile(_weaponMaterial, _scriptWeapon._textureColorAdjust);

        // The glow meshes copy the weapon mesh, and the colour comes from the rarity glow entry at
        // rarity value plus one.
        if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
        {
            _weaponGlowFilter.mesh = _scriptWeapon.weaponMesh;
            _weaponGlowMaterial.SetColor("_Color", GameManager._current._statLogics._itemRarityGlowColors[(byte)_scriptWeapon._itemRarity + 1]);

            if (_altWeaponGlowFilter)
            {
                _altWeaponGlowFilter.mesh = _scriptWeapon.weaponMesh;
                _altWeaponGlowMaterial.SetColor("_Color", GameManager._current._statLogics._itemRarityGlowColors[(byte)_scriptWeapon._itemRarity + 1]);
            }
        }

        if (_altWeaponTrail)
        {
            _altWeaponTrail._colors = _scriptWeapon.trailColors;
            _altWeaponTrail._base.localPosition = _scriptWeaponType._weaponTrailBasePosition;
            _altWeaponTrail._tip.localPosition = _scriptWeaponType._weaponTrailEndPosition;
        }

        if (_altWeaponFilter)
        {
            _altWeaponFilter.mesh = _scriptWeapon.weaponMesh;
        }
        if (_altWeaponMaterial)
        {
            _altWeaponMaterial.mainTexture = _scriptWeapon.weaponTexture;
            Set_MaterialColorProfile(_altWeaponMaterial, _scriptWeapon._textureColorAdjust);
        }

        // Layer 2 crossfades to the type's sheathe clip handle, or to an empty name when the
        // handle is null. Alt idle is then disabled while a weapon is held.
        if (_pRM._raceAnimator.isActiveAndEnabled)
        {
            _pRM._raceAnimator.CrossFade(_scriptWeapon.weaponType._weaponTypeSheatheClipHandle ?? "", 0f, 2);
        }

        _pRM._canAltIdleAnim = false;
    }

    /// <summary>
    /// Without an active hide buffer, layer 2 returns to "Hold_None" and alt idle is allowed, but
    /// only while the animator is active and enabled. Types with _hidePutAwayWeapon stop there,
    /// leaving the back renderers hidden.
    /// </summary>
    private void Check_PutAwayWeaponDisplay(ScriptableWeapon _scriptWeapon, int _modifierIndex, ref MeshFilter _weaponFilter, ref Material _weaponMaterial, ref MeshFilter _weaponGlowFilter, ref Material _weaponGlowMaterial, ref MeleeWeaponTrail _wepTrail)
    {
        if (_hideTakenOutWeaponBuffer <= 0)
        {
            if (_pRM._raceAnimator.isActiveAndEnabled)
            {
                _pRM._raceAnimator.CrossFade("Hold_None", 0f, 2);
                _pRM._canAltIdleAnim = true;
            }
        }

        if (_scriptWeaponType._hidePutAwayWeapon)
        {
            return;
        }

        // _backWeaponIndex must be valid for both back arrays. Only the renderer at that index is
        // enabled; its glow object is enabled only when glow applies.
        _backWeaponRenders[_scriptWeaponType._backWeaponIndex].gameObject.SetActive(true);

        _weaponFilter = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshFilter>();
        _weaponMaterial = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].material;

        _weaponGlowFilter = _backWeaponGlowRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshFilter>();
        _weaponGlowMaterial = _backWeaponGlowRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshRenderer>().material;

        _weaponFilter.mesh = _scriptWeapon.weaponMesh;
        _weaponMaterial.mainTexture = _scriptWeapon.weaponTexture;

        _weaponGlowFilter.mesh = _scriptWeapon.weaponMesh;
        _weaponGlowFilter.gameObject.SetActive(_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn ? true : false);

        if (_modifierIndex > -1 && !SettingsManager._current._disableWeaponGlowToggle.isOn)
            _weaponGlowMaterial.SetColor("_Color", GameManager._current._statLogics._itemRarityGlowColors[(byte)_scriptWeapon._itemRarity + 1]);

        Set_MaterialColorProfile(_weaponMaterial, _scriptWeapon._textureColorAdjust);
    }

    /// <summary>
    /// Hides both hand renderers and every back renderer; glow and shield renderers are not
    /// touched.
    /// </summary>
    private void Remove_All_WeaponDisplays()
    {
        _rightHandWeaponRender.gameObject.SetActive(false);
        _leftHandWeaponRender.gameObject.SetActive(false);

        for (int i = 0; i < _backWeaponRenders.Length; i++)
        {
            _backWeaponRenders[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing the cache turns later Display_* calls into no-ops until Apply_ShieldDisplay sets a
    /// shield again. Layer 4 returns to "Hold_None" only for displays under a Player.
    /// </summary>
    public void Remove_ShieldDisplay()
    {
        _cachedScriptShield = null;

        _takenOutShieldRender.gameObject.SetActive(false);
        _putAwayShieldRender.gameObject.SetActive(false);

        if (_pRM._raceAnimator.isActiveAndEnabled)
        {
            if (GetComponentInParent<Player>())
            {
                _pRM._raceAnimator.CrossFade("Hold_None", 0f, 4);
            }
        }
    }

    #endregion Weapons Display

    /// <summary>
    /// Copies the four colour-adjust values of a profile onto one material.
    /// </summary>
    private void Set_MaterialColorProfile(Material _mat, ColorAdjustShader_Profile _profile)
    {
        _mat.SetFloat(_HUE, _profile._hue);
        _mat.SetFloat(_BRIGHTNESS, _profile._brightness);
        _mat.SetFloat(_CONTRAST, _profile._contrast);
        _mat.SetFloat(_SATURATION, _profile._saturation);
    }
}
