/*
 * A stat attribute asset holds a list of modifier entries. Calculate_StatStruct folds an attribute
 * value and the player's level through those entries into a StatStruct. Apply_AttributeCalculation
 * runs that calculation on the server and stores the result on PlayerStats.
 * Project_AttributeCalculation runs it only for the local client player and hands the result to
 * the tab menu's stats cell as a preview. Both go through the same calculation, so the preview and
 * the applied stats use identical math.
 */
using UnityEngine;

[System.Serializable]
public class AttributeModifierStruct
{
    /// <summary>
    /// Each field set above 0 here selects which stat this entry changes and also serves as that
    /// stat's per-point factor.
    /// </summary>
    public StatStruct _statStruct;
    public float _statIncreasePercentage;
    public float _statDampen;
    [Space(5)] 
    public float _statBaseMultiplier = 0.05f;
}

[CreateAssetMenu (fileName = "attribute_", menuName = "ScriptableObjects/Game Logic/Stat Attribute", order = 3)]
public class ScriptableStatAttribute : ScriptableObject
{
    public string _attributeName;
    public Sprite _attributeIcon;
    [TextArea] public string _attributeDescriptor;
    public Color _attributeStringColor = Color.white;

    [Header("Combat Stat Modifiers")]
    public AttributeModifierStruct[] _statStructs;

    /// <summary>
    /// Returns without doing anything unless this PlayerStats instance is running on the server.
    /// Only the server writes _newStatStruct.
    /// </summary>
    public void Apply_AttributeCalculation (PlayerStats _pStats, int _atbValue, StatStruct _statStruct)
    {
        if(!_pStats.isServer) { return; }

        StatStruct _setStatStruct = Calculate_StatStruct(_pStats, _atbValue, _statStruct);
        _pStats._newStatStruct = _setStatStruct;
    }

    /// <summary>
    /// Runs only on the client for the local player, and writes only the projection used by
    /// TabMenu's stats cell, so it never changes the player's real stats.
    /// </summary>
    public void Project_AttributeCalculation (PlayerStats _pStats, int _atbValue, StatStruct _statStruct)
    {
        if(!_pStats.isClient) { return; }
        if(!_pStats.isLocalPlayer) { return; }

        StatStruct _setStatStruct = Calculate_StatStruct(_pStats, _atbValue, _statStruct);
        TabMenu._current._statsCell._projectionStatStruct = _setStatStruct;
    }

