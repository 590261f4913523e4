/*
 * Mirror message with one player's profile: nickname, version and password strings, appearance,
 * stats and skills profiles, currency, alt-weapon flag and vanity equipment.
 */
using Mirror;

public struct PlayerProfileDataMessage : NetworkMessage
{
    public string _nickName;
    public string _version;
    public string _password;
    public PlayerAppearance_Profile _appearanceProfile;
    public PlayerStats_Profile _statsProfile;
    public PlayerCasting_SkillsProfile _skillsProfile;
    public int _currency;
    public bool _isAltWeaponEquipped;
    public EquipSyncStruct _vanityStruct;
}
