/*
 * Cast flags that ScriptableSkill holds once for all of its ranks, not per rank.
 */
using UnityEngine;

[System.Serializable]
public class SkillRankParams
{
    [Tooltip("Can only be cast when none of the skill's self conditions is active on the caster.")]
    public bool _castOnNoConditionOnly = false;
    [Tooltip("Hits and interrupt inputs do not stop the cast.")]
    public bool _isUninterruptable = false;
}
