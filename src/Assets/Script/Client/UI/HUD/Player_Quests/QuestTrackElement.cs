/*
 * Builds the multi-line progress text for one tracked quest from the main player's progress entry
 * at _questIndex. The tracker manager sets that index to the quest's position in the player's
 * quest list. The text is rebuilt from scratch each frame: item requirements first, then creep
 * kills, then trigger counts, one line each. The base text colour is then set from the completion
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestTrackElement : MonoBehaviour 
{
  [Header("Quest Track Element")]
  public ScriptableQuest _scriptQuest = null;
  public Text _trackQuestNameText = null;
  public Text _trackElementText = null;
  public int _questIndex = 0;

  private void Update() 
  {
    if(!_scriptQuest) 
      return;
    
    if(!Player._mainPlayer) 
      return;

    Handle_QuestTrackInfo();
  }
  private void Handle_QuestTrackInfo() 
  {
    PlayerQuesting _pQuest = Player._mainPlayer.GetComponent<PlayerQuesting>();
    // With no progress entries at all, the previous text is left as it was.
    if(_pQuest._questProgressData.Count <= 0) 
      return;

    _trackQuestNameText.text = string.Format("{0}", _scriptQuest._questName) ?? "";
    // Clearing first lets each loop check for empty text to decide whether a newline separator is
    // needed, so the first line gets none.
    _trackElementText.text = string.Empty;

    string _itemColor = "<color=lime>";
    string _killColor = "<color=white>";
    string _triggerColor = "<color=white>";
        
    for (int i = 0; i < _scriptQuest._questObjective._questItemRequirements.Length; i++) 
    {
      QuestItemRequirement _itemRequirement = _scriptQuest._questObjective._questItemRequirements[i];
      // A met requirement is wrapped in lime and an unmet one in white, so 3 of 5 items stays
      // white and 5 of 5 turns lime. Progress values are read with the same index i as the
      // requirement array, so the two arrays must stay in matching order.
      string textColor = (_pQuest._questProgressData[_questIndex]._itemProgressValues[i] >= _itemRequirement._itemsNeeded) ? _itemColor : _killColor;
      if (!string.IsNullOrEmpty(_trackElementText.text)) 
      {
        _trackElementText.text += "\n";
      }
      _trackElementText.text += string.Format("{0}{1}: ({2} / {3})</color>", textColor, 
        _itemRequirement._questItem._itemName, 
        _pQuest._questProgressData[_questIndex]._itemProgressValues[i], 
        _itemRequirement._itemsNeeded);
    }
    for (int i = 0; i < _scriptQuest._questObjective._questCreepRequirements.Length; i++) 
    {
      QuestCreepRequirement _creepRequirement = _scriptQuest._questObjective._questCreepRequirements[i];
      string textColor = (_pQuest._questProgressData[_questIndex]._creepKillProgressValues[i] >= _creepRequirement._creepsKilled) ? _itemColor : _killColor;
      string _slainMultiple = _creepRequirement._questCreep._creepName + "s slain: ";
      string _slainSingle = _creepRequirement._questCreep._creepName + " slain: ";
      string _slainString = string.Empty;
      // The plural wording is used only when more than one kill is required. A requirement of 1
      // uses the singular form, and 2 or more appends an s to the creep name.
      if(_creepRequirement._creepsKilled > 1) 
      {
        _slainString = _slainMultiple;
      }
      else 
      {
        _slainString = _slainSingle;
      }
      if (!string.IsNullOrEmpty(_trackElementText.text)) 
      {
        _trackElementText.text += "\n";
      }
      _trackElementText.text += string.Format("{0}{1} ({2} / {3})</color>", textColor, 
        _slainString, 
        _pQuest._questProgressData[_questIndex]._creepKillProgressValues[i], 
        _creepRequirement._creepsKilled);
    }
    for (int i = 0; i < _scriptQuest._questObjective._questTriggerRequirements.Length; i++) 
    {
      QuestTriggerRequirement _triggerRequirement = _scriptQuest._questObjective._questTriggerRequirements[i];
      string textColor = (_pQuest._questProgressData[_questIndex]._triggerProgressValues[i] >= _triggerRequirement._triggerEmitsNeeded) ? _itemColor : _triggerColor;
      if (!string.IsNullOrEmpty(_trackElementText.text)) 
      {
        _trackElementText.text += "\n";
      }
      _trackElementText.text += string.Format("{0}{1} {2}: ({3} / {4})</color>", textColor, 
        _triggerRequirement._prefix, 
        _triggerRequirement._suffix, 
        _pQuest._questProgressData[_questIndex]._triggerProgressValues[i], 
        _triggerRequirement._triggerEmitsNeeded);
    }
    if(_pQuest._questProgressData[_questIndex]._questComplete) 
    {
      _trackElementText.color = Color.green;
    } else {
      _trackElementText.color = Color.white;
    }

  }
}
