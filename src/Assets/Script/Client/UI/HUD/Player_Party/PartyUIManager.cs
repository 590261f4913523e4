/*
 * Keeps the local player's party HUD in step with the network every frame. It reads the main
 * player's networked party object and uses it to show or hide the panel. A fixed pool of entry
 * widgets is matched to the party's synced peer list. Unused entries sit in an empty container at
 * zero scale, and assigned ones move to the visible container. The accept and decline buttons send
 * the invite answer to the server as commands on the main player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyUIManager : MonoBehaviour
{
  [Header("Party UI Management")]
  [SerializeField] private CanvasGroup _partyPanelGroup = null;

  public MenuElement _partyInviteElement = null;
  public Text _invitedByPrompt = null;
  public Button _acceptInviteButton;
  public Button _declineInviteButton = null;
  [Space]
  public PartyObjectBehavior _partyObject = null;
  public PartyUIDataEntry[] _partyDataEntries = new PartyUIDataEntry[5];
  [Space]
  public Transform _partyDataEntryContainer = null;
  public Transform _emptyEntryContainer = null;

  [Header("Audio")]
  [SerializeField] private AudioSource _aSrc = null;
  [SerializeField] private AudioClip _partyFormSfx;
  [SerializeField] private AudioClip _partyJoinSfx;

  public static PartyUIManager _current;
  private void Awake() 
  {
    PartyUIManager._current = this;
    _acceptInviteButton.onClick.AddListener(AcceptPartyInvite);
    _declineInviteButton.onClick.AddListener(DeclinePartyInvite);
  }
  private void AcceptPartyInvite() => Player._mainPlayer.Cmd_SetPartyInviteCondition(PartyInviteStatus.ACCEPTED);
  private void DeclinePartyInvite() => Player._mainPlayer.Cmd_SetPartyInviteCondition(PartyInviteStatus.DECLINED);
  private void Update() => Handle_PartyUIDisplay();
  private void Handle_PartyUIDisplay() 
  {
    // In solo mode the component turns itself off, so Update stops running until something enables
    // it again.
    if(AtlyssNetworkManager._current._soloMode) 
    {
      base.enabled = false;
      return;
    }

    if(!Player._mainPlayer) 
      return;

    // `_partyObject` still holds last frame's value here, so the form sound plays only on the
    // frame a party first appears.
    if(!_partyObject && Player._mainPlayer.Network_partyObject) 
    {
      _aSrc.PlayOneShot(_partyFormSfx, 0.45f);
    }

    _partyObject = Player._mainPlayer.Network_partyObject;

    if(!_partyObject) 
    {
      _partyPanelGroup.alpha = 0f;
    } 
    else 
    {
      // The panel is only faded out while zone selection is open; interactable and blocksRaycasts
      // below still depend on whether a party exists.
      if(ZoneSelectionManager._current._isOpen) 
      {
        _partyPanelGroup.alpha = 0f;
      } 
      else 
      {
        _partyPanelGroup.alpha = 1f;
      }
    }
    
    _partyPanelGroup.interactable = _partyObject;
    _partyPanelGroup.blocksRaycasts = _partyObject;

    // The first pass frees entries whose player left the party or is in a different one. It stops
    // after one such entry, so any others are freed on later frames. Entries with no player are
    // cleared again every frame.
    for(int i = 0; i < _partyDataEntries.Length; i++) 
    {
      if(_partyDataEntries[i]._player && !_partyDataEntries[i]._player.Network_partyObject) 
      {
        Clear_PartyDataEntry(_partyDataEntries[i]);
        break;
      }
      if(_partyDataEntries[i]._player && _partyDataEntries[i]._player.Network_partyObject != Player._mainPlayer.Network_partyObject) 
      {
        Clear_PartyDataEntry(_partyDataEntries[i]);
        break;
      }
      if(_partyDataEntries[i]._player) 
        continue;
      
      Clear_PartyDataEntry(_partyDataEntries[i]);
    }
    
    if(!_partyObject) 
    {
      for(int p = 0; p < _partyDataEntries.Length; p++) 
        if(_partyDataEntries[p]._player) 
        {
          Clear_PartyDataEntry(_partyDataEntries[p]);
        }
    } 
    else 
    {
      // Each peer other than the main player goes into the first empty slot. After that, the
      // existence check skips it for every later slot. Peers beyond the pool size get no entry.
      for(int a = 0; a < _partyObject._syncPartyPeers.Count; a++) 
      {
        Player _foundPartyPeer = _partyObject._syncPartyPeers[a];
        if(_foundPartyPeer == Player._mainPlayer) 
          continue;

        for(int d = 0; d < _partyDataEntries.Length; d++) 
        {
          if(_partyDataEntries[d]._player) 
            continue;

          bool _isExists = false;
          for(int i = 0; i < _partyDataEntries.Length; i++) 
            if(_partyDataEntries[i]._player == _foundPartyPeer) 
            {
              _isExists = true;
              break;
            }

          if(_isExists) 
            continue;

          _partyDataEntries[d]._player = _foundPartyPeer;
          _partyDataEntries[d]._netID = _foundPartyPeer.netIdentity;
          _partyDataEntries[d].transform.SetParent(_partyDataEntryContainer);
          _partyDataEntries[d].transform.localScale = Vector3.one;
        }
      }
    }
  }
  /// <summary>
  /// A null player marks the slot as free for the fill loop.
  /// </summary>
  private void Clear_PartyDataEntry(PartyUIDataEntry _entry) 
  {
    _entry.transform.SetParent(_emptyEntryContainer);
    _entry.transform.localPosition = Vector3.zero;
    _entry.transform.localScale = Vector3.zero;
    _entry._player = null;
    _entry._netID = null;
  }
}
