/*
 * Drives the local player's in-game HUD from a single scene-wide instance whose Update runs every
 * frame. While no local player exists it keeps resetting the HUD to placeholder values; once one
 * appears it caches that player's components and, after a 1.45 second buffer, refreshes health,
 * mana, experience, inventory tallies, currency, day/night, dungeon and arena elements each frame.
 * Update also decides HUD visibility: the hide-UI hotkey, loading screens, dialogs, the settings
 * menu and an in-progress disconnect all force it off. Coroutines handle the timed map-title fade
 * and the disconnect sequence, and a repeating invoke counts the displayed currency toward the
 * held amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class InGameUI : MonoBehaviour {
	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its own GameObject.
	/// </summary>
	public static InGameUI _current;

	// Players //
	Player _mainPlayer = null;
	/// <summary>
	/// Cached from Player._mainPlayer in RefreshParams_LocatePlayer, together with the three fields
	/// below; the per-frame handlers assume all four are set once _mainPlayer is.
	/// </summary>
	PlayerPvp _pPvp = null;
	PlayerInventory _pInventory = null;
	PlayerStats _pStats = null;
	/// <summary>
	/// Supplies current health, mana and damage absorption to Handle_StatusFillBars.
	/// </summary>
	StatusEntity _playerStatus = null;

	// Local Variables //
	bool _bufferPlayerInfo = true;

	/// <summary>
	/// Starts true and is set back to true on every reset; while true Handle_InGameUI returns
	/// early, and Init_DisableInfoBuffer clears it 1.45 seconds after a player is found.
	/// </summary>
	[Header("In-Game UI Parameters")]
	[SerializeField] CanvasGroup _baseCanvasGroup = null;
	public RectTransform _heldListEntryCanvas = null;
	/// <summary>
	/// Recomputed each frame by Handle_InGameUI, but forced false during a disconnect or while
	/// settings are open; when false the base canvas and portal caption are fully transparent.
	/// </summary>
	public bool _displayUI = false;

	/// <summary>
	/// Flipped by the hide-UI key, but only while the player isn't typing in chat.
	/// </summary>
	public bool _hideUIHotkeyToggle = false;

	[Header("Crosshair")]
	public Image _crosshairImage = null;

	// FPS/PING COUNTER //
	[Header("FPS/PING Counter")]
	[SerializeField] Text fpsCounter = null;
	/// <summary>
	/// Countdown in seconds; the FPS/ping text refreshes when it reaches zero and it is reset to
	/// 0.2.
	/// </summary>
	float _updateFpsCounterTime = 0.2f;

    // DISCONNECT GAME //
    [Header("Disconnect Game Elements")]
    [SerializeField] Image _disconnectFadeoutImage = null;
	/// <summary>
	/// Set at the start of Init_DisconnectGame; the flag blocks a second disconnect and drives the
	/// fade to black in Update.
	/// </summary>
	public bool _isDisconnecting = false;

	// ===================== SUBSCENE NAME CARD ===================== //
	[Header("Escape Menu Tab")]
	[SerializeField] MenuElement _escapeMenuElement = null; // ESCAPE MENU
	public MenuElement _endDemoMenuElement = null;
	public AudioSource _endDemoASrc = null;

	[Header("Subscene Name Card")]
	[SerializeField] TextMeshProUGUI _text_sceneCardName = null; // MAP INSTANCE NAME TITLE //
	/// <summary>
	/// Null-checked before use; the scene card and world clock stay unchanged while it is unset.
	/// </summary>
	[HideInInspector] public MapInstance _setInstance = null; // SET INSTANCE FROM GAMEMANAGER //
	/// <summary>
	/// Indexed by (int)ZoneType, so it needs an entry for every enum value in the same order.
	/// </summary>
	[SerializeField] TMP_ColorGradient[] _zoneTypeGradients; // GRADIENT COLOR THEME, FOLLOWS ZONETYPE ENUM //

	[Header("World Time Display")]
	[SerializeField] Animator _dayNightPendulumAnim = null; // DAY/NIGHT ANIM POINTER //
	[SerializeField] Image _dayNightCycleIcon = null; // DAY/NIGHT ICON RENDERER //
	[SerializeField] Sprite _dayIcon = null; // DAY ICON SPRITE //
    [SerializeField] Sprite _nightIcon = null; // NIGHT ICON SPRITE //
    [SerializeField] Text _worldTimeCounterText = null; // WORLD CLOCK TIME COUNTER TEXT //

	[Header("Portal Caption Prompt")]
	[SerializeField] CanvasGroup _portalCaptionGroup = null;
	[SerializeField] Text _portalCaptionText = null;

	[Header("Map Instance Title")]
	public CanvasGroup _mapInstanceTitleGroup = null; // TITLE CANVAS GROUP FOR FADE IN/OUT EFFECT //
	[SerializeField] Text _mapNameText; // MAP TITLE TEXT //
	[SerializeField] Text _mapZoneTypeText = null; // SUBTITLE FOR MAP TITLE, DISPLAYS THE ZONE TYPE //
	[SerializeField] GameObject _minimapImage = null;

	[Header("Context Prompt")]
	[SerializeField] MenuElement _contextPromptElement = null; // CONTEXT PROMPT UI ELEMENT //
	[SerializeField] Text _contextPromptText = null; // PROMPT TEXT //
	[SerializeField] Text _interactKeyText = null; // INTERACT KEYBINDING TEXT //
	// ===================== SUBSCENE NAME CARD ===================== //

	// ===================== PLAYER INFO & CONDITIONS ===================== //
	[Header("Player Info Cell")]
	[SerializeField] Text _text_mainPlayerLevel = null; // MAIN PLAYER LEVEL TEXT //
	[SerializeField] GameObject _pvpFlagIcon = null; // PVP VERSUS FLAG ICON //

	[Header("Player Stats Cell")]
	[SerializeField] Text _text_currentHealthCounter = null; // MAIN PLAYER CURRENT HEALTH COUNTER TEXT //
	[SerializeField] Text _text_maxHealthCounter = null; // MAIN PLAYER MAX HEALTH COUNTER TEXT //
	[SerializeField] Text _text_currentManaCounter = null; // MAIN PLAYER CURRENT MANA COUNTER TEXT //
	[SerializeField] Text _text_maxManaCounter = null; // MAIN PLAYER MAX MANA COUNTER TEXT //
	/// <summary>
	/// Shows raw experience plus a percentage of the level's requirement, or "MAX" at the level
	/// cap.
	/// </summary>
	[SerializeField] Text _text_experienceCounter = null; // MAIN PLAYER EXPERIENCE COUNTER TEXT // 

	[SerializeField] Image _barFill_health; // HEALTH BAR FILL UI IMAGE //
	[SerializeField] Image _barFill_mana; // MANA BAR FILL UI IMAGE //
	[SerializeField] Image _barFill_experience; // EXPERIENCE BAR FILL UI IMAGE //
	/// <summary>
	/// The three fill amounts below are smoothed values that chase the real ratio by 20% of the gap
	/// each frame.
	/// </summary>
	float _healthFillAmount = 0f; // HEALTH BAR FILL AMNT //
	float _manaFillAmount = 0f; // MANA BAR FILL AMNT //
	float _expFillAmount = 0f; // EXPERIENCE BAR FILL AMNT //

	[Space]
	[SerializeField] GameObject _absorbtionCell = null; // ONLY SHOW ABSORBTION CELL IF ABOVE ZERO //
	[SerializeField] Text _text_absorbtionCounter = null; // MAIN PLAYER CURRENT ABSORBED DAMAGE //

	[Header("Buffs / Conditions Cell")]
	[SerializeField] GameObject _conditionIconPrefab = null; // APPLIED CONDITION DATA PREFAB //
	[SerializeField] Transform _conditionIconContent = null; // LIST CONTENT PARENT HOLDER //
	/// <summary>
	/// Entries are only added here, by Add_ConditionListEntry.
	/// </summary>
	public List<ConditionListDataEntry> _conditionDataEntries = new List<ConditionListDataEntry>(); // REFERENCE TO OTHER ENTRIES //

	// ===================== MAIN PLAYER BAG ELEMENTS ===================== //
	[Header("Bag Stats Cell")]
	[SerializeField] Text _text_gearItemCounter = null; // MAIN USED EQUIPMENT SLOT TALLY TEXT //
	[SerializeField] Text _text_consumableItemCounter = null; // MAIN USED CONSUMABLE ITEM SLOT TALLY TEXT //
	[SerializeField] Text _text_currencyCounter = null; // MAIN HELD GOLD TEXT COUNTER //
	[SerializeField] Text _text_tradeItemCounter = null; // MAIN USED TRADE ITEM SLOT TALLY TEXT //
	// ===================== ===================== ===================== //
	[SerializeField] float _currencyTallySpeed = 0.085f;

	// Local Variables //
	[HideInInspector] public int _currencyTally = 0;
	// ===================== PLAYER INFO & CONDITIONS ===================== //

	// ===================== DUNGEON ELEMENTS  ===================== //
	[Header("Dungeon Elements")]
	public MenuElement _dungeonKeySlotElement = null;
	public Text _dungeonKeyCounter = null;

	[Space]
	public MenuElement _bossRoomQueueElement = null;
	public Text _bossRoomQueueText = null;
	// ===================== ===================== ===================== //

	// ===================== PVP ARENA ELEMENTS  ===================== //
	[Header("PVP Arena Elements")]
	public MenuElement _autoPVPFlagElement = null;
	public Text _autoPVPFlagCounter = null;
	// ===================== ===================== ===================== //

	// -- AUDIO -- //
	[Header("Audio")]
	[SerializeField] AudioSource _currencyTallySrc = null;
	[SerializeField] AudioSource _disconnectAsrc = null;
	// -- AUDIO -- //

	private void Awake() {
		if (_current == null) _current = this;
		else {
			// The duplicate is removed and the rest of Awake is skipped, so only the surviving
			// instance hides the caption and title groups.
			Destroy(gameObject);
			return;
		}

		// Both groups start invisible; the portal caption and map title coroutine fade them in on
		// demand.
		_portalCaptionGroup.alpha = 0f;
		_mapInstanceTitleGroup.alpha = 0f;
	}

	void Update() {
		Update_FpsCounter();

        // DISCONNECT FADEOUT CHECK //
        if (_isDisconnecting) {
            // Each frame moves 13.5 × unscaled delta of the way to black, so the fade proceeds
            // even if time scale is zero; at 60 fps that is about 22% of the remaining gap per
            // frame.
            _disconnectFadeoutImage.color = Color.Lerp(_disconnectFadeoutImage.color, Color.black, 13.5f * Time.unscaledDeltaTime);
			// This runs before the canvas alpha check below, so it overrides the value
			// Handle_InGameUI computed last frame and keeps the HUD hidden for the whole
			// disconnect.
			_displayUI = false;
        } else {
            _disconnectFadeoutImage.color = Color.clear;
        }

		// DISPLAY UI CHECK, HIDES THE UI ON DISABLE //
		if (_displayUI) _baseCanvasGroup.alpha = 1f;
		else {
			_baseCanvasGroup.alpha = 0f;
			_portalCaptionGroup.alpha = 0f;
			if (_mainPlayer) {
				// While the HUD is hidden, the main player's _cB._textFadeTimer is held at zero.
				_mainPlayer._cB._textFadeTimer = 0f;
			}
        }

		// MAIN PLAYER PARAMS //
		if (!_mainPlayer) RefreshParams_LocatePlayer();
		else Handle_InGameUI();
	}

	/// <summary>
	/// Refreshes at most every 0.2 seconds; solo or offline play shows FPS only, networked play
	/// adds round-trip time.
	/// </summary>
	private void Update_FpsCounter() {
		if (!_displayUI) {
			fpsCounter.text = string.Empty;
			return;
		}

		_updateFpsCounterTime -= Time.deltaTime;
		if (_updateFpsCounterTime <= 0f) {
			// FPS is taken from a single frame's unscaled delta, not averaged; a 0.0167 s frame
			// gives about 60.
			float fps = 1f / Time.unscaledDeltaTime;
			_updateFpsCounterTime = 0.2f;

			if (!NetworkClient.active || AtlyssNetworkManager._current._soloMode) {
				fpsCounter.text = $"FPS {Mathf.Round(fps)}";
				return;
			}

			// Round-trip time is in seconds, so for example 0.0456 becomes 46 ms.
			double ping = Math.Round(NetworkTime.rtt * 1000d);
			fpsCounter.text = $"FPS {Mathf.Round(fps)}\n" +
				$"PING {ping}ms";
		}

	}

	/// <summary>
	/// Called every frame while no player is cached, so the HUD is reset to placeholders each of
	/// those frames; a destroyed player object also tests false here, so the lookup and reset begin
	/// again.
	/// </summary>
	void RefreshParams_LocatePlayer() {
		ResetClientUIValues();
		if (Player._mainPlayer) {
			_mainPlayer = Player._mainPlayer;
			_pInventory = _mainPlayer.GetComponent<PlayerInventory>();
			_pStats = _mainPlayer.GetComponent<PlayerStats>();
			_playerStatus = _mainPlayer.GetComponent<StatusEntity>();
			_pPvp = _mainPlayer.GetComponent<PlayerPvp>();
			// The delay gives the player's components time before the HUD starts reading them;
			// until then Handle_InGameUI exits early.
			Invoke("Init_DisableInfoBuffer", 1.45f);
		}
	}
	void Init_DisableInfoBuffer() => _bufferPlayerInfo = false;

	/// <summary>
	/// Does nothing unless both the player and the camera controller exist; on success it relocks
	/// the camera and clears the player's in-UI flag.
	/// </summary>
	public void Close_EscapeMenu() {
		if (!_mainPlayer) return;
		if (!CameraFunction._current) return;

		CameraFunction._current._unlockedCamera = false;
		_mainPlayer._inUI = false;
	}

	public void Disconnect_Game() {
		// Prevents a second coroutine from repeating the save and the stop calls.
		if (_isDisconnecting) return;
		StartCoroutine(Init_DisconnectGame());
    }

    IEnumerator Init_DisconnectGame() {
        _isDisconnecting = true;
        // Saved first so profile data is written before the network session ends.
        ProfileDataManager._current.Save_ProfileData(); // Saves the profile before leaving game

        _escapeMenuElement.gameObject.SetActive(false);
		_disconnectAsrc.Play();
		// Waits in real time, so a paused time scale doesn't stall the disconnect; the sound and
		// fade play during this wait.
		yield return new WaitForSecondsRealtime(1.8f);
        // A host has both an active server and a connected client, so the whole host is stopped; a
        // pure client only stops its client.
        if (NetworkServer.active && NetworkClient.isConnected) {
            // Stop Host if host mode
            AtlyssNetworkManager._current.StopHost();
        } else if (NetworkClient.isConnected) {
            // Stop Client if client mode
            AtlyssNetworkManager._current.StopClient();
        }
    }

	public void Init_SettingsMenu() {
        SettingsManager settingsManager = SettingsManager._current;
		settingsManager.Open_SettingsMenu();
	}

	/// <summary>
	/// Runs every frame once a player is cached and the info buffer has elapsed; it needs
	/// GameManager, DialogManager, SettingsManager, TabMenu, ZoneSelectionManager and
	/// CameraFunction instances to be present.
	/// </summary>
	void Handle_InGameUI() {
		if (!GameManager._current) return;
		if (_bufferPlayerInfo) return;

		// HUD controls accept input only when no dialog trigger is active and the player isn't
		// buffering.
		bool dialogPromptAllowsInteraction = DialogManager._current._currentDialogTrigger == null && !Player._mainPlayer._bufferingStatus;
		_baseCanvasGroup.blocksRaycasts = dialogPromptAllowsInteraction;
		_baseCanvasGroup.interactable = dialogPromptAllowsInteraction;

		// ==============================
		// GENERIC VALUES //
		_pvpFlagIcon.SetActive(_pPvp._currentVersusCondition == VersusCondition.PVP);
      
		if (Input.GetKeyDown(InputControlManager.current._hideUI) 
			&& !Player._mainPlayer._inChat) _hideUIHotkeyToggle = !_hideUIHotkeyToggle;
		// Visibility is recalculated every frame from the loading screen, dialog and hotkey
		// toggle; the settings branch below can still force it off.
		_displayUI = !LoadSceneManager._current._isLoadingScreen && !DialogManager._current._currentDialogTrigger && !_hideUIHotkeyToggle;

		// Fill Status Bars //
		Handle_StatusFillBars();

		// CURRENCY DISPLAY //
		Handle_CurrencyDisplay();

		// DAYNIGHT ICON RELATED //
		Handle_DayNightIconDisplay();

		// DUNGEON KEY MANAGEMENT CORE //
		Handle_DungeonKeyDisplay();

		// PVP Arena //
		Handle_ArenaElementDisplay();

		// MINIMAP DISPLAY //
		_minimapImage.SetActive(Player._mainPlayer._playerZoneType == ZoneType.Dungeon 
			&& SettingsManager._current._hideDungeonMinimap.isOn == false);

        // ==============================
        // DETERMINE UI STATUS //

        if (SettingsManager._current._isOpen) {
            // With settings open the camera is unlocked, the escape menu is disabled, the HUD is
            // hidden and the cursor is freed and shown.
            CameraFunction._current._unlockedCamera = true;
            _escapeMenuElement.isEnabled = false;
            Player._mainPlayer._inUI = true;
            _displayUI = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;


        } else if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE) {
            // A player who isn't ACTIVE gets a free cursor and no escape menu, but _inUI is left
            // unchanged.
            _escapeMenuElement.isEnabled = false;
            CameraFunction._current._unlockedCamera = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;

        } else {
            // CLOSE TABMENU ON ESCAPEKEY PRESS //
            if (Input.GetKeyDown(KeyCode.Escape) && TabMenu._current._isOpen) {
                TabMenu._current.Close_TabMenu();
				// Closing the tab menu with Escape leaves the camera unlocked.
				CameraFunction._current._unlockedCamera = true;
			}

            // SELECT ESCAPE MENU //
            _escapeMenuElement.isEnabled = Player._mainPlayer._inUI
                && !Player._mainPlayer._inChat
                && !TabMenu._current._isOpen
                && !SettingsManager._current._isOpen
                && !Player._mainPlayer._bufferingStatus
                && !ZoneSelectionManager._current._isOpen
                && Player._mainPlayer._currentPlayerCondition == PlayerCondition.ACTIVE
                && DialogManager._current._currentDialogTrigger == null;

            // ==============================
            // CONTINUOUS FRAMES //

            if (_setInstance != null && !Player._mainPlayer._bufferingStatus) {
				// A null map name shows as an empty string, and the gradient follows the
				// instance's zone type.
				_text_sceneCardName.text = _setInstance._mapName ?? "";
				_text_sceneCardName.colorGradientPreset = _zoneTypeGradients[(int)_setInstance._zoneType];
			}
        }
    }

	/// <summary>
	/// Each smoothed bar adds 20% of the remaining gap per frame: from 0 toward a ratio of 0.5 the
	/// fill goes 0.1, 0.18, 0.244 and so on. A 0/0 ratio gives NaN, which is reset to zero.
	/// </summary>
	void Handle_StatusFillBars() {
		StatStruct _pStatStruct = _pStats._statStruct;
		GameManager _gm = GameManager._current;

		_text_mainPlayerLevel.text = $"{_pStats._currentLevel}";

		// == Health == //
		int currentHealth = _playerStatus._currentHealth;
		// The displayed health is clamped to 0..max, while the bar ratio below uses the unclamped
		// value.
		if (_playerStatus._currentHealth <= 0) currentHealth = 0;
		if (currentHealth > _pStats._statStruct._maxHealth) currentHealth = _pStats._statStruct._maxHealth;

		_text_currentHealthCounter.text = $"{currentHealth}";
		_text_maxHealthCounter.text = $"{_pStatStruct._maxHealth}";
		_healthFillAmount += (((float)_playerStatus._currentHealth / (float)_pStatStruct._maxHealth) - _healthFillAmount) * 0.2f;
		if (float.IsNaN(_healthFillAmount)) _healthFillAmount = 0f;
		_barFill_health.fillAmount = _healthFillAmount;

		// == Mana == //
		int currentMana = _playerStatus._currentMana;
		if (_playerStatus._currentMana <= 0) currentMana = 0;

		_text_currentManaCounter.text = $"{currentMana}";
		_text_maxManaCounter.text = $"{_pStatStruct._maxMana}";
		_manaFillAmount += (((float)_playerStatus._currentMana / (float)_pStatStruct._maxMana) - _manaFillAmount) * 0.2f;
		if (float.IsNaN(_manaFillAmount)) _manaFillAmount = 0f;
		_barFill_mana.fillAmount = _manaFillAmount;

		// == EXP == //
		if (_pStats._currentLevel < _gm._statLogics._maxMainLevel) {
			// For example 250 of 1000 experience shows "250 (25.00%)" and the bar approaches 0.25.
			float _tempAmount = (float)_pStats._currentExp / (float)_pStatStruct._experience * 100f;
			_text_experienceCounter.text = $"{_pStats._currentExp} " +
				$"({_tempAmount.ToString("F2")}%)";

			_expFillAmount += (((float)_pStats._currentExp / (float)_pStatStruct._experience) - _expFillAmount) * 0.2f;
			if (float.IsNaN(_expFillAmount)) _expFillAmount = 0f;
			_barFill_experience.fillAmount = _expFillAmount;

		} else {
			// At or above the level cap the bar is shown full without smoothing.
			_text_experienceCounter.text = $"MAX";
			_barFill_experience.fillAmount = 1f;
		}

		// == ABSORBTION == //
		_absorbtionCell.SetActive(_playerStatus._damageAbsorbtion > 0);
		_text_absorbtionCounter.text = $"{_playerStatus._damageAbsorbtion}";

		// == Inventory Tally == //
		int maxEquipSlots = GameManager._current._statLogics._maxInventorySlotStruct._maxEquipmentSlots;
		int maxConsumableSlots = GameManager._current._statLogics._maxInventorySlotStruct._maxConsumableItemSlots;
		int maxTradeSlots = GameManager._current._statLogics._maxInventorySlotStruct._maxTradeItemSlots;
		// Orange, applied to any bag tally whose used slots are at or above the maximum.
		Color fillColor = new Color32(255, 103, 0, 255);

		if (_pInventory._usedEquipmentSlots >= maxEquipSlots)
			_text_gearItemCounter.color = fillColor;
		else _text_gearItemCounter.color = Color.white;

		if (_pInventory._usedConsumableItemSlots >= maxConsumableSlots)
			_text_consumableItemCounter.color = fillColor;
		else _text_consumableItemCounter.color = Color.white;

		if (_pInventory._usedTradeItemSlots >= maxTradeSlots)
			_text_tradeItemCounter.color = fillColor;
		else _text_tradeItemCounter.color = Color.white;

		_text_gearItemCounter.text = $"{_pInventory._usedEquipmentSlots} / {maxEquipSlots}";
		_text_consumableItemCounter.text = $"{_pInventory._usedConsumableItemSlots} / {maxConsumableSlots}";
		_text_tradeItemCounter.text = $"{_pInventory._usedTradeItemSlots} / {maxTradeSlots}";
	}

	/// <summary>
	/// Creates a condition icon under the list holder and keeps a reference; the icon's world
	/// position is set to zero after parenting.
	/// </summary>
	public void Add_ConditionListEntry(ConditionData _conditionData) {
		GameObject entry = Instantiate(_conditionIconPrefab);
		entry.transform.SetParent(_conditionIconContent);
		entry.transform.position = Vector3.zero;

		ConditionListDataEntry conditionEntry = entry.GetComponent<ConditionListDataEntry>();
		conditionEntry._conditionData = _conditionData;
		_conditionDataEntries.Add(conditionEntry);
	}

	/// <summary>
	/// Updates the clock text each frame; only DAY and NIGHT change the icon and the pendulum
	/// animator's _isNight flag, so any other value leaves them as they were.
	/// </summary>
	void Handle_DayNightIconDisplay() {
		if (!_setInstance) return;
		_worldTimeCounterText.text = $"{_setInstance._instanceTime} {_setInstance._instanceClockSetting}";
		switch (_setInstance._instanceWorldTime) {
			case WorldTime.DAY:
				_dayNightCycleIcon.sprite = _dayIcon;
				_dayNightPendulumAnim.SetBool("_isNight", false);
				break;
			case WorldTime.NIGHT:
				_dayNightCycleIcon.sprite = _nightIcon;
				_dayNightPendulumAnim.SetBool("_isNight", true);
				break;
		}
	}

	/// <summary>
	/// While buffering or shopping the tally snaps to the held amount; otherwise a repeating
	/// CurrencyTally is started once, and the IsInvoking check keeps it from being scheduled twice.
	/// </summary>
	void Handle_CurrencyDisplay() {
		if (Player._mainPlayer._bufferingStatus || ShopkeepManager._current._isOpen) {
			_currencyTally = _pInventory._heldCurrency;
			_text_currencyCounter.text = $"{_pInventory._heldCurrency}";
		} else if (!IsInvoking("CurrencyTally")) InvokeRepeating("CurrencyTally", 0f, _currencyTallySpeed);
	}

	/// <summary>
	/// Moves the displayed amount one unit per tick toward the held amount and replays the tick
	/// sound each step.
	/// </summary>
	void CurrencyTally() {
		if (!_mainPlayer) return;
		if (_mainPlayer._bufferingStatus) return;
		if (ShopkeepManager._current._isOpen) return;

		if (_currencyTally < _pInventory._heldCurrency) {
			_currencyTallySrc.Stop();
			_currencyTallySrc.Play();
			_currencyTally++;
			// Large gaps skip the count-up: held 1000 with a tally of 0 becomes 1 and then, with a
			// gap of 999 over 500, jumps straight to 1000, while held 300 counts up one per tick.
			if (_pInventory._heldCurrency - _currencyTally > 500) _currencyTally = _pInventory._heldCurrency;
		}
		if (_currencyTally > _pInventory._heldCurrency) {
			_currencyTallySrc.Stop();
			_currencyTallySrc.Play();
			_currencyTally--;
			// The same limit applies when counting down, snapping once the tally is more than 500
			// above the held amount.
			if (_pInventory._heldCurrency - _currencyTally < -500) _currencyTally = _pInventory._heldCurrency;
		}

		_text_currencyCounter.text = $"{_currencyTally}";
	}

    void Handle_DungeonKeyDisplay() {
		// Nothing updates until the player has a map instance; the key count only refreshes when
		// that instance has a pattern instance, otherwise the last text remains.
		if (!Player._mainPlayer.Network_playerMapInstance) return;
		_dungeonKeySlotElement.isEnabled = Player._mainPlayer._playerZoneType == ZoneType.Dungeon;

		if (Player._mainPlayer.Network_playerMapInstance._patternInstance) {
			_dungeonKeyCounter.text = $"{Player._mainPlayer.Network_playerMapInstance._patternInstance._dungeonKeysAquired}";
		}
	}

	void Handle_ArenaElementDisplay() {
		_autoPVPFlagElement.isEnabled = _mainPlayer._playerZoneType == ZoneType.Arena;

		// A positive timer shows its value; zero or below shows "SET".
		if (_pPvp._arena_autoFlagTimer > 0) _autoPVPFlagCounter.text = $"{_pPvp._arena_autoFlagTimer}";
		else _autoPVPFlagCounter.text = "SET";
	}

	/// <summary>
	/// Resets the title to transparent and restarts the coroutine by name, since StopCoroutine with
	/// a string only stops coroutines that were started with that string.
	/// </summary>
	public void Init_MapTitleDisplay() {
		_mapInstanceTitleGroup.alpha = 0f;
		StopCoroutine("MapTitleDisplay");
		StartCoroutine("MapTitleDisplay");
	}

	IEnumerator MapTitleDisplay() {
		// HOLD UNTIL OUT OF LOADING //
		while (Player._mainPlayer._currentGameCondition == GameCondition.LOADING_GAME) yield return null;

		// HOLD UNTIL OUT OF BLACK STATUS //
		while (Player._mainPlayer._currentPlayerCondition != PlayerCondition.ACTIVE) yield return null;

		// HOLD UNTIL BUFFER IS DONE, THEN UPDATE TEXT BREIFLY BEFORE FADEIN // 
		while (Player._mainPlayer._bufferingStatus) yield return null;
		// The text is filled only after loading ends, the player is active and buffering stops, so
		// the name matches the instance actually entered.
		_mapNameText.text = $"{Player._mainPlayer.Network_playerMapInstance._mapName}";
		_mapZoneTypeText.text = $"- {Player._mainPlayer.Network_playerMapInstance._zoneType} Zone -";

		// This wait and the ones below use scaled time, unlike the disconnect wait.
		yield return new WaitForSeconds(1.5f);

        // Display Text
        while (_mapInstanceTitleGroup.alpha < 1f) {
			// At 0.85 alpha per second the fade-in takes about 1.2 seconds, and the fade-out below
			// takes the same.
			_mapInstanceTitleGroup.alpha += Time.deltaTime * 0.85f;
			yield return null;
		}

		yield return new WaitForSeconds(2.35f);

        // Hide Text
        while (_mapInstanceTitleGroup.alpha > 0f) {
			_mapInstanceTitleGroup.alpha -= Time.deltaTime * 0.85f;
			yield return null;
		}
	}

	/// <summary>
	/// The interact key label is reread from the input profile on every call, so a rebinding
	/// appears the next time a prompt is shown.
	/// </summary>
	public void ContextPrompt(bool _isOpen, string _promptString) {
		_contextPromptText.text = _promptString;
		_contextPromptElement.isEnabled = _isOpen;
		_interactKeyText.text = InputControlManager.current._inputProfile._interactInput;
	}

	public void DisablePortalCaption() => _portalCaptionGroup.alpha = 0f;
	public void PortalCaptionPrompt(string _caption) {
		// The caption stays hidden while the map title is more than 10% visible, so the two never
		// overlap.
		if (string.IsNullOrWhiteSpace(_caption)) _portalCaptionGroup.alpha = 0f;
		else if (_mapInstanceTitleGroup.alpha > 0.1f) _portalCaptionGroup.alpha = 0f;
		else {
			_portalCaptionText.text = _caption;
			_portalCaptionGroup.alpha = 1f;
		}
	}

	#region CREDITS LOGO
	public void Init_SteamPageURL() {
		Application.OpenURL("https://store.steampowered.com/app/2768430/ATLYSS/?beta=0");
	}
	public void Init_twitterPageURL() {
		Application.OpenURL("https://twitter.com/synovel");
	}
	public void Init_itchioPageURL() { 
		Application.OpenURL("https://teltetec.itch.io/atlyss");
	}
#endregion

    /// <summary>
    /// Puts the HUD back to placeholders, re-arms the info buffer and stops the currency ticker so
    /// the next player's tally starts from zero.
    /// </summary>
    void ResetClientUIValues() {
		_text_currentHealthCounter.text = "- / -";
		_text_currentManaCounter.text = "- / -";
		_text_experienceCounter.text = "- / -";
		_text_absorbtionCounter.text = "-";
        _worldTimeCounterText.text = "-";

		_barFill_health.fillAmount = 0f;
		_barFill_mana.fillAmount = 0f;
		_barFill_experience.fillAmount = 0f;
		_text_currencyCounter.text = "0";

		_currencyTally = 0;
		_displayUI = false;
		_bufferPlayerInfo = true;
        if (IsInvoking("CurrencyTally")) CancelInvoke("CurrencyTally");
    }
}
