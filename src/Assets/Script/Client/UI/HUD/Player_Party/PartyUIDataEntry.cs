/*
 * Copies one party member's name, level, health and mana fill, class icon, race avatar, PvP tag
 * and leader crown into a party list row every frame. The row stays idle until both _player and
 * _netID are assigned, and it clears both itself once that player has no party object. In solo
 * mode the component disables itself.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class PartyUIDataEntry : MonoBehaviour
{
  [Header("Party UI Data Entry")]
  public Player _player = null;

  public NetworkIdentity _netID = null;
  [Space]
  [SerializeField] private Text _playerNameText = null;
  [SerializeField] private Text _playerLevelCounterText = null;
  [SerializeField] private GameObject _playerVersusTagObject = null;
  [SerializeField] private GameObject _partyLeaderCrownObject = null;
  [SerializeField] private Image _raceAvatar = null;
  [SerializeField] private Image _healthbarFill = null;
  [SerializeField] private Image _manabarFill = null;
  [SerializeField] private Image _classIcon = null;

  private void Update() 
  {
    if(AtlyssNetworkManager._current._soloMode) 
    {
      base.enabled = false;
      return;
    }

    if(!Player._mainPlayer) 
      return;
    if(!Player._mainPlayer.Network_partyObject) 
      return;

    if(!_player || !_netID) 
      return;

    // Clearing both references here makes later frames stop at the null check above until
    // something assigns them again.
    if(!_player.Network_partyObject) 
    {
      _player = null;
      _netID = null;
      return;
    }

    _playerNameText.text = string.Format("{0}", _player._nickname) ?? "";
    _playerLevelCounterText.text = string.Format("{0}", _player._pStats._currentLevel);
    // Each fill is current over maximum, so 30 of 120 health gives 0.25.
    _healthbarFill.fillAmount = (float)_player._statusEntity._currentHealth / (float)_player._pStats._statStruct._maxHealth;
    _manabarFill.fillAmount = (float)_player._statusEntity._currentMana / (float)_player._pStats._statStruct._maxMana;
    if(_player._pStats._class) 
    {
      _classIcon.sprite = _player._pStats._class._classIcon;
    }
    else 
    {
      _classIcon.sprite = GameManager._current._statLogics._emptyClassEmblem;
    }
    if(_player._pVisual._playerRaceModel) 
    {
      _raceAvatar.sprite = _player._pVisual._playerRaceModel._scriptablePlayerRace._raceAvatar;
    }
    _playerVersusTagObject.SetActive(_player._pPvp._currentVersusCondition == VersusCondition.PVP);
    // The crown shows only when the party object names this row's player as its leader.
    _partyLeaderCrownObject.SetActive(_player.Network_partyObject.Network_partyLeaderPlayer == _player);
  }
}
