/*
 * One prefab entry in a rank's output lists, which ScriptableSkill spawns.
 */
using UnityEngine;

[System.Serializable]
public class SkillObjectSlot
{
    public GameObject _skillObject = null;
}
