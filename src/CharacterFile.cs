/*
 * Serializable save record for one character, which the profile manager fills from the live player
 * and writes per slot with BinaryFormatter; _isEmptySlot marks slots without a file, and quick
 * item slots default to five names.
 */
using System;

[Serializable]
public class PlayerCasting_SkillsProfile
{
	public SkillStruct[] _setSkillsProfile;

	public string[] _bonusSkillProfile;
}
[Serializable]
public class CharacterFile
{
	public string _nickName;

	public string _version;

	public int _currency;

	public PlayerAppearance_Profile _appearanceProfile;

	public PlayerStats_Profile _statsProfile;

	public PlayerCasting_SkillsProfile _skillsProfile;

	public QuestProgressProfile _questProgressProfile;

	public ItemData[] _inventoryProfile;

	public EquipSyncStruct _vanityStruct;

	public bool _isAltWeaponEquipped;

	public bool _isEmptySlot;

	public string[] _quickItemSlotProfile = new string[5];

	public string[] _dialogIntroProfile = new string[0];

	public string[] _waypointAttunementProfile = new string[0];
}
