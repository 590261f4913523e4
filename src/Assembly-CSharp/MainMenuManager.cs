/*
 * Drives the title-screen state machine and its hand-off into networking. Set_MenuCondition is the
 * single switch that shows or hides the menu, character-select, character-creation and in-game UI
 * groups, and Update reads the stored condition each frame to apply fog, ambient light and music
 * crossfades. The host methods save the host-window fields to the profile, read the profile back
 * into the UI and then start a solo host, a listening host (directly or through a Steam lobby) or
 * a dedicated server. Connect_ToServer runs a coroutine that dials an address, lets F2 cancel, and
 * on success passes the password and character file onward.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Steamworks;
using Mirror;

public class MainMenuManager : MonoBehaviour
{
	public CharacterSelectManager _characterSelectManager;
	public GameObject _inGameUIObject;
	public GameObject _inGameMenuUIObject;
	public GameObject _characterMenuParentObject;
	public GameObject _characterSelectUIObject;
	public GameObject _characterCreationUIObject;
	/// <summary>
	/// Registers the static instance, and wires the host button to the lobby host window only in
	/// Steam mode. Both character music sources start silent so that Update's lerps fade them in.
	/// </summary>
	private void Awake()
	{
		this._characterSelectManager = base.GetComponent<CharacterSelectManager>();
		MainMenuManager._current = this;
		if (AtlyssNetworkManager._current._steamworksMode)
		{
			this._hostOptionButton.onClick.AddListener(new UnityAction(LobbyListManager._current.Enable_LobbyHostWindow));
		}
		this._characterSelectAsrc.volume = 0f;
		this._characterCreateAsrc.volume = 0f;
	}
	private void Start()
	{
		this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
	}
	public void Reset_MainMenuConditions()
	{
		this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
	}
	public void Quit_Game()
	{
		Application.Quit();
	}
	/// <summary>
	/// The enum comparisons set visibility for every UI group at once, so exactly one condition's
	/// objects end up active. The raw byte checks below (0, 1, 2, 5) run in addition to them and
	/// carry the per-entry side effects: the index 0 branch resets the cursor, clears the join
	/// fields, reloads host settings and restarts the fly-by music.
	/// </summary>
	public void Set_MenuCondition(int _index)
	{
		this._mainMenuCondition = (MainMenuCondition)((byte)_index);
		this._mainMenuCamera.enabled = (this._mainMenuCondition == MainMenuCondition.MainMenu);
		this._mainMenuParentObject.SetActive(this._mainMenuCondition == MainMenuCondition.MainMenu);
		this._inGameUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.In_Game);
		this._inGameMenuUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.In_Game);
		this._characterMenuParentObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterSelect || this._mainMenuCondition == MainMenuCondition.CharacterCreation);
		this._characterSelectUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterSelect);
		this._characterCreationUIObject.SetActive(this._mainMenuCondition == MainMenuCondition.CharacterCreation);
		if ((byte)_index == 0)
		{
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
			this._mainMenuCanvasObject.SetActive(true);
			this._mainMenuSelectionBarObject.SetActive(true);
			this._versionDisplayText.text = Application.version;
			this._ipAddressField.text = string.Empty;
			this._passwordField.text = string.Empty;
			this._inputPassword = string.Empty;
			ProfileDataManager._current.Load_HostSettingsData();
			// Stop is guarded by isActiveAndEnabled, so a source on an inactive object is left
			// untouched. The fly-by source is stopped and then played so it restarts from the
			// beginning on each return to this state.
			if (this._characterSelectAsrc.isActiveAndEnabled)
			{
				this._characterSelectAsrc.Stop();
			}
			if (this._characterCreateAsrc.isActiveAndEnabled)
			{
				this._characterCreateAsrc.Stop();
			}
			if (this._menuFlyByAsrc.isActiveAndEnabled)
			{
				this._menuFlyByAsrc.Stop();
				this._menuFlyByAsrc.Play();
			}
		}
		else
		{
			this._mainMenuCanvasObject.SetActive(false);
			this._mainMenuSelectionBarObject.SetActive(false);
		}
		if ((byte)_index == 1)
		{
			// Re-applies the currently selected save slot and recenters the preview camera each
			// time character select is entered.
			ProfileDataManager._current.Set_FileIndex(ProfileDataManager._current.SelectedFileIndex);
			this._characterSelectManager.Reset_CameraRotation();
		}
		if ((byte)_index == 2)
		{
			// Entering creation resets the first tab and picks a random race. Random.Range with
			// ints excludes the maximum, so with 4 display models the pick is 0 to 3.
			CharacterCreationManager _creationManager = base.GetComponent<CharacterCreationManager>();
			_creationManager.SelectCustomizationTab(0);
			_creationManager.SelectRace(Random.Range(0, _creationManager._raceDisplayModels.Length));
			_creationManager.ClearCharacterNameInputField();
		}
		if ((byte)_index == 5)
		{
			// Index 5 deactivates the parent of this object, which hides the whole menu hierarchy
			// including this component.
			base.transform.parent.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Each branch eases volumes with Lerp by rate times deltaTime. At 60 fps, 3.25 times 0.0167 is
	/// about 0.054, so fly-by music rising from 0 toward 0.85 gains about 0.046 in the first frame
	/// and slows as it nears the target. Select and creation share the same fog and ambient
	/// settings.
	/// </summary>
	private void Update()
	{
		switch (this._mainMenuCondition)
		{
		case MainMenuCondition.MainMenu:
			RenderSettings.fog = base.enabled;
			RenderSettings.fogDensity = this._mainMenuFogDensity;
			RenderSettings.fogColor = this._mainMenuFogColor;
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientSkyColor = this._mainmenuAmbientColor;
			this._menuFlyByAsrc.volume = Mathf.Lerp(this._menuFlyByAsrc.volume, 0.85f, 3.25f * Time.deltaTime);
			return;
		case MainMenuCondition.CharacterSelect:
			RenderSettings.fog = base.enabled;
			RenderSettings.fogDensity = this._characterselectFogDensity;
			RenderSettings.fogColor = this._characterSelectFogColor;
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientSkyColor = this._characterSelectAmbientColor;
			// Crossfade gate: select music only starts rising once creation music has fallen to
			// 0.1 or below, so the two tracks do not overlap at full volume.
			if (this._characterCreateAsrc.volume <= 0.1f)
			{
				this._characterSelectAsrc.volume = Mathf.Lerp(this._characterSelectAsrc.volume, 0.85f, 3.5f * Time.deltaTime);
			}
			this._characterCreateAsrc.volume = Mathf.Lerp(this._characterCreateAsrc.volume, 0f, 3.5f * Time.deltaTime);
			this._menuFlyByAsrc.volume = Mathf.Lerp(this._menuFlyByAsrc.volume, 0f, 3.25f * Time.deltaTime);
			return;
		case MainMenuCondition.CharacterCreation:
			RenderSettings.fog = base.enabled;
			RenderSettings.fogDensity = this._characterselectFogDensity;
			RenderSettings.fogColor = this._characterSelectFogColor;
			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
			RenderSettings.ambientSkyColor = this._characterSelectAmbientColor;
			if (this._characterSelectAsrc.volume <= 0.1f)
			{
				this._characterCreateAsrc.volume = Mathf.Lerp(this._characterCreateAsrc.volume, 0.95f, 3.5f * Time.deltaTime);
			}
			this._characterSelectAsrc.volume = Mathf.Lerp(this._characterSelectAsrc.volume, 0f, 3.5f * Time.deltaTime);
			this._menuFlyByAsrc.volume = Mathf.Lerp(this._menuFlyByAsrc.volume, 0f, 3.25f * Time.deltaTime);
			return;
		default:
			return;
		}
	}
	/// <summary>
	/// In Steam mode the values come from the lobby window and the existing ban list is carried
	/// over. Otherwise they come from this window, and the new profile leaves MOTD and ban list
	/// unset.
	/// </summary>
	public void Save_HostSettingsToProfile()
	{
		ServerHostSettings_Profile hostSettingsProfile = ProfileDataManager._current._hostSettingsProfile;
		ServerHostSettings_Profile hostProfile;
		if (AtlyssNetworkManager._current._steamworksMode)
		{
			hostProfile = new ServerHostSettings_Profile
			{
				_serverName = LobbyListManager._current._lobbyNameInput.text, 
				_serverPassword = LobbyListManager._current._lobbyPasswordInput.text, 
				_serverMotd = LobbyListManager._current._lobbyMotdInput.text, 
				_maxAllowedConnections = (int)LobbyListManager._current._lobbyMaxConnectionSlider.value, 
				_banList = hostSettingsProfile._banList
			};
		}
		else
		{
			// If the max-connections text does not parse, the previous profile value is kept. For
			// example, "8" gives 8, while "abc" or empty text keeps the stored number.
			hostProfile = new ServerHostSettings_Profile
			{
				_serverName = this._serverNameInput.text, 
				_serverPassword = this._serverPasswordInput.text, 
				_maxAllowedConnections = int.TryParse(this._serverMaxConnectionsInput.text, out int maxConnections) ? maxConnections : hostSettingsProfile._maxAllowedConnections
			};
		}
		ProfileDataManager._current.Save_HostSettingsData(hostProfile);
	}
	/// <summary>
	/// In Steam mode this also rebuilds the network manager's banned list from the profile. The
	/// list is cleared first, so a null ban list leaves it empty.
	/// </summary>
	public void Load_HostSettings()
	{
		ServerHostSettings_Profile hostSettingsProfile = ProfileDataManager._current._hostSettingsProfile;
		if (AtlyssNetworkManager._current._steamworksMode)
		{
			LobbyListManager._current._lobbyNameInput.text = hostSettingsProfile._serverName;
			LobbyListManager._current._lobbyPasswordInput.text = hostSettingsProfile._serverPassword;
			LobbyListManager._current._lobbyMotdInput.text = hostSettingsProfile._serverMotd;
			LobbyListManager._current._lobbyMaxConnectionSlider.value = (float)hostSettingsProfile._maxAllowedConnections;
			AtlyssNetworkManager._current._bannedClientList.Clear();
			if (hostSettingsProfile._banList != null)
			{
				for (int i = 0; i < hostSettingsProfile._banList.Length; i++)
				{
					AtlyssNetworkManager._current._bannedClientList.Add(hostSettingsProfile._banList[i]);
				}
				return;
			}
		}
		else
		{
			this._serverNameInput.text = hostSettingsProfile._serverName;
			this._serverPasswordInput.text = hostSettingsProfile._serverPassword;
			this._serverMaxConnectionsInput.text = string.Format("{0}", hostSettingsProfile._maxAllowedConnections);
		}
	}
	public void Open_SettingsMenu()
	{
		SettingsManager current = SettingsManager._current;
		current.Open_SettingsMenu();
		this._mainMenuCanvasObject.SetActive(false);
		this._mainMenuSelectionBarObject.SetActive(false);
	}
	/// <summary>
	/// The int from the UI event is narrowed to a byte before the enum cast.
	/// </summary>
	public void Set_HostMode(int _value)
	{
		this._networkInitCondition = (NetworkInitCondition)((byte)_value);
	}
	/// <summary>
	/// Each Init method calls Save and then Load, so the UI and the ban list reflect the profile
	/// held by ProfileDataManager before anything starts. The NetworkServer.active check makes a
	/// repeat click a no-op while a server is running. Here dontListen keeps the Mirror server from
	/// accepting remote connections.
	/// </summary>
	public void Init_SingleplayerHost()
	{
		this.Save_HostSettingsToProfile();
		this.Load_HostSettings();
		if (!NetworkServer.active)
		{
			NetworkServer.dontListen = true;
			AtlyssNetworkManager._current._soloMode = true;
			AtlyssNetworkManager._current._serverMode = false;
			AtlyssNetworkManager._current.StartHost();
		}
	}
	public void Init_MultiplayerHost()
	{
		this.Save_HostSettingsToProfile();
		this.Load_HostSettings();
		if (!NetworkServer.active)
		{
			AtlyssNetworkManager._current._soloMode = false;
			AtlyssNetworkManager._current._serverMode = false;
			// The Steam path hands startup to SteamLobby and returns without calling StartHost
			// here. The dropdown index is cast straight to ELobbyType, so the dropdown options
			// must follow that enum's numbering.
			if (AtlyssNetworkManager._current._steamworksMode)
			{
				AtlyssNetworkManager._current._serverPassword = LobbyListManager._current._lobbyPasswordInput.text;
				AtlyssNetworkManager._current._sentPassword = AtlyssNetworkManager._current._serverPassword;
				AtlyssNetworkManager._current._serverMotd = LobbyListManager._current._lobbyMotdInput.text;
				ELobbyType lobbyType = (ELobbyType)LobbyListManager._current._lobbyTypeDropdown.value;
				SteamLobby._current.HostLobby(lobbyType);
				return;
			}
			// Outside Steam, the host's sent password is set equal to its own server password
			// before it starts.
			AtlyssNetworkManager._current._sentPassword = AtlyssNetworkManager._current._serverPassword;
			AtlyssNetworkManager._current.StartHost();
		}
	}
	public void Init_MultiplayerServer()
	{
		this.Save_HostSettingsToProfile();
		this.Load_HostSettings();
		if (!NetworkServer.active)
		{
			AtlyssNetworkManager._current._soloMode = false;
			AtlyssNetworkManager._current._serverMode = true;
			AtlyssNetworkManager._current.StartServer();
			this.Set_MenuCondition((int)MainMenuCondition.ServerMenu);
		}
	}
	/// <summary>
	/// Skips the call if a client is already connected, connecting or active, so repeated clicks
	/// cannot start a second coroutine.
	/// </summary>
	public void Connect_ToServer()
	{
		if (NetworkClient.isConnected || NetworkClient.isConnecting)
		{
			return;
		}
		if (NetworkClient.active)
		{
			return;
		}
		base.StartCoroutine(this.Connect_TelepathyServer());
	}
	/// <summary>
	/// The address is read before the 0.35 s wait, so edits made during the wait are ignored,
	/// except that a field left blank or whitespace-only falls back to localhost afterward.
	/// </summary>
	private IEnumerator Connect_TelepathyServer()
	{
		string _setAddress = this._ipAddressField.text;
		if (string.IsNullOrEmpty(_setAddress))
		{
			_setAddress = "localhost";
		}
		HostConsole._current.Init_NetworkStatusMessage("Attempting to connect to " + _setAddress + " (F2 Cancels)");
		yield return new WaitForSeconds(0.35f);
		if (string.IsNullOrWhiteSpace(this._ipAddressField.text))
		{
			_setAddress = "localhost";
		}
		AtlyssNetworkManager._current.networkAddress = _setAddress;
		AtlyssNetworkManager._current.StartClient();
		// Polls each frame while Mirror reports a connection attempt in progress. F2 stops the
		// client and ends the coroutine without showing a failure message or changing the menu.
		while (NetworkClient.isConnecting)
		{
			if (Input.GetKeyDown(KeyCode.F2))
			{
				AtlyssNetworkManager._current.StopClient();
				NetworkClient.Disconnect();
				yield break;
			}
			yield return null;
		}
		if (NetworkClient.isConnected)
		{
			HostConsole._current.Init_NetworkStatusMessage("Connection successful! Verifying...");
			// The password is captured only after the connection succeeds, and then the character
			// file is sent. On failure the menu returns to the main condition.
			this._inputPassword = this._passwordField.text;
			AtlyssNetworkManager._current._sentPassword = this._inputPassword;
			this._characterSelectManager.Send_CharacterFile();
		}
		else
		{
			HostConsole._current.Init_NetworkStatusMessage("Connection to server failed. (" + _setAddress + ")");
			this.Set_MenuCondition((int)MainMenuCondition.MainMenu);
		}
	}
	/// <summary>
	/// Read every frame by Update and rewritten only through Set_MenuCondition.
	/// </summary>
	[Header("Main Menu Management")]
	public MainMenuCondition _mainMenuCondition = MainMenuCondition.MainMenu;
	public NetworkInitCondition _networkInitCondition = NetworkInitCondition.Singleplayer;
	[SerializeField]
	private Camera _mainMenuCamera = null;
	[SerializeField]
	private Text _versionDisplayText = null;
	[Header("UI Canvas Objects")]
	[SerializeField]
	private GameObject _mainMenuParentObject = null;
	[SerializeField]
	private GameObject _mainMenuCanvasObject = null;
	[SerializeField]
	private GameObject _mainMenuSelectionBarObject = null;
	[Header("Server Host Window")]
	[SerializeField]
	private Button _hostOptionButton = null;
	[SerializeField]
	private InputField _serverNameInput = null;
	[SerializeField]
	private InputField _serverPasswordInput = null;
	[SerializeField]
	private InputField _serverMaxConnectionsInput = null;
	[Header("Server Join Prompt")]
	public MenuElement _joinServerElement = null;
	/// <summary>
	/// Cleared whenever the main-menu branch runs, and filled from the password field on a
	/// successful connect.
	/// </summary>
	public string _inputPassword = string.Empty;
	[SerializeField]
	private InputField _ipAddressField = null;
	[SerializeField]
	private InputField _passwordField = null;
	[Header("Effects")]
	[SerializeField]
	private Color _mainMenuFogColor = Color.white;
	[SerializeField]
	private Color _mainmenuAmbientColor = Color.white;
	[SerializeField]
	private float _mainMenuFogDensity = 0.025f;
	[Space]
	[SerializeField]
	private Color _characterSelectFogColor = Color.white;
	[SerializeField]
	private Color _characterSelectAmbientColor = Color.white;
	[SerializeField]
	private float _characterselectFogDensity = 0.025f;
	/// <summary>
	/// The fly-by source is faded toward 0.85, the select source toward 0.85 and the creation
	/// source toward 0.95 while their state is active. Each is faded toward 0 otherwise.
	/// </summary>
	[Header("Audio / Music")]
	[SerializeField]
	private AudioSource _menuFlyByAsrc = null;
	[SerializeField]
	private AudioSource _characterSelectAsrc = null;
	[SerializeField]
	private AudioSource _characterCreateAsrc = null;
	/// <summary>
	/// Assigned in Awake, and used by other code to reach this menu.
	/// </summary>
	public static MainMenuManager _current;
}
