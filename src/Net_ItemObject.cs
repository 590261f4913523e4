/*
 * Keeps a networked item drop in step with the local ItemObject component that renders and handles
 * it. Awake caches the transform-sync and ItemObject components. Every frame, Update copies the
 * synced currency amount and item data into ItemObject and makes its rigidbody kinematic on every
 * instance except the server, so only the server simulates physics. The pickup RPC runs on each
 * client and drives ItemObject through interaction, pickup and unspawn, in that order.
 */
using System;
using UnityEngine;
using Mirror;

public class Net_ItemObject : NetworkBehaviour
{
    private NetworkTransformUnreliable _netTransform = null;

    #region Network Properties
    [Header("Network Item Object")]
    [SyncVar] public NetworkIdentity _taggedID;
    [SyncVar] public bool _isPickedUp = false;
    [SyncVar] public bool _canPickUp = true;
    #endregion

    #region Item Properties
    [Header("Item Data")]
    [SyncVar] public int _currencyDropAmount;
    [SyncVar] public ItemData _syncItemData = new ItemData();
    #endregion

    #region Component References
    private ItemObject _itemObj = null;
    #endregion

    #region Unity Standard Functions
    private void Awake()
    {
        _netTransform = GetComponent<NetworkTransformUnreliable>();
        _itemObj = GetComponent<ItemObject>();
    }

    private void Update()
    {
        // Re-evaluated every frame, so a client's rigidbody stays kinematic and follows the synced
        // transform instead of simulating.
        _itemObj._rb.isKinematic = !isServer;
        _itemObj._currencyDropAmount = _currencyDropAmount;
        _itemObj._local_itemData = _syncItemData;
    }
    #endregion

    #region Mirror RPCs
    [ClientRpc]
    public void Rpc_NetItemObjectPickup(NetworkIdentity _netID)
    {
        // Transform sync is switched off first, so network position updates do not fight the
        // pickup motion that follows.
        _netTransform.enabled = false;

        _itemObj.Server_InteractObject(_netID);
        _itemObj.Init_ItemObjectPickup(_netID.transform);
        _itemObj.UnspawnObject();
    }
    #endregion

    #region Weaver
    /// <summary>
    /// Each setter passes its own dirty bit (1, 2, 4, 8, 16), so a change marks only that one
    /// SyncVar for sending.
    /// </summary>
    public NetworkIdentity Network_taggedID { get => _taggedID; set => GeneratedSyncVarSetter(value, ref _taggedID, 1UL, null); }
    public bool Network_isPickedUp { get => _isPickedUp; set => GeneratedSyncVarSetter(value, ref _isPickedUp, 2UL, null); }
    public bool Network_canPickUp { get => _canPickUp; set => GeneratedSyncVarSetter(value, ref _canPickUp, 4UL, null); }
    public int Network_currencyDropAmount { get => _currencyDropAmount; set => GeneratedSyncVarSetter(value, ref _currencyDropAmount, 8UL, null); }
    public ItemData Network_syncItemData { get => _syncItemData; set => GeneratedSyncVarSetter(value, ref _syncItemData, 16UL, null); }
    #endregion
}
