/*
 * A networked chest drop whose hidden and open flags are server-owned Mirror SyncVars. The hook
 * methods play the appear and open effects and the animator states wherever the values change,
 * while Update on every copy derives colliders and scale from the two flags. The server drives the
 * cycle: Appear_Chest reveals the chest, and Update hides an opened chest again after 2.5 seconds.
 * When _chestResetTimer is above zero, a hidden chest reappears closed after that many seconds.
 */
using UnityEngine;
using Mirror;

public class ItemDropEntity_Chest : ItemDropEntity
{
	[Header("Chest Visuals / Colliders")]
    [SerializeField] private Animator _animator = null;
    [SerializeField] private AudioSource _chestAppearASrc = null;
    [SerializeField] private ParticleSystem _chestAppearEffect = null;
    [SerializeField] private GameObject _closedChestCollider = null;
    [SerializeField] private GameObject _openChestCollider = null;
    [SerializeField] private Collider _interactableCollider = null;
    [SerializeField] private LerpScale _visualScaler = null;

    /// <summary>
    /// Starts hidden, so a chest stays invisible and has no colliders until the server reveals it.
    /// </summary>
    [SyncVar(hook = nameof(On_ChestHidden))] public bool _isChestHidden = true;
    [SyncVar(hook = nameof(On_ChestOpen))] public bool _isChestOpen = false;
    
    [Header("Chest Parameters")]
    [SerializeField] [Range(0f, 99.9f)] private float _chestResetTimer = 0f;

    private float _currentResetTimer = 0f;

    [SerializeField] private AudioSource _chestOpenASrc;
    [SerializeField] private ParticleSystem _chestOpenEffect;

    private float _chestOpenToResetTimer = 2.5f;

    private void On_ChestHidden(bool _oldBool, bool _newBool)
	{
        // Skips effects for a chest in a scene other than the host player's own scene.
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene) {
            return;
        }
        
        if (!_newBool) {
            _chestAppearEffect.Play();
            _chestAppearASrc.Play();
        }
	}

    private void On_ChestOpen(bool _oldBool, bool _newBool)
	{
        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != this.gameObject.scene) {
            return;
        }
        
        if (_newBool) {
            _animator.CrossFade("Chest_Open", 0f, 0);
            _chestOpenEffect.Play();
            _chestOpenASrc.Play();
        } else {
            // Closing fades over 0.2 seconds; opening snaps with a zero fade.
            _animator.CrossFade("Chest_Closed", 0.2f, 0);
        }
	}

    protected override void OnValidate()
	{
		base.OnValidate();

        if (_chestResetTimer < 0f)
		{
            _chestResetTimer = 0;
		}
	}

    [ServerCallback]
    public void Appear_Chest()
	{
        if (!NetworkServer.active) { return; }
        Network_isChestHidden = false;
    }

    private void Update()
    {
        // Interaction is only possible while the chest is both visible and closed.
        _interactableCollider.enabled = (!_isChestHidden && !_isChestOpen);

        if (_isChestHidden) {
            // Hidden chests shrink to zero width and depth through LerpScale and drop both solid
            // colliders.
            _visualScaler.setScale = new Vector3(0, 2.5f, 0);
            _closedChestCollider.SetActive(false);
            _openChestCollider.SetActive(false);
            // Only the server accumulates hidden time. For example, with _chestResetTimer at 10
            // the chest comes back closed after about 10 seconds hidden. A value of 0 disables the
            // reset.
            if (_chestResetTimer > 0 && _currentResetTimer != _chestResetTimer && isServer) {
                _currentResetTimer += Time.deltaTime;
            }

            if (_chestResetTimer > 0 && _currentResetTimer >= _chestResetTimer && isServer) {
                Network_isChestHidden = false;
                Network_isChestOpen = false;
            }
        } else {
            _visualScaler.setScale = Vector3.one;
            _closedChestCollider.SetActive(!_isChestOpen);
            _openChestCollider.SetActive(_isChestOpen);
            // Any visible frame restarts the hidden-time count from zero.
            _currentResetTimer = 0;
        }

        // hides the chest again shortly after it has been opened
        if (_isChestOpen && !_isChestHidden && isServer) {
            // Counts down 2.5 seconds on the server, then restores the 2.5 for the next opening
            // and hides the chest.
            if (_chestOpenToResetTimer > 0) {
                _chestOpenToResetTimer -= Time.deltaTime;
            } else {
                _chestOpenToResetTimer = 2.5f;
                Network_isChestHidden = true;
            }
        }
    }

    #region Weaver
    /// <summary>
    /// Writes go through Mirror's generated setter with dirty bits 1 and 2, which marks the field
    /// for sync and invokes the matching hook.
    /// </summary>
    public bool Network_isChestHidden { get => _isChestHidden; set => GeneratedSyncVarSetter(value, ref _isChestHidden, 1UL, On_ChestHidden); }
    public bool Network_isChestOpen { get => _isChestOpen; set => GeneratedSyncVarSetter(value, ref _isChestOpen, 2UL, On_ChestOpen); }
    #endregion
}
