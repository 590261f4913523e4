/*
 * Registers Steam matchmaking callbacks for hosting, joining and listing lobbies, and exchanges
 * data with LobbyListManager through both classes' _current handles. When OnLobbyCreated reports
 * success, it starts the Mirror host and publishes the metadata keys the browser reads back.
 * Joining goes through JoinLobby's delay coroutine or a Steam join request, and OnLobbyEntered
 * then uses the lobby's host-address value as the network address and starts a client. For
 * listing, OnGetLobbyList records each ID and requests its data, and every data update is
 * forwarded to LobbyListManager together with the recorded IDs.
 */
using Steamworks;
using Mirror;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SteamLobby : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to run Awake assigns this.
    /// </summary>
    public static SteamLobby _current;

    /// <summary>
    /// IDs from the latest list result. They are cleared on each new request and passed along with
    /// every data update.
    /// </summary>
    public List<CSteamID> _lobbyIds = new List<CSteamID>();
    protected Callback<LobbyCreated_t> _lobbyCreated;
    protected Callback<GameLobbyJoinRequested_t> _gameLobbyJoinRequested;
    protected Callback<LobbyEnter_t> _lobbyEntered;
    protected Callback<LobbyKicked_t> _lobbyKicked;
    protected Callback<LobbyMatchList_t> _LobbyList;
    protected Callback<LobbyDataUpdate_t> _LobbyDataUpdated;

    public ulong _currentLobbyID;
    /// <summary>
    /// Lobby data key under which the host publishes its own SteamID string.
    /// </summary>
    private const string _hostAddressKey = "HostAddress";

    void Awake()
    {
        if(_current == null) _current = this;
    }

    void Start() => Init_LobbyCallbacks();

    /// <summary>
    /// Start runs only once, so if Steam is not ready at that point, no callbacks are ever
    /// registered.
    /// </summary>
    private void Init_LobbyCallbacks()
    {
        // No callbacks without an initialized Steam instance.
        if(!SteamManager.Initialized) return;

        _lobbyCreated = Callback<LobbyCreated_t>.Create(OnLobbyCreated);
        _gameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(OnJoinRequest);
        _lobbyEntered = Callback<LobbyEnter_t>.Create(OnLobbyEntered);
        _lobbyKicked = Callback<LobbyKicked_t>.Create(OnLobbyKicked);
        _LobbyList = Callback<LobbyMatchList_t>.Create(OnGetLobbyList);
        _LobbyDataUpdated = Callback<LobbyDataUpdate_t>.Create(OnGetLobbyData);
    }

    public void HostLobby(ELobbyType lobbyType)
    {
        // Uses the network manager's maxConnections as the member limit, and OnLobbyCreated sets
        // the same limit again.
        SteamMatchmaking.CreateLobby(lobbyType, AtlyssNetworkManager._current.maxConnections);
    }

    private void OnLobbyCreated(LobbyCreated_t _callback)
    {
        // return steam fails on callback.
        if(_callback.m_eResult != EResult.k_EResultOK) 
        {
            // On failure, it reports the result and returns without starting the host or writing
            // any lobby data.
            HostConsole._current.Init_NetworkStatusMessage($"Lobby creation failed - {_callback.m_eResult}");
            return;
        }

        AtlyssNetworkManager._current.StartHost();
        string _password = LobbyListManager._current._lobbyPasswordInput.text;
        // A password made only of whitespace counts as no password.
        if(string.IsNullOrWhiteSpace(_password)) _password = string.Empty;
        if(string.IsNullOrEmpty(_password)) _password = string.Empty;

        // Def callback 
        SteamMatchmaking.SetLobbyMemberLimit(new CSteamID(_callback.m_ulSteamIDLobby), AtlyssNetworkManager._current.maxConnections);
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), _hostAddressKey, SteamUser.GetSteamID().ToString());
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "name", AtlyssNetworkManager._current._serverName);
        // Only a "1" flag is published, never the password itself.
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "password", _password == string.Empty ? string.Empty : "1");
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "AtlyssGame", "1");
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "ver", Application.version ?? "");
        // The focus dropdown index is stored as text; the browser parses it back into
        // AtlyssSteamLobbyTag.
        SteamMatchmaking.SetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), "lobbyType", $"{LobbyListManager._current._lobbyFocusDropdown.value}");
    }

    #region Server Lobby Window Enums
    public void JoinLobby(CSteamID _lobbyID)
    {
        // The window closes at once, while the actual Steam join waits for the coroutine's delay.
        StartCoroutine(Connect_ToLobby(_lobbyID));
        LobbyListManager._current.lobbyListWindow_element.isEnabled = false;
    }
    private void OnJoinRequest(GameLobbyJoinRequested_t _callback)
    {
        // Invites accepted through Steam join straight away, without the delay or the status
        // prompt.
        SteamMatchmaking.JoinLobby(_callback.m_steamIDLobby);
    }
    IEnumerator Connect_ToLobby(CSteamID _lobbyID)
    {
        string[] connectingPrompts = new string[] {$"Connecting...", $"Attempting to commune...", $"Waiting for a signal...", $"Preaching... or was it pre-caching?"}; 
        HostConsole._current.Init_NetworkStatusMessage($"{connectingPrompts[UnityEngine.Random.Range(0, connectingPrompts.Length)]} (CTRL + F12 Cancels)");
        yield return new WaitForSeconds(.65f); // Small bit of a delay with a text display visual.
        SteamMatchmaking.JoinLobby(_lobbyID);
    }
    private void OnLobbyEntered(LobbyEnter_t _callback)
    {
        string _hostAdress = SteamMatchmaking.GetLobbyData(new CSteamID(_callback.m_ulSteamIDLobby), _hostAddressKey);
        _currentLobbyID = _callback.m_ulSteamIDLobby;
        // Steam also reports entry to the lobby's creator. The host records the ID here, then
        // returns because its server is already running.
        if(NetworkServer.active) return;

        HostConsole._current.Init_NetworkStatusMessage($"Connection Successful! (CTRL + F12 Cancels)");
        AtlyssNetworkManager._current.networkAddress = _hostAdress;
        AtlyssNetworkManager._current.StartClient();

        MainMenuManager._current._characterSelectManager.Send_CharacterFile(); // Send client's SelectedHero data.
        LobbyListManager._current.lobbyListWindow_element.isEnabled = false;
        LobbyListManager._current._lobbyPasswordInput.text = string.Empty;
    }
    private void OnLobbyKicked(LobbyKicked_t _callback)
    {
        HostConsole._current.Init_NetworkStatusMessage("Disconnected.");
    }
    #endregion

    #region Lobby List Enums
    public void GetLobbiesList()
    {
        if(_lobbyIds.Count > 0) _lobbyIds.Clear();
        // Limits results to 60. Like the distance filter, this applies to the RequestLobbyList
        // call that follows.
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(60);
        SteamMatchmaking.RequestLobbyList();
    }
    /// <summary>
    /// Every data update, for any lobby, goes to the browser along with the full current ID list.
    /// </summary>
    private void OnGetLobbyData(LobbyDataUpdate_t _result) => LobbyListManager._current.Init_SteamLobbyIteration(_lobbyIds, _result);
    private void OnGetLobbyList(LobbyMatchList_t _result)
    {
        if(LobbyListManager._current._lobbyListEntries.Count > 0) LobbyListManager._current.Clear_Lobbylist();
        // Because GetLobbiesList cleared the ID list, it ends up holding only this result's IDs.
        // Each data request later arrives asynchronously through OnGetLobbyData.
        for (int _intIndex = 0; _intIndex < _result.m_nLobbiesMatching; _intIndex++)
        {   
            CSteamID _lobbyID = SteamMatchmaking.GetLobbyByIndex(_intIndex);
            _lobbyIds.Add(_lobbyID);
            SteamMatchmaking.RequestLobbyData(_lobbyID);
        }
    }
    #endregion
}
