/*
 * Networked trigger volume whose server-side logic fires configurable UnityEvents when a player
 * (or creep) stands in its collider, when a player interacts with it, or when a counter reaches
 * its maximum. The server decides every state change through Init_EnableTrigger,
 * Init_DisableTrigger, OnTriggerStay and OnTriggerExit, and writes the synced _triggerEnabled
 * flag. Clients replay the matching event in the OnTriggerEnable hook. Shared debounce state keeps
 * the trigger from flipping repeatedly while a body stays inside: _triggerBuffer (1.25 s, counted
 * down in Update) and _timerBuffer (cleared after 2.85 s or by TriggerTimer). Optional gates are a
 * random chance, a hit counter, a dungeon key and a one-time-only mode.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class NetTrigger : NetworkBehaviour, IInteractable
{
    #region | GETTERS & SETTERS |

        //COUNTER
        public int CurrentCounter
        {
            // Clamps to 0.._maxCounter and fires the trigger on reaching the maximum; e.g. with
            // max 3, going from 2 to 3 calls Init_EnableTrigger, and with _resetCounterAtMax the
            // stored value becomes 0 again and the message may be sent once more.
            get { return _currentCounter; }
            set
            {
                if (value < 0)
                    value = 0;

                if (value > _maxCounter)
                    value = _maxCounter;

                // With _maxCounter left at 0, every assignment clamps to 0 and therefore counts as
                // reaching the maximum.
                if (value == _maxCounter)
                {
                    Init_EnableTrigger();

                    if (_resetCounterAtMax)
                    { _triggerEnabled = false; _triggerMessage._sentMsg = false; value = 0; }
                }

                _currentCounter = value;
            }
        }

    #endregion


    #region | UNITY FUNCTIONS |

    protected override void OnValidate()
    {
        // Mirrors the deactivated state onto the visual container in the editor so it can be
        // previewed without entering play mode.
        base.OnValidate();
        
        
        if (_deactiveVisualContainer) { _deactiveVisualContainer.SetActive(_deactivateTrigger); }
    }
    /// <summary>
    /// Interaction-key triggers go on the "Interactable" layer, while step-on triggers go on
    /// "Ignore Raycast" so they react only through collider overlap.
    /// </summary>
    private void Awake()
    {
        _triggerEnabled = false;


        //REQUIRE INTERACTION / NO (PLAYER STEPS)
        if (_requireInteractionKey) { gameObject.layer = LayerMask.NameToLayer("Interactable"); }
        else gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        

        //LET TRIGGERS PERFORM ONLY ON TRIGGER (OBVIOUS!)
        if (_triggerCollider)
        { _triggerCollider.isTrigger = true; }
    }

    private void Update()
    {
        // Silences the activation sound while the local player is buffering, or when that player
        // is the server and sits in a different scene from this trigger.
        bool _muteAudio = Player._mainPlayer &&
            (Player._mainPlayer._bufferingStatus || (Player._mainPlayer.isServer && Player._mainPlayer.gameObject.scene != this.gameObject.scene));


        if (_activateTriggerAsrc) { _activateTriggerAsrc.mute = _muteAudio; }
        
        
        if (_deactiveVisualContainer)
        {
            // Plays the activation sound and effect once, at the moment the trigger stops being
            // deactivated while its deactivated visuals are still showing.
            if (!_deactivateTrigger && _deactiveVisualContainer.activeInHierarchy)
            {
                _activateTriggerAsrc.Play(); _activateTriggerEffect.Play();
                _deactiveVisualContainer.SetActive(false);
            }

            _deactiveVisualContainer.SetActive(_deactivateTrigger);
        }
        

        // A one-time trigger that has already fired keeps its collider off so no further overlap
        // callbacks arrive.
        if (_triggerCollider) { _triggerCollider.enabled = !_deactivateTrigger && !_wasInteractedWith; }


        if (_triggerBuffer > 0) { _triggerBuffer -= Time.deltaTime; }
    }

    #endregion


    #region | INTERACTION MODULE |

    /// <summary>
    /// Interaction-key entry point on the server; the caller's identity is not used, so each
    /// interaction simply toggles the trigger through Init_EnableTrigger.
    /// </summary>
    [ServerCallback]
    public void Server_InteractObject(NetworkIdentity _netID)
    {
            //CONFIRMATION
            Init_EnableTrigger();
    }

    #endregion




    #region | TRIGGER SETUP |

        //TRIGGER CONDITIONS
        [Header("Trigger Runtime Conditions")]
        [SerializeField] Collider _triggerCollider = null;
        /// <summary>
        /// Probability that an enable/disable call proceeds; Init_EnableTrigger compares a 0..1
        /// random roll against it, so 0.25 lets roughly one call in four through.
        /// </summary>
        [SerializeField, Range(0.01f, 1)] float _chanceForTrigger = 1f;
        [SyncVar(hook = nameof(OnTriggerEnable))] public bool _triggerEnabled = false;
        [SyncVar] public bool _requireInteractionKey = false;
        [SerializeField] bool _oneTimeOnly = false;
        [SerializeField] bool _playerOnlyTrigger = true;
        /// <summary>
        /// Seconds left before Init_EnableTrigger or Init_DisableTrigger may act again; set to 1.25
        /// and counted down in Update.
        /// </summary>
        float _triggerBuffer = 0;


        //INTERACTOR NETID
        [Space] public NetworkIdentity _lastNetID = null;
        public bool _wasInteractedWith = false;




        //TRIGGER SURFACE
        [Header("Trigger Deactive Conditions")]
        public GameObject _deactiveVisualContainer = null;
        public AudioSource _activateTriggerAsrc = null; public ParticleSystem _activateTriggerEffect = null;
        [SyncVar] public bool _deactivateTrigger = false;




        //TRIGGER TIMER
        [Header("Trigger Timer")]
        [SerializeField, Range(0, 250)] int _resetTimer = 0;
        [SerializeField, Range(0f, 5f)] float _timeBeforeEventInvoke = 0f;
        [SerializeField] bool _resetInvokeOnExit = false;
        /// <summary>
        /// True while stay callbacks are being ignored, either for the 2.85 s debounce or while
        /// TriggerTimer runs.
        /// </summary>
        bool _timerBuffer = false;


        //TRIGGER COUNTER
        [Header("Trigger Counter")]
        [SerializeField] int _maxCounter = 0;
        [SerializeField] bool _resetCounterAtMax = false;
        int _currentCounter = 0;
    #endregion


    #region | DUNGEON KEY PROPERTIES |

        [Header("Dungeon Key Trigger")]
        public bool _requireDungeonKey = false;

    #endregion




    #region | EVENTS |

    [Header("Trigger Events")]
    [SerializeField] UnityEvent _OnTriggerEvent;
    [SerializeField] UnityEvent _OffTriggerEvent;

    void Init_OnTriggerEvent() => _OnTriggerEvent.Invoke();
    void Init_OffTriggerEvent() => _OffTriggerEvent.Invoke();

    /// <summary>
    /// Runs when the synced enabled flag changes; the host returns early because the server path
    /// has already invoked the event, so only pure clients replay it here with the same delay.
    /// </summary>
    void OnTriggerEnable(bool _oldBool, bool _newBool)
    {
            if (isServer) { return; }


            if (_newBool)
            {
                Invoke("Init_OnTriggerEvent", _timeBeforeEventInvoke);
                if (_oneTimeOnly)
                { _wasInteractedWith = true; if (_triggerCollider) { _triggerCollider.enabled = false; } }
            }
            else
            {
                if (_oneTimeOnly) { return; }
                Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
            }

            _triggerBuffer = 1.25f;
    }

    [ServerCallback]
    public void Init_EnableTrigger()
    {
            // Despite its name this toggles: a disabled trigger is enabled, an enabled one is
            // disabled unless it is one-time-only.
            if (_deactivateTrigger) { return; }
            if (_triggerBuffer > 0) { return; }

            float _randomFloat = Random.Range(0f, 1f);
            if (_randomFloat > _chanceForTrigger) { return; }


            // The message is sent on both the enable and the disable path, but only once until
            // _sentMsg is cleared.
            Init_SendTriggerMessage();


            if (!_triggerEnabled)
            {
                Invoke("Init_OnTriggerEvent", _timeBeforeEventInvoke);
                _triggerEnabled = true;


                if (_oneTimeOnly)
                { _wasInteractedWith = true; if (_triggerCollider) { _triggerCollider.enabled = false; } }
            }
            else
            {
                if (_triggerEnabled) { if (_oneTimeOnly) { return; } Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke); _triggerEnabled = false; }
                // Only the disabling path arms the 1.25 s buffer here; enabling leaves it
                // unchanged.
                _triggerBuffer = 1.25f;
            }
    }

    [ServerCallback]
    public void Init_DisableTrigger()
    {
            if (_deactivateTrigger) { return; }
            if (_triggerBuffer > 0) { return; }

            float _randomFloat = Random.Range(0f, 1f);
            if (_randomFloat > _chanceForTrigger) { return; }

            // Unlike the toggle, this always invokes the off event even when the trigger is
            // already disabled.
            Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
            _triggerEnabled = false;
            _triggerBuffer = 1.25f;
    }

    /// <summary>
    /// Deactivated triggers ignore counter increments, so they cannot be fired through the counter.
    /// </summary>
    public void Add_Counter() { if (_deactivateTrigger) { return; } CurrentCounter++; }

    #endregion




    #region | TRIGGER SERVER LOGIC |

    [ServerCallback]
    void OnTriggerStay(Collider other)
    {
            if (_deactivateTrigger) { return; }
            if (_requireInteractionKey) { return; }
            // Overlap only fires once the counter has reached its maximum, which is immediate when
            // _maxCounter is 0.
            if (_currentCounter != _maxCounter) { return; }
            if (_timerBuffer) { return; }


            // Debounces the per-frame stay callback: after one pass, further calls return for 2.85
            // s unless the reset timer below takes over.
            _timerBuffer = true;
            Invoke("Reset_TimerBuffer", 2.85f);


            #region | PLAYER ONLY TRIGGER |

                bool _hasOtherLayer;
                if (_playerOnlyTrigger)
                { _hasOtherLayer = (other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider")); }
                else _hasOtherLayer = (other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider") || other.gameObject.layer == LayerMask.NameToLayer("CreepObject"));

                if (!_hasOtherLayer) { return; }

            #endregion


            if (_oneTimeOnly && _wasInteractedWith) { return; }


            #region | DUNGEON KEY |

                // A body on a non-player layer usually has no Player parent, so it is turned away
                // here; a player without keys gets a locked-door chat message instead.
                if (_requireDungeonKey)
                {
                    Player _player = other.gameObject.GetComponentInParent<Player>();
                    ChatBehaviour _noKeyMsg = other.gameObject.GetComponentInParent<ChatBehaviour>();
                    if (_player == null) { return; }


                    if (_player._playerMapInstance._patternInstance._dungeonKeysAquired <= 0)
                    {
                        _noKeyMsg.Target_RecieveMessage("The door is locked. It requires a Dungeon Key.");
                        return;
                    }
                }

            #endregion


                // Stays never disable the trigger; turning it off is left to OnTriggerExit or
                // TriggerTimer.
                if (!_triggerEnabled)
                {
                    _lastNetID = other.gameObject.GetComponentInParent<NetworkIdentity>();
                    Invoke("Init_OnTriggerEvent", _timeBeforeEventInvoke);
                    Init_SendTriggerMessage();
                    _triggerEnabled = true;
                    _wasInteractedWith = true;
                }
                

                // Clears the debounce just before starting the countdown because TriggerTimer
                // exits early when _timerBuffer is already set; the coroutine then holds the
                // buffer itself.
                if (_resetTimer > 0) { CancelInvoke("Reset_TimerBuffer"); _timerBuffer = false; StartCoroutine(TriggerTimer(_resetTimer)); }
    }

    [ServerCallback]
    void OnTriggerExit(Collider other)
    {
            #region | PREMATURE LOGIC |
        
                if (_deactivateTrigger) { return; }
                if (_requireInteractionKey) { return; }
                if (_currentCounter != _maxCounter) { return; }
                // While a reset timer is running, leaving the volume does not turn the trigger
                // off; the timer does that instead.
                if (_timerBuffer && _resetTimer > 0) { return; }


                bool _hasOtherLayer = false;
                if (_playerOnlyTrigger)
                { _hasOtherLayer = other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider"); }
                else _hasOtherLayer = (other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider") || other.gameObject.layer == LayerMask.NameToLayer("CreepObject"));

                if (!_hasOtherLayer) { return; }

            #endregion



            if (_triggerEnabled)
            {
                if (_oneTimeOnly) { return; }

                // With _resetInvokeOnExit, leaving before _timeBeforeEventInvoke elapses cancels a
                // still-pending on event.
                if (_resetInvokeOnExit) { CancelInvoke("Init_OnTriggerEvent"); }
                Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
                _triggerEnabled = false;
            }
    }

    [ServerCallback]
    void Reset_TimerBuffer() { _timerBuffer = false; }




    // FORCE DISABLE TRIGGER
    [ServerCallback]
    public void Disable_Trigger() { _triggerEnabled = false; }




    /// <summary>
    /// Counts down in one-second steps, then fires the off event immediately rather than with the
    /// configured delay; e.g. a timer of 5 disables after about 5 s and keeps stay callbacks
    /// blocked for another 1.25 s.
    /// </summary>
    [ServerCallback]
    IEnumerator TriggerTimer(int _timer)
    {
            if (_timerBuffer) { yield break; }

            int _i = _timer; _timerBuffer = true;

            while (_i > 0)
            {
                _i--;
                yield return new WaitForSeconds(1);
            }


            _OffTriggerEvent.Invoke();
            _triggerEnabled = false;

            yield return new WaitForSeconds(1.25f);
            Reset_TimerBuffer();
    }

    #endregion


    #region | TRIGGER MESSAGES |

        [Header("Message")]
        public TriggerMessage _triggerMessage;


        [ServerCallback]
        void Init_SendTriggerMessage()
        {
            #region | MESSAGE ARRAY SETTER |

                //SET DEFAULT MESSAGE
                string _stringMsg = _triggerMessage._singleMessage;

                // A non-empty array overrides the single message; the integer Random.Range upper
                // bound is exclusive, so any element can be picked.
                if (_triggerMessage._triggerMessageArray.Length > 0)
                {
                    _stringMsg = _triggerMessage._triggerMessageArray
                    [Random.Range(0, _triggerMessage._triggerMessageArray.Length)];
                }

            #endregion


            if (string.IsNullOrEmpty(_stringMsg)) { return; }
            // Delivers the text to each chat component in this trigger's scene as a targeted
            // message.
            foreach (var _playerMsg in FindObjectsOfType<ChatBehaviour>())
            {
                if (_playerMsg == null) { continue; }
                if (_playerMsg.gameObject.scene != gameObject.scene) { continue; }
                if (_triggerMessage._sentMsg) { break; }

                _playerMsg.Target_RecieveTriggerMessage(_stringMsg);
            }

            // Marks the message as sent so later activations stay silent until the counter reset
            // clears this flag.
            _triggerMessage._sentMsg = true;
        }

    #endregion

        #region Weaver
        /// <summary>
        /// Property wrappers pair each synced field with its dirty-bit mask (1 and 4); the enabled
        /// flag also routes through the OnTriggerEnable hook.
        /// </summary>
        public bool Network_triggerEnabled { get => _triggerEnabled; set => GeneratedSyncVarSetter(value, ref _triggerEnabled, 1UL, OnTriggerEnable); }
        public bool Network_deactivateTrigger { get => _deactivateTrigger; set => GeneratedSyncVarSetter(value, ref _deactivateTrigger, 4UL, null); }
        #endregion
}
