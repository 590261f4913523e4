/*
 * Mutes another player's sounds on this client whenever the local main player is in a different
 * map instance or is buffering. Awake finds the sibling Player, Start gathers every child
 * AudioSource, and Update re-applies the mute state on each frame. The remaining fields are
 * sources and clips assigned in the inspector.
 */
using Mirror;
using UnityEngine;

public class PlayerSound : NetworkBehaviour
{
    Player _player;

    /// <summary>
    /// Stays null until Start fills it. Sources added under this object later are not covered until
    /// ReCache_AudioSources runs again.
    /// </summary>
    AudioSource[] _cachedAudioSources = null;

    private void Awake()
    {
        _player = GetComponent<Player>();
    }

    private void Start()
    {
        ReCache_AudioSources();
    }

    private void Update()
    {
        Handle_AudioSourceCheck();
    }

    void Handle_AudioSourceCheck()
    {
        // With no main player yet, every source keeps whatever mute state it already had.
        if(!Player._mainPlayer) return;
        // The local player's own sounds are never touched by this check.
        if (isLocalPlayer) { return; }

        // Example: main player in instance A, this player in B gives false, so all sources are
        // muted; same instance while the main player is buffering also mutes.
        bool _audioStatus = Player._mainPlayer.Network_playerMapInstance == _player.Network_playerMapInstance && !Player._mainPlayer._bufferingStatus;

        for (int i = 0; i < _cachedAudioSources.Length; i++)
        {
            // Unity's bool conversion is false for destroyed sources, so entries removed since
            // caching are skipped.
            if (!_cachedAudioSources[i]) { continue; }
            _cachedAudioSources[i].mute = !_audioStatus;
        }

    }

    /// <summary>
    /// Passing true includes sources on inactive children, so they are muted before they are
    /// enabled.
    /// </summary>
    public void ReCache_AudioSources() { _cachedAudioSources = GetComponentsInChildren<AudioSource>(true); }


    [Header("General Audio")]
    public AudioSource _aSrcGeneral = null;
    public AudioSource _aSrcJump = null;
    public AudioSource _aSrcCombat = null;
    public AudioClip[] _generalSounds;
    [Space]
    public AudioClip _teleport = null;
    public AudioClip _warp = null;
    public AudioClip _attributeGlyph = null;
    public AudioClip _equipSound = null;
    public AudioClip _unEquipSound = null;
    public AudioClip _purchaseItemSound = null;
    public AudioClip _pickupKeySound = null;

    [Header("Footstep Audio")]
    public AudioSource _aSrcFootstep = null;
    public AudioClip[] _footstepSounds;
    public AudioClip _waterWalkStep = null;

    public AudioClip[] _landSounds;

    [Header("Water Enter/Exit Audio")]
    public AudioClip _waterEnter = null;
    public AudioClip _waterExit = null;

    [Header("Combat Audio")]
    public AudioClip _airAttackInitSound = null;
    public AudioClip _weaponQuickSwitchSfx = null;
    public AudioClip _knockbackSlapSfx = null;
    public AudioClip _lowHealthPulseSfx = null;
    public AudioClip _lowHealthWarning = null;
    public AudioClip _pvpFlagSound = null;
    public AudioClip _pvpOffSound = null;

    [Header("Targeting Audio")]
    public AudioSource _aSrcTargeting = null;
    public AudioClip _lockonSound;
    public AudioClip _lockoutSound;

    [Header("Character Voice Audio")]
    [SyncVar] public float _voicePitch = 1;

    [Header("Lexicon Audio")]
    public AudioSource _aSrcLexicon = null;
    public AudioClip _lexiconBell;
    public AudioClip _lexiconOpen;
    public AudioClip _lexiconClose;

    [Header("Interaction Audio")]
    public AudioSource _aSrcItemPickup = null;
    public AudioSource _aSrcInteractBlip = null;
    public AudioClip _portalInteract = null;

    [Header("Quest Audio")]
    public AudioClip _questAcceptSfx = null;
    public AudioClip _questTurnInSfx = null;
    public AudioClip _questAbandonSfx = null;
    public AudioClip _questProgressTick = null;
    public AudioClip _questProgressComplete = null;

    [Header("Dynamic UI")]
    public AudioSource _aSrcPlayerUI = null;

    #region Weaver
    /// <summary>
    /// Assigning through this property passes the value to Mirror's SyncVar setter with dirty bit
    /// 1, unlike writing the field directly.
    /// </summary>
    public float Network_voicePitch { get => _voicePitch; set => GeneratedSyncVarSetter(value, ref _voicePitch, 1UL, null); }
    #endregion
}
