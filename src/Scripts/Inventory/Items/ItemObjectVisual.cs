/*
 * Drives the client-side look of a dropped item or currency pile lying in the world.
 * Apply_ItemObjectVisual reads the sibling ItemObject and shows one of two displays. A currency
 * pile gets a tiered mesh and a count label. An item gets a sprite or gear meshes, a
 * rarity-coloured name, and a particle effect with a sound for high rarities. Update then
 * recomputes, every frame, the layers, name-tag visibility, fading and pickup-follow scaling from
 * the local player's scene, targeting and tag state. OnEnable first hides every mesh and
 * container, so the display methods only switch on what the current item needs.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class ItemObjectVisual : MonoBehaviour
{
    /// <summary>
    /// Sibling ItemObject cached in Awake. Every display decision reads its currency amount, found
    /// item, item data, tag owner and pickup state.
    /// </summary>
    ItemObject _itemObject;
    /// <summary>
    /// Last rarity colour taken from the stat-logic colour table in Display_ItemVisual.
    /// </summary>
    Color _setItemRarityColor;

    [Header("Item Object Nametag")]
    public Text _itemNameText = null;
    [SerializeField] NameTagElement _nameTagElement = null;

    [Header("Item Object Visual")]
    public GameObject _itemVisualObject = null;

    public ParticleSystem _itemObjectParticle = null;

    [SerializeField] ParticleSystem _rareParticleEffect;
    [SerializeField] ParticleSystem _exoticParticleEffect;
    [SerializeField] ParticleSystem _legendaryParticleEffect;

    public bool _followPlayerOnPickup = false;

    [Header("Sprite Icon Visual")]
    [SerializeField] GameObject _spriteVisualContainer = null;
    [SerializeField] SpriteRenderer _itemVisualSpriteRend = null;
    [SerializeField] SpriteRenderer _itemVisualErrorSpriteRend = null;
    public GameObject _itemVisualMeshObject = null;
    /// <summary>
    /// Lerp factor applied per frame, not scaled by deltaTime. At 0.02, each frame removes 2% of
    /// the remaining gap toward clear, so the fade is slower at lower frame rates.
    /// </summary>
    [SerializeField] float _pickupFadeSpeed = 0.02f;

    [Header("Equip Display Visual")]
    [SerializeField] GameObject _equipMeshVisualContainer = null;

    [SerializeField] GameObject _helmEquipMeshContainer = null;

    [SerializeField] MeshRenderer _shieldMeshObject = null;
    [SerializeField] SkinnedMeshRenderer _capeMeshObject = null;

    [SerializeField] MeshRenderer _chestPieceMeshObject = null;
    [SerializeField] MeshRenderer _armsMeshObject = null;
    [SerializeField] MeshRenderer _robeSkirtObject = null;

    [SerializeField] MeshRenderer _baseLeggingsMeshObject = null;
    [SerializeField] MeshRenderer _lowerLeggingsMeshObject = null;

    [Space]

    [SerializeField] MeshRenderer _weaponMeshObject = null;
    [SerializeField] MeshRenderer _doubleWeaponMeshObject = null;

    [Header("Currency Display Visual")]
    [SerializeField] GameObject _currencyMeshVisualContainer = null;
    [SerializeField] GameObject[] _currencyMeshes = null;

    [Header("Audio")]
    [SerializeField] AudioSource _aSrc_rareSpawn = null;
    /// <summary>
    /// Audio sources on this object and its active children, cached in Awake and switched on or off
    /// each frame by Handle_ItemObjAudio.
    /// </summary>
    AudioSource[] _aSrcCache = null;

    #region Shader Properties
    /// <summary>
    /// Property IDs are resolved once, so Apply_ColorAdjustProperties can set material floats by
    /// int rather than by string name on every call.
    /// </summary>
    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");
    #endregion

    /// <summary>
    /// GetComponentsInChildren skips inactive children by default, so audio sources on children
    /// that are inactive at Awake are never cached.
    /// </summary>
    private void Awake()
    {
        _itemObject = GetComponent<ItemObject>();

        _aSrcCache = GetComponentsInChildren<AudioSource>();
    }

    /// <summary>
    /// A positive currency amount selects the currency display even when an item is also set; zero
    /// or a negative amount falls through to the item display.
    /// </summary>
    public void Apply_ItemObjectVisual()
    {
        if (_itemObject._currencyDropAmount > 0)
        {
            Display_CurrencyObjectInfo();
        }

        else
        {
            Display_ItemVisual();
        }
    }

    /// <summary>
    /// Runs every frame from Update and does nothing until a local player exists, because every
    /// check below compares against that player's scene, targeting and network identity.
    /// </summary>
    void Handle_ItemPickupVisual()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        // NameToLayer gives a layer index. The LayerMask casts convert back to int when assigned
        // to GameObject.layer.
        var _cullLayer = (LayerMask)LayerMask.NameToLayer("Cull Object Render");
        var _defaultLayer = (LayerMask)LayerMask.NameToLayer("Default");

        PlayerTargeting _localPlayerTargeting = Player._mainPlayer.GetComponent<PlayerTargeting>();

        // The name tag shows only while the UI is displayed, the item is not picked up and the
        // local player is not targeting an entity. The follow branch and
        // Apply_ColorAdjustProperties below can switch it off again later in the same frame.
        _nameTagElement._enableNameTag = InGameUI._current._displayUI && !_itemObject._isPickedUp
           && !_localPlayerTargeting._isTargetingEntity;

        // The branches are tested in order, and the first matching reason culls the name tag:
        // different scene, then targeting, then picked up. Only when none applies does the tag go
        // on the UI layer.
        if (!Player._mainPlayer)
        {
            _nameTagElement._nameTagObject.layer = _cullLayer;
        }

        else if (Player._mainPlayer.gameObject.scene != this.gameObject.scene)
        {
            _nameTagElement._nameTagObject.layer = _cullLayer;
        }

        else if (_localPlayerTargeting._isTargetingEntity)
        {
            _nameTagElement._nameTagObject.layer = _cullLayer;
        }

        else if (_itemObject._isPickedUp)
        {
            _nameTagElement._nameTagObject.layer = _cullLayer;
            // A picked-up item's sprite also fades toward fully transparent here, at the fixed
            // per-frame rate of _pickupFadeSpeed.
            _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.clear, _pickupFadeSpeed);
        }

        else
        {
            _nameTagElement._nameTagObject.layer = LayerMask.NameToLayer("UI");
        }

        // The array includes _itemVisualObject's own transform, so the whole visual hierarchy is
        // relayered each frame.
        Transform[] _visTransform = _itemVisualObject.GetComponentsInChildren<Transform>();
        // The error sprite copies the name-tag layer just chosen, so it is culled in exactly the
        // same cases as the tag.
        _itemVisualErrorSpriteRend.gameObject.layer = _nameTagElement._nameTagObject.layer;

        // An item in another scene than the local player has its whole visual moved to the cull
        // layer. Otherwise the visual is restored to Default and the remaining visual state is
        // updated.
        if (Player._mainPlayer.gameObject.scene != this.gameObject.scene)
        {
            for (int i = 0; i < _visTransform.Length; i++)
            {
                _visTransform[i].gameObject.layer = _cullLayer;
            }
        }

        else
        {
            for (int i = 0; i < _visTransform.Length; i++)
            {
                _visTransform[i].gameObject.layer = _defaultLayer;
            }

            // Gear meshes, textures and shader values are reapplied every frame. This lets the
            // tag-based brightness in Apply_ColorAdjustProperties follow changes to
            // _local_taggedID.
            if (_itemObject._foundItem)
            {
                if (_itemObject._foundItem._itemType == ItemType.GEAR)
                {
                    Apply_EquipmentDisplayParams();
                }
            }

            // While following, the rigidbody is made kinematic so physics does not fight the
            // manual movement. Each frame the item moves 17.85 × deltaTime of the remaining
            // offset: about 0.30 at 60 fps, so it closes in geometrically rather than at a fixed
            // speed.
            if (_followPlayerOnPickup && _itemObject._pickupDestination)
            {
                _itemObject._rb.isKinematic = true;

                _nameTagElement._enableNameTag = false;

                Vector3 _dir = _itemObject._pickupDestination.position - transform.position;
                transform.Translate(17.85f * Time.deltaTime * _dir);

                // The display containers shrink toward zero with a lerp factor of 8.35 ×
                // deltaTime, about 0.14 per frame at 60 fps.
                _equipMeshVisualContainer.transform.localScale =
                    Vector3.Lerp(_equipMeshVisualContainer.transform.localScale, Vector3.zero, 8.35f * Time.deltaTime);

                _itemVisualErrorSpriteRend.transform.localScale = 
                    Vector3.Lerp(_equipMeshVisualContainer.transform.localScale, Vector3.zero, 8.35f * Time.deltaTime);

                _currencyMeshVisualContainer.transform.localScale =
                    Vector3.Lerp(_currencyMeshVisualContainer.transform.localScale, Vector3.zero, 8.35f * Time.deltaTime);

                _spriteVisualContainer.transform.localScale =
                    Vector3.Lerp(_currencyMeshVisualContainer.transform.localScale, Vector3.zero, 8.35f * Time.deltaTime);
            }

            else
            {
                // When not following, all scales are forced back every frame: the error sprite to
                // four times unit size, everything else to unit size.
                _itemVisualObject.transform.localScale = Vector3.one;
                _equipMeshVisualContainer.transform.localScale = Vector3.one;

                _itemVisualErrorSpriteRend.transform.localScale = Vector3.one * 4f;

                _currencyMeshVisualContainer.transform.localScale = Vector3.one;
                _spriteVisualContainer.transform.localScale = Vector3.one;
            }

            // A tagged item looks live only to the player it is tagged for: particle playing and
            // sprite brightening to white. For anyone else the particle stops and the sprite fades
            // toward a dark, 30% alpha grey, at 6.25 × deltaTime per frame.
            if (_itemObject._local_taggedID)
            {
                bool _isLocalPlayer = _itemObject._local_taggedID == Player._mainPlayer.netIdentity;

                if (_isLocalPlayer)
                {
                    if (!_itemObjectParticle.isPlaying)
                    {
                        _itemObjectParticle.Play();
                    }

                    _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 6.25f * Time.deltaTime);
                }

                else
                {
                    _itemObjectParticle.Stop();

                    _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, new Color(0.1f, 0.1f, 0.1f, 0.3f), 6.25f * Time.deltaTime);
                }
            }

            // An untagged item still on the ground gets the same live look the tag owner sees.
            if (!_itemObject._isPickedUp && _itemObject._local_taggedID == null)
            {
                if (!_itemObjectParticle.isPlaying)
                {
                    _itemObjectParticle.Play();
                }

                _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 6.25f * Time.deltaTime);
            }
        }
    }

    void Update()
    {
        Handle_ItemPickupVisual();
        Handle_ItemObjAudio();
    }

    [ClientCallback]
    void Handle_ItemObjAudio()
    {
        // Without an active network client the audio sources are left as they are. Otherwise each
        // one is enabled only while the local player is in this object's scene.
        if (!NetworkClient.active)
        {
            return;
        }

        for (int i = 0; i < _aSrcCache.Length; i++)
        {
            _aSrcCache[i].enabled = Player._mainPlayer.gameObject.scene == this.gameObject.scene;
        }
    }

    /// <summary>
    /// Currency label and mesh tier. An amount of 1 or less uses the fixed singular word, and
    /// larger amounts use the configured currency name. Tiers are: 200 or more uses mesh 3, 100–199
    /// uses mesh 2, 50–99 uses mesh 1, and below 50 uses mesh 0. For example, 75 activates mesh 1,
    /// so _currencyMeshes needs at least four entries.
    /// </summary>
    void Display_CurrencyObjectInfo()
    {
        _itemNameText.color = Color.white;

        _currencyMeshVisualContainer.SetActive(true);

        int _currencyAmount = _itemObject._currencyDropAmount;
        if (_currencyAmount <= 1)
        {
            _itemNameText.text = $"{_currencyAmount} Crown";
        }

        else
        {
            _itemNameText.text = $"{_currencyAmount} {GameManager._current._statLogics._currencyName}";
        }

        if (_currencyAmount >= 200)
        {
            _currencyMeshes[3].SetActive(true);
        }

        else if (_currencyAmount >= 100)
        {
            _currencyMeshes[2].SetActive(true);
        }

        else if (_currencyAmount >= 50)
        {
            _currencyMeshes[1].SetActive(true);
        }

        else if (_currencyAmount < 50)
        {
            _currencyMeshes[0].SetActive(true);
        }
    }

    /// <summary>
    /// Item display. It returns without changing anything when no item was found. Gear shows the
    /// not-equippable error sprite when CanEquipItem(false) returns false, while other item types
    /// show their icon sprite.
    /// </summary>
    void Display_ItemVisual()
    {
        if (!_itemObject._foundItem)
        {
            return;
        }

        ItemRarity _itemRarity = _itemObject._foundItem._itemRarity;
        string _itemText = "";

        if (_itemObject._foundItem._itemType == ItemType.GEAR)
        {
            ScriptableEquipment _equipment = (ScriptableEquipment)_itemObject._foundItem;
            _itemVisualErrorSpriteRend.gameObject.SetActive(!_equipment.CanEquipItem(false));

            // A modifier index above -1 prefixes the modifier tag to the name and raises the
            // rarity by one enum value. The effect, sound and colour below then all come from the
            // next rarity: for example, a Rare item with a modifier plays the Exotic effect.
            if (_itemObject._local_itemData._modifierIndex > -1)
            {
                if (_equipment._equipModifierSlots != null)
                {
                    _itemText = _equipment._equipModifierSlots[_itemObject._local_itemData._modifierIndex]._equipModifier._modifierTag + " ";
                    _itemRarity += 1;
                }
            }
        }

        else
        {
            _spriteVisualContainer.SetActive(true);
            _itemVisualSpriteRend.sprite = _itemObject._foundItem._itemIcon;
        }

        // Only these four rarities play an effect and the spawn sound, and Cosmetic reuses the
        // legendary effect. Any other rarity value gets neither.
        switch (_itemRarity)
        {
            case ItemRarity.Rare:
                {
                    _rareParticleEffect.Play();
                    _aSrc_rareSpawn.Play();

                    break;
                }

            case ItemRarity.Exotic:
                {
                    _exoticParticleEffect.Play();
                    _aSrc_rareSpawn.Play();

                    break;
                }

            case ItemRarity.Legendary:
                {
                    _legendaryParticleEffect.Play();
                    _aSrc_rareSpawn.Play();

                    break;
                }

            case ItemRarity.Cosmetic:
                {
                    _legendaryParticleEffect.Play();
                    _aSrc_rareSpawn.Play();

                    break;
                }
        }

        // The colour table is indexed by the rarity's integer value, including the raised value
        // from a modifier, so it must have an entry for every value reached.
        _setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_itemRarity];

        _itemNameText.color = _setItemRarityColor;
        _itemNameText.text = _itemText + _itemObject._foundItem._itemName;

        // Quantities above one get a suffix; for example, a quantity of 3 gives "Name (x3)".
        if (_itemObject._local_itemData._quantity > 1)
        {
            _itemNameText.text += $" (x{_itemObject._local_itemData._quantity})";
        }
    }

    /// <summary>
    /// Each branch matches the item's exact runtime type with GetType(), so a subclass of one of
    /// these types matches no branch. A ring switches the mesh container back off and shows its
    /// icon sprite instead.
    /// </summary>
    void Apply_EquipmentDisplayParams()
    {
        _equipMeshVisualContainer.SetActive(true);

        if (_itemObject._foundItem.GetType() == typeof(ScriptableHelm))
        {
            ScriptableHelm _helm = (ScriptableHelm)_itemObject._foundItem;
            // The helm container is active only when a helm render is assigned. Its mesh comes
            // from the first race entry, replaced by the override mesh when one is set.
            _helmEquipMeshContainer.SetActive(_helm._helmRender);

            if (_helm._helmRender)
            {
                var _filter = _helmEquipMeshContainer.GetComponent<MeshFilter>();
                var _mRender = _helmEquipMeshContainer.GetComponent<MeshRenderer>();

                _filter.mesh = _helm._helmRender._raceArmorRenders[0]._raceArmorMesh;

                if (_helm._helmOverrideMesh)
                {
                    _filter.mesh = _helm._helmOverrideMesh;
                }

                _mRender.material.mainTexture = _helm._armorTexture;

                Apply_ColorAdjustProperties(_mRender.material, _helm._colorAdjustParams);
            }
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableChestpiece))
        {
            ScriptableChestpiece _chestP = (ScriptableChestpiece)_itemObject._foundItem;

            // Arms and robe skirt are shown only when the chestpiece uses them, but all three
            // renderers receive the texture and colour values either way.
            if (_chestP._textureArms) _armsMeshObject.gameObject.SetActive(true);

            if (_chestP._robeSkirtRender) _robeSkirtObject.gameObject.SetActive(true);

            _chestPieceMeshObject.gameObject.SetActive(true);
            _chestPieceMeshObject.material.mainTexture = _chestP._armorTexture;
            Apply_ColorAdjustProperties(_chestPieceMeshObject.material, _chestP._colorAdjustParams);

            _armsMeshObject.material.mainTexture = _chestP._armorTexture;
            Apply_ColorAdjustProperties(_armsMeshObject.material, _chestP._colorAdjustParams);

            _robeSkirtObject.material.mainTexture = _chestP._armorTexture;
            Apply_ColorAdjustProperties(_robeSkirtObject.material, _chestP._colorAdjustParams);
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableCape))
        {
            ScriptableCape _cape = (ScriptableCape)_itemObject._foundItem;

            _capeMeshObject.gameObject.SetActive(true);
            _capeMeshObject.sharedMesh = _cape._capeMesh;

            _capeMeshObject.material.mainTexture = _cape._armorTexture;
            Apply_ColorAdjustProperties(_capeMeshObject.material, _cape._colorAdjustParams);
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableLeggings))
        {
            ScriptableLeggings _legging = (ScriptableLeggings)_itemObject._foundItem;

            // The lower leggings stay hidden when the leggings texture only the upper leg, while
            // the base leggings are always shown.
            if (!_legging._textureUpperLegOnly) _lowerLeggingsMeshObject.gameObject.SetActive(true);

            _baseLeggingsMeshObject.gameObject.SetActive(true);

            _baseLeggingsMeshObject.material.mainTexture = _legging._armorTexture;
            Apply_ColorAdjustProperties(_baseLeggingsMeshObject.material, _legging._colorAdjustParams);

            _lowerLeggingsMeshObject.material.mainTexture = _legging._armorTexture;
            Apply_ColorAdjustProperties(_lowerLeggingsMeshObject.material, _legging._colorAdjustParams);
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableWeapon))
        {
            ScriptableWeapon _weapon = (ScriptableWeapon)_itemObject._foundItem;

            _weaponMeshObject.gameObject.SetActive(true);

            // The second weapon mesh is shown only for the DUAL display mode, and it gets the same
            // mesh, texture and colour values as the first.
            _doubleWeaponMeshObject.gameObject.SetActive(_weapon.weaponType._weaponDisplayMode == WeaponRenderDisplaymode.DUAL);

            _weaponMeshObject.GetComponent<MeshFilter>().mesh = _weapon.weaponMesh;
            _weaponMeshObject.material.mainTexture = _weapon.weaponTexture;
            Apply_ColorAdjustProperties(_weaponMeshObject.material, _weapon._textureColorAdjust);

            _doubleWeaponMeshObject.GetComponent<MeshFilter>().mesh = _weapon.weaponMesh;
            _doubleWeaponMeshObject.material.mainTexture = _weapon.weaponTexture;
            Apply_ColorAdjustProperties(_doubleWeaponMeshObject.material, _weapon._textureColorAdjust);
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableShield))
        {
            ScriptableShield _shield = (ScriptableShield)_itemObject._foundItem;

            _shieldMeshObject.gameObject.SetActive(true);

            _shieldMeshObject.GetComponent<MeshFilter>().mesh = _shield._shieldMesh;
            _shieldMeshObject.material.mainTexture = _shield._shieldTexture;
            Apply_ColorAdjustProperties(_shieldMeshObject.material, _shield._textureColorAdjust);
        }

        if (_itemObject._foundItem.GetType() == typeof(ScriptableRing))
        {
            _equipMeshVisualContainer.SetActive(false);
            _spriteVisualContainer.SetActive(true);

            _itemVisualSpriteRend.sprite = _itemObject._foundItem._itemIcon;
        }
    }

    /// <summary>
    /// Copies hue, contrast and saturation from the profile, and does nothing until a local player
    /// exists. Brightness depends on the tag. An item tagged for another player gets -0.45 and its
    /// name tag hidden. An item tagged for the local player gets the profile brightness with the
    /// tag enabled, and an untagged item gets the profile brightness.
    /// </summary>
    void Apply_ColorAdjustProperties(Material _mat, ColorAdjustShader_Profile _colorAdjustProfile)
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        var _darkColor = -0.45f;

        _mat.SetFloat(_HUE, _colorAdjustProfile._hue);
        _mat.SetFloat(_CONTRAST, _colorAdjustProfile._contrast);
        _mat.SetFloat(_SATURATION, _colorAdjustProfile._saturation);

        if (_itemObject._local_taggedID != null)
        {
            bool _isLocalPlayer = _itemObject._local_taggedID != null && _itemObject._local_taggedID == Player._mainPlayer.netIdentity;
             
            if (!_isLocalPlayer)
            {
                _mat.SetFloat(_BRIGHTNESS, _darkColor);
                _nameTagElement._enableNameTag = false;
            }
            else
            {
                _mat.SetFloat(_BRIGHTNESS, _colorAdjustProfile._brightness);
                _nameTagElement._enableNameTag = true;
            }
        }

        if (_itemObject._local_taggedID == null)
        {
            _mat.SetFloat(_BRIGHTNESS, _colorAdjustProfile._brightness);
        }
    }

    /// <summary>
    /// Hides the display by moving the currency meshes, weapon, shield, leggings, chest, arms,
    /// skirt and sprite container to the cull layer, and deactivating the three rarity particle
    /// objects.
    /// </summary>
    public void Disable_AllVisuals()
    {
        var _cullLayer = (LayerMask)LayerMask.NameToLayer("Cull Object Render");

        for (int i = 0; i < _currencyMeshes.Length; i++)
        {
            _currencyMeshes[i].layer = _cullLayer;
        }

        _rareParticleEffect.gameObject.SetActive(false);
        _exoticParticleEffect.gameObject.SetActive(false);
        _legendaryParticleEffect.gameObject.SetActive(false);

        _weaponMeshObject.gameObject.layer = _cullLayer;
        _doubleWeaponMeshObject.gameObject.layer = _cullLayer;
        _shieldMeshObject.gameObject.layer = _cullLayer;

        _baseLeggingsMeshObject.gameObject.layer = _cullLayer;
        _lowerLeggingsMeshObject.gameObject.layer = _cullLayer;

        _chestPieceMeshObject.gameObject.layer = _cullLayer;
        _armsMeshObject.gameObject.layer = _cullLayer;
        _robeSkirtObject.gameObject.layer = _cullLayer;

        _spriteVisualContainer.layer = _cullLayer;
    }

    void OnEnable()
    {
        Init_ItemVisual();
    }

    /// <summary>
    /// Resets the display state every time the object is enabled. It clears the follow flag so
    /// movement toward a pickup destination stops, and it deactivates each mesh, container and the
    /// error sprite.
    /// </summary>
    void Init_ItemVisual()
    {
        for (int i = 0; i < _currencyMeshes.Length; i++)
        {
            _currencyMeshes[i].SetActive(false);
        }

        _followPlayerOnPickup = false;

        _helmEquipMeshContainer.SetActive(false);

        _chestPieceMeshObject.gameObject.SetActive(false);
        _armsMeshObject.gameObject.SetActive(false);
        _robeSkirtObject.gameObject.SetActive(false);

        _baseLeggingsMeshObject.gameObject.SetActive(false);
        _lowerLeggingsMeshObject.gameObject.SetActive(false);

        _capeMeshObject.gameObject.SetActive(false);

        _weaponMeshObject.gameObject.SetActive(false);
        _doubleWeaponMeshObject.gameObject.SetActive(false);
        _shieldMeshObject.gameObject.SetActive(false);

        _spriteVisualContainer.gameObject.SetActive(false);
        _equipMeshVisualContainer.SetActive(false);
        _currencyMeshVisualContainer.SetActive(false);

        _itemVisualErrorSpriteRend.gameObject.SetActive(false);
    }
}
