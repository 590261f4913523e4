/*
 * Drives a networked player's visible body with Mirror. It builds the race model once the synced
 * appearance names a race, and it reapplies appearance changes through the SyncVar hook. Each
 * frame it also updates animator parameters, water ripples, the block-orb color and whether the
 * body renders. Crossfades go from the owning client through a Command to the server, which
 * replays them and broadcasts an RPC to the other clients, and Iterate_AnimationCallback applies
 * per-layer side effects on every peer that plays one. Hiding moves the model's objects between
 * the Default and Cull Object Render layers, and the rotater's current layer serves as the
 * remembered visibility state. The spin helpers share _preventRotationLerp with the per-frame
 * rotation easing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using Mirror;

public class PlayerVisual : NetworkBehaviour {
    /// <summary>
    /// Sibling components cached once in Awake; the per-frame handlers dereference them without
    /// null checks, so they must exist on the same object.
    /// </summary>
    Player _player;
    PlayerMove _pMove;
    PlayerSound _pSound;
    PlayerEquipment _pEquip;
    /// <summary>
    /// Found with GetComponentInChildren, unlike the others, so the water component may sit on a
    /// child object.
    /// </summary>
    PlayerWater _pWater;
    PlayerCombat _pCombat;
    PlayerCasting _pCasting;

    // SHADER IDS
    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    [Header("Player Visual Parameters")]
    [SyncVar(hook = nameof(OnAppearanceStructChange))]
    public PlayerAppearanceStruct _playerAppearanceStruct;
    /// <summary>
    /// Objects outside _raceModelRotater that should follow the body's visibility;
    /// Emit_RenderDisplay moves them and all of their descendants to the same layer as the model.
    /// </summary>
    public GameObject[] _objectsToHideOnSeperateScene;
    /// <summary>
    /// Only the height is used: Create_PlayerRaceModel zeroes x and z before handing it to the
    /// camera for the local player.
    /// </summary>
    public Vector3 _headPos;
    public ParticleSystem[] _attributeEffects;

    [Header("Player Model")]
    [SerializeField]
    Transform _raceModelContainer = null;
    public RotateObject _raceModelRotater = null;
    /// <summary>
    /// While true, Iterate_AnimationCondition stops easing the model's local rotation back to
    /// identity, so a spin set by Rpc_RandomSpinPlayerModel can hold.
    /// </summary>
    public bool _preventRotationLerp = false;
    /// <summary>
    /// Filled by Create_PlayerRaceModel from the race prefab; the references below it are looked up
    /// on that instance, so they stay null until the model exists.
    /// </summary>
    public GameObject _raceModelObject = null;
    public PlayerRaceModel _playerRaceModel = null;
    public RaceModelEquipDisplay _raceModelED = null;
    public RenderModify _raceModelRenderMod = null;
    bool _isCulledDisplay = false; // end result that rendering to another layer has finished
    [SyncVar] public bool _forceHidden = false; // locally force the hide of the player model

    [Header("Player Animator")]
    public Animator _visualAnimator = null;
    public PlayerModelAnimManager _raceModelAnimManager = null;
    [HideInInspector] public bool _isIdleAnim = true;
    /// <summary>
    /// Written each frame by the client from move speed and multiplied by the race's base
    /// multiplier into the animator's _movAnimSpd.
    /// </summary>
    [SyncVar] public float _movementAnimSpeedMod = 0;
    /// <summary>
    /// Scale from the speed ratio to animator speed: a ratio of 1.0 (moving at base speed) gives
    /// 0.04.
    /// </summary>
    public float _animSpeedModify = 0.04f;
    /// <summary>
    /// True for the duration of a flatten; Iterate_AnimationCondition squashes the model to y 0.05
    /// while it is set.
    /// </summary>
    public bool _flattenedCharacter = false;

    [Header("Effects")]
    public LerpScale _visualContainerLerpScale = null; // the main container controls the size of the object, has the animator attached
    public LerpScale _blockOrbEffect = null;
    public MeshRenderer _blockOrbRender = null;

    [Space]
    public GameObject _vanity_initEffectObject = null;
    public GameObject _vanity_removeEffectObject = null;

    [Space]
    public ParticleSystem _teleportEffect = null;
    public ParticleSystem _blockShatterEffect = null;
    public ParticleSystem _hurtCloudEffect = null;
    public ParticleSystem _attackForceCloudEffect = null;
    public ParticleSystem _knockbackCloudEffect = null;
    public ParticleSystem _coinSellEffect = null;
    public ParticleSystem _deathSoulEffect = null;

    [Space]
    public ParticleSystem _landEffect = null;
    public ParticleSystem _dashEffect = null;
    public ParticleSystem _doubleJumpRingEffect = null;
    public ParticleSystem _spinJumpEffect = null;
    public ParticleSystem[] _footStepEffects = null;

    [Space]
    public ParticleSystem _waterEnterEffect = null;
    public ParticleSystem _waterExitEffect = null;
    public ParticleSystem _waterRippleEffect = null;
    public ParticleSystem _waterRippleEffectFoot = null;
    /// <summary>
    /// Length of the body ripple ray, which starts 9.5 above the player, so with 3.5 it only finds
    /// water between 6 and 9.5 units above the player's position.
    /// </summary>
    public float _wateRippleDetector = 3.5f;
    /// <summary>
    /// Length of the foot sphere cast, which starts 3.5 above the player, so with 3.5 it reaches
    /// down to the player's position.
    /// </summary>
    public float _wateRippleFootDetector = 3.5f;

    [Space]
    public ParticleSystem _attributeCircleEffect = null;

    /// <summary>
    /// Hook for the appearance SyncVar; it ignores both values and re-reads the field, which
    /// already holds the new struct when the hook runs.
    /// </summary>
    void OnAppearanceStructChange(PlayerAppearanceStruct _old, PlayerAppearanceStruct _new) => Apply_NetworkedCharacterDisplay();

    void Awake() {
        _player = GetComponent<Player>();
        _pMove = GetComponent<PlayerMove>();
        _pSound = GetComponent<PlayerSound>();
        _pEquip = GetComponent<PlayerEquipment>();
        _pCombat = GetComponent<PlayerCombat>();
        _pCasting = GetComponent<PlayerCasting>();
        _pWater = GetComponentInChildren<PlayerWater>();
    }

    void Start() {
        // Objects that already have a model skip the creation loop.
        if (!_raceModelObject) {
            Init_CheckRaceTag();
        }
    }

    // run loop until the character is setup with their race
    void Init_CheckRaceTag() => StartCoroutine(Create_PlayerRaceModel());
    /// <summary>
    /// Polls once per frame until the appearance SyncVar carries a race tag, since the tag can
    /// arrive after Start.
    /// </summary>
    IEnumerator Create_PlayerRaceModel() {
        do {
            yield return null;
        } while (_playerAppearanceStruct._setRaceTag == string.Empty);
        // A model may have been assigned while this coroutine was waiting; in that case nothing
        // more is built.
        if (_raceModelObject) {
            yield break;
        }
        ScriptablePlayerRace _findRace = GameManager._current.LocateRace(_playerAppearanceStruct._setRaceTag);
        // An unknown tag ends the coroutine with no model, so everything guarded by
        // _playerRaceModel stays inactive.
        if (!_findRace) {
            yield break;
        }
        // locate the race type from the tag, then create the model
        GameObject _rModel = Instantiate(_findRace._raceModel);
        _raceModelObject = _rModel;
        // SetParent keeps world position, which is why the local position is zeroed afterwards to
        // centre the model in the container.
        _raceModelObject.transform.SetParent(_raceModelContainer);

        _raceModelRenderMod = _raceModelObject.GetComponentInChildren<RenderModify>();
        _visualAnimator = _raceModelObject.GetComponentInChildren<Animator>();
        _playerRaceModel = _raceModelObject.GetComponent<PlayerRaceModel>();
        _raceModelED = _raceModelObject.GetComponent<RaceModelEquipDisplay>();
        _raceModelObject.transform.localPosition = Vector3.zero;
        _raceModelObject.transform.rotation = transform.rotation;

        // Equipment displays start empty on a fresh model; equipment code fills them in later.
        _raceModelED.Remove_ChestPieceDisplay();
        _raceModelED.Remove_HelmDisplay();
        _raceModelED.Remove_LeggingsDisplay();
        _raceModelED.Remove_WeaponDisplay();
        _raceModelAnimManager = _playerRaceModel.GetComponentInChildren<PlayerModelAnimManager>();

        // The model starts on the cull layer, so Handle_PeerCullDisplay's same-scene branch is
        // what first shows it, together with the teleport effect.
        RenderPlayerModel(false); // first time grab by default will be invisible
        _pSound.ReCache_AudioSources(); // cache the audio sources in player sound for 3d head tracking

        // set the head focus pos on the character
        yield return new WaitForSeconds(0.45f);

        // Only the owner moves the camera. Worked example: head bone at world y 3.2 gives a camera
        // offset of (0, 3.65, 0).
        if (isLocalPlayer) {
            _headPos = _playerRaceModel._headBoneTransform.position;
            _headPos.x = 0;
            _headPos.z = 0;
            _headPos.y += 0.45f;
            CameraFunction._current.positionAdjust = _headPos;
        }
        // Applies any appearance that was synced before the model existed, because the hook
        // returned early at that time.
        Apply_NetworkedCharacterDisplay();
    }

    void Update() {
        Iterate_AnimationCondition();
        Handle_WaterRipplingEffect();
        Handle_PeerCullDisplay();
        Handle_BlockOrbColor();
    }

    /// <summary>
    /// Attribute and NetworkClient check both keep this client-side only, so dedicated servers
    /// never touch the renderer.
    /// </summary>
    [ClientCallback]
    void Handle_BlockOrbColor() {
        if (!NetworkClient.active) return;
        // the color of the block orb matches the color of the player class, update it locally here /per frame
        PlayerStats _stats = GetComponent<PlayerStats>();
        // With no class assigned the orb glows grey; otherwise it uses the class's block emission
        // color, refreshed every frame.
        if (_stats._class == null) {
            _blockOrbRender.material.SetColor("_EmissionColor", Color.grey);
        } else {
            _blockOrbRender.material.SetColor("_EmissionColor", _stats._class._blockEmissionColor);
        }
    }

    [ClientCallback]
    void Handle_WaterRipplingEffect() {
        if (!NetworkClient.active) return;
        PhysicsScene _phyScene = gameObject.scene.GetPhysicsScene();
        RaycastHit _wateRipHit;
        // Body ripple: a ray cast down from 9.5 above the player hits the Water layer only when
        // the surface is high on the body. The effect then follows the hit point, but only while
        // the water component reports being in water.
        if (_phyScene.Raycast(transform.position + (Vector3.up * 9.5f), Vector3.down, out _wateRipHit, _wateRippleDetector, LayerMask.GetMask("Water"))) {
            if (_pWater._isInWater) {
                _waterRippleEffect.transform.position = _wateRipHit.point;
                // Play only when not already emitting, because calling Play every frame would
                // restart the system.
                if (!_waterRippleEffect.isEmitting) {
                    _waterRippleEffect.Play();
                }
            } else {
                _waterRippleEffect.Stop();
            }
        } else {
            _waterRippleEffect.Stop();
        }
        Vector3 _footPos = transform.position;
        _footPos.y = transform.position.y + 3.5f;
        RaycastHit _wateRipHitFoot;
        // Foot ripple: a radius 0.3 sphere cast from 3.5 above the player finds shallow water
        // around the feet. It plays only when the player is not counted as in water, so body and
        // foot ripples do not run together.
        if (_phyScene.SphereCast(_footPos, 0.3f, Vector3.down, out _wateRipHitFoot, _wateRippleFootDetector, LayerMask.GetMask("Water"))) {
            if (!_pWater._isInWater) {
                _waterRippleEffectFoot.transform.position = _wateRipHitFoot.point;
                if (!_waterRippleEffectFoot.isEmitting) {
                    _waterRippleEffectFoot.Play();
                }
            } else {
                if (_waterRippleEffectFoot.isEmitting) {
                    _waterRippleEffectFoot.Stop();
                }
            }
        } else {
            if (_waterRippleEffectFoot.isEmitting) {
                _waterRippleEffectFoot.Stop();
            }
        }
    }

    [Command]
    public void Cmd_SendNew_PlayerAppearanceStruct(PlayerAppearanceStruct _newStruct) {
        _pSound.Network_voicePitch = _newStruct._voicePitch;
        // Assigning through the property rather than the field is what marks the struct for sync
        // and runs OnAppearanceStructChange on the host.
        Network_playerAppearanceStruct = _newStruct;
        Rpc_PlayVanityEffect();
    }

    [ClientRpc]
    void Rpc_PlayVanityEffect() {
        if (!Player._mainPlayer) {
            return;
        }
        // Remote players who are in a different map instance from the local player show no vanity
        // effect.
        if (!isLocalPlayer && Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) {
            return; // prevent duplicator
        }
        if (Player._mainPlayer._bufferingStatus || _player._bufferingStatus) {
            return;
        }
        // Toggling off and then on restarts the effect object even if it is still active from a
        // previous change.
        _vanity_initEffectObject.SetActive(false);
        _vanity_initEffectObject.SetActive(true);
    }

    [ContextMenu("Apply_Display(Debug)")]
    public void Apply_NetworkedCharacterDisplay() {
        if (!_playerRaceModel) {
            return;
        }
        _playerRaceModel.SetTextureIndex = _playerAppearanceStruct._textureID;
        _playerRaceModel._displayBoobs = _playerAppearanceStruct._displayBoobs;
        _playerRaceModel._headBoneTransform.localScale = new Vector3(_playerAppearanceStruct._headWidth, 1, 1);
        _playerRaceModel._armatureTransform.localScale = new Vector3(_playerAppearanceStruct._widthWeight, _playerAppearanceStruct._heightWeight, _playerAppearanceStruct._widthWeight);
        _playerRaceModel._bellyWeight = _playerAppearanceStruct._bellyWeight;
        _playerRaceModel._boobWeight = _playerAppearanceStruct._boobWeight;
        _playerRaceModel._bottomWeight = _playerAppearanceStruct._bottomWeight;
        // The clamp reads the struct and writes the model, so the synced values stay untouched and
        // only this client's view is limited. Example: a belly weight of 50 displays as 35 with
        // the toggle on, or 50 with it off.
        if (SettingsManager._current._limitProportionsToggle.isOn) {
            // proportions are limited!
            if (_playerAppearanceStruct._bellyWeight > 35) _playerRaceModel._bellyWeight = 35;
            if (_playerAppearanceStruct._boobWeight > 40) _playerRaceModel._boobWeight = 40;
            if (_playerAppearanceStruct._bottomWeight > 40) _playerRaceModel._bottomWeight = 40;
        }

        // weights
        _playerRaceModel._torsoWeight = _playerAppearanceStruct._torsoWeight;
        _playerRaceModel._muzzleWeight = _playerAppearanceStruct._muzzleWeight;
        _playerRaceModel._armWeight = _playerAppearanceStruct._armWeight;

        _playerRaceModel.SetEarIndex = _playerAppearanceStruct._earID;
        _playerRaceModel.SetHairIndex = _playerAppearanceStruct._hairStyleID;
        _playerRaceModel.SetMiscIndex = _playerAppearanceStruct._miscID;
        _playerRaceModel.SetEyeIndex = _playerAppearanceStruct._eyeID;
        _playerRaceModel.SetMouthIndex = _playerAppearanceStruct._mouthID;
        _playerRaceModel.SetTailIndex = _playerAppearanceStruct._tailID;

        // Skin, hair and misc each get their own hue/brightness/contrast/saturation profile built
        // from the matching struct fields.
        ColorAdjustShader_Profile _skinProfile = new ColorAdjustShader_Profile {
            _hue = _playerAppearanceStruct._bodyColorHue,
            _brightness = _playerAppearanceStruct._bodyColorBrightness,
            _contrast = _playerAppearanceStruct._bodyColorContrast,
            _saturation = _playerAppearanceStruct._bodyColorSaturation,
        };
        ColorAdjustShader_Profile _hairProfile = new ColorAdjustShader_Profile {
            _hue = _playerAppearanceStruct._hairStyleHue,
            _brightness = _playerAppearanceStruct._hairStyleBrightness,
            _contrast = _playerAppearanceStruct._hairStyleContrast,
            _saturation = _playerAppearanceStruct._hairStyleSaturation,
        };
        ColorAdjustShader_Profile _miscProfile = new ColorAdjustShader_Profile {
            _hue = _playerAppearanceStruct._miscHue,
            _brightness = _playerAppearanceStruct._miscBrightness,
            _contrast = _playerAppearanceStruct._miscContrast,
            _saturation = _playerAppearanceStruct._miscSaturation,
        };
        _playerRaceModel._setSkinColorProfile = _skinProfile;
        _playerRaceModel._setHairColorProfile = _hairProfile;
        _playerRaceModel._setMiscColorProfile = _miscProfile;
        _playerRaceModel._hairHueIsBodyHue = _playerAppearanceStruct._hairIsBodyColor;

        _raceModelED._helmDyeIndex = _playerAppearanceStruct._helmDyeIndex;
        _raceModelED._chestDyeIndex = _playerAppearanceStruct._chestDyeIndex;
        _raceModelED._legsDyeIndex = _playerAppearanceStruct._legsDyeIndex;
        _raceModelED._capeDyeIndex = _playerAppearanceStruct._capeDyeIndex;

        _raceModelED._hideHelmVisual = _playerAppearanceStruct._hideHelm;
        _raceModelED._hideCapeVisual = _playerAppearanceStruct._hideCape;
        _raceModelED._hideChestVisual = _playerAppearanceStruct._hideChest;
        _raceModelED._hideLeggingsVisual = _playerAppearanceStruct._hideLeggings;

        // The model rebuild runs after every field is set, and FindRenders follows it, presumably
        // so the render lookup sees the rebuilt parts.
        _playerRaceModel.Apply_CharacterDisplay();
        _raceModelRenderMod.FindRenders();
        // Only the owner saves, and not while buffering, so other players' appearances never reach
        // this client's profile.
        if (isLocalPlayer && !_player._bufferingStatus) {
            ProfileDataManager._current.Save_ProfileData();
        }
    }

    [ClientCallback]
    public void Play_FootstepEffect(int _index) {
        if (!NetworkClient.active) return;
        // _index must be within _footStepEffects; there is no bounds check.
        _footStepEffects[_index].Play();
    }

    [ClientRpc]
    public void Rpc_PlayTeleportEffect() => Init_TeleportEffect();

    [ClientCallback]
    public void Init_TeleportEffect() {
        if (!NetworkClient.active) return;
        if (!Player._mainPlayer) {
            return;
        }
        // The effect plays only when the main player shares this object's scene.
        if (Player._mainPlayer.gameObject.scene != gameObject.scene) {
            return;
        }
        _teleportEffect.Play();
        _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1f);
        _pSound._aSrcGeneral.PlayOneShot(_pSound._warp, 0.25f);
        // Collapses the container's origin scale to (0, 2.5, 0), so the model appears from a thin
        // vertical line as LerpScale grows it back.
        _visualContainerLerpScale.originScale = new Vector3(0, 2.5f, 0);
        _visualContainerLerpScale.Apply_OriginScale();
    }

    // send cross fade functions CLIENT
    public void Send_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer, LatencyCheck _latencyCheck) {
        // Skips a repeat of the attack-layer state that is already playing, so attacks are not
        // restarted.
        if (_visualAnimator.GetCurrentAnimatorStateInfo(3).IsName(_animName) && _animLayer == 3)
            return;

        if (isClientOnly && isLocalPlayer)
            Cmd_CrossFadeAnim(_animName, _animFadeTime, _animLayer);

        if (isServer)
            Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);

        // local logic to wait to play effects on self
        if (_latencyCheck == LatencyCheck.CHECK_LATENCY) {
            LatencyBuffers[] _buffers = GameManager._current._latencyBuffers;
            float _calcTimeOut = 0;
            // Every buffer is checked and the last matching range wins. Example: latency 120 with
            // ranges (0,100)->0 and (100,200)->0.1 gives 0.1 s; no match leaves 0.
            foreach (LatencyBuffers _lBuffer in _buffers) {
                if (_player._latency >= _lBuffer._latencyThreshold.x && _player._latency <= _lBuffer._latencyThreshold.y) {
                    _calcTimeOut = _lBuffer._bufferValue;
                }
            }

            // A zero or negative timeout plays immediately; otherwise Emit_AnimTime waits that
            // many seconds first.
            if (_calcTimeOut <= 0) {
                Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
            } else {
                StartCoroutine(Emit_AnimTime(_animName, _animFadeTime, _animLayer, _calcTimeOut));
            }
        } else {
            Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
        }
    }

    IEnumerator Emit_AnimTime(string _animName, float _animFadeTime, int _animLayer, float _time) {
        yield return new WaitForSeconds(_time);
        Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Shared local path for the crossfade, which also runs the per-layer side effects first.
    /// Frame-by-frame layer 11 requests are dropped while the ground ray check fails.
    /// </summary>
    public void Local_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        if (!_visualAnimator) {
            return;
        }
        if (!_pMove.RayGroundCheck() && _animLayer == 11) {
            return;
        }
        Iterate_AnimationCallback(_animName, _animLayer);
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    [Command] // runs on client and called on server when synced
    void Cmd_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        if (!_visualAnimator) {
            return;
        }
        if (!_pMove.RayGroundCheck() && _animLayer == 11) {
            return;
        }
        if (!_player._isHostPlayer) {
            Local_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
        }
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc(includeOwner = false)] // runs on client and called on server when synced
    void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        if (!_pMove.RayGroundCheck() && _animLayer == 11) {
            return;
        }
        if (!_visualAnimator) {
            return;
        }
        Iterate_AnimationCallback(_animName, _animLayer);
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void IncludeRpc_Crossfade(string _animName, float _animFadeTime, int _animLayer) {
        if (!_pMove.RayGroundCheck() && _animLayer == 11) {
            return;
        }
        if (!_visualAnimator) {
            return;
        }
        Iterate_AnimationCallback(_animName, _animLayer);
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    // this can be overrided by synced events that call other animations
    void Iterate_AnimationCallback(string _animName, int _animLayer) {
        switch (_animLayer) {
            case 0: // movement
                // Every movement state other than "Idle" counts as moving, and only "Alt_Move"
                // counts as alternative movement.
                _visualAnimator.SetBool("_inMovement", _animName != "Idle");
                _visualAnimator.SetBool("_inAltMovement", _animName == "Alt_Move");
                // Grabbing a ledge clears layers 10 and 9 and gives the container a squashed scale
                // pop.
                if (_animName == "LedgeHold") {
                    // stop key oneshot anims
                    _visualAnimator.CrossFade("Empty", 0, 10);
                    _visualAnimator.CrossFade("Empty", 0, 9);
                    _visualContainerLerpScale.originScale = new Vector3(0.9f, 1.5f, 0.9f);
                    _visualContainerLerpScale.Apply_OriginScale();
                }
                // Both idle variants let the idle frame layer keep playing; any other movement
                // state empties layer 11.
                if (_animName != "Idle" && _animName != "Idle_02") {
                    // stop idle frame anim
                    _visualAnimator.CrossFade("Empty", 0, 11);
                }
                // Jump takes a taller stretch (2.4) than the other jumps, which all use 1.5.
                if (_animName == "Jump") {
                    _visualContainerLerpScale.originScale = new Vector3(0.9f, 2.4f, 0.9f);
                    _visualContainerLerpScale.Apply_OriginScale();
                }
                if (_animName == "DoubleJump") {
                    _visualContainerLerpScale.originScale = new Vector3(0.9f, 1.5f, 0.9f);
                    _visualContainerLerpScale.Apply_OriginScale();
                }
                if (_animName == "TripleJump") {
                    _visualContainerLerpScale.originScale = new Vector3(0.9f, 1.5f, 0.9f);
                    _visualContainerLerpScale.Apply_OriginScale();
                }
                if (_animName == "SwimJump") {
                    _visualContainerLerpScale.originScale = new Vector3(0.9f, 1.5f, 0.9f);
                    _visualContainerLerpScale.Apply_OriginScale();
                }
                break;
            case 1: // KNOCKBACK
                if (_animName != "Empty") {
                    // stop idle frame anim
                    _visualAnimator.CrossFade("Empty", 0, 11);
                }
                // The knockback slap is only played when the general audio source is active and
                // enabled.
                if (_animName == "hurt_big" && _pSound._aSrcGeneral.isActiveAndEnabled) {
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._knockbackSlapSfx, 0.25f);
                }
                break;
            case 2: // alternative holding type
                // Any holding state other than "Hold_None" makes the server turn alternative
                // movement off on all clients.
                if (_animName != "Hold_None" && isServer) {
                    // if its not a movement replicator ALSO disable the combo movement for current player
                    Rpc_AltMovementBool(false);
                }
                if (_animName != "Hold_None") {
                    // stop idle frame anim
                    _visualAnimator.CrossFade("Empty", 0, 11);
                    _visualAnimator.SetTrigger("_resetIdle2Anim");
                }
                break;
            case 3: // attacking
                // Server-only action bookkeeping. Blocks turn hitboxes off; everything else except
                // Empty, the wall-hit and the bell jump attack marks the player as attacking.
                if (isServer) {
                    Rpc_AltMovementBool(false);
                    if (_animName == "Block_NoShield") {
                        _pCombat.Server_DisableHitboxObjects();
                    } else if (_animName == "Block_Shield") {
                        _pCombat.Server_DisableHitboxObjects();
                    } else if (_animName != "Empty" && _animName != "JumpAtk_HitWall" && _animName != "bell_jumpAtk") {
                        _player._currentPlayerAction = PlayerAction.ATTACKING;
                    }
                }
                // Every attack-layer request clears layer 9 and resets the idle-2 trigger, even an
                // "Empty" one.
                _visualAnimator.CrossFade("Empty", 0, 9);
                _visualAnimator.SetTrigger("_resetIdle2Anim");
                if (_animName != "Empty") {
                    
                    // stop idle frame anim
                    _visualAnimator.CrossFade("Empty", 0, 11);
                }
                {
                    // Block hits and block shatters end the block: the spin is reset and the
                    // action returns to idle on every peer.
                    if (_animName == "Block_NoShield_hit") {
                        Local_ResetSpinPlayerModel();
                        _player._currentPlayerAction = PlayerAction.IDLE;
                    } else if (_animName == "Block_Shield_hit") {
                        Local_ResetSpinPlayerModel();
                        _player._currentPlayerAction = PlayerAction.IDLE;
                    } else if (_animName == "Block_Shattered") {
                        Local_ResetSpinPlayerModel();
                        _player._currentPlayerAction = PlayerAction.IDLE;
                    }
                }

                if (_animName == "JumpAtk_HitWall") {
                    if (Player._mainPlayer) {
                        // The pooled wall-hit effect is spawned only when the local main player is
                        // in the same map instance.
                        if (Player._mainPlayer.Network_playerMapInstance == _player.Network_playerMapInstance) {
                            var _hitWallPrefab = PoolManager._current.GenerateObject(null, "wallHit", 0.8f);
                            _hitWallPrefab.transform.position = transform.position;
                        }
                    }
                }

              
                // Compared against the current weapon type's jump attack clip, so what counts as a
                // jump attack changes with the equipped weapon.
                if (_animName == _pCombat._setWepTypeCombatParams._weaponTypeJumpAttackClipHandle) {
                    // Layer 10 is emptied unless it is currently in "Dash", so a jump attack does
                    // not cancel a dash.
                    if (!_visualAnimator.GetCurrentAnimatorStateInfo(10).IsName("Dash")) {
                        // if animation layer is NOT dash play it
                        _visualAnimator.CrossFade("Empty", 0, 10);
                    }
                    // all the animations with type "_weaponTypeJumpAttackClipHandle" will play this sound
                    if (_pSound._aSrcGeneral.enabled && _pCombat._setWepTypeCombatParams._jumpAtkPersistantDamage) {
                        _pSound._aSrcGeneral.PlayOneShot(_pSound._airAttackInitSound, 0.45f);
                        _spinJumpEffect.Play();
                    }

                }
                // Remote copies leave the casting state when an attack plays; the owner keeps its
                // own state.
                if (!isLocalPlayer && _player._currentPlayerAction == PlayerAction.CASTING) {
                    _player._currentPlayerAction = PlayerAction.IDLE;
                }
                _raceModelED._hideTakenOutWeaponBuffer = 0;
                break;
            case 4: // special
                break;
            case 5: // hit reaction
                break;
            case 6: // misc
                break;
            case 7: // override
                // An override clears the idle frame layer and always empties layer 10.
                if (_animName != "Empty") {
                    // stop idle frame anim
                    _visualAnimator.CrossFade("Empty", 0, 11);
                }
                _visualAnimator.SetTrigger("_resetIdle2Anim");
                _visualAnimator.CrossFade("Empty", 0, 10);
                break;
            case 8: // death
                // Entering death empties all combat, misc, dash and idle-frame layers, forces
                // movement to Idle, stops the first two weapon charge effects and starts the soul
                // effect. An "Empty" request stops the soul, and Iterate_AnimationCondition sends
                // one every frame while the player is not dead.
                if (_animName != "Empty") {
                    _visualAnimator.CrossFade("Idle", 0, 0);
                    _visualAnimator.CrossFade("Empty", 0, 3);
                    _visualAnimator.CrossFade("Empty", 0, 7);
                    _visualAnimator.CrossFade("Empty", 0, 9);
                    _visualAnimator.CrossFade("Empty", 0, 10);
                    _visualAnimator.CrossFade("Empty", 0, 11);
                    // Assumes _weaponChargeEffects has at least two entries.
                    _raceModelAnimManager._weaponChargeEffects[0].Stop();
                    _raceModelAnimManager._weaponChargeEffects[1].Stop();
                    _deathSoulEffect.Play();
                } else {
                    _deathSoulEffect.Stop();
                }
                break;
            case 9: // misc2
                if (isServer) {
                    Rpc_AltMovementBool(false);
                }
                _visualAnimator.SetTrigger("_resetIdle2Anim");
                // For remote copies, layer 9 stands for casting: a non-empty state marks them as
                // casting, and "Empty" returns them to idle.
                if (_animName != "Empty") {
                    _visualAnimator.CrossFade("Empty", 0, 7);
                    _visualAnimator.CrossFade("Empty", 0, 10);
                    _visualAnimator.CrossFade("Empty", 0, 11);
                    // set this player as casting if they are not the local player
                    if (!isLocalPlayer) {
                        _player._currentPlayerAction = PlayerAction.CASTING;
                    }
                } else {
                    if (!isLocalPlayer) {
                        _player._currentPlayerAction = PlayerAction.IDLE;
                    }
                    _raceModelED._hideTakenOutWeaponBuffer = 0;
                }
                break;
            case 10: // dash override
                if (_animName == "Dash") {
                    // Layer 3 is only cleared when the player is neither blocking nor charging, so
                    // a dash keeps a block or charge pose.
                    if (!_visualAnimator.GetBool("_isBlocking") && !_pCombat._isChargingWeapon) {
                        _visualAnimator.CrossFade("Empty", 0, 3);
                    }
                    _visualAnimator.CrossFade("empty", 0, 1);
                    _visualAnimator.CrossFade("Empty", 0, 7);
                    _visualAnimator.CrossFade("Empty", 0, 11);
                    // A dash interrupts combat unless the weapon is charging or a cast is in
                    // progress.
                    if ((!_pCombat._isChargingWeapon)) {
                        if (_player._currentPlayerAction != PlayerAction.CASTING) {
                            _pCombat.CombatInterrupt();
                        }
                    }
                    if (!isLocalPlayer && _player._currentPlayerAction != PlayerAction.CASTING) {
                        _player._currentPlayerAction = PlayerAction.IDLE;
                    }
                    Local_ResetSpinPlayerModel();
                }
                
                break;
            case 11: // frame by frame overrides
                // On the server a frame-by-frame override cancels any cast, sheathes the weapon
                // and interrupts combat.
                if (_animName != "Empty") {
                    _visualAnimator.CrossFade("Idle", 0, 0);
                    _visualAnimator.CrossFade("Empty", 0, 3);
                    _visualAnimator.CrossFade("Empty", 0, 9);
                    _visualAnimator.CrossFade("Empty", 0, 10);

                    if (isServer) {
                        if (_pCasting._currentCastSkill) {
                            _pCasting.Server_InterruptCast();
                        }
                        _pCombat.Network_currentSheathCondition = WeaponSheatheCondition.PUT_AWAY;
                        _pCombat.Server_InterruptCombat(false);
                    }
                }
                break;
            case 12:
                // The climbing bool follows whether this request is "Climb"; any other name on
                // layer 12 clears it.
                _visualAnimator.SetBool("_isClimbingRope", (_animName == "Climb"));
                if (_animName != "Empty") {

                    _visualAnimator.CrossFade("Idle", 0, 0);
                    _visualAnimator.CrossFade("Empty", 0, 3);
                    _visualAnimator.CrossFade("Empty", 0, 9);
                    _visualAnimator.CrossFade("Empty", 0, 10);
                }
                break;
        }
    }

    /// <summary>
    /// A new flatten is ignored while one is running, so the first duration is kept instead of
    /// being extended.
    /// </summary>
    public void Flatten_Character(float _flattenTime) {
        if (_flattenedCharacter) {
            return;
        }
        StartCoroutine(Init_FlattenEffect(_flattenTime));
    }

    IEnumerator Init_FlattenEffect(float _time) {
        _flattenedCharacter = true;
        yield return new WaitForSeconds(_time);
        _flattenedCharacter = false;
    }

    [Command]
    public void Cmd_ChangeClimbAnimationSpeed(float _value) {
        if (!_visualAnimator) {
            return;
        }
        _visualAnimator.SetFloat("_climbAnimSpd", _value);
        Rpc_SetPlaybackSpeed(_value);
    }

    [ClientRpc]
    void Rpc_SetPlaybackSpeed(float _value) {
        if (!_visualAnimator) {
            return;
        }
        _visualAnimator.SetFloat("_climbAnimSpd", _value);
    }

    [ClientCallback]
    void Iterate_AnimationCondition() {
        if (!NetworkClient.active) return;
        if (!_playerRaceModel) {
            return;
        }
        LayerMask _layerToIgnore = LayerMask.GetMask("Ground");
        PhysicsScene _phyScene = gameObject.scene.GetPhysicsScene();
        if (_flattenedCharacter) {
            // While flattened the scale is forced each frame; afterwards it eases back to one at a
            // rate of 12.5 times the frame time.
            _playerRaceModel.transform.localScale = new Vector3(1, 0.05f, 1);
        } else {
            _playerRaceModel.transform.localScale = Vector3.Lerp(_playerRaceModel.transform.localScale, Vector3.one, 12.5f * Time.deltaTime);
        }
        // Speed ratio example: move speed 60 with rev-up 20 over a base speed of 80 gives 1.0,
        // times 0.04 gives a mod of 0.04.
        float _animSpeed = (_pMove._movSpeed + _pMove._currentRevUpSpeed) / GameManager._current._statLogics._baseMoveSpeed;
        Network_movementAnimSpeedMod = _animSpeed * _animSpeedModify;
        // animator parameters of a player can be written here. most movement parameters are written here.
        _visualAnimator.SetBool("_isBlocking", _pCombat._isBlocking);
        // Grounded means a radius 0.25 sphere cast down 1.2 units hits the Ground layer; the mask
        // holds only Ground despite its variable name.
        _visualAnimator.SetBool("_isGrounded", _phyScene.SphereCast(transform.position, 0.25f, Vector3.down, out RaycastHit _groundHit, 1.2f, _layerToIgnore, QueryTriggerInteraction.UseGlobal));
        _visualAnimator.SetBool("_isDead", _player._currentPlayerCondition == PlayerCondition.DEAD);
        _visualAnimator.SetFloat("_movAnimSpd", _playerRaceModel._baseMovementMultiplier * _movementAnimSpeedMod);
        // Layer 3 is emptied while this player or the local main player is buffering.
        if (_player._bufferingStatus) {
            _visualAnimator.CrossFade("Empty", 0, 3);
        }
        if (isClientOnly)
            if (Player._mainPlayer._bufferingStatus) {
                _visualAnimator.CrossFade("Empty", 0, 3);
            }
        if (isLocalPlayer) { // owner player only iterate on movement speed aka the alt movement animation
            if (_playerRaceModel._hasAltMovementAnim) {
                // if race model has alt movement check if the animation should be enabled, only when fully charged can the anim be used.
                if (_pMove._currentRevUpSpeed >= GameManager._current._statLogics._maxRevUpMoveSpeed && _pCombat._currentSheathCondition == WeaponSheatheCondition.PUT_AWAY) {
                    if ((!_visualAnimator.GetBool("_inAltMovement")) && (_visualAnimator.GetBool("_inMovement"))) {
                        Cmd_AltMovementAnimBool(true);
                        // Set locally at once as well as through the Command, so the owner does
                        // not wait for the round trip.
                        _visualAnimator.SetBool("_inAltMovement", true);
                    }
                } else {
                    if (_visualAnimator.GetBool("_inAltMovement")) {
                        Cmd_AltMovementAnimBool(false);
                        _visualAnimator.SetBool("_inAltMovement", false);
                    }
                }
            }
        } else {
            // On remote copies a put-away weapon forces the "Hold_None" holding state every frame.
            if (_pCombat._currentSheathCondition == WeaponSheatheCondition.PUT_AWAY) {
                _visualAnimator.CrossFade("Hold_None", 0, 2);
            }
        }
        if (!_preventRotationLerp) {
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.Lerp(_raceModelRotater.gameObject.transform.localRotation, Quaternion.identity, 35.5f * Time.deltaTime);
        }
        // Dead players snap to zero rotation; for the living, layer 8 is emptied every frame,
        // which also keeps the soul effect stopped.
        if (_player._currentPlayerCondition == PlayerCondition.DEAD) {
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _preventRotationLerp = false;
        } else {
            Local_CrossFadeAnim("Empty", 0, 8);
        }
        
    }

    [Command]
    void Cmd_AltMovementAnimBool(bool _isTrue) {
        if (!_playerRaceModel) {
            return;
        }
        if (!_playerRaceModel._hasAltMovementAnim) {
            return;
        }
        _visualAnimator.SetBool("_inAltMovement", _isTrue);
        Rpc_AltMovementBool(_isTrue);
    }

    [ClientRpc]
    void Rpc_AltMovementBool(bool _isTrue) {
        if (!_playerRaceModel) {
            return;
        }
        if (!_playerRaceModel._hasAltMovementAnim) {
            return;
        }
        _visualAnimator.SetBool("_inAltMovement", _isTrue);
    }

    // hiding rendering controls
    // this used to also handle the rendering of weapons and armor, but it is was changed so that objects
    // in addition to just the player body render can be locally controlled.
    // NOTE: bug where example if a move with huge amounts of screen shake does not work? although player does ACTUALLY
    //  get culled, the bug is that they are not getting "RENDERED" properly, so I moved the renderer to a cheap perm layer, so they get rendered manually

    void Handle_PeerCullDisplay() {
        if (!Player._mainPlayer) {
            return;
        }
        if (_player._currentGameCondition != GameCondition.IN_GAME) {
            return;
        }
        // A remote player in another map instance is hidden, as is any player with _forceHidden
        // set. The teleport effect plays only when it goes from shown to hidden and the hide is
        // not forced.
        if ((!isLocalPlayer && Player._mainPlayer.gameObject != gameObject && Player._mainPlayer.Network_playerMapInstance != _player.Network_playerMapInstance) || _forceHidden) { // if not local player, main player and is not in the same instance as the local player && is not the same scene as the instance, or is force hidden for external reasons
            if (!_isCulledDisplay && !_forceHidden) {
                _teleportEffect.Play();
            }
            Emit_RenderDisplay(false);
        } else {
            if (!Player._mainPlayer) {
                if (_raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Default")) {
                    Emit_RenderDisplay(true);
                    _teleportEffect.Play();
                }
                return;
            }
            // A different scene from the main player hides this player once, with effect and
            // sound, when it is not already on the cull layer.
            if (gameObject.scene != Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Cull Object Render")) {
                _teleportEffect.Play();
                _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);
                Emit_RenderDisplay(false);
            }
            // Back in the main player's scene, a culled model is shown again. For the local player
            // this waits while the camera collision's unhide flag is set.
            if (gameObject.scene == Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer == LayerMask.NameToLayer("Cull Object Render")) {
                if (isLocalPlayer && CameraCollision._current._unhidePlayerModel) {
                    return;
                }
                _teleportEffect.Play();
                if (_pSound._aSrcGeneral.enabled) {
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);
                }
                Emit_RenderDisplay(true);
            }
        }
    }

    [Command]
    public void Cmd_HideArmorRender(int _value, bool _isTrue) {
        PlayerAppearanceStruct _currentStruct = _playerAppearanceStruct;
        switch ((HideRenderType)(byte)_value) {
            case HideRenderType.HELM:
                _currentStruct._hideHelm = _isTrue;
                break;
            case HideRenderType.CAPE:
                _currentStruct._hideCape = _isTrue;
                break;
            case HideRenderType.CHEST:
                _currentStruct._hideChest = _isTrue;
                break;
            case HideRenderType.LEGGINGS:
                _currentStruct._hideLeggings = _isTrue;
                break;
        }
        // The modified copy is assigned through the property so the change syncs and the hook
        // rebuilds the display.
        Network_playerAppearanceStruct = _currentStruct;
    }

    enum HideRenderType : byte {
        HELM,
        CAPE,
        CHEST,
        LEGGINGS
    }

    /// <summary>
    /// Public entry that does nothing until the race model exists.
    /// </summary>
    public void RenderPlayerModel(bool _isTrue) {
        if (!_playerRaceModel) {
            return;
        }
        Emit_RenderDisplay(_isTrue);
    }

    void Emit_RenderDisplay(bool _isTrue) {
        if (!_playerRaceModel) {
            return;
        }
        if (!_raceModelRenderMod) {
            return;

        }
        // The true argument includes inactive children, so parts enabled later still carry the
        // right layer.
        Transform[] _renders = _raceModelRotater.gameObject.GetComponentsInChildren<Transform>(true);
        LayerMask _worldLayer = LayerMask.NameToLayer("Default");
        LayerMask _cullLayer = LayerMask.NameToLayer("Cull Object Render");
        // Holds a layer index from NameToLayer, not a bit mask, because it is assigned straight to
        // GameObject.layer.
        LayerMask _applyLayerMask = 0;
        bool _renderAll = _isTrue;
        if (_renderAll) {
            _applyLayerMask = _worldLayer; _isCulledDisplay = false;
        } else {
            // if not shown, hide the renders
            _applyLayerMask = _cullLayer; _isCulledDisplay = true;
        }

        // extra objects to hide (ONLY THE HIDE ONE OUTSIDE the raceModelRotater!!!)
        for (int i = 0; i < _objectsToHideOnSeperateScene.Length; i++) {
            Transform[] _insideRenders = _objectsToHideOnSeperateScene[i].GetComponentsInChildren<Transform>(true);
            foreach (Transform _renderChild in _insideRenders) {
                _renderChild.gameObject.layer = _applyLayerMask;
            }
            _objectsToHideOnSeperateScene[i].layer = _applyLayerMask;
        }

        // SHOW / HIDE THE VISUAL PLAYER MODEL
        for (int i = 0; i < _renders.Length; i++) {
            _renders[i].gameObject.layer = _applyLayerMask;
        }
    }

    [Command]
    public void Cmd_ResetSpinPlayerModel() {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;
        Rpc_ResetSpinPlayerModel();
    }

    [ClientRpc]
    public void Rpc_RandomSpinPlayerModel(float _value) {
        
        // Each axis gets an independent random value in [-_value, _value]; for example, _value 30
        // gives up to ±30 on each axis.
        float _xRand = Random.Range(-_value, _value);
        float _yRand = Random.Range(-_value, _value);
        float _zRand = Random.Range(-_value, _value);
        _raceModelRotater.Alter_RotationValues(new Vector3(_xRand, _yRand, _zRand));
        _visualAnimator.CrossFade("Empty", 0, 10);
    }

    [ClientRpc]
    public void Rpc_ResetSpinPlayerModel() => Local_ResetSpinPlayerModel();

    /// <summary>
    /// Zeroes the rotater's values around snapping the rotation to identity, and clears
    /// _preventRotationLerp so the per-frame easing resumes.
    /// </summary>
    public void Local_ResetSpinPlayerModel() {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;
    }

    [ClientRpc]
    public void Rpc_PreventRotationLerp(float _time) {
        // Sets the flag at once and schedules it to be cleared after _time seconds. Overlapping
        // timers are not cancelled, so an earlier one can clear the flag before a later one ends.
        _preventRotationLerp = true;
        StartCoroutine(PreventRotationLerp_Reset(_time));
    }

    public void Prevent_RotationLerp(float _time) {
        // Unlike the RPC, this does not set the flag; it only schedules clearing it after _time
        // seconds.
        StartCoroutine(PreventRotationLerp_Reset(_time));
    }

    public void HardReset_RotationLerpInit(float _time) {
        StartCoroutine(HardReset_RotationLerp(_time));
    }

    /// <summary>
    /// After the delay this clears the flag and fully resets the spin, not just the flag.
    /// </summary>
    IEnumerator HardReset_RotationLerp(float _time) {
        yield return new WaitForSeconds(_time);
        _preventRotationLerp = false;
        Local_ResetSpinPlayerModel();
    }

    IEnumerator PreventRotationLerp_Reset(float _time) {
        yield return new WaitForSeconds(_time);
        _preventRotationLerp = false;
    }

    #region Weaver
    /// <summary>
    /// Assigning through these properties instead of the fields is what records the change under
    /// Mirror dirty bits 1, 2 and 4. For the appearance it also runs OnAppearanceStructChange.
    /// </summary>
    public PlayerAppearanceStruct Network_playerAppearanceStruct { get => _playerAppearanceStruct; set => GeneratedSyncVarSetter(value, ref _playerAppearanceStruct, 1UL, OnAppearanceStructChange); }
    public bool Network_forceHidden { get => _forceHidden; set => GeneratedSyncVarSetter(value, ref _forceHidden, 2UL, null); }
    public float Network_movementAnimSpeedMod { get => _movementAnimSpeedMod; set => GeneratedSyncVarSetter(value, ref _movementAnimSpeedMod, 4UL, null); }
    #endregion
}
