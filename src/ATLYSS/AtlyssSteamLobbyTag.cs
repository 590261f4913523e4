/// <summary>
/// Steam lobby tag with one value, PVE_LOBBY, which is zero.
/// </summary>
public enum AtlyssSteamLobbyTag
{
    PVE_LOBBY
}
