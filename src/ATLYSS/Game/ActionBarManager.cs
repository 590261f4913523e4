/*
 * Drives the local player's six-slot skill action bar every frame. LateUpdate re-reads the main
 * player's casting, combat, movement, status and inventory components, then updates the cast bar,
 * then hotkey labels, key presses and each slot's icon state, then the cooldown overlays, in that
 * order. Handle_IconAssignment sets each slot back to active and then lets each failing check grey
 * it out through Set_InactiveActionCondition. OnActionkeyPress only gives sound and scale feedback
 * from that flag. Clicks, clearing and tooltips use the components cached by an earlier
 * LateUpdate, so they need a main player to have existed first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ActionBarManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one reached through it; ActionSlot
    /// reads the empty icon and inactive colour through this reference.
    /// </summary>
    public static ActionBarManager _current;

    private Player _player;
    private PlayerCasting _pCast;
    private PlayerCombat _pCombat;
    private PlayerInventory _pInventory;
    private PlayerMove _pMove;
    private StatusEntity _statusEntity;
    /// <summary>
    /// Total cast time of the current rank plus the cast timer modifier, used as the divisor for
    /// the cast bar fill.
    /// </summary>
    private float castBarMaxFill;

    [Header("Actionbar Manager")]
    public RectTransform[] _actionSlotTransforms = new RectTransform[6];
    [SerializeField] private ActionSlot[] _actionSlots = new ActionSlot[6];
    [SerializeField] private GameObject _castBarObject = null;
    [SerializeField] private Image _castBarImage = null;
    [SerializeField] private Text _castBarTag = null;
    public Sprite _emptySkillIcon = null;
    public Color _defaultIconColor = Color.white;
    public Color _inactiveIconColor = Color.grey;

    [Header("Tooltip Config")]
    [SerializeField]private Vector3 _skillToolTipAnchor = new Vector3(0, 160, 0);
    /// <summary>
    /// Set by Init_SkillToolTip; Disable_SkillToolTip clears only the flag and leaves the index at
    /// its last value.
    /// </summary>
    public int _currentHighlightedSlotIndex = 0;
    public bool _isHighlightingSlot = false;

    [Header("Audio")]
    [SerializeField]private AudioSource _aSrc = null;
    [SerializeField] private AudioClip _actionSlotPress;
    [SerializeField]private AudioClip _actionSlotCancel;


    private void Awake()
    {
        _current = this;
    }

    /// <summary>
    /// Components are fetched again every frame so the bar follows whichever player is current;
    /// with no main player it returns before any UI work and keeps the old cached references.
    /// </summary>
    private void LateUpdate()
    {
        if (!Player._mainPlayer)
            return;

        _player = Player._mainPlayer;

        _pCast = _player.GetComponent<PlayerCasting>();
        _pCombat = _player.GetComponent<PlayerCombat>();
        _pMove = _player.GetComponent<PlayerMove>();
        _statusEntity = _player.GetComponent<StatusEntity>();
        _pInventory = _player.GetComponent<PlayerInventory>();

        Handle_CastBar();
        Handle_Actionkeys();
        Handle_GlobalCoolDownDisplay();
    }

    /// <summary>
    /// GetComponentInChildren also checks the slot itself, so the first CanvasGroup found gets full
    /// alpha; the slot is also shrunk to 0.35 scale. Used when a cooldown ends and when a slot is
    /// cleared.
    /// </summary>
    public void Glow_ActionBarIcon(int _index)
    {
        CanvasGroup _slotIconGlow = _actionSlotTransforms[_index].GetComponentInChildren<CanvasGroup>();
        _slotIconGlow.alpha = 1;
        _actionSlotTransforms[_index].localScale = new Vector2(0.35f, 0.35f);
    }

    private void Handle_Actionkeys()
    {
        // Labels get the raw KeyCode name here and Handle_IconAssignment converts it later in the
        // same frame, so the conversion always works on a fresh name and never on its own earlier
        // output.
        _actionSlots[0]._actionSlotHotkey.text = InputControlManager.current.actionBar_0.ToString();
        _actionSlots[1]._actionSlotHotkey.text = InputControlManager.current.actionBar_1.ToString();
        _actionSlots[2]._actionSlotHotkey.text = InputControlManager.current.actionBar_2.ToString();
        _actionSlots[3]._actionSlotHotkey.text = InputControlManager.current.actionBar_3.ToString();
        _actionSlots[4]._actionSlotHotkey.text = InputControlManager.current.actionBar_4.ToString();
        _actionSlots[5]._actionSlotHotkey.text = InputControlManager.current.actionBar_5.ToString();

        // Each key is checked on its own, so several slots pressed in the same frame each get
        // feedback.
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0))
            OnActionkeyPress(0);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_1))
            OnActionkeyPress(1);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_2))
            OnActionkeyPress(2);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_3))
            OnActionkeyPress(3);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_4))
            OnActionkeyPress(4);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_5))
            OnActionkeyPress(5);

        // Runs after the key checks, so a press in this frame reads the _isInactive value left by
        // the previous frame's assignment. Each index is also used on _pCast._skillLoadoutSlots,
        // which must hold at least as many entries.
        for (int i = 0; i < _actionSlots.Length; i++)
        {
            Handle_IconAssignment(_actionSlots[i], i);
        }
    }

    /// <summary>
    /// Gives only press feedback here and does not cast anything: it needs an ACTIVE player, and no
    /// chat and no status buffering.
    /// </summary>
    private void OnActionkeyPress(Int32 index)
    {
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
            return;

        // Blocks only when a UI is open and the cursor is free; an open UI with a locked cursor
        // still lets the press through.
        if (_player._inUI && Cursor.lockState == CursorLockMode.None)
            return;

        if (_player._bufferingStatus || _player._inChat)
            return;

        // Active slot: press clip and scale 0.75. Inactive slot: cancel clip and scale 0.95.
        if (!_actionSlots[index]._isInactive)
        {
            _aSrc.PlayOneShot(_actionSlotPress, 0.45f);
            _actionSlotTransforms[index].localScale = new Vector2(0.75f, 0.75f);
        }
        else
        {
            _aSrc.PlayOneShot(_actionSlotCancel, 0.45f);
            _actionSlotTransforms[index].localScale = new Vector2(0.95f, 0.95f);
        }
    }

    /// <summary>
    /// Left mouse held opens the matching skill entry in the tab menu, and right mouse held clears
    /// the slot; with both buttons held, both happen.
    /// </summary>
    public void OnClick_ActionSlot(Int32 _index)
    {
        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._bufferingStatus)
            return;

        // An empty slot shows an error and returns before either mouse button is checked.
        if (!_pCast._skillLoadoutSlots[_index]._scriptSkill)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Skill Assigned");
            return;
        }

        if (Input.GetMouseButton(0))
        {
            ScriptableSkill _slotSkill = _pCast._skillLoadoutSlots[_index]._scriptSkill;

            // Every list entry holding the same skill is clicked, not only the first match.
            for (int i = 0; i < TabMenu._current._skillsCell._listDataEntries.Count; i++)
            {
                SkillListDataEntry _skillDataEntry = TabMenu._current._skillsCell._listDataEntries[i].GetComponent<SkillListDataEntry>();
                if (_skillDataEntry._scriptSkill == _slotSkill)
                {
                    _skillDataEntry.OnClick_SkillIcon();
                }
            }
        }

        if (Input.GetMouseButton(1))
        {
            Init_ClearSlot(_index);
        }
    }

    public void Init_ClearSlot(int _index)
    {
        // Clearing works only in a Safe zone; anywhere else it shows an error and changes nothing.
        if (_player._playerZoneType != ZoneType.Safe)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Clear Skill Here");
            return;
        }

        // Unassigns by editing the skill struct that the slot points to, setting loadout index -1
        // and the applied flag false; _skillLoadoutSlots is not written here.
        _pCast._playerSkillStructs[_pCast._skillLoadoutSlots[_index]._skillStructIndex]._loadoutIndex = -1;
        _pCast._playerSkillStructs[_pCast._skillLoadoutSlots[_index]._skillStructIndex]._isAppliedToLoadout = false;

        Glow_ActionBarIcon(_index);
        Disable_SkillToolTip();
    }

    private void Handle_GlobalCoolDownDisplay()
    {
        if (Player._mainPlayer._bufferingStatus)
            return;

        for (int i = 0; i < _actionSlots.Length; i++)
        {
            ScriptableSkill _scriptSkill = _pCast._skillLoadoutSlots[i]._scriptSkill;
            // The struct is read before the empty-skill check, so _skillStructIndex must be a
            // valid index even for empty slots.
            SkillStruct _skillStruct = _pCast._playerSkillStructs[_pCast._skillLoadoutSlots[i]._skillStructIndex];


            if (!_scriptSkill)
            {
                _actionSlots[i]._skillCoolDown.enabled = false;
                continue;
            }

            if (_pCast._skillCoolDowns[i] > 0)
            {
                // Remaining time over the current rank's cooldown, with rank 1-based (rank 1 uses
                // _skillRanks[0]); for example, 3 s left of a 12 s cooldown gives a fill of 0.25.
                _actionSlots[i]._skillCoolDown.fillAmount = _pCast._skillCoolDowns[i] / _scriptSkill._skillRanks[_skillStruct._rank - 1]._coolDown;
                _actionSlots[i]._skillCoolDown.enabled = true;
                continue;
            }



            // The overlay is still enabled only on the first frame after the cooldown hits zero,
            // so the glow fires once per cooldown end; the overlay is then disabled.
            if (_actionSlots[i]._skillCoolDown.enabled)
            {
                Glow_ActionBarIcon(i);
            }
            _actionSlots[i]._skillCoolDown.enabled = false;
        }
    }

    private void Handle_CastBar()
    {
        // The bar shows only when the player action is CASTING, casting is flagged and a current
        // cast skill exists; in every other case it is hidden.
        if (_player._currentPlayerAction != PlayerAction.CASTING)
            _castBarObject.SetActive(false);
        else
        {
            if (!_pCast._isCasting)
                _castBarObject.SetActive(false);
            else
            {
                if (!_pCast._currentCastSkill)
                    _castBarObject.SetActive(false);
                else
                {

                    // Casts with a total time of 0.12 s or less never show a bar; for example, a
                    // 0.1 s cast with modifier 0 stays hidden.
                    if (_pCast._currentCastSkill._skillRanks[_pCast._currentCastRank]._castTime + _pCast._castTimerMod <= 0.12F)
                    {
                        _castBarObject.SetActive(false);
                        return;
                    }

                    _castBarObject.SetActive(_pCast._currentCastSkill);
                    _castBarTag.text = _pCast._currentCastSkill._skillName;
                    castBarMaxFill = _pCast._currentCastSkill._skillRanks[_pCast._currentCastRank]._castTime + _pCast._castTimerMod;

                    // Compares last frame's fill: from 85% on, the colour eases toward yellow at
                    // 9.6 × deltaTime per frame; below that it snaps back to green.
                    if (_castBarImage.fillAmount >= 0.85f)
                    {
                        _castBarImage.color = Color.Lerp(_castBarImage.color, Color.yellow, 9.6f * Time.deltaTime);
                    }
                    else
                    {
                        _castBarImage.color = Color.green;
                    }

                    // For example, a timer of 1.5 with a total of 2.0 gives a fill of 0.75.
                    _castBarImage.fillAmount = _pCast._castTimer / castBarMaxFill;
                }
            }
        }

    }

    private void Handle_IconAssignment(ActionSlot _actionSlot, Int32 i)
    {
        // Turns the raw KeyCode name written earlier in Handle_Actionkeys into its display form.
        String _keyCodeConvert = InputControlManager.current.Convert_KeyCodeName(_actionSlot._actionSlotHotkey.text);
        _actionSlot._actionSlotHotkey.text = _keyCodeConvert;

        // While buffering, only the hotkey label updates, and the colours and flags from the last
        // frame stay as they are.
        if (_player._bufferingStatus)
            return;

        // Copies the loadout skill into the slot so that ActionSlot.Update can show its icon.
        _actionSlot._scriptSkill = _pCast._skillLoadoutSlots[i]._scriptSkill;

        // Everything goes back to default and active here; every check below can only push the
        // slot toward inactive, so it stays usable only if no check fires.
        _actionSlot._skillIcon.color = _defaultIconColor;
        _actionSlot._ammoCounter.color = _actionSlots[i]._defaultAmmoColor;
        _actionSlot._manaCounter.color = _actionSlots[i]._defaultManaColor;
        _actionSlot._healthCounter.color = _actionSlots[i]._defaultHealthColor;
        _actionSlot._staminaCounter.color = _actionSlots[i].defaultStaminaColor;
        _actionSlot._isInactive = false;

        //
        //The overall logic for icon inactivity is rather big.. not a fan but...
        //
        if (_pCast._skillLoadoutSlots[i]._scriptSkill == null)
        {
            _actionSlots[i]._scriptSkill = null;
            Set_InactiveActionCondition(i);
        }

        // General state gates: any action other than IDLE, a movement lock, climbing, ledge
        // grabbing, the global cooldown, or charging or blocking each grey out every slot.
        if (_player._currentPlayerAction != PlayerAction.IDLE)
            Set_InactiveActionCondition(i);

        if (_pMove._movementLockType != MovementLockType.NONE)
            Set_InactiveActionCondition(i);

        if (_pMove._currentMovementAction == MovementAction.CLIMB)
            Set_InactiveActionCondition(i);

        if (_pMove._currentMovementAction == MovementAction.LEDGEGRAB)
            Set_InactiveActionCondition(i);

        if (_pCast._underGlobalCooldown)
            Set_InactiveActionCondition(i);

        if (_pCombat._isChargingWeapon || _pCombat._isBlocking || _pCombat._localBlockingInput || _pCombat._blockControlBuffer > 0)
            Set_InactiveActionCondition(i);

        ScriptableSkill _aSlotSkill = _pCast._skillLoadoutSlots[i]._scriptSkill;
        SkillStruct _aSlotStruct = _pCast._playerSkillStructs[_pCast._skillLoadoutSlots[i]._skillStructIndex];

        // Empty slots stop here, already greyed out by the check above.
        if (_aSlotSkill == null)
            return;

        if (_actionSlots[i]._scriptSkill == null)
            return;

        // Ranks are 1-based, so rank 1 reads _skillRanks[0].
        int _i = _aSlotStruct._rank - 1;
        SkillRanking _skillRanking = _aSlotSkill._skillRanks[_i];
        int _nextRankCheck;

        //
        //Check If weapontype/AllowShield is a match to skill for slot. (For weapon restricted skills)
        //

        if (_pCast._skillLoadoutSlots[i]._scriptSkill._weaponTypeRequirements != null)
        {
            // Stops at the first matching weapon type; the slot goes inactive only when the last
            // entry is reached with no match. For example, with requirements [A, B], weapon B
            // matches at index 1, while weapon C fails at index 1, the last entry. An empty array
            // leaves the slot active.
            for (int i2 = 0; i2 < _aSlotSkill._weaponTypeRequirements.Length; i2++)
            {
                if (_aSlotSkill._weaponTypeRequirements[i2]._wepType == _pCombat._currentScriptableWeaponType)
                {
                    break;
                }
                else
                    if (i2 >= _aSlotSkill._weaponTypeRequirements.Length - 1 && _pCombat._currentScriptableWeaponType != _aSlotSkill._weaponTypeRequirements[i2]._wepType)
                {
                    Set_InactiveActionCondition(i);
                }
            }
        }

        // A shield skill needs both an equipped shield and a current weapon type that allows
        // shields.
        if (_pCast._skillLoadoutSlots[i]._scriptSkill._requireShield)
        {
            if (!_pCombat._equippedShield)
                Set_InactiveActionCondition(i);

            if (!_pCombat._currentScriptableWeaponType._allowShield)
                Set_InactiveActionCondition(i);
        }

        if (_actionSlots[i]._scriptSkill._groundOnlySkill)
        {
            if (!_pMove.RayGroundCheck())
                Set_InactiveActionCondition(i);
        }

        // When _greaterThanCost is set, the needed resource rises by one and the cost label gets a
        // ">" prefix; for example, a 20 mana cost then needs at least 21 current mana.
        _nextRankCheck = 0;
        if (_skillRanking._greaterThanCost)
            _nextRankCheck = 1;

        // Builds "name_rank" for every self-condition output of every rank, not only the current
        // rank, and greys the slot if any of them is among the status entity's synced conditions.
        if (_aSlotSkill._skillRankParams._castOnNoConditionOnly)
        {
            for (int i3 = 0; i3 < _aSlotSkill._skillRanks.Length; i3++)
            {
                for (int cond = 0; cond < _statusEntity._syncConditions.Count; cond++)
                {
                    for (int condPosSkill = 0; condPosSkill < _aSlotSkill._skillRanks[i3]._selfConditionOutputs.Length; condPosSkill++)
                    {

                        if (_statusEntity._syncConditions[cond] ==

                            (string.Format("{0}_{1}", 
                            _aSlotSkill._skillRanks[i3]._selfConditionOutputs[condPosSkill]._conditionName, 
                            _aSlotSkill._skillRanks[i3]._selfConditionOutputs[condPosSkill]._conditionRank
                            ))
                            
                            )
                        {
                            Set_InactiveActionCondition(i);
                        }
                    }
                }
            }
        }

        //Locked from movement-consuming skills if attempted to use action skills while moving.

        if (_pCast._lockControlBuffer > 0)
            Set_InactiveActionCondition(i);

        string skillRankTag = string.Empty;

        if (_nextRankCheck > 0)
            skillRankTag = ">";

        // For Showing -/- instead of skill cost.// ex, Dice of Fate
        if (_pCast._ignoreCost)
        {
            _actionSlot._manaCounter.text = "-";
            _actionSlot._healthCounter.text = "-";
            _actionSlot._staminaCounter.text = "-";
            _actionSlot._manaCounter.color = Color.green;
            _actionSlot._healthCounter.color = Color.green;
            _actionSlot._staminaCounter.color = Color.green;
        }
        else
        {
            // A zero cost is never checked, so the slot cannot go inactive for that resource.
            if (_skillRanking._manaCost > 0 && _statusEntity._currentMana < _skillRanking._manaCost + _nextRankCheck)
            {
                Set_InactiveActionCondition(i);
                _actionSlot._manaCounter.color = Color.red;
            }

            if (_skillRanking._healthCost > 0 && _statusEntity._currentHealth < _skillRanking._healthCost + _nextRankCheck)
            {
                Set_InactiveActionCondition(i);
                _actionSlot._healthCounter.color = Color.red;
            }

            if (_skillRanking._staminaCost > 0 && _statusEntity._currentStamina < _skillRanking._staminaCost + _nextRankCheck)
            {
                Set_InactiveActionCondition(i);
                _actionSlot._staminaCounter.color = Color.red;
            }

            _actionSlot._manaCounterObject.SetActive(_skillRanking._manaCost > 0);
            _actionSlot._manaCounter.text = string.Format("{0}{1}", skillRankTag, _skillRanking._manaCost);

            _actionSlot._healthCounterObject.SetActive(_skillRanking._healthCost > 0);
            _actionSlot._healthCounter.text = string.Format("{0}{1}", skillRankTag, _skillRanking._healthCost);

            _actionSlot._staminaCounterObject.SetActive(_skillRanking._staminaCost > 0);
            _actionSlot._staminaCounter.text = string.Format("{0}{1}", skillRankTag, _skillRanking._staminaCost);
        }

        // The ammo counter applies only when a required item is set and its quantity is above
        // zero.
        bool _hasItemTag = _skillRanking._requiredItem && _skillRanking._requiredItemQuantity > 0;
        _actionSlot._ammoCounterObject.SetActive(_hasItemTag);

        if (_hasItemTag)
        {
            int _totalItemQuant = 0;

            // Stacks are matched by item name and added up; for example, stacks of 40 and 15 give
            // 55.
            for (int iI = 0; iI < _pInventory._heldItems.Count; iI++)
            {
                if (_pInventory._heldItems[iI]._itemName == _skillRanking._requiredItem._itemName)
                {
                    _totalItemQuant += _pInventory._heldItems[iI]._quantity;
                }
            }

            // Totals of 999 or more show "*" in place of the number.
            if (_totalItemQuant < 999)
                _actionSlots[i]._ammoCounter.text = string.Format("{0}{1}", skillRankTag, _totalItemQuant);
            else
                _actionSlot._ammoCounter.text = "*";

            if (_totalItemQuant < _skillRanking._requiredItemQuantity)
            {
                Set_InactiveActionCondition(i);
                _actionSlot._ammoCounter.color = Color.red;
            }
        }

        //Check if on cooldown

        if (_pCast._skillCoolDowns[i] > 0)
        {
            _actionSlots[i]._skillCoolDown.enabled = true;
            Set_InactiveActionCondition(i);
        }

        // A player who is not ACTIVE gets a greyed icon without setting _isInactive;
        // OnActionkeyPress already returns for that condition.
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE)
        {
            _actionSlot._skillIcon.color = _inactiveIconColor;
        }
    }

    /// <summary>
    /// Sets both the grey colour and the flag. Nothing here sets them back; only the reset at the
    /// start of Handle_IconAssignment does.
    /// </summary>
    private void Set_InactiveActionCondition(Int32 i)
    {
        _actionSlots[i]._skillIcon.color = _inactiveIconColor;
        _actionSlots[i]._isInactive = true;
    }

    public void Init_SkillToolTip(int _index)
    {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;

        // A null loadout entry hides the tooltip; a non-null entry with no skill still goes to
        // Apply_SkillDataToolTip.
        if (_pCast._skillLoadoutSlots[_index] == null)
        {
            ToolTipManager._current._skillToolTip.Disable_ToolTip();
            return;
        }

        ScriptableSkill _scriptSkill = _pCast._skillLoadoutSlots[_index]._scriptSkill;
        SkillStruct _skillStruct = _pCast._playerSkillStructs[_pCast._skillLoadoutSlots[_index]._skillStructIndex];
        ToolTipManager._current.Apply_SkillDataToolTip(_scriptSkill, _skillStruct);
        // Next-rank details are switched off for action bar tooltips, and the tooltip is placed at
        // _skillToolTipAnchor.
        ToolTipManager._current._skillToolTip._displayNextRankInfo = false;
        ToolTipManager._current._skillToolTip.Set_TooltipAnchorPos(_skillToolTipAnchor);
        ToolTipManager._current._skillToolTip.Enable_ToolTip();
        _isHighlightingSlot = true;

        _currentHighlightedSlotIndex = _index;

        // The hovered slot is enlarged to 1.45 scale as its highlight.
        _actionSlotTransforms[_currentHighlightedSlotIndex].localScale = new Vector2(1.45f, 1.45f);
    }

    /// <summary>
    /// Hides the tooltip and clears the highlight flag, but leaves the slot's scale and the stored
    /// index unchanged.
    /// </summary>
    public void Disable_SkillToolTip()
    {
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
        _isHighlightingSlot = false;
    }
}
