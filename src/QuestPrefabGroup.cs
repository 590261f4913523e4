/*
 * Switches a set of net triggers and creep spawners on or off on the server, depending on whether
 * any player in a map instance has a given quest in their quest list. Awake switches the whole
 * group off first. Each Update then scans the instance's peers: for the DURING and
 * DURING_AND_AFTER types, a peer holding the quest switches the group on. When no peer holds it,
 * the group is switched off again unless the type is ENABLE_BEFORE_QUEST.
 */
using Mirror;
using UnityEngine;

public class QuestPrefabGroup : NetworkBehaviour
{
    [Header("Quest Prefab Group")]
    [SerializeField] MapInstance _mapInstance = null;
    public NetTrigger[] _netTriggers;
    public CreepSpawner[] _creepSpawners;
    [SerializeField] ScriptableQuest _scriptableQuest = null;
    public QuestTriggerCondition _questGroupType = QuestTriggerCondition.ENABLE_DURING_QUEST;

    void Awake()
    {
        // A MapInstance on the same object replaces whatever was assigned in the inspector.
        if (GetComponent<MapInstance>())
        {
            _mapInstance = GetComponent<MapInstance>();
        }
        Disable_QuestGroup();
    }

    void Update()
    {
        // Without a map instance the error is logged on every frame until one is assigned.
        if (!_mapInstance)
        {
            Debug.LogError("Map instance not set on this quest prefab group object. Assign an instance to it.");
            return;
        }

        Iterate_PeerlistInMapInstance();
    }

    void Iterate_PeerlistInMapInstance()
    {
        // Only the server instance evaluates quest state; clients see the result through the
        // synced trigger flag.
        if (!_mapInstance.isServer) return;

        bool _anyHasQuest = false;

        for (int i = 0; i < _mapInstance._peersInInstance.Count; ++i)
        {
            // Peers that have been destroyed but are still in the list are skipped.
            if (_mapInstance._peersInInstance[i] == null) continue;

            PlayerQuesting _q = _mapInstance._peersInInstance[i].GetComponent<PlayerQuesting>();

            switch (_questGroupType)
            {
                case QuestTriggerCondition.ENABLE_BEFORE_QUEST:

                    break;

                case QuestTriggerCondition.ENABLE_DURING_QUEST:

                    if (_q._scriptableQuests.Contains(_scriptableQuest))
                    {
                        Enable_QuestGroup();
                    }

                    break;

                case QuestTriggerCondition.ENABLE_AFTER_COMPLETED_QUEST:

                    break;

                case QuestTriggerCondition.ENABLE_DURING_AND_AFTER_QUEST:

                    if (_q._scriptableQuests.Contains(_scriptableQuest))
                    {
                        Enable_QuestGroup();
                    }

                    break;
            }

            // Tracked separately from the switch, so the disable rule below applies the same way
            // for every condition type.
            if (_q._scriptableQuests.Contains(_scriptableQuest))
            {
                _anyHasQuest = true;
            }
        }

        if (!_anyHasQuest && _questGroupType != QuestTriggerCondition.ENABLE_BEFORE_QUEST)
        {
            Disable_QuestGroup();
        }
    }

    void Disable_QuestGroup()
    {
        for (int i = 0; i < _netTriggers.Length; ++i)
        {
            // Written through the synced property so clients also see the trigger's state; the
            // spawner flag below is a plain field.
            _netTriggers[i].Network_deactivateTrigger = true;
        }
        for (int i = 0; i < _creepSpawners.Length; ++i)
        {
            _creepSpawners[i]._disableSpawner = true;
        }
    }

    void Enable_QuestGroup()
    {
        for (int i = 0; i < _netTriggers.Length; ++i)
        {
            _netTriggers[i].Network_deactivateTrigger = false;
        }
        for (int i = 0; i < _creepSpawners.Length; ++i)
        {
            _creepSpawners[i]._disableSpawner = false;
        }
    }
}
