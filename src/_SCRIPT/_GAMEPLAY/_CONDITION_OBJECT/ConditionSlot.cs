/*
 * Pairs a condition asset with a chance from 0 to 1, default 1.
 */
using UnityEngine;

[System.Serializable]
public class ConditionSlot
{
    public ScriptableCondition _scriptableCondition;
    [Range(0f,1f)]
    public float _chance = 1f;
}
