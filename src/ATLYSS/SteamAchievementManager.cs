/*
 * Wraps Steam user stats and achievements: Start registers the singleton and requests stats after
 * a 0.85 s delay, and every public call does nothing unless Steam is initialized and disableThis
 * is false.
 */
using Steamworks;
using UnityEngine;

public class SteamAchievementManager : MonoBehaviour
{
    public static SteamAchievementManager current;

    public bool disableThis = false;
    
    void Start()
    {
       current = this;
       Invoke("Init_DownloadStats", .85f);
    }

    void Update()
    {
           // In debug builds only, pressing F5 wipes all stats and achievements.
           if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F5)) ResetAllStats();
    }

    public void Init_DownloadStats()
    {
        if(!SteamManager.Initialized) return;
        if(disableThis) return;
        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
    }

    public void AddStatValue(string statTag)
    {
        if(!SteamManager.Initialized) return;
        if(disableThis) return;

        SteamUserStats.RequestUserStats(SteamUser.GetSteamID());
        SteamUserStats.GetStat(statTag, out int _val);
        // Each call adds exactly one to the integer stat and stores it immediately.
        _val += 1;
        print($"{statTag}, {_val}");
        SteamUserStats.SetStat(statTag, _val);
        SteamUserStats.StoreStats();
    }

    public void Init_EarnAchievement(string achievementTag)
    {
        if(!SteamManager.Initialized) return;
        if(disableThis) return;

        SteamUserStats.GetAchievement(achievementTag, out bool _isAchieved);
        // Achievements already earned are skipped, so no store call is made for them.
        if(_isAchieved) return; // if earned return.
        print(achievementTag);
        SteamUserStats.SetAchievement(achievementTag);
        SteamUserStats.StoreStats();
    }

    public void ResetAllStats()
    {
        if(!SteamManager.Initialized) return;
        if(disableThis) return;

        // Passing true clears achievements as well as stats.
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.StoreStats();
    }
}
