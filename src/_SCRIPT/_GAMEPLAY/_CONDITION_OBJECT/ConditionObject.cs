/*
 * Shows a pooled visual and sound for a condition on a StatusEntity, and returns itself to the
 * pool. Each time it is enabled, the pool timer is reset and the sounds are scheduled for 0.05 s
 * later. Each frame, visuals and audio are hidden or muted when the entity is not where the local
 * viewer can see it. For creeps, the object's height follows the creep's targeter offset. When
 * _returnToPoolEarly is set, the object returns to the pool after _setReturnToPoolTimer seconds.
 */
using Mirror;
using UnityEngine;

public class ConditionObject : MonoBehaviour
{
    [Header("Condition Object Display")]
    [SerializeField] private GameObject _visualContainer = null;
    public StatusEntity _statusEntity;

    [SerializeField] private float _setReturnToPoolTimer = 0f;
    [SerializeField] private bool _returnToPoolEarly = false;
    private float _returnToPoolTimer = 0f;
    private AudioSource[] _aSrcCache;

    private void OnEnable() => Init_ConditionObjectBehavior();

    private void Update() => ConditionObject_OnUpdate();

    #region On Awake
    private void Awake() 
    {
        _aSrcCache = GetComponentsInChildren<AudioSource>();

        for(int i = 0; i < _aSrcCache.Length; i++)
        {
            // playOnAwake is turned off because PlaySound starts the sources itself; doppler is
            // removed from them too.
            _aSrcCache[i].playOnAwake = false;
            _aSrcCache[i].dopplerLevel = 0f;
        }    
    }
    #endregion

    #region On Enable
    public virtual void Init_ConditionObjectBehavior()
    {
       _returnToPoolTimer = 0f;
       Invoke("PlaySound", 0.05f); // play after we cull so we don't hear a sudden burst of sound.
    }
    #endregion

    #region On Sound Init
    private void PlaySound()
    {
        if(Player._mainPlayer == null)
        return;

        if(Player._mainPlayer._bufferingStatus == true)
        return;

        if(_statusEntity == null)
        return;
        
        if(_statusEntity._isPlayer != null && _statusEntity._isPlayer._bufferingStatus == true)
            return;

        // Sound plays only when the affected player is in the same map instance as the main
        // player. Entities that are not players skip this test.
        if(_statusEntity._isPlayer != null && _statusEntity._isPlayer.Network_playerMapInstance != Player._mainPlayer.Network_playerMapInstance)
            return;

        for(int i = 0; i < _aSrcCache.Length; i++)
        {
            // Sources on inactive children are skipped. Each active source is restarted, so a
            // reused pooled object plays from the start.
            if(_aSrcCache[i].gameObject.activeInHierarchy == false)
            continue;

            _aSrcCache[i].Stop(); // stop the audio source before we play it again.
            _aSrcCache[i].Play();
        }
    }
    #endregion

    #region On Update 
    public virtual void ConditionObject_OnUpdate()
    {
        if(Player._mainPlayer == null)
        return;

        if(_statusEntity == null)
        return;

        // The host culls by scene. A remote client culls a player's condition only by whether that
        // player has a map instance. Entities that are not players are not culled on clients.
        if(Player._mainPlayer._isHostPlayer == true)
        {
            Cull_ConditionObject(Player._mainPlayer.gameObject.scene == this.gameObject.scene);
        }
        else if(_statusEntity._isPlayer != null)
        {
            Cull_ConditionObject(_statusEntity._isPlayer.Network_playerMapInstance != null);
        }

        if(_statusEntity._isCreep != null)
        {
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, _statusEntity._isCreep._scriptCreep._generalCreepVisual._targeterOffset, this.transform.localPosition.z);
        }
        
        if(_returnToPoolEarly == true)
        {
                // For example, with _setReturnToPoolTimer = 2, the object returns on the first
                // frame after about 2 s. OnEnable resets the count when it is reused.
                _returnToPoolTimer += Time.deltaTime;
                if(_returnToPoolTimer >= _setReturnToPoolTimer)            
                {
                PoolManager._current.Init_ReturnObjectToContainer(this.gameObject); 
                this.gameObject.SetActive(false);
                }
        }
    }
    #endregion

    #region Object Culling 
    private void Cull_ConditionObject(bool _isTrue)
    {
        _visualContainer.SetActive(_isTrue);
        for(int i = 0; i < _aSrcCache.Length; i++)
        {
            if(_isTrue == false)
                _aSrcCache[i].Stop();
            else if(_aSrcCache[i].isPlaying == false && _aSrcCache[i].loop == true)
                _aSrcCache[i].Play();

            _aSrcCache[i].mute = !_isTrue;
        }    
    }
    #endregion
}
