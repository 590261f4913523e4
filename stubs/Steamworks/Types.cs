// Stand-in for Steamworks.NET: the ids, handles, enums and callback structs the game uses.
namespace Steamworks
{
    public struct CSteamID : System.IEquatable<CSteamID>
    {
        public ulong m_SteamID;
        public CSteamID(ulong ulSteamID) { m_SteamID = ulSteamID; }
        public static explicit operator CSteamID(ulong value) => new CSteamID(value);
        public static explicit operator ulong(CSteamID that) => that.m_SteamID;
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => x.m_SteamID != y.m_SteamID;
        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID id && Equals(id);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;
        public SteamAPICall_t(ulong value) { m_SteamAPICall = value; }
    }

    /// <summary>
    /// Only two codes here, with Steam's values; Steam's EResult has many more.
    /// </summary>
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2 }
    public enum ELobbyType { k_ELobbyTypePrivate = 0, k_ELobbyTypeFriendsOnly = 1, k_ELobbyTypePublic = 2, k_ELobbyTypeInvisible = 3, k_ELobbyTypePrivateUnique = 4 }
    public enum ELobbyDistanceFilter { k_ELobbyDistanceFilterClose = 0, k_ELobbyDistanceFilterDefault = 1, k_ELobbyDistanceFilterFar = 2, k_ELobbyDistanceFilterWorldwide = 3 }

    public struct LobbyCreated_t { public EResult m_eResult; public ulong m_ulSteamIDLobby; }
    /// <summary>
    /// Steam's LobbyEnter_t also carries chat permissions, a locked flag and an enter response
    /// code, which this struct lacks.
    /// </summary>
    public struct LobbyEnter_t { public ulong m_ulSteamIDLobby; }
    public struct LobbyMatchList_t { public uint m_nLobbiesMatching; }
    public struct LobbyDataUpdate_t { public ulong m_ulSteamIDLobby; public ulong m_ulSteamIDMember; public byte m_bSuccess; }
    public struct LobbyKicked_t { public ulong m_ulSteamIDLobby; }
    public struct GameLobbyJoinRequested_t { public CSteamID m_steamIDLobby; }
}