    /// <summary>
    /// Starts from the passed-in struct and applies each entry in order. Each entry writes back
    /// into _statStruct, so a later entry reads the values written by earlier ones. Stats whose
    /// modifier field is 0 or below keep their incoming value.
    /// </summary>
    public StatStruct Calculate_StatStruct (PlayerStats _pStats, int _atbValue, StatStruct _statStruct)
    {
        int _currentLevel = _pStats._currentLevel;

        for(int i = 0 ; i < _statStructs.Length ; i++)
        {
            //Does some calculations
            float _calculatedStat =  _statStructs[i]._statIncreasePercentage * _atbValue * (_currentLevel + (1f/_statStructs[i]._statDampen));
            // Worked numbers for the two shared terms: with _statIncreasePercentage 0.5, atb 10,
            // level 4 and _statDampen 2, _calculatedStat is 0.5*10*(4+0.5) = 22.5. _multiplier is
            // 4*0.05 = 0.2 with the default base multiplier.
            float _multiplier = _currentLevel * _statStructs[i]._statBaseMultiplier;

            #region Max HP
            if(_statStructs[i]._statStruct._maxHealth > 0)
            {
                // The curve is evaluated at level-1, so level 1 reads the curve at 0. Example:
                // curve 100, incoming 20, modifier 5 and atb 10 give 100+20+50 = 170.
                int _baseMaxHealth = (int)GameManager._current._statLogics._maxHealthCurve.Evaluate(_currentLevel-1);
                int _newMaxHealth = _baseMaxHealth + _statStruct._maxHealth + (_statStructs[i]._statStruct._maxHealth * _atbValue);
                _statStruct._maxHealth = _newMaxHealth;
            }
            #endregion
            #region Max MP
            if(_statStructs[i]._statStruct._maxMana > 0)
            {
                int _baseMaxMana = (int)GameManager._current._statLogics._maxManaCurve.Evaluate(_currentLevel-1);
                // The attribute's share is truncated before multiplying. Example: atb 10 gives
                // (int)4.5 = 4, so modifier 3 adds 12.
                int _newMaxMana = _baseMaxMana + _statStruct._maxMana + (_statStructs[i]._statStruct._maxMana * (int)(_atbValue * 0.45f));
                _statStruct._maxMana = _newMaxMana;
            }
            #endregion
            #region Max SP
            if(_statStructs[i]._statStruct._maxStamina > 0)
            {
                int _baseMaxStamina = (int)GameManager._current._statLogics._maxStaminaCurve.Evaluate(_currentLevel-1);
                // Replaces the incoming stamina instead of adding to it. Using 22.5/2 = 11.25 →
                // 11, modifier 3 gives 33, plus 0.2*0.35 = 0.07, which truncates to 33 on top of
                // the curve value.
                int _newMaxStamina = _baseMaxStamina + (int)((_statStructs[i]._statStruct._maxStamina * (int)(_calculatedStat/_statStructs[i]._statDampen)) + (_multiplier * 0.35f));
                _statStruct._maxStamina = _newMaxStamina;
            }
            #endregion
            #region Attack Power
            if(_statStructs[i]._statStruct._attackPower > 0) 
            { 
                // Replaces the incoming value. Example: atb 10, modifier 2, level 4, dampen 2
                // gives 10 + 16 = 26. Magic power below uses the same formula.
                int _newAttackPower = _atbValue + (int)(_statStructs[i]._statStruct._attackPower * _currentLevel * _statStructs[i]._statDampen);
                _statStruct._attackPower = _newAttackPower;
            }
            #endregion
            #region Range Power
            if(_statStructs[i]._statStruct._rangePower > 0)
            {
                // Truncation can yield 0. For example, atb 1 gives (int)0.5 = 0, so the result is
                // raised to a floor of 1.
                int _newRangePower = _statStructs[i]._statStruct._rangePower * (int)(_atbValue * 0.50f);
                if(_newRangePower <= 0) { _newRangePower = 1; }

                _statStruct._rangePower = _newRangePower;
            }
            #endregion
            #region Magic Power
            if(_statStructs[i]._statStruct._magicPower > 0) 
            { 
                int _newMagicPower = _atbValue + (int)(_statStructs[i]._statStruct._magicPower * _currentLevel * _statStructs[i]._statDampen);
                _statStruct._magicPower = _newMagicPower;
            }
            #endregion
            #region Critical Rate
            if(_statStructs[i]._statStruct._criticalRate > 0) 
            { 
                float _critRate = 0;
                
                // Adds to the incoming rate and caps it at 1.0, with no lower bound. Example: 0.05
                // + 0.01*10 = 0.15.
                _critRate = _statStruct._criticalRate + _statStructs[i]._statStruct._criticalRate * _atbValue;
                if(_critRate > 1) { _critRate = 1.00f; }
                _statStruct._criticalRate = _critRate;
            }
            #endregion
            #region Magical Crit Rate
            if(_statStructs[i]._statStruct._magicCriticalRate > 0) 
            { 
                float _magicCritRate = 0;
                
                _magicCritRate = _statStruct._magicCriticalRate + _statStructs[i]._statStruct._magicCriticalRate * _atbValue;
                if(_magicCritRate > 1) { _magicCritRate = 1.00f; }
                _statStruct._magicCriticalRate = _magicCritRate;
            }
            #endregion
            #region Defense
            if(_statStructs[i]._statStruct._defense > 0)
            {
                int _newDef = 1;
                // Starts from 1 and ignores the incoming defense. Example: modifier 2 times
                // (int)(22.5/2) = 11 gives 22, plus (int)(0.2*0.35) = 0, for a total of 23.
                _newDef += (_statStructs[i]._statStruct._defense * (int)(_calculatedStat/_statStructs[i]._statDampen)) + (int)(_multiplier * 0.35f);
                _statStruct._defense = _newDef;
            }
            #endregion
            #region Magic Defense
            if(_statStructs[i]._statStruct._magicDefense > 0)
            {
                int _newMDef = 1;
                // Same as defense, but with a 0.25 share of _multiplier.
                _newMDef += (_statStructs[i]._statStruct._magicDefense * (int)(_calculatedStat/_statStructs[i]._statDampen)) + (int)(_multiplier * 0.25f);
                _statStruct._magicDefense = _newMDef;
            }
            #endregion
            #region Evasion
            if(_statStructs[i]._statStruct._evasion > 0) 
            { 
                float _newEvasion = 0;
                
                // Added to the incoming evasion and capped at 1.0, like the crit rates.
                _newEvasion = _statStruct._evasion + _statStructs[i]._statStruct._evasion * _atbValue;
                if(_newEvasion > 1) { _newEvasion = 1.00f; }
                _statStruct._evasion = _newEvasion;
            }
            #endregion
        }
        // Returns the updated struct. The callers decide whether it is stored as real stats or
        // shown as a projection.
        return _statStruct;
    }
}
