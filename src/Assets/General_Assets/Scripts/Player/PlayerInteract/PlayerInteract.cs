/*
 * Runs on the local player's object each frame. It looks for interactable objects in a small
 * sphere around the player, shows a context prompt and a floating reticle over the chosen one, and
 * sends the matching command to the server while the interact key is held. Two fields link the
 * steps. The `InteractQueue_` handlers set `_interactableObj`, which the reticle display then
 * reads. Every completed interaction sets `_currentCommandBuffer`, which counts down and, through
 * `_bufferCommandRequest`, blocks further interaction until it runs out. Update calls the control,
 * reticle and countdown steps in that order, and the `Cmd_` and `Rpc_` methods carry the resulting
 * state changes to the server and to clients.
 */
using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;

public class PlayerInteract : NetworkBehaviour
{
    /// <summary>
    /// Filled from sibling components in Awake. Update and the handlers read them without checking
    /// for null, so they must exist on the same GameObject.
    /// </summary>
    private Player _player = null;          
    private PlayerMove _pMove = null; 
    private PlayerCombat _pCombat = null;
    private PlayerCasting _pCasting = null;
    private PlayerInventory _pInventory = null;
    private PlayerVisual _pVisual = null;
    private PlayerSound _pSound = null;
    private PlayerTargeting _pTargeting = null;
    private PlayerQuesting _pQuest = null;
    /// <summary>
    /// When the reticle is unassigned or has been destroyed, Reset_Reticle instantiates a new one
    /// from `_interactReticlePrefab` at the player's position.
    /// </summary>
    [HeaderAttribute("Interact Reticle")]
    [SerializeField] private Transform _interactReticleObject = null;
    [SerializeField] private GameObject _interactReticlePrefab = null;
    /// <summary>
    /// Recomputed each frame in Handle_CommandBufferParams as "cooldown above zero". Because
    /// UnableToInteract checks it, a held key cannot fire a second interaction until the cooldown
    /// ends.
    /// </summary>
    private bool _bufferCommandRequest = false;
    /// <summary>
    /// Seconds of cooldown left. Handlers set it after acting: for example 0.85 after a trigger or
    /// chest, 2.45 after a revive, and 0.1 after an item pickup. It then loses Time.deltaTime each
    /// frame.
    /// </summary>
    public float _currentCommandBuffer = 0.0f;
    /// <summary>
    /// The object the reticle hovers over. A handler sets it when it offers a prompt, and it is
    /// cleared once the interaction is sent or by Disable_InteractionComponents.
    /// </summary>
    private Transform _interactableObj = null;
    /// <summary>
    /// True when any player, UI, combat, casting or cooldown state rules interaction out. The
    /// checks run in order and the first match returns true.
    /// </summary>
    private bool UnableToInteract
    {
        get
        {
            if (_player._currentPlayerAction != PlayerAction.IDLE || _player._currentPlayerCondition != PlayerCondition.ACTIVE)
            {
                return true;
            }
            if (_player._bufferingStatus || _player._inChat)
            {
                return true;
            }
            // Open UI blocks interaction, except while the zone selection window is open, so a
            // world portal choice can still be confirmed with the interact key.
            if (_player._inUI && !ZoneSelectionManager._current._isOpen)
            {
                return true;
            }
            // Having the tab menu open on top of the zone selection window also blocks
            // interaction.
            if (TabMenu._current._isOpen && ZoneSelectionManager._current._isOpen)
            {
                return true;
            }
            if (_pCombat._isChargingWeapon || _pTargeting._isTargetingEntity)
            {
                return true;
            }
            if (_pCombat._isBlocking || _pCombat._localBlockingInput)
            {
                return true;
            }
            if (_pCasting._currentCastSkill)
            {
                return true;
            }
            if (_pCasting._isCasting)
            {
                return true;
            }
            if (_bufferCommandRequest)
            {
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Uses GetKey, so this is true on every frame the key is held, not just the first. The
    /// cooldown set after each interaction is what stops it from repeating every frame.
    /// </summary>
    private bool IsInteractionInput
    {
        get
        {
            return Input.GetKey(InputControlManager.current._interact) && !UnableToInteract; 
        }
    }
    void Awake()
    {
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pMove = GetComponent<PlayerMove>();
        _pCombat = GetComponent<PlayerCombat>();
        _pCasting = GetComponent<PlayerCasting>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pQuest = GetComponent<PlayerQuesting>();
    }
    void Update()
    {
        // Only the owning client drives interaction. Other players' copies of this component do
        // nothing here.
        if (!isLocalPlayer)
        {
            return;
        }
        // While the player is not ACTIVE or is buffering, none of the steps run. The prompt and
        // reticle keep their last state, and the cooldown stops counting down.
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE || _player._bufferingStatus)
            return;
        // Control runs first, so the reticle display sees the target picked this frame. The
        // countdown runs last, so a cooldown set this frame already loses one frame's delta before
        // `_bufferCommandRequest` is refreshed.
        Handle_InteractControl();
        Handle_InteractReticleDisplay();
        Handle_CommandBufferParams();
    }
    [ClientCallback]
    public bool Check_HasSoulPearl()
    {
        // On a machine with no active client the method returns false.
        if (!NetworkClient.active)
        {
            return default(bool);
        }
        // Matches by item name on the main player's inventory and stops at the first "Soul Pearl".
        for (int i = 0; i < Player._mainPlayer._pInventory._heldItems.Count; i++)
        {
            if (Player._mainPlayer._pInventory._heldItems[i]._itemName == "Soul Pearl")
            {
                return true;
            }
        }
        return false;
    }
    [ClientCallback]
    private void Handle_CommandBufferParams()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        // The value is not clamped, so it can end slightly below zero, which still counts as no
        // cooldown. Example: 0.85 at 60 frames per second runs out after about 51 frames.
        if (_currentCommandBuffer > 0.0f)
        {
            _currentCommandBuffer -= Time.deltaTime;
        }
        _bufferCommandRequest = _currentCommandBuffer > 0.0f;
    }
    [ClientCallback]
    private void Reset_Reticle()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        // Creates the reticle if it is missing. After that, an inactive reticle is left as it is.
        if (!_interactReticleObject)
        {
            GameObject _newInteractReticle = Instantiate(_interactReticlePrefab, transform.position, Quaternion.identity);
            _interactReticleObject = _newInteractReticle.transform;
        }
        if (!_interactReticleObject.gameObject.activeInHierarchy)
        {
            return;
        }
        // Parenting back to the player with zero local position and hiding it marks the reticle as
        // reset. Handle_InteractReticleDisplay treats a parented reticle as one that still has to
        // be detached and shown.
        _interactReticleObject.SetParent(transform);
        _interactReticleObject.localPosition = Vector3.zero;
        _interactReticleObject.gameObject.SetActive(false);
    }
    [ClientCallback]
    private void Handle_InteractReticleDisplay()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        // Any of these cases hides the reticle through Reset_Reticle: no reticle, a player who is
        // buffering or not ACTIVE, a game condition other than IN_GAME, blocked interaction, or no
        // target.
        if (!_interactReticleObject)
        {
            Reset_Reticle();
        }
        else if (_player._bufferingStatus || _player._currentPlayerCondition != PlayerCondition.ACTIVE || _player._currentGameCondition != GameCondition.IN_GAME)
        {
            Reset_Reticle();
        }
        else if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            Reset_Reticle();
        }
        else if ((UnableToInteract || !_interactableObj) && _interactReticleObject)
        {
            Reset_Reticle();
        }
        else
        {
            if (!_interactableObj)
            {
                return;
            }
            // Items already picked up, and currency drops tagged to a player, hide the reticle
            // without reparenting it.
            if (_interactableObj.GetComponent<ItemObject>())
            {
                ItemObject _tryItemObj = _interactableObj.GetComponent<ItemObject>();
                if (_tryItemObj._isPickedUp || (_tryItemObj._currencyDropAmount > 0 && _tryItemObj._local_taggedID))
                {
                    _interactReticleObject.gameObject.SetActive(false);
                    return;
                }
            }
            // The reticle still has a parent only on the first frame it is shown after a reset.
            // That frame plays the blip, sets the scale to 9.5 and detaches the reticle into world
            // space. Handle_InteractControl then shrinks the scale toward 2.5.
            if (_interactReticleObject.transform.parent != null)
            {
                _pSound._aSrcInteractBlip.Play();
                _interactReticleObject.localScale = Vector3.one * 9.5f;
                _interactReticleObject.SetParent(null);
            }
            _interactReticleObject.gameObject.SetActive(true);
            // Floats 0.45 units above the target's position.
            _interactReticleObject.position = _interactableObj.transform.position + new Vector3(0.0f, 0.45f, 0.0f);
        }
    }
    [ClientCallback]
    private void Handle_InteractControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }
        // While casting, the cooldown is held at 0.36 seconds, so interaction stays blocked for
        // that long after the cast ends.
        if (_pCasting._isCasting || _player._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            _currentCommandBuffer = 0.36f; 
        }
        // When blocked, the method reattaches the reticle and clears the prompt and portal
        // caption. If zone selection is open, it closes it and relocks and hides the cursor.
        if (UnableToInteract)
        {
            if (_interactReticleObject)
            {
                _interactReticleObject.SetParent(transform);
            }
            InGameUI._current.ContextPrompt(false, string.Empty);
            InGameUI._current.DisablePortalCaption();
            if (ZoneSelectionManager._current._isOpen)
            {
                CameraFunction._current._unlockedCamera = false;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                ZoneSelectionManager._current._isOpen = false;
            }
            return;
        }
        if (!_interactReticleObject)
        {
            return;
        }
        // Eases the scale toward 2.5. At 60 frames per second each frame closes about 42% of the
        // gap (25.5 / 60).
        _interactReticleObject.localScale = Vector3.Lerp(_interactReticleObject.localScale, Vector3.one * 2.5f, 25.5f * Time.deltaTime);
        // Holds at most 8 hits. OverlapSphere with a buffer fills only up to the array length, so
        // further colliders are ignored.
        Collider[] _findColliders = new Collider[8];
        // Queries this object's own physics scene within 2.35 units, on the Interactable layer
        // only, with trigger colliders included.
        int _foundCount = gameObject.scene.GetPhysicsScene().OverlapSphere(transform.position, 2.35f, _findColliders, LayerMask.GetMask("Interactable"),  QueryTriggerInteraction.Collide);
        // The loop runs at least once. With no hits, entry 0 is null, so
        // Disable_InteractionComponents clears the prompt and target. Entries past the hit count
        // are also null and take the same path.
        for (int i = 0; i < Mathf.Max(_foundCount, 1); i++)
        {
            if (_findColliders[i] == null)
            {
                Disable_InteractionComponents();
                continue;
            }
            if (_findColliders[i].gameObject.GetComponentInParent<Player>())
            {
                Player _foundPlayer = _findColliders[i].gameObject.GetComponentInParent<Player>();
                // For the host, players in a different scene are skipped. For every client, the
                // checks also skip players in another map instance, arena zones, the player
                // themselves, players in PvP, buffering players, and any case where the player
                // holds no Soul Pearl.
                if (Player._mainPlayer._isHostPlayer && _foundPlayer.gameObject.scene != Player._mainPlayer.gameObject.scene)
                {
                    continue;
                }
                if (Player._mainPlayer.Network_playerMapInstance != _foundPlayer.Network_playerMapInstance)
                {
                    continue;
                }
                if (Player._mainPlayer._playerZoneType == ZoneType.Arena)
                {
                    continue;
                }
                if (_foundPlayer == Player._mainPlayer)
                {
                    continue;
                }
                if (_foundPlayer._pPvp._currentVersusCondition == VersusCondition.PVP)
                {
                    continue;
                }
                if (_foundPlayer._bufferingStatus)
                {
                    continue;
                }
                if (!Check_HasSoulPearl())
                {
                    continue;
                }
                InteractQueue_RevivePlayer(_foundPlayer);
            }
            //Chests
            if (_findColliders[i].gameObject.TryGetComponent(out ItemDropEntity_Chest _foundChestEntity))
            {
                // Only closed, visible chests offer the OPEN prompt.
                if (_foundChestEntity._isChestOpen)
                {
                    continue;
                }
                if (_foundChestEntity._isChestHidden)
                {
                    continue;
                }
                InteractQueue_ItemChestEntity(_foundChestEntity);
            }
            //Item Object
            if (_findColliders[i].gameObject.TryGetComponent(out ItemObject _foundItemObj))
            {
                if (!_foundItemObj)
                {
                    continue;
                }
                // An item tagged to some other network identity is skipped. Untagged items and
                // items tagged to this player can be picked up.
                if (_foundItemObj._local_taggedID && _foundItemObj._local_taggedID != netIdentity)
                {
                    continue;
                }
                InteractQueue_ItemObject(_foundItemObj);
                break;
            }
            //Portal
            if (_findColliders[i].gameObject.TryGetComponent(out Portal _foundPortal))
            {
                // Jumping near a portal clears the prompt and caption instead of offering a
                // teleport. Closed or disabled portals are passed over.
                if (_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (!_foundPortal._isPortalOpen)
                {
                    continue;
                }
                if (_foundPortal._netDisablePortal)
                {
                    continue;
                }
                InteractQueue_Portal(_foundPortal);
                break;
            }
            if (_findColliders[i].gameObject.TryGetComponent(out RecallPortal _foundRecallPortal))
            {
                if (_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (!_foundRecallPortal._isPortalOpen)
                {
                    continue;
                }
                InteractQueue_RecallPortal(_foundRecallPortal);
                break;
            }
            if (_findColliders[i].gameObject.TryGetComponent(out WorldPortal _foundWorldPortal))
            {
                if (_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                InteractQueue_WorldPortal(_foundWorldPortal);
                break;
            }
            //Triggers
            if (_findColliders[i].gameObject.TryGetComponent(out NetTrigger _foundTrigger))
            {
                // Only triggers that need the key and have not yet been used are offered, so each
                // trigger fires once.
                if (!_foundTrigger._requireInteractionKey)
                {
                    continue;
                }
                if (_foundTrigger._wasInteractedWith)
                {
                    continue;
                }
                InteractQueue_NetTrigger(_foundTrigger);
                break;
            }
            if (_findColliders[i].gameObject.TryGetComponent(out DialogTrigger _foundDialogTrigger))
            {
                if (_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (!_foundDialogTrigger._scriptDialogData)
                {
                    continue;
                }
                // Dialog is offered only when the trigger has dialog data and the dialog manager's
                // buffer has run out.
                if (DialogManager._current._dialogBuffer > 0)
                {
                    continue;
                }
                InteractQueue_DialogTrigger(_foundDialogTrigger);
                break;
            }
            if (_findColliders[i].gameObject.TryGetComponent(out QuestTrigger _foundQuestTrigger))
            {
                if (_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    continue;
                }
                // The prompt is offered only if the player has an incomplete progress entry whose
                // tag equals the quest's name. The break after the loop ends the scan even when no
                // prompt was offered, and jumping skips the trigger without clearing the prompt.
                for (int c = 0; c < _pQuest._questProgressData.Count; c++)
                {
                    if (_pQuest._questProgressData[c]._questTag != _foundQuestTrigger._scriptQuest._questName)
                    {
                        continue;
                    }
                    if (!_pQuest._questProgressData[c]._questComplete)
                    {
                        InteractQueue_QuestTrigger(_foundQuestTrigger);
                    }
                }
                break;
            }
            //Pushblocks!
            if (_findColliders[i].gameObject.TryGetComponent(out PushBlock _foundPushblock))
            {
                // Jumping, ledge grabbing, climbing, more than 0.5 seconds of air time, a block
                // that is moving, already held or still in its push buffer: each of these clears
                // the prompt and passes over the block.
                if(_pMove._currentMovementAction == MovementAction.JUMP)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if(_pMove._currentMovementAction == MovementAction.CLIMB)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (_pMove._airTime > 0.5f)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if (_foundPushblock._isMoving)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if(_foundPushblock.Network_parentPlayer)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                if(_foundPushblock._pushBuffer > 0)
                {
                    Disable_InteractionComponents();
                    continue;
                }
                // Continue rather than break, so later colliders in the buffer are still checked
                // after a valid pushblock.
                InteractQueue_Pushblock(_foundPushblock);
                continue;
            }
        }
        if (_bufferCommandRequest)
        {
            InGameUI._current.ContextPrompt(false, string.Empty);
        }
    }
    [ClientCallback]
    private void InteractQueue_RevivePlayer(Player _foundPlayer)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundPlayer.transform;
        InGameUI._current.ContextPrompt(true, "REVIVE");
        if (!IsInteractionInput)
        {
            return;
        }
        for (int i = 0; i < Player._mainPlayer._pInventory._heldItems.Count; i++)
        {
            if (Player._mainPlayer._pInventory._heldItems[i]._itemName == "Soul Pearl")
            {
                // The revive command is sent before the pearl is removed from the local inventory.
                Player._mainPlayer._statusEntity.Cmd_RevivePlayer(_foundPlayer);
                Player._mainPlayer._pInventory.Remove_Item(Player._mainPlayer._pInventory._heldItems[i], 1);
                break;
            }
        }
        _interactableObj = null;
        _currentCommandBuffer = 2.45f;
    }
    [ClientCallback]
    private void InteractQueue_DialogTrigger(DialogTrigger _foundDialogTrigger)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundDialogTrigger.transform;
        InGameUI._current.ContextPrompt(true, "INTERACT");
        if (!IsInteractionInput)
        {
            return;
        }
        //Start Dialog!
        if (Input.GetKey(InputControlManager.current._interact))
        {
            _foundDialogTrigger.BeginDialog(_foundDialogTrigger._scriptDialogData);
        }
        //Was Friendly NPC!
        if (_foundDialogTrigger.GetComponentInParent<FriendlyNPCBehavior>())
        {
            _foundDialogTrigger.GetComponentInParent<FriendlyNPCBehavior>()._localPlayerInteraction = Player._mainPlayer;
            Cmd_SetInteraction(_foundDialogTrigger.GetComponentInParent<NetworkIdentity>());
        }
        _interactableObj = null;
        _currentCommandBuffer = 0.85f;
    }
    [ClientCallback]
    private void InteractQueue_QuestTrigger(QuestTrigger _foundQuestTrigger)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundQuestTrigger.transform;
        InGameUI._current.ContextPrompt(true, "INTERACT");
        if (!IsInteractionInput)
        {
            return;
        }
        Cmd_SetInteraction(_foundQuestTrigger.netIdentity);
        _interactableObj = null;
        _currentCommandBuffer = 0.85f;
    }
    [ClientCallback]
    private void InteractQueue_Pushblock(PushBlock _foundPushblock)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundPushblock.transform;
        InGameUI._current.ContextPrompt(true, "HOLD");
        if (!IsInteractionInput)
        {
            return;
        }
        _currentCommandBuffer = 1.5f;
        Cmd_SetPushblockParent(_foundPushblock);
        _pVisual.Send_CrossFadeAnim("pushblock_hold", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
    }
    [Command]
    void Cmd_SetPushblockParent(PushBlock _foundPushblock)
    {
        if (!_foundPushblock)
        {
            return;
        }
        _foundPushblock.Network_pushBuffer = _foundPushblock._timeBetweenPushes;
        _foundPushblock.Network_parentPlayer = _player;
        _foundPushblock.netIdentity.AssignClientAuthority(connectionToClient);
    }
    [Command]
    public void Cmd_SetInteraction(NetworkIdentity _netID)
    {
        if (_netID.gameObject.GetComponent<FriendlyNPCBehavior>())
        {
            FriendlyNPCBehavior _foundBehavior = _netID.gameObject.GetComponent<FriendlyNPCBehavior>();
            _foundBehavior.Network_netSyncPlayerInteraction = GetComponent<Player>();
        }
        if (_netID.gameObject.GetComponent<QuestTrigger>())
        {
            QuestTrigger _foundQuestTrigger = _netID.gameObject.GetComponent<QuestTrigger>();
            _foundQuestTrigger.Server_InteractObject(this.netIdentity);
        }
    }
    [Command]
    public void Cmd_RemoveInteraction(NetworkIdentity _netID)
    {
        if (_netID.gameObject.GetComponent<FriendlyNPCBehavior>())
        {
            FriendlyNPCBehavior _foundBehavior = _netID.gameObject.GetComponent<FriendlyNPCBehavior>();
            // Clears the NPC's partner only if it is this player, so another player's interaction
            // is left in place.
            if (_foundBehavior.Network_netSyncPlayerInteraction == GetComponent<Player>())
            {
                _foundBehavior.Network_netSyncPlayerInteraction = null;
            }
        }
    }
    [ClientCallback]
    private void InteractQueue_NetTrigger(NetTrigger _foundTrigger)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundTrigger.transform;
        InGameUI._current.ContextPrompt(true, "INTERACT");
        if (!IsInteractionInput)
        {
            return;
        }
        _pVisual.Send_CrossFadeAnim("interact_button", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
        Cmd_InteractWithTrigger(_foundTrigger.netIdentity);
        _interactableObj = null;
        _currentCommandBuffer = 0.85f;
    }
    [Command]
    private void Cmd_InteractWithTrigger(NetworkIdentity _triggerID)
    {
        NetTrigger _foundTrigger = _triggerID.GetComponent<NetTrigger>();
        ChatBehaviour _pChat = GetComponent<ChatBehaviour>();
        // Key-locked triggers spend one key from the player's map instance pattern, so 2 keys
        // become 1. With zero or fewer keys, the player gets a locked message and the trigger
        // stays off.
        if (_foundTrigger._requireDungeonKey)
        {
            if(_player.Network_playerMapInstance._patternInstance._dungeonKeysAquired <= 0)
            {
                _pChat.Target_RecieveMessage("The door is locked. It requires a Dungeon Key.");
                return;
            }
            _player.Network_playerMapInstance._patternInstance.Network_dungeonKeysAquired = _player.Network_playerMapInstance._patternInstance._dungeonKeysAquired - 1;
        }
        // The trigger stores the identity of the player who used it before it is enabled.
        _foundTrigger._lastNetID = GetComponent<NetworkIdentity>();
        _foundTrigger.Init_EnableTrigger();
        _interactableObj = null;
        _currentCommandBuffer = 0.85f;
    }
    [ClientCallback]
    private void InteractQueue_Portal(Portal _foundPortal)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        // Uses the portal's caption title, or an empty caption when the title is null.
        InGameUI._current.PortalCaptionPrompt(_foundPortal._scenePortal._portalCaptionTitle != null ? _foundPortal._scenePortal._portalCaptionTitle : "");
        InGameUI._current.ContextPrompt(true, "TELEPORT");
        if (!IsInteractionInput)
        {
            return;
        }
        // Always asks for NORMAL difficulty. The client then plays the portal sound, returns to
        // Idle and freezes movement for 1.25 seconds.
        Cmd_InteractWithPortal(this.netIdentity, _foundPortal, ZoneDifficulty.NORMAL);
        InGameUI._current.DisablePortalCaption();
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);
        _pVisual.Send_CrossFadeAnim("Idle", 0, 0, LatencyCheck.IGNORE_LATENCY);
        _pMove._freezeMovementBuffer = 1.25f;
        // A non-empty sub scene gets the longer 2.35 second cooldown, and an empty one gets 0.65
        // seconds.
        if (_foundPortal._scenePortal._subScene != string.Empty)
        {
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            _currentCommandBuffer = 0.65f;
        }
        _interactableObj = null;
    }
    [ClientCallback]
    private void InteractQueue_RecallPortal(RecallPortal _foundPortal)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        InGameUI._current.PortalCaptionPrompt(_foundPortal._scenePortal._portalCaptionTitle != null ? _foundPortal._scenePortal._portalCaptionTitle : "");
        InGameUI._current.ContextPrompt(true, "TELEPORT");
        if (!IsInteractionInput)
        {
            return;
        }
        _foundPortal.Server_InteractObject(netIdentity);
        InGameUI._current.DisablePortalCaption();
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);
        _pVisual.Send_CrossFadeAnim("Idle", 0, 0, LatencyCheck.IGNORE_LATENCY);
        if (_foundPortal._scenePortal._subScene != string.Empty)
        {
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            _currentCommandBuffer = 0.65f;
        }
        _interactableObj = null;
    }
    [ClientCallback]
    private void InteractQueue_WorldPortal(WorldPortal _foundWorldPortal)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        ZoneSelectionManager._current._worldPortal = _foundWorldPortal;
        if (!ZoneSelectionManager._current._isOpen)
        {
            ZoneSelectionManager._current.Refresh_ZoneEntries();
            _foundWorldPortal.SelectedPortalEntry = 0;
        }
        ZoneSelectionManager._current._isOpen = true;
        InGameUI._current.ContextPrompt(true, "TELEPORT");
        Cursor.lockState = CursorLockMode.None;
        CameraFunction._current._unlockedCamera = true;
        Cursor.visible = true;
        if (!IsInteractionInput)
        {
            return;
        }
        // Travels to the sub scene and spawn point tag of the selected slot, then clears the
        // stored recall map instance.
        _player.Cmd_SceneTransport(_foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._subScene, _foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._spawnPointTag, ZoneDifficulty.NORMAL);
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);
        _pVisual.Send_CrossFadeAnim("Idle", 0, 0, LatencyCheck.IGNORE_LATENCY);
        _player._recalledMapInstance = string.Empty;
        _player._recalledMapInstanceName = string.Empty;
        if (_foundWorldPortal._worldPortalSlots[_foundWorldPortal.SelectedPortalEntry]._subScene != string.Empty)
        {
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            _currentCommandBuffer = 0.65f;
        }
        _interactableObj = null;
    }
    [Command]
    public void Cmd_InteractWithPortal(NetworkIdentity _playerID, Portal _portal, ZoneDifficulty _setDifficulty)
    {
        _pCombat.Network_currentSheathCondition = WeaponSheatheCondition.PUT_AWAY;      
        _portal.Server_InteractPortal(_playerID, _setDifficulty);
        _currentCommandBuffer = 2.35f;
    }
    [ClientCallback]
    private void InteractQueue_ItemChestEntity(ItemDropEntity_Chest _foundChestEntity)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        _interactableObj = _foundChestEntity.transform;
        InGameUI._current.ContextPrompt(true, "OPEN");
        if (!IsInteractionInput)
        {
            return;
        }
        _pVisual.Send_CrossFadeAnim("interact_button", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
        Cmd_OpenChest(_foundChestEntity);
        _interactableObj = null;
        _currentCommandBuffer = 0.85f;
    }
    [Command]
    private void Cmd_OpenChest(ItemDropEntity_Chest _foundChestEntity)
    {
        // Marks the chest open in synced state, then tells every client through Rpc_OpenChest to
        // drop the items.
        _foundChestEntity.Network_isChestOpen = true;
        Rpc_OpenChest(_foundChestEntity);
    }
    [ClientRpc]
    private void Rpc_OpenChest(ItemDropEntity_Chest _foundChestEntity)
    {
        if (!_foundChestEntity)
        {
            return;
        }
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != _foundChestEntity.gameObject.scene)
        {
            return;
        }
        if (Player._mainPlayer._playerZoneType != _player._playerZoneType)
        {
            return;
        }
        float _proximity = Vector3.Distance(Player._mainPlayer.transform.position, _foundChestEntity.transform.position);
        if (_proximity > 385.0f)
        {
            return;
        }
        _foundChestEntity.Interactable_DropItems();
    }
    [ClientCallback]
    private void InteractQueue_ItemObject(ItemObject _foundItemObj)
    {
        if (!NetworkClient.active)
        {
            return;
        }
        if (!_foundItemObj._canPickUp || _foundItemObj._localPickup)
        {
            return;
        }
        if (_foundItemObj._isPickedUp)
        {
            return;
        }
        Net_ItemObject _foundNetItemPubj = null;
        if (_foundItemObj.GetComponent<Net_ItemObject>())
        {
            _foundNetItemPubj = _foundItemObj.GetComponent<Net_ItemObject>();
            if (!_foundNetItemPubj._canPickUp)
            {
                return;
            }
            if (_foundNetItemPubj._isPickedUp)
            {
                return;
            }
        }
        _interactableObj = _foundItemObj.transform;
        // Currency tagged to a player stays the target but gets no prompt and cannot be picked up
        // by key.
        if(_foundItemObj._currencyDropAmount > 0 && _foundItemObj._local_taggedID)
        {
            return;
        }
        if (!_foundItemObj._isPickedUp)
        {
            InGameUI._current.ContextPrompt(true, "PICK UP");
        }
        else
        {
            InGameUI._current.ContextPrompt(false, string.Empty);
        }
        if (!IsInteractionInput)
        {
            return;
        }
        // Each item type is checked against its own slot limit. A full category shows an error and
        // sets a 0.6 second cooldown, so the error is not repeated every frame.
        if (_foundItemObj._foundItem)
        {
            bool _isEquipmentFull = _pInventory._usedEquipmentSlots >= _pInventory._maxInventoryStruct._maxEquipmentSlots;
            bool _consumableItemFull = _pInventory._usedConsumableItemSlots >= _pInventory._maxInventoryStruct._maxConsumableItemSlots;
            bool _tradeItemFull = _pInventory._usedTradeItemSlots >= _pInventory._maxInventoryStruct._maxTradeItemSlots;
            if (_foundItemObj._foundItem._itemType == ItemType.GEAR)
            {
                if (_isEquipmentFull)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Equipment Inventory");
                    _currentCommandBuffer = 0.6f;
                    return;
                }
            }
            else if(_foundItemObj._foundItem._itemType == ItemType.CONSUMABLE)
            {
                if (_consumableItemFull)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Consumable Inventory");
                    _currentCommandBuffer = 0.6f;
                    return;
                }
            }
            else if (_foundItemObj._foundItem._itemType == ItemType.TRADE)
            {
                // With full trade slots, a pickup is allowed only if some held entry with the same
                // name is still below `_maxStackAmount`, which breaks the loop. Example: held
                // A(5/5), B(2/5) with a max of 5: picking up B breaks at B and goes ahead, while
                // picking up A reaches the last entry and fails. With no held items the loop does
                // not run and the pickup goes ahead.
                if (_tradeItemFull)
                {
                    for (int i = 0; i < _pInventory._heldItems.Count; i++)
                    {
                        if(_pInventory._heldItems[i]._itemName == _foundItemObj._foundItem._itemName)
                        {
                            if(_pInventory._heldItems[i]._quantity >= _foundItemObj._foundItem._maxStackAmount)
                            {
                                if(i >= _pInventory._heldItems.Count - 1)
                                {
                                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");
                                    _currentCommandBuffer = 0.6f;
                                    return;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        if (i >= _pInventory._heldItems.Count - 1)
                        {
                            ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");
                            _currentCommandBuffer = 0.6f;
                            return;
                        }
                    }
                }
            }
        }
        // Networked items go through a command, and other items call Server_InteractObject
        // directly. Either way `_localPickup` is set, so the check at the top of this handler
        // stops this client from claiming the item twice.
        if (_foundItemObj.GetComponent<Net_ItemObject>())
        {
            Cmd_InteractNetItemObject(_foundItemObj.GetComponent<Net_ItemObject>(), netIdentity);
            _foundItemObj._localPickup = true;
        }
        else
        {
            _foundItemObj.Server_InteractObject(this.netIdentity);
            _foundItemObj._localPickup = true;
        }
        _pSound._aSrcItemPickup.Play();
        _interactableObj = null;
        // A short 0.1 second cooldown, so loose items nearby can be picked up one after another.
        _currentCommandBuffer = 0.1f;
    }
    [Command]
    public void Cmd_InteractNetItemObject(Net_ItemObject _netItemObj, NetworkIdentity _netID)
    {
        _netItemObj.Network_taggedID = _netID;
        _netItemObj.Network_canPickUp = false;
        _netItemObj.Network_isPickedUp = true;
        _netItemObj.GetComponent<ItemObject>().UnspawnObject();
        _netItemObj.Rpc_NetItemObjectPickup(_netID);
    }
    /// <summary>
    /// Does the same cleanup as the blocked branch of Handle_InteractControl, without reattaching
    /// the reticle, and also drops the current target so the reticle hides on the next display
    /// step.
    /// </summary>
    private void Disable_InteractionComponents()
    {
        InGameUI._current.ContextPrompt(false, string.Empty);
        InGameUI._current.DisablePortalCaption();
        if (ZoneSelectionManager._current._isOpen)
        {
            CameraFunction._current._unlockedCamera = false;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            ZoneSelectionManager._current._isOpen = false;
        }
        _interactableObj = null;
    }

}
