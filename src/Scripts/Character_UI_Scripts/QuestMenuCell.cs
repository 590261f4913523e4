/*
 * Drives the quest-log panel of a tab menu. Each frame it finds the main player's sound and
 * questing components, fills empty slots from the player's quest lists, and refreshes the
 * counters, the abandon button and the errands text for the selected quest. Select_QuestSlot
 * records the chosen quest and its slot index, shows its description, resets the content layout
 * and fills the objective and reward panels. Abandoning removes held items tied to that quest,
 * drops the quest by slot index, plays a sound, clears the display and starts a short cooldown.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestMenuCell : TabMenuCell
{
    #region Public Fields

    /// <summary>
    /// Assigned in Cell_OnAwake, so it refers to the last instance that was awakened.
    /// </summary>
    public static QuestMenuCell _current;

    #endregion
    #region Represented in Inspector
    [Header("Quest Menu")]
    #region Button References
    [SerializeField] Button _abandonQuestButton = null;
    #endregion
    [SerializeField] RectTransform _contentTransform = null;

    [SerializeField] Text _abandonQuestButtonText = null;

    [SerializeField] Text _questLogCounterText = null;
    [SerializeField] Text _finishedQuestCounterText = null;

    [SerializeField] Text _questSummaryText = null;
    [SerializeField] Text _questErrandsText = null;
    #region Quest Lists
    [SerializeField] GameObject _questListDollyObject = null;

    /// <summary>
    /// The update loop indexes this array by the player's quest count, so it must hold at least as
    /// many slots as the quest log can contain.
    /// </summary>
    [SerializeField] QuestMenuCellSlot[] _questMenuCellSlots;

    [SerializeField] ItemListDataEntry _objectiveItemEntry;

    [Header("Objective Item Panel")]
    [SerializeField] GameObject _objectiveItemPanel = null;

    [Header("Rewards Panel")]
    [SerializeField] GameObject _rewardsPanelObject = null;
    [SerializeField] Text _rewardsPanelText_experience = null;
    [SerializeField] Text _rewardsPanelText_currency = null;

    [SerializeField] GameObject _itemRewardsListObject = null;
    /// <summary>
    /// Entries are shown by position, so there must be at least as many entries as the largest
    /// item-reward list of any quest.
    /// </summary>
    [SerializeField] ItemListDataEntry[] _itemRewardDataEntries;
    #endregion
    #endregion

    #region Public Variables

    /// <summary>
    /// Used both as a slot index and as an index into the player's quest lists. It stays 0 when the
    /// selected quest matches no slot.
    /// </summary>
    public int _selectedQuestSlotIndex = 0;

    #endregion

    #region Private Variables

    private PlayerQuesting _pQuest = null;
    private PlayerSound _pSound = null;

    private ScriptableQuest _selectedQuest = null;

    /// <summary>
    /// Seconds left before abandoning is allowed again. It is set to 0.95 after an abandon and
    /// counted down each frame.
    /// </summary>
    private float _commandBuffer = 0f;

    #endregion

    #region Initialization

    public override void Cell_OnAwake()
    {
        _current = this;

        _abandonQuestButton.onClick.AddListener(Button_onClick_AbandonQuest);
    }

    #endregion

    #region Update Loop

    void Update()
    {
        Handle_CellUpdate();
    }

    public override void Handle_CellUpdate()
    {
        // Everything below, including the lazy lookups, needs the main player, so the cell does
        // nothing until one exists.
        if (!Player._mainPlayer) { return; }

        #region Component Lookups
        if (!_pSound)
        {
            _pSound = Player._mainPlayer.GetComponent<PlayerSound>();
        }
        if (!_pQuest)
        {
            _pQuest = Player._mainPlayer.GetComponent<PlayerQuesting>();
        }
        #endregion
        #region _commandBuffer overtime management logic
        if (_commandBuffer > 0f)
        {
            // This can drop slightly below zero for one frame. The else branch then clamps it, and
            // the <= 0 check still passes.
            _commandBuffer -= Time.deltaTime;
        }
        else
        {
            _commandBuffer = 0f;
        }
        #endregion

        #region _abandonQuestButton interactable state / text color handling
        // The colour follows the interactable state left by the previous frame, because that state
        // is set further down.
        if (_abandonQuestButton.interactable)
        {
            _abandonQuestButtonText.color = Color.white;
        }
        else
        {
            _abandonQuestButtonText.color = Color.grey;
        }
        #endregion

        // While the menu is closed, every slot is emptied each frame, so reopening the menu
        // refills the slots from scratch.
        if (!TabMenu._current._isOpen)
        {
            Clear_DisplayQuestData();
            return;
        }

        #region toggle of _questListDollyObject
        _questListDollyObject.SetActive(!TabMenu._current._questPanelMode);
        #endregion

        #region Quest Cell Interface Update Logic

        // Only empty slots are filled. Slot i takes quest i and progress entry i, which relies on
        // both player lists sharing the same order.
        for (int i = 0; i < _pQuest._scriptableQuests.Count; i++)
        {
            if (!_questMenuCellSlots[i]._scriptQuest)
            {
                _questMenuCellSlots[i]._scriptQuest = _pQuest._scriptableQuests[i];
                _questMenuCellSlots[i]._questProgressStruct = _pQuest._questProgressData[i];
            }
        }
        #endregion

        // A highlighted slot re-enables the button once the cooldown reaches zero. Only
        // Clear_DisplayQuestData disables it.
        for (int i = 0; i < _questMenuCellSlots.Length; i++)
        {
            if (_questMenuCellSlots[i]._isHighlighted)
            {
                _abandonQuestButton.interactable = _commandBuffer <= 0f;
            }
        }

        #region quest log counter
        _questLogCounterText.text = string.Format("Quest Log: ({0} / {1})", _pQuest._questProgressData.Count, _pQuest._questLogLimit);
        #endregion
        #region finished quest counter
        // A null finished-quest array is shown as zero rather than causing an error.
        if (ProfileDataManager._current._characterFile._questProgressProfile._finishedQuests != null)
        {
            _finishedQuestCounterText.text = string.Format("Completed Quests: {0}", ProfileDataManager._current._characterFile._questProgressProfile._finishedQuests.Length);
        }
        else
        {
            _finishedQuestCounterText.text = "Completed Quests: 0";
        }
        #endregion
        #region quest errands update logic
        _questErrandsText.text = string.Empty;
        _questErrandsText.gameObject.SetActive(_pQuest._questProgressData.Count > 0);

        // Index i also selects the tracker element, so the tracker's element list must line up
        // with the progress data.
        if (_pQuest._questProgressData.Count > 0 && _selectedQuest)
        {
            for (int i = 0; i < _pQuest._questProgressData.Count; i++)
            {
                // While the tracker is rebuilding its elements, the errands text is left empty for
                // this frame.
                if (QuestTrackerManager._current._refreshingElements)
                {
                    break;
                }

                if (_pQuest._questProgressData[i]._questTag != _selectedQuest._questName)
                {
                    continue;
                }

                // Tracker text is appended for an unfinished quest. A finished quest replaces the
                // text with its return message followed by the tracker text.
                if (!_pQuest._questProgressData[i]._questComplete)
                {
                    _questErrandsText.text += QuestTrackerManager._current._questTrackElements[i]._trackElementText.text;
                }
                else
                {
                    for (int q = 0; q < _pQuest._scriptableQuests.Count; q++)
                    {
                        if (_pQuest._scriptableQuests[q]._questName != _pQuest._questProgressData[i]._questTag)
                        {
                            continue;
                        }

                        _questErrandsText.text = string.Format("<color=yellow>{0}</color>\n\n{1}", 
                            _pQuest._scriptableQuests[q]._questCompleteReturnMessage, 
                            QuestTrackerManager._current._questTrackElements[i]._trackElementText.text);
                    }

                }
            }
        }
        #endregion
    }

    #endregion

    #region Public Methods

    public void Select_QuestSlot(ScriptableQuest _scriptQuest)
    {
        #region _selectedQuestSlotIndex Resolution
        int _slotIndexBuffer = 0;
        // Every slot except the matching one loses its highlight, and the matching slot's
        // highlight is left as it is. If the same quest sits in several slots, the last match
        // wins.
        for (int i = 0; i < _questMenuCellSlots.Length; i++)
        {
            if (_questMenuCellSlots[i]._scriptQuest == _scriptQuest)
            {
                _slotIndexBuffer = i;
            }
            else
            {
                _questMenuCellSlots[i]._isHighlighted = false;
            }
        }
        #endregion


        _selectedQuest = _scriptQuest;

        #region _questSummaryText Update Logic
        _questSummaryText.text = string.Empty;
        _questSummaryText.text += _scriptQuest._questDescription;
        #endregion

        Revert_Parents();

        #region Reward Panel Display + Handling
        // The quest level is looked up on the experience curve, then scaled by the quest's
        // percentage. For example, a curve value of 200.7 becomes 200, and 200 × 0.25 gives 50
        // exp. Both casts truncate the result.
        int _reward_experienceAmount = (int)GameManager._current._statLogics._experienceCurve.Evaluate(_scriptQuest._questLevel);
        _reward_experienceAmount = (int)(_reward_experienceAmount * _scriptQuest._questExperiencePercentage);

        // The objective panel shows only when an objective item is assigned, through Unity's
        // object-to-bool conversion.
        _objectiveItemPanel.SetActive(_scriptQuest._questObjectiveItem._scriptItem);
        _rewardsPanelObject.SetActive(_reward_experienceAmount > 0 || _scriptQuest._questCurrencyReward > 0 || _scriptQuest._questItemRewards.Length > 0);

        if (_scriptQuest._questObjectiveItem._scriptItem)
        {
            _objectiveItemEntry._itemData = _scriptQuest._questObjectiveItem._setItemData;
            _objectiveItemEntry._scriptableItem = _scriptQuest._questObjectiveItem._scriptItem;
            _objectiveItemEntry.Apply_ItemDataInfo();
        }

        if (_reward_experienceAmount > 0)
        {
            _rewardsPanelText_experience.text = string.Format("{0} exp", _reward_experienceAmount);
        }
        else
        {
            _rewardsPanelText_experience.text = "";
        }
        if (_scriptQuest._questCurrencyReward > 0)
        {
            _rewardsPanelText_currency.text = string.Format("{0} {1}", _scriptQuest._questCurrencyReward, GameManager._current._statLogics._currencyName);
        }
        else
        {
            _rewardsPanelText_currency.text = "";
        }

        _itemRewardsListObject.SetActive(_scriptQuest._questItemRewards.Length > 0);
        // All reward entries are hidden first so that entries left over from a previously selected
        // quest do not stay visible.
        for (int i = 0; i < _itemRewardDataEntries.Length; i++)
        {
            _itemRewardDataEntries[i].gameObject.SetActive(false);
        }
        
        for (int i = 0; i < _scriptQuest._questItemRewards.Length; i++)
        {
            _itemRewardDataEntries[i].gameObject.SetActive(true);
            _itemRewardDataEntries[i]._itemData = _scriptQuest._questItemRewards[i]._setItemData;
            _itemRewardDataEntries[i]._scriptableItem = _scriptQuest._questItemRewards[i]._scriptItem;
            _itemRewardDataEntries[i].Apply_ItemDataInfo();
        }
        #endregion
        
        // The slot index is stored last, after the reward panels have been filled.
        _selectedQuestSlotIndex = _slotIndexBuffer;
    }

    public void Button_onClick_AbandonQuest()
    {
        #region Item Deletion Handling
        // When an item is removed, the list shrinks, so i is stepped back to avoid skipping the
        // next item.
        for (int i = 0; i < Player._mainPlayer._pInventory._heldItems.Count; i++)
        {
            ScriptableItem _scriptItemBuffer = GameManager._current.LocateItem(Player._mainPlayer._pInventory._heldItems[i]._itemName);
            for (int h = 0; h < _pQuest._scriptableQuests.Count; h++)
            {
                // The inner loop only acts when h equals the selected slot index, so this
                // effectively compares the item's quest with the quest in the selected slot.
                if (h == _selectedQuestSlotIndex && _scriptItemBuffer._scriptableQuest && _scriptItemBuffer._scriptableQuest == _pQuest._scriptableQuests[h])
                {
                    Player._mainPlayer._pInventory.Remove_Item(Player._mainPlayer._pInventory._heldItems[i], 0);
                    i--;
                    break;
                }
            }
        }
        #endregion

        // The quest-item cleanup runs before the quest is dropped, while _selectedQuestSlotIndex
        // still points at the quest.
        Abandon_Quest();
    }

    public void Abandon_Quest()
    {
        // The slot index works as a quest index because slots are filled in quest-list order.
        _pQuest.Abandon_Quest(_selectedQuestSlotIndex);
        _pSound._aSrcPlayerUI.PlayOneShot(_pSound._questAbandonSfx, 1f);

        // Clearing empties every slot, so the next update refills the slots to match the shortened
        // quest list.
        Clear_DisplayQuestData();

        // This blocks the button for just under a second. For example, at 60 frames per second
        // that is about 57 frames.
        _commandBuffer = 0.95f;
    }

    public void Clear_DisplayQuestData()
    {
        _selectedQuest = null;
        for (int i = 0; i < _questMenuCellSlots.Length; i++)
        {
            _questMenuCellSlots[i]._scriptQuest = null;
            _questMenuCellSlots[i]._isHighlighted = false;
            // Each slot's index is reset to its own position in the array.
            _questMenuCellSlots[i]._index = i;
        }
        if (_pQuest._scriptableQuests.Count > 0)
        {
            _questSummaryText.text = "Select a Quest.";
        }
        else
        {
            _questSummaryText.text = "No Quests in Quest Log.";
        }
        
        _questErrandsText.text = string.Empty;

        // The button stays disabled until a slot is highlighted again and the cooldown has
        // expired.
        _abandonQuestButton.interactable = false;

        _rewardsPanelObject.SetActive(false);
        _objectiveItemPanel.SetActive(false);
    }
    #endregion

    #region Private Methods

    void Revert_Parents()
    {
        // The children are detached first so that resetting the content position does not move
        // them along with it.
        _questErrandsText.transform.SetParent(null);
        _questSummaryText.transform.SetParent(null);

        _objectiveItemPanel.transform.SetParent(null);
        _rewardsPanelObject.transform.SetParent(null);

        _contentTransform.anchoredPosition = Vector2.zero;

        // Reattaching adds each child as the last sibling, so the order always becomes summary,
        // errands, objective item, then rewards.
        _questSummaryText.transform.SetParent(_contentTransform);
        _questErrandsText.transform.SetParent(_contentTransform);

        _objectiveItemPanel.transform.SetParent(_contentTransform);
        _rewardsPanelObject.transform.SetParent(_contentTransform);
    }
    #endregion
}
