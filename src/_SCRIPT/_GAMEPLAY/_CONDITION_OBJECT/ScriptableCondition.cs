/*
 * Defines a condition asset that holds a condition's rank, timing, cancel rules and visual
 * settings, and leaves its start, tick and end effects to subclasses. Apply_ConditionToEntity
 * decides whether the condition lands on a StatusEntity by scanning that entity's _syncConditions,
 * a list of "name_rank" strings. Only the server adds, removes or rewrites those entries, while
 * any caller can reset durations in _appliedConditions. OnValidate clamps duration and rank when
 * the asset is edited.
 */
using UnityEngine;

public abstract class ScriptableCondition : ScriptableObject
{
    [Header("Scriptable Condition")]
    public string _conditionName = "new condition";
    public int _conditionRank = 1;
    public ConditionType _conditionType = ConditionType.BOON;

    [Space()]
    public Sprite _conditionIcon = null;
    public bool _displayConditionOnUI = true;
    [TextArea(2,3)] public string _conditionDescription = "new description";

    [Space()]
    public float _duration = 1f;
    [Range(0f, 12f)]
    public float _repeatRate = 0f;

    [Tooltip("Condition stays permanently until the entity is gone.")]
    public bool _isPermanent = false;

    [Tooltip("Able to stack conditions. Consider adding a stack limit later.")]
    public bool _isStackable = false;

    [Tooltip("Refreshes the condition duration when re-applied.")]
    public bool _isRefreshable = true;

    [Tooltip("Applies the condition effect right away when applied. Consider disabling this on DOT conditions.")]
    public bool _applyConditionOnRecieve = true;

    [Tooltip("Cancels the condition if the entity is hit, regardless if they block it or not.")]
    public bool _cancelOnHit = false;

    [Tooltip("Cancels the conidition if the entity successfully casts a skill of a type.")]
    public CancelConditionOnCastType _cancelOnSkillCast = CancelConditionOnCastType.NONE;

    [Tooltip("Cancels the condition if the entity attacks.")]
    public bool _cancelOnAttack = false;

    [Tooltip("Only affects dead entities. This condition will not be applied to living entities.")]
    public bool _affectDeadEntities = false;

    [Header("Object / Effect")]
    public GameObject _conditionObject = null;
    public GameObject _endConditionObject = null;

    [Space()]
    public Color _effectTint = Color.white;
    public bool _tintEntityOnEffect = false;
    
    [Space()]
    public Color _effectShine = Color.white;
    [Range(0f, 1f)]
    public float _shineIntensity = 0.85f;
    public bool _shineEntityOnEffect = false;

    #region Abstract Methods
        /// <summary>
        /// Subclasses implement these three effect hooks; nothing in this class calls them.
        /// </summary>
        public abstract void Init_ConditionEffect(StatusEntity _targetEntity, StatStruct _parentStatStruct);
        public abstract void Update_ConditionEffect(StatusEntity _targetEntity, ConditionData _conDat);
        public abstract void End_ConditionEffect(StatusEntity _targetEntity);
    #endregion

    #region Handle Condition Stacking
        public void Apply_ConditionToEntity(StatusEntity _targetEntity)
        {
            // Living entities only, or dead entities only when specified.
            bool _validTarget = _targetEntity._currentHealth > 0 && _affectDeadEntities == false || _targetEntity._currentHealth <= 0 && _affectDeadEntities == true;
            if(_validTarget == false)
                return;

            for(int i = 0; i < _targetEntity._syncConditions.Count; i++)
            {
                // Entries have the form name_rank, so "Burn_2" splits into the name "Burn" at
                // index 0 and the rank "2" at index 1.
                string[] _conEntr = _targetEntity._syncConditions[i].Split("_");
                string _conRankCap = _conEntr[1];
                string _conName = _conEntr[0];

                if(_conName != (_conditionName ?? string.Empty))
                continue;
            
                // If parsing fails, _result stays 0, so the entry counts as lower than any rank
                // above zero.
                int.TryParse(_conRankCap, out int _result);
                
                // On the server a weaker entry is removed, and i-- keeps the loop from skipping
                // the entry that shifts into its slot. For example, applying rank 2 over "Burn_1"
                // removes it; if no other Burn entry remains, the new entry is added after the
                // loop.
                if(_result < _conditionRank && _targetEntity.isServer == true)
                {
                    _targetEntity._syncConditions.RemoveAt(i);
                    i--;
                    continue;
                }
                else if(_result > _conditionRank)
                {
                    // A stronger entry with the same name blocks this weaker condition entirely.
                    return;
                }

                // A same rank condition exists. Refresh Duration and / or stack.
                if(_targetEntity.isServer == true)
                {
                    // Stacks are plain duplicate entries in the list, with no limit.
                    if(_isStackable == true)
                    {
                    _targetEntity._syncConditions.Add(string.Format("{0}_{1}", _conditionName, _conditionRank.ToString()));
                    }
                }
                if(_isRefreshable == true)
                {
                    // Matches by asset reference, so every applied instance of this asset is reset
                    // to the full _duration.
                    for(int j = 0; j < _targetEntity._appliedConditions.Count; j++)
                    {
                        if(_targetEntity._appliedConditions[j]._scriptableCondition == this)
                        {
                            _targetEntity._appliedConditions[j]._currentDuration = _duration;
                        }
                    }

                    if(_targetEntity.isServer == true)
                    {
                        _targetEntity._syncConditions[i] = "";
                        _targetEntity._syncConditions[i] = string.Format("{0}_{1}", _conditionName, _conditionRank.ToString());
                    }               
                }
                
                // Only the first surviving entry with this name is handled; the new entry below is
                // added only when none survives.
                return;
            }

            // No Other Conditions of The Same Name, Proceed to Applying New Condition.
            if(_targetEntity.isServer == true)
            {
            _targetEntity._syncConditions.Add(string.Format("{0}_{1}", _conditionName, _conditionRank.ToString()));
            }
        }
    #endregion

    #region On Validate
    public virtual void OnValidate() 
    {
        // Clamps values edited in the inspector so that duration and rank never go negative.
        if(_duration < 0f){ _duration = 0f; }
        if(_conditionRank < 0){ _conditionRank = 0; }
    }
    #endregion
}
