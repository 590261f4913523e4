/*
 * Drives the main-menu lobby browser, host window and password prompt. A refresh sets a distance
 * filter and asks SteamLobby for a lobby list, and SteamLobby then passes each lobby data update
 * back through Init_SteamLobbyIteration, which builds list entries and updates the result count
 * text. Update runs every frame: it hides the windows while a network client is active, and
 * otherwise copies the MenuElement enabled flags and _isPasswordInput onto the canvas groups.
 * SteamLobby reads this class's input fields through _current when hosting or joining, and the
 * password prompt joins the lobby held in _heldCSteamID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using Mirror;

public class LobbyListManager : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to run Awake assigns this; later instances leave it unchanged.
    /// </summary>
    public static LobbyListManager _current;

    [Header("Lobby List Entries")]
    [SerializeField] private GameObject _lobbyListContent = null;
    [SerializeField] private GameObject _lobbyListEntryPrefab = null;
    [SerializeField] private Button _refreshButton = null;
    [SerializeField] private AudioClip lobbiesFoundSFX = null;
    [SerializeField] private AudioClip noLobbiesSFX = null;

    [SerializeField] private CanvasGroup _lobbyListCanvasGroup = null;
    [SerializeField] private CanvasGroup _lobbyHostCanvasGroup = null;
    [SerializeField] private CanvasGroup _lobbyPasswordCanvasGroup = null;

    /// <summary>
    /// Entry objects spawned under _lobbyListContent. Their count drives the found-count text and
    /// the "No lobbies found." message.
    /// </summary>
    public List<GameObject> _lobbyListEntries = new();
    /// <summary>
    /// Lobby that Join_PasswordLobby joins once a password has been typed.
    /// </summary>
    public CSteamID _heldCSteamID;

    [Header("Lobby List Window UI")]
    public MenuElement lobbyListWindow_element = null;
    [SerializeField] private Text _lobbySearchText = null;
    [SerializeField] private Dropdown dropDown_lobbyListFilter = null;
    [SerializeField] private Button _cancelButton = null;

    [Header("Lobby Password Window")]
    public MenuElement passwordWindow_element = null;
    public InputField _joinLobbyPasswordInput = null;
    [Space(3)]
    [SerializeField] private Button _joinPasswordLobbyButton = null;
    [SerializeField] private Button _cancelPasswordLobbyButton = null;
    /// <summary>
    /// While this is true, Update keeps the password window enabled and interactive and forces the
    /// lobby list window off.
    /// </summary>
    public bool _isPasswordInput = false;

    [Header("Lobby Hosting Window UI")]
    [SerializeField] private Text _hostLobbyHeaderText = null;
    public MenuElement _lobbyHostWindow_element = null;
    public Button _hostLobbyButton = null;
    public Button _cancelHostButton;
    [Space(3)]
    public InputField _lobbyNameInput = null;
    public InputField _lobbyPasswordInput = null;
    public InputField _lobbyMotdInput = null;
    public Dropdown _lobbyTypeDropdown = null;
    public Dropdown _lobbyFocusDropdown = null;
    public Slider _lobbyMaxConnectionSlider = null;
    public Text _lobbyMaxConnectionCounter = null;
    void Awake()
    {
        if(_current == null) _current = this;

        _lobbySearchText.text = string.Empty;
        // GetListOfLobbies casts the dropdown value straight to ELobbyDistanceFilter, so the
        // option order must follow that enum's order.
        dropDown_lobbyListFilter.value = 3;

        // Def Buttons and Window UI action.
        _cancelButton.onClick.AddListener(Disable_LobbyListFinder);
        _refreshButton.onClick.AddListener(GetListOfLobbies);
        _cancelHostButton.onClick.AddListener(Disable_LobbyHostWindow);
        _hostLobbyButton.onClick.AddListener(Init_HostSteamLobby);
        _joinPasswordLobbyButton.onClick.AddListener(Join_PasswordLobby);
        _cancelPasswordLobbyButton.onClick.AddListener(Cancel_JoinPasswordLobby);
    }

    // Update is called once per frame
    void Update()
    {
        // Def Visuals for WindowsUI.
        { 
            // While a client is active, the list window's parent and the host window are hidden,
            // the list is cleared, and the rest of the UI sync is skipped.
            _lobbyListCanvasGroup.transform.parent.gameObject.SetActive(!NetworkClient.active);
            _lobbyHostCanvasGroup.gameObject.SetActive(!NetworkClient.active);

            if(NetworkClient.active)
            {
                Clear_Lobbylist();
                return;
            }

            // Hosting needs Steam, and the label colour follows the button's interactable state.
            _hostLobbyButton.interactable = SteamManager.Initialized;
            if(_hostLobbyButton.interactable) _hostLobbyButton.GetComponentInChildren<Text>().color = Color.white;
            else _hostLobbyButton.GetComponentInChildren<Text>().color = Color.grey;

            if(!SteamManager.Initialized)
            {
                _hostLobbyHeaderText.text = "Steam is not Initialized.";
            }else _hostLobbyHeaderText.text = "Host Lobby";

            _lobbyListCanvasGroup.interactable = lobbyListWindow_element.isEnabled;
            _lobbyListCanvasGroup.blocksRaycasts = lobbyListWindow_element.isEnabled;

            _lobbyHostCanvasGroup.interactable = _lobbyHostWindow_element.isEnabled;
            _lobbyHostCanvasGroup.blocksRaycasts = _lobbyHostWindow_element.isEnabled;
            // An empty password keeps the join button disabled; Join_PasswordLobby repeats the
            // same check.
            _joinPasswordLobbyButton.interactable = (_joinLobbyPasswordInput.text != string.Empty);

            passwordWindow_element.isEnabled = _isPasswordInput;
            _lobbyPasswordCanvasGroup.interactable = _isPasswordInput;
            _lobbyPasswordCanvasGroup.blocksRaycasts = _isPasswordInput;

            // Shows the raw slider value, so a whole-number slider at 8 displays "8".
            _lobbyMaxConnectionCounter.text = $"{_lobbyMaxConnectionSlider.value}";

            // This runs last, so each frame the open password prompt overrides any earlier
            // enabling of the list window.
            if(_isPasswordInput) lobbyListWindow_element.isEnabled = false;
        }
    }

    public void GetListOfLobbies()
    {
        // No code in this class turns the filter dropdown back on after this; RefreshButtonBuffer
        // restores only the refresh button.
        if(!SteamManager.Initialized)
        {
            _lobbySearchText.text = "Steam is not initialized.";
            _refreshButton.interactable = false;
            dropDown_lobbyListFilter.interactable = false;
            return;
        }
        // Old entries are removed before the new request; OnGetLobbyList clears again when results
        // arrive.
        if(_lobbyListEntries.Count > 0) Clear_Lobbylist();

        _lobbySearchText.text = "Searching...";

        // Steam applies added filters to the next RequestLobbyList call, so the filter must be set
        // before GetLobbiesList issues that request.
        SteamMatchmaking.AddRequestLobbyListDistanceFilter((ELobbyDistanceFilter)dropDown_lobbyListFilter.value);
        SteamLobby._current.GetLobbiesList();

        // This stops every coroutine on this component, so a buffer already running restarts its
        // 3.5 s lockout from this click.
        StopAllCoroutines();
        StartCoroutine(RefreshButtonBuffer());
    }

    /// <summary>
    /// Locks the refresh button for 3.5 seconds. If no entries exist when the time is up, it
    /// reports that no lobbies were found, although later data updates still rewrite the text.
    /// </summary>
    IEnumerator RefreshButtonBuffer()
    {
        _refreshButton.interactable = false;
        _refreshButton.GetComponentInChildren<Text>().color = Color.grey;
        yield return new WaitForSeconds(3.5f);

        if(_lobbyListEntries.Count <= 0) _lobbySearchText.text = "No lobbies found.";
        _refreshButton.interactable = true;
        _refreshButton.GetComponentInChildren<Text>().color = Color.yellow;
    }

    /// <summary>
    /// Returns early when there are no entries, so the search text and any running buffer are left
    /// alone. Update calls this every frame while a client is active, and the early return keeps
    /// that cheap. Otherwise it destroys the entries, blanks the text, and stops all coroutines,
    /// including RefreshButtonBuffer.
    /// </summary>
    public void Clear_Lobbylist()
    {
        if(_lobbyListEntries.Count <= 0) return;

        foreach(GameObject _lobbyEntry in _lobbyListEntries)
        {
            Destroy(_lobbyEntry);
        }

        // Clear and End Buffer.
        _lobbyListEntries.Clear();
        _lobbySearchText.text = string.Empty;
        StopAllCoroutines();
    }

    public void Init_SteamLobbyIteration(List<CSteamID> lobbyIDs, LobbyDataUpdate_t result) => Iterate_SteamLobbies(lobbyIDs, result);
    /// <summary>
    /// Runs once for each LobbyDataUpdate_t and builds one entry for every ID in lobbyIDs that
    /// matches the updated lobby. Existing entries are not checked, so a second update for the same
    /// lobby, or a duplicated ID, adds another entry. An update for an unlisted lobby adds nothing
    /// but still rewrites the count text.
    /// </summary>
    private void Iterate_SteamLobbies(List<CSteamID> lobbyIDs, LobbyDataUpdate_t result)
    {
        for (int _intIndex = 0; _intIndex < lobbyIDs.Count; _intIndex++)
        {
            if(lobbyIDs[_intIndex].m_SteamID == result.m_ulSteamIDLobby)
            {
                // Lobby Instantiation.
                GameObject lobby_instance = Instantiate(_lobbyListEntryPrefab);
                LobbyDataEntry lobby_comp = lobby_instance.GetComponent<LobbyDataEntry>();

                // Getting Displayed Lobby Data.
                lobby_comp.lobbyID = (CSteamID)lobbyIDs[_intIndex].m_SteamID;
                lobby_comp._lobbyName = SteamMatchmaking.GetLobbyData((CSteamID)lobbyIDs[_intIndex].m_SteamID, "name");
                lobby_comp._lobbyGame = SteamMatchmaking.GetLobbyData((CSteamID)lobbyIDs[_intIndex].m_SteamID, "AtlyssGame");
                lobby_comp._lobbyVersion = SteamMatchmaking.GetLobbyData((CSteamID)lobbyIDs[_intIndex].m_SteamID, "ver");

                // A failed parse leaves _getType at 0. The byte cast keeps only the low 8 bits, so
                // 257 becomes 1.
                int.TryParse(SteamMatchmaking.GetLobbyData((CSteamID)lobbyIDs[_intIndex].m_SteamID, "lobbyType"), out int _getType);
                lobby_comp._atlyssSteamLobbyTag = (AtlyssSteamLobbyTag)((byte)_getType);

                // Def NetworkplayerCount and Def MaxPlayers. Used and Def Lobby_instance Behaviour if different.
                int _networkPlayerCount = SteamMatchmaking.GetNumLobbyMembers((CSteamID)lobbyIDs[_intIndex].m_SteamID);
                int _maxPlayers = SteamMatchmaking.GetLobbyMemberLimit((CSteamID)lobbyIDs[_intIndex].m_SteamID);
                lobby_comp._lobbyPlayerCount = _networkPlayerCount.ToString();
                lobby_comp._lobbyMaxPlayers = _maxPlayers.ToString();
                // The lobby counts as full when members reach or pass the limit: 4 of 4 disables
                // joining, and so does a limit of 0.
                if(!(_networkPlayerCount < _maxPlayers))
                {
                    lobby_comp._joinLobbyButton.interactable = false;
                    lobby_comp._joinLobbyButton.GetComponentInChildren<Text>().text = "Lobby is Full";
                }

                // Only whether the value is non-empty matters here. OnLobbyCreated writes either
                // "1" or an empty string.
                string _getLobbyPas = SteamMatchmaking.GetLobbyData((CSteamID)lobbyIDs[_intIndex].m_SteamID, "password");
                if(_getLobbyPas != string.Empty)
                {
                    lobby_comp._joinLobbyButton.GetComponentInChildren<Text>().text = "Password Lobby";
                    lobby_comp.passwordLobby = true;
                }
                // The labels overwrite each other in order: full, then password, then version. A
                // version mismatch shows its text but leaves the button's interactable state
                // unchanged.
                if(Application.version != lobby_comp._lobbyVersion)
                lobby_comp._joinLobbyButton.GetComponentInChildren<Text>().text = "Different Version";
                
                lobby_comp.SetLobbyData();
                
                // Transform Lobby_instance to Parent Obj.
                lobby_instance.transform.SetParent(_lobbyListContent.transform);
                // SetParent keeps the world transform by default, so the scale the prefab picks up
                // under the canvas is reset to one.
                lobby_instance.transform.localScale = Vector3.one;
                // The found count below reports all entries so far, not just this update, and it
                // uses the singular "lobby" for both 0 and 1.
                _lobbyListEntries.Add(lobby_instance);
            }
        }

        // Ending of Lobby_instance iteration.
        if(_lobbyListEntries.Count <= 1) _lobbySearchText.text = $"{_lobbyListEntries.Count} lobby found.";
        else _lobbySearchText.text = $"{_lobbyListEntries.Count} lobbies found.";
    }

    #region External Lobby Window Sys
    /// <summary>
    /// Closing the browser shows the character select canvas again.
    /// </summary>
    private void Disable_LobbyListFinder()
    {
        lobbyListWindow_element.isEnabled = false;
        MainMenuManager._current._characterSelectManager._characterSelectCanvasObject.SetActive(true);
    }

    public void Enable_LobbyHostWindow() 
    {
        _lobbyHostWindow_element.isEnabled = true;
        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.ServerMenu);
    }
    public void Disable_LobbyHostWindow() 
    {
        _lobbyHostWindow_element.isEnabled = false;
        // Host settings are saved to the profile through MainMenuManager before the menu returns
        // to the main menu.
        MainMenuManager._current.Save_HostSettingsToProfile();
        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.MainMenu);
    }
    /// <summary>
    /// No lobby is created here. This closes the window, moves to character select and sets host
    /// mode on MainMenuManager.
    /// </summary>
    private void Init_HostSteamLobby()
    {
        _lobbyHostWindow_element.isEnabled = false;
        MainMenuManager._current.Set_MenuCondition((int)MainMenuCondition.CharacterSelect);
        MainMenuManager._current.Set_HostMode((int)NetworkInitCondition.Host_Multiplayer);
    }
    #endregion

    #region Password Window Sys
    private void Join_PasswordLobby()
    {
        if(_joinLobbyPasswordInput.text == string.Empty) return;
        // The typed password is stored on AtlyssNetworkManager before joining. Neither this input
        // nor that stored value is cleared here.
        AtlyssNetworkManager._current._sentPassword = _joinLobbyPasswordInput.text;
        SteamLobby._current.JoinLobby(_heldCSteamID);
        _isPasswordInput = false;
    }
    private void Cancel_JoinPasswordLobby()
    {
        _isPasswordInput = false;
        _lobbyPasswordInput.text = string.Empty;
        // Once _isPasswordInput is false, Update stops forcing the list window off, so it can
        // reopen.
        lobbyListWindow_element.isEnabled = true;
    }
    #endregion
}
