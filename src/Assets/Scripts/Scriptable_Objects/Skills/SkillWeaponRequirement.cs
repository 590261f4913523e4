/// <summary>
/// One weapon type entry in a skill's list of cast requirements.
/// </summary>
[System.Serializable]
public class SkillWeaponRequirement
{
    public ScriptableWeaponType _wepType = null;
}
