/*
 * Runs a networked player's skill system, from building the list of known skills to casting them
 * on server and clients. The owning client builds a skill library with a parallel list of rank
 * structs from its general, racial, bonus, class and class-tier skills, and every frame it
 * rebuilds the six loadout slots from those structs. Action-bar keys are validated locally, then
 * Cmd_InitSkill revalidates on the server, and Rpc_InitSkill starts the channel effect on clients.
 * Update advances the channel timer. A completed cast goes through Server_CastSkill and
 * Rpc_CastSkill, which run the skill and start the slot cooldown, while interrupts follow a
 * matching Cmd, Server and Rpc path; both paths end in Reset_CastConditions. Passive skills are
 * spawned as skill objects after the owner's structs are sent to the server and echoed to every
 * client.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCasting : NetworkBehaviour
{
    //Component!
    private Player _player = null;
    /// <summary>
    /// Sibling components fetched in Awake and dereferenced without null checks throughout, so they
    /// must sit on the same GameObject.
    /// </summary>
    private PlayerMove _pMove = null;
    private PlayerCombat _pCombat = null;
    private PlayerTargeting _pTargeting = null;
    private PlayerInventory _pInventory = null;
    private PlayerVisual _pVisual = null;
    private PlayerStats _pStats = null;
    private StatusEntity _pStatus = null;
    //SkillLibrary
    [Header("Player Caster Loadout")]
    public List<SkillLibrarySlot> _skillLibrary = new List<SkillLibrarySlot>();
    /// <summary>
    /// Kept parallel to _skillLibrary: Add_ToSkillStruct appends one struct right after each
    /// library slot, so index i in both lists describes the same skill, and upgrades rely on that.
    /// </summary>
    public List<SkillStruct> _playerSkillStructs = new List<SkillStruct>();
    /// <summary>
    /// Bonus skill names read from the saved profile and then filtered down to skills that allow
    /// bonus use.
    /// </summary>
    public List<string> _bonusSkillTags = new List<string>();

    /// <summary>
    /// One slot per action-bar key (0 to 5), matching the length of _skillCoolDowns; the contents
    /// are rebuilt from the structs every frame.
    /// </summary>
    public SkillLoadOutSlot[] _skillLoadoutSlots = new SkillLoadOutSlot[6];

    [Header("Recall Skill")]
    public ScriptableSkill _recallSkill = null;
    /// <summary>
    /// Checked only by the recall path; it is separate from the six per-slot cooldowns.
    /// </summary>
    public float _recallCurrentCooldown = 0f;

    //Runtime Info!
    [Header("Player Caster Runtime")]
    public ScriptableSkill _currentCastSkill = null;
    /// <summary>
    /// Slot whose cooldown starts when the cast completes; set on the client at selection and again
    /// on the server in Cmd_InitSkill. A recall cast leaves the previous value in place.
    /// </summary>
    public int _currentCoolDownIndex = 0;
    /// <summary>
    /// Zero-based index into _skillRanks, one less than the struct's rank.
    /// </summary>
    public int _currentCastRank = 0;
    /// <summary>
    /// Channel time accumulated by Handle_ChannelCasting, zeroed whenever _isCasting is false.
    /// </summary>
    public float _castTimer = 0f;
    /// <summary>
    /// Set in Client_InitCastParams and cleared in Reset_CastConditions.
    /// </summary>
    public bool _isCasting = false;
    //LockBuffer
    public float _lockControlBuffer = 0f;
    //Passive Cache
    private bool _locatingPassives = false;
    /// <summary>
    /// Ensures the early skill object of a hold-and-release cast is requested once per cast;
    /// cleared on any frame with no current skill.
    /// </summary>
    private bool _earlySkillObjectEmitted = false;

    [Header("Runtime Passive Objects")]
    public List<GameObject> _passiveSkillObjects = new List<GameObject>();
    /// <summary>
    /// Projectile tied to the current cast; it is stopped and dropped on interrupt, on cast
    /// completion and on failed channel checks.
    /// </summary>
    public ProjectileObject _cachedProjectileObj = null;

    //Interrupt
    private bool _initCastInterruptInput = false;

    //Cooldowns
    [Header("Casting Effect")]
    public PlayerCastEffect _playerCastEffect = null;

    [Header("Skill Cooldown")]
    public float _globalCooldown = 0.25f;
    /// <summary>
    /// Counts down the global cooldown; _underGlobalCooldown is recomputed from it each frame.
    /// </summary>
    public float _cooldownTimer = 0f;
    public bool _underGlobalCooldown = false;
    /// <summary>
    /// Per-slot remaining cooldown in seconds, indexed the same as the loadout slots.
    /// </summary>
    public float[] _skillCoolDowns = new float[6];
    /// <summary>
    /// Added to the rank's cast time; the sum is clamped to at least 0.12 seconds.
    /// </summary>
    public float _castTimerMod = 0f;
    //CastCost ignore
    public bool _ignoreCost = false;

    //Cache
    private void Awake()
    {
        // Cached once here so Update and the network callbacks avoid repeated lookups.
        _player = GetComponent<Player>();
        _pStatus = GetComponent<StatusEntity>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pVisual = GetComponent<PlayerVisual>();
        _pStats = GetComponent<PlayerStats>();
        _pMove = GetComponent<PlayerMove>();
        _pInventory = GetComponent<PlayerInventory>();
    }

    #region Base
    //Selecting Skill Index To Cast-Raycast
    private KeyCode _cachedInput;
    /// <summary>
    /// Raised on every selection attempt and cleared 0.1 seconds later by Reset_CastInput, so
    /// Client_SkillControl ignores the action-bar keys in that window.
    /// </summary>
    private bool _castInput;

    /// <summary>
    /// Order matters: the lock buffer decays first, then input is read against the slots rebuilt on
    /// the previous frame, then the slots are rebuilt, then the channel advances and the cooldowns
    /// tick.
    /// </summary>
    private void Update()
    {
        // It can end slightly below zero; every reader tests > 0, so a leftover negative value
        // counts as unlocked.
        if (_lockControlBuffer > 0)
        {
            _lockControlBuffer -= Time.deltaTime;
        }

        Client_SkillControl();

        Client_IterateLoadoutSlots();

        Handle_ChannelCasting();

        Handle_GlobalCoolDown();
    }
    #endregion
    #region Passive System
    //Querying Skill Structs On Client Load
    [ClientCallback]
    public void Init_QuerySkillStructs()
    {
        // Only the locally owned player sends its structs; other copies receive theirs through the
        // Rpc below.
        if(!NetworkClient.active) { return; }

        if (!isLocalPlayer)
        {
            return;
        }
        else if (!isOwned)
        {
            return;
        }

        // Sends a snapshot of the structs; the server caches them and forwards them to every
        // client.
        Cmd_QuerySkillStructs(_playerSkillStructs.ToArray());
    }
    [Command]
    public void Cmd_QuerySkillStructs(SkillStruct[] _skillStructs)
    {
        // Runs on the server, including a host, so server-side passive objects exist.
        Init_PassiveObjectCache(_skillStructs);

        Rpc_QuerySkillStructs(_skillStructs);
    }
    [ClientRpc]
    public void Rpc_QuerySkillStructs(SkillStruct[] _skillStructs)
    {
        // A host already ran the cache in the Command above, so skipping here prevents spawning
        // the passives twice.
        if (isServer) { return; }

        Init_PassiveObjectCache(_skillStructs);
    }
    //Clearing Any Passive SKill Objs
    public void Clear_PassiveObjects()
    {
        // Destroys every tracked passive object before the list is emptied, so none are left
        // behind untracked.
        for(int i = 0; i < _passiveSkillObjects.Count; i++)
        {
            Destroy(_passiveSkillObjects[i]);
        }
        _passiveSkillObjects.Clear();
    }
    //Cache For Passive Objects!
    private void Init_PassiveObjectCache(SkillStruct[] _skillStructs)
    {
        //Server & Client!
        _playerSkillStructs.Clear();
        // Replaces the structs with the received array, so server and remote copies mirror the
        // owner's ranks.
        _playerSkillStructs.AddRange(_skillStructs);

        // StopAllCoroutines cancels any pending Set_PassiveSkillEffects (and any other coroutine
        // on this component). A cancelled run never resets the guard, so it is cleared first;
        // without that, the new run would exit at its guard.
        _locatingPassives = false;
        StopAllCoroutines();
        StartCoroutine(Set_PassiveSkillEffects(_skillStructs));
    }
    private IEnumerator Set_PassiveSkillEffects(SkillStruct[] _skillStructs)
    {
        // Guard against overlapping rebuilds within the same run.
        if(_locatingPassives) { yield break; }
        _locatingPassives = true;
        //Buffering!
        if (_player._bufferingStatus) { yield return null; }

        // The buffering check above waits one frame only; this fixed delay then gives a newer
        // query time to restart the rebuild before anything is spawned.
        yield return new WaitForSeconds(0.25f);

        // Old passives are removed before new ones are spawned, so a rank change replaces objects
        // rather than stacking them.
        Clear_PassiveObjects();

        // With no structs the passives are simply cleared.
        if(_skillStructs.Length == 0) { yield break; }

        for (int i = 0; i < _skillStructs.Length; i++)
        {
            SkillStruct _setStruct = _skillStructs[i];
            // Structs without a name are skipped.
            if (string.IsNullOrEmpty(_setStruct._skillName)) { continue; }
            ScriptableSkill _foundSkill = GameManager._current.LocateSkill(_skillStructs[i]._skillName);
            // Struct ranks are one-based and zero means unlearned. A passive at rank 2 reads
            // _skillRanks[1] and spawns one object per entry in its outputs.
            if(_foundSkill._skillControlType == SkillControlType.Passive && _setStruct._rank > 0)
            {
                // Each output is spawned with its output index c and the zero-based rank.
                for(int c = 0; c < _foundSkill._skillRanks[_setStruct._rank - 1]._skillObjectOutputs.Length; c++)
                    _foundSkill.Init_NewSkillObject(_foundSkill._skillRanks[_setStruct._rank - 1]._skillObjectOutputs[c]._skillObject, _pStatus, c, _setStruct._rank - 1);
            }
        }

        // Lets the next query's run pass the guard.
        _locatingPassives = false;
        yield break;
    }

    #endregion
    #region Skill Library
    //Skill Library
    [TargetRpc]
    public void Target_InitSkillLibrary(string _raceTag, string _classTag, int _classTier)
    {
        // The server sends tags only; the client resolves them to assets before building the
        // library.
        ScriptablePlayerRace _racePick = GameManager._current.LocateRace(_raceTag);
        ScriptablePlayerBaseClass _classPick = GameManager._current.LocateClass(_classTag);
        Init_SkillLibrary(_racePick, _classPick, _classTier);
    }
    [ClientCallback]
    public void Init_SkillLibrary(ScriptablePlayerRace _scriptRace, ScriptablePlayerBaseClass _scriptBaseClass, int _classTier)
    {
        // Only the owning local player builds a library; the list is later shared through
        // Init_QuerySkillStructs.
        if (!NetworkClient.active) { return; }
        //LocalOnly
        if (!isLocalPlayer)
        {
            return;
        }
        else if (!isOwned)
        {
            return;
        }

        //Init!
        ProfileDataManager _pdm = ProfileDataManager._current;
        //Init!
        StatLogics _statLogics = GameManager._current._statLogics;
        //Clear List!
        TabMenu._current._skillsCell.Clear_SkillListData();
        // Structs and bonus tags are rebuilt from scratch, so calling this again yields a fresh
        // library.
        _playerSkillStructs.Clear();
        _bonusSkillTags.Clear();
        //Clear LibrarySlots!
        _skillLibrary.Clear();
        //GeneralSkills!
        for (int i = 0; i < _statLogics._generalSkills.Length; i++)
        {
            // Library order is general, racial, bonus, class, then class-tier skills, and
            // _skillStructIndex records each slot's position. With 3 general and 2 racial skills,
            // the racial slots land at 3 and 4.
            _skillLibrary.Add(new SkillLibrarySlot()
            {
                _skillTag = _statLogics._generalSkills[i]._skillName,
                _scriptSkill = _statLogics._generalSkills[i],
                _skillStructIndex = _skillLibrary.Count,
                _skillTier = SkillTier.NOVICE
            });
            //Cache Skill Profile!
            Add_ToSkillStruct();
        }

        //RacialSkills!
        if (_scriptRace && _scriptRace._racialSkills.Length != 0)
        {
            // Racial skills are added only when a race was found and it has skills.
            for (int i = 0; i < _scriptRace._racialSkills.Length; i++)
            {
                _skillLibrary.Add(new SkillLibrarySlot()
                {
                    _skillTag = _scriptRace._racialSkills[i]._skillName,
                    _scriptSkill = _scriptRace._racialSkills[i],
                    _skillStructIndex = _skillLibrary.Count,
                    _skillTier = SkillTier.NOVICE
                });
                //Cache Skill Profile!
                Add_ToSkillStruct();
            }
        }

        //BonusSkills
        //Loop Cache
        if (_pdm._characterFile._skillsProfile._bonusSkillProfile != null)
        {
            // Empty tag entries are skipped; a new profile holds six empty entries.
            for (int i = 0; i < _pdm._characterFile._skillsProfile._bonusSkillProfile.Length; i++)
            {
                string _hasTag = _pdm._characterFile._skillsProfile._bonusSkillProfile[i];
                if (string.IsNullOrEmpty(_hasTag)) { continue; }

                _bonusSkillTags.Add(_pdm._characterFile._skillsProfile._bonusSkillProfile[i]);
            }
        }

        if (_bonusSkillTags != null && _bonusSkillTags.Count > 0)
        {
            //Clean Wanky Bonus
            for (int i = 0; i < _bonusSkillTags.Count; i++)
            {
                // Tags that resolve to no skill are kept in the list but skipped here and when
                // slots are created.
                ScriptableSkill _bonusSkill = GameManager._current.LocateSkill(_bonusSkillTags[i]);
                if (!_bonusSkill) { continue; }
                //Check!
                if (!_bonusSkill._allowAsBonusSkill)
                {
                    // Removes a skill that disallows bonus use; the i-- keeps the element that
                    // shifted into position i from being skipped.
                    _bonusSkillTags.RemoveAt(i);
                    i--;
                }
            }

            //Create Slots!
            for (int i = 0; i < _bonusSkillTags.Count; i++)
            {
                // Each remaining valid bonus tag becomes a NOVICE-tier slot.
                ScriptableSkill _bonusSkill = GameManager._current.LocateSkill(_bonusSkillTags[i]);
                if (!_bonusSkill) { continue; }

                _skillLibrary.Add(new SkillLibrarySlot()
                {
                    _skillTag = _bonusSkill._skillName,
                    _scriptSkill = _bonusSkill,
                    _skillStructIndex = _skillLibrary.Count,
                    _skillTier = SkillTier.NOVICE
                });
                //Cache Skill Profile!
                Add_ToSkillStruct();
            }
        }

        //ClassSkills!
        if (_scriptBaseClass)
        {
            //Class!
            for (int i = 0; i < _scriptBaseClass._classSkills.Length; i++)
            {
                // Every base class skill is added with the CLASS tier.
                _skillLibrary.Add(new SkillLibrarySlot()
                {
                    _skillTag = _scriptBaseClass._classSkills[i]._skillName,
                    _scriptSkill = _scriptBaseClass._classSkills[i],
                    _skillStructIndex = _skillLibrary.Count,
                    _skillTier = SkillTier.CLASS
                });
                //Cache Skill Profile!
                Add_ToSkillStruct();
            }

            //ClassTier!
            if (_classTier > 0)
            {
                //Class!
                for (int i = 0; i < _scriptBaseClass._playerClassTiers[_classTier - 1]._classTierSkills.Length; i++)
                {
                    // _classTier is one-based into _playerClassTiers: tier 2 reads entry 1, and
                    // tier 0 adds nothing. These slots are all marked TIER2.
                    _skillLibrary.Add(new SkillLibrarySlot()
                    {
                        _skillTag = _scriptBaseClass._playerClassTiers[_classTier - 1]._classTierSkills[i]._skillName,
                        _scriptSkill = _scriptBaseClass._playerClassTiers[_classTier - 1]._classTierSkills[i],
                        _skillStructIndex = _skillLibrary.Count,
                        _skillTier = SkillTier.TIER2
                    });
                    //Cache Skill Profile!
                    Add_ToSkillStruct();
                }
            }
        }
        //Cache Passives!
        Init_QuerySkillStructs();

        //Cache
        void Add_ToSkillStruct()
        {
            // Builds the struct for the slot just added, with defaults of rank 0, loadout -1 and
            // not applied. A saved struct with the same name then overrides those three fields,
            // and if several match, the last one wins.
            SkillStruct _setStruct = new SkillStruct()
            {
                _skillName = _skillLibrary[_skillLibrary.Count - 1]._skillTag,
                _skillLibraryIndex = _skillLibrary.Count - 1,
                _rank = 0,
                _loadoutIndex = -1,
                _isAppliedToLoadout = false
            };

            // With no saved set-skills profile the defaults stand.
            if (_pdm._characterFile._skillsProfile._setSkillsProfile != null)
            {
                for (int c = 0; c < _pdm._characterFile._skillsProfile._setSkillsProfile.Length; c++)
                {
                    SkillStruct _foundStruct = _pdm._characterFile._skillsProfile._setSkillsProfile[c];
                    if (_foundStruct._skillName == _setStruct._skillName)
                    {
                        _setStruct._rank = _foundStruct._rank;
                        _setStruct._loadoutIndex = _foundStruct._loadoutIndex;
                        _setStruct._isAppliedToLoadout = _foundStruct._isAppliedToLoadout;
                    }
                }
            }

            // Appended in step with the library slot, which keeps the two lists' indices aligned.
            _playerSkillStructs.Add(_setStruct);
        }
    }

    [TargetRpc]
    public void Target_New_SkillsProfile()
    {
        // Starts a blank profile: no ranked skills and six empty bonus entries. It only replaces
        // the in-memory profile; nothing is saved here.
        PlayerCasting_SkillsProfile _setCastingProfile = new PlayerCasting_SkillsProfile()
        {
            _setSkillsProfile = new SkillStruct[0],
            _bonusSkillProfile = new string[6]
        };

        ProfileDataManager._current._characterFile._skillsProfile = _setCastingProfile;
    }
    //Upgrading Skills!
    [Command]
    public void Cmd_UpgradeSkillRank(int _index)
    {
        // Server-side gate on skill points. The actual rank change happens on the owning client,
        // which holds the structs.
        if(_pStats._currentSkillPoints <= 0) { return; }

        Target_UpgradeSkillRank(_index);
        // Written through the networked property so the reduced point count reaches clients.
        _pStats.Network_currentSkillPoints = _pStats._currentSkillPoints - 1;
    }
    [TargetRpc]
    private void Target_UpgradeSkillRank(int _index)
    {
        // _index addresses both the library and the struct list, relying on their shared order.
        ScriptableSkill _scriptSkill = _skillLibrary[_index]._scriptSkill;

        int _newRank = _playerSkillStructs[_index]._rank + 1;
        // Ranks are capped at the number of defined ranks; a skill with 3 ranks stops at rank 3.
        if (_newRank > _scriptSkill._skillRanks.Length) { return; }

        _playerSkillStructs[_index]._rank = _newRank;

        // The order is: place the skill in a slot, resend the structs so passives respawn at the
        // new rank, then persist the profile.
        ApplyTo_LoadoutSlot();

        Init_QuerySkillStructs();

        ProfileDataManager._current.Save_ProfileData();

        //Applying!
        void ApplyTo_LoadoutSlot()
        {
            //Passive Gate!

            if (_scriptSkill._skillControlType == SkillControlType.Passive) { return; }
            //First Rank Cast!
            if (_newRank != 1) { return; }

            // Only a non-passive skill reaching rank 1 is placed, and it takes the first slot that
            // had no skill at the last per-frame rebuild. If all six are full, the struct stays
            // out of the loadout.
            for (int i = 0; i < _skillLoadoutSlots.Length; i++)
            {
                if (_skillLoadoutSlots[i]._scriptSkill != null) { continue; }
                //We Found An Open Slot!
                _playerSkillStructs[_index]._loadoutIndex = i;
                _playerSkillStructs[_index]._isAppliedToLoadout = true;

                // Highlights the action-bar icon of the slot just filled.
                ActionBarManager._current.Glow_ActionBarIcon(i);
                return;
            }
        }
    }

    //ClearSkillStructRanking!
    [TargetRpc]
    public void Target_ClearSkillStructRanks()
    {
        // Unlearns every skill and empties the loadout; the requery that follows clears all
        // passive objects, because no struct has a rank above 0.
        for (int i = 0; i < _playerSkillStructs.Count; i++)
        {
            _playerSkillStructs[i]._rank = 0;
            _playerSkillStructs[i]._loadoutIndex = -1;
            _playerSkillStructs[i]._isAppliedToLoadout = false;
        }

        Init_QuerySkillStructs();

        ProfileDataManager._current.Save_ProfileData();
    }
    //ClearLoadout!
    [TargetRpc]
    public void Target_ClearSkillLoadout()
    {
        // Forwards to the client-side clear on the owning client.
        Client_ClearSkillLoadout();
    }
    [ClientCallback]
    public void Client_ClearSkillLoadout()
    {
        if(!NetworkClient.active) { return; }
        //Clear Structs!
        for (int i = 0; i < _playerSkillStructs.Count; i++)
        {
            // The struct fields are what matter, since the slots are rebuilt from them every
            // frame.
            _playerSkillStructs[i]._loadoutIndex = -1;
            _playerSkillStructs[i]._isAppliedToLoadout = false;
        }
        //Clear Slots!
        for (int i = 0; i < _skillLoadoutSlots.Length; i++)
        {
            // Emptied immediately so the action bar updates before the next rebuild.
            _skillLoadoutSlots[i]._scriptSkill = null;

            // Highlights every icon, because every slot changed.
            ActionBarManager._current.Glow_ActionBarIcon(i);
        }
    }

    //Client Loadout
    [ClientCallback]
    private void Client_IterateLoadoutSlots()
    {
        if (!NetworkClient.active) { return; }

        // Remote copies on pure clients never build loadouts; a server or host still does.
        if(isClientOnly && !isLocalPlayer) { return; }

        //Buffer Under Stat Cache!
        if (_player._bufferingStatus)
        {
            return;
        }

        // Skipped until the library has been built.
        if(_skillLibrary.Count <= 0) { return; }

        // Every slot is wiped and refilled from the structs on each frame, so a direct change to a
        // slot lasts at most one frame.
        foreach (SkillLoadOutSlot _loadSlot in _skillLoadoutSlots)
        {
            _loadSlot._scriptSkill = null;
            _loadSlot._skillStructIndex = 0;
        }

        for (int i = 0; i < _playerSkillStructs.Count; i++)
        {
            SkillStruct _struct = _playerSkillStructs[i];

            // A loadout index of -1 marks a struct as unassigned; assigned values are used
            // directly as indices into the six slots.
            if (_playerSkillStructs[i]._loadoutIndex <= -1) { continue; }

            // If two structs claim the same slot, the one later in the list wins.
            if (_struct._isAppliedToLoadout)
            {
                _skillLoadoutSlots[_struct._loadoutIndex]._scriptSkill = _skillLibrary[_struct._skillLibraryIndex]._scriptSkill;
                _skillLoadoutSlots[_struct._loadoutIndex]._skillStructIndex = i;
            }
        }

    }
    #endregion
    #region Skill Casting Control - RayCast + Cooldown + Select
    //Control!
    [ClientCallback]
    public void Client_SkillControl()
    {
        if (!NetworkClient.active) { return; }

        // Only the local player reads keys.
        if (!_player.isLocalPlayer) { return; }
        //Combat Rev
        if(_player._currentPlayerAction == PlayerAction.CASTING && _currentCastSkill)
        {
            // Applied before the chat and UI checks, so movement slowdown during a cast holds even
            // while a menu is open.
            _pMove._currentRevUpSpeed = _currentCastSkill._movementSpeedDecrease;
        }

        //Chat/UI!
        if (_player._inChat || _player._inUI) { return; }
        //Buffer Under Stat Cache!
        if (_player._bufferingStatus)
        {
            return;
        }

        // Blocks keys during the 0.1-second window after the last selection.
        if(_castInput) { return; }

        //Loadout Input Check
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0))
        {
            Client_SelectSkill(0);
            _cachedInput = InputControlManager.current.actionBar_0;
        }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_1))
        {
            Client_SelectSkill(1);
            _cachedInput = InputControlManager.current.actionBar_1;
        }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_2))
        {
            Client_SelectSkill(2);
            _cachedInput = InputControlManager.current.actionBar_2;
        }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_3))
        {
            Client_SelectSkill(3);
            _cachedInput = InputControlManager.current.actionBar_3;
        }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_4))
        {
            Client_SelectSkill(4);
            _cachedInput = InputControlManager.current.actionBar_4;
        }
        if (Input.GetKeyDown(InputControlManager.current.actionBar_5))
        {
            Client_SelectSkill(5);
            _cachedInput = InputControlManager.current.actionBar_5;
        }
        //Recall Cast
        if (Input.GetKeyDown(InputControlManager.current._recall))
        {
            // Recall returns early, so it skips anything after it in this method.
            Client_SelectRecallSkill();
            return;
        }
    }

    [ClientCallback]
    private void Reset_CastInput()
    {
        if (!NetworkClient.active) { return; }

        // Called by name through Invoke from Client_SelectSkill.
        _castInput = false;
    }

    [ClientCallback]
    public void Client_SelectSkill(int _index)
    {
        if (!NetworkClient.active) { return; }

        _castInput = true;
        // Opens the input window even when selection later fails.
        Invoke("Reset_CastInput", 0.1f);

        // General state checks (death, global cooldown, movement, action, blocking) come before
        // slot-specific ones.
        bool _checkConditions = Check_ConditionToCast();
        if (!_checkConditions) { return; }

        ScriptableSkill _foundSkill = _skillLoadoutSlots[_index]._scriptSkill;

        if (_foundSkill == null)
        {
            ErrorCondition("No Skill");
            return;
        }

        // The slot's struct index points back into _playerSkillStructs.
        SkillStruct _skillStruct = _playerSkillStructs[_skillLoadoutSlots[_index]._skillStructIndex];
        // An unlearned skill fails silently, without an error prompt.
        if (_skillStruct._rank <= 0) { return; }

        SkillRanking _ranking = _foundSkill._skillRanks[_skillStruct._rank - 1];

        // _greaterThanCost raises each cost by one, so a mana cost of 10 then needs 11 mana.
        int _greaterThanMod = 0;
        if (_ranking._greaterThanCost) { _greaterThanMod = 1; }

        //Cooldown!
        if (_skillCoolDowns[_index] > 0)
        {
            ErrorCondition("On Cooldown");
            return;
        }
        //Lock!
        if (_lockControlBuffer > 0)
        {
            ErrorCondition("Locked");
            return;
        }

        //Skill Own Condition!
        if (!_ignoreCost)
        {
            //Mana Cost!
            if (_pStatus._currentMana < _ranking._manaCost + _greaterThanMod)
            {
                ErrorCondition("Not Enough Mana");
                return;
            }
            //Stam Cost!
            if (_pStatus._currentStamina < _ranking._staminaCost + _greaterThanMod)
            {
                ErrorCondition("Not Enough Stamina");
                return;
            }
            //Health Cost!
            if (_pStatus._currentHealth <= _ranking._healthCost + _greaterThanMod)
            {
                ErrorCondition("Fizzled");
                return;
            }
        }

        //Ground!
        if (_foundSkill._groundOnlySkill)
        {
            // Ground-only skills require the ray ground check to pass.
            if (!_pMove.RayGroundCheck())
            {
                ErrorCondition("Ground Skill");
                return;
            }
        }
        //Item Cost!
        if (_ranking._requiredItem && _ranking._requiredItemQuantity > 0)
        {
            // The first held item with the required name decides the check; if the last entry is
            // reached without a name match, the check fails.
            for (int i = 0; i < _pInventory._heldItems.Count; i++)
            {
                if (_pInventory._heldItems[i]._itemName == _ranking._requiredItem._itemName)
                {
                    if (_pInventory._heldItems[i]._quantity < _ranking._requiredItemQuantity + _greaterThanMod)
                    {
                        ErrorCondition("Not Enough Of Item");
                        return;
                    }

                    break;
                }
                else if (i >= _pInventory._heldItems.Count - 1)
                {
                    ErrorCondition("Not Enough Of Item");
                    return;
                }
            }
        }

        //WepType Requirement
        if (_foundSkill._weaponTypeRequirements != null)
        {
            // Passes if any listed weapon type equals the current one and fails when the last
            // entry is reached without a match. An empty list imposes no restriction.
            for (int i = 0; i < _skillLoadoutSlots[_index]._scriptSkill._weaponTypeRequirements.Length; i++)
            {
                if (_skillLoadoutSlots[_index]._scriptSkill._weaponTypeRequirements[i]._wepType == _pCombat._currentScriptableWeaponType)
                {
                    break;
                }

                else if (i >= _skillLoadoutSlots[_index]._scriptSkill._weaponTypeRequirements.Length - 1)
                {
                    if (_pCombat._currentScriptableWeaponType != _skillLoadoutSlots[_index]._scriptSkill._weaponTypeRequirements[i]._wepType)
                    {
                        ErrorCondition("Invalid Weapon Type");
                        return;
                    }
                }
            }
        }

        if (_foundSkill._requireShield)
        {
            // Needs both an equipped shield and a current weapon type that allows one.
            if (!_pCombat._equippedShield) { ErrorCondition("No Shield Equipped"); return; }
            if (!_pCombat._currentScriptableWeaponType._allowShield) { ErrorCondition("Shield Unusable"); return; }
        }

        //OnlyCast If No Condition Exists!
        if (_foundSkill._skillRankParams._castOnNoConditionOnly)
        {
            // Compares each synced condition against name_rank strings built from every
            // self-condition output of every rank. A condition A at rank 2 appears as "A_2" and
            // blocks the cast.
            for (int i = 0; i < _foundSkill._skillRanks.Length; i++)
            {
                for (int j = 0; j < _pStatus._syncConditions.Count; j++)
                {
                    for (int c = 0; c < _foundSkill._skillRanks[i]._selfConditionOutputs.Length; c++)
                    {
                        bool _foundMatch = _pStatus._syncConditions[j] == $"{_foundSkill._skillRanks[i]._selfConditionOutputs[c]._conditionName}_{_foundSkill._skillRanks[i]._selfConditionOutputs[c]._conditionRank}";
                        if (_foundMatch)
                        {
                            ErrorCondition("Condition Already Active");
                            return;
                        }
                    }
                }
            }
        }

        //Set Rank!
        _currentCastSkill = _skillLoadoutSlots[_index]._scriptSkill;
        // Converts the one-based struct rank to a rank index.
        _currentCastRank = _skillStruct._rank - 1;
        //Set CoolDown Index For Server!
        _currentCoolDownIndex = _index;

        Client_InitCastParams(_skillLoadoutSlots[_index]._scriptSkill._skillName);

        //Cache
        void ErrorCondition(string _errorString)
        {
            // Shows the message through the error prompt manager.
            ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString);
        }
    }
    //RecallSkill
    [ClientCallback]
    private void Client_SelectRecallSkill()
    {
        if (!NetworkClient.active) { return; }

        // Recall shares the general state checks but uses its own cooldown and a zone check.
        bool _checkConditions = Check_ConditionToCast();
        if (!_checkConditions) { return; }

        //Cooldown!
        if (_recallCurrentCooldown > 0)
        {
            ErrorCondition("On Cooldown");
            return;
        }
        else if (_player._playerZoneType == ZoneType.Safe)
        {
            ErrorCondition("Cannot Recall Here");
            return;
        }

        _currentCastSkill = _recallSkill;
        // Recall always uses rank index 0, and _currentCoolDownIndex is left as it was.
        _currentCastRank = 0;

        // The server skips the slot cooldown check for the recall skill.
        Client_InitCastParams(_recallSkill._skillName);

        //Cache
        void ErrorCondition(string _errorString)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString);
        }
    }
    //Client Param Init
    [ClientCallback]
    private void Client_InitCastParams(string _skillName)
    {
        if (!NetworkClient.active) { return; }

        // The global cooldown starts on the client at request time, before the server replies,
        // which blocks an immediate second cast.
        _cooldownTimer = _globalCooldown;
        _underGlobalCooldown = true;

        _isCasting = true;

        // Runs the skill's input step locally; the server repeats it in Cmd_InitSkill.
        _currentCastSkill.Init_SkillInput(_pStatus, _currentCastRank);
        Cmd_InitSkill(_skillName, _currentCastRank, _currentCoolDownIndex);
    }
    //Check Combat State!
    [ClientCallback]
    private bool Check_ConditionToCast()
    {
        if (!NetworkClient.active) { return false; }

        // Checks run in a fixed order and only the first failure is reported.
        if (_player._currentPlayerCondition == PlayerCondition.DEAD)
        {
            ErrorCondition("You're Dead");
            return false;
        }
        //Is GlobalCooldown!
        if (_underGlobalCooldown)
        {
            ErrorCondition("On Cooldown");
            return false;
        }
        //Movement Lock!
        else if (_pMove._movementLockType != MovementLockType.NONE)
        {
            ErrorCondition("Not Ready");
            return false;
        }
        //Movement Actions!
        else if (_pMove._currentMovementAction == MovementAction.CLIMB || _pMove._currentMovementAction == MovementAction.LEDGEGRAB)
        {
            ErrorCondition("Busy");
            return false;
        }
        //Player Action!
        else if (_player._currentPlayerAction != PlayerAction.IDLE)
        {
            ErrorCondition("Not Ready");
            return false;
        }
        //Charging
        else if (_pCombat._isChargingWeapon)
        {
            ErrorCondition("Not Ready");
            return false;
        }
        //Combat Blocking!
        else if (_pCombat._blockControlBuffer > 0 || _pCombat._isBlocking || _pCombat._localBlockingInput)
        {
            ErrorCondition("Not Ready");
            return false;
        }

        return true;

        //Cache
        void ErrorCondition(string _errorString)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt(_errorString);
        }
    }

    //SkillCasting!
    [Command]
    public void Cmd_InitSkill(string _skillName, int _rank, int _cooldownIndex)
    {
        // The server revalidates what the client sent: the skill must exist, the rank index must
        // be in range, the cooldown index must be 0 to 5, and the slot must not be cooling down
        // unless this is recall.
        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        if (!_skill) { return; }
        if (_rank < 0 || _rank >= _skill._skillRanks.Length) { return; }
        if (_cooldownIndex < 0 || _cooldownIndex >= _skillCoolDowns.Length) { return; }
        if (_skill != _recallSkill && _skillCoolDowns[_cooldownIndex] > 0) { return; }

        // Stored on the server so Server_CastSkill later starts the right cooldown at the right
        // rank.
        _currentCastRank = _rank;
        _currentCoolDownIndex = _cooldownIndex;

        // Skills that force a sheathe state write it through the networked property.
        if (_skill._applySheatheCondition)
        {
            _pCombat.Network_currentSheathCondition = _skill._setSheatheCondition;
        }

        _skill.Init_SkillInput(_pStatus, _currentCastRank);

        // Tells every client to enter the cast.
        Rpc_InitSkill(_skillName);
    }

    [ClientRpc]
    private void Rpc_InitSkill(string _skillName)
    {
        // Sets _currentCastSkill on every client, including remote copies, so their
        // Handle_ChannelCasting runs for this cast.
        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        if (!_skill) { return; }

        _currentCastSkill = _skill;

        _playerCastEffect.Play_ChannelEffect(_skill);
    }
    [Command]
    private void Cmd_SpawnEarlySkillObj() { Rpc_SpawnEarlySkillObj(_currentCastRank); }
    [ClientRpc]
    private void Rpc_SpawnEarlySkillObj(int _castRank)
    {
        if (!_currentCastSkill) { return; }

        // The null and length checks read this instance's _currentCastRank; the spawn itself uses
        // the rank passed in and only the first early slot.
        if (_currentCastSkill._skillRanks[_currentCastRank]._earlySkillObjectSlots == null) { return; }

        if (_currentCastSkill._skillRanks[_currentCastRank]._earlySkillObjectSlots.Length == 0) { return; }
        //EarlySkillObj
        _currentCastSkill.Init_NewSkillObject(_currentCastSkill._skillRanks[_castRank]._earlySkillObjectSlots[0]._skillObject, _pStatus, 0, _castRank);
    }
    [Command]
    public void Cmd_InitCastInterrupt()
    {
        // Lets the owning client request a server-side interrupt.
        Server_InterruptCast();
    }

    //Server Sided Skill Interrupt!
    [ServerCallback]
    public void Server_InterruptCast()
    {
        if (!NetworkServer.active) { return; }

        // Uninterruptable skills ignore every interrupt request.
        if (_currentCastSkill && _currentCastSkill._skillRankParams._isUninterruptable) { return; }

        // The server drops to IDLE and stops the cast projectile, then tells clients before
        // clearing its own cast state.
        _player._currentPlayerAction = PlayerAction.IDLE;

        if (_cachedProjectileObj) { _cachedProjectileObj.Init_StopProjectile(); }

        _cachedProjectileObj = null;

        Rpc_InterruptCast();
        Reset_CastConditions();
    }

    [ClientRpc]
    private void Rpc_InterruptCast()
    {
        // The prompt and the rev-up reset apply only on the owning player's machine.
        if (isLocalPlayer)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Interrupted");
            _pMove._currentRevUpSpeed = 0;
        }

        // An ATTACKING state is left untouched, so an interrupt does not cancel an attack on
        // clients.
        if (_player._currentPlayerAction != PlayerAction.ATTACKING)
        {
            _player._currentPlayerAction = PlayerAction.IDLE;
        }

        // Fades the casting animation out.
        _pVisual.Local_CrossFadeAnim("Empty", 0.12f, 9);

        _playerCastEffect.Play_InterruptEffect();

        if (_cachedProjectileObj) { _cachedProjectileObj.Init_StopProjectile(); }

        _cachedProjectileObj = null;

        Reset_CastConditions();
    }

    //Cast Success
    [Command]
    public void Cmd_CastInit()
    {
        // Lets the owning client complete a hold-and-release cast on the server.
        Server_CastSkill();
    }

    [ServerCallback]
    public void Server_CastSkill()
    {
        // ServerCallback plus this check mean a Standard cast completes only on the server
        // instance.
        if (!NetworkServer.active) { return; }
        //No Cast
        if (!_currentCastSkill) { return; }

        _player._currentPlayerAction = PlayerAction.IDLE;

        // Projectiles flagged for delayed spawns trigger those spawns before being stopped.
        if (_cachedProjectileObj)
        {
            if (_cachedProjectileObj._delaySpawnsCallback)
            {
                _cachedProjectileObj.Init_DelaySpawns();
                _cachedProjectileObj.Init_StopProjectile();
            }
            else { _cachedProjectileObj.Init_StopProjectile(); }

            _cachedProjectileObj = null;
        }

        // Runs the skill's effect on the server at the cast rank.
        _currentCastSkill.Init_SkillBehavior(_pStatus, _currentCastRank);
        _playerCastEffect.Play_CastEffect();

        // Starts the slot's cooldown at the rank's value; a cooldown of 8 counts down 8 seconds in
        // Handle_GlobalCoolDown.
        _skillCoolDowns[_currentCoolDownIndex] = _currentCastSkill._skillRanks[_currentCastRank]._coolDown;

        // Values are passed as arguments, so the reset right after does not affect what clients
        // receive.
        Rpc_CastSkill(_currentCastSkill._skillName, _currentCastRank, _currentCoolDownIndex);

        Reset_CastConditions();
    }

    [ClientRpc]
    private void Rpc_CastSkill(string _skillName, int _rankValue, int _cooldownIndex)
    {
        // A host already ran all of this in Server_CastSkill.
        if (isServer) { return; }

        ScriptableSkill _skill = GameManager._current.LocateSkill(_skillName);
        //No Cast
        if (!_skill) { return; }

        if (_cachedProjectileObj)
        {
            if (_cachedProjectileObj._delaySpawnsCallback)
            {
                _cachedProjectileObj.Init_DelaySpawns();
                _cachedProjectileObj.Init_StopProjectile();
            }
            else { _cachedProjectileObj.Init_StopProjectile(); }

            _cachedProjectileObj = null;
        }

        _player._currentPlayerAction = PlayerAction.IDLE;
        _skill.Init_SkillBehavior(_pStatus, _rankValue);
        _playerCastEffect.Play_CastEffect();

        // Clients set the same cooldown so their local selection checks match the server.
        _skillCoolDowns[_cooldownIndex] = _skill._skillRanks[_rankValue]._coolDown;

        Reset_CastConditions();
    }
    #endregion
    #region Casting Behaviors - Runtime/Stacks/Awaits
    //Cast IndexValue && Cooldown!
    private void Handle_GlobalCoolDown()
    {
        //GetCooldown!
        _globalCooldown = GameManager._current._statLogics._skillGlobalCooldown;

        //GlobalCooldown!
        _underGlobalCooldown = _cooldownTimer > 0;

        // The flag is computed before the decrement, so it clears one frame after the timer hits
        // 0. With 0.25 seconds and 0.1-second frames, the timer goes 0.15, 0.05, then clamps to 0
        // while still flagged, and the next frame reads false.
        if (_underGlobalCooldown)
        {
            if (_cooldownTimer > 0)
            {
                _cooldownTimer -= Time.deltaTime;
            }
            if (_cooldownTimer <= 0)
            {
                _cooldownTimer = 0;
            }
        }
        //Cooldowns
        for (int i = 0; i < _skillCoolDowns.Length; i++)
        {
            //Cooldown!
            if (_skillCoolDowns[i] > 0)
            {
                // Ticks on every instance, server and clients alike, each frame.
                _skillCoolDowns[i] -= Time.deltaTime;
            }
            if (_skillCoolDowns[i] < 0)
            {
                // Clamped so a later > 0 test cannot see a negative value.
                _skillCoolDowns[i] = 0;
            }
        }
    }
    //Channel!
    private void Handle_ChannelCasting()
    {
        // True only on the owning player's machine; it gates key polling and the Commands below.
        bool _localOnwed = isLocalPlayer && isOwned;

        //Safety!
        if (_castTimer < 0 || !_isCasting) { _castTimer = 0; }

        // Buffering or a control lock cancels any cast in progress.
        if(_player._bufferingStatus || _lockControlBuffer > 0)
        {
            Cast_Interrupt();
            return;
        }
        //No Behavior
        if (!_currentCastSkill)
        {

            //One Frame!
            _cachedProjectileObj = null;
            _earlySkillObjectEmitted = false;

            return;
        }
        //Player Detection!
        if (_pStatus._currentHealth <= 0 || _player._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            Cast_Interrupt();
            return;
        }
        //Mana Check!
        if (_pStatus._currentMana <= 0 && !_ignoreCost && _currentCastSkill != _recallSkill)
        {
            Cast_Interrupt();
            return;
        }

        float _freezeTimer;
        //Setting Timer!
        if (_currentCastSkill)
        {
            // A cast time of 1.0 with a mod of -0.5 gives 0.5 seconds; a cast time of 0.1 with no
            // mod is raised to 0.12.
            _freezeTimer = _currentCastSkill._skillRanks[_currentCastRank]._castTime + _castTimerMod;
            if (_freezeTimer < 0.12f) { _freezeTimer = 0.12f; }

            _pMove._inputDirectionAttackForce = _currentCastSkill._attackForceInputInfluence;
            //Check MoreMana!
            if(_pStatus._currentMana < _currentCastSkill._skillRanks[_currentCastRank]._manaCost && !_ignoreCost)
            {
                Cast_Interrupt();
                return;
            }
        }
        else { return; }

        // Only Standard and HoldAndReleaseKey do per-frame work here; the other types fall through
        // to the input check.
        switch (_currentCastSkill._skillControlType)
        {
            case SkillControlType.Standard:
                //Stand Timer!
                if (_castTimer < _freezeTimer)
                {
                    _castTimer += Time.deltaTime;
                }
                else
                {
                    Server_CastSkill();
                }
                break;
            case SkillControlType.AreaOfEffect:
                break;
            case SkillControlType.Channel:
                break;
            case SkillControlType.HoldKeyDown:
                break;
            // The owner watches for release of the key cached at selection. A release after full
            // charge sends Cmd_CastInit; an early release asks for an interrupt. Until the
            // server's reset arrives, repeated Cmd_CastInit calls find no current skill on the
            // server and return.
            case SkillControlType.HoldAndReleaseKey:
                //Keydown
                if (_localOnwed)
                {
                    //When Key Is Lifted
                    if (!Input.GetKey(_cachedInput))
                    {
                        if(_castTimer >= _freezeTimer)
                        {
                            Cmd_CastInit();
                        }
                        else
                        {
                            //Interrupt!
                            Cmd_InitCastInterrupt();
                            // Cleared locally right away so the next frame stops processing this
                            // cast.
                            _currentCastSkill = null;
                        }
                    }
                }

                //Freeze & Fire
                if (_castTimer >= _freezeTimer)
                {
                    //EarlySpawn
                    if (!_earlySkillObjectEmitted)
                    {
                        if (_localOnwed)
                        {
                            //Boolean
                            if(_currentCastSkill._skillRanks[_currentCastRank]._earlySkillObjectSlots != null)
                            {
                                Cmd_SpawnEarlySkillObj();
                            }
                        }

                        // Set on all instances, so only one early object is requested per cast.
                        _earlySkillObjectEmitted = true;
                    }
                }
                else
                {
                    _castTimer += Time.deltaTime;
                }
                //Interupt Check!
                if (_cachedProjectileObj && !_cachedProjectileObj.gameObject.activeInHierarchy)
                {
                    Server_InterruptCast();
                }
                break;
        }

        // Runs after the channel step to poll keys that interrupt the cast.
        Handle_CastingControl();

        //CallBacks!
        void Cast_Interrupt()
        {
            // Server_InterruptCast is a no-op off the server, so clients still stop and drop the
            // projectile locally below.
            if (_currentCastSkill)
            {
                Server_InterruptCast();
            }
            //Stop Obj When Possible!
            if (_cachedProjectileObj)
            {
                _cachedProjectileObj.Init_StopProjectile();
            }

            _cachedProjectileObj = null;
        }
    }
    //Channel Control (Experimental)
    [ClientCallback]
    private void Handle_CastingControl()
    {
        if (!NetworkClient.active) { return; }

        if (!isLocalPlayer) { return; }

        if (!_currentCastSkill) { return; }

        // Only one interrupt request is sent per cast; Reset_CastConditions re-arms it.
        if (_initCastInterruptInput) { return; }

        InputControlManager _inputCache = InputControlManager.current;
        // Attack, interact or block, pressed outside UI, interrupts the cast.
        bool _interruptInput = (Input.GetKeyDown(_inputCache._attack) ||
            Input.GetKeyDown(_inputCache._interact) || Input.GetKeyDown(_inputCache._block)) && !_player._inUI;
        if (_interruptInput)
        {
            Cmd_InitCastInterrupt();
            _initCastInterruptInput = true;
        }
    }

    //Reset!
    private void Reset_CastConditions()
    {
        // Shared end point for completed and interrupted casts: re-arms interrupt input, stops the
        // channel effect and clears the cast state.
        _initCastInterruptInput = false;

        _playerCastEffect.Stop_ChannelEffect();

        // A null skill makes Handle_ChannelCasting clear the projectile and early-spawn state on
        // the next frame.
        _currentCastSkill = null;

        _isCasting = false;
        _castTimer = 0;
    }
    #endregion
}
