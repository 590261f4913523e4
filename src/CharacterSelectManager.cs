/*
 * Runs the character select menu. Each frame, Update handles camera orbiting, the delete-prompt
 * button states, the header text and the gear shown on the selected race model.
 * Apply_CharacterSelectDisplay shows the display model whose race matches the loaded character,
 * copies its appearance onto it and stores its RaceModelEquipDisplay. Handle_EquipDisplays reads
 * that stored display every frame to rebuild gear from the equipped inventory. Selecting a
 * character either starts hosting and, 0.15 seconds later, sends the character file through a
 * timed coroutine, or opens a join window. The shared _isSendingCharacterFile flag fades the
 * music, holds models at Idle, pauses delete-prompt handling and skips weapon and shield display
 * while the send runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelectManager : MonoBehaviour
{
	/// <summary>
	/// MainMenuManager must sit on the same GameObject, since it is looked up with GetComponent and
	/// used by most handlers below.
	/// </summary>
	private void Awake()
	{
		this._mainMenuManager = base.GetComponent<MainMenuManager>();
	}

	private void Update()
	{
		// While a send is running, the music eases toward silence at 3.5 × deltaTime per frame. At
		// 60 fps each frame removes about 5.8% of the remaining volume, so the volume approaches
		// zero without jumping to it.
		if (this._isSendingCharacterFile)
		{
			this._musicAsrc.volume = Mathf.Lerp(this._musicAsrc.volume, 0f, 3.5f * Time.deltaTime);
			// Every active display model is forced to Idle on layer 0 each frame, so the
			// Select_Character state started on layer 5 plays over a fixed base pose.
			for (int i = 0; i < base.GetComponent<CharacterCreationManager>()._raceDisplayModels.Length; i++)
			{
				if (base.GetComponent<CharacterCreationManager>()._raceDisplayModels[i].isActiveAndEnabled)
				{
					base.GetComponent<CharacterCreationManager>()._raceDisplayModels[i]._raceAnimator.CrossFade("Idle", 0f, 0);
				}
			}
		}
		// These run every frame in this order, so equipment display is rebuilt continuously rather
		// than only when gear changes.
		this.Handle_CameraControl();
		this.Handle_CharacterSelectControl();
		this.Handle_HeaderText();
		this.Handle_EquipDisplays();
	}

	private void Handle_HeaderText()
	{
		// Only the three named conditions set text; any other value leaves the previous header
		// text in place.
		switch (this._mainMenuManager._networkInitCondition)
		{
		case NetworkInitCondition.Singleplayer:
			this._gameModeTypeHeader.text = "Singleplayer";
			return;
		case NetworkInitCondition.Host_Multiplayer:
			this._gameModeTypeHeader.text = "Host Game";
			return;
		case NetworkInitCondition.Join_Multiplayer:
			this._gameModeTypeHeader.text = "Join Game";
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Restores the orbit pivot's world rotation and the main camera's local position to the
	/// serialized defaults, undoing right-mouse orbiting.
	/// </summary>
	public void Reset_CameraRotation()
	{
		this._baseCamTransform.eulerAngles = this._defaultCameraRotation;
		this._mainCamTransform.localPosition = this._defaultCameraPosition;
	}

	private void Handle_CameraControl()
	{
		if (this._mainMenuManager._mainMenuCondition == MainMenuCondition.In_Game)
		{
			return;
		}
		// Past this point the camera is only handled in CharacterSelect or CharacterCreation.
		if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect && MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
		{
			return;
		}
		float altHoriz_input = InputControlManager.current.altHoriz_input;
		// The load effect eases the child camera's local rotation toward a fixed angle at 3.65 ×
		// deltaTime per frame. It sits before the UI-selection check, so it keeps running while a
		// UI element holds focus.
		if (this._loadCameraEffect)
		{
			this._baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation = Quaternion.Lerp(this._baseCamTransform.GetComponentInChildren<Camera>().transform.localRotation, Quaternion.Euler(new Vector3(-80.12f, 180f, 0f)), 3.65f * Time.deltaTime);
		}
		// While any UI element is selected, orbiting is ignored and the cursor state is left
		// unchanged.
		if (EventSystem.current.currentSelectedGameObject != null)
		{
			return;
		}
		// Holding the right mouse button spins the pivot around Y by horizontal input ×
		// sensitivity. For example, input 0.5 × 12.25 gives about 6.1 degrees that frame. The
		// cursor is hidden and locked while held and released on every other frame.
		if (Input.GetKey(KeyCode.Mouse1))
		{
			this._baseCamTransform.Rotate(new Vector3(0f, altHoriz_input * this._cameraSensitivity, 0f));
			Cursor.visible = false;
			Cursor.lockState = CursorLockMode.Locked;
			return;
		}
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
	}

	private void Handle_CharacterSelectControl()
	{
		// Delete-prompt handling is skipped outside CharacterSelect and during a send, so button
		// states stay untouched then.
		if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect || this._isSendingCharacterFile)
		{
			return;
		}
		this.Handle_DeletePrompt();
	}

	/// <summary>
	/// Assumes _raceDisplayModels and _scriptablePlayerRaces are parallel arrays: index j of one
	/// pairs with index j of the other. If no race name matches the profile's tag, every model
	/// stays hidden and _setRaceModelED keeps its previous value.
	/// </summary>
	public void Apply_CharacterSelectDisplay()
	{
		if (this._mainMenuManager._mainMenuCondition != MainMenuCondition.CharacterSelect)
		{
			return;
		}
		ProfileDataManager _pdm = ProfileDataManager._current;
		PlayerAppearance_Profile appearanceProfile = _pdm._characterFile._appearanceProfile;
		CharacterCreationManager ccm = base.GetComponent<CharacterCreationManager>();
		for (int i = 0; i < ccm._raceDisplayModels.Length; i++)
		{
			ccm._raceDisplayModels[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < ccm._scriptablePlayerRaces.Length; j++)
		{
			if (_pdm._characterFile._appearanceProfile._setRaceTag == ccm._scriptablePlayerRaces[j]._raceName)
			{
				ccm._raceDisplayModels[j].gameObject.SetActive(true);
				Update_DisplayModel(ccm._raceDisplayModels[j]);
			}
		}

		// Local function capturing ccm and appearanceProfile. The placeholder _newPA is replaced
		// by what Init_ParamsCheck returns for the saved profile.
		void Update_DisplayModel(PlayerRaceModel _setRaceModel)
		{
			PlayerAppearance_Profile _newPA = new PlayerAppearance_Profile();
			// Stored here so Handle_EquipDisplays knows which model to dress on later frames.
			this._setRaceModelED = _setRaceModel.GetComponent<RaceModelEquipDisplay>();
			_newPA = _setRaceModel._scriptablePlayerRace.Init_ParamsCheck(appearanceProfile);
			_setRaceModel._isCharacterCreationDisplay = false;
			// Stature, colour and customization values are all set before Apply_CharacterDisplay,
			// which then applies them to the model.
			Update_StatureVisuals();
			Update_ColorVisuals();
			Update_CustomizationVisuals();
			_setRaceModel.Apply_CharacterDisplay();
			ccm._characterRefreshEffect.Play();
			// Stop before Play restarts the refresh sound from the beginning even if it is still
			// playing.
			ccm._characterRefreshSound.Stop();
			ccm._characterRefreshSound.Play();

			void Update_StatureVisuals()
			{
				// Width and head width come from the saved profile as is, while height and body
				// weights come from the checked profile returned by Init_ParamsCheck.
				_setRaceModel._armatureTransform.localScale = new Vector3(appearanceProfile._widthWeight, _newPA._heightWeight, 1f);
				_setRaceModel._headBoneTransform.localScale = new Vector3(appearanceProfile._headWidth, 1f, 1f);
				_setRaceModel._muzzleWeight = _newPA._muzzleWeight;
				_setRaceModel._bellyWeight = _newPA._bellyWeight;
				_setRaceModel._bottomWeight = _newPA._bottomWeight;
				_setRaceModel._torsoWeight = _newPA._torsoWeight;
				_setRaceModel._armWeight = _newPA._armWeight;
				_setRaceModel._boobWeight = _newPA._boobWeight;
				_setRaceModel._displayBoobs = appearanceProfile._displayBoobs;
				// With the limit toggle on, only upper bounds apply: belly is capped at 35, and
				// boob and bottom at 40. For example, a bottom weight of 52 becomes 40; negative
				// values pass through unchanged.
				if (SettingsManager._current._limitProportionsToggle.isOn)
				{
					if (_setRaceModel._bellyWeight > 35f)
					{
						_setRaceModel._bellyWeight = 35f;
					}
					if (_setRaceModel._boobWeight > 40f)
					{
						_setRaceModel._boobWeight = 40f;
					}
					if (_setRaceModel._bottomWeight > 40f)
					{
						_setRaceModel._bottomWeight = 40f;
					}
				}
				// The blend shape used for negative bottom weight is index 4, or index 5 when the
				// model has head blend weights.
				int blendIndex = 4;
				if (this._setRaceModelED._hasHeadBlendWeights)
				{
					blendIndex = 5;
				}
				// A negative bottom weight drives the other shape with its magnitude. For example,
				// -20 sets shape 1 to 0 and shape blendIndex to 20. A non-negative weight only
				// zeroes shape blendIndex.
				if (_setRaceModel._bottomWeight < 0f)
				{
					_setRaceModel._baseBodyMesh.SetBlendShapeWeight(1, 0f);
					_setRaceModel._baseBodyMesh.SetBlendShapeWeight(blendIndex, _setRaceModel._bottomWeight * -1f);
				}
				else
				{
					_setRaceModel._baseBodyMesh.SetBlendShapeWeight(blendIndex, 0f);
				}
			}

			void Update_ColorVisuals()
			{
				// The texture index comes from the saved profile, while skin, hair and misc
				// colours come from the checked profile.
				_setRaceModel.SetTextureIndex = appearanceProfile._setTexture;
				_setRaceModel._setSkinColorProfile._hue = _newPA._setSkinColorProfile._hue;
				_setRaceModel._setSkinColorProfile._brightness = _newPA._setSkinColorProfile._brightness;
				_setRaceModel._setSkinColorProfile._contrast = _newPA._setSkinColorProfile._contrast;
				_setRaceModel._setSkinColorProfile._saturation = _newPA._setSkinColorProfile._saturation;
				_setRaceModel._setHairColorProfile._hue = _newPA._hairColorProfile._hue;
				_setRaceModel._setHairColorProfile._brightness = _newPA._hairColorProfile._brightness;
				_setRaceModel._setHairColorProfile._contrast = _newPA._hairColorProfile._contrast;
				_setRaceModel._setHairColorProfile._saturation = _newPA._hairColorProfile._saturation;
				_setRaceModel._hairHueIsBodyHue = _newPA._hairIsBodyColor;
				_setRaceModel._setMiscColorProfile._hue = _newPA._miscColorProfile._hue;
				_setRaceModel._setMiscColorProfile._brightness = _newPA._miscColorProfile._brightness;
				_setRaceModel._setMiscColorProfile._contrast = _newPA._miscColorProfile._contrast;
				_setRaceModel._setMiscColorProfile._saturation = _newPA._miscColorProfile._saturation;
			}

			void Update_CustomizationVisuals()
			{
				_setRaceModel.SetEarIndex = appearanceProfile._setEar;
				_setRaceModel.SetMiscIndex = appearanceProfile._setMisc;
				_setRaceModel.SetTailIndex = appearanceProfile._setTail;
				_setRaceModel.SetHairIndex = appearanceProfile._setHairStyle;
				_setRaceModel.SetEyeIndex = appearanceProfile._setEye;
				_setRaceModel.SetMouthIndex = appearanceProfile._setMouth;
				// Expression is reset after the eye and mouth indices change, so the face reflects
				// the new parts.
				_setRaceModel.Reset_Expression();
			}
		}
	}

	/// <summary>
	/// Runs every frame outside CharacterCreation once a model has been chosen. Helm, weapon and
	/// cape are cleared at the start of each pass, while chest, legs and shield are removed at the
	/// end only if this pass found none.
	/// </summary>
	private void Handle_EquipDisplays()
	{
		if (MainMenuManager._current._mainMenuCondition == MainMenuCondition.CharacterCreation)
		{
			return;
		}
		// Unity's null check covers both an unassigned and a destroyed component.
		if (!this._setRaceModelED)
		{
			return;
		}
		ProfileDataManager _pdm = ProfileDataManager._current;
		PlayerAppearance_Profile appearanceProfile = _pdm._characterFile._appearanceProfile;
		Animator _modelAnimator = this._setRaceModelED.GetComponentInChildren<Animator>();
		this._setRaceModelED.Remove_HelmDisplay();
		this._setRaceModelED.Remove_WeaponDisplay();
		this._setRaceModelED.Remove_CapeDisplay();
		bool _hasChestpiece = false;
		bool _hasLeggings = false;
		bool _hasShield = false;
		ScriptableWeapon scriptableWeapon = null;
		// Unequipped items and names that GameManager cannot locate are skipped.
		for (int i = 0; i < _pdm._characterFile._inventoryProfile.Length; i++)
		{
			if (!_pdm._characterFile._inventoryProfile[i]._isEquipped)
			{
				continue;
			}
			ScriptableItem scriptableItem = GameManager._current.LocateItem(_pdm._characterFile._inventoryProfile[i]._itemName);
			if (!scriptableItem)
			{
				continue;
			}
			if (scriptableItem._itemType == ItemType.GEAR)
			{
				ScriptableEquipment scriptableEquipment = (ScriptableEquipment)scriptableItem;
				if (scriptableEquipment._equipType == ItemEquipType.ARMOR)
				{
					ScriptableArmor scriptableArmor = (ScriptableArmor)scriptableEquipment;
					// Hide flags compare exact types, so a subclass of ScriptableHelm or the other
					// armor classes would not be hidden.
					if (appearanceProfile._hideHelm && scriptableArmor.GetType() == typeof(ScriptableHelm))
					{
						continue;
					}
					if (appearanceProfile._hideCape && scriptableArmor.GetType() == typeof(ScriptableCape))
					{
						continue;
					}
					if (appearanceProfile._hideChest && scriptableArmor.GetType() == typeof(ScriptableChestpiece))
					{
						continue;
					}
					if (appearanceProfile._hideLeggings && scriptableArmor.GetType() == typeof(ScriptableLeggings))
					{
						continue;
					}
					// A non-empty vanity tag swaps the displayed piece for the located vanity
					// item, which is cast to armor.
					if (scriptableArmor.GetType() == typeof(ScriptableHelm) && !string.IsNullOrEmpty(_pdm._characterFile._vanityStruct._helmTag))
					{
						scriptableArmor = (ScriptableArmor)GameManager._current.LocateItem(_pdm._characterFile._vanityStruct._helmTag);
					}
					if (scriptableArmor.GetType() == typeof(ScriptableCape) && !string.IsNullOrEmpty(_pdm._characterFile._vanityStruct._capeTag))
					{
						scriptableArmor = (ScriptableArmor)GameManager._current.LocateItem(_pdm._characterFile._vanityStruct._capeTag);
					}
					if (scriptableArmor.GetType() == typeof(ScriptableChestpiece) && !string.IsNullOrEmpty(_pdm._characterFile._vanityStruct._chestTag))
					{
						scriptableArmor = (ScriptableArmor)GameManager._current.LocateItem(_pdm._characterFile._vanityStruct._chestTag);
					}
					if (scriptableArmor.GetType() == typeof(ScriptableLeggings) && !string.IsNullOrEmpty(_pdm._characterFile._vanityStruct._leggingTag))
					{
						scriptableArmor = (ScriptableArmor)GameManager._current.LocateItem(_pdm._characterFile._vanityStruct._leggingTag);
					}
					// These flags latch true once seen and test the type after any vanity swap.
					if (!_hasChestpiece)
					{
						_hasChestpiece = (scriptableArmor.GetType() == typeof(ScriptableChestpiece));
					}
					if (!_hasLeggings)
					{
						_hasLeggings = (scriptableArmor.GetType() == typeof(ScriptableLeggings));
					}
					this._setRaceModelED.Apply_ArmorDisplay(scriptableArmor);
				}
			}
			// During a send the loop stops here, so weapon and shield display and their hold
			// animations are skipped; armor above is still applied.
			if (this._isSendingCharacterFile)
			{
				continue;
			}
			// A shield uses its vanity replacement if one is set, and is shown taken out with the
			// inventory item's modifier index.
			if (scriptableItem.GetType() == typeof(ScriptableShield))
			{
				ScriptableShield scriptableShield = (ScriptableShield)scriptableItem;
				if (!string.IsNullOrEmpty(_pdm._characterFile._vanityStruct._shieldTag))
				{
					scriptableShield = (ScriptableShield)GameManager._current.LocateItem(_pdm._characterFile._vanityStruct._shieldTag);
				}
				this._setRaceModelED.Apply_ShieldDisplay(scriptableShield, _pdm._characterFile._inventoryProfile[i]._modifierIndex);
				this._setRaceModelED.Display_TakenOutShield(_pdm._characterFile._inventoryProfile[i]._modifierIndex);
				if (!_hasShield)
				{
					_hasShield = true;
				}
			}
			if (scriptableItem.GetType() == typeof(ScriptableWeapon))
			{
				// A weapon is shown only when its alt flag matches the character's alt-weapon
				// state. For example, with the alt set equipped, only items marked as alt weapons
				// are applied.
				if (_pdm._characterFile._inventoryProfile[i]._isAltWeapon && _pdm._characterFile._isAltWeaponEquipped)
				{
					scriptableWeapon = (ScriptableWeapon)scriptableItem;
					this._setRaceModelED.Apply_WeaponDisplay(scriptableWeapon, _pdm._characterFile._inventoryProfile[i]._modifierIndex);
				}
				if (!_pdm._characterFile._inventoryProfile[i]._isAltWeapon && !_pdm._characterFile._isAltWeaponEquipped)
				{
					scriptableWeapon = (ScriptableWeapon)scriptableItem;
					this._setRaceModelED.Apply_WeaponDisplay(scriptableWeapon, _pdm._characterFile._inventoryProfile[i]._modifierIndex);
				}
			}
			// scriptableWeapon persists across iterations, so once a weapon is found, every later
			// item rechecks shield allowance. A shield listed after a weapon that disallows
			// shields is removed again in the same pass.
			if (scriptableWeapon)
			{
				if (!scriptableWeapon.weaponType._allowShield)
				{
					if (_modelAnimator.isActiveAndEnabled)
					{
						_modelAnimator.CrossFade("Hold_None", 0f, 4);
					}
					this._setRaceModelED.Remove_ShieldDisplay();
				}
				else if (_modelAnimator.isActiveAndEnabled && _hasShield)
				{
					_modelAnimator.CrossFade("Hold_Shield", 0f, 4);
				}
			}
		}
		// Dye indices are copied from the profile on every pass after the gear loop.
		this._setRaceModelED._helmDyeIndex = appearanceProfile._helmDyeIndex;
		this._setRaceModelED._chestDyeIndex = appearanceProfile._chestDyeIndex;
		this._setRaceModelED._legsDyeIndex = appearanceProfile._legsDyeIndex;
		this._setRaceModelED._capeDyeIndex = appearanceProfile._capeDyeIndex;
		// Pieces not seen in this pass are taken off the model.
		if (!_hasChestpiece)
		{
			this._setRaceModelED.Remove_ChestPieceDisplay();
		}
		if (!_hasLeggings)
		{
			this._setRaceModelED.Remove_LeggingsDisplay();
		}
		if (!_hasShield)
		{
			this._setRaceModelED.Remove_ShieldDisplay();
		}
	}

	/// <summary>
	/// Creates one list row under the list content with world position zero and unit scale. The row
	/// is tracked in _characterSelectEntries so it can be cleared and locked later.
	/// </summary>
	private CharacterSelectListDataEntry Generate_CharacterSelectListEntry(CharacterFile _characterFile)
	{
		GameObject _entryObject = UnityEngine.Object.Instantiate<GameObject>(this._characterSelectPrefab);
		_entryObject.transform.SetParent(this._characterSelectListContent);
		_entryObject.transform.position = Vector3.zero;
		_entryObject.transform.localScale = Vector3.one;
		CharacterSelectListDataEntry _entry = _entryObject.GetComponent<CharacterSelectListDataEntry>();
		_entry._characterFileData = _characterFile;
		this._characterSelectEntries.Add(_entry);
		return _entry;
	}

	/// <summary>
	/// Opening the prompt focuses the confirm field. Closing it only clears the flag, and
	/// Handle_DeletePrompt then empties the field.
	/// </summary>
	public void Init_DeleteCharacterPrompt(bool isTrue)
	{
		if (isTrue)
		{
			this._characterDeleteConfirmInput.ActivateInputField();
		}
		this._deleteCharacterPrompt = isTrue;
	}

	/// <summary>
	/// Deletes the current profile data through ProfileDataManager, closes the prompt and redraws
	/// the select display.
	/// </summary>
	public void Init_DeleteCharacter()
	{
		ProfileDataManager._current.Delete_ProfileData();
		this._deleteCharacterPrompt = false;
		this.Apply_CharacterSelectDisplay();
	}

	/// <summary>
	/// Each row's _dataID is its index in the array. Rows are appended to existing ones, so
	/// Clear_SelectEntries is needed first to avoid duplicates; an empty array adds nothing.
	/// </summary>
	public void Initalize_CharacterFiles(CharacterFile[] _characterFiles)
	{
		if (_characterFiles.Length == 0)
		{
			return;
		}
		for (int i = 0; i < _characterFiles.Length; i++)
		{
			CharacterSelectListDataEntry characterSelectListDataEntry = this.Generate_CharacterSelectListEntry(_characterFiles[i]);
			characterSelectListDataEntry._dataID = i;
		}
	}

	/// <summary>
	/// Destroys every row object, then empties the list so no destroyed references remain.
	/// </summary>
	public void Clear_SelectEntries()
	{
		for (int i = 0; i < this._characterSelectEntries.Count; i++)
		{
			UnityEngine.Object.Destroy(this._characterSelectEntries[i].gameObject);
		}
		this._characterSelectEntries.Clear();
	}

	/// <summary>
	/// Enter and return buttons lock for 0.95 seconds. Singleplayer and host start hosting, then
	/// call Send_CharacterFile by name after 0.15 seconds, so that method name must stay unchanged.
	/// Joining opens either the Steam lobby list with a lobby request or the join-server element.
	/// The canvas is hidden in every case.
	/// </summary>
	public void Select_CharacterFile()
	{
		base.StartCoroutine(this.Refresh_EnterGameButton());
		NetworkInitCondition networkInitCondition = this._mainMenuManager._networkInitCondition;
		if (networkInitCondition == NetworkInitCondition.Singleplayer)
		{
			this._mainMenuManager.Init_SingleplayerHost();
			base.Invoke("Send_CharacterFile", 0.15f);
		}
		else if (networkInitCondition == NetworkInitCondition.Host_Multiplayer)
		{
			this._mainMenuManager.Init_MultiplayerHost();
			base.Invoke("Send_CharacterFile", 0.15f);
		}
		else if (networkInitCondition == NetworkInitCondition.Join_Multiplayer)
		{
			if (AtlyssNetworkManager._current._steamworksMode)
			{
				LobbyListManager._current.lobbyListWindow_element.isEnabled = true;
				LobbyListManager._current.GetListOfLobbies();
			}
			else
			{
				this._mainMenuManager._joinServerElement.isEnabled = true;
			}
		}
		this._characterSelectCanvasObject.SetActive(false);
	}

	private IEnumerator Refresh_EnterGameButton()
	{
		this._enterGameButton.interactable = false;
		this._returnButton.interactable = false;
		yield return new WaitForSeconds(0.95f);
		this._enterGameButton.interactable = true;
		this._returnButton.interactable = true;
		yield break;
	}

	/// <summary>
	/// Prevents a second send coroutine from starting while one is running.
	/// </summary>
	public void Send_CharacterFile()
	{
		if (this._isSendingCharacterFile)
		{
			return;
		}
		base.StartCoroutine(this.Process_SendCharacterFile());
	}

	/// <summary>
	/// The timeline runs 0.95 + 0.08 + 2.3 = 3.33 seconds until the switch to in-game and the send,
	/// then 0.85 seconds more before the flag clears, about 4.18 seconds in total. Only the first
	/// race matching the tag plays Select_Character.
	/// </summary>
	private IEnumerator Process_SendCharacterFile()
	{
		this._isSendingCharacterFile = true;
		ProfileDataManager _pdm = ProfileDataManager._current;
		CharacterCreationManager _ccm = base.GetComponent<CharacterCreationManager>();
		for (int i = 0; i < _ccm._scriptablePlayerRaces.Length; i++)
		{
			if (_pdm._characterFile._appearanceProfile._setRaceTag == _ccm._scriptablePlayerRaces[i]._raceName)
			{
				_ccm._raceDisplayModels[i]._raceAnimator.CrossFade("Select_Character", 0.1f, 5);
				_ccm._raceDisplayModels[i]._raceAnimator.CrossFade("Idle", 0f, 0);
				break;
			}
		}
		yield return new WaitForSeconds(0.95f);
		// Starts the camera tilt handled in Handle_CameraControl; this coroutine does not turn it
		// off.
		this._loadCameraEffect = true;
		yield return new WaitForSeconds(0.08f);
		this._initSelectEffectObject.SetActive(true);
		yield return new WaitForSeconds(2.3f);
		// The menu condition becomes In_Game before the file data is sent.
		this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.In_Game);
		AtlyssNetworkManager._current._profileDataSender.Client_SendCharacterFileData();
		yield return new WaitForSeconds(0.85f);
		this._isSendingCharacterFile = false;
		yield break;
	}

	/// <summary>
	/// Stops the host only when this process is both server and connected client; the client is
	/// disconnected and the menu returned to MainMenu in every case.
	/// </summary>
	public void Init_DisconnectClient()
	{
		if (NetworkServer.active && NetworkClient.isConnected)
		{
			AtlyssNetworkManager._current.StopHost();
		}
		NetworkClient.Disconnect();
		this._mainMenuManager.Set_MenuCondition((int)MainMenuCondition.MainMenu);
	}

	/// <summary>
	/// Runs every frame in CharacterSelect, so it rewrites these button states each frame. With the
	/// prompt open, everything except confirm is locked, and confirm unlocks only when the typed
	/// text exactly equals the character's nickname. With it closed, create works only for an empty
	/// slot, and delete and enter only for a filled one.
	/// </summary>
	private void Handle_DeletePrompt()
	{
		if (this._deleteCharacterPrompt)
		{
			this._characterCreateButton.interactable = false;
			this._characterDeleteButton.interactable = false;
			this._enterGameButton.interactable = false;
			this._returnButton.interactable = false;
			for (int i = 0; i < this._characterSelectEntries.Count; i++)
			{
				if (this._characterSelectEntries[i]._characterFileSelectButton.interactable)
				{
					this._characterSelectEntries[i]._characterFileSelectButton.interactable = false;
				}
			}
			this._characterDeleteConfirmButton.interactable = (this._characterDeleteConfirmInput.text == ProfileDataManager._current._characterFile._nickName);
			return;
		}
		this._returnButton.interactable = true;
		for (int j = 0; j < this._characterSelectEntries.Count; j++)
		{
			if (!this._characterSelectEntries[j]._characterFileSelectButton.interactable)
			{
				this._characterSelectEntries[j]._characterFileSelectButton.interactable = true;
			}
		}
		this._characterDeleteConfirmInput.text = string.Empty;
		this._characterCreateButton.interactable = ProfileDataManager._current._characterFile._isEmptySlot;
		this._characterDeleteButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
		this._enterGameButton.interactable = !ProfileDataManager._current._characterFile._isEmptySlot;
	}

	private MainMenuManager _mainMenuManager;

	[SerializeField]
	[Header("Character Select Manager")]
	private GameObject _characterSelectPrefab;

	[SerializeField]
	private Transform _characterSelectListContent;

	/// <summary>
	/// Set for the whole send coroutine and read by Update, Handle_CharacterSelectControl and
	/// Handle_EquipDisplays.
	/// </summary>
	private bool _isSendingCharacterFile;

	/// <summary>
	/// Holds every instantiated row; read by Handle_DeletePrompt and emptied by
	/// Clear_SelectEntries.
	/// </summary>
	private readonly List<CharacterSelectListDataEntry> _characterSelectEntries = new List<CharacterSelectListDataEntry>();

	[Header("Character Select / Creation Camera")]
	[SerializeField]
	private Transform _baseCamTransform;

	public Transform _mainCamTransform;

	[Space]
	[SerializeField]
	private Vector3 _defaultCameraRotation = Vector3.zero;

	public Vector3 _defaultCameraPosition = Vector3.zero;

	[Space]
	[SerializeField]
	private float _cameraSensitivity = 12.25f;

	/// <summary>
	/// Once true, the camera keeps easing toward the load angle on every frame in the select or
	/// creation menus.
	/// </summary>
	private bool _loadCameraEffect;

	[Header("UI")]
	public GameObject _characterSelectCanvasObject;

	[SerializeField]
	private Button _characterCreateButton;

	[SerializeField]
	private Button _characterDeleteButton;

	[SerializeField]
	private Button _enterGameButton;

	[SerializeField]
	private Button _returnButton;

	[SerializeField]
	private Text _gameModeTypeHeader;

	[Header("Character Delete Prompt")]
	[SerializeField]
	private Button _characterDeleteConfirmButton;

	[SerializeField]
	private InputField _characterDeleteConfirmInput;

	/// <summary>
	/// Chooses which branch Handle_DeletePrompt applies each frame.
	/// </summary>
	private bool _deleteCharacterPrompt;

	[Header("Character Display")]
	[SerializeField]
	private GameObject _initSelectEffectObject;

	/// <summary>
	/// Equip display of the race model last shown by Apply_CharacterSelectDisplay;
	/// Handle_EquipDisplays does nothing until it is set.
	/// </summary>
	private RaceModelEquipDisplay _setRaceModelED;

	[Header("Audio")]
	[SerializeField]
	private AudioSource _musicAsrc;
}
