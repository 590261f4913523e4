/*
 * Runs the quest selection panel that opens while the dialog prompt is QUEST. Create_QuestListing
 * builds one entry per eligible quest, and Update re-sorts those entries into their containers on
 * every frame. Update also sets the accept button from the selected quest's progress and eases the
 * experience bar toward the player's current ratio. Select_QuestEntry and OnQuestAccept share
 * _selectedIndex, _scriptableQuest and _commandBuffer. The player's questing and stats components
 * are found lazily in Update, so the listing and button methods assume they are already set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;

public class QuestSelectionManager : MonoBehaviour
{
    public static QuestSelectionManager _current = null;

    [Header("Quest Selection Management")]
    public MenuElement _questSelectionElement = null;
    private Player _mainPlayer = null;
    private PlayerQuesting _pQuest = null;
    private PlayerStats _pStats = null;

    [Space]
    [SerializeField] private GameObject _questSelectionPrefab = null;
    private readonly List<QuestListDataEntry> _questEntries = new List<QuestListDataEntry>();

    public ScriptableQuest _scriptableQuest = null;

    [SerializeField] private Transform _hiddenQuestSelectionContainer = null;

    public ScriptableQuest[] _scriptableQuests;
    [SerializeField] private Transform _questSelectionContainer = null;
    [SerializeField] private Transform _repeatableQuestContainer = null;

    /// <summary>
    /// Seconds left before OnQuestAccept will act again; it is set to 0.45 after a selection or an
    /// accept.
    /// </summary>
    float _commandBuffer = 0;
    public int _selectedIndex = 0;

    [Space]
    [SerializeField] private Button _questAcceptButton = null;
    [SerializeField] private Text _questAcceptButtonText = null;

    [Header("Experience Display")]
    [SerializeField] private Text _text_currentLevel = null;
    [SerializeField] private Text _text_experienceCounter = null;
    [SerializeField] private Image _barFill_experience = null;

    float _expFillAmount;

    /// <summary>
    /// Delay before the quest window is shown once the QUEST prompt appears; it is reset to 0.15
    /// whenever the prompt goes away.
    /// </summary>
    float _bufferToOpenWindow = 0.15f;

    private void Awake()
    {
        _current = this;
    }
    private void Start()
    {
        _questAcceptButton.onClick.AddListener(OnQuestAccept);
    }
    private void Update()
    {
        // Keeps the tab menu's quest panel mode matched to the dialog prompt on every frame.
        TabMenu._current._questPanelMode = DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.QUEST;

        // BANDAID FIXES FOR ACTIVATING QUEST WINDOW //

        if (DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.QUEST)
        {
            if (_bufferToOpenWindow > 0)
            {
                _bufferToOpenWindow -= Time.deltaTime;
            }
            else
            {
                // Shown only after the delay has counted down below zero, about 0.15 seconds after
                // the prompt appears.
                _questSelectionElement.gameObject.SetActive(true);
                _questSelectionElement.isEnabled = true;
            }
        }
        else
        {
            _questSelectionElement.gameObject.SetActive(false);
            _bufferToOpenWindow = 0.15f;
        }

        // BANDAID FIXES FOR ACTIVATING QUEST WINDOW //

        if (_commandBuffer > 0)
        {
            // Counts down to zero and clamps there, so OnQuestAccept's `> 0` check turns false
            // once the time has run out.
            _commandBuffer -= Time.deltaTime;
        }
        else
        {
            _commandBuffer = 0;
        }

        // While the element is disabled, no player lookup, listing or experience work runs.
        if (_questSelectionElement.isEnabled == false) return;

        if (_mainPlayer == null)
        {
            // The components are fetched starting on the frame after the player is found.
            _mainPlayer = Player._mainPlayer;
        }
        else
        {
            if (_pQuest == false) _pQuest = _mainPlayer.GetComponent<PlayerQuesting>();
            if (_pStats == false) _pStats = _mainPlayer.GetComponent<PlayerStats>();
            Handle_QuestSelectionConditions();

            Iterate_QuestListing();

            Handle_Expbar();
        }
    }
    /// <summary>
    /// Changes the button only when the selected quest is in the player's active list. In that case
    /// it treats _questProgressData as sharing indices with _scriptableQuests. For a quest that is
    /// not active, the text set by Select_QuestEntry stays.
    /// </summary>
    private void Handle_QuestSelectionConditions()
    {
        if (_scriptableQuest)
        {
            if (_pQuest._questProgressData.Count > 0)
            {
                for (int c = 0; c < _pQuest._scriptableQuests.Count; c++)
                {
                    if (_scriptableQuest == _pQuest._scriptableQuests[c])
                    {
                        if (_pQuest._questProgressData[c]._questComplete == false)
                        {
                            _questAcceptButtonText.color = Color.grey;
                            _questAcceptButtonText.text = "Quest Incomplete";
                            _questAcceptButton.interactable = false;
                        }
                        else
                        {
                            _questAcceptButtonText.color = Color.white;
                            _questAcceptButtonText.text = "Complete Quest";
                            _questAcceptButton.interactable = true;
                        }
                    }
                }
            }
        }
        else
        {
            _questAcceptButtonText.color= Color.grey;
            _questAcceptButtonText.text = "Select a Quest";
            _questAcceptButton.interactable = false;
        }
    }
    private void Iterate_QuestListing()
    {
        for (int i = 0; i < _questEntries.Count; i++)
        {
            // Locked entries go to the hidden container. SINGLE and REPEATABLE entries go to their
            // own containers, and entries of other types keep their current parent.
            if (_questEntries[i]._cannotAcceptQuest)
            {
                _questEntries[i].transform.SetParent(_hiddenQuestSelectionContainer);
            }
            else
            {
                switch (_questEntries[i]._scriptableQuest._questType)
                {
                    case QuestType.SINGLE:
                        _questEntries[i].transform.SetParent(_questSelectionContainer);
                        break;
                    case QuestType.REPEATABLE:
                        _questEntries[i].transform.SetParent(_repeatableQuestContainer);
                        break;
                }
            }
            // A finished SINGLE quest is hidden even when it is not locked. A finished REPEATABLE
            // quest stays listed.
            if (_pQuest._finishedQuests.ContainsKey(_questEntries[i]._scriptableQuest._questName))
            {
                if(_questEntries[i]._scriptableQuest._questType == QuestType.SINGLE)
                {
                    _questEntries[i].transform.SetParent(_hiddenQuestSelectionContainer);
                }
            }
        }
        // A negative index, such as the -1 set by the clear methods, drops the selected quest.
        // Otherwise the selected entry is highlighted again on every frame.
        if (_selectedIndex < 0)
        {
            _scriptableQuest = null;
        }
        else _questEntries[_selectedIndex]._isHighlighted = true;
    }
    private void Handle_Expbar()
    {
        if (!GameManager._current) return;

        GameManager gm = GameManager._current;

        StatStruct statStruct = _pStats._statStruct;

        // EXPERIENCE DIAGNOSTCS:
        _text_currentLevel.text = string.Format("{0}", _pStats._currentLevel);

        // At the max level the bar is full and the counter shows "MAX".
        if (_pStats._currentLevel < gm._statLogics._maxMainLevel)
        {
            // Example: 50 exp of 200 needed gives 25.00%.
            float _percentualSum = (float)_pStats._currentExp / statStruct._experience * 100;
            _text_experienceCounter.text = string.Format("{0} ({1}%)", _pStats._currentExp, _percentualSum.ToString("F2"));
            // Moves 20% of the remaining gap on each frame. From 0 toward 0.25 that gives 0.05,
            // then 0.09, and so on.
            _expFillAmount += (((float)_pStats._currentExp / statStruct._experience) - _expFillAmount) * 0.2f;

            // A 0/0 ratio, with zero exp needed and zero held, gives NaN; it is reset to 0 so the
            // bar stays usable.
            if (float.IsNaN(_expFillAmount))
            {
                _expFillAmount = 0;
            }
            _barFill_experience.fillAmount = _expFillAmount;
        }
        else
        {
            _text_experienceCounter.text = "MAX";
            _barFill_experience.fillAmount = 1;
        }
    }

    /// <summary>
    /// The parameter hides the _scriptableQuests field of the same name. _dataId counts only the
    /// entries that are kept, so each entry's _dataID equals its index in _questEntries.
    /// </summary>
    public void Create_QuestListing(ScriptableQuest[] _scriptableQuests)
    {
        Clear_QuestListing();

        int _dataId = 0;

        for(int q = 0; q < _scriptableQuests.Length; q++)
        {
            ScriptableQuest _entrySQ = _scriptableQuests[q];

            // Finished SINGLE quests are not listed at all.
            if(_pQuest && _pQuest._finishedQuests.Count > 0 && _entrySQ && _pQuest._finishedQuests.ContainsKey(_entrySQ._questName) && _entrySQ._questType == QuestType.SINGLE) continue;

            // A quest marked for the novice class is skipped when the player's stats hold a class.
            if(_entrySQ._requireNoviceClass && Player._mainPlayer._pStats._class) continue;

            GameObject _newEntry = Instantiate(_questSelectionPrefab, Vector3.zero, Quaternion.identity);
            // New entries start hidden, and Iterate_QuestListing moves them to their container on
            // the next active frame.
            _newEntry.transform.SetParent(_hiddenQuestSelectionContainer);

            QuestListDataEntry _entryData = _newEntry.GetComponent<QuestListDataEntry>();
            _entryData._scriptableQuest = _entrySQ;
            _entryData._dataID = _dataId;

            _questEntries.Add(_entryData);
            _dataId++;
        }
    }
    public void Clear_QuestListing()
    {
        for (int i = 0; i < _questEntries.Count; i++)
        {
            Destroy(_questEntries[i].gameObject);
        }
        _questEntries.Clear();
        // The selection is reset to -1 so that Iterate_QuestListing does not index into the
        // emptied list.
        _selectedIndex = -1;
        _questAcceptButton.interactable = false;
        _scriptableQuest = null;
    }

    public void Select_QuestEntry(int _index)
    {
        // ON ENTRY RESELECT //
        for (int i = 0; i < _questEntries.Count; i++)
        {
            _questEntries[i]._isHighlighted = false;
        }
        // The index is expected to be an entry's position in _questEntries, which matches its
        // _dataID.
        _scriptableQuest = _questEntries[_index]._scriptableQuest;

        bool _isQuestActive = false;
        for (int i = 0; i < _pQuest._scriptableQuests.Count; i++) if (_pQuest._scriptableQuests[i] == _questEntries[_index]._scriptableQuest) _isQuestActive = true;

        TabMenu._current._questCell.Select_QuestSlot(_scriptableQuest);
        // For an active quest that is not locked, the text is not set here;
        // Handle_QuestSelectionConditions sets it on the next frame.
        _questAcceptButton.interactable = !_questEntries[_index]._cannotAcceptQuest;
        if (!_isQuestActive)
        {
            _questAcceptButtonText.text = "Accept Quest";
        }
        if (_questEntries[_index]._cannotAcceptQuest)
        {
            _questAcceptButtonText.text = "Quest Locked";
        }
        if (_questAcceptButton.interactable)
        {
            _questAcceptButtonText.color = Color.white;
        }
        else
        {
            _questAcceptButtonText.color = Color.grey;
        }
        _selectedIndex = _index;
        // Blocks OnQuestAccept for 0.45 seconds, so a click that was meant as a selection is not
        // also taken as an accept.
        _commandBuffer = 0.45f;
    }
    void OnQuestAccept()
    {
        if (_commandBuffer > 0) return;
        // Turning in comes first: if the selected quest is active and complete, it is completed
        // and nothing is accepted.
        if (_pQuest._questProgressData.Count > 0)
        {
            for (int c = 0; c < _pQuest._questProgressData.Count; c++)
            {
                if (_scriptableQuest == _pQuest._scriptableQuests[c])
                {
                    if (_pQuest._questProgressData[c]._questComplete)
                    {
                        _pQuest.Client_CompleteQuest(c);
                        _commandBuffer = 0.45f;
                        return;
                    }
                }
            }
        }
        // Checked only after the turn-in path, so a full log still allows completing a quest.
        if (_pQuest._scriptableQuests.Count >= _pQuest._questLogLimit)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Quest Log Full");
            return;
        }
        _questAcceptButton.interactable = false;
        _pQuest.Accept_Quest(_scriptableQuest);
        // Selects the same entry again so the button text and state reflect that the quest is now
        // active.
        Init_ReselectQuest();
        _commandBuffer = 0.45f;
    }

    void Init_ReselectQuest() => Select_QuestEntry(_selectedIndex);

    /// <summary>
    /// Resets the selection without destroying the entries, unlike Clear_QuestListing.
    /// </summary>
    public void Clear_QuestSelection()
    {
        _selectedIndex = -1;
        _questAcceptButton.interactable = false;
        _scriptableQuest = null;
    }
}
