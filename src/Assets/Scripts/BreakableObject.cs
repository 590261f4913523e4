/*
 * Lets a networked prop be smashed once, on the server, by a combat collider. The server sets the
 * synced _isBroken flag, and every instance's Update follows it by hiding the visual and disabling
 * the collider. Rpc_Break sends the hitter's facing to each client to aim the particles, play the
 * sound and roll loot for that client's main player. The server destroys the object five seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class BreakableObject : NetworkBehaviour
{
    [Header("Breakable Object")]
    [SerializeField] ScriptableLootTable _scriptLootTable = null;
    [SerializeField] Collider _breakableCollider = null;
    [SyncVar] public bool _isBroken = false;

    [Space]

    [SerializeField] GameObject _objectVisualObject = null;
    [SerializeField] ParticleSystem _breakEffect = null;

    ItemDropEntity _itemDropEntity;
    AudioSource _aSrc;

    void Awake()
    {
        _itemDropEntity = GetComponent<ItemDropEntity>();
        _aSrc = GetComponent<AudioSource>();
    }

    void Update()
    {
        // Because this runs every frame, it keeps the collider and visual matching the synced
        // flag, including on clients that join late.
        _breakableCollider.enabled = !_isBroken;
        _objectVisualObject.SetActive(!_isBroken);
    }

    [ServerCallback]
    void OnTriggerEnter (Collider other)
    {
        if (!other.GetComponent<CombatCollider>()) {
            return;
        }
        if (other.gameObject.scene != this.gameObject.scene) {
            return;
        }
        if (_isBroken) {
            return;
        }

        Rpc_Break(other.gameObject.transform.forward);
        StartCoroutine(Init_RemoveBreakableObject());

        // The flag is set after the RPC, and the check above stops any later hits from breaking
        // the object again.
        _isBroken = true;
    }

    [ClientRpc]
    void Rpc_Break(Vector3 _originPos)
    {
        if (!Player._mainPlayer) {
            return;
        }

        if (Player._mainPlayer._bufferingStatus) {
            return;
        }
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene) {
            return;
        }

        // The parameter holds the hitter's forward direction, not a position, so the effect faces
        // along the swing.
        _breakEffect.transform.localRotation = Quaternion.LookRotation(_originPos);
        _breakEffect.Play();
        if (_aSrc)
        {
            _aSrc.pitch = Random.Range(0.9825f, 1.095f);
            _aSrc.Play();
        }

        if (_itemDropEntity && _scriptLootTable)
        {
            _itemDropEntity._lootTableOverride = _scriptLootTable;
            _itemDropEntity._currencyDrop = _scriptLootTable._currencyAmount;

            // The range 0 to 2 gives 0 or 1, so currency drops on about half of the breaks.
            int _roll20 = Random.Range(0, 2);
            if (_roll20 == 1) {
                _itemDropEntity.Client_DropCurrency(1, 1f);
            }

            // Each client drops items tied to its own main player's identity.
            _itemDropEntity.Client_DropItems(Player._mainPlayer.netIdentity);
        }
    }

    // remove on server
    [ServerCallback]
    System.Collections.IEnumerator Init_RemoveBreakableObject()
    {
        yield return new WaitForSeconds(5f);

        NetworkServer.Destroy(this.gameObject);
    }
}
