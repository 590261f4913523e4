/*
 * Shows a panel with the main player's current target: its name, level, health fill, and a row of
 * condition icons, plus defense counters and an element icon for creep targets. Each LateUpdate
 * re-reads the public target field and rebuilds the panel, so other scripts only need to assign
 * `_setStatusEntityTarget`. Condition icons are spawned once per applied condition and tracked in
 * two parallel lists. When the target changes or any shown condition has ended, all icons are
 * destroyed and both lists are emptied, so the next frames spawn them again from the target's
 * current conditions.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TargetInfoDisplayManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it holds whichever instance woke last.
    /// </summary>
    public static TargetInfoDisplayManager _current;

    [Header("Target Info Display")]
    public StatusEntity _setStatusEntityTarget = null;

    [Space(5)]
    [SerializeField] private CanvasGroup _displayGroup = null;
    [SerializeField] private CanvasGroup _targetElementIconGroup = null;

    [Space(5)]
    [SerializeField] private Text _targetNameField = null;
    [SerializeField] private Text _targetLevelCounter = null;
    [SerializeField] private Text _targetDefenseCounter = null;
    [SerializeField] private Text _targetMagicDefenseCounter = null;
    [SerializeField] private Color _lowDefColor = Color.red;

    [SerializeField] private Image _targetHealthFill = null;
    [SerializeField] private Image _targetElementIcon = null;

    [SerializeField] private Transform _conditionIconContent = null;
    [SerializeField] private GameObject _conditionIconPrefab = null;
    public List<ConditionListDataEntry> _conditionDataEntries = new List<ConditionListDataEntry>();
    /// <summary>
    /// The condition data that already has an icon, checked before spawning so that a condition
    /// gets one icon at most.
    /// </summary>
    public List<ConditionData> _cachedConditionData = new List<ConditionData>();

    private Creep _cachedCreepTarget;
    /// <summary>
    /// The target from the previous frame, compared against the current one to detect a switch.
    /// </summary>
    private StatusEntity _cachedStatusEntityTarget;
    private float _healthFillAmount;

    private void Awake()
    {
        _current = this;

        // The panel stays hidden until a target is set while the player is active.
        _displayGroup.alpha = 0;
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update in the frame, so the panel shows health and
        // conditions as changed during that frame.
        Handle_TargetInfoDisplay();
    }

    void Handle_TargetInfoDisplay()
    {
        // With no main player the method returns before touching anything, so the panel keeps its
        // last state.
        if(!Player._mainPlayer)return;

        // No target or player is not active. Disable target entris;
        if(!_setStatusEntityTarget || Player._mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            // Clearing the field here means a target has to be assigned again once the player is
            // active; it is not restored.
            _setStatusEntityTarget = null;
            _displayGroup.alpha = 0;
            Clear_ConditionGrid();
            _cachedConditionData.Clear();
            return;
        }
        // Execution only gets here with a target set and an active player, so the panel is always
        // shown at this point.
        if(_setStatusEntityTarget || Player._mainPlayer._currentPlayerCondition == PlayerCondition.ACTIVE)
            _displayGroup.alpha = 1;

        // If target is different than cached target, clear names in grid.
        if(_setStatusEntityTarget != _cachedStatusEntityTarget)
        {
            Clear_ConditionGrid();
            _cachedConditionData.Clear();
        }
        _cachedStatusEntityTarget = _setStatusEntityTarget;

        // If target is a Player. Player is null if target is a creep, no problem there.
        if(_setStatusEntityTarget._isPlayer)
        {
            #region Player Target Initializations
            // `_isPlayer` holds a Player reference and doubles as the test above; it is null for
            // creeps.
            Player _p = _setStatusEntityTarget._isPlayer;
            PlayerStats _pStats = _p.GetComponent<PlayerStats>();

            _targetNameField.text = _setStatusEntityTarget._isPlayer._nickname ?? "";
            _targetLevelCounter.text = string.Format("{0}", _pStats._currentLevel);

            // Disable target element.
            _targetElementIconGroup.alpha = 0;

            // Handle healthbar;
            _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_pStats._statStruct._maxHealth;
            // Fill is current over max health; for example 50 / 200 gives 0.25, a quarter-filled
            // bar.
            _targetHealthFill.fillAmount = _healthFillAmount;
            #endregion
        }

        // If target is a creep. Creep is null if target is a player, no problem there.
        if(_setStatusEntityTarget._isCreep)
        {
            #region Creep Target Initializations
            
            // Shotcut:
            Creep _c = _setStatusEntityTarget._isCreep;
            if(!_c)return;


            // The main player's stats, not the target's, supply the level used for the colour
            // comparison below.
            PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

            // If creep is different than cached creep, clear names in grid.
            if(_cachedCreepTarget != null && _c != _cachedCreepTarget)
            {
                Clear_ConditionGrid();
                _cachedConditionData.Clear();
            }

            _cachedCreepTarget = _c;

            _targetNameField.text = _c._creepDisplayName ?? "";
            // The counters turn `_lowDefColor` when current defense falls below the base value
            // from `_scriptCreep`.
            _targetDefenseCounter.text = string.Format("{0}", _c._statStruct._defense);
            _targetMagicDefenseCounter.text = string.Format("{0}", _c._statStruct._magicDefense);

            // Compare def and mdef.
            if(_c._statStruct._defense < _c._scriptCreep._creepStatStruct._defense)
                _targetDefenseCounter.color = _lowDefColor;
            else  
                _targetDefenseCounter.color = Color.white;

            if(_c._statStruct._magicDefense < _c._scriptCreep._creepStatStruct._magicDefense)
                _targetMagicDefenseCounter.color = _lowDefColor;
            else  
                _targetMagicDefenseCounter.color = Color.white;

            // Level compare:
            int _levelCompare = _c._creepLevel - _pStats._currentLevel;
            
            #region Colored level display.
            // The level difference is creep level minus player level. These checks run in order
            // and later ones overwrite earlier ones: grey at -6 or less, lime at -5, #afff00 at -4
            // to -3, yellow at -2 to 2, orange at 3 to 4, red at 5 or more. For example, creep 12
            // against player 8 gives 4, which is set yellow here and then orange.
            if(_levelCompare <= -3 && _levelCompare > -5)
                _targetLevelCounter.text = string.Format("<color=#afff00>{0}</color>", _c._creepLevel);

            if(_levelCompare <= -5 && _levelCompare > -6)
                _targetLevelCounter.text = string.Format("<color=lime>{0}</color>", _c._creepLevel);

            if(_levelCompare <= -6)
                _targetLevelCounter.text = string.Format("<color=grey>{0}</color>", _c._creepLevel);


            if(_levelCompare > -3)
                _targetLevelCounter.text = string.Format("<color=yellow>{0}</color>", _c._creepLevel);

            if(_levelCompare >= 3 && _levelCompare < 5)
                _targetLevelCounter.text = string.Format("<color=orange>{0}</color>", _c._creepLevel);

            if(_levelCompare >= 5)
                _targetLevelCounter.text = string.Format("<color=red>{0}</color>", _c._creepLevel);
            #endregion

            // Handle element icon
            if(_c._combatElement == null)   _targetElementIcon.sprite = GameManager._current._statLogics._defaultCombatElement._elementIcon;
            else                            _targetElementIcon.sprite = _c._combatElement._elementIcon;
            // Re-enable element.
            _targetElementIconGroup.alpha = 1;


            // Handle healthbar;
            _healthFillAmount = (float)_setStatusEntityTarget._currentHealth / (float)_c._statStruct._maxHealth;
            _targetHealthFill.fillAmount = _healthFillAmount;

            #endregion
            
        }

        //Make sure to remove entries whose condition has ended.
        for (int c = 0; c < _conditionDataEntries.Count; c++)
        {
            // One expired or deactivated condition wipes every icon and returns. The next frame
            // the loop below re-adds icons for all conditions still applied.
            if(_conditionDataEntries[c]._conditionData._currentDuration <= 0 || !_conditionDataEntries[c]._conditionData._conditionEffectObject.activeInHierarchy)
            {
                Clear_ConditionGrid();
                _cachedConditionData.Clear();
                return;
            }
        }

        // Condition Data
        for (int c = 0; c < _setStatusEntityTarget._appliedConditions.Count; c++)
        {
            ConditionData _cLoop = _setStatusEntityTarget._appliedConditions[c];

            // Membership is checked against the cache, not the icon list, so emptying the cache is
            // what allows icons to be spawned again.
            if(!_cachedConditionData.Contains(_cLoop))
            {
                _cachedConditionData.Add(_cLoop);
                Add_ConditionListEntry(_cLoop);
            }
        }

    }

    public void Add_ConditionListEntry(ConditionData _conditionData)
    {
        GameObject _cIcon = Instantiate(_conditionIconPrefab);
        _cIcon.transform.SetParent(_conditionIconContent);
        _cIcon.transform.position = Vector3.zero;
        // The prefab must carry a ConditionListDataEntry, since the entry is used without a null
        // check.
        ConditionListDataEntry _cListData = _cIcon.GetComponent<ConditionListDataEntry>();
        _cListData._conditionData = _conditionData;

        _conditionDataEntries.Add(_cListData);
    }

    public void Clear_ConditionGrid()
    {
        for (int d = 0; d < _conditionDataEntries.Count; d++)
        {
            // Destroy takes effect at the end of the frame, but the list is emptied right away, so
            // no destroyed entry stays referenced.
            Destroy(_conditionDataEntries[d].gameObject);
        }

        _conditionDataEntries.Clear();
    }
}
