/*
 * Marks a map waypoint as attuned for the main player, and plays the attuned effects and sounds.
 * At Start, the waypoint is attuned if the player's saved attunement list already holds this map's
 * _mapLockID. Otherwise the main player touching the trigger adds the ID, saves the profile and
 * posts chat messages. Update hides the unattuned visual once attuned.
 */
using UnityEngine;

public class WorldPortalWaypoint : MonoBehaviour
{
    [Header("World Portal Waypoint")]
    public ScriptableMapData _scriptMapData = null;
    public bool _isAttuned = false;

    [Header("Visual")]
    [SerializeField] private GameObject _unattunedVisualObject = null;
    [SerializeField] private ParticleSystem _initAttuneEffect = null;
    [SerializeField] private ParticleSystem _attunedEffect = null;
    [SerializeField] private ParticleSystem[] _attunedTorches = null;

    [Space()]
    [SerializeField] private AudioSource _attunedAsrc = null;
    [SerializeField] private AudioSource _unattunedAsrc = null;
    [SerializeField] private AudioSource _initAttunementAsrc = null;

    #region Initialize / Update Attunement Status
    private void Start() 
    {
        // If there is no main player yet, the waypoint stays unattuned and can only become attuned
        // through the trigger.
        if(Player._mainPlayer == null)
            return;

        if(_scriptMapData == null)
        {
            this.enabled = false;
            return;
        }

        for(int i = 0; i < Player._mainPlayer._waypointAttunements.Count; i++)
        {
            if(Player._mainPlayer._waypointAttunements[i] != _scriptMapData._mapLockID)
                continue;
            
            _isAttuned = true;
            break;
        }

        if(_isAttuned == true)
        {
            Init_AttuneEffect();
        }
    }

    private void Update() 
    {
        _unattunedVisualObject.SetActive(!_isAttuned);
    }
    #endregion

    #region On Trigger Enter
    private void OnTriggerEnter(Collider other) 
    {
        if(_isAttuned == true)
        return;

        if(Player._mainPlayer == null)
        return;

        if(Player._mainPlayer._bufferingStatus == true)
        return;

        if(other.GetComponentInParent<Player>() == null)
        return;

        Player _player = other.GetComponentInParent<Player>();

        // Only the local main player's own collider counts; other players walking in have no
        // effect here.
        if(_player != Player._mainPlayer)
        return;

        _isAttuned = true;
        // The ID is added to the list before saving, so the profile save includes the new
        // attunement.
        Player._mainPlayer._waypointAttunements.Add(_scriptMapData._mapLockID);
        ProfileDataManager._current.Save_ProfileData();
        Player._mainPlayer._cB.Init_GameLogicMessage("Attuned World Portal Waypoint.");
        Player._mainPlayer._cB.New_ChatMessage("<color=yellow>Attuned the " + _scriptMapData._mapCaptionTitle + " Waypoint!");

        Init_AttuneEffect();
    }
    #endregion

    #region Attunement Effect
    private void Init_AttuneEffect()
    {
        foreach(ParticleSystem _pSys in _attunedTorches)
        {
            if(_pSys == null)
                continue;
            
            _pSys.Play();
        }
        _initAttuneEffect.Play();
        _attunedEffect.Play();
        
        // The one-shot attunement sound is skipped while the player is buffering, such as when
        // attunement is restored at Start. The looping attuned sound still plays.
        if(Player._mainPlayer._bufferingStatus == false)
        _initAttunementAsrc.Play();
        
        _attunedAsrc.Play();
        _unattunedAsrc.Stop();
    }
    #endregion
}
