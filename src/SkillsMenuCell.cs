/*
 * Drives the skills tab of the tab menu. Each update lazily caches the main player's casting,
 * stats and chat components, refreshes the skill-point counter, tab visuals and button states, and
 * builds list entries from the casting component's skill library while there are fewer entries
 * than skill structs. A prompt window opened on a list entry offers unassign and unlearn actions,
 * and every way out of it goes through Cancel_SkillPromptWindow, which forgets the selected entry.
 * Dragging is signalled by Set_DragIconInfo raising a flag, with the dragged data read from the
 * public _skillStructDrag. When the mouse is released over a highlighted action bar slot, that
 * data is written into the player's skill structs and the profile is saved. Clearing, applying and
 * a drop blocked by casting each arm a 0.35 second command buffer.
 */
using Mirror;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillsMenuCell : TabMenuCell
{
    /// <summary>
    /// These components are filled lazily in Handle_CellUpdate once a main player exists. Methods
    /// that use them, such as the prompt actions and Clear_SkillLoadout, assume an update has
    /// already run.
    /// </summary>
    private PlayerStats _pStats;
    private PlayerCasting _pCasting;
    private ChatBehaviour _cB;
    [Header("Skills Cell")]
    [SerializeField] private Text _skillsCell_classHeader = null;
    [SerializeField] private Text _skillsCell_skillPointCounter = null;
    [SerializeField] private Button _skillsCell_clearLoadoutButton = null;
    [Space(10f)]
    [SerializeField] private Image _skillsCell_noviceIcon = null;
    [Space(10f)]
    [SerializeField] private Button _skillsCell_baseClassTab = null;
    [SerializeField] private Image _skillsCell_classIcon = null;
    [Space(10f)]
    [SerializeField] private Button _skillsCell_subClassTab = null;
    [SerializeField] private Image _skillsCell_subClassIcon = null;
    [Header("Skill Tabs")]
    [SerializeField] private CanvasGroup _noviceSkillGroup = null;
    [SerializeField] private CanvasGroup _classSkillGroup = null;
    [SerializeField] private CanvasGroup _tier2SkillGroup = null;
    /// <summary>
    /// Decides which skill group is visible and takes input. Select_SkillTab writes it from a
    /// button's int value.
    /// </summary>
    private SkillTier _currentSkillTab = SkillTier.NOVICE;
    [Space(10f)]
    [SerializeField] private Transform _noviceSkillContent = null;
    [SerializeField] private Transform _classSkillContent = null;
    [SerializeField] private Transform _tier2SkillContent = null;
    [Header("Skill Drag Icon")]
    public GameObject _skillDragIconObject = null;
    public RectTransform _skillDragIconRect = null;
    public Image _skillDragIconSprite = null;
    /// <summary>
    /// Raised by Set_DragIconInfo and lowered in Handle_DragSkillIconControl once the left mouse
    /// button is no longer held.
    /// </summary>
    public bool _isDraggingSkillIcon = false;
    /// <summary>
    /// Apply_SkillToLoadout uses its _skillLibraryIndex directly as an index into
    /// _playerSkillStructs and its _loadoutIndex as the slot the dragged skill came from.
    /// </summary>
    public SkillStruct _skillStructDrag;
    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc_pageFlip = null;
    [SerializeField] private AudioSource _aSrc_clearSkills = null;
    [SerializeField] private AudioSource _aSrc_setSkill = null;
    [Header("Prompt Window")]
    public MenuElement _itemPromptWindowElement = null;
    [SerializeField] private Vector3 _promptOffsetPosition = Vector3.zero;
    [SerializeField] private Button _unassignSkillButton = null;
    [SerializeField] private Button _unlearnSkillButton = null;
    [SerializeField] private Button _cancelButton = null;
    /// <summary>
    /// The entry the prompt actions operate on; it is null whenever the window is closed.
    /// </summary>
    private SkillListDataEntry _selectedListEntry = null;

    public override void Cell_OnAwake()
    {
        _currentSkillTab = SkillTier.NOVICE;

        // Button listeners are wired once here, so calling this again would register every action
        // a second time.
        Configure_PromptButtons();

        _skillDragIconObject.gameObject.SetActive(false);
    }
    private void Configure_PromptButtons()
    {
        // Listeners fire in the order added, so each action reads _selectedListEntry before
        // Cancel_SkillPromptWindow clears it.
        _unassignSkillButton.onClick.AddListener(PromptButton_UnassignSkill);
        _unassignSkillButton.onClick.AddListener(Cancel_SkillPromptWindow);
        _unlearnSkillButton.onClick.AddListener(PromptButton_RemoveSkill);
        _unlearnSkillButton.onClick.AddListener(Cancel_SkillPromptWindow);
        _cancelButton.onClick.AddListener(Cancel_SkillPromptWindow);
    }

    public void Cancel_SkillPromptWindow()
    {
        _itemPromptWindowElement.isEnabled = false;
        _selectedListEntry = null;
    }
    public void Init_SkillPromptWindow(SkillListDataEntry _skillListEntry)
    {
        // Unlearn is offered only for bonus skills and unassign only for a skill already placed on
        // the action bar; cancel is always shown.
        _unlearnSkillButton.gameObject.SetActive(_skillListEntry._isBonusSkillStruct);
        _unassignSkillButton.gameObject.SetActive(_skillListEntry._skillStruct._isAppliedToLoadout);
        _cancelButton.gameObject.SetActive(true);

        Vector3 _mousePos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, Input.mousePosition.z);
        Vector3 _position = _mousePos + _promptOffsetPosition;
        _itemPromptWindowElement.isEnabled = true;
        _itemPromptWindowElement.transform.position = _position;
        // Moving the window to the last sibling makes it draw above the other children of its
        // parent.
        _itemPromptWindowElement.transform.SetAsLastSibling();

        _selectedListEntry = _skillListEntry;
    }
    private void PromptButton_UnassignSkill()
    {
        // The guard covers a click that arrives after the window has already been cancelled.
        if (!_selectedListEntry)
            return;

        ActionBarManager._current.Init_ClearSlot(_selectedListEntry._skillStruct._loadoutIndex);
    }
    private void PromptButton_RemoveSkill()
    {
        if (!_selectedListEntry)
            return;

        if (!_selectedListEntry._isBonusSkillStruct)
            return;

        // Unlearning is refused outside safe zones, before any state is touched.
        if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Unlearn Skill Here");
            return;
        }

        ScriptablePlayerRace _playerRace = Player._mainPlayer.GetComponent<PlayerVisual>()._playerRaceModel._scriptablePlayerRace;
        ScriptablePlayerBaseClass _baseClass = _pStats._class;
        int _classTier = _pStats._classTier;
        int _returnedSkillPoints = 0;
        // The refund is the rank of the first skill struct whose name matches. For example, a
        // matching struct at rank 3 returns 3 points, and no match returns 0.
        for (int i = 0; i < _pCasting._playerSkillStructs.Count; i++)
        {
            if (_pCasting._playerSkillStructs[i]._skillName != _selectedListEntry._scriptSkill._skillName)
                continue;

            _returnedSkillPoints = _returnedSkillPoints + _pCasting._playerSkillStructs[i]._rank;
            break;
        }
        // Matching bonus tags are removed from the casting component's list, and each removal is
        // announced in chat.
        for (int i = 0; i < _pCasting._bonusSkillTags.Count; i++)
        {
            if (_pCasting._bonusSkillTags[i] != _selectedListEntry._scriptSkill._skillName)
                continue;

            _cB.Init_GameLogicMessage("Unlearned Skill: " + _selectedListEntry._scriptSkill._skillName);
            _pCasting._bonusSkillTags.RemoveAt(i);
        }

        // The profile is saved first, then the skill library is rebuilt from race, class and tier
        // so the removed bonus skill no longer appears.
        ProfileDataManager._current.Save_ProfileData();
        _pCasting.Init_SkillLibrary(_playerRace, _baseClass, _classTier);

        // With no refundable rank, the method stops here and neither requests points nor posts the
        // retrieval message.
        if (_returnedSkillPoints <= 0)
            return;

        _pStats.Cmd_RequestSkillPoints(_returnedSkillPoints);
        _cB.Init_GameLogicMessage(string.Format("Retrieved Skill Points: (+{0})", _returnedSkillPoints));
    }
    public override void Handle_CellUpdate()
    {
        // With the menu closed, the prompt is dismissed and all other per-frame work is skipped.
        if (!TabMenu._current._isOpen)
        {
            Cancel_SkillPromptWindow();
            return;
        }

        // A hidden cell still dismisses the prompt but keeps updating the rest of its state.
        if (!_menuCellElement.isEnabled)
        {
            Cancel_SkillPromptWindow();
        }

        // Without a main player nothing below can run, because the cached components come from it.
        if (!Player._mainPlayer)
            return;
        if (!_pCasting)
        {
            _pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();
        }
        if (!_pStats)
        {
            _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        }
        if (!_cB)
        {
            _cB = Player._mainPlayer.GetComponent<ChatBehaviour>();
        }

        _skillsCell_skillPointCounter.text = string.Format("{0}", _pStats._currentSkillPoints);
        // Clearing the loadout is allowed only in a safe zone. The label is tinted grey when the
        // button is disabled.
        _skillsCell_clearLoadoutButton.interactable = Player._mainPlayer._playerZoneType == ZoneType.Safe && TabMenu._current._isOpen;
        if (_skillsCell_clearLoadoutButton.interactable)
        {
            _skillsCell_clearLoadoutButton.GetComponentInChildren<Text>().color = Color.white;
        }
        else
        {
            _skillsCell_clearLoadoutButton.GetComponentInChildren<Text>().color = Color.grey;
        }

        // Class Tabs.
        _skillsCell_baseClassTab.interactable = _pStats._class;
        if (_pStats._class && _pStats._class._classIcon)
        {
            _skillsCell_classIcon.sprite = _pStats._class._classIcon;
        }

        // The prompt's buttons accept clicks only while the window is open.
        _unlearnSkillButton.interactable = _itemPromptWindowElement.isEnabled;
        _unassignSkillButton.interactable = _itemPromptWindowElement.isEnabled;
        _cancelButton.interactable = _itemPromptWindowElement.isEnabled;

        // Tab Groups.
        _noviceSkillGroup.interactable = _currentSkillTab == SkillTier.NOVICE;
        _noviceSkillGroup.blocksRaycasts = _currentSkillTab == SkillTier.NOVICE;

        _classSkillGroup.interactable = _currentSkillTab == SkillTier.CLASS;
        _classSkillGroup.blocksRaycasts = _currentSkillTab == SkillTier.CLASS;

        _tier2SkillGroup.interactable = _currentSkillTab == SkillTier.TIER2;
        _tier2SkillGroup.blocksRaycasts = _currentSkillTab == SkillTier.TIER2;

        switch (_currentSkillTab)
        {
            case SkillTier.NOVICE:
                _skillsCell_classHeader.text = "General Skillbook";
                _skillsCell_noviceIcon.color = Color.white;

                _noviceSkillGroup.alpha = 1f;
                _classSkillGroup.alpha = 0f;
                _tier2SkillGroup.alpha = 0f;

                if (_pStats._class)
                {
                    _skillsCell_classIcon.color = Color.grey;
                }

                break;
            case SkillTier.CLASS:
                // This tab reads _class without a null check, so it expects the player to already
                // have a class.
                _skillsCell_classHeader.text = _pStats._class._className + " Skillbook";
                _skillsCell_noviceIcon.color = Color.grey;
                _skillsCell_classIcon.color = Color.white;

                _noviceSkillGroup.alpha = 0f;
                _classSkillGroup.alpha = 1f;
                _tier2SkillGroup.alpha = 0f;

                break;
            case SkillTier.TIER2:
                // The TIER2 case leaves the header text as the previous tab set it.
                _skillsCell_noviceIcon.color = Color.white;
                _skillsCell_classIcon.color = Color.white;

                _noviceSkillGroup.alpha = 0f;
                _classSkillGroup.alpha = 0f;
                _tier2SkillGroup.alpha = 1f;

                break;
        }
        Handle_DragSkillIconControl();

        // Create Missing List Entries.
        if(_listDataEntries.Count < _pCasting._playerSkillStructs.Count)
        {
            Create_SkillListData();
        }
    }
    public void Select_SkillTab(int _value)
    {
        // The int goes through byte to the enum, so it must match a SkillTier value.
        _currentSkillTab = (SkillTier)(byte)_value;
        Cancel_SkillPromptWindow();

        // A slightly random pitch, roughly 0.95 to 1.07, keeps repeated page flips from sounding
        // identical.
        _aSrc_pageFlip.pitch = Random.Range(0.9471624f, 1.065239f);
        _aSrc_pageFlip.Play();
    }
    private void Handle_DragSkillIconControl()
    {
        // Without an active drag, the icon is hidden every frame.
        if (!_isDraggingSkillIcon)
        {
            _skillDragIconObject.SetActive(false);
            return;
        }
        _skillDragIconObject.SetActive(true);
        _skillDragIconObject.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

        // Starting or continuing a drag closes any open prompt.
        Cancel_SkillPromptWindow();

        // While the left button is held the drag continues. Releasing it falls through to resolve
        // the drop.
        if (Input.GetMouseButton(0))
            return;

        // Dropping while casting discards the drag and arms the buffer, so no loadout change
        // happens mid-cast.
        if (_pCasting._isCasting)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune While Casting");

            _isDraggingSkillIcon = false;
            Init_CommandBuffer(0.35f);

            return;
        }

        // The skill is applied only when the action bar reports a highlighted slot and no buffered
        // command is pending. Otherwise the drop is simply discarded.
        if (ActionBarManager._current._isHighlightingSlot && !_bufferCommandRequest)
        {
            Apply_SkillToLoadout();
        }
        _isDraggingSkillIcon = false;
    }
    public void Set_DragIconInfo(ScriptableSkill _scriptSkill)
    {
        _skillDragIconSprite.sprite = _scriptSkill._skillIcon;
        _isDraggingSkillIcon = true;
    }
    public void Clear_SkillLoadout()
    {
        if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Clear Skills Here");
            return;
        }

        if (_bufferCommandRequest)
            return;

        bool _validClear = false;
        // The clear happens only if at least one skill struct is on the loadout; otherwise an
        // error prompt is shown instead.
        for (int i = 0; i < _pCasting._playerSkillStructs.Count; i++)
        {
            if (!_pCasting._playerSkillStructs[i]._isAppliedToLoadout)
                continue;

            _validClear = true;
            break;
        }

        if (_validClear)
        {
            _pCasting.Client_ClearSkillLoadout();

            _aSrc_clearSkills.pitch = Random.Range(0.9471624f, 1.065239f);
            _aSrc_clearSkills.Play();
        }
        else
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Empty Skill Loadout");
        }

        // The prompt is closed, the profile saved and the buffer armed on both branches, including
        // the empty-loadout one.
        Cancel_SkillPromptWindow();

        ProfileDataManager._current.Save_ProfileData();
        Init_CommandBuffer(0.35f);
    }
    private void Apply_SkillToLoadout()
    {
        // Every skill cooldown is reset to zero whenever a skill is placed.
        for (int i = 0; i < _pCasting._skillCoolDowns.Length; i++)
        {
            _pCasting._skillCoolDowns[i] = 0;
        }

        // This finds the skill already occupying the target slot. It takes the dragged skill's
        // previous slot, which swaps the two, or is removed from the bar if the dragged skill was
        // not placed. For example, dragging from slot 2 onto slot 5 moves the old slot-5 skill to
        // slot 2.
        for (int i = 0; i < _pCasting._playerSkillStructs.Count; i++)
        {
            if (_pCasting._playerSkillStructs[i]._loadoutIndex != ActionBarManager._current._currentHighlightedSlotIndex)
                continue;

            int _currentSlotLoadoutIndex = -1;
            if (_skillStructDrag._isAppliedToLoadout)
            {
                _currentSlotLoadoutIndex = _skillStructDrag._loadoutIndex;
            }
            _pCasting._playerSkillStructs[i]._isAppliedToLoadout = _currentSlotLoadoutIndex > -1;
            _pCasting._playerSkillStructs[i]._loadoutIndex = _currentSlotLoadoutIndex;

            break;
        }

        // The dragged struct's data is written back at its own library index, now bound to the
        // highlighted slot and marked as applied.
        _pCasting._playerSkillStructs[_skillStructDrag._skillLibraryIndex]._skillLibraryIndex = _skillStructDrag._skillLibraryIndex;
        _pCasting._playerSkillStructs[_skillStructDrag._skillLibraryIndex]._loadoutIndex = ActionBarManager._current._currentHighlightedSlotIndex;
        _pCasting._playerSkillStructs[_skillStructDrag._skillLibraryIndex]._rank = _skillStructDrag._rank;
        _pCasting._playerSkillStructs[_skillStructDrag._skillLibraryIndex]._isAppliedToLoadout = true;

        // The target slot glows and the profile is saved, then the buffer blocks an immediate
        // repeat.
        ActionBarManager._current.Glow_ActionBarIcon(ActionBarManager._current._currentHighlightedSlotIndex);
        ProfileDataManager._current.Save_ProfileData();

        _aSrc_setSkill.Play();

        Init_CommandBuffer(0.35f);
    }
    private void Create_SkillListData()
    {
        // This local lookup shadows the cached field, so the component is fetched fresh from the
        // main player.
        PlayerCasting _pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();
        for (int i = 0; i < _pCasting._skillLibrary.Count; i++)
        {
            SkillLibrarySlot _slot = _pCasting._skillLibrary[i];
            GameObject _listObject = Instantiate(_listDataObject_prefab);
            SkillListDataEntry _entry = _listObject.GetComponent<SkillListDataEntry>();

            _entry._scriptSkill = _slot._scriptSkill;
            _entry._skillTier = _slot._skillTier;
            _entry._skillStructIndex = _slot._skillStructIndex;

            _listDataEntries.Add(_entry);

            // Each entry is parented under the content transform for its tier. A tier without a
            // case here leaves the object at the scene root.
            switch (_entry._skillTier)
            {
                case SkillTier.NOVICE:
                    _listObject.transform.SetParent(_noviceSkillContent);
                    break;
                case SkillTier.CLASS:
                    _listObject.transform.SetParent(_classSkillContent);
                    break;
                case SkillTier.TIER2:
                    _listObject.transform.SetParent(_tier2SkillContent);
                    break;
            }

            // Scale and position are reset after reparenting so the layout places the entry.
            _listObject.transform.localScale = Vector3.one;
            _listObject.transform.position = Vector3.zero;
        }
    }
    public void Clear_SkillListData()
    {
        // The entry objects are destroyed and the list emptied, which lets Handle_CellUpdate
        // create a fresh set.
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Destroy(_listDataEntries[i].gameObject);
        }
        _listDataEntries.Clear();
    }
    public void Init_ClassTabTooltip(int _tabValue)
    {
        PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        SkillTier _selectedTier = (SkillTier)(byte)_tabValue;
        // The CLASS tab with no class and the TIER2 tab return before the tooltip is positioned or
        // enabled.
        switch (_selectedTier)
        {
            case SkillTier.NOVICE:
                ToolTipManager._current.Apply_GenericToolTip("General Skills");
                break;
            case SkillTier.CLASS:
                if (!_pStats._class)
                    return;
                ToolTipManager._current.Apply_GenericToolTip(_pStats._class._className + " Skills");
                break;
            case SkillTier.TIER2:
                return;
        }
        // The tooltip is anchored 50 units above its reference point, then shown.
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector2(0, 50f));
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }
    /// <summary>
    /// This hides the same generic tooltip that Init_ClassTabTooltip shows.
    /// </summary>
    public void Disable_ClassTabToolTip() => ToolTipManager._current._genericToolTip.Disable_ToolTip();
}
