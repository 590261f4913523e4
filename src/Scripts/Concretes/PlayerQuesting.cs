/*
 * Tracks a player's quest log across client and server: accepting quests, counting progress from
 * held items, creep kills and trigger emits, checking completion, and turning in or abandoning
 * quests. Progress lives mainly on the owning client in two index-aligned lists, a progress struct
 * per quest and its ScriptableQuest, plus a dictionary of finished quests. After every load,
 * accept, turn-in or abandon, the client saves the profile and sends its current and finished
 * quest tags to the server, which rebuilds its own quest lists from them. The server reaches the
 * client through TargetRpc calls for creep kills and triggers, and XP and currency rewards are
 * granted on the server through a Command.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using System.Linq;

public class PlayerQuesting : NetworkBehaviour
{
    // References
    private Player _player;
    private PlayerInventory _pInventory;
    private PlayerStats _pStats;
    private PlayerSound _pSound;
    private ChatBehaviour _cB;

    /// <summary>
    /// _questProgressData and the _scriptableQuests list below are kept index-aligned on the
    /// client: entries are added together on load and accept, and removed together at the same
    /// index on turn-in and abandon, so index i in one always describes the quest at index i in the
    /// other.
    /// </summary>
    [Header("Player Questing")]
    public List<QuestProgressStruct> _questProgressData = new List<QuestProgressStruct>();
    public List<ScriptableQuest> _scriptableQuests = new List<ScriptableQuest>();
    /// <summary>
    /// Keyed by quest name, which is also the tag stored in progress structs and sent to the
    /// server.
    /// </summary>
    public Dictionary<string, ScriptableQuest> _finishedQuests = new Dictionary<string, ScriptableQuest>(0);
    /// <summary>
    /// Accept_Quest refuses a new quest once _questProgressData holds this many entries, so with 5
    /// the sixth accept shows "Quest Log Full".
    /// </summary>
    public int _questLogLimit = 5;

    /// <summary>
    /// Set for the whole run of Buffer_AutoComplete so that only one auto-complete coroutine runs
    /// at a time.
    /// </summary>
    bool _isAutoCompletingQuest = false;

    private void Awake()
    {
        // Components cached from the same GameObject; the quest methods below use inventory,
        // stats, sound and chat through these fields.
        _player = GetComponent<Player>();
        _pStats = GetComponent<PlayerStats>();
        _pInventory = GetComponent<PlayerInventory>();
        _pSound = GetComponent<PlayerSound>();
        _cB = GetComponent<ChatBehaviour>();
    }

    // ----------
    // Load Quest Data & Command Retrieval ---------------------

    [TargetRpc]
    public void Target_LoadQuestProgressProfile()
    {
        // Runs on the owning client when the server sends it; only the local player copy loads the
        // saved profile.
        if (!isLocalPlayer) { return; }
        else
        {
            ProfileDataManager pDataMan = ProfileDataManager._current;

            // Make profile to grab data from üëç
            QuestProgressProfile profile = new QuestProgressProfile();
            // A missing saved profile is replaced by one with empty arrays, so both loading loops
            // simply run zero times.
            if (pDataMan._characterFile._questProgressProfile == null)
            {
                profile = new QuestProgressProfile()
                {
                    _questProgressStructs = new QuestProgressStruct[0],
                    _finishedQuests = new string[0]
                };
            }
            else
            {
                profile = pDataMan._characterFile._questProgressProfile;
            }

            // Load quests completed üëç
            for (int i = 0; i < profile._finishedQuests.Length; i++)
            {
                // Saved tags that no longer resolve to a quest are dropped, and a tag already in
                // the dictionary is not added twice.
                ScriptableQuest scriptQuest = GameManager._current.LocateQuest(profile._finishedQuests[i]);
                if (!scriptQuest) { continue; }
                else
                {
                    if (!_finishedQuests.ContainsKey(profile._finishedQuests[i]))
                    {
                        _finishedQuests.Add(profile._finishedQuests[i], scriptQuest);
                    }
                }
            }

            // Load quest progress structs üëç
            if (profile._questProgressStructs != null)
            {
                for (int i = 0; i < profile._questProgressStructs.Length; i++)
                {
                    // A saved progress struct is kept only when its quest still resolves, and the
                    // struct and quest are appended together so the two lists stay aligned.
                    ScriptableQuest scriptQuest = GameManager._current.LocateQuest(profile._questProgressStructs[i]._questTag);
                    if (!scriptQuest) { continue; }
                    else
                    {
                        _questProgressData.Add(profile._questProgressStructs[i]);
                        _scriptableQuests.Add(scriptQuest);
                        QuestTrackerManager._current.Refresh_ProgressElements();
                    }
                }
            }

            // Once the local lists are filled, their tags are sent to the server so its copy
            // matches the client.
            Init_QueryQuestProgressDataToServer();
        }
    }

    // Command to query quest progress data from server üëç
    [ClientCallback]
    void Init_QueryQuestProgressDataToServer()
    {
        // On a host the server already works on this same object and lists, so only a pure client
        // sends the command.
        if (!isClientOnly) { return; }
        else
        {
            // Quest tags üëç
            List<string> questTags = new List<string>();
            for (int i = 0; i < _questProgressData.Count; i++)
            {
                questTags.Add(_questProgressData[i]._questTag);
            }

            // Finished quest tags üëç
            // Send command üëç
            Cmd_QueryServerQuestData(questTags.ToArray(), _finishedQuests.Keys.ToArray());
            return;
        }

    }

    // Query Server Questing Lists üëç
    [Command]
    void Cmd_QueryServerQuestData(string[] _aquiredQuestTags, string[] _completedQuests)
    {
        // Refresh lists üëç
        _scriptableQuests.Clear();
        // Runs on the server. Both server lists are cleared and rebuilt from the client's tags
        // each call, skipping tags that do not resolve; _questProgressData is not touched, so the
        // server holds quest definitions and the finished set but not the progress counts.
        _finishedQuests.Clear();

        // Aquired quests üëç
        for (int i = 0; i < _aquiredQuestTags.Length; i++)
        {
            ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_aquiredQuestTags[i]);
            if (!scriptQuest) { continue; }
            else
            {
                _scriptableQuests.Add(scriptQuest);
            }
        }

        // Finished quests üëç
        for (int i = 0; i < _completedQuests.Length; i++)
        {
            ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_completedQuests[i]);
            if (!scriptQuest) { continue; }
            else
            {
                // The client builds this array from its dictionary keys, so after the Clear above
                // each key arrives once.
                _finishedQuests.Add(_completedQuests[i], scriptQuest);
            }
        }
    }

    // Accepting Quests ------------------------
    [ClientCallback]
    public void Accept_Quest(ScriptableQuest _newQuest)
    {
        // Already have all quests üëç
        if (_questProgressData.Count >= _questLogLimit)
        {
            // The log counts accepted quests only; finished quests do not take up room.
            ErrorPromptTextManager.current.Init_ErrorPrompt("Quest Log Full");
            return;
        }

        // Check void case üëç
        for (int i = 0; i < _questProgressData.Count; i++)
        {
            // Stored tags are quest names, so accepting the same quest twice is rejected here
            // before any item or state changes.
            if (_questProgressData[i]._questTag == _newQuest._questName)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Already on this Quest");
                return;
            }
        }

        // Check to see if quest has objective item, and if so, give item üëç
        if (_newQuest._questObjectiveItem._scriptItem)
        {
            // Only the category of the objective item's own type is checked, and a category needs
            // at least one free slot; item types not listed in the switch pass without a check.
            bool equipmentFull = _pInventory._usedEquipmentSlots >= _pInventory._maxInventoryStruct._maxEquipmentSlots;
            bool consumableFull = _pInventory._usedConsumableItemSlots >= _pInventory._maxInventoryStruct._maxConsumableItemSlots;
            bool tradeFull = _pInventory._usedTradeItemSlots >= _pInventory._maxInventoryStruct._maxTradeItemSlots;

            switch (_newQuest._questObjectiveItem._scriptItem._itemType)
            {
                case ItemType.GEAR:
                    if (equipmentFull)
                    {
                        ErrorPromptTextManager.current.Init_ErrorPrompt("Equipment Inventory Full");
                        return;
                    }
                    break;
                case ItemType.CONSUMABLE:
                    if (consumableFull)
                    {
                        ErrorPromptTextManager.current.Init_ErrorPrompt("Consumable Inventory Full");
                        return;
                    }
                    break;
                case ItemType.TRADE:
                    if (tradeFull)
                    {
                        ErrorPromptTextManager.current.Init_ErrorPrompt("Trade Item Inventory Full");
                        return;
                    }
                    break;
            }

            // The objective item is added before the progress struct exists; the
            // Apply_QuestItemProgress calls at the end then count it toward any matching item
            // requirement.
            _pInventory.Add_Item(_newQuest._questObjectiveItem._setItemData);
            _cB.New_ChatMessage("Retrieved Quest Objective Item: " + _newQuest._questObjectiveItem._scriptItem._itemName + ".");
        }

        // Setup progress ints & objects üëç
        int[] _newItemArray = new int[_newQuest._questObjective._questItemRequirements.Length];
        // Progress arrays start zero-filled and sized to the requirement counts, so a quest with 2
        // item requirements, 1 creep requirement and no triggers starts as [0,0], [0] and [].
        int[] _newCreepKillArray = new int[_newQuest._questObjective._questCreepRequirements.Length];
        int[] _newTriggerArray = new int[_newQuest._questObjective._questTriggerRequirements.Length];
        QuestProgressStruct _newProgress = new QuestProgressStruct
        {
            _questTag = _newQuest._questName,
            _itemProgressValues = _newItemArray,
            _creepKillProgressValues = _newCreepKillArray,
            _triggerProgressValues = _newTriggerArray,
            _questComplete = false
        };

        // Add üëç
        _questProgressData.Add(_newProgress);
        // Both lists grow together, keeping the same index for the new quest in each.
        _scriptableQuests.Add(_newQuest);

        // Sound üëç
        _pSound._aSrcPlayerUI.PlayOneShot(_pSound._questAcceptSfx, 1f);

        // Chat Game Logic üëç
        _cB.Init_GameLogicMessage("Accepted Quest: " + _newQuest._questName + ".");

        // Chance to confirm quest response (either a response or something idfk) üëç
        int dialogResponseBool = Random.Range(0, 2);
        // The integer Random.Range excludes its upper bound, so this is 0 or 1 and a response line
        // plays about half the time.
        if (dialogResponseBool == 1)
        {
            DialogManager._current.Start_QuickSentence(
                DialogManager._current._scriptableDialog._questAcceptResponses[
                    Random.Range(0, DialogManager._current._scriptableDialog._questAcceptResponses.Length)]);
        }

        // Refresh UI on quest panel üëç
        QuestTrackerManager._current.Refresh_ProgressElements();

        // Save üëç
        ProfileDataManager._current.Save_ProfileData();

        // Refresh ServerSide Data om die own computer üëç
        Init_QueryQuestProgressDataToServer();

        // Grab items from inventory that qualify for quest objectives NEW HOPEFULLY FIXED üëç
        if (_newQuest._questObjective._questItemRequirements != null && _newQuest._questObjective._questItemRequirements.Length != 0)
        {
            // Apply_QuestItemProgress recounts every quest in the log from the inventory, so items
            // already held count toward the new quest at once; it runs once per item requirement
            // with that item as the note filter.
            for (int i = 0; i < _newQuest._questObjective._questItemRequirements.Length; i++)
            {
                Apply_QuestItemProgress(_newQuest._questObjective._questItemRequirements[i]._questItem);
            }
        }
    }

    // Apply Quest Progress Notification to quest tracker ------------------------
    [ClientCallback]
    public void Apply_QuestProgressNote(string _string)
    {
        // Account for dialog prompt
        if (DialogManager._current._isDialogEnabled) { return; }
        else
        {
            // Setup note text üëç
            QuestTrackerManager._current.Init_QuestNote(_string);
        }
    }

    // Apply Quest Item Progress when given item üëç
    [ClientCallback]
    public void Apply_QuestItemProgress(ScriptableItem _scriptItem)
    {
        // Item progress is not incremented but recomputed from the whole inventory for every quest
        // in the log each call, then stored and checked for completion.
        for (int i = 0; i < _questProgressData.Count; i++)
        {
            ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_questProgressData[i]._questTag);
            if (!scriptQuest) { continue; }
            else
            {
                // A fresh zeroed array is built for each quest, so earlier item counts are
                // overwritten rather than added to.
                int[] _newItemArray = new int[scriptQuest._questObjective._questItemRequirements.Length];
                bool _sendNote = true;

                // Run through goals & add up items üëç
                for (int n = 0; n < scriptQuest._questObjective._questItemRequirements.Length; n++)
                {
                    QuestItemRequirement _qIR = scriptQuest._questObjective._questItemRequirements[n];
                    for (int j = 0; j < _pInventory._heldItems.Count; j++)
                    {
                        // Stacks are matched by item name and their quantities summed, clamped to
                        // the amount needed; with 5 needed and stacks of 3 and 4 the value goes 3,
                        // then 7 clamped to 5.
                        if (_pInventory._heldItems[j]._itemName == _qIR._questItem._itemName)
                        {
                            // Add to progress value üëç
                            _newItemArray[n] += _pInventory._heldItems[j]._quantity;
                            if (_newItemArray[n] > _qIR._itemsNeeded) { _newItemArray[n] = _qIR._itemsNeeded; }
                        }
                    }

                    // Account for logic of only sending 1 quest note at a time
                    if (_scriptItem && _scriptItem._itemName != _qIR._questItem._itemName) { _sendNote = false; }
                    else { _sendNote = true; }

                    // Account for buffer status üëç
                    if (_player._bufferingStatus) { _sendNote = false; }

                    // Send Quest Notification
                    if (_sendNote)
                    {
                        // The note filter is per requirement: with a null _scriptItem every item
                        // requirement of every quest sends a note, otherwise only requirements for
                        // that item do, and never while the player is buffering.
                        Apply_QuestProgressNote(string.Format("{0}: ({1} / {2})",
                    _qIR._questItem._itemName,
                    _newItemArray[n],
                    _qIR._itemsNeeded));
                    }
                } // End for loop

                // Apply item progress ping & check for completion
                _questProgressData[i]._itemProgressValues = _newItemArray;
                // The new array replaces the stored one before the completion check reads it.
                Check_QuestCompletion(i);
            }
        } // End for loop
    }

    // Creep Kills & Trigger Emits Progress ------------------------
    [TargetRpc]
    public void Target_Query_CreepKillProgress(string _creepTag)
    {
        // Sent by the server to the owning client after a kill; an unknown creep tag ends the call
        // with no change.
        ScriptableCreep scriptCreep = GameManager._current.LocateCreep(_creepTag);
        if (!scriptCreep) { return; }
        else
        {
            int[] _newCreepKillArray = new int[0];
            // Declared once for the whole call, so after any match is capped or the player is
            // buffering, later matches in the same call send no note.
            bool _sendNote = true;

            for (int i = 0; i < _questProgressData.Count; i++)
            {
                ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_questProgressData[i]._questTag);
                if (!scriptQuest) { continue; }
                else
                {
                    // The new array is sized to the quest's current creep requirements and filled
                    // with the stored counts before this kill is added.
                    _newCreepKillArray = new int[scriptQuest._questObjective._questCreepRequirements.Length];

                    // Update creep kills progress values üëç
                    for (int j = 0; j < _questProgressData[i]._creepKillProgressValues.Length; j++)
                    {
                        _newCreepKillArray[j] = _questProgressData[i]._creepKillProgressValues[j];
                    }

                    // Run through whole thing ya -way
                    for (int j = 0; j < scriptQuest._questObjective._questCreepRequirements.Length; j++)
                    {
                        // Matching creeps
                        if (scriptQuest._questObjective._questCreepRequirements[j]._questCreep == scriptCreep)
                        {
                            // Creep requirements match by reference to the same ScriptableCreep
                            // asset. With 3 kills needed, a stored 2 becomes 3 with a note; a
                            // stored 3 would give 4, is clamped back to 3 and sends no note.
                            QuestCreepRequirement qCR = scriptQuest._questObjective._questCreepRequirements[j];
                            int newVal = _questProgressData[i]._creepKillProgressValues[j] + 1;
                            if (newVal > qCR._creepsKilled)
                            {
                                newVal = qCR._creepsKilled;
                                _sendNote = false;
                            }

                            // Account for buffer status üëç
                            if (_player._bufferingStatus) { _sendNote = false; }

                            _newCreepKillArray[j] = newVal;

                            // Send Quest Notification
                            if (_sendNote)
                            {
                                Apply_QuestProgressNote(string.Format("{0} slain: ({1} / {2})",
                                qCR._questCreep._creepName,
                                newVal,
                                qCR._creepsKilled));
                            }
                        }
                    } // End of for loop (objective iterator)

                    // Apply
                    _questProgressData[i]._creepKillProgressValues = _newCreepKillArray;

                    // Check for completion
                    Check_QuestCompletion(i);

                }
            } // End for Loop
        }
    }

    [TargetRpc]
    public void Target_QueryQuestTriggerProgress(string _triggerTag)
    {
        // Server-side entry point that forwards the trigger tag to the client method below, which
        // can also be called directly on the client.
        Apply_QuestTriggerProgress(_triggerTag);
    }
    [ClientCallback]
    public void Apply_QuestTriggerProgress(string _triggerTag)
    {
        // Shared across every quest and requirement in this call, so once one match is capped or
        // buffering, later matches stay silent.
        bool _sendNote = true;
        for (int i = 0; i < _questProgressData.Count; i++)
        {
            ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_questProgressData[i]._questTag);
            if (!scriptQuest) { continue; }
            else
            {
                for (int j = 0; j < scriptQuest._questObjective._questTriggerRequirements.Length; j++)
                {
                    if (scriptQuest._questObjective._questTriggerRequirements[j]._questTriggerTag == _triggerTag)
                    {
                        QuestTriggerRequirement qTR = scriptQuest._questObjective._questTriggerRequirements[j];
                        // This local refers to the stored array itself, so writing to it changes
                        // the progress struct directly.
                        int[] _newTriggerArray = _questProgressData[i]._triggerProgressValues;
                        int newVal = _newTriggerArray[j] + 1;
                        // With 2 emits needed, a stored 1 becomes 2; further emits give 3, are
                        // clamped back to 2 and send no note.
                        if (newVal > qTR._triggerEmitsNeeded)
                        {
                            newVal = qTR._triggerEmitsNeeded;
                            _sendNote = false;
                        }

                        // Account for buffer status üëç
                        if (_player._bufferingStatus) { _sendNote = false; }

                        _newTriggerArray[j] = newVal;

                        // Send Quest Notification
                        if (_sendNote)
                        {
                            Apply_QuestProgressNote(string.Format("{0} {1}: ({2} / {3})",
                                qTR._prefix,
                                qTR._suffix,
                                _newTriggerArray[j],
                                qTR._triggerEmitsNeeded));
                        }

                        // This is stupid because i was lazy when adding quest triggers in 0.3.8+ (sorry :P)
                        _questProgressData[i]._triggerProgressValues = _newTriggerArray;

                        // Check for Completion
                        Check_QuestCompletion(i);
                    }
                }
            }
        } // End for loop
    }

    [ClientCallback]
    void Check_QuestCompletion(int _index) // number is index "i" from constantly running iterator. from for loops.
    {
        // Builds arrays of the required amounts and compares them with the stored progress arrays;
        // the quest index must be valid for _questProgressData.
        ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_questProgressData[_index]._questTag);
        if (!scriptQuest) { return; }
        else
        {
            // Check for completion üëç
            int[] _itemChecker = new int[scriptQuest._questObjective._questItemRequirements.Length];
            int[] _creepChecker = new int[scriptQuest._questObjective._questCreepRequirements.Length];
            int[] _triggerChecker = new int[scriptQuest._questObjective._questTriggerRequirements.Length];
            bool _qComplete;

            for (int j = 0; j < scriptQuest._questObjective._questItemRequirements.Length; j++)
            {
                QuestItemRequirement qIR = scriptQuest._questObjective._questItemRequirements[j];
                _itemChecker[j] = qIR._itemsNeeded;
            }

            for (int j = 0; j < scriptQuest._questObjective._questCreepRequirements.Length; j++)
            {
                QuestCreepRequirement qCR = scriptQuest._questObjective._questCreepRequirements[j];
                _creepChecker[j] = qCR._creepsKilled;
            }

            for (int j = 0; j < scriptQuest._questObjective._questTriggerRequirements.Length; j++)
            {
                QuestTriggerRequirement qTR = scriptQuest._questObjective._questTriggerRequirements[j];
                _triggerChecker[j] = qTR._triggerEmitsNeeded;
            }

            // Completion needs every progress value to equal its requirement exactly, which works
            // because each progress path clamps to the requirement; needs [5], [3], [] against
            // progress [5], [3], [] is complete, and empty requirement lists match empty progress
            // arrays.
            _qComplete = _itemChecker.SequenceEqual(_questProgressData[_index]._itemProgressValues)
                        && _creepChecker.SequenceEqual(_questProgressData[_index]._creepKillProgressValues)
                        && _triggerChecker.SequenceEqual(_questProgressData[_index]._triggerProgressValues);

            // The flag is rewritten on every check, so dropping quest items can mark a finished
            // quest incomplete again.
            _questProgressData[_index]._questComplete = _qComplete;

            // Autocomplete if needed
            // Setup buffering for UI update visuals
            if (_qComplete && scriptQuest._autoFinishQuest && !_isAutoCompletingQuest)
            {
                // Auto-finish runs through the coroutine, not at once, so the tracker can show the
                // final progress first.
                StartCoroutine(Buffer_AutoComplete(_index));
            }
        }
    }

    IEnumerator Buffer_AutoComplete(int _index)
    {
        // The guard covers 0.8 seconds before the turn-in and 0.8 seconds after it, so other
        // quests that become complete in that window are not auto-finished by this call.
        _isAutoCompletingQuest = true;
        yield return new WaitForSeconds(0.8f);
        Client_CompleteQuest(_index);
        yield return new WaitForSeconds(0.8f);
        _isAutoCompletingQuest = false;
    }

    [ClientCallback]
    public void Client_CompleteQuest(int _index)
    {
        // Declared outside the branches so the local functions at the end of this method capture
        // it along with _index.
        ScriptableQuest scriptQuest;

        // Account for index
        if (_questProgressData.Count <= 0) { return; }
        else
        {
            // Account for void completion case
            if (!_questProgressData[_index]._questComplete) { return; }
            else
            {
                // Local instance of scriptable quest üëç
                scriptQuest = GameManager._current.LocateQuest(_questProgressData[_index]._questTag);
                if (!scriptQuest) { return; }
                else
                {
                    // Account for full item slots
                    int maxEquipmentSlots = _pInventory._maxInventoryStruct._maxEquipmentSlots;
                    // Every item reward is checked against the current used slot counts; any
                    // reward whose category has no free slot aborts the turn-in before items are
                    // taken or given.
                    int maxConsumableItemSlots = _pInventory._maxInventoryStruct._maxConsumableItemSlots;
                    int maxTradeItemSlots = _pInventory._maxInventoryStruct._maxTradeItemSlots;
                    // Rewards loop through
                    for (int i = 0; i < scriptQuest._questItemRewards.Length; i++)
                    {
                        switch (scriptQuest._questItemRewards[i]._scriptItem._itemType)
                        {
                            case ItemType.GEAR:
                                if (!(_pInventory._usedEquipmentSlots < maxEquipmentSlots))
                                {
                                    ErrorPromptTextManager.current.Init_ErrorPrompt("Equipment Inventory Full");
                                    return;
                                }
                                break;
                            case ItemType.CONSUMABLE:
                                if (!(_pInventory._usedConsumableItemSlots < maxConsumableItemSlots))
                                {
                                    ErrorPromptTextManager.current.Init_ErrorPrompt("Consumable Inventory Full");
                                    return;
                                }
                                break;
                            case ItemType.TRADE:
                                if (!(_pInventory._usedTradeItemSlots < maxTradeItemSlots))
                                {
                                    ErrorPromptTextManager.current.Init_ErrorPrompt("Trade Item Inventory Full");
                                    return;
                                }
                                break;
                        }
                    }

                    // Order matters: requirements are taken before rewards are added, and
                    // FinalizeQuest removes the entry at _index, so it has to run last.
                    TakeQuestRequirements();
                    GiveQuestRewards();
                    FinalizeQuest();
                }
            }
        }

        // Local Function ---------------------------------------------
        // Take Quest Requirements in terms of item objectives
        void TakeQuestRequirements()
        {
            // Each item requirement of the quest is deducted from the inventory through
            // RemoveStackedItems.
            for (int i = 0; i < scriptQuest._questObjective._questItemRequirements.Length; i++)
            {
                QuestItemRequirement qIR = scriptQuest._questObjective._questItemRequirements[i];

                RemoveStackedItems(qIR);
            }
        }

        // Give Quest Rewards üëç
        void GiveQuestRewards()
        {
            // Item rewards üëç
            for (int i = 0; i < scriptQuest._questItemRewards.Length; i++)
            {
                // Item rewards are added on the client; XP and currency are granted by the server
                // through the command below.
                _pInventory.Add_Item(scriptQuest._questItemRewards[i]._setItemData);
            }

            // Extra rewards
            Cmd_InitServersideQuestRewards(scriptQuest._questName);
        }

        // Then Finalize Quest ---------------------------------
        void FinalizeQuest()
        {
            // Update Quest Selection References üëç
            QuestSelectionManager._current._selectedIndex = -1;
            // The quest selection is reset because the selected quest is about to leave the log.
            QuestSelectionManager._current._scriptableQuest = null;

            // Clear quest menu cell üëç
            TabMenu._current._questCell.Clear_DisplayQuestData();

            // End of demo prompt for demo scene
            bool _prompted = false;
            // A quest flagged for the end-of-demo prompt closes dialog and the tab menu, frees the
            // cursor and camera, and shows the end-demo menu with its audio.
            if (scriptQuest._displayEndDemoPrompt)
            {
                DialogManager._current.End_Dialog();
                TabMenu._current.Close_TabMenu();
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                CameraFunction._current._unlockedCamera = true;
                InGameUI._current._endDemoMenuElement.isEnabled = true;
                InGameUI._current._endDemoASrc.Play();
                _prompted = true;
            }

            // Send quest turn in reaction & confirmation üëç
            if (!_prompted && DialogManager._current._isDialogEnabled) 
            { 
                // A completion response line is only spoken when a dialog is still open and the
                // demo prompt was not shown.
                DialogManager._current.Start_QuickSentence(
                    DialogManager._current._scriptableDialog._questCompleteResponses[
                        Random.Range(0, DialogManager._current._scriptableDialog._questCompleteResponses.Length)]);
                }

            // Conditional for repeatables
            // For client
            if (!isServer && !_finishedQuests.ContainsKey(scriptQuest._questName))
            {
                // A client that is not the server records the quest here; the check below then
                // finds the key already present.
                _finishedQuests.Add(scriptQuest._questName, scriptQuest);
            }

            // Add to dictionary of completed quests üëç
            if (!_finishedQuests.ContainsKey(scriptQuest._questName))
            {
                // The server or host side records the quest here; ContainsKey keeps repeated
                // completions from adding the key twice.
                _finishedQuests.Add(scriptQuest._questName, scriptQuest);
            }

            // Remove from current quest lists üëç
            _questProgressData.RemoveAt(_index);
            // Both lists drop the same index, keeping them aligned for the remaining quests.
            _scriptableQuests.RemoveAt(_index);

            // Chat Game Logic üëç
            _cB.Init_GameLogicMessage(scriptQuest._questName + " Completed!");

            // Play Sound üëç
            _pSound._aSrcPlayerUI.PlayOneShot(_pSound._questTurnInSfx, 1.0f);

            // Update Quest Tracker Panel üëç
            QuestTrackerManager._current.Refresh_ProgressElements();

            // Save UI ting... Wait no it didn't save QUESTS... LULE (:
            ProfileDataManager._current.Save_ProfileData();

            // Update server... Ugh this system SUCKS
            Init_QueryQuestProgressDataToServer();
        }

        // Quest Objective Deduction Local Function üëç
        void RemoveStackedItems(QuestItemRequirement _qIR)
        {
            // Tracks how many items have been deducted so far. With 5 needed and stacks of 3 then
            // 4, the first stack is used up and removed, and the second gives 2 and keeps 2,
            // ending at 5.
            int itermCountContainer = 0;
            for (int i = 0; i < _pInventory._heldItems.Count; i++)
            {
                if (_pInventory._heldItems[i]._itemName == _qIR._questItem._itemName)
                {

                    if (itermCountContainer < _qIR._itemsNeeded)
                    {
                        int stackedItems = _pInventory._heldItems[i]._quantity;
                        int remainingItems = _qIR._itemsNeeded - itermCountContainer;

                        if (stackedItems >= remainingItems)
                        {
                            stackedItems -= remainingItems;
                            itermCountContainer = _qIR._itemsNeeded;
                        }
                        else
                        {
                            itermCountContainer += stackedItems;
                            stackedItems -= stackedItems;
                        }

                        if (stackedItems <= 0)
                        {
                            _pInventory.Remove_Item(_pInventory._heldItems[i], 0);
                            // Removing a stack shifts the following items down one place, so the
                            // index steps back to visit the item now at this position.
                            i--;
                        }
                        else
                        {
                            _pInventory._heldItems[i]._quantity = stackedItems;
                        }
                    }

                    // The message sits outside the deduction branch, so every matching stack
                    // visited prints the running total, including stacks met after the requirement
                    // is already filled.
                    _cB.Init_GameLogicMessage(
                        string.Format("Turned in x{0} {1}.",
                        itermCountContainer,
                        _qIR._questItem._itemName));
                }
            }
        }
    }

    // Give Rewards Server SIDE!!!!! lol for XP & Currency ------------------------
    [Command]
    void Cmd_InitServersideQuestRewards(string _questTag)
    {
        // Runs on the server, which looks the quest up again by tag before granting anything.
        ScriptableQuest scriptQuest = GameManager._current.LocateQuest(_questTag);
        if (!scriptQuest) { return; }
        else
        {
            // Exp üëç
            int baseExperience = (int)GameManager._current._statLogics._experienceCurve.Evaluate(scriptQuest._questLevel);
            // XP is the experience curve at the quest level times the quest's percentage,
            // truncated twice: a curve value of 200.7 gives 200, and 0.25 of that gives 50.
            int newExperience = (int) (baseExperience * scriptQuest._questExperiencePercentage);
            _pStats.GainExp(newExperience, _pStats._currentLevel);

            // Currency üëç
            _pInventory.Add_Currency(scriptQuest._questCurrencyReward);
        }
    }

    // Abandoning Quests
    [ClientCallback]
    public void Abandon_Quest(int _index)
    {
        // Account for index
        if (_questProgressData.Count <= 0) { return; }
        else
        {
            // Make sure they have this quest selected if in dialog
            if (DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.QUEST
            && DialogManager._current._isDialogEnabled)
            {
                // While a quest dialog is open the current selection is cleared first, since the
                // abandoned quest may be the one selected.
                QuestSelectionManager._current.Clear_QuestSelection();
            }

            // Output to chat üëç
            _cB.Init_GameLogicMessage("Abandoned Quest: " + _questProgressData[_index]._questTag + ".");

            // Remove from current quest lists üëç
            _questProgressData.RemoveAt(_index);
            // The quest is removed from both lists at the same index and, unlike a turn-in, is not
            // added to the finished quests.
            _scriptableQuests.RemoveAt(_index);

            // Update Quest Tracker Panel üëç
            QuestTrackerManager._current.Refresh_ProgressElements();

            // Save UI ting... Wait no it didn't save QUESTS... LULE (:
            ProfileDataManager._current.Save_ProfileData();

            // Update server... Ugh this system SUCKS
            Init_QueryQuestProgressDataToServer();
        }
    }
}
