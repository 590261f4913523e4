/*
 * Holds the list of map destinations for a world portal and a selected index that wraps around the
 * ends. The inspector context menu fills the list from a Resources folder. Each frame, the
 * collider is enabled only if the main player has at least one waypoint attunement. On the host,
 * the portal's audio is muted while the host's player is in another scene.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class WorldPortal : NetworkBehaviour
{
    [Header("World Portal Entity")]

    public ScriptableMapData[] _worldPortalSlots;
    /// <summary>
    /// Public and serialized, so writing the field directly skips the wrapping done by the
    /// property.
    /// </summary>
    public int _selectedPortalEntry;
    public int SelectedPortalEntry 
    {
        get { return _selectedPortalEntry; }
        set
        {
            // Values wrap. With 4 slots, setting -1 gives 3 and setting 4 gives 0. With an empty
            // array, -1 stays -1 because the second test compares it against -1.
            if(value < 0)
            {
                value = _worldPortalSlots.Length -1;
            }
            if(value > _worldPortalSlots.Length -1)
            {
                value = 0;
            }
            _selectedPortalEntry = value;
        }
    }

    [ContextMenu("Allocate World Portal Data")]
    public void Allocate_PortalData()
    {
        ScriptableMapData[] _blankPortalEntry = Resources.LoadAll<ScriptableMapData>("_PREFAB/_ENTITY/_PORTAL/_WORLDPORTAL/");
        _worldPortalSlots = _blankPortalEntry;
    }

    private AudioSource[] _cachedAudioSources = null;
    [SerializeField] private Collider _worldPortalCollider = null;
    private void Awake() 
    {
        _cachedAudioSources = GetComponentsInChildren<AudioSource>();
    }
    #region Update Sound
    private void Update()
    {
        _worldPortalCollider.enabled = Player._mainPlayer != null && Player._mainPlayer._waypointAttunements.Count > 0;

        if(Player._mainPlayer != null && Player._mainPlayer._isHostPlayer == true)
        {
            for(int i = 0; i < _cachedAudioSources.Length; i++)
            {
                _cachedAudioSources[i].mute = Player._mainPlayer.gameObject.scene != this.gameObject.scene;
            }
        }
    }
    #endregion
}
