/*
 * A dropped item or currency pickup that pops upward when enabled, falls under extra gravity and
 * freezes once it is near the ground. A Net_ItemObject component decides whether physics, timers
 * and unspawning run on the server or on a purely local copy. Pickup runs from
 * Server_InteractObject, which credits the local player's inventory, through
 * Init_ItemObjectPickup, which launches the object and steers it toward the player, to
 * UnspawnObject. UnspawnObject hides the visuals, then either unspawns and destroys the object or
 * returns it to the PoolManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class ItemObject : MonoBehaviour, IInteractable
{
	private Net_ItemObject _netItemObj = null;
	private ItemObjectVisual _itemObjVisual = null;

    private void Awake()
	{
		_itemObjVisual = GetComponent<ItemObjectVisual>();
		_netItemObj = GetComponent<Net_ItemObject>();
	}

	private void OnEnable()
	{
		// Resets all state on every enable, because copies that are not server-owned are returned
		// to the PoolManager and reused.
		Init_itemObject();
	}

	// Item Object Tags themselves
	[Header("Item Object General Parameters")]
	public NetworkIdentity _local_taggedID = null;
	public NetworkIdentity _currency_taggedID = null;
	[Space]
	public Transform _pickupDestination = null;
	public Collider _interactableCollider = null;
	public CapsuleCollider _physicsCollider = null;
	public bool _canPickUp = true;
	public bool _isPickedUp = false;
	public bool _localPickup = false;

	public ItemData _local_itemData;

	// Item Data
	[Header("Item Data")]
	public ScriptableItem _foundItem = null;
	public int _currencyDropAmount = 0;

	// Physics
	[Header("Item Object Physics")]
	public Rigidbody _rb = null;
	[SerializeField] private float _gravityMultiplier = 3.5f;
	[SerializeField] private float _jumpForceAtSpawn = 16.5f;
	private bool _canCheckGround = false;

	// Item Object Timers and Animation
	[Header("Item Object Timers")]
	[SerializeField] private float _tagResetTimer = 6.5f;
	[SerializeField] private float _destroyObjectTimer = 35.5f;
	public bool _dontDestroyOnTimer = false;

	private float _currentTagResetTimer = 0;
	private float _currentDestroyObjectTimer = 0;
	private bool _beginDestroy = false;
	private bool _initUnspawn = false;

	public void Client_SetLocalItemData(ItemData _setItemData) => _local_itemData = _setItemData;

	// sets default spawn parameters of the specific item upon spawn/instanced in the network
	private void Init_itemObject()
	{
		// Only local copies are forced non-kinematic here; networked copies get their kinematic
		// state each frame in Update.
		if (!_netItemObj) {
			_rb.isKinematic = false;
		}
		_pickupDestination = null;
		_foundItem = null;
		_initUnspawn = false;
		_beginDestroy = false;
		_canCheckGround = false;
		_localPickup = false;
		_isPickedUp = false;
		// Pickup stays blocked until Enable_GroundCheckToVelocityZero runs 1.65 seconds later.
		// This stops the drop being grabbed, or frozen by the ground raycast, during its spawn
		// hop.
		_canPickUp = false;
		_physicsCollider.enabled = true;
		transform.localScale = Vector3.one;
		// The upward impulse of 16.5 comes with a random sideways push of up to 0.8 on x and z,
		// which scatters multiple drops.
		_rb.AddForce(Random.Range(-0.8f, 0.8f), _jumpForceAtSpawn, Random.Range(-0.8f, 0.8f), ForceMode.Impulse);
		Invoke("Enable_GroundCheckToVelocityZero", 1.65f);
		_currentTagResetTimer = _tagResetTimer;
		_currentDestroyObjectTimer = _destroyObjectTimer;
    }


    // MAIN UPDATE FUNCTIONS
    private void Update()
    {
		if (_netItemObj) {
			// On clients the rigidbody stays kinematic and only the server simulates it. Once
			// picked up, it simulates locally so it can fly to the player.
			_rb.isKinematic = !_netItemObj.isServer && !_isPickedUp;
			_local_taggedID = _netItemObj.Network_taggedID;
		} else {
			// Local-only drops are discarded while the main player is buffering.
			if (Player._mainPlayer && Player._mainPlayer._bufferingStatus)
			{
				Destroy(this.gameObject);
				return;
			}
		}
		

		if (InGameUI._current._isDisconnecting)
		{
			Destroy(gameObject);
			return;
		}

		if (_currencyDropAmount > 0) {
			_itemObjVisual.Apply_ItemObjectVisual();
		} else
		{
			// An item drop looks up its ScriptableItem by name until the lookup succeeds; after
			// that, the non-null _foundItem stops further lookups. Currency drops refresh their
			// visual every frame instead.
			if (_local_itemData._itemName != string.Empty && !_foundItem)
			{
				_foundItem = GameManager._current.LocateItem(_local_itemData._itemName);
				if (_foundItem != null)
				{
					_itemObjVisual.Apply_ItemObjectVisual();
				}
			}
		}
		
        Handle_ItemObjectTimer();

		_interactableCollider.enabled = !_localPickup;

		if (_localPickup) {
			// The IsInvoking check keeps only one pending reset, so the interactable collider
			// comes back 0.85 seconds after the first pickup attempt.
			if (!IsInvoking("Reset_LocalItemPickup"))
			{
				Invoke("Reset_LocalItemPickup", 0.85f);
			}
		}

		// Local currency drops collect themselves once a tag is set and the spawn delay has
		// passed.
		if (_canPickUp && _local_taggedID != null && _currencyDropAmount > 0 && !_netItemObj)
		{
			Server_InteractObject(_local_taggedID);
		}
	}

	public void UnspawnObject()
	{
		// The timer, the fall check and pickup can all request an unspawn; this guard keeps the
		// coroutine from starting twice.
		if (_initUnspawn) return;

		StartCoroutine(Init_UnspawnObject());
	}

	private IEnumerator Init_UnspawnObject()
	{
		_initUnspawn = true;

		yield return new WaitForSeconds(0.2f);

		if (_isPickedUp) {
			// The coin effect plays only for drops that were collected, not for ones that timed
			// out or fell.
			GameObject _cnPickupEffect = PoolManager._current.GenerateObject(null, "coinPickup", 1.35f);
			_cnPickupEffect.transform.position = transform.position;
		}

		_itemObjVisual.Disable_AllVisuals();

		yield return new WaitForSeconds(0.6f);

		// The server removes networked copies for everyone; every other copy goes back to the
		// pool, where OnEnable will reinitialize it.
		if (_netItemObj && _netItemObj.isServer) {
			NetworkServer.UnSpawn(gameObject);
			Destroy(gameObject);
		} else {
			PoolManager._current.Init_ReturnObjectToContainer(gameObject);
		}
	}

	public void Server_InteractObject(NetworkIdentity _netId)
	{
		Player _cnPlayer = _netId.GetComponent<Player>();
		PlayerInventory _cnInventory = _cnPlayer.GetComponent<PlayerInventory>();

		// Only the collecting player's own instance adds to the inventory. Every instance still
		// plays the pickup motion and unspawns.
		if (_cnPlayer.isLocalPlayer)
		{
			if (_currencyDropAmount > 0) {
				_cnInventory.Cmd_AddCurrency(_currencyDropAmount);
			}
			else {
				_cnInventory.Add_Item(_local_itemData);
			}
		}

		_localPickup = true;

		Init_ItemObjectPickup(_cnPlayer.transform);

		UnspawnObject();
	}

	// Resets local pickup status after a set delay so its not permanent
	private void Reset_LocalItemPickup() => _localPickup = false;

	#region COLLIDER AND TIMER

	private void FixedUpdate()
	{
		if (!_rb.isKinematic) {
			// An extra downward impulse of 3.5 each physics step gives a faster fall than default
			// gravity.
			_rb.AddForce(0, -_gravityMultiplier, 0, ForceMode.Impulse);
		}

		if (_isPickedUp && _pickupDestination) {
			// With the physics collider off, a collected drop can pass through geometry on its way
			// to the player.
			_physicsCollider.enabled = false;
			Vector3 directionTarget = (_pickupDestination.position - transform.position);
			_rb.AddForce(directionTarget.normalized * 14.5f, ForceMode.Force);
		}

		Handle_CheckItemObjectCollider();
	}

	private void Enable_GroundCheckToVelocityZero()
	{
		_canCheckGround = true;
		_canPickUp = true;
	}

	// check whether or not the item is close to the ground, when so, the item becomes "kinematic"
	private void Handle_CheckItemObjectCollider()
	{
		if (_netItemObj && !_netItemObj.isServer) { return; }

		if (_isPickedUp) { return; }

		
        Vector3 _cnRaycastPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        // Casts 1.25 units down within the object's own physics scene, on the Ground layer only.
        // It freezes the object only after the 1.65 second spawn delay.
        if (transform.gameObject.scene.GetPhysicsScene().Raycast(_cnRaycastPos, Vector3.down, 1.25f, LayerMask.GetMask("Ground")) && _canCheckGround) {
            _rb.isKinematic = true;
        }

		// A drop that falls below y = -125 is removed.
		if (transform.position.y <= -125f)
		{
			UnspawnObject();
		}
	}

	private void Handle_ItemObjectTimer()
	{
		if (_netItemObj && !_netItemObj.isServer) { return; }

		if (_isPickedUp) { return; }

		_beginDestroy = true;
		Update_ItemObjectTimerValue();
	}

	private void Update_ItemObjectTimerValue()
	{
		if (!_beginDestroy) { return; }

		if (_dontDestroyOnTimer) { return; }

		if (_currentDestroyObjectTimer > 0f) {
			// Counts down at 3.25 times real time, so the default 35.5 lasts about 35.5 / 3.25 ≈
			// 10.9 seconds. Setting _dontDestroyOnTimer pauses it.
			_currentDestroyObjectTimer -= 3.25f * Time.deltaTime;
		} else {
			UnspawnObject();
		}
	}

	#endregion COLLIDER AND TIMER

	#region ITEM PICKUP HANDLER

	public void Init_ItemObjectPickup(Transform _parentTransform)
	{
		// Tags the drop with the collector's NetworkIdentity, which Update copies from the network
		// component on networked copies.
		_local_taggedID = _parentTransform.gameObject.GetComponent<NetworkIdentity>();
		_canPickUp = false;
		_isPickedUp = true;
		_itemObjVisual._itemObjectParticle.Stop();
		_pickupDestination = _parentTransform;
		_rb.isKinematic = false;
		// Launches upward at 12.5, then 0.35 seconds later tells the visual to start following the
		// player.
		_rb.velocity = new Vector3(0f, 12.5f, 0f);
		Invoke("Init_FollowPlayerOnPickup", 0.35f);
	}

	#endregion ITEM PICKUP HANDLER

	private void Init_FollowPlayerOnPickup() => _itemObjVisual._followPlayerOnPickup = true;
}
