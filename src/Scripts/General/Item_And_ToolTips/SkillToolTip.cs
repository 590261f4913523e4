/*
 * Drives the skill tooltip: each frame it follows the cursor, then hides or redraws itself from
 * the assigned ScriptableSkill and the player's rank in it. Apply_SkillStats fills the header, the
 * cost and timing tabs, and the description, then calls Apply_SkillDecriptorInfo once for the
 * current rank and optionally again for the next rank. Each of those calls appends to the shared
 * _skillConditionsListing text, so the listing is cleared first on every redraw.
 * Apply_ConditionRankInfo adds the self-applied conditions for each rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillToolTip : TooltipElement
{
    /// <summary>
    /// Holds the player's learned rank for the skill; _rank is 1-based when learned and 0 when not,
    /// as the index arithmetic below relies on.
    /// </summary>
    public SkillStruct _skillStruct;

    [Header("Skill ToolTip")]
    public ScriptableSkill _scriptSkill = null;
    [Space]
    [SerializeField]
    private GameObject _passiveSkillTabObject = null;
    [SerializeField]
    private GameObject _manaCostTabObject = null;
    [SerializeField]
    private GameObject _healthCostTabObject = null;
    [SerializeField]
    private GameObject _staminaCostTabObject = null;
    [SerializeField]
    private GameObject _itemCostTabObject = null;
    [SerializeField]
    private GameObject _castTimeTabObject = null;
    [SerializeField]
    private GameObject _cooldownTabObject = null;
    [Space]
    [SerializeField]
    private Text _manaCost = null;
    [SerializeField]
    private Text _healthCost = null;
    [SerializeField]
    private Text _staminaCost = null;
    [SerializeField]
    private Image _itemIcon = null;
    [SerializeField]
    private Text _itemCost = null;
    [Space]
    [SerializeField]
    private Text _castTime = null;
    [SerializeField]
    private Text _coolDown = null;
    [SerializeField]
    private Text _skillConditionsListing = null;

    [Space]
    public bool _displayNextRankInfo = false;

    /// <summary>
    /// Runs every frame after the base class has moved the tooltip to the cursor, so a shown
    /// tooltip is rebuilt from live stats each frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        // When there is no TabMenu, neither hide check applies and the tooltip is always redrawn.
        if (TabMenu._current && !TabMenu._current._isOpen)
        {
            Disable_ToolTip();
        }
        else if (TabMenu._current && TabMenu._current._skillsCell._isDraggingSkillIcon)
        {
            Disable_ToolTip();
        }
        else Apply_SkillStats();
    }

    /// <summary>
    /// Clearing the skill makes the next Apply_SkillStats call disable the tooltip again, so it
    /// stays hidden until ToolTipManager.Apply_SkillDataToolTip assigns a new skill.
    /// </summary>
    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();
        _scriptSkill = null;
    }

    public void Apply_SkillStats()
    {
        if (!Player._mainPlayer) return;
        if (!_scriptSkill)
        {
            Disable_ToolTip();
            return;
        }

        // The description is emptied and hidden first because it is later appended to with +=, and
        // it should show only when the skill has a description.
        _toolTipDescription.text = "";
        _toolTipDescription.gameObject.SetActive(false);
        _toolTipIcon.sprite = _scriptSkill._skillIcon;
        _toolTipName.text = _scriptSkill._skillName;
        _toolTipSubName.text = string.Format("[Rank {0} / {1}]", _skillStruct._rank, _scriptSkill._skillRanks.Length);

        // Rank 3 maps to index 2, and an unlearned skill (rank 0) also maps to index 0, so it
        // shows its first rank's data.
        int _skillRank = 0; //Default of 0
        if (_skillStruct._rank > 0)
        {
            _skillRank = _skillStruct._rank - 1; //We set the skill rank in reduction in order to find the correct skillrank reference.
        }

        // Passive skills show only the passive tab and hide every cost, cast and cooldown tab.
        _passiveSkillTabObject.SetActive(_scriptSkill._skillControlType == SkillControlType.Passive);
        if (_scriptSkill._skillControlType == SkillControlType.Passive)
        {
            _manaCostTabObject.SetActive(false);
            _healthCostTabObject.SetActive(false);
            _staminaCostTabObject.SetActive(false);
            _itemCostTabObject.SetActive(false);
            _cooldownTabObject.SetActive(false);
            _castTimeTabObject.SetActive(false);
        }
        else
        {

            _manaCostTabObject.SetActive((_scriptSkill._skillRanks[_skillRank]._manaCost > 0));
            _healthCostTabObject.SetActive((_scriptSkill._skillRanks[_skillRank]._healthCost > 0));
            _staminaCostTabObject.SetActive((_scriptSkill._skillRanks[_skillRank]._staminaCost > 0));
            // The item tab needs both an item and a quantity above 0; the item text below is still
            // filled when the quantity is 0, but it stays hidden.
            _itemCostTabObject.SetActive(_scriptSkill._skillRanks[_skillRank]._requiredItem && _scriptSkill._skillRanks[_skillRank]._requiredItemQuantity > 0);

            if (_scriptSkill._skillRanks[_skillRank]._requiredItem)
            {
                _itemCost.text = string.Format("x{0} {1}", _scriptSkill._skillRanks[_skillRank]._requiredItemQuantity, _scriptSkill._skillRanks[_skillRank]._requiredItem._itemName);
                _itemIcon.sprite = _scriptSkill._skillRanks[_skillRank]._requiredItem._itemIcon;
            }

            _castTimeTabObject.SetActive(true);
            _cooldownTabObject.SetActive(true);

            _manaCost.text = string.Format("{0} Mana", _scriptSkill._skillRanks[_skillRank]._manaCost);
            _healthCost.text = string.Format("{0} Health", _scriptSkill._skillRanks[_skillRank]._healthCost);
            _staminaCost.text = string.Format("{0} Stamina", _scriptSkill._skillRanks[_skillRank]._staminaCost);
            // Cast times up to 0.12 seconds are labeled as instant; for example 0.1 shows "Instant
            // Cast" and 1.5 shows "1.5 sec Cast".
            if(_scriptSkill._skillRanks[_skillRank]._castTime <= 0.12f)
            {
                _castTime.text = "Instant Cast";
            }
            else
            {
                _castTime.text = string.Format("{0} sec Cast", _scriptSkill._skillRanks[_skillRank]._castTime);
            }
            _coolDown.text = string.Format("{0} sec Cooldown", _scriptSkill._skillRanks[_skillRank]._coolDown);
        }

        if(!string.IsNullOrEmpty(_scriptSkill._skillDescription))
        {
            _toolTipDescription.gameObject.SetActive(true);
            _toolTipDescription.text +=_scriptSkill._skillDescription;
        }

        // Cleared here because each Apply_SkillDecriptorInfo call appends to this text.
        _skillConditionsListing.text = string.Empty;
        Apply_SkillDecriptorInfo(_skillRank);

        if (!_displayNextRankInfo)
            return;

        // Index _skillRank + 1 exists only when _skillRank + 2 is at most the rank count: at rank
        // 2 of 3 it shows index 2, and at rank 3 of 3 (4 <= 3) it shows nothing. Unlearned skills
        // are skipped because index 0 already serves as their next rank.
        if (_skillRank + 2 <= _scriptSkill._skillRanks.Length && _skillStruct._rank > 0)
        {
            Apply_SkillDecriptorInfo(_skillRank + 1);
        }
    }

    /// <summary>
    /// Appends one rank's block to the listing: a rank header, a level warning, the descriptor with
    /// its placeholders filled in, the conditions, and a potency line. _rank is a 0-based index
    /// into _skillRanks.
    /// </summary>
    private void Apply_SkillDecriptorInfo(int _rank)
    {
        PlayerStats _selfPlayerStats = Player._mainPlayer.GetComponent<PlayerStats>();

        int _skillPower = 0;

        switch(_scriptSkill._skillDamageType)
        {
            case DamageType.Physical:

                // Skill power is the base power times the rank percent, truncated, plus the
                // matching player stat times the global stat percent, truncated. For example, 100
                // × 1.5 = 150 plus 40 × 0.5 = 20 gives 170. Damage types without a case leave it
                // at 0.
                _skillPower = (int)(_scriptSkill._baseSkillPower * _scriptSkill._skillRanks[_rank]._skillPowerPercent) + (int)
                    (_selfPlayerStats._statStruct._attackPower * GameManager._current._statLogics._attackPowerPercent);

                break;
            case DamageType.Ranged:

                _skillPower = (int)(_scriptSkill._baseSkillPower * _scriptSkill._skillRanks[_rank]._skillPowerPercent) + (int)
                    (_selfPlayerStats._statStruct._rangePower * GameManager._current._statLogics._rangePowerPercent);

                break;
            case DamageType.Magical:

                _skillPower = (int)(_scriptSkill._baseSkillPower * _scriptSkill._skillRanks[_rank]._skillPowerPercent) + (int)
                    (_selfPlayerStats._statStruct._magicPower * GameManager._current._statLogics._magicPowerPercent);

                break;
        }

        int _displayingRank = _rank + 1;
        // A 0-based index equal to the 1-based learned rank is the rank after the current one, so
        // it is labeled [Next Rank] and separated from the earlier block by an extra blank line.
        // For an unlearned skill, index 0 is labeled this way.
        if(_rank == _skillStruct._rank)
        {
            if (_skillConditionsListing.text != string.Empty)
            {
                _skillConditionsListing.text += "\n";
            }

            _skillConditionsListing.text += "\n<color=white><i>[Next Rank]</i></color>";
        }
        else
        {
            _skillConditionsListing.text += string.Format("\n<color=white><i>[Rank {0}]</i></color>", _displayingRank);
        }

        // The level requirement is shown in red only while the player's level is below it.
        if (_selfPlayerStats._currentLevel < _scriptSkill._skillRanks[_rank]._levelRequirement)
        {
            _skillConditionsListing.text += string.Format("<color=red>\n(Requires Lv. {0})</color>", _scriptSkill._skillRanks[_rank]._levelRequirement);
        }

        //Apply descriptor sentence info for this rank.
        if (_scriptSkill._skillRanks[_rank]._rankDescriptor != string.Empty)
        {
            // Each stat placeholder becomes (int)(stat × the rank's mod ref) − 1, $SKP becomes the
            // skill power computed above, $COOLDWN becomes the rank cooldown, and $RECALLINPUT
            // becomes the current recall binding.
            string _currentDescriptor = _scriptSkill._skillRanks[_rank]._rankDescriptor;

            _currentDescriptor = _currentDescriptor.Replace("$SKP", string.Format(
                "<color=yellow>{0}</color>", _skillPower));

            _currentDescriptor = _currentDescriptor.Replace("$ATP", string.Format(
                "<color=yellow>{0}</color>", (int)(_selfPlayerStats._statStruct._attackPower * _scriptSkill._skillRanks[_rank]._attackPowerModRef) - 1));

            _currentDescriptor = _currentDescriptor.Replace("$MKP", string.Format(
                "<color=yellow>{0}</color>", (int)(_selfPlayerStats._statStruct._magicPower * _scriptSkill._skillRanks[_rank]._magicPowerModRef) - 1));

            _currentDescriptor = _currentDescriptor.Replace("$RAP", string.Format(
                "<color=yellow>{0}</color>", (int)(_selfPlayerStats._statStruct._rangePower * _scriptSkill._skillRanks[_rank]._rangePowerModRef) - 1));

            _currentDescriptor = _currentDescriptor.Replace("$COOLDWN", string.Format(
                "cooldown: <color=yellow>({0} sec)</color>", _scriptSkill._skillRanks[_rank]._coolDown));

            _currentDescriptor = _currentDescriptor.Replace("$RECALLINPUT", string.Format(
                "<color=yellow>[{0}]</color>", InputControlManager.current._recall));

            _skillConditionsListing.text += "\n";
            _skillConditionsListing.text += _currentDescriptor;
        }

        //Apply additional conditional display info.
        Apply_ConditionRankInfo(_rank);

        // Skills with no base power skip the potency line, but their descriptor and conditions
        // have already been appended.
        if (_scriptSkill._baseSkillPower <= 0)
            return;

        switch (_scriptSkill._skillDamageType)
        {
            case DamageType.Physical:

                _skillConditionsListing.text += string.Format("\n\n<color=yellow>[Skill Potency]: {0}</color> <color=cyan>(Attack Power)</color>", _skillPower);

                break;
            case DamageType.Ranged:

                _skillConditionsListing.text += string.Format("\n\n<color=yellow>[Skill Potency]: {0}</color> <color=cyan>(Range Power)</color>", _skillPower);

                break;
            case DamageType.Magical:

                _skillConditionsListing.text += string.Format("\n\n<color=yellow>[Skill Potency]: {0}</color> <color=cyan>(Magic Power)</color>", _skillPower);

                break;
        }
    }

    /// <summary>
    /// Lists each self-applied condition of the rank on its own line, with its description followed
    /// by its flags; a null array adds nothing.
    /// </summary>
    private void Apply_ConditionRankInfo(int _rank)
    {
        if (_scriptSkill._skillRanks[_rank]._selfConditionOutputs == null)
            return;

        for (int i = 0; i < _scriptSkill._skillRanks[_rank]._selfConditionOutputs.Length; i++)
        {
            _skillConditionsListing.text += "\n";

            ScriptableCondition _referenceCondition = _scriptSkill._skillRanks[_rank]._selfConditionOutputs[i];
            _skillConditionsListing.text += _referenceCondition._conditionDescription;

            if (_referenceCondition._cancelOnHit)
            {
                _skillConditionsListing.text += " <color=yellow>Cancels if hit.</color>";
            }

            // Permanent takes precedence over duration, and a non-permanent condition with
            // duration 0 shows no duration text.
            if(_referenceCondition._isPermanent)
            {
                _skillConditionsListing.text += " Permanent.";
            }
            else if (_referenceCondition._duration > 0)
            {
                _skillConditionsListing.text += string.Format(" Lasts for {0} sec.", _referenceCondition._duration);
            }

            if (_referenceCondition._isStackable)
            {
                _skillConditionsListing.text += " <color=yellow>Stackable.</color>";
            }

            if (_referenceCondition._isRefreshable)
            {
                _skillConditionsListing.text += " <color=yellow>Refreshes when re-applied.</color>";
            }
        }
    }
}
