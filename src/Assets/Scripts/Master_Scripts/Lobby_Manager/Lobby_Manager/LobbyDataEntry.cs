/*
 * Holds one Steam lobby's data for a lobby browser row. SetLobbyData writes the name, player count
 * and tag icon into the UI and enables joining only when Lobby_isActive passes. The join button
 * either joins directly through SteamLobby or, for password lobbies, hands the lobby ID to
 * LobbyListManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class LobbyDataEntry : MonoBehaviour
{
    [Header("Lobby Data")]
    public CSteamID lobbyID;
    [Space]
    public string _lobbyName;
    public string _lobbyGame;
    public string _lobbyVersion;
    public string _lobbyPlayerCount;
    public string _lobbyMaxPlayers;
    public AtlyssSteamLobbyTag _atlyssSteamLobbyTag = AtlyssSteamLobbyTag.PVE_LOBBY;
    public bool passwordLobby = false;

    [Header("Lobby UI Elements")]
    public Text _lobbyNameText;
    public Text _lobbyPlayerCountText;
    public Image _lobbyTagIcon = null;
    public Sprite[] _lobbyTagSprites = new Sprite[0];

    [Space]
    public Button _joinLobbyButton = null;


    private void Awake()
    {
        _joinLobbyButton.onClick.AddListener(Init_JoinLobby);
    }

    public void SetLobbyData()
    {
        // Only an exactly empty name falls back to "Untitled Lobby".
        if(_lobbyName == string.Empty)
        {
            _lobbyNameText.text = "Untitled Lobby";
        }

        else _lobbyNameText.text = _lobbyName;

        _lobbyPlayerCountText.text = ("Players: " + _lobbyPlayerCount + " / " + _lobbyMaxPlayers);
        _joinLobbyButton.interactable = Lobby_isActive();

        Text _lText = _joinLobbyButton.GetComponentInChildren<Text>();

        if (Lobby_isActive())
            _lText.color = Color.white;

        else _lText.color = Color.grey;

        // The tag's enum value indexes _lobbyTagSprites, so the array needs a sprite for every tag
        // value.
        _lobbyTagIcon.sprite = _lobbyTagSprites[(int)_atlyssSteamLobbyTag];
    }

    public void Init_JoinLobby()
    {
        // Password lobbies are not joined here; the password input is cleared and the ID is held
        // on LobbyListManager with its password flag set.
        if (passwordLobby)
        {
            LobbyListManager._current._lobbyPasswordInput.text = string.Empty;
            LobbyListManager._current._heldCSteamID = lobbyID;
            LobbyListManager._current._isPasswordInput = true;
        } else SteamLobby._current.JoinLobby(lobbyID);
    }

    /// <summary>
    /// A lobby is joinable only when _lobbyGame is "1", its version string matches this build's
    /// exactly, and its player count text differs from its max text, so "4" against "4" reads as
    /// full.
    /// </summary>
    private bool Lobby_isActive()
    {
        if (_lobbyGame != "1") return false;
        if (_lobbyVersion != Application.version) return false;
        if (_lobbyPlayerCount == _lobbyMaxPlayers) return false;

        return true;
    }

}
