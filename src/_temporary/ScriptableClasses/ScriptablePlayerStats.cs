/*
 * Serializable plain data holding a player's level, class, experience, unspent points and
 * attribute values.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerStats_Profile
{
	public int _currentLevel;
	public string _classID;
	public int _classTier;
	public int _currentExp;
	public int _skillPoints;
	public int _attributePoints;
	public AttributeStruct[] _attributes;
}
