/*
 * Drives a networked friendly NPC in a Unity scene using Mirror: name tag, blinking, jiggle bones,
 * facing the player it is talking to, waypoint patrolling, and shopkeeper stock. Update runs every
 * piece each frame. Client-only steps return early when no client is active, and navigation
 * returns early when no server is active. Waypoint index, moving flag, the interacting player and
 * the shop reset countdown are sync vars that only the server writes through the Network_
 * properties. Vendor listings are built separately on each client from a level-gated item table,
 * while buyback items live in a synced dictionary whose changes redraw the open shop window.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Mirror;

public partial class FriendlyNPCBehavior : NetworkBehaviour
{
    [Header("Friendly NPC Behavior")]
    [SerializeField] private string _npcName = "New NPC";
    [SerializeField] private NameTagElement _nameTagElement = null;

    [Space]
    [SerializeField] private DynamicBone[] _jiggleBones = new DynamicBone[0];

    [SerializeField] private SkinnedMeshRenderer _eyeRender = null;
    public Animator _animator = null;
    /// <summary>
    /// Length of the upward raycast from the NPC's position used to spot a player above it.
    /// </summary>
    [SerializeField] private float _topColliderDetection = 7.5f;

    /// <summary>
    /// Name of the last animation cross-faded; a repeat request for the same name is ignored until
    /// this is cleared.
    /// </summary>
    private string _lastAnimName = string.Empty;
    /// <summary>
    /// Seconds left before the next blink roll.
    /// </summary>
    private float _blinkBuffer = 0;

    [SerializeField] private FriendlyNPCNavigationPoint[] _navigationWaypoints;
    [Header("Navigation")]
    [SerializeField] private float _moveSpeed = 15.5f;
    [SerializeField] private bool _stopNavigation = false;
    [SerializeField] private bool _hasNavigation = true;
    /// <summary>
    /// Seconds the NPC stays put before navigation runs again; set by arrivals, blocked paths and
    /// interactions.
    /// </summary>
    private float _bufferBetweenPoints = 0;
    /// <summary>
    /// Index into _navigationWaypoints of the waypoint being walked to; the server advances it and
    /// wraps it back to 0.
    /// </summary>
    [SyncVar] public int _currentWaypoint = 0;
    [SyncVar] public bool _isMoving = false;

    [Header("Peer Interaction")]
    public Player _localPlayerInteraction = null;
    /// <summary>
    /// Interacting player as seen by every peer; only the server clears it when the player moves
    /// away.
    /// </summary>
    [SyncVar] public Player _netSyncPlayerInteraction = null;
    [SerializeField] private bool _lookAtInteractedPeer = true;

    [Header("Shopkeep Parameters")]
    // shopkeep refreshing
    [SyncVar] public int _shopkeepResetTimer = 0;
    [SerializeField] private int _setShopKeepResetTimer = 120;
    /// <summary>
    /// Seconds per countdown tick. With the defaults, 120 ticks at 2 seconds each clear the buyback
    /// stock after about 240 seconds.
    /// </summary>
    [SerializeField] private float _setShopKeepResetBuffer = 2;
    // inventory records
    public int _gearItems = 0;
    public int _consumableItems = 0;
    public int _tradeItems = 0;
    public int _buybackItems = 0;
    // shopkeep managing
    float _shopkeepResetTimerBuffer = 0;
    /// <summary>
    /// Set once the reset countdown is armed, so repeated Init_ShopResetTimer calls do not restart
    /// it.
    /// </summary>
    bool _initShopReset = false;
    /// <summary>
    /// True once _vendorItems has been filled for the current opening of the shop window.
    /// </summary>
    bool _initShopkeepListing = false;
    /// <summary>
    /// Vendor stock keyed by display name, which may carry an equipment modifier prefix. It is
    /// built on each peer and is not synced.
    /// </summary>
    public readonly Dictionary<string, ShopkeepItemStruct> _vendorItems = new Dictionary<string, ShopkeepItemStruct>();
    /// <summary>
    /// Buyback stock shared over the network; the server owns removals and clears.
    /// </summary>
    public readonly SyncDictionary<string, ShopkeepItemStruct> _syncBuybackItems = new SyncDictionary<string, ShopkeepItemStruct>();

    void Start()
    {
        // Subscribes first, then replays the entries already in the dictionary, so the shop window
        // also shows buyback items that arrived before Start.
        _syncBuybackItems.Callback += OnShopkeepBuybackUpdated;

        foreach (KeyValuePair<string, ShopkeepItemStruct> _buybackItem in _syncBuybackItems)
        {
            // Replays with operation 0, which matches neither remove nor clear here, so each call
            // only refreshes the listing.
            OnShopkeepBuybackUpdated(0, _buybackItem.Key, _buybackItem.Value);
        }
    }

    void OnShopkeepBuybackUpdated(SyncDictionary<string, ShopkeepItemStruct>.Operation _op, string _key, ShopkeepItemStruct _item)
    {
        // Ignores changes unless a shop window exists and it is showing this NPC.
        if (!ShopkeepManager._current || ShopkeepManager._current._shopKeepNPC != this) return;
        if (_op == SyncDictionary<string, ShopkeepItemStruct>.Operation.OP_REMOVE) ShopkeepManager._current.Delete_ShopkeepListing(_key);
        if (_op == SyncDictionary<string, ShopkeepItemStruct>.Operation.OP_CLEAR) ShopkeepManager._current.Clear_ShopkeepListings();
        // Runs after every operation, including a remove or clear, so the window always redraws
        // from current data.
        ShopkeepManager._current.Refresh_ShopkeepListings(this);
    }

    void Update()
    {
        Handle_LookAtPeers();
        Client_HandleBlinkEffect();
        Client_CheckTopCollider();

        Server_HandleNavigation();
        Handle_ShopkeepRuntime();

        // update NPC name display
        _nameTagElement._nicknameText.text = _npcName ?? "";

        // render Name Tage if player is in the same scene
        if (Player._mainPlayer)
        {
            // A host can hold NPCs from several loaded scenes, so its tag only shows for NPCs in
            // the host player's own scene.
            if (Player._mainPlayer._isHostPlayer)
            {
                _nameTagElement._enableNameTag = Player._mainPlayer.gameObject.scene == this.gameObject.scene && InGameUI._current._displayUI;
            }
            else
            {
                _nameTagElement._enableNameTag = InGameUI._current._displayUI;
            }
        }

        SettingsUpdate();
    }

    [ClientCallback]
    private void Client_CheckTopCollider()
    {
        // Returns on a dedicated server. The scene check below only applies when the local player
        // is also the server.
        if (!NetworkClient.active) { return; }
        if (Player._mainPlayer)
        {
            if (Player._mainPlayer.isServer)
            {
                if (this.gameObject.scene != Player._mainPlayer.gameObject.scene)
                {
                    return;
                }
            }
        }

        RaycastHit _vHit;
        // Casts upward from the NPC against the player trigger layer to find a player standing
        // above it.
        if (gameObject.scene.GetPhysicsScene().Raycast(transform.position, Vector3.up, out _vHit, _topColliderDetection, LayerMask.GetMask("Player_TriggerCollider"), QueryTriggerInteraction.UseGlobal))
        {
            PlayerMove _player = _vHit.collider.gameObject.GetComponentInParent<PlayerMove>();
            // Only the owning client launches its own player, and only while that player is off
            // the ground.
            if (_player.isLocalPlayer && !_player.RayGroundCheck())
            {
                _player.Init_Jump(40, -17.5f, 65.65f);
                _player._lockControlMidair = true;
            }
        }
    }

    private void Handle_LookAtPeers()
    {
        if (_animator)
        {
            // Either kind of interaction, local or synced, switches the animator into its
            // interacting state.
            _animator.SetBool("_isInteracting", _localPlayerInteraction != null || Network_netSyncPlayerInteraction != null);
            _animator.SetBool("_isMoving", _isMoving);
        }

        if (!_lookAtInteractedPeer) { return; }

        Vector3 direction;

        // Local interaction takes priority and turns the NPC toward the main player, on the
        // horizontal plane only because y is zeroed.
        if (_localPlayerInteraction)
        {
            direction = Player._mainPlayer.transform.position - transform.position;
            direction.y = 0f;

            Quaternion lookRotation = Quaternion.LookRotation(direction);

            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, 6.45f * Time.deltaTime);

            float _distance = Vector3.Distance(_localPlayerInteraction.transform.position, this.transform.position);
            // Ends the local interaction once the player is more than 15 units away.
            if(_distance > 15f) { _localPlayerInteraction = null; }
        }
        else if (Network_netSyncPlayerInteraction)
        {
            direction = Network_netSyncPlayerInteraction.transform.position - transform.position;
            direction.y = 0f;

            Quaternion lookRotation = Quaternion.LookRotation(direction);

            transform.rotation = Quaternion.Slerp(transform.rotation, lookRotation, 6.45f * Time.deltaTime);

            // Only the server may write the sync var, so clients keep facing the player until the
            // server clears it.
            if (isServer)
            {
                float _distance = Vector3.Distance(Network_netSyncPlayerInteraction.transform.position, this.transform.position);
                if (_distance > 15f) { Network_netSyncPlayerInteraction = null; }
            }
        }
        else if (_hasNavigation && _navigationWaypoints != null && _navigationWaypoints.Length > 0)
        {
            float _dist = Vector3.Distance(_navigationWaypoints[_currentWaypoint]._waypoint.position, this.transform.position);
            // With no one to face, the NPC turns toward its waypoint only while moving and still
            // outside that waypoint's stop distance.
            if (_dist > _navigationWaypoints[_currentWaypoint]._distanceToStop && _isMoving)
            {
                direction = _navigationWaypoints[_currentWaypoint]._waypoint.position - transform.position;
                direction.y = 0f;

                Quaternion lookRotation = Quaternion.LookRotation(direction);

                transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, 17.85f * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Arms the buyback reset countdown. It runs once per cycle, and Handle_ShopkeepRuntime clears
    /// the flag when the countdown ends.
    /// </summary>
    public void Init_ShopResetTimer()
    {
        if (_initShopReset) { return; }
        Network_shopkeepResetTimer = _setShopKeepResetTimer;
        _shopkeepResetTimerBuffer = _setShopKeepResetBuffer;
        _initShopReset = true;
    }

    /// <summary>
    /// Empties the window first, then waits 0.12 seconds before refilling it from this NPC.
    /// </summary>
    IEnumerator Reset_ListingAfterClear()
    {
        ShopkeepManager._current.Clear_ShopkeepListings();
        yield return new WaitForSeconds(0.12f);
        ShopkeepManager._current.Refresh_ShopkeepListings(this);
    }

#region Shopkeep Methods
    /// <summary>
    /// Runs each frame. It does nothing unless a child DialogTrigger has shopkeep data, so it only
    /// affects shopkeeper NPCs.
    /// </summary>
    private void Handle_ShopkeepRuntime()
    {
        if (!GetComponentInChildren<DialogTrigger>()) { return; }
        DialogTrigger _dialogTrigger = GetComponentInChildren<DialogTrigger>();
        if (!_dialogTrigger._scriptDialogData._scriptableShopkeep) { return; }

        // Builds the vendor listing the first time the shop window is seen open.
        if (!_initShopkeepListing && ShopkeepManager._current._isOpen)
        {
            Init_ShopkeepListing(_dialogTrigger._scriptDialogData._scriptableShopkeep);
        }

        // RESET THE SHOPKEEP LISTINGS
        if (!ShopkeepManager._current._isOpen)
        {
            // Closing the window drops the listing, so the next opening rebuilds it against the
            // player's current level.
            _initShopkeepListing = false;
            _vendorItems.Clear();
        }

        // CHECK RESET SHOPKEEP ITEMS
        // vendor items
        foreach (var _item in _vendorItems)
        {
            // Removes sold-out entries flagged for removal. It stops after the first removal,
            // because changing a dictionary while enumerating it throws, so at most one entry goes
            // per frame.
            if (_vendorItems[_item.Key]._removeAtEmptyStock)
            {
                if (_vendorItems[_item.Key]._stockQuantity <= 0)
                {
                    _vendorItems.Remove(_item.Key);
                    break;
                }
            }
        }

        // sync buyback items
        foreach (var _item in _syncBuybackItems)
        {
            // Clients skip every entry; the server removes the entry, and the synced change
            // triggers OnShopkeepBuybackUpdated on peers.
            if (!isServer) { continue; }
            if (_syncBuybackItems[_item.Key]._removeAtEmptyStock)
            {
                if (_syncBuybackItems[_item.Key]._stockQuantity <= 0)
                {
                    _syncBuybackItems.Remove(_item.Key);
                    break;
                }
            }
        }

        if (!_initShopReset) { return; }
        if (!isServer) { return; }

        // Counts down on the server only: _shopkeepResetTimerBuffer drains each frame, then the
        // synced timer drops by one and the buffer refills.
        if (_shopkeepResetTimer > 0)
        {
            if (_shopkeepResetTimerBuffer > 0) { _shopkeepResetTimerBuffer -= Time.deltaTime; }
            else
            {
                Network_shopkeepResetTimer = _shopkeepResetTimer - 1;
                _shopkeepResetTimerBuffer = _setShopKeepResetBuffer;
            }
        }
        else
        {
            // At zero, the buyback stock is wiped and both flags reset, so the listing rebuilds
            // and the countdown can be armed again.
            _syncBuybackItems.Clear();
            _initShopReset = false;
            _initShopkeepListing = false;
        }
    }

    /// <summary>
    /// Uses the assigned shopkeep item table to assign items to the shop keeper.
    /// </summary>
    private void Init_ShopkeepListing(ScriptableShopkeep _scriptShopkeep)
    {
        if (_initShopkeepListing) { return; }
        if (!_scriptShopkeep) { return; }

        // Tables are read in order and the last one whose level requirement the main player meets
        // is used. With requirements 1, 5 and 10 and player level 7, table index 1 is chosen.
        // Table 0 is used even if its own requirement is not met.
        ShopkeepItemTable _newItemTable = _scriptShopkeep._shopkeepItemTables[0];

        for(int i = 0; i < _scriptShopkeep._shopkeepItemTables.Length; i++)
        {
            if(Player._mainPlayer._pStats._currentLevel < _scriptShopkeep._shopkeepItemTables[i]._levelRequirement)
            {
                break;
            }

            _newItemTable = _scriptShopkeep._shopkeepItemTables[i];
        }

        for (int i = 0; i < _newItemTable._shopkeepItems.Length; i++)
        {
            ScriptableItem _item = _newItemTable._shopkeepItems[i]._scriptItem;

            int _equipModifierID = -1;
            string _listName = _item._itemName ?? "";

            // if the scriptable item is an equipment, rename it with the modifier
            if (_item._itemType == ItemType.GEAR)
            {
                ScriptableEquipment _scriptEquip = (ScriptableEquipment)_item;

                // cache the pre-determined equipment modifier index
                if (_newItemTable._shopkeepItems[i]._randomizeModifier)
                {
                    // The integer Range excludes its upper bound, so with 3 modifier slots this
                    // yields -1, 0, 1 or 2, and -1 means no modifier.
                    _equipModifierID = Random.Range(-1, _scriptEquip._equipModifierSlots.Length);
                }
                else { _equipModifierID = _newItemTable._shopkeepItems[i]._setEquipmentModifierIndex; }

                // rename the list with the equipment modifier
                if(_equipModifierID > -1)
                {
                    // A modifier prefixes its tag to the display name, so one item can appear
                    // under several keys with different modifiers.
                    _listName = _scriptEquip._equipModifierSlots[_equipModifierID]._equipModifier._modifierTag + " " + _scriptEquip._itemName;
                }
            }

            ItemData _shopkeepItem = new ItemData()
            {
                _itemName = _item._itemName,
                _isAltWeapon = false,
                _isEquipped = false,
                _maxQuantity = _item._maxStackAmount,
                _quantity = 0,
                _slotNumber = i,
                _modifierIndex = _equipModifierID
            };

            ShopkeepItemStruct _shopkeepStruct = new ShopkeepItemStruct()
            {
                _itemName = _item._itemName,
                _stockQuantity = _newItemTable._shopkeepItems[i]._initialStock,
                _isInfiniteStock = _newItemTable._shopkeepItems[i]._isInfiniteStock,
                _isbuybackItem = false,
                _equipModifierIndex = _equipModifierID,
                _itemData = _shopkeepItem
            };

            _shopkeepStruct._removeAtEmptyStock = _newItemTable._shopkeepItems[i]._removeAtEmptyStock;

            // Keyed by display name, so a later row with the same name overwrites an earlier one.
            _vendorItems[_listName] = _shopkeepStruct;
        }

        // Set even when the table had no items, so the listing is built only once per opening.
        _initShopkeepListing = true;
    }
#endregion

    [ClientCallback]
    private void Client_HandleBlinkEffect()
    {
        if (!NetworkClient.active) { return; }
        if (!_eyeRender) { return; }
        // Eases the eyelid blend shape back toward 0 every frame, so a blink closes instantly and
        // then reopens smoothly.
        _eyeRender.SetBlendShapeWeight(0, Mathf.Lerp(_eyeRender.GetBlendShapeWeight(0), 0, 16.5f * Time.deltaTime));

        if (_blinkBuffer > 0) { _blinkBuffer -= Time.deltaTime; }
        else
        {
            // Each time the buffer runs out, there is a 10 in 100 chance (values 0–9 out of 0–99)
            // to snap the eyes shut.
            int _chance = Random.Range(0, 100);
            if(_chance < 10)
            {
                _eyeRender.SetBlendShapeWeight(0, 100);
            }

            _blinkBuffer = Random.Range(0.25f, 1.25f);
        }
    }

    public void Local_CrossFade_Anim(string _animName, float _smoothTime, int _layer)
    {
        if (!_animator) { return; }
        // Skips a replay of the same animation, so calling this every frame does not restart the
        // cross-fade.
        if (_lastAnimName == _animName) { return; }
        _animator.CrossFade(_animName, _smoothTime, _layer);

        _lastAnimName = _animName;
    }

    /// <summary>
    /// The server calls this, and every client plays the cross-fade under the same repeat guard as
    /// the local version.
    /// </summary>
    [ClientRpc]
    public void Rpc_CrossFade_Anim(string _animName, float _smoothTime, int _layer)
    {
        if (!_animator) { return; }
        if (_lastAnimName == _animName) { return; }
        _animator.CrossFade(_animName, _smoothTime, _layer);

        _lastAnimName = _animName;
    }

    #region Server Methods
    [ServerCallback]
    private void Server_HandleNavigation()
    {
        if (!NetworkServer.active) { return; }
        // Snaps the NPC to the ground every server frame, even when navigation is stopped or has
        // no waypoints.
        NavMeshSTANDIN();

        if (_navigationWaypoints == null) { return; }
        if (_navigationWaypoints.Length == 0) { return; }
        if (_stopNavigation) { return; }
        if (_bufferBetweenPoints > 0) {  _bufferBetweenPoints -= Time.deltaTime; }
        else
        {
            // Clamps the overshoot from the last subtraction so the buffer is exactly 0 before
            // moving.
            if (_bufferBetweenPoints < 0) { _bufferBetweenPoints = 0; }

            if (_localPlayerInteraction != null || Network_netSyncPlayerInteraction != null)
            {
                _bufferBetweenPoints = 1.5f;
                // Clearing the last name lets the next waypoint animation play again even if it
                // has the same name.
                _lastAnimName = string.Empty;
            }
            else
            {
                PhysicsScene _physicsScene = this.gameObject.scene.GetPhysicsScene();

                // Checks 4.5 units ahead for a player. If one is there, the NPC stops and waits
                // 0.8 seconds before checking again.
                if (_physicsScene.Raycast(transform.position, transform.forward, 4.5f, LayerMask.GetMask("Player_TriggerCollider"), QueryTriggerInteraction.UseGlobal))
                {
                    Network_isMoving = false;
                    _bufferBetweenPoints = 0.8f;
                }
                else
                {
                    float _dist = Vector3.Distance(_navigationWaypoints[_currentWaypoint]._waypoint.position, this.transform.position);
                    if (_dist > _navigationWaypoints[_currentWaypoint]._distanceToStop)
                    {
                        Vector3 direction = _navigationWaypoints[_currentWaypoint]._waypoint.position - transform.position;
                        direction.y = 0f;

                        Quaternion lookRotation = Quaternion.LookRotation(direction);

                        transform.rotation = Quaternion.Lerp(transform.rotation, lookRotation, 17.85f * Time.deltaTime);

                        // Moves along local forward after turning toward the waypoint, so the path
                        // curves gradually rather than heading straight.
                        transform.Translate(Vector3.forward * (_moveSpeed * Time.deltaTime));
                        Network_isMoving = true;
                    }
                    else
                    {
                        // On arrival, waits the waypoint's buffer time and may play its stop
                        // animation, with a chance compared against a random 0–1 roll.
                        _bufferBetweenPoints = _navigationWaypoints[_currentWaypoint]._bufferTime;

                        if (_navigationWaypoints[_currentWaypoint]._animationOnStop != string.Empty)
                        {
                            float _chance = Random.Range(0f, 1f);

                            if (_chance <= _navigationWaypoints[_currentWaypoint]._chanceToAnimationOnStop)
                            {
                                Network_isMoving = false;
                                Rpc_CrossFade_Anim(_navigationWaypoints[_currentWaypoint]._animationOnStop, 0.085f, 0);
                            }
                            else { Network_isMoving = false; }
                        }
                        else { Network_isMoving = false; }

                        // Advances to the next waypoint and wraps around; with 3 waypoints, index
                        // 2 goes back to 0.
                        if (_currentWaypoint + 1 < _navigationWaypoints.Length) { Network_currentWaypoint = _currentWaypoint + 1; }
                        else { Network_currentWaypoint = 0; }
                    }
                }
            }
        }
    }
#endregion

    /// <summary>
    /// Sets each jiggle bone every frame. A host turns them off for NPCs outside its own scene, and
    /// otherwise they are on only while the settings toggle is off.
    /// </summary>
    private void SettingsUpdate()
    {
        for (int i = 0; i < _jiggleBones.Length; i++)
        {
            if (Player._mainPlayer)
            {
                if (Player._mainPlayer._isHostPlayer)
                {
                    if(Player._mainPlayer.gameObject.scene != this.gameObject.scene)
                    {
                        _jiggleBones[i].enabled = false;
                        continue;
                    }
                }
            }

            _jiggleBones[i].enabled = !SettingsManager._current._jiggleBonesToggle.isOn;
        }
    }

    /// <summary>
    /// Casts down from 4.5 units above the NPC against the Ground layer and moves the NPC's height
    /// to the hit point, keeping its x and z.
    /// </summary>
    private void NavMeshSTANDIN() // THIS IS A TEMPORARY SUB TO HAVE PEER'S FEET ON THE GROUND!!
    {
        PhysicsScene _physicsScene = this.gameObject.scene.GetPhysicsScene();

        RaycastHit _vHit;
        Vector3 _origin = transform.position;
        _origin.y += 4.5f;
        if (_physicsScene.Raycast(_origin, Vector3.down, out _vHit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal))
        {
            transform.position = new Vector3(transform.position.x, _vHit.point.y, transform.position.z);
        }
    }

    #region Weaver
    /// <summary>
    /// Setting this property changes the value and marks it for sync under dirty bit 1. The bits 1,
    /// 2, 4 and 8 below each identify one sync var.
    /// </summary>
    public int Network_currentWaypoint { get => _currentWaypoint; set => GeneratedSyncVarSetter(value, ref _currentWaypoint, 1UL, null); }
    public bool Network_isMoving { get => _isMoving; set => GeneratedSyncVarSetter(value, ref _isMoving, 2UL, null); }
    protected NetworkBehaviourSyncVar ____netSyncPlayerInteractionNetId;
    /// <summary>
    /// Holds the player as a network reference, so peers resolve it to their own copy of that
    /// player object.
    /// </summary>
    public Player Network_netSyncPlayerInteraction { get => GetSyncVarNetworkBehaviour(____netSyncPlayerInteractionNetId, ref _netSyncPlayerInteraction); set => GeneratedSyncVarSetter_NetworkBehaviour(value, ref _netSyncPlayerInteraction, 4UL, null, ref ____netSyncPlayerInteractionNetId); }
    public int Network_shopkeepResetTimer { get => _shopkeepResetTimer; set => GeneratedSyncVarSetter(value, ref _shopkeepResetTimer, 8UL, null); }
    #endregion
}
