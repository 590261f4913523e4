/*
 * Central networked player component: it gathers the sibling player components, holds the
 * synchronized player state (identity, latency, AFK, game and player condition, party, map
 * instance, hurt and invulnerability flags) and reacts to changes through hooks that drive
 * visuals, UI and sounds. Each frame, Update works out whether the player is still loading, then
 * runs a client pass (name, minimap icon, UI and chat focus, AFK timer, low-health warning, party
 * UI) and a server pass (hurt, i-frame and spawn timers, latency checks, party invite resolution).
 * Commands let the owning client report its Steam ID, latency and AFK state, respawn, change scene
 * and manage party invites. The server answers by writing through the Network_ properties, which
 * store a field and flag it for synchronization. Party invites are a small state machine split
 * between the inviter's and the invited player's objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

using Mirror;
using TMPro;

public class Player : NetworkBehaviour {
    /// <summary>
    /// Set to the locally owned player in OnStartAuthority and stays null until then; the minimap
    /// and party indicator code compares other players against it.
    /// </summary>
    public static Player _mainPlayer;
    
    /// <summary>
    /// Sibling components fetched once in Awake; the hooks and Update dereference them, so they
    /// must exist on the same GameObject.
    /// </summary>
    [HideInInspector] 
    public PlayerMove _pMove;
    [HideInInspector] 
    public PlayerStats _pStats;
    [HideInInspector] 
    public PlayerPvp _pPvp;
    [HideInInspector] 
    public PlayerCombat _pCombat;
    [HideInInspector] 
    public PlayerCasting _pCasting;
    [HideInInspector] 
    public PlayerInventory _pInventory;
    [HideInInspector] 
    public PlayerEquipment _pEquipment;
    [HideInInspector] 
    public PlayerVisual _pVisual;
    [HideInInspector] 
    public PlayerTargeting _pTargeting;
    [HideInInspector] 
    public PlayerSound _pSound;
    [HideInInspector] 
    public StatusEntity _statusEntity;
    [HideInInspector] 
    public ChatBehaviour _cB;

    /// <summary>
    /// Turned on by Update only while this player is DEAD and not loading.
    /// </summary>
    public GameObject _interactColliderObject = null;

    /// <summary>
    /// Used by Cmd_Respawn to teleport the player on all clients.
    /// </summary>
    NetworkTransformUnreliable _netTransform;
    /// <summary>
    /// While loading, each object's active state is set to isLocalPlayer, so remote copies switch
    /// them off.
    /// </summary>
    [SerializeField] GameObject[] _NonLocalPlayerDisableObjects;

    [Header("Debug")]
    [SerializeField, Scene] string _debugMapTeleport;
    [SerializeField] ZoneDifficulty _debugDifficulty = ZoneDifficulty.EASY;

    [Header("Player General Params")]
    [SyncVar] public string _nickname = "null";
    [SyncVar] public int _latency = 0;
    [SyncVar] public bool _isHostPlayer = false;
    [SyncVar(hook = nameof(OnPlayerAfkChange))] public bool _isAfk = false;
    [SyncVar] public string _steamID = string.Empty;
    /// <summary>
    /// Timers in seconds, advanced by Time.deltaTime in Update and the two condition handlers.
    /// </summary>
    float _steamIDCheckBuffer = 0;
    float _afkBufferTimer = 0;
    float _highLatencyCheckBuffer = 0;
    float _noLatencyCheckBuffer = 0;

    [Space(7.25f)]
    [SyncVar(hook = nameof(OnGameConditionChange))] public GameCondition _currentGameCondition = GameCondition.LOADING_GAME;
    [SyncVar(hook = nameof(OnPlayerConditionChange))] public PlayerCondition _currentPlayerCondition = PlayerCondition.CONNECTING;
    /// <summary>
    /// Local only; not synchronized.
    /// </summary>
    public PlayerAction _currentPlayerAction = PlayerAction.IDLE;

    [Header("Player Party Params")]
    [SyncVar] public PartyObjectBehavior _partyObject = null;
    [SyncVar] public Player _invitedByPlayer = null;
    [SyncVar] public PartyInviteStatus _partyInviteStatus = PartyInviteStatus.NULL;

    [SerializeField] SpriteRenderer _partyIndicatorIcon = null;

    /// <summary>
    /// Server-side link from the inviter to the player it invited; cleared when Pend_PartyInvite or
    /// Cancel_PendingPartyInvite resolves the invite.
    /// </summary>
    Player _cachedInvitedPlayer = null;
    /// <summary>
    /// Seconds this player has spent INVITED; at 20.45 the server marks the invite DECLINED.
    /// </summary>
    float _partyDeclineBuffer = 0f;

    [Header("Player Map Instancing")]
    [SyncVar] public string _mapName = string.Empty;
    /// <summary>
    /// The hook shows the map title on the owning client only.
    /// </summary>
    [SyncVar(hook = nameof(OnPlayerMapInstanceChange))] public MapInstance _playerMapInstance = null;
    [SyncVar] public ZoneType _playerZoneType = ZoneType.Safe;

    [SerializeField] Transform _minimapIcon = null;

    public int _lastPatternIndex = -1;

    [Space(7.25f)]
    public List<string> _waypointAttunements = new List<string>();

    [Header("Recall Data")]
    [SyncVar] public string _recalledSpawnPointTag = string.Empty;
    [Scene] public string _recalledMapInstance = string.Empty;
    public string _recalledMapInstanceName = string.Empty;
    public string _cachedSpawnPointTag = string.Empty;

    [Header("Local Conditions")]
    public bool _bufferingStatus = false;
    public bool _inUI = false;
    public bool _inChat = false;

    [Header("Hurt / Iframe Buffering")]
    [SyncVar(hook = nameof(OnPlayerHurt))] public bool _isHurt = false;
    [SyncVar(hook = nameof(OnPlayerIFrame))] public bool _inIFrame = false;
    public bool _isHidden = false;
    /// <summary>
    /// Seconds left, counted down on the server and clamped at 0; set by other code.
    /// </summary>
    public float _currentHurtBuffer = 0;
    /// <summary>
    /// Set to 1 on respawn and counted down with the other buffers.
    /// </summary>
    public float _spawnBuffer = 0;
    float _currentIFrameBuffer = 0;

    /// <summary>
    /// The chat notice goes only to the owning client outside solo mode. The sit pose on animation
    /// layer 11 plays on every copy, but only while the player is ACTIVE.
    /// </summary>
    void OnPlayerAfkChange(bool _oldBool, bool _newBool) {
        if (base.isLocalPlayer && !AtlyssNetworkManager._current._soloMode) {
            if (_newBool){
                _cB.Init_GameLogicMessage("You are now AFK.");
            }
            else {
                _cB.Init_GameLogicMessage("You are no longer AFK.");
            }
        }

        if (_currentPlayerCondition != PlayerCondition.ACTIVE) return;
        if (_newBool) {
            _pVisual.Local_CrossFadeAnim("sit_Init", 0f, 11);
        }
        else {
            _pVisual.Local_CrossFadeAnim("Empty", 0.06f, 11);
        }
    }

    /// <summary>
    /// The owner gets a 0.85 air-attack lock. If a race model exists, the model is tinted red with
    /// shader refresh off and hurt eyes while hurt; on recovery, refresh is turned back on and the
    /// eye condition is set again with 2.25.
    /// </summary>
    void OnPlayerHurt(bool _oldBool, bool _newBool) {
        if (base.isLocalPlayer && base.isOwned) {
            _pCombat._airAttackLock = 0.85f;
        }

        if (_pVisual._playerRaceModel){
            if (_newBool) {
                _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
                _pVisual._raceModelRenderMod._RefreshShader = false;
                _pVisual._hurtCloudEffect.Play();
                _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 0);
            }
            else {
                _pVisual._raceModelRenderMod.Enable_RefreshShader();
                _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 2.25f);
            }
        }

        // Only a non-host local player loses cast progress. The current skill must not be recall,
        // must use Standard control, and must have a cast time above 0.12 at its current rank;
        // then 0.5 is subtracted from _castTimer, so a timer at 0.7 becomes 0.2.
        if (_newBool && !_isHostPlayer && base.isLocalPlayer) {
            if (_currentPlayerAction == PlayerAction.CASTING) {
                if (_pCasting._currentCastSkill) {
                    if (_pCasting._currentCastSkill != _pCasting._recallSkill && _pCasting._currentCastSkill._skillRanks[_pCasting._currentCastRank]._castTime > 0.12f && _pCasting._currentCastSkill._skillControlType == SkillControlType.Standard) {
                        _pCasting._castTimer -= 0.5f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the switch to true is handled: a white shine at strength 1, then shader refresh is
    /// turned back on.
    /// </summary>
    void OnPlayerIFrame(bool _oldBool, bool _newBool) {
        if (_newBool) {
            if (!_pVisual._playerRaceModel) return;

            _pVisual._raceModelRenderMod.Shine_Shader(Color.white, 1f);
            _pVisual._raceModelRenderMod.Enable_RefreshShader();
        }
    }

    /// <summary>
    /// Loading UI, camera, movement and PvP flagging react only for the local player. Every copy
    /// hides its model and plays the teleport effect when entering LOADING_GAME.
    /// </summary>
    void OnGameConditionChange(GameCondition _oldCondition, GameCondition _newCondition) {
        if (base.isLocalPlayer) {
            switch (_newCondition) {
                case GameCondition.LOADING_GAME:
                    LoadSceneManager._current.Init_LoadScreen();
                    break;
                case GameCondition.IN_GAME:
                    SettingsManager._current.Set_TextureFilterToggle();

                    LoadSceneManager._current.Disable_LoadScreen();

                    CameraFunction._current._unlockedCamera = false;

                    _pMove.Set_MovementAction(MovementAction.IDLE);

                    // Auto PvP flagging needs the setting on, a zone other than Safe or Arena, and
                    // multiplayer.
                    if (SettingsManager._current._networkFlagPvPOnMapEnter.isOn) {
                        if (_playerZoneType != ZoneType.Safe && _playerZoneType != ZoneType.Arena && !AtlyssNetworkManager._current._soloMode) {
                            _pPvp.Cmd_FlagPvp(true);
                        }
                    }

                    if (base.isLocalPlayer){
                        _pCasting.Init_QuerySkillStructs();
                    }

                    break;
            }
        }

        if (_newCondition == GameCondition.LOADING_GAME) {
            _pVisual.RenderPlayerModel(false);
            _pVisual._teleportEffect.Play();
        }
    }

    /// <summary>
    /// ACTIVE clears animation layer 8, where Player_OnDeath plays PreDeath. DEAD plays general
    /// sound 24 at 0.65 volume before the death animation.
    /// </summary>
    void OnPlayerConditionChange(PlayerCondition _oldCondition, PlayerCondition _newCondition) {
        switch (_newCondition) {
            case PlayerCondition.ACTIVE:
                _pVisual.Local_CrossFadeAnim("Empty", 0f, 8);
                if (base.isLocalPlayer) {
                    InGameUI._current.Close_EscapeMenu();
                    CameraFunction._current._unlockedCamera = false;
                }
                break;
            case PlayerCondition.DEAD:
                _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[24], 0.65f);
                Player_OnDeath();
                break;
        }
    }

    /// <summary>
    /// The map title appears only for the owning local player and only when moved into a real
    /// (non-null) instance.
    /// </summary>
    void OnPlayerMapInstanceChange(MapInstance _old, MapInstance _new) {
        if (!base.isLocalPlayer) return;

        if (!base.isOwned) return;

        if (_new == null) return;

        InGameUI._current.Init_MapTitleDisplay();
    }

    /// <summary>
    /// The minimap icon is scaled to 330 on every axis. Components are cached here so they are
    /// ready before Start, Update or any hook uses them.
    /// </summary>
    void Awake() {
        _minimapIcon.transform.localScale = Vector3.one * 330;

        _netTransform = GetComponent<NetworkTransformUnreliable>();
        _pMove = GetComponent<PlayerMove>();
        _pStats = GetComponent<PlayerStats>();
        _pCombat = GetComponent<PlayerCombat>();
        _pCasting = GetComponent<PlayerCasting>();
        _pInventory = GetComponent<PlayerInventory>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pPvp = GetComponent<PlayerPvp>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _statusEntity = GetComponent<StatusEntity>();
        _cB = GetComponent<ChatBehaviour>();
    }

    /// <summary>
    /// Latency is sampled every 6 seconds, starting immediately, except in solo mode.
    /// </summary>
    void Start() {
        if (!AtlyssNetworkManager._current._soloMode)
            InvokeRepeating(nameof(Cache_Latency), 0f, 6f);
    }

    /// <summary>
    /// Runs on the server. It stores the reported ID, then disconnects this sender if the ID is on
    /// the ban list or if another Player already carries the same Steam ID. It does nothing in solo
    /// mode or without Steamworks.
    /// </summary>
    [Command]
    void Cmd_SetSteamID(string _id) {
        if (AtlyssNetworkManager._current._soloMode)
            return;

        if (!AtlyssNetworkManager._current._steamworksMode)
            return;

        Network_steamID = _id;

        Player[] _players = FindObjectsOfType<Player>();
        for (int i = 0; i < _players.Length; i++) {
            if (_players[i] == null)
                continue;

            for (int j = 0; j < AtlyssNetworkManager._current._bannedClientList.Count; j++) {
                if (AtlyssNetworkManager._current._bannedClientList[j]._steamID == _id) {
                    base.netIdentity.connectionToClient.Disconnect();
                }
            }

            if (_players[i] == this)
                continue;

            if (_players[i]._steamID == _steamID) {
                base.netIdentity.connectionToClient.Disconnect();
            }
        }
    }

    /// <summary>
    /// Runs on the owning client. It shows the load screen and marks this as a host player when
    /// this process is both server and client. It registers itself as _mainPlayer and, when Steam
    /// is initialized, reports the local Steam ID.
    /// </summary>
    public override void OnStartAuthority() {
        base.OnStartAuthority();

        LoadSceneManager._current.Init_LoadScreen();

        Network_isHostPlayer = base.isServer && base.isClient;

        _mainPlayer = this;

        if (AtlyssNetworkManager._current._steamworksMode && SteamManager.Initialized) {
            CSteamID _id = SteamUser.GetSteamID();
            Cmd_SetSteamID(_id.m_SteamID.ToString());
        }
    }

    void Update() {
        // This reads last frame's _bufferingStatus, because the value is recomputed just below.
        _interactColliderObject.SetActive(_currentPlayerCondition == PlayerCondition.DEAD && !_bufferingStatus);

        if (_statusEntity._generalHitBuffer > 0 && _pVisual._raceModelRenderMod) {
            _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
        }

        _bufferingStatus = _currentPlayerCondition == PlayerCondition.NULL || _currentGameCondition == GameCondition.LOADING_GAME;

        if (_bufferingStatus) {
            for (int i = 0; i < _NonLocalPlayerDisableObjects.Length; i++) {
                _NonLocalPlayerDisableObjects[i].SetActive(base.isLocalPlayer);
            }

            if (_waypointAttunements.Count <= 0) {
                if (ProfileDataManager._current._characterFile._waypointAttunementProfile != null) {
                    _waypointAttunements.AddRange(ProfileDataManager._current._characterFile._waypointAttunementProfile);
                }
            }
        }

        Handle_ClientConditions();
        Handle_ServerConditions();

        if (AtlyssNetworkManager._current._soloMode) return;
        // A non-host copy whose synced latency stays at 0 or below gathers time and destroys its
        // own GameObject locally after 4.5 seconds. The buffer never decreases, so the 4.5 seconds
        // need not be continuous.
        if (_noLatencyCheckBuffer < 4.5f && !_isHostPlayer && _latency <= 0) {
            _noLatencyCheckBuffer += Time.deltaTime;
        }
        if (_noLatencyCheckBuffer >= 4.5f) {
            Destroy(base.gameObject);
        }
    }

    /// <summary>
    /// Runs on the server; writing the synced field makes the client's measured ping visible to
    /// everyone and to the high-latency check.
    /// </summary>
    [Command]
    void Cmd_SetLatency(int _ping) => Network_latency = _ping;

    /// <summary>
    /// The host always reports 0. Other clients convert Mirror's round-trip time from seconds to
    /// rounded milliseconds, so 0.0836 becomes 84.
    /// </summary>
    [ClientCallback]
    void Cache_Latency() {
        if (!base.isLocalPlayer) return;

        if (_isHostPlayer) {
            Network_latency = 0;
            return;
        }

        if (AtlyssNetworkManager._current._soloMode) return;
        if (!NetworkClient.active) return;

        int _ping = (int)Math.Round(NetworkTime.rtt * 1000);
        Cmd_SetLatency(_ping);
    }

    /// <summary>
    /// Setting the flag fires OnPlayerAfkChange; the server console message is skipped in solo
    /// mode.
    /// </summary>
    [Command] void Cmd_InitAfkCondition(bool _isTrue) {
        Network_isAfk = _isTrue;
        if (AtlyssNetworkManager._current._soloMode) return;

        if (_isTrue) {
            HostConsole._current.Init_ServerMessage(_nickname + " is AFK.");
        }
        else {
            HostConsole._current.Init_ServerMessage(_nickname + " is no longer AFK.");
        }
    }

    /// <summary>
    /// Invoked every 2.3 seconds while health is low (see Handle_ClientConditions). It flashes the
    /// model red and plays the pulse sound only if the audio source is enabled; it is skipped while
    /// loading.
    /// </summary>
    [ClientCallback] void FlashPlayerLowHealth() {
        if (!_pVisual._raceModelRenderMod) return;
        if (_bufferingStatus) return;

        _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
        _pVisual._raceModelRenderMod.Enable_RefreshShader();
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 1.25f);

        if (_pSound._aSrcGeneral.enabled) {
            _pSound._aSrcGeneral.PlayOneShot(_pSound._lowHealthPulseSfx, 0.75f);
        }
    }

    /// <summary>
    /// Combat is interrupted only on the server. Every copy resets the base layer to Idle and plays
    /// PreDeath on layer 8.
    /// </summary>
    public void Player_OnDeath() {
        if (base.isServer) {
            _pCombat.Server_InterruptCombat(true);
        }

        _pVisual.Local_CrossFadeAnim("Idle", 0f, 0);
        _pVisual.Local_CrossFadeAnim("PreDeath", 0f, 8);
    }

    /// <summary>
    /// Runs each frame on clients, with a second check that the client is active.
    /// </summary>
    [ClientCallback]
    void Handle_ClientConditions() {
        if (!NetworkClient.active) return;

        if (base.isClientOnly) {
            base.name = "_player(" + _nickname + ")";
        }

        SpriteRenderer _mmSpriteRenderer = _minimapIcon.GetComponent<SpriteRenderer>();
        // The icon is shown only in dungeons and only if the hide-dungeon-minimap setting is off.
        // It is grey by default, cyan for members of the main player's party, and white for the
        // main player, which overrides cyan.
        bool _minimapIcon_ActiveStatus = _playerZoneType == ZoneType.Dungeon && !SettingsManager._current._hideDungeonMinimap.isOn;
        _minimapIcon.gameObject.SetActive(_minimapIcon_ActiveStatus);

        if (_minimapIcon_ActiveStatus) {
            if (Network_partyObject && _mainPlayer && _mainPlayer.Network_partyObject == Network_partyObject) {
                _mmSpriteRenderer.color = Color.cyan;
            }
            else {
                _mmSpriteRenderer.color = Color.grey;
            }
            if (_mainPlayer == this) {
                _mmSpriteRenderer.color = Color.white;
            }
        }

        if (base.isLocalPlayer) {
            // && binds tighter than ||, so an unlocked camera counts as UI only when no entity is
            // targeted.
            _inUI = (TabMenu._current._isOpen || HostConsole._current._isOpen || CameraFunction._current._unlockedCamera && !_pTargeting._isTargetingEntity) || DialogManager._current._currentDialogTrigger != null;
            _inChat = _cB._focusedInChat || HostConsole._current._focusedInInput;

            // With no key held, the timer climbs and stops at 126. The first frame it lands
            // between 125 and 126, it jumps to 126 and sends AFK once. Any key resets it to 0 and,
            // if the timer had reached 126 or the player is AFK with time accrued, sends not-AFK.
            if (!AtlyssNetworkManager._current._soloMode) {
                if (Input.anyKey) {
                    if (_afkBufferTimer >= 126 || _isAfk && _afkBufferTimer > 0) {
                        Cmd_InitAfkCondition(false);
                    }
                    _afkBufferTimer = 0;
                }
                else {
                    if (_afkBufferTimer < 126)
                        _afkBufferTimer += Time.deltaTime;
                }
                if (_afkBufferTimer >= 125 && _afkBufferTimer < 126) {
                    _afkBufferTimer = 126;
                    Cmd_InitAfkCondition(true);
                }
            }
        }

        if (!_bufferingStatus) {
            // The threshold truncates: max health 150 gives 45 and 101 gives 30. The IsInvoking
            // guard starts the repeating flash and the one-off warning sound only once per
            // low-health spell.
            if (_statusEntity._currentHealth <= (int)(_pStats._statStruct._maxHealth * 0.3f) && _currentPlayerCondition == PlayerCondition.ACTIVE) {
                if (!IsInvoking(nameof(FlashPlayerLowHealth))) {
                    InvokeRepeating(nameof(FlashPlayerLowHealth), 0f, 2.3f);
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._lowHealthWarning, 0.75f);
                }
            } else {
                CancelInvoke(nameof(FlashPlayerLowHealth));
            }
        }

        Handle_PartyInviteStatus();
        Handle_PartyIndicatorDisplay();
    }

    /// <summary>
    /// Runs each frame on the server for every player object, including remote clients' players.
    /// </summary>
    [ServerCallback]
    void Handle_ServerConditions() {
        if (!NetworkServer.active) return;

        // Once the owning connection is gone, the server destroys this player's object and stops
        // the pass.
        if (base.netIdentity.connectionToClient == null) {
            NetworkServer.Destroy(base.gameObject);
            Network_isHostPlayer = false;
            return;
        }

        // Names the object for the server, e.g. "[connID: 3] _player(Name)".
        base.name = string.Format("[connID: {0}] _player({1})", base.connectionToClient.connectionId, _nickname);

        if (Network_playerMapInstance) {
            Network_mapName = Network_playerMapInstance._mapName;
        }

        // The flags are taken from the buffers before they are decremented, so a buffer set this
        // frame shows as true now. Each change fires the matching hook on clients.
        Network_inIFrame = _currentIFrameBuffer > 0;
        Network_isHurt = _currentHurtBuffer > 0;
        _isHidden = _pVisual._forceHidden;

        // Each buffer counts down by frame time, and once it is no longer positive it is reset to
        // exactly 0.
        if (_currentIFrameBuffer > 0) {
            _currentIFrameBuffer -= Time.deltaTime;
        }
        else {
            _currentIFrameBuffer = 0;
        }
        if (_spawnBuffer > 0) {
            _spawnBuffer -= Time.deltaTime;
        }
        else {
            _spawnBuffer = 0f;
        }
        if (_currentHurtBuffer > 0) {
            _currentHurtBuffer -= Time.deltaTime;
        }
        else {
            _currentHurtBuffer = 0;
        }

        if (_steamIDCheckBuffer < 3.5f)
            _steamIDCheckBuffer += Time.deltaTime;

        if (AtlyssNetworkManager._current._steamworksMode && SteamManager.Initialized) {
            if (_steamIDCheckBuffer >= 6.5f && _steamID == string.Empty) {
                base.connectionToClient.Disconnect();
                return;
            }
        }

        if (AtlyssNetworkManager._current._soloMode) return;
        // The inviter's object resolves its pending invite every server frame.
        if (_partyInviteStatus == PartyInviteStatus.INVITING) {
            Pend_PartyInvite();
        }
        // The invited player's object times the invite out. After 20.45 seconds INVITED it becomes
        // DECLINED, which the inviter's Pend_PartyInvite then handles. Any other status resets the
        // timer.
        if (_partyInviteStatus == PartyInviteStatus.INVITED) {
            if (_partyDeclineBuffer < 20.45f) {
                _partyDeclineBuffer += Time.deltaTime;
            }
            else {
                Network_partyInviteStatus = PartyInviteStatus.DECLINED;
                _partyDeclineBuffer = 0;
            }
        } else {
            _partyDeclineBuffer = 0;
        }

        // Time at 350 ms or more adds to the buffer, and time below it drains the buffer at the
        // same rate. For example, 20 s high, 5 s low, then 10.15 s high reaches 25.15 and
        // disconnects the client.
        if (_latency >= 350) {
            _highLatencyCheckBuffer += Time.deltaTime;
        }
        else {
            if (_highLatencyCheckBuffer > 0) {
                _highLatencyCheckBuffer -= Time.deltaTime;
            }
        }
        if (_latency >= 350 && _highLatencyCheckBuffer >= 25.15f) {
            base.netIdentity.connectionToClient.Disconnect();
        }
    }

    /// <summary>
    /// Sends this player to _debugMapTeleport at spawn tag "startPoint" with _debugDifficulty.
    /// </summary>
    [ServerCallback]
    public void Debug_MapTransition() {
        if (!NetworkServer.active) return;

        Cmd_SceneTransport(_debugMapTeleport, "startPoint", _debugDifficulty);
    }

    /// <summary>
    /// Sets the synced flag right away, so the i-frame hook fires this frame instead of waiting for
    /// Handle_ServerConditions.
    /// </summary>
    [ServerCallback]
    public void Set_IFrame(float _time) {
        if (!NetworkServer.active) return;

        _currentIFrameBuffer = _time;
        Network_inIFrame = true;
    }

    /// <summary>
    /// Runs on the owning client and delays the reset by 0.05 seconds.
    /// </summary>
    [TargetRpc]
    public void Target_ResetCameraPositioning() {
        Invoke(nameof(Init_CameraResetParams), 0.05f);
    }

    /// <summary>
    /// Resets the camera, clears the attack and jump forces and turns the character controller back
    /// on.
    /// </summary>
    void Init_CameraResetParams() {
        CameraFunction._current.CameraReset();
        _pMove._attackForce = 0;
        _pMove._jumpForwardForce = 0;
        _pMove._ctrlJumpForce = 0;
        _pMove._playerController.enabled = true;
    }

    /// <summary>
    /// Accepted only for a player who is not ACTIVE and has no health left. Each zone type picks a
    /// different respawn target, then the player gets a 1 second spawn buffer, full replenishment,
    /// a teleport effect and a camera reset.
    /// </summary>
    [Command] public void Cmd_Respawn() {
        if (_currentPlayerCondition == PlayerCondition.ACTIVE)
            return;

        if (_statusEntity._currentHealth > 0)
            return;

        MapInstancingManager _mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        switch (_playerZoneType) {
            case ZoneType.Safe:
                // Safe zones use the instance's first spawn point.
                _netTransform.RpcTeleport(Network_playerMapInstance._instanceSpawnPoints[0].transform.position);
                break;
            case ZoneType.Field:
                // Field zones send the player to the hub map's respawn tag at NORMAL difficulty,
                // through the same path as a scene change.
                Server_SceneTransport(_mapInstanceManager._hubMap, _mapInstanceManager._hubRespawnPointTag, ZoneDifficulty.NORMAL);
                break;
            case ZoneType.Dungeon:
                // Dungeons use the active pattern's respawn point, including its rotation.
                _netTransform.RpcTeleport(Network_playerMapInstance._patternInstance._setInstancePattern._setRespawnPoint.transform.position, Network_playerMapInstance._patternInstance._setInstancePattern._setRespawnPoint.transform.rotation);
                break;
            case ZoneType.Arena:
                // The integer Random.Range excludes its upper bound, so with 3 spawn points the
                // index is 0, 1 or 2.
                _netTransform.RpcTeleport(Network_playerMapInstance._instanceSpawnPoints[UnityEngine.Random.Range(0, Network_playerMapInstance._instanceSpawnPoints.Count)].transform.position);
                break;
        }

        _spawnBuffer = 1f;

        _statusEntity.Replenish_All();
        _pVisual.Rpc_PlayTeleportEffect();
        Target_ResetCameraPositioning();
    }

    /// <summary>
    /// Only works when both the recalled instance and the spawn tag are set; always uses NORMAL
    /// difficulty.
    /// </summary>
    [Command] public void Cmd_ReturnToRecalledInstance() {
        if (_recalledMapInstance == string.Empty)
            return;

        if (_recalledSpawnPointTag == string.Empty)
            return;

        Server_SceneTransport(_recalledMapInstance, _recalledSpawnPointTag, ZoneDifficulty.NORMAL);
    }

    /// <summary>
    /// Client entry point; the server work is done in Server_SceneTransport.
    /// </summary>
    [Command] 
    public void Cmd_SceneTransport(string _subScene, string _spawnTag, ZoneDifficulty _difficultyValue) {
        Server_SceneTransport(_subScene, _spawnTag, _difficultyValue);
    }

    /// <summary>
    /// Before the move, the weapon is put away and the player gets 2.5 seconds of i-frames. The map
    /// instancing manager is given the connection, the current scene path as the origin, and the
    /// target scene, spawn tag and difficulty.
    /// </summary>
    [ServerCallback]
    public void Server_SceneTransport(string _subScene, string _spawnTag, ZoneDifficulty _difficultyValue) {
        if (!NetworkServer.active) return;

        _pCombat.Network_currentSheathCondition = WeaponSheatheCondition.PUT_AWAY;

        Set_IFrame(2.5f);

        MapInstancingManager _mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;

        _mapInstanceManager.Init_SendPeer_ToScene(
            base.netIdentity.connectionToClient,
            gameObject.scene.path,
            _subScene,
            _spawnTag,
            _difficultyValue
        );
    }

    /// <summary>
    /// The target must exist, be partyless and have NULL invite status. Party leadership and size
    /// are checked only on acceptance, in Pend_PartyInvite.
    /// </summary>
    [Command] public void Cmd_InviteToParty(Player _targetPlayer){
        if (!_targetPlayer) {
            _cB.Target_RecieveMessage("Player not found.");
            return;
        }
        if (_targetPlayer.Network_partyObject) {
            _cB.Target_RecieveMessage($"{_targetPlayer._nickname} is already in a party.");
            return;
        }
        if (_targetPlayer._partyInviteStatus != PartyInviteStatus.NULL) {
            _cB.Target_RecieveMessage($"{_targetPlayer._nickname} is currently busy.");
            return;
        }

        Network_partyInviteStatus = PartyInviteStatus.INVITING;
        _targetPlayer.Network_partyInviteStatus = PartyInviteStatus.INVITED;

        _cB.Target_RecieveMessage($"Inviting {_targetPlayer._nickname}...");

        // Kept on the server so Pend_PartyInvite can follow the target's answer; the target also
        // records who invited it for its UI prompt.
        _cachedInvitedPlayer = _targetPlayer;
        _cachedInvitedPlayer.Network_invitedByPlayer = this;
    }

    /// <summary>
    /// Clears only this player's own party reference.
    /// </summary>
    [Command] public void Cmd_LeaveParty() => Network_partyObject = null;
    /// <summary>
    /// The owning client sets its own invite status; Pend_PartyInvite reacts when the invited
    /// player's status is ACCEPTED or DECLINED.
    /// </summary>
    [Command] public void Cmd_SetPartyInviteCondition(PartyInviteStatus _status) => Network_partyInviteStatus = _status;

    /// <summary>
    /// The icon is hidden when this player is in a different scene from the main player or in solo
    /// mode. Otherwise it shows only for other players in the main player's party once loading is
    /// over, and is moved to the UI layer.
    /// </summary>
    [ClientCallback] void Handle_PartyIndicatorDisplay() {
        if (!NetworkClient.active) return;
        if (_mainPlayer && gameObject.scene != _mainPlayer.gameObject.scene) {
            _partyIndicatorIcon.enabled = false;
            return;
        }
        if (AtlyssNetworkManager._current._soloMode) {
            _partyIndicatorIcon.enabled = false;
            return;
        }

        _partyIndicatorIcon.enabled = Network_partyObject && _mainPlayer.Network_partyObject == Network_partyObject && !_bufferingStatus && !base.isLocalPlayer;
        _partyIndicatorIcon.gameObject.layer = LayerMask.NameToLayer("UI");
    }

    /// <summary>
    /// Only the local player's copy drives the shared invite UI. The prompt is enabled while
    /// INVITED, and its text names the inviter once that reference has synced.
    /// </summary>
    [ClientCallback]
    void Handle_PartyInviteStatus() {
        if (!NetworkClient.active) return;
        if (AtlyssNetworkManager._current._soloMode) return;
        if (!base.isLocalPlayer) return;

        PartyUIManager._current._partyInviteElement.isEnabled = _partyInviteStatus == PartyInviteStatus.INVITED;
        if (_partyInviteStatus == PartyInviteStatus.INVITED && Network_invitedByPlayer) {
            PartyUIManager._current._invitedByPrompt.text = Network_invitedByPlayer._nickname + " invited you to a party.";
        }
    }

    /// <summary>
    /// Called every server frame while this player is INVITING. It ends the invite if the target is
    /// gone, resets both sides on decline, and adds the target to the party on acceptance. Any
    /// other status leaves the invite pending.
    /// </summary>
    [ServerCallback] public void Pend_PartyInvite() {
        if (!NetworkServer.active) return;

        // The target may have been destroyed; the inviter is told and reset to NULL.
        if (_cachedInvitedPlayer == null) {
            _cB.Target_RecieveMessage("Lost connection with invited player.");
            Network_partyInviteStatus = PartyInviteStatus.NULL;
            _cachedInvitedPlayer = null;
            return;
        }

        if (_partyInviteStatus != PartyInviteStatus.INVITING)
            return;

        if (!_cachedInvitedPlayer)
            return;

        if (_cachedInvitedPlayer._partyInviteStatus == PartyInviteStatus.DECLINED) {
            _cB.Target_RecieveMessage($"{_cachedInvitedPlayer._nickname} declined your invite.");
            _cachedInvitedPlayer.Network_partyInviteStatus = PartyInviteStatus.NULL;
            _cachedInvitedPlayer.Network_invitedByPlayer = null;
            Network_partyInviteStatus = PartyInviteStatus.NULL;
            return;
        }

        if (_cachedInvitedPlayer._partyInviteStatus == PartyInviteStatus.ACCEPTED) {
            // With no party yet, a new party object is spawned with this player as leader and
            // first member.
            if (!Network_partyObject) { // if there is no party, then create one
                GameObject _partyObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._partyObject);
                PartyObjectBehavior _cachedParty = _partyObject.GetComponent<PartyObjectBehavior>();

                NetworkServer.Spawn(_partyObject);

                _cachedParty._syncPartyPeers.Add(this);
                _cachedParty.Network_partyLeaderPlayer = this;

                Network_partyObject = _cachedParty;
            } else if (Network_partyObject.Network_partyLeaderPlayer != this) { // if the party exists but were not the leader then cancel the invite
                Cancel_PendingPartyInvite("Only the party leader can invite players.");
                return;
            }

            // The member count is checked before adding, so with a limit of 4 and 4 members the
            // invite is cancelled.
            if (Network_partyObject._syncPartyPeers.Count >= Network_partyObject._maxPartyLimit) { // dont allow party over the limit
                Cancel_PendingPartyInvite("Your party is full.");
                return;
            }

            // The target joins the party and both statuses return to NULL, which ends the invite.
            _cachedInvitedPlayer.Network_partyObject = Network_partyObject;
            Network_partyObject._syncPartyPeers.Add(_cachedInvitedPlayer);

            Network_partyInviteStatus = PartyInviteStatus.NULL;
            _cachedInvitedPlayer.Network_partyInviteStatus = PartyInviteStatus.NULL;
            _cachedInvitedPlayer = null;
        }
    }

    /// <summary>
    /// Tells the inviter why the invite failed, resets both players' statuses, clears the target's
    /// inviter link and forgets the target.
    /// </summary>
    void Cancel_PendingPartyInvite(string _message) {
        _cB.Target_RecieveMessage(_message);
        _cachedInvitedPlayer.Network_partyInviteStatus = PartyInviteStatus.NULL;
        _cachedInvitedPlayer.Network_invitedByPlayer = null;
        Network_partyInviteStatus = PartyInviteStatus.NULL;
        _cachedInvitedPlayer = null;
    }

    #region Weaver
    /// <summary>
    /// Each property wraps one synced field with its own power-of-two dirty bit, 1 through 32768
    /// for the 16 fields, plus the hook to run. Server code writes through these properties so that
    /// changes are sent to clients.
    /// </summary>
    public string Network_nickname { get => _nickname; set => GeneratedSyncVarSetter(value, ref _nickname, 1UL, null); }
    public int Network_latency { get => _latency; set => GeneratedSyncVarSetter(value, ref _latency, 2UL, null); }
    public bool Network_isHostPlayer { get => _isHostPlayer; set => GeneratedSyncVarSetter(value, ref _isHostPlayer, 4UL, null); }
    public bool Network_isAfk { get => _isAfk; set => GeneratedSyncVarSetter(value, ref _isAfk, 8UL, OnPlayerAfkChange); }
    public string Network_steamID { get => _steamID; set => GeneratedSyncVarSetter(value, ref _steamID, 16UL, null); }
    public GameCondition Network_currentGameCondition { get => _currentGameCondition; set => GeneratedSyncVarSetter(value, ref _currentGameCondition, 32UL, OnGameConditionChange); }
    public PlayerCondition Network_currentPlayerCondition { get => _currentPlayerCondition; set => GeneratedSyncVarSetter(value, ref _currentPlayerCondition, 64UL, OnPlayerConditionChange); }
    /// <summary>
    /// Fields of a NetworkBehaviour type keep a network-id record beside them, so the getter can
    /// resolve the reference on clients.
    /// </summary>
    protected NetworkBehaviourSyncVar ____partyObjectNetId;
    public PartyObjectBehavior Network_partyObject { get => GetSyncVarNetworkBehaviour(____partyObjectNetId, ref _partyObject); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _partyObject, 128UL, null, ref ____partyObjectNetId); }
    protected NetworkBehaviourSyncVar ____invitedByPlayerNetId;
    public Player Network_invitedByPlayer { get => GetSyncVarNetworkBehaviour(____invitedByPlayerNetId, ref _invitedByPlayer); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _invitedByPlayer, 256UL, null, ref ____invitedByPlayerNetId); }
    public PartyInviteStatus Network_partyInviteStatus { get => _partyInviteStatus; set => GeneratedSyncVarSetter(value, ref _partyInviteStatus, 512UL, null); }
    public string Network_mapName { get => _mapName; set => GeneratedSyncVarSetter(value, ref _mapName, 1024UL, null); }
    protected NetworkBehaviourSyncVar ____playerMapInstanceNetId;
    public MapInstance Network_playerMapInstance { get => GetSyncVarNetworkBehaviour(____playerMapInstanceNetId, ref _playerMapInstance); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _playerMapInstance, 2048UL, OnPlayerMapInstanceChange, ref ____playerMapInstanceNetId); }
    public ZoneType Network_playerZoneType { get => _playerZoneType; set => GeneratedSyncVarSetter(value, ref _playerZoneType, 4096UL, null); }
    public string Network_recalledSpawnPointTag { get => _recalledSpawnPointTag; set => GeneratedSyncVarSetter(value, ref _recalledSpawnPointTag, 8192UL, null); }
    public bool Network_isHurt { get => _isHurt; set => GeneratedSyncVarSetter(value, ref _isHurt, 16384UL, OnPlayerHurt); }
    public bool Network_inIFrame { get => _inIFrame; set => GeneratedSyncVarSetter(value, ref _inIFrame, 32768UL, OnPlayerIFrame); }
    #endregion
}
