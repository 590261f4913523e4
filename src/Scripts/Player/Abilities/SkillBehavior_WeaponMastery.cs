using UnityEngine;

// Passive skill object: while it exists, PlayerCombat uses combat params [_setParamIndex] of _setWeaponType.
public class SkillBehavior_WeaponMastery : SkillObjectBehavior
{
    [Header("Weapon Mastery Skill")]
    public ScriptableWeaponType _setWeaponType = null;
    public int _setParamIndex = 0;
}
