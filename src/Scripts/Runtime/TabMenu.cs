/*
 * Controls the in-game tab menu: one panel (the dolly element) holding an array of TabMenuCell
 * pages, of which one is shown at a time. Awake registers a singleton so other code can reach the
 * cached cells, such as the stats cell used by attribute rows. Update waits for the local player
 * and clears every cell until one exists. After that, each frame it forces the menu shut during
 * buffering, a non-active player condition, an open settings window or dialogue. It pins the page
 * in trade or quest-panel mode, reads hotkeys and navigation buttons, and enables only the
 * selected cell's element.
 */
using UnityEngine;
using Mirror;
using TMPro;
using UnityEngine.UI;

public class TabMenu : MonoBehaviour
{
    private Player _mainPlayer                                  = null;
    private PlayerStats _pStats                                 = null;

    [Header("In-Game Menu UI Parameters")]
    [SerializeField] private MenuElement _dollyElement          = null;
    [SerializeField] private Button      _button_previousCell;
    [SerializeField] private Button      _button_nextCell;
    [SerializeField] private GameObject  _pointsAvailDolly_L;
    [SerializeField] private GameObject  _pointsAvailDolly_R;
    /// <summary>
    /// Trade mode pins the page at index 2 and quest-panel mode at index 3; both hide the
    /// navigation buttons.
    /// </summary>
    public bool                          _itemTradeMode         = false;    
    public bool                          _questPanelMode        = false;
    public bool _isOpen = false;
    
    [Header("Cells")]
    [SerializeField] private TabMenuCell[] _menuCells           = new TabMenuCell[4];
    /// <summary>
    /// Filled by Cache_MenuCellTypes in Start, so these stay null until then.
    /// </summary>
    [HideInInspector] public StatsMenuCell                   _statsCell;
    [HideInInspector] public SkillsMenuCell                  _skillsCell;
    [HideInInspector] public ItemMenuCell                    _itemCell;
    [HideInInspector] public QuestMenuCell                   _questCell;
    [HideInInspector] public WhoMenuCell                     _whoCell;
    private int _currentCellSelection       = 0;
    /// <summary>
    /// The setter clamps to the range 0 to Length-1. For example, with five cells, 7 becomes 4 and
    /// -1 becomes 0, so stepping past either end stays on the end page. Any assignment that lands
    /// on a WhoMenuCell triggers a player-list refresh, which that cell rate-limits itself.
    /// </summary>
    public int CurrentCellSelection
    {
        get { return _currentCellSelection; }
        set
        {
            if(value < 0)
            { value = 0; }
            if(value > _menuCells.Length - 1)
            { value = _menuCells.Length - 1; }

            _currentCellSelection = value;

            // GetType is an exact match, so only a WhoMenuCell itself passes, not a subclass.
            if(_menuCells[_currentCellSelection].GetType() == typeof(WhoMenuCell))
            { _whoCell.Refresh_PlayerList(); }
        }
    }
    [HeaderAttribute("Prompt Window")]
    public int                              _selectedListID     = 0;

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc          = null;
    [SerializeField] private AudioClip _openTabMenu     = null;
    [SerializeField] private AudioClip _closeTabMenu    = null;
    
    public static TabMenu _current                      = null;
    #region Startup
         /// <summary>
         /// Only the first instance becomes _current. Later ones destroy their GameObject and
         /// return before wiring any buttons.
         /// </summary>
         private void Awake()
         {
            if(_current == null)
            { _current = this; }
            else
            { Destroy(gameObject); return; }

            _pointsAvailDolly_L.SetActive(false);
            _pointsAvailDolly_R.SetActive(false);

            _button_previousCell.onClick.AddListener(delegate { SelectPreviousCell(); });
            _button_nextCell.onClick.AddListener(delegate { SelectNextCell(); });

            _itemTradeMode      = false;
            _questPanelMode     = false;
         }

