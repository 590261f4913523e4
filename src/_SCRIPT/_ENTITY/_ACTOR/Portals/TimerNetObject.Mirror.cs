/*
 * Drives a networked object that alternates between on and off on a timer run on the server. It
 * also mutes its audio on the local machine. OnStartServer schedules Init_Object to run
 * repeatedly, and each call fires the _on or _off trigger in turn through NetworkAnimator. With
 * the defaults, the triggers go _on at 0.4 s, _off at 1.4 s and _on again at 2.4 s. Update runs on
 * every instance and mutes all cached sources when needed.
 */
using Mirror;
using UnityEngine;

public class TimerNetObject : NetworkBehaviour 
{
    [Header("Timer Net Object")]
    #region Variables
        [SerializeField] private NetworkAnimator _netAnimator = null;
        [SerializeField] private float _repeatRate = 1f;
        [SerializeField] private float _intializeTimer = 0.4f;
        private bool _isInit = false;

    [Header("Audio")]
    [SerializeField] private AudioSource[] _aSrcCache = null;
    [SerializeField] private bool _hardDisableASrc = false;
    #endregion

    #region Awake / Start
    private void Awake() 
    {
        // This replaces any array set in the inspector. Passing true also collects sources on
        // inactive children, so they are muted as well.
        _aSrcCache = GetComponentsInChildren<AudioSource>(true);
    }

    public override void OnStartServer() 
    {
        base.OnStartServer();
        InvokeRepeating("Init_Object", _intializeTimer, _repeatRate);    
    }
    #endregion

    #region Timer Behavior
    [ServerCallback]
    private void Init_Object()
    {
        if(_netAnimator != null)
        {
            if(_isInit == false)
            {
            _netAnimator.SetTrigger("_on");
            // _isInit holds which trigger fires next. It starts false, so the first trigger is
            // always _on.
            _isInit = true;  
            }
            else
            {
            _netAnimator.SetTrigger("_off");
            _isInit = false;     
            }
        }
    }
    #endregion

    #region Update
    private void Update() 
    {
        // Sources are muted while the main player is buffering, while the host's player is in
        // another scene, or when _hardDisableASrc is set.
        bool muteOrNotMute = Player._mainPlayer && Player._mainPlayer._bufferingStatus || 
        Player._mainPlayer && Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene || 
        _hardDisableASrc == true;
        for(int i = 0; i < _aSrcCache.Length; i++)
        {
            _aSrcCache[i].mute = muteOrNotMute;
        }    
    }
    #endregion
}
