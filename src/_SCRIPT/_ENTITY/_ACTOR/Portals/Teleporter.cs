/*
 * Runs a local portal that moves players or creeps to a fixed point when they touch its trigger.
 * Enable_Teleporter and Disable_Teleporter switch the effects, sound and meshes and set
 * _isEnabled. Update keeps the visuals and audio in step with the main player's scene.
 * OnTriggerEnter does the move. Every switch and every teleport sets _teleportBuffer, and an
 * Invoke clears it 1.25 s later. While it is set, triggers are ignored, so an actor that arrives
 * on a linked pad is not sent straight back.
 */
using Mirror;
using UnityEngine;

public class Teleporter : MonoBehaviour 
{
    [Header("Local Teleporter Entity")]
    [SerializeField] private Transform _teleportPoint = null;
    [SerializeField] private GameObject _teleporterVisualContainer = null;
    [SerializeField] private ParticleSystem _teleporterEffect = null;

    [SerializeField] private bool _allowCreeps = false;
    /// <summary>
    /// Public and read by Start, so the state set in the scene decides whether the portal begins on
    /// or off.
    /// </summary>
    public bool _isEnabled = false;
    /// <summary>
    /// While true, OnTriggerEnter does nothing; Reset_TeleportBuffer clears it.
    /// </summary>
    private bool _teleportBuffer = false;

    private AudioSource _aSrc = null;
    #region Start & Update
    private void Awake() 
    {
        _aSrc = GetComponentInChildren<AudioSource>();    
    }
    private void Start() 
    {
        if(_isEnabled == false)
        {
            Disable_Teleporter();
        }
        else
        {
            Enable_Teleporter();
        }
    }

    private void Update() 
    {
        if(Player._mainPlayer != null)
        {
           if(Player._mainPlayer._isHostPlayer == true)
            {
                // The host can have several scenes loaded, so it mutes this portal whenever the
                // host's own player is in a different scene.
                _aSrc.mute = Player._mainPlayer != null && Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene;

                if(_isEnabled == true)
                {
                    _teleporterVisualContainer.SetActive(Player._mainPlayer != null && Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene == this.gameObject.scene);
                }
                else
                {
                    _teleporterVisualContainer.SetActive(false);
                }
            }
            else
            {
                // Non-host clients only show the visuals while the portal is enabled and do not
                // check the scene.
                _teleporterVisualContainer.SetActive(_isEnabled);
            }
        }
        
    }
    #endregion

    #region On Disable & Enable 
    [ContextMenu("Enable Teleporter")]
    public void Enable_Teleporter()
    {
        _teleporterVisualContainer.SetActive(true);
        _teleporterEffect.Play();
        // Play is called only when the source is active, because playing an AudioSource on an
        // inactive object is not allowed.
        if(_aSrc.isActiveAndEnabled == true)
            _aSrc.Play();

        _isEnabled = true;
        // Setting the buffer here also blocks teleports for 1.25 s after the portal turns on. For
        // example, enabling at t = 10 s makes triggers work again at t = 11.25 s.
        _teleportBuffer = true;
        // Every MeshRenderer under the portal is turned back on. Disable_Teleporter does not turn
        // them off; it only hides the visual container.
        MeshRenderer[] _meshCache = GetComponentsInChildren<MeshRenderer>();
        for(int i = 0; i < _meshCache.Length; i++)
        {
            _meshCache[i].enabled = true;
        }
        Invoke("Reset_TeleportBuffer", 1.25f);
    }

    [ContextMenu("Disable Teleporter")]
    public void Disable_Teleporter()
    {
        _teleporterVisualContainer.SetActive(false);
        _teleporterEffect.Stop();
        _aSrc.Stop();
        _isEnabled = false;
        _teleportBuffer = true;
        Invoke("Reset_TeleportBuffer", 1.25f);

    }
    #endregion

    #region On Trigger Enter
    private void OnTriggerEnter(Collider other) 
    {
        if(_isEnabled == false)
            return;

        if(_teleportBuffer == true)
            return;

        if(other.gameObject.GetComponent<Player>())
        {
            Player _player = other.gameObject.GetComponent<Player>();
            PlayerVisual _playerVis = _player.GetComponent<PlayerVisual>();
            CharacterController _pCC = _player.GetComponent<CharacterController>();

            if(_player._currentPlayerCondition != PlayerCondition.ACTIVE)
                return;

            if(_player._bufferingStatus == true)
                return;

            // The spawn buffer and the teleport effect are applied on every instance that sees the
            // contact, so remote copies of the player show the effect too.
            _player._spawnBuffer = 0.45f;
            _playerVis.Init_TeleportEffect();
            

            // Only the owning client moves its own player. Other instances stop here and do not
            // set the buffer.
            if(_player.isLocalPlayer == false)
                return;

            // The CharacterController is switched off around the move because, while enabled, it
            // would overwrite a position set directly on the transform.
            _pCC.enabled = false;
            _player.transform.SetPositionAndRotation(_teleportPoint.position, _teleportPoint.rotation);
            CameraFunction._current.CameraReset();
            _pCC.enabled = true;

            _teleportBuffer = true;
            Invoke("Reset_TeleportBuffer", 1.25f);
         }

         if(other.gameObject.GetComponent<Creep>())
         {
            if(_allowCreeps == false)
                 return;

             Creep _creep = other.gameObject.GetComponent<Creep>();

             if(_creep._currentCreepCondition != CreepCondition.ACTIVE)
                return;

            // Creeps are moved only on the server instance, and only when _allowCreeps is set.
            if(_creep.isServer == false)
                 return;

            _creep.transform.SetPositionAndRotation(_teleportPoint.position, _teleportPoint.rotation);

            _teleportBuffer = true;
            Invoke("Reset_TeleportBuffer", 1.25f);
         }
     }
    #endregion

    #region Reset Teleport Buffer
    private void Reset_TeleportBuffer() => _teleportBuffer = false;
    #endregion

}