         private void Start() 
         {
              Cache_MenuCellTypes();
         }

         /// <summary>
         /// Exact type comparisons assign each reference. If two cells share a type, the later one
         /// wins, and any type not present stays null.
         /// </summary>
         private void Cache_MenuCellTypes()
         {
             for(int i = 0; i < _menuCells.Length; i++)
             {
                 if(_menuCells[i].GetType() == typeof(StatsMenuCell))
                 { _statsCell = (StatsMenuCell)_menuCells[i]; }

                 else if(_menuCells[i].GetType() == typeof(SkillsMenuCell))
                 { _skillsCell = (SkillsMenuCell)_menuCells[i]; }
                 
                 else if(_menuCells[i].GetType() == typeof(ItemMenuCell))
                 { _itemCell = (ItemMenuCell)_menuCells[i]; }

                 else if(_menuCells[i].GetType() == typeof(QuestMenuCell))
                 { _questCell = (QuestMenuCell)_menuCells[i]; }

                 else if(_menuCells[i].GetType() == typeof(WhoMenuCell))
                 { _whoCell = (WhoMenuCell)_menuCells[i]; }
             }
         }
    #endregion

    #region Local Player
        private void Update() 
        {
            if(!_mainPlayer)
            { Handle_LocateMainPlayer(); }
            else
            {
                // INTERRUPT RECALL CASTING WHILE OPEN
                if(_isOpen && _mainPlayer._pCasting._currentCastSkill == _mainPlayer._pCasting._recallSkill)
                { _mainPlayer._pCasting.Cmd_InitCastInterrupt(); }

                Handle_TabMenuControl();
            }
        }
        
        /// <summary>
        /// Runs every frame while there is no main player, keeping the panel closed and destroying
        /// each cell's list entries. Once the player appears, it caches the player and its stats
        /// and resets to page 0. The clearing still runs on that frame.
        /// </summary>
        private void Handle_LocateMainPlayer()
        {
            _dollyElement.isEnabled = false;
            _isOpen                 = false;

            for(int i = 0; i < _menuCells.Length; i++)
            {
                _menuCells[i]._menuCellElement.isEnabled = false;
                _menuCells[i].Clear_ListData();
            }
                

            if(Player._mainPlayer)
            {
                _mainPlayer = Player._mainPlayer;
                _pStats = _mainPlayer._pStats;
                
                CurrentCellSelection = 0;
            }
        }

        /// <summary>
        /// Only the dolly element is switched off here; _isOpen follows on the next frame when
        /// Handle_TabMenuControl copies the element's state.
        /// </summary>
        public void Close_TabMenu()
        {
            _dollyElement.isEnabled = false;
            _aSrc.PlayOneShot(_closeTabMenu, 0.75f);
            _itemCell.Cancel_ItemPromptWindow();
            _itemCell.Cancel_QuantityPrompt();
            ToolTipManager._current.Disable_AllTooltips();
        }
    #endregion

