using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuestListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler {
	private Player _player;
	private PlayerQuesting _pQuest;
	private PlayerStats _pStats;

	[Header("Quest Data Entry")]
	public ScriptableQuest _scriptableQuest = null;
	public Image _highlightImage = null;
	public bool _cannotAcceptQuest = false;

	[Space]
	public Image _questIconImage = null;
	public Sprite _questIco_oneTime = null;
	public Sprite _questIco_finished = null;
	public Sprite _questIco_repeatable = null;
	public Sprite _questIco_undergoing = null;
	public Sprite _questIco_locked = null;

	// Called when the player clicks on the item listing.
	public void OnPointerDown(PointerEventData eventData) {
		QuestSelectionManager._current.Select_QuestEntry(_dataID);
	}

	// Called when the mouse moves onto the item listing.
	public void OnPointerEnter(PointerEventData eventData) {
		_isHighlighted = true;
	}

	// Called when the mouse moves off the item listing.
	public void OnPointerExit(PointerEventData eventData) {
		_isHighlighted = false;
	}
	// Start is called before the first frame update
	void Start() {
		_highlightImage.enabled = false;
	}

	void Update() {
		_highlightImage.enabled = _isHighlighted;

		if(!_player) {
			_player = Player._mainPlayer;
		}
		if(!_pQuest) {
			_pQuest = _player.GetComponent<PlayerQuesting>();
		}
		if(!_pStats) {
			_pStats = _player.GetComponent<PlayerStats>();
		}

		// This is the process of checking whether or not the player is able to accept this quest.
		// If pass by this process, then the quest becomes active. Otherwise, the quest would either be locked
		// or is finished.
		_cannotAcceptQuest = Is_PlayerIneligible();
		GetComponent<MenuElement>().isEnabled = !_cannotAcceptQuest;

		// If the player is deemed ineligible, then dont do anything to this entry, saves on processing power.
		if(_cannotAcceptQuest) {
			return;
		}
		else {
			// Set the icon to correspond to the quest's type on default.
			switch (_scriptableQuest._questType) {
				case QuestType.SINGLE:
					_questIconImage.sprite = _questIco_oneTime;
					break;

				case QuestType.REPEATABLE:
					_questIconImage.sprite = _questIco_repeatable;
					break;
			}

			// Set the quest color to corresponding to whether the player is already done with this quest, or not.
			_dataNameText.color = Color.white;

			// Display quest name to correspond to its level compared to player's level.
			/// Level color check start from bright green.
			int _levelGap = (_scriptableQuest._questLevel - _pStats._currentLevel);
			if (_levelGap <= -3) {
				_dataNameText.text = string.Format("<color=#afff00>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}
			/// Level check to green.
			if (_levelGap <= -5) {
				_dataNameText.text = string.Format("<color=lime>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}
			/// Level check to gray.
			if (_levelGap <= -8) {
				_dataNameText.text = string.Format("<color=#c0c0c0>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}

			// Level check to yellow.
			// Level check to orange.
			// Level check to red.
			if (_levelGap > -3) {
				_dataNameText.text = string.Format("<color=yellow>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}
			if (_levelGap >= 3) {
				_dataNameText.text = string.Format("<color=orange>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}
			if (_levelGap >= 5) {
				_dataNameText.text = string.Format("<color=red>{0} (lv-{1})</color>", _scriptableQuest._questName, _scriptableQuest._questLevel);
			}

			for (int i = 0; i < _pQuest._scriptableQuests.Count; i++) {
				if (_scriptableQuest == _pQuest._scriptableQuests[i]) {
					// Quest is currently undergoing.
					_questIconImage.sprite = _questIco_undergoing;
					if (_pQuest._questProgressData[i]._questComplete == true) {
						// Quest is finished the entry.
						_questIconImage.sprite = _questIco_finished;
						_dataNameText.color = Color.green;
						_dataNameText.text += " [COMPLETE]";
					}
					else {
						// Quest is simply in progress.
						_dataNameText.color = Color.white;
						_dataNameText.text += " [IN PROGRESS]";
					}
				}
			}
		}
	}

	// Check whether or not the player is eligible in accepting this quest.
	private bool Is_PlayerIneligible() {
		if (_scriptableQuest._questLevel > _pStats._currentLevel) {
			return true;
		}
		else if (_scriptableQuest._requireNoviceClass && _pStats._class != null) {
			return true;
		}
		else if (_scriptableQuest._baseClassRequirement && _pStats._class != _scriptableQuest._baseClassRequirement && _pStats._class != null) {
			return true;
		}
		else if (_scriptableQuest._raceRequirement && _player.GetComponent<PlayerVisual>()._playerRaceModel._scriptablePlayerRace != _scriptableQuest._raceRequirement) {
			return true;
		}
		for (int i = 0; i < _scriptableQuest._preQuestRequirements.Length; i++) {
			if (!_pQuest._finishedQuests.ContainsKey(_scriptableQuest._preQuestRequirements[i]._questName)) return true;
		}

		return false;
	}
}
