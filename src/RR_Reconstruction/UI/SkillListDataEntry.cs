/*
 * Shows one skill in the skill list and handles its clicks. Each frame, Update reads the main
 * player's PlayerCasting and PlayerStats and copies the indexed SkillStruct, or a rank-1
 * placeholder for empty entries. It marks bonus skills by name and sets the icon, rank text,
 * overlay and rank-up button state. A rank-up sends a server command and then blocks further
 * presses for a latency-based delay. Left click starts dragging the skill in the tab menu's skills
 * cell, and right click opens its prompt window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SkillListDataEntry : ListDataEntry
{
    [Header("Skill List Data Entry")]
    public ScriptableSkill _scriptSkill = null;
    public bool _emptySkillStruct = false;
    public bool _isBonusSkillStruct = false;

    [Space]
    [SerializeField] private Image _bonusSkillBackdrop = null;

    [SerializeField] private Image _skillIcon = null;
    [SerializeField] private Image _skillIconOverlay = null;
    [SerializeField] private Sprite _skillOverlaySprite = null;
    [SerializeField] private Sprite _passiveOverlaySprite = null;

    [Space]
    [SerializeField] private Text _skillNameText = null;
    [SerializeField] private Text _skillRankText = null;

    [SerializeField] private Button _skillRankUpButton = null;
    /// <summary>
    /// Holds the seconds the rank-up button stays disabled after a request; Handle_SkillData counts
    /// it down and clamps it at zero.
    /// </summary>
    private float _skillRankUpButtonBuffer = 0f;

    [Header("Tooltip Config")]
    [SerializeField] private Vector3 _skillToolTipAnchor = new Vector3(0f,0f,0f);

    private PlayerStats _pStats;
    private PlayerCasting _pCasting;

    public SkillTier _skillTier;
    public int _skillStructIndex;
    public SkillStruct _skillStruct;

    void Update() => Handle_SkillData();

    private void Handle_SkillData()
    {
        // Nothing runs until the main player exists and is not buffering, and the component
        // lookups below rely on that.
        if (!Player._mainPlayer) { return; }
        if (Player._mainPlayer._bufferingStatus) { return; }

        if (!this._scriptSkill) { return; }

        if (this._bonusSkillBackdrop) { this._bonusSkillBackdrop.gameObject.SetActive(this._isBonusSkillStruct); }
        if (!this._pStats) { this._pStats = Player._mainPlayer.GetComponent<PlayerStats>(); }
        if (!this._pCasting) { this._pCasting = Player._mainPlayer.GetComponent<PlayerCasting>(); }

        if (_skillRankUpButtonBuffer > 0f) { _skillRankUpButtonBuffer -= Time.deltaTime; }
        if (_skillRankUpButtonBuffer < 0f) { _skillRankUpButtonBuffer = 0f; }

        // A tag equal to the skill name marks this entry as a bonus skill; the loop only sets the
        // flag and never clears it.
        foreach(string tag in this._pCasting._bonusSkillTags)
        {
            if (string.IsNullOrEmpty(tag))  { continue; }

            if (tag == this._scriptSkill._skillName)
            {
                this._isBonusSkillStruct = true;
                break;
            }
        }

        // Empty entries use a fresh struct with rank 1, so _dataID takes whatever default
        // _skillLibraryIndex has.
        if(!this._emptySkillStruct)  { this._skillStruct = this._pCasting._playerSkillStructs[this._skillStructIndex]; }
        else { this._skillStruct = new SkillStruct { _rank = 1 }; }

        // Init_UpgradeSkillRank sends _dataID to the server command.
        this._dataID = this._skillStruct._skillLibraryIndex;

        if (this._skillIcon)  { this._skillIcon.sprite = this._scriptSkill._skillIcon; }

        this._skillNameText.text = this._scriptSkill._skillName;
        // The button below also needs a zero buffer, a spare skill point, a rank under the rank
        // count, and the next rank's level requirement met. _skillRanks[_rank] is read as the next
        // rank, so at rank 2 of 5 it checks index 2.
        if (this._skillRankText) { this._skillRankText.text = $"[Rank {this._skillStruct._rank} / {this._scriptSkill._skillRanks.Length}]"; }

        // skill rank up button
        if (this._skillRankUpButton) { this._skillRankUpButton.interactable = this._skillRankUpButtonBuffer <= 0f && this._pStats._currentSkillPoints > 0 && this._skillStruct._rank < this._scriptSkill._skillRanks.Length && this._scriptSkill._skillRanks[_skillStruct._rank]._levelRequirement <= this._pStats._currentLevel; }

        // skill overlays
        if (this._scriptSkill._skillControlType == SkillControlType.Passive)
        {
            this._skillIconOverlay.sprite = this._passiveOverlaySprite;
        }
        else
        {
            this._skillIconOverlay.sprite = this._skillOverlaySprite;
        }

        // Outside safe zones, active skills are grayed out. Passive skills, and any skill in a
        // safe zone, turn gray only when unlearned (rank 0 or below).
        if(Player._mainPlayer._playerZoneType != ZoneType.Safe && this._scriptSkill._skillControlType != SkillControlType.Passive && this._skillIcon)
        {
            this._skillIcon.color = Color.gray;
        }
        else if (this._skillIcon)
        {
            if (this._skillStruct._rank <= 0)
            {
                this._skillIcon.color = Color.gray;
            }
            else
            {
                this._skillIcon.color = Color.white;
            }
        }
    }

    /// <summary>
    /// Checks points, the buffer and the next rank's level requirement, then closes the skill
    /// prompt and sends Cmd_UpgradeSkillRank with _dataID before starting the press buffer.
    /// </summary>
    public void Init_UpgradeSkillRank()
    {
		// checks
		if (this._pStats._currentSkillPoints <= 0) { return; }
		if(this._skillRankUpButtonBuffer > 0f)  { return; }
        if(this._scriptSkill._skillRanks[this._skillStruct._rank]._levelRequirement > this._pStats._currentLevel) { return; }

		TabMenu._current._skillsCell.Cancel_SkillPromptWindow();

		// Send a cmd to rank up the skill
		this._pCasting.Cmd_UpgradeSkillRank(this._dataID);

        // Setting this based off the games latency
        if(AtlyssNetworkManager._current._soloMode) { _skillRankUpButtonBuffer = 0.1f; }
        else
        {
            // Solo mode ignores latency. Otherwise later checks overwrite earlier ones: 150 ms
            // gives 0.2 s and 250 ms gives 0.3 s.
            if (Player._mainPlayer._latency <= 80) { _skillRankUpButtonBuffer = 0.1f; }
            if (Player._mainPlayer._latency > 120) { _skillRankUpButtonBuffer = 0.2f; }
            if (Player._mainPlayer._latency > 200) { _skillRankUpButtonBuffer = 0.3f; }
        }

	}

	public void Init_SkillToolTipInfo()
    {
        if (!Player._mainPlayer) { return; }
        if (Player._mainPlayer._bufferingStatus) { return; }
        // No tooltip is shown while the skill prompt window is open.
        if (TabMenu._current._skillsCell._itemPromptWindowElement.isEnabled == true) { return; }

        PlayerCasting pCast = Player._mainPlayer.GetComponent<PlayerCasting>();
        SkillStruct dummyStruct = new SkillStruct();

        // Rebuilds the struct the same way Handle_SkillData does. The tooltip is hidden when the
        // library slot at its index is null.
        if (!this._emptySkillStruct) dummyStruct = pCast._playerSkillStructs[this._skillStructIndex];
        else { dummyStruct = new SkillStruct { _rank = 1 }; }

        if (pCast._skillLibrary[dummyStruct._skillLibraryIndex] == null) { ToolTipManager._current._skillToolTip.Disable_ToolTip(); }
        else
        {
            ToolTipManager._current.Apply_SkillDataToolTip(this._scriptSkill, dummyStruct);
            ToolTipManager._current._skillToolTip.Set_TooltipAnchorPos(_skillToolTipAnchor);
            ToolTipManager._current._skillToolTip._displayNextRankInfo = true;
            ToolTipManager._current._skillToolTip.Enable_ToolTip();
        }
    }

    public void Disable_SkillToolTip() => ToolTipManager._current._skillToolTip.Disable_ToolTip();

    public void OnClick_SkillIcon()
    {
        // Only learned, non-passive skills in a safe zone can be dragged; each failed check shows
        // an error prompt and stops.
        if (Input.GetMouseButton(0))
        {
            if (this._skillStruct._rank <= 0) // check if has learned skill
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Unlearned Skill");
                return;
            }

            if(this._scriptSkill._skillControlType == SkillControlType.Passive) // check if passive
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Passive Skill");
                return;
            }

			if (Player._mainPlayer._playerZoneType != ZoneType.Safe)
			{
				ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune Here");
				return;
			}

			TabMenu._current._skillsCell.Set_DragIconInfo(this._scriptSkill);

            // The drag receives both the skill asset and this entry's SkillStruct.
            TabMenu._current._skillsCell._skillStructDrag = this._skillStruct;

            TabMenu._current._skillsCell.Cancel_SkillPromptWindow();
		}

        if (Input.GetMouseButton(1))
        {
            // Right click opens the prompt for learned skills, and also for bonus skills even at
            // rank 0.
            if (!this._isBonusSkillStruct && this._skillStruct._rank <= 0) { return; }

            TabMenu._current._skillsCell.Init_SkillPromptWindow(this);
            this.Disable_SkillToolTip();
        }
    }

}
