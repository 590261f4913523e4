/*
 * Displays one quest slot of the quest menu. Each frame, Update rebuilds the label, fill,
 * highlight and status icon from the assigned quest and its progress. A click on a slot that holds
 * a quest and is not highlighted passes the quest to the shared QuestMenuCell and marks this slot
 * highlighted.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestMenuCellSlot : MonoBehaviour
{
    #region Represented in Inspector
    [Space]
    [SerializeField] Text _slotTag = null;

    [SerializeField] Image _slotHighlight = null;
    [SerializeField] Image _slotFillImage = null;

    [SerializeField] GameObject _questStatusIconObject = null;
    [SerializeField] Image _questStatusIcon = null;
    [SerializeField] Sprite _questStatusSprite_inProgress = null;
    [SerializeField] Sprite _questStatusSprite_completed = null;
    #endregion

    #region Public Variables
    public bool _isHighlighted = false;

    public int _index = 0;

    [Header("Quest Menu Cell Slot")]
    public ScriptableQuest _scriptQuest;
    public QuestProgressStruct _questProgressStruct;
    #endregion

    #region Initialization
    void Awake()
    {
        _slotHighlight.enabled = false;
        _slotFillImage.enabled = false;
    }
    #endregion

    #region Update Loop
    void Update()
    {
        // A null or destroyed quest converts to false, so the slot counts as empty and both the
        // fill and the status icon hide.
        _slotFillImage.enabled = _scriptQuest;
        _slotHighlight.enabled = _isHighlighted;
        _questStatusIconObject.SetActive(_scriptQuest);

        if (_scriptQuest)
        {
            _slotTag.text = string.Format("{0}\n(lv-{1})", _scriptQuest._questName, _scriptQuest._questLevel);
        }
        else
        {
            _slotTag.text = "Empty Slot";
            // Clearing the flag here stops an emptied slot from keeping a stale highlight.
            _isHighlighted = false;
        }

        if (_questProgressStruct._questComplete)
        {
            _questStatusIcon.sprite = _questStatusSprite_completed;
        }
        else
        {
            _questStatusIcon.sprite = _questStatusSprite_inProgress;
        }
    }
    #endregion

    #region Public Methods
    public void OnPointerClick()
    {
        if (!_scriptQuest)
        {
            return;
        }

        // Returning early means repeated clicks on the selected slot do not select its quest
        // again.
        if (_isHighlighted)
        {
            return;
        }

        QuestMenuCell._current.Select_QuestSlot(_scriptQuest);
        _isHighlighted = true;
    }
    #endregion
}
