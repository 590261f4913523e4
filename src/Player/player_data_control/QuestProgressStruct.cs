/*
 * Serializable progress record: a quest tag, three integer progress arrays and a completion flag.
 */
using UnityEngine;

[System.Serializable]
public class QuestProgressStruct
{
    public string _questTag;
    public int[] _itemProgressValues;
    public int[] _creepKillProgressValues;
    public int[] _triggerProgressValues;
    public bool _questComplete;
}
