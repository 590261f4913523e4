/*
 * Shows or hides a portal back to the local main player's recalled map instance, re-evaluated
 * every frame from Update. The portal opens only when that player has both a recalled spawn point
 * tag and a recalled map instance. The open flag drives the trigger collider, the particle and
 * sound effects, and the caption copied into the scene portal data. Interaction on the server is
 * gated by the same flag and sends the interacting player back to its recalled instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RecallPortal : MonoBehaviour, IInteractable
{
    [Header("Recall Portal")]
    public ScenePortalData _scenePortal;

    [SerializeField] private Collider _triggerCollider = null;
    [SerializeField] private ParticleSystem[] _portalParticleEffects = new ParticleSystem[2];
    [SerializeField] private AudioSource[] _portalSounds;

    /// <summary>
    /// Recomputed every frame by Handle_RecallPortal and read by Server_InteractObject as its gate.
    /// </summary>
    public bool _isPortalOpen = false;
    private float _commandBuffer = 0;
    
    private void Update() => Handle_RecallPortal();

    private void Handle_RecallPortal()
    {
        if (!Player._mainPlayer) { return; }

        Player _mainPlayer = Player._mainPlayer;
        

        if (_commandBuffer > 0)
        {
            _commandBuffer -= Time.deltaTime;
        }
        if (_commandBuffer < 0)
        {
            _commandBuffer = 0;
        }

        if (Player._mainPlayer._isHostPlayer)
        {
            // For a host, a portal in a different scene reports closed; the early return leaves
            // the collider and effects as the previous frame set them.
            if (Player._mainPlayer.gameObject.scene != gameObject.scene)
            {
                _isPortalOpen = false;
                return;
            }
        }


        _isPortalOpen = _mainPlayer._recalledSpawnPointTag != string.Empty && _mainPlayer._recalledMapInstance != string.Empty;
        _triggerCollider.enabled = _isPortalOpen;
        
        // A null instance name becomes an empty caption.
        _scenePortal._portalCaptionTitle = _mainPlayer._recalledMapInstanceName ?? "";


        // Toggle Particles On/Off
        SelfToggle_RecallPortalEffects();
    }
    public void Server_InteractObject(Mirror.NetworkIdentity _netID)
    {
        if (!_isPortalOpen) { return; }
        // The player comes from the interacting identity, not from Player._mainPlayer.
        Player _mainPlayer = _netID.GetComponent<Player>();
        _mainPlayer.Cmd_ReturnToRecalledInstance();
        _commandBuffer = 1f;
    }

        #region Toggle Recall Portal Effects
    /// <summary>
    /// Each frame, a closed portal stops everything, while an open one starts only effects that are
    /// idle, so repeated calls don't restart them.
    /// </summary>
    void SelfToggle_RecallPortalEffects()
    {
        if (!_isPortalOpen)
        {
            for (int i = 0; i < _portalParticleEffects.Length; i++)
            {
                _portalParticleEffects[i].Stop();
            }
            for (int i = 0; i < _portalSounds.Length; i++)
            {
                _portalSounds[i].Stop();
            }
        }
        else
        {
            for (int i = 0; i < _portalParticleEffects.Length; i++)
            {
                if (!_portalParticleEffects[i].isEmitting)
                {
                    _portalParticleEffects[i].Play();
                }
            }
            for (int i = 0; i < _portalSounds.Length; i++)
            {
                if (!_portalSounds[i].isPlaying)
                {
                    _portalSounds[i].Play();
                }
            }
        }
    }
        #endregion Toggle Recall Portal Effects
}
