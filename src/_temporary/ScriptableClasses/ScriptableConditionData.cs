/*
 * Serializable record pairing a ScriptableCondition with its current duration and repeat-rate
 * values, effect object, sender's network identity and stat values.
 */
using System;
using UnityEngine;
using Mirror;

[Serializable]
public class ConditionData
{
	public ScriptableCondition _scriptableCondition;

	[Space]
	public float _currentDuration;
	public float _currentRepeatRate;
	public GameObject _conditionEffectObject;
	public NetworkIdentity _senderOfConditionID;
	public StatStruct _statStruct;
}
