using UnityEngine;
using Mirror;

public class PlayerPvp : NetworkBehaviour
{
    #region -- VERSUS TOGGLING --

        [Header("PvP / PvE Flagging")]
        [SyncVar(hook = nameof(OnVersusConditionChange))] public VersusCondition _currentVersusCondition = VersusCondition.PVE;
        [SerializeField] private SpriteRenderer _pvpIcon = null;
        [SerializeField] private float _maxPvpToggleBuffer = 1.5f;
        private float _pvpToggleBuffer = 0;

        /// <summary>
        /// Messages the client when they are flagged or unflagged for PvP.
        /// </summary>
        private void OnVersusConditionChange(VersusCondition _oldCondition, VersusCondition _newCondition) 
        {
            switch(_newCondition) 
            {
                case VersusCondition.PVE:
                    _cB.Init_GameLogicMessage("Unflagged for PvP.");
                    if(Player._mainPlayer && !Player._mainPlayer._bufferingStatus) 
                    {
                        _pSound._aSrcGeneral.PlayOneShot(_pSound._pvpOffSound, 0.35f);
                    }
                break;

                case VersusCondition.PVP:
                    _cB.Init_GameLogicMessage("Flagged for PvP.");
                    if(Player._mainPlayer && !Player._mainPlayer._bufferingStatus) 
                    {
                        _pSound._aSrcGeneral.PlayOneShot(_pSound._pvpFlagSound, 0.35f);
                    }
                break;
            }
        }

        #region -- ARENA CONDITIONS --

            [Header("Arena Flagging Conditions")]
            [SerializeField] private int _arena_setAutoFlagTimer = 20;
            [SyncVar] public int _arena_autoFlagTimer = 0;
            [Space]
            [SerializeField] private float _arena_setAutoFlagBuffer = 1.25f;
            private float _arena_autoFlagBuffer = 0;

        #endregion

    #endregion

    #region -- BEHAVIOUR HANDLING --

        private Player _player;
        private PlayerSound _pSound;
        private ChatBehaviour _cB;

        private void Awake() 
        {
            _player = GetComponent<Player>();
            _pSound = GetComponent<PlayerSound>();
            _cB = GetComponent<ChatBehaviour>();
        }

        private void Update() 
        {
            Handle_LocalPvPControl();
            Server_HandleConditions();
        }

        #endregion

    #region -- PVP CONDITIONS CHECKS --

        /// <summary>
        /// Handles the conditions we impose on the player based on their zone.
        /// </summary>
        [ServerCallback]
        private void Server_HandleConditions() 
        {
            //Check if we're a dead player, or in a safe zone.
            //In either case, we are not able to continue flag timers.
            //Likewise, if we ARE in these conditions, we want to reset the counters
            if(_player._currentPlayerCondition == PlayerCondition.DEAD || _player._playerZoneType == ZoneType.Safe) 
            {
                Network_arena_autoFlagTimer = _arena_setAutoFlagTimer;
                _arena_autoFlagBuffer = _arena_setAutoFlagBuffer;

                Network_currentVersusCondition = VersusCondition.PVE;
            }

            //Begin running buffering controls.
            if (_player._bufferingStatus) return; 

            //Ensure we are a living player and that we are in an arena zone.
            if(_player._currentPlayerCondition != PlayerCondition.DEAD && _player._playerZoneType == ZoneType.Arena) 
            {
                if(_arena_autoFlagTimer > 0) 
                {
                    if(_arena_autoFlagBuffer > 0) 
                    {
                        _arena_autoFlagBuffer -= Time.deltaTime;
                    }
                    else 
                    {
                        Network_arena_autoFlagTimer = _arena_autoFlagTimer - 1;
                        _arena_autoFlagBuffer = _arena_setAutoFlagBuffer;
                    }
    
                }
                else 
                {
                    //We should use this moment to clamp the arena value.
                    Network_arena_autoFlagTimer = 0;
                    Network_currentVersusCondition = VersusCondition.PVP;
                }
            }
        }

    #endregion

    #region -- PVP TOGGLING --

    private void Visual_UpdatePVPMarker() 
    {
        //Define the difference between a standard player doppleganger and main player.
        //A player doppleganger is distinguished by its scene assignment; if the main player does not share
        //its respective parent scene, then we know this is the doppleganger. Likewise, we can safely assume
        //multiple logos will not populate above a player's head.
        if(Player._mainPlayer && gameObject.scene != Player._mainPlayer.gameObject.scene) 
        {
            _pvpIcon.enabled = false;
        }
        else _pvpIcon.enabled = (_currentVersusCondition == VersusCondition.PVP && !_player._bufferingStatus && !isLocalPlayer);
    }

    /// <summary>
    /// Attempts to flag player for PvP based on current status.
    /// </summary>
    [Command]
    public void Cmd_FlagPvp(bool _isTrue) 
    {
        if(_player._playerZoneType == ZoneType.Arena) return;

        if(_isTrue) 
        {
            Network_currentVersusCondition = VersusCondition.PVP;
        }
        else Network_currentVersusCondition = VersusCondition.PVE;
    }

    /// <summary>
    /// Distinguishes whether we're in PvP mode, and highlights our overhead player tag accordingly.
    /// </summary>
    [ClientCallback]
    private void Handle_LocalPvPControl() 
    {
        Visual_UpdatePVPMarker();

        if(!isLocalPlayer) return;

        if(_player._inUI || _player._inChat) return;

        //Control PvP Flagging
        if(_pvpToggleBuffer > 0) 
        {
            _pvpToggleBuffer -= Time.deltaTime;
        }
        else _pvpToggleBuffer = 0;

        if(Input.GetKeyDown(InputControlManager.current._flagPvp) && _pvpToggleBuffer <= 0f) 
        {
            if(AtlyssNetworkManager._current._soloMode) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot PvP in Singleplayer Mode");
                return;
            }

            if(_player._playerZoneType == ZoneType.Safe) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot PvP Here");
                return;
            }

            if(_player._playerZoneType == ZoneType.Arena) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot toggle PvP in Arena");
                return;
            }

            switch(_currentVersusCondition)  
            {
                case VersusCondition.PVE:
                    Cmd_FlagPvp(true);
                break;

                case VersusCondition.PVP:
                    Cmd_FlagPvp(false);
                break;
            }
            _pvpToggleBuffer = _maxPvpToggleBuffer;
        }
    }

    #endregion

        #region Weaver
        public VersusCondition Network_currentVersusCondition { get => _currentVersusCondition; set => GeneratedSyncVarSetter(value, ref _currentVersusCondition, 1UL, OnVersusConditionChange); }
        public int Network_arena_autoFlagTimer { get => _arena_autoFlagTimer; set => GeneratedSyncVarSetter(value, ref _arena_autoFlagTimer, 2UL, null); }
        #endregion
}
