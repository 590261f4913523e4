/*
 * Consumable that teaches one skill. The use check rejects a skill that is already known (base or
 * bonus) and a full bonus list. Using it adds the skill name to the bonus tags on the owning
 * client, saves the profile, posts a chat message and rebuilds the skill library.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SKILLSCROLL_", menuName = "ScriptableObjects/Item/Consumables/Skill Scroll", order = 0)]
public class ScriptableSkillScroll : ScriptableConsumable
{
    [Header("Skill Scroll Consumable")]
    public ScriptableSkill _scriptableSkill = null;

    public override bool CanUseConsumable(StatusEntity _statusEntity, bool _isButtonPrompt)
    {
        PlayerCasting _pCast = _statusEntity._isPlayer.GetComponent<PlayerCasting>();

        // Skills are matched by name only, against both the class skill structs and the bonus
        // tags.
        for (int i = 0; i < _pCast._playerSkillStructs.Count; ++i) if (_pCast._playerSkillStructs[i]._skillName == _scriptableSkill._skillName)
        {
            if (_isButtonPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Already Learned Skill");
            return false;
        }

        for (int i = 0; i < _pCast._bonusSkillTags.Count; ++i) if (_pCast._bonusSkillTags[i] == _scriptableSkill._skillName)
        {
            if (_isButtonPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Already Learned Skill");
            return false;
        }

        // The scan stops at the first empty tag. The book counts as full only when the last entry
        // is reached non-empty and there are at least 6 tags. For example, six filled tags hit i =
        // 5 with a count of 6 and fail, while five filled tags pass because the count is below 6.
        for (int i = 0; i < _pCast._bonusSkillTags.Count; ++i)
        {
            if (!string.IsNullOrEmpty(_pCast._bonusSkillTags[i]))
            {
                if (i >= _pCast._bonusSkillTags.Count - 1 && _pCast._bonusSkillTags.Count >= 6)
                {
                    if (_isButtonPrompt) ErrorPromptTextManager.current.Init_ErrorPrompt("Skillbook Full");
                    return false;
                }
            }

            else
            {
                break;
            }
        }

        return true;
    }

    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        Apply_SkillScroll(_statusEntity);
    }

    /// <summary>
    /// Runs only for the local player that has a Player component.
    /// </summary>
    private void Apply_SkillScroll(StatusEntity _statusEntity)
    {
        if (!_statusEntity.isLocalPlayer)
        {
            return;
        }

        if (!_statusEntity._isPlayer)
        {
            return;
        }

        PlayerCasting _pCast = _statusEntity._isPlayer.GetComponent<PlayerCasting>();
        PlayerVisual _pVis = _statusEntity._isPlayer.GetComponent<PlayerVisual>();
        PlayerStats _pStats = _statusEntity._isPlayer.GetComponent<PlayerStats>();
        ChatBehaviour _chatBehaviour = _statusEntity._isPlayer.GetComponent<ChatBehaviour>();

        // The tag is added before saving, so the saved profile includes the new skill. The library
        // is rebuilt afterwards from race, class and tier so the skill appears.
        _pCast._bonusSkillTags.Add(_scriptableSkill._skillName);
        ProfileDataManager._current.Save_ProfileData();

        _chatBehaviour.Init_GameLogicMessage("Learned Skill: " + _scriptableSkill._skillName);
        _pCast.Init_SkillLibrary(_pVis._playerRaceModel._scriptablePlayerRace, _pStats._class, _pStats._classTier);
    }
}
