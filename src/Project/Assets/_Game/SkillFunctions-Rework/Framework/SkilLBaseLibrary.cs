/*
 * PLAIN SERIALIZABLE RECORDS THAT TIE SKILLS TOGETHER BY INTEGER INDEX: A SKILL ENTRY WITH NAME,
 * RANK AND LOADOUT PLACEMENT, AND TWO SLOT TYPES PAIRING A SKILL ASSET WITH A TAG AND AN INDEX
 * NAMED FOR THAT ENTRY.
 */
using UnityEngine;

[System.Serializable]
public class SkillStruct {
    public string _skillName;

    public int _skillLibraryIndex;
    public int _rank;

    public int _loadoutIndex;
    public bool _isAppliedToLoadout;
}
[System.Serializable]
public class SkillLibrarySlot {
    public ScriptableSkill _scriptSkill;

    public string _skillTag = string.Empty;
    public int _skillStructIndex;
    public SkillTier _skillTier;
}
[System.Serializable]
public class SkillLoadOutSlot {
    public ScriptableSkill _scriptSkill;

    public string _loadoutTag = string.Empty;
    public int _skillStructIndex;
}