    #region Tab Menu Control
        /// <summary>
        /// Runs once per frame after the main player is found. The order is: forced-close checks,
        /// copy open state, mode pinning or dialogue close, hotkeys, navigation buttons, then cell
        /// visibility.
        /// </summary>
        private void Handle_TabMenuControl()
        {
            // Silences this menu's sounds while the player is buffering.
            _aSrc.enabled = !_mainPlayer._bufferingStatus;

            // Each forced close also puts the item cell back on the gear tab, so the next opening
            // starts there.
            if(_mainPlayer._bufferingStatus || _mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE || SettingsManager._current._isOpen)
            { 
                _isOpen                  = false;
                _dollyElement.isEnabled  = false; 
                _itemCell._currentEquipCellTab = EquipCellTab.GEAR;
                return; 
            }

            // _isOpen is taken before hotkeys run, so the hotkey handlers below see the previous
            // frame's open state when picking a sound.
            _isOpen = _dollyElement.isEnabled;

            // This branch does not return, so hotkeys still run afterwards in the same frame. On
            // the next frame the mode puts its page and open state back.
            if(_itemTradeMode || _questPanelMode)
            {
                if (_itemTradeMode)
                {
                    CurrentCellSelection = 2;
                }
                else if (_questPanelMode)
                {
                    CurrentCellSelection = 3;
                }

                _button_previousCell.gameObject.SetActive(false);
                _button_nextCell.gameObject.SetActive(false);
                
                _pointsAvailDolly_L.SetActive(false);
                _pointsAvailDolly_R.SetActive(false);
                
                _dollyElement.isEnabled = true;
            } 
            else if(DialogManager._current._isDialogEnabled)
            { 
                _isOpen = false;
                _dollyElement.isEnabled = false; 
                _itemCell._currentEquipCellTab = EquipCellTab.GEAR;
                return; 
            }
            
            Handle_HotkeyControl();
            Handle_ButtonControl();

            // This runs whether or not the panel is open, so the selected cell keeps its element
            // enabled even while the menu is closed.
            _menuCells[_currentCellSelection]._menuCellElement.isEnabled = true;

            for(int i = 0; i < _menuCells.Length; i++)
            { 
                if(i != _currentCellSelection)
                {
                    if(_menuCells[i]._menuCellElement.isEnabled)
                    { _menuCells[i]._menuCellElement.isEnabled = false; }
                }
            }
        }

        /// <summary>
        /// Item and stats state are reset before stepping. The clamp in CurrentCellSelection stops
        /// the step at the last page.
        /// </summary>
        private void SelectNextCell()
        {
            _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
            Reset_ItemCellParams();
            CurrentCellSelection++;
        }

        private void SelectPreviousCell()
        {
            _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
            Reset_ItemCellParams();
            CurrentCellSelection--;
        }

        /// <summary>
        /// Throws away any staged attribute projection and returns the item page to its default
        /// view: model rotation, closed prompts, inventory tab 0, refreshed equip cells and the
        /// gear tab. Navigation buttons call it, but hotkey page changes do not.
        /// </summary>
        private void Reset_ItemCellParams()
        {
            _statsCell.Reset_AttributeProjection();

            _itemCell.Reset_RaceModelDisplayRotation();
            _itemCell.Cancel_ItemPromptWindow();
            _itemCell.Cancel_QuantityPrompt();
            _itemCell.Init_InventoryTab(0);
            _itemCell.Refresh_EquipCells();

            _itemCell._currentEquipCellTab = EquipCellTab.GEAR;
        }
    #endregion

    #region Control
        /// <summary>
        /// Skipped in trade and quest-panel modes, which hide these buttons themselves. Otherwise
        /// each button shows only when a neighbouring page exists and is labelled with that page's
        /// tag. Example: on page 0, previous is hidden and next reads "&lt;tag of page 1&gt;
        /// &gt;&gt;".
        /// </summary>
        private void Handle_ButtonControl()
        {
            if(_itemTradeMode || _questPanelMode)
            { return; }

            if(!(_currentCellSelection > 0))
            { _button_previousCell.gameObject.SetActive(false); }
            else
            { _button_previousCell.gameObject.SetActive(true); }

            if(!(_currentCellSelection < _menuCells.Length - 1))
            { _button_nextCell.gameObject.SetActive(false); }
            else
            { _button_nextCell.gameObject.SetActive(true); }

            if(_currentCellSelection > 0)
            { _button_previousCell.GetComponentInChildren<Text>().text = $"<< {_menuCells[_currentCellSelection - 1]._menuCell_tag}"; }
            
            if(_currentCellSelection < _menuCells.Length - 1)
            { _button_nextCell.GetComponentInChildren<Text>().text = $"{_menuCells[_currentCellSelection + 1]._menuCell_tag} >>"; }

            // The left indicator lights for attribute points on page 1 or skill points on page 2.
            // The right one lights for skill points on page 0.
            if((_pStats._currentAttributePoints > 0 && _currentCellSelection == 1) || (_pStats._currentSkillPoints > 0 && _currentCellSelection == 2))
            { _pointsAvailDolly_L.SetActive(true); }
            else
            { _pointsAvailDolly_L.SetActive(false); }

            if(_pStats._currentSkillPoints > 0 && _currentCellSelection == 0)
            { _pointsAvailDolly_R.SetActive(true); }
            else
            { _pointsAvailDolly_R.SetActive(false); }
        }

