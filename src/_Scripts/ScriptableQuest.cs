/*
 * Serializable data classes describe quest objectives, which are item counts, creep kill counts
 * and trigger emits, plus item rewards. The ScriptableQuest asset bundles these with its text,
 * level, race, class and pre-quest requirements, scene and rewards. In the editor, OnValidate
 * keeps the level at least 1, the currency reward at least 0 and every objective count at least 1.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class QuestTriggerRequirement
{
    public string _questTriggerTag = "New Trigger";
    public string _prefix = "Trigger Name";
    public string _suffix = "Discovered";
    public int _triggerEmitsNeeded = 1;
}

[System.Serializable]
public class QuestItemRequirement
{
    public ScriptableItem _questItem = null;
    public int _itemsNeeded = 1;
}

[System.Serializable]
public class QuestCreepRequirement
{
    public ScriptableCreep _questCreep = null;
    public int _creepsKilled = 1;
}

[System.Serializable]
public class QuestObjective 
{
    public QuestItemRequirement[] _questItemRequirements;
    public QuestCreepRequirement[] _questCreepRequirements;
    public QuestTriggerRequirement[] _questTriggerRequirements;
}

[System.Serializable]
public class QuestItemReward
{
    public ScriptableItem _scriptItem = null;
    /// <summary>
    /// The item to give, paired with the ItemData it is given with.
    /// </summary>
    public ItemData _setItemData = null;
}

[CreateAssetMenu (fileName = "quest_", menuName = "ScriptableObjects/Game Logic/Quest", order = 0)]
public class ScriptableQuest : ScriptableObject
{
    [Header("Scriptable Quest")]
    public string _questName = "new quest";
    public QuestType _questType = QuestType.REPEATABLE;

    [TextArea(25, 25)]
    public string _questDescription = null;
    public string _questCompleteReturnMessage = "Return to (NPC) in (MAP).";

    [Header("Quest Requirements")]
    public int _questLevel = 1; 
    [Space(10)] public ScriptablePlayerRace _raceRequirement = null;
    public ScriptablePlayerBaseClass _baseClassRequirement = null;
    public bool _requireNoviceClass = false;

    [Space(10)] public ScriptableQuest[] _preQuestRequirements;

    public bool _autoFinishQuest = false;

    /// <summary>
    /// Mirror's Scene attribute shows a scene picker in the inspector and stores the chosen scene's
    /// path as this string.
    /// </summary>
    [Space(10)] [Scene]
    public string _scenePath;

    public QuestObjective _questObjective;
    [Header("Quest Objective")]
    public QuestItemReward _questObjectiveItem = null;

    [Header("Quest Rewards")]
    [Range(0f, 9.9f)] public float _questExperiencePercentage = 0.15f;
    public int _questCurrencyReward = 50;

    public QuestItemReward[] _questItemRewards = null;

    [Header("Misc Params")]
    public bool _displayEndDemoPrompt = false;

    /// <summary>
    /// Unity calls OnValidate in the editor when the asset loads or a value changes in the
    /// inspector, so these floors are applied while designers edit. _questObjective is read without
    /// a null check.
    /// </summary>
    void OnValidate ()
    {
        //Misc
        if(_questLevel < 1) { _questLevel = 1; }
        if(_questCurrencyReward < 0) { _questCurrencyReward = 0; }

        //Objectives
        if(_questObjective._questItemRequirements != null)
        {
            int _setItemReqOrder = 0;
            for(int i = 0 ; i < _questObjective._questItemRequirements.Length ; i++)
            {
                if(_questObjective._questItemRequirements[i]._itemsNeeded < 1) { _questObjective._questItemRequirements[i]._itemsNeeded = 1; }
                _setItemReqOrder += _questObjective._questItemRequirements[i]._itemsNeeded;
            }
        }

        if(_questObjective._questCreepRequirements != null)
        {
            int _setCreepReqOrder = 0;
            for(int i = 0 ; i < _questObjective._questCreepRequirements.Length ; i++)
            {
                // Kill counts below 1 are raised to 1 in the same way.
                if(_questObjective._questCreepRequirements[i]._creepsKilled < 1) { _questObjective._questCreepRequirements[i]._creepsKilled = 1; }
                _setCreepReqOrder += _questObjective._questCreepRequirements[i]._creepsKilled;
            }
        }
    }
}
