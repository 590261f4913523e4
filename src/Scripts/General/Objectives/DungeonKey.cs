/*
 * Networked dungeon key. On the server, Init_PickupKey adds one to the key count of the
 * PatternInstanceManager in the same scene and sets the synced _isPickedUp flag. The flag's hook
 * plays the pickup effect and hides the mesh when it becomes true, and shows the mesh again when
 * it is false.
 */
using Mirror;
using UnityEngine;

public class DungeonKey : NetworkBehaviour
{
    [Header("Dungeon Key")]
    public GameObject _keyVisualMesh = null;
    public ParticleSystem _keyPickupEffect = null;

    /// <summary>
    /// Changes to this field reach OnPickupKey through Mirror's SyncVar hook.
    /// </summary>
    [SyncVar(hook = "OnPickupKey")]
    public bool _isPickedUp = false;

    private NetTrigger _interactTrigger = null;
    private PatternInstanceManager _dungeonInstance = null;

    private void OnPickupKey(bool _oldBool, bool _newBool)
    {
        if(_newBool)
        {
            _keyPickupEffect.Play();
            _keyVisualMesh.SetActive(false);
        }
        else
        {
            _keyVisualMesh.SetActive(true);
        }
    }

    private void Awake()
    {
        _interactTrigger = GetComponent<NetTrigger>();

        // Takes the first PatternInstanceManager whose scene matches this object's scene, so each
        // key counts toward its own dungeon instance.
        PatternInstanceManager[] _instanceManagers = FindObjectsOfType<PatternInstanceManager>();
        for (int i = 0; i < _instanceManagers.Length; i++)
        {
            if (_instanceManagers[i].gameObject.scene == gameObject.scene)
            {
                _dungeonInstance = _instanceManagers[i];
                break;
            }

        }
    }

    #region Server

    [ServerCallback]
    public void Init_PickupKey()
    {
        if (!NetworkServer.active)
            return;

        // The early return keeps a key from being counted more than once.
        if (_isPickedUp)
            return;

        _dungeonInstance.Network_dungeonKeysAquired = _dungeonInstance._dungeonKeysAquired + 1;
        Network_isPickedUp = true;
    }

    #endregion

    #region Weaver
    /// <summary>
    /// Assigning this property goes through Mirror's sync-var setter with dirty bit 1 and the
    /// OnPickupKey hook, whereas writing _isPickedUp directly would not sync.
    /// </summary>
    public bool Network_isPickedUp { get => _isPickedUp; set => GeneratedSyncVarSetter(value, ref _isPickedUp, 1UL, OnPickupKey); }
    #endregion
}
