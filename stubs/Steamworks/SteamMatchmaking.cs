// Stand-in for Steamworks.NET's SteamMatchmaking: lobbies kept in memory (data, member limit, members);
// every request is answered by its callback on the next SteamAPI.RunCallbacks.
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    /// <summary>
    /// Unlike Steam, where only the lobby owner may set lobby data or the member limit and members
    /// get LobbyDataUpdate_t on a change, here any member may set data and no member limit change
    /// is checked; no update callback is posted.
    /// </summary>
    public static class SteamMatchmaking
    {
        class Lobby
        {
            public ELobbyType type;
            public int memberLimit;
            public readonly List<ulong> members = new();
            public readonly Dictionary<string, string> data = new();
        }

        static readonly Dictionary<ulong, Lobby> s_lobbies = new();
        static ulong s_nextLobby = 0x0186000000000001UL;
        static ulong s_nextCall = 1;
        static int s_resultCountFilter = -1;
        static List<ulong> s_matches = new();

        static ulong User => SteamUser.GetSteamID().m_SteamID;
        static SteamAPICall_t NextCall() => new SteamAPICall_t(s_nextCall++);

        internal static void Clear()
        {
            s_lobbies.Clear();
            s_matches = new List<ulong>();
            s_resultCountFilter = -1;
        }

        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers)
        {
            ulong id = s_nextLobby++;
            var lobby = new Lobby { type = eLobbyType, memberLimit = cMaxMembers };
            lobby.members.Add(User);
            s_lobbies[id] = lobby;
            SteamAPI.Post(new LobbyCreated_t { m_eResult = EResult.k_EResultOK, m_ulSteamIDLobby = id });
            SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = id });
            return NextCall();
        }

        // Extra (not Steam API): a lobby that another Steam user hosts, as matchmaking holds it (its owner is its one member).
        public static CSteamID AddOtherUsersLobby(CSteamID owner, ELobbyType eLobbyType, int cMaxMembers, params (string key, string value)[] data)
        {
            ulong id = s_nextLobby++;
            var lobby = new Lobby { type = eLobbyType, memberLimit = cMaxMembers };
            lobby.members.Add(owner.m_SteamID);
            foreach (var (key, value) in data) lobby.data[key] = value ?? string.Empty;
            s_lobbies[id] = lobby;
            return new CSteamID(id);
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
        {
            if (!s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby) || !lobby.members.Contains(User)) return false;
            lobby.data[pchKey] = pchValue ?? string.Empty;
            return true;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) =>
            s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby) && lobby.data.TryGetValue(pchKey, out string value) ? value : string.Empty;

        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers)
        {
            if (!s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby)) return false;
            lobby.memberLimit = cMaxMembers;
            return true;
        }

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby) =>
            s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby) ? lobby.memberLimit : 0;

        public static int GetNumLobbyMembers(CSteamID steamIDLobby) =>
            s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby) ? lobby.members.Count : 0;

        public static void AddRequestLobbyListResultCountFilter(int cMaxResults) => s_resultCountFilter = cMaxResults;

        // One region only: the distance filter changes nothing.
        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) { }

        /// <summary>
        /// Every stored lobby is listed, whatever its type, whether it is full and whether the user
        /// is already in it. In Steam the list holds public lobbies only.
        /// </summary>
        public static SteamAPICall_t RequestLobbyList()
        {
            var found = s_lobbies.Keys.ToList();
            if (s_resultCountFilter >= 0 && found.Count > s_resultCountFilter) found.RemoveRange(s_resultCountFilter, found.Count - s_resultCountFilter);
            s_resultCountFilter = -1; // filters last for one request, as in Steam
            SteamAPI.Post(new LobbyMatchList_t { m_nLobbiesMatching = (uint)found.Count }, () => s_matches = found);
            return NextCall();
        }

        public static CSteamID GetLobbyByIndex(int iLobby) =>
            iLobby >= 0 && iLobby < s_matches.Count ? new CSteamID(s_matches[iLobby]) : new CSteamID(0);

        public static bool RequestLobbyData(CSteamID steamIDLobby)
        {
            if (!s_lobbies.ContainsKey(steamIDLobby.m_SteamID)) return false;
            SteamAPI.Post(new LobbyDataUpdate_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID, m_ulSteamIDMember = steamIDLobby.m_SteamID, m_bSuccess = 1 });
            return true;
        }

        // A lobby that is gone or full is not entered (no callback).
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby)
        {
            // In Steam a refused join still yields LobbyEnter_t, carrying a failure response. Here
            // a refused join yields nothing.
            if (s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby))
            {
                bool member = lobby.members.Contains(User);
                if (member || lobby.members.Count < lobby.memberLimit)
                {
                    if (!member) lobby.members.Add(User);
                    SteamAPI.Post(new LobbyEnter_t { m_ulSteamIDLobby = steamIDLobby.m_SteamID });
                }
            }
            return NextCall();
        }

        // The last member leaving ends the lobby.
        public static void LeaveLobby(CSteamID steamIDLobby)
        {
            if (!s_lobbies.TryGetValue(steamIDLobby.m_SteamID, out var lobby)) return;
            lobby.members.Remove(User);
            if (lobby.members.Count == 0) s_lobbies.Remove(steamIDLobby.m_SteamID);
        }
    }
}
