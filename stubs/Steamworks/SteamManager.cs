// Stand-in for the SteamManager script that ships with Steamworks.NET: starts the client in Awake,
// runs its callbacks every Update, shuts it down when destroyed. One per game (DontDestroyOnLoad).
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;
    private bool m_bInitialized;

    public static bool Initialized => s_instance != null && s_instance.m_bInitialized;

    private void Awake()
    {
        if (s_instance != null)
        {
            Destroy(this);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);
        m_bInitialized = SteamAPI.Init();
    }

    private void Update()
    {
        if (m_bInitialized) SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        if (!ReferenceEquals(s_instance, this)) return;
        s_instance = null;
        if (m_bInitialized) SteamAPI.Shutdown();
        m_bInitialized = false;
    }
}