        /// <summary>
        /// Ignored while a dialog trigger is set, while the item cell holds a list entry, or while
        /// chatting. Page hotkeys only open the menu and never close it. Checks run in order, so if
        /// several are pressed in one frame the last one wins; for example, the stat and who keys
        /// together end on page 4, and a page key reopens a panel the tab key just closed.
        /// </summary>
        private void Handle_HotkeyControl()
        {
            if(DialogManager._current._currentDialogTrigger != null)
            { return; }

            if(_itemCell._heldItemListDataEntry)
            { return; }

            if(_mainPlayer._inChat)
            { return; }

            // Open-Close the UI
            if(Input.GetKeyDown(InputControlManager.current._tabMenu))
            {
                if(_dollyElement.isEnabled)
                {
                    Close_TabMenu();
                }
                else
                { 
                    // Opening onto page 4 refreshes the player list, because no selection change
                    // happens here to trigger it.
                    if(_currentCellSelection == 4)
                    { _whoCell.Refresh_PlayerList(); }

                    _aSrc.PlayOneShot(_openTabMenu, 0.75f);
                    _dollyElement.isEnabled = true; 
                }
            }

            // Stat Menu
            if(Input.GetKeyDown(InputControlManager.current._statMenuHotkey))
            {
                if(!_isOpen)
                { _aSrc.PlayOneShot(_openTabMenu, 0.75f); }
                else
                { _aSrc.PlayOneShot(_closeTabMenu, 0.55f); }

                _dollyElement.isEnabled = true;
                CurrentCellSelection = 0;
            }

            // Skill Menu
            if(Input.GetKeyDown(InputControlManager.current._skillMenuHotkey))
            {
                if(!_isOpen)
                { _aSrc.PlayOneShot(_openTabMenu, 0.75f); }
                else
                { _aSrc.PlayOneShot(_closeTabMenu, 0.55f); }

                _dollyElement.isEnabled = true;
                CurrentCellSelection = 1;
            }

            // Item Menu
            if(Input.GetKeyDown(InputControlManager.current._itemMenuHotkey))
            {
                if(!_isOpen)
                { _aSrc.PlayOneShot(_openTabMenu, 0.75f); }
                else
                { _aSrc.PlayOneShot(_closeTabMenu, 0.55f); }

                _dollyElement.isEnabled = true;
                CurrentCellSelection = 2;
            }

            // Quest Menu
            if(Input.GetKeyDown(InputControlManager.current._questMenuHotkey))
            {
                if(!_isOpen)
                { _aSrc.PlayOneShot(_openTabMenu, 0.75f); }
                else
                { _aSrc.PlayOneShot(_closeTabMenu, 0.55f); }

                _dollyElement.isEnabled = true;
                CurrentCellSelection = 3;
            }

            // Who Menu
            if(Input.GetKeyDown(InputControlManager.current._whoMenuHotkey))
            {
                if(!_isOpen)
                { _aSrc.PlayOneShot(_openTabMenu, 0.75f); }
                else
                { _aSrc.PlayOneShot(_closeTabMenu, 0.55f); }

                // The setter below also calls Refresh_PlayerList, but that second call returns
                // early because this first call has just set the 2.5 second refresh buffer.
                _whoCell.Refresh_PlayerList();

                _dollyElement.isEnabled = true;
                CurrentCellSelection = 4;
            }

        }
    #endregion
}
