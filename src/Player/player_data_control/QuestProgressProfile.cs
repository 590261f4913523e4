/*
 * Serializable container pairing per-quest progress records with an array of finished quest
 * strings.
 */
using UnityEngine;

[System.Serializable]
public class QuestProgressProfile
{
    public QuestProgressStruct[] _questProgressStructs;
    public string[] _finishedQuests;
}
