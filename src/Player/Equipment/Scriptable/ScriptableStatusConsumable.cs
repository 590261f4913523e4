/*
 * Defines an item asset that changes a player's health, mana, stamina and experience, applies
 * conditions to them, and can reset spent skill and attribute points. CanUseConsumable is the
 * gate: it refuses use when the effect would do nothing and, for button prompts, shows the reason.
 * Use_Consumable then applies the effects, but only to player entities and only on the server
 * instance.
 */
using UnityEngine;

// Package that contains all the data important for the Status Consumable proper behavior for all systems.

[CreateAssetMenu(fileName = "STATUSCONSUMABLE_", menuName = "ScriptableObjects/Item/Consumables/Status Consumable", order = 0)]
public class ScriptableStatusConsumable : ScriptableConsumable
{
    #region Data Fields

    [Space]
    public ScriptableCondition[] _selfConditions;
    [Header("Status Consumable")]
    public int _healthApply          = 0;
    public int _manaApply            = 0;
    public int _staminaApply         = 0;
    public int _expGain              = 0;
    [Space] 
    public bool _resetSkillPoints    = false;
    public bool _resetAttributePoints = false;

    #endregion
#region Core

    /// <summary>
    /// Only the first matching branch of the else-if chain can reject. The max-resource checks fire
    /// only when that resource is the only one the item raises: full health 100/100 with
    /// _healthApply 50 and the other two at 0 gives "At Max Health", but the same item with
    /// _manaApply 20 passes unless mana is full as well. The attribute check runs separately after
    /// the chain.
    /// </summary>
    public override bool CanUseConsumable(StatusEntity _statusEntity, bool _isButtonPrompt)
    {
        // Stats and casting are read from the entity's player, so this check expects a player
        // entity.
        Player player                    = _statusEntity._isPlayer;
        PlayerStats _localPlayerStats    = player.GetComponent<PlayerStats>();
        PlayerCasting _localPlayerCasting = player.GetComponent<PlayerCasting>();

        // Can't use if entity is maxed out
        if(_statusEntity._currentHealth >= _localPlayerStats._statStruct._maxHealth && _healthApply > 0 && _manaApply <= 0 && _staminaApply <= 0)
        {
            if(_isButtonPrompt)
                ErrorPromptTextManager.current.Init_ErrorPrompt("At Max Health");
                
            return false;
        }
        else if (_statusEntity._currentMana >= _localPlayerStats._statStruct._maxMana && _manaApply > 0 && _healthApply <= 0  && _staminaApply <= 0)
        {
            if(_isButtonPrompt)
                ErrorPromptTextManager.current.Init_ErrorPrompt("At Max Mana");
            return false;
        }
        else if (_statusEntity._currentStamina >= _localPlayerStats._statStruct._maxStamina && _staminaApply > 0 && _healthApply <= 0  && _manaApply <= 0)
        {
            if(_isButtonPrompt)
                ErrorPromptTextManager.current.Init_ErrorPrompt("At Max Stamina");
            return false;
        }
        else if (_statusEntity._currentHealth >= _localPlayerStats._statStruct._maxHealth && _statusEntity._currentMana >= _localPlayerStats._statStruct._maxMana && _healthApply > 0 && _manaApply > 0)
        {
            if(_isButtonPrompt)
                ErrorPromptTextManager.current.Init_ErrorPrompt("At Max Health and Mana");
            return false;
        }
        else if (_localPlayerStats._currentLevel >= GameManager._current._statLogics._maxMainLevel && _expGain > 0)
        {
            if(_isButtonPrompt)
                ErrorPromptTextManager.current.Init_ErrorPrompt("At Max Level");
            return false;
        }
        else if (_resetSkillPoints)
        {
            // Sums the ranks of every skill; a total of 0 means there is nothing to refund.
            int _totalSkillRanks = 0;
            for(int i = 0; i < _localPlayerCasting._playerSkillStructs.Count; i++)
            {
                _totalSkillRanks += _localPlayerCasting._playerSkillStructs[i]._rank;
            }
            if(!(_totalSkillRanks > 0))
            {
                if(_isButtonPrompt)
                    ErrorPromptTextManager.current.Init_ErrorPrompt("No Skill Points Spent");
                return false;
            }
        }

        if (_resetAttributePoints)
        {
            int _totalAttrPoints = 0;
            for(int i = 0; i < _localPlayerStats._syncAttributes.Count; i++)
            {
                _totalAttrPoints += _localPlayerStats._syncAttributes[i]._attributeValue;
            }
            // The total has to be above 4: attributes summing to exactly 4 are rejected with "No
            // Attribute Points Spent".
            if(!(_totalAttrPoints > 4))
            {
                if(_isButtonPrompt)
                    ErrorPromptTextManager.current.Init_ErrorPrompt("No Attribute Points Spent");
                return false;
            }
        }

        return true;
    }
    public override void Use_Consumable(StatusEntity _statusEntity) 
        => Apply_ConsumableCalculation(_statusEntity);

    #endregion
#region Internal 

    private void Apply_ConsumableCalculation(StatusEntity _statusEntity)
    {
        // Non-player entities are skipped entirely, and the effects below run only where the
        // entity is server-side.
        if(!_statusEntity._isPlayer)
            return; // Ignore non-player entities...

        // Initalize
        PlayerStats _pStats    = _statusEntity._isPlayer.GetComponent<PlayerStats>();

        // Apply
        if(_statusEntity.isServer)
        {
            // Health is given to Add_Health as a delta, while mana and stamina go to their Change_
            // methods as absolute targets built from the current value: with 30 mana and
            // _manaApply 20, Change_Mana receives 50. Negative amounts pass the != 0 checks too.
            if(_healthApply != 0)
                _statusEntity.Add_Health(this._healthApply);

            if(_manaApply != 0)
            {
                int _finalManaApply = _statusEntity._currentMana + this._manaApply;
                _statusEntity.Change_Mana(_finalManaApply);
            }

            if(this._staminaApply != 0)
            {
                int _finalStaminaApply = _statusEntity._currentStamina + this._staminaApply;
                _statusEntity.Change_Stamina(_finalStaminaApply);
            }

            // Only positive experience is granted, passed together with the player's current
            // level.
            if(_expGain > 0)
            {
                _pStats.GainExp(_expGain, _pStats._currentLevel);
            }

            // Each condition is applied to the user in array order.
            for(int i = 0; i < _selfConditions.Length; i++)
            {
                _selfConditions[i].Apply_ConditionToEntity(_statusEntity);
            }

            if(_resetSkillPoints)
            {
                _pStats.Reset_SkillPoints();
            }

            if(_resetAttributePoints)
            {
                _pStats.Reset_AttributePoints();
            }
        }
    }

    #endregion
    
}
