// Stand-in for Steamworks.NET's SteamUser, SteamFriends and SteamUserStats: the signed-in user (from env
// ATLYSS_STEAM_ID / ATLYSS_STEAM_NAME) and stats/achievements kept in memory. No ownership or licence queries.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUser
    {
        /// <summary>
        /// Unlike Steam, the id comes from this environment variable, falling back to a fixed id
        /// when it is unset or not a number.
        /// </summary>
        public static CSteamID GetSteamID() =>
            new CSteamID(ulong.TryParse(Environment.GetEnvironmentVariable("ATLYSS_STEAM_ID"), out ulong id) ? id : 76561190000000001UL);
    }

    public static class SteamFriends
    {
    }

    public static class SteamUserStats
    {
        static readonly Dictionary<string, int> s_stats = new();
        static readonly HashSet<string> s_achievements = new();

        public static SteamAPICall_t RequestUserStats(CSteamID steamIDUser) => default;
        /// <summary>
        /// An unknown stat name reads as 0 and still returns true here. Steam returns false for a
        /// name the game does not define.
        /// </summary>
        public static bool GetStat(string pchName, out int pData) { s_stats.TryGetValue(pchName, out pData); return true; }
        public static bool SetStat(string pchName, int nData) { s_stats[pchName] = nData; return true; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = s_achievements.Contains(pchName); return true; }
        public static bool SetAchievement(string pchName) { s_achievements.Add(pchName); return true; }
        public static bool StoreStats() => true;

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            s_stats.Clear();
            if (bAchievementsToo) s_achievements.Clear();
            return true;
        }
    }
}
