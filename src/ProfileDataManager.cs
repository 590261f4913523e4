/*
 * Stores and restores per-player data on disk: up to fifteen character slots and an item bank as
 * binary files, plus host settings and finished tutorial tags as JSON text. Awake settles the
 * folder; Start then reads every slot into the cached array and hands that array to the character
 * select screen. Set_FileIndex picks which cached file becomes the working file. Save_ProfileData
 * copies live player state into that working file and writes it to the slot's file. Binary reads
 * go through a binder that admits only a fixed list of profile types.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Mirror;
using UnityEngine;

[Serializable]
public class ColorAdjustShader_Profile
{
	[Range(-360f, 360f)]
	public float _hue;

	[Range(0f, 2f)]
	public float _saturation;

	[Range(-1f, 1f)]
	public float _brightness;

	[Range(0f, 2f)]
	public float _contrast;
}
[Serializable]
public class ServerHostSettings_Profile
{
	public string _serverName;

	public string _serverPassword;

	public string _serverMotd;

	public int _maxAllowedConnections;

	public BannedClientParameter[] _banList;
}
[Serializable]
public class ItemStorage_Profile
{
	public ItemData[] _heldItemStorage;
}
[Serializable]
public class Tutorial_Profile
{
	public string[] _tutorialTags = new string[0];
}
public class ProfileDataManager : MonoBehaviour
{
	/// <summary>
	/// Resolves each serialized type name against the assembly that holds CharacterFile, ignoring
	/// the assembly name in the stream, and throws a SerializationException for any type not in the
	/// twelve-entry list, so a read fails rather than building any other type.
	/// </summary>
	private class ProfileFileBinder : SerializationBinder
	{
		private static readonly Type[] _profileTypes = new Type[12]
		{
			typeof(CharacterFile), typeof(PlayerAppearance_Profile), typeof(ColorAdjustShader_Profile), typeof(PlayerStats_Profile),
			typeof(AttributeStruct), typeof(PlayerCasting_SkillsProfile), typeof(SkillStruct), typeof(QuestProgressProfile),
			typeof(QuestProgressStruct), typeof(ItemData), typeof(EquipSyncStruct), typeof(ItemStorage_Profile)
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = typeof(CharacterFile).Assembly.GetType(typeName);
			if (Array.IndexOf(_profileTypes, type) < 0)
			{
				throw new SerializationException("Type not allowed in a profile file: " + typeName);
			}
			return type;
		}
	}

	/// <summary>
	/// Single live instance, set in Awake; any later copy destroys its own GameObject.
	/// </summary>
	public static ProfileDataManager _current;

	[SerializeField]
	private CharacterSelectManager _charSelectManager = null;

	/// <summary>
	/// Folder for every profile file, overwritten in Awake, so a value set in the Inspector is
	/// replaced at runtime.
	/// </summary>
	[Header("Data Pathing / Selection")]
	[SerializeField]
	private string _dataPath = string.Empty;

	[SerializeField]
	private bool _usePersistantDataPath = false;

	/// <summary>
	/// When set, a character file whose stored version differs from Application.version is deleted
	/// on load and its slot shows as empty.
	/// </summary>
	[SerializeField]
	private bool _wipeOnStartup = false;

	private int _selectedFileIndex = 0;

	/// <summary>
	/// Clamps writes to 0 through Length - 1 of the slot array; with fifteen slots, -3 becomes 0
	/// and 20 becomes 14.
	/// </summary>
	public int SelectedFileIndex
	{
		get
		{
			return _selectedFileIndex;
		}
		set
		{
			if (value < 0)
			{
				value = 0;
			}
			if (value > _characterFiles.Length - 1)
			{
				value = _characterFiles.Length - 1;
			}
			_selectedFileIndex = value;
		}
	}

	[Header("Hosting Settings File")]
	public ServerHostSettings_Profile _hostSettingsProfile;

	[Header("Tutorial File")]
	public Tutorial_Profile _tutorialProfile;

	[Header("Item Storage File")]
	public ItemStorage_Profile _itemStorageProfile;

	/// <summary>
	/// Cached slot files, indexed the same way as the characterProfile_N file names.
	/// </summary>
	[Header("Saved Character Files")]
	[SerializeField]
	private CharacterFile[] _characterFiles = new CharacterFile[15];

	/// <summary>
	/// Working file that Save_ProfileData fills and writes; Set_FileIndex points it at an entry of
	/// the cached array.
	/// </summary>
	[Header("Set Character File")]
	public CharacterFile _characterFile;

	private void Awake()
	{
		if (_current == null)
		{
			_current = this;
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// The persistent path is used as is, while the other choice adds a profileCollections
		// subfolder under the application data folder.
		if (_usePersistantDataPath)
		{
			_dataPath = Application.persistentDataPath;
		}
		else
		{
			_dataPath = Application.dataPath + "/profileCollections/";
		}
	}

	/// <summary>
	/// Runs after Awake, so _dataPath is already set when the slots are read.
	/// </summary>
	private void Start()
	{
		Cache_CharacterFiles();
	}

	/// <summary>
	/// Loads every slot index first, then passes the whole array to the select manager in one call.
	/// </summary>
	private void Cache_CharacterFiles()
	{
		for (int i = 0; i < _characterFiles.Length; i++)
		{
			Load_ProfileData(i);
		}
		_charSelectManager.Initalize_CharacterFiles(_characterFiles);
	}

	/// <summary>
	/// Goes through the clamping property, so an out-of-range index selects the nearest slot
	/// instead of throwing, then refreshes the select display.
	/// </summary>
	public void Set_FileIndex(int _i)
	{
		SelectedFileIndex = _i;
		_characterFile = _characterFiles[_selectedFileIndex];
		MainMenuManager._current.GetComponent<CharacterSelectManager>().Apply_CharacterSelectDisplay();
	}

	[ContextMenu("Save Character Profile")]
	public void Save_ProfileData()
	{
		if (!Directory.Exists(_dataPath))
		{
			Directory.CreateDirectory(_dataPath);
		}
		// With a main player present, live component state is copied in. With none, saving goes on
		// only during character creation, and the working file is written exactly as it stands.
		if ((bool)Player._mainPlayer)
		{
			// While the player is still buffering, nothing is written at all, not even the
			// empty-slot flag.
			if (Player._mainPlayer._bufferingStatus)
			{
				return;
			}
			PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
			PlayerInventory _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
			PlayerEquipment _pEquipment = Player._mainPlayer.GetComponent<PlayerEquipment>();
			PlayerCombat _pCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
			PlayerCasting _pCasting = Player._mainPlayer.GetComponent<PlayerCasting>();
			PlayerVisual _pVisual = Player._mainPlayer.GetComponent<PlayerVisual>();
			PlayerQuesting _pQuest = Player._mainPlayer.GetComponent<PlayerQuesting>();
			_characterFile._nickName = Player._mainPlayer._nickname;
			_characterFile._version = Application.version;
			// The stats component writes its own data into the profile; this method copies the
			// other sections field by field.
			_pStats.Apply_ToStatProfile();
			_characterFile._appearanceProfile._hideHelm = _pVisual._playerAppearanceStruct._hideHelm;
			_characterFile._appearanceProfile._hideCape = _pVisual._playerAppearanceStruct._hideCape;
			_characterFile._appearanceProfile._hideChest = _pVisual._playerAppearanceStruct._hideChest;
			_characterFile._appearanceProfile._hideLeggings = _pVisual._playerAppearanceStruct._hideLeggings;
			_characterFile._appearanceProfile._helmDyeIndex = _pVisual._playerAppearanceStruct._helmDyeIndex;
			_characterFile._appearanceProfile._capeDyeIndex = _pVisual._playerAppearanceStruct._capeDyeIndex;
			_characterFile._appearanceProfile._chestDyeIndex = _pVisual._playerAppearanceStruct._chestDyeIndex;
			_characterFile._appearanceProfile._legsDyeIndex = _pVisual._playerAppearanceStruct._legsDyeIndex;
			_characterFile._currency = _pInventory._heldCurrency;
			_characterFile._inventoryProfile = _pInventory._heldItems.ToArray();
			_characterFile._skillsProfile._setSkillsProfile = _pCasting._playerSkillStructs.ToArray();
			_characterFile._skillsProfile._bonusSkillProfile = _pCasting._bonusSkillTags.ToArray();
			_characterFile._isAltWeaponEquipped = _pCombat._isUsingAltWeapon;
			_characterFile._vanityStruct = _pEquipment._vanitySyncStruct;
			// Copies the quest list entry by entry into a fixed-size array; finished quests keep
			// only their dictionary keys.
			QuestProgressStruct[] _questProgressStructs = new QuestProgressStruct[_pQuest._questProgressData.Count];
			for (int i = 0; i < _pQuest._questProgressData.Count; i++)
			{
				_questProgressStructs[i] = _pQuest._questProgressData[i];
			}
			_characterFile._questProgressProfile._questProgressStructs = _questProgressStructs;
			string[] finishedQuests = _pQuest._finishedQuests.Keys.ToArray();
			_characterFile._questProgressProfile._finishedQuests = finishedQuests;
			// Exactly five quick slots are stored, read from the action bar by index, so the bar
			// needs at least five slots.
			string[] _quickItemSlotNames = new string[5];
			for (int j = 0; j < _quickItemSlotNames.Length; j++)
			{
				_quickItemSlotNames[j] = QuickItemActionBarGUI._current._quickItemSlots[j]._setItemName;
			}
			_characterFile._quickItemSlotProfile = _quickItemSlotNames;
			_characterFile._dialogIntroProfile = DialogManager._current._dialogIntroductionTags.ToArray();
			_characterFile._waypointAttunementProfile = Player._mainPlayer._waypointAttunements.ToArray();
		}
		else if (!(MainMenuManager._current._mainMenuCondition == MainMenuCondition.CharacterCreation))
		{
			return;
		}
		// Set only once a write is about to happen, marking the slot as used for the select
		// screen.
		_characterFile._isEmptySlot = false;
		IFormatter formatter = new BinaryFormatter();
		// FileMode.Create replaces any earlier file for this slot, so each save holds only the
		// current state.
		Stream serializationStream = new FileStream(_dataPath + $"/characterProfile_{_selectedFileIndex}", FileMode.Create, FileAccess.Write);
		formatter.Serialize(serializationStream, _characterFile);
		serializationStream.Close();
	}

	[ContextMenu("Load Character Profile")]
	public void Load_ProfileData(int _index)
	{
		// A slot with no file is flagged empty and keeps whatever object was already cached at
		// that index.
		if (!File.Exists(_dataPath + $"/characterProfile_{_index}"))
		{
			_characterFiles[_index]._isEmptySlot = true;
			return;
		}
		IFormatter formatter = new BinaryFormatter { Binder = new ProfileFileBinder() };
		Stream serializationStream = new FileStream(_dataPath + $"/characterProfile_{_index}", FileMode.Open, FileAccess.Read);
		CharacterFile characterFile = (CharacterFile)formatter.Deserialize(serializationStream);
		serializationStream.Close();
		// Version check runs after a full read; if the file is wiped, the cached entry keeps its
		// old object and is only flagged empty.
		if (_wipeOnStartup && characterFile._version != Application.version)
		{
			File.Delete(_dataPath + $"/characterProfile_{_index}");
			_characterFiles[_index]._isEmptySlot = true;
			return;
		}
		// Replaces the cached entry with the newly read object rather than copying into it.
		_characterFiles[_index] = characterFile;
	}

	[ContextMenu("Delete Character Profile")]
	public void Delete_ProfileData()
	{
		if (!File.Exists(_dataPath + $"/characterProfile_{_selectedFileIndex}"))
		{
			return;
		}
		File.Delete(_dataPath + $"/characterProfile_{_selectedFileIndex}");
		// Resets the cached object in place after deleting its file, so every holder of this
		// reference, including _characterFile if it points here, sees the cleared values.
		CharacterFile _clearedFile = _characterFiles[_selectedFileIndex];
		_clearedFile._nickName = string.Empty;
		_clearedFile._currency = 0;
		// Level starts at 1 while points and experience start at 0, and voice pitch resets to 1
		// while body weights reset to 0.
		PlayerStats_Profile statsProfile = new PlayerStats_Profile
		{
			_classID = string.Empty,
			_currentExp = 0,
			_skillPoints = 0,
			_classTier = 0,
			_currentLevel = 1,
			_attributePoints = 0,
			_attributes = new AttributeStruct[0]
		};
		PlayerAppearance_Profile appearanceProfile = new PlayerAppearance_Profile
		{
			_setSkinColorProfile = new ColorAdjustShader_Profile(),
			_hairColorProfile = new ColorAdjustShader_Profile(),
			_miscColorProfile = new ColorAdjustShader_Profile(),
			_setRaceTag = string.Empty,
			_headWidth = 0f,
			_displayBoobs = false,
			_muzzleWeight = 0f,
			_setTexture = 0,
			_voicePitch = 1f,
			_heightWeight = 0f,
			_torsoWeight = 0f,
			_boobWeight = 0f,
			_armWeight = 0f,
			_bellyWeight = 0f,
			_bottomWeight = 0f,
			_setHairStyle = 0,
			_setEar = 0,
			_setEye = 0,
			_setMouth = 0,
			_setTail = 0,
			_setMisc = 0,
			_capeDyeIndex = 0,
			_chestDyeIndex = 0,
			_hairIsBodyColor = false,
			_helmDyeIndex = 0,
			_hideCape = false,
			_hideHelm = false,
			_hideChest = false,
			_hideLeggings = false,
			_legsDyeIndex = 0,
			_widthWeight = 0f
		};
		PlayerCasting_SkillsProfile skillsProfile = new PlayerCasting_SkillsProfile
		{
			_setSkillsProfile = new SkillStruct[0],
			_bonusSkillProfile = new string[0]
		};
		QuestProgressProfile questProgressProfile = new QuestProgressProfile
		{
			_questProgressStructs = new QuestProgressStruct[0],
			_finishedQuests = new string[0]
		};
		_clearedFile._inventoryProfile = new ItemData[0];
		_clearedFile._vanityStruct = default(EquipSyncStruct);
		_clearedFile._quickItemSlotProfile = new string[0];
		_clearedFile._dialogIntroProfile = new string[0];
		_clearedFile._waypointAttunementProfile = new string[0];
		_clearedFile._statsProfile = statsProfile;
		_clearedFile._appearanceProfile = appearanceProfile;
		_clearedFile._skillsProfile = skillsProfile;
		_clearedFile._questProgressProfile = questProgressProfile;
		// Reloads every slot from disk; the deleted slot now has no file and is flagged empty. The
		// select entries are then cleared and rebuilt from the array.
		Cache_CharacterFiles();
		_charSelectManager.Clear_SelectEntries();
		_charSelectManager.Initalize_CharacterFiles(_characterFiles);
	}

	[ContextMenu("Save Item Storage Profile")]
	public void Save_ItemStorageData()
	{
		if (!Directory.Exists(_dataPath))
		{
			Directory.CreateDirectory(_dataPath);
		}
		// Snapshots the storage manager's current item list before writing; any earlier itemBank
		// file is replaced.
		_itemStorageProfile._heldItemStorage = ItemStorageManager._current._itemDatas.ToArray();
		IFormatter formatter = new BinaryFormatter();
		Stream serializationStream = new FileStream(_dataPath + "/itemBank", FileMode.Create, FileAccess.Write);
		formatter.Serialize(serializationStream, _itemStorageProfile);
		serializationStream.Close();
	}

	[ContextMenu("Load Item Storage Profile")]
	public void Load_ItemStorageData()
	{
		// With no bank file, the existing in-memory profile is kept unchanged.
		if (!File.Exists(_dataPath + "/itemBank"))
		{
			return;
		}
		IFormatter formatter = new BinaryFormatter { Binder = new ProfileFileBinder() };
		Stream serializationStream = new FileStream(_dataPath + "/itemBank", FileMode.Open, FileAccess.Read);
		_itemStorageProfile = (ItemStorage_Profile)formatter.Deserialize(serializationStream);
		serializationStream.Close();
	}

	[ContextMenu("Save Host Settings Profile")]
	public void Save_HostSettingsData(ServerHostSettings_Profile _newProfile)
	{
		if (!Directory.Exists(_dataPath))
		{
			Directory.CreateDirectory(_dataPath);
		}
		string contents = JsonUtility.ToJson(_newProfile, prettyPrint: true);
		File.WriteAllText(_dataPath + "/hostSettings.json", contents);
		Load_HostSettingsData();
	}

	[ContextMenu("Load Host Settings Profile")]
	public void Load_HostSettingsData()
	{
		if (!File.Exists(_dataPath + "/hostSettings.json"))
		{
			return;
		}
		string json = File.ReadAllText(_dataPath + "/hostSettings.json");
		_hostSettingsProfile = JsonUtility.FromJson<ServerHostSettings_Profile>(json);
		// Falls back to a fixed name when the stored name is empty or contains an angle bracket.
		if (string.IsNullOrEmpty(_hostSettingsProfile._serverName) || _hostSettingsProfile._serverName.Contains('<') || _hostSettingsProfile._serverName.Contains('>'))
		{
			_hostSettingsProfile._serverName = "Atlyss Server";
		}
		// Clamps the connection limit to 2 through 16; a stored 1 becomes 2 and a stored 40
		// becomes 16.
		if (_hostSettingsProfile._maxAllowedConnections < 2)
		{
			_hostSettingsProfile._maxAllowedConnections = 2;
		}
		if (_hostSettingsProfile._maxAllowedConnections > 16)
		{
			_hostSettingsProfile._maxAllowedConnections = 16;
		}
		// Settings go to the main menu first and then to the network manager, which receives the
		// clamped values.
		MainMenuManager._current.Load_HostSettings();
		AtlyssNetworkManager._current._serverName = _hostSettingsProfile._serverName;
		AtlyssNetworkManager._current._serverPassword = _hostSettingsProfile._serverPassword;
		AtlyssNetworkManager._current._serverMotd = _hostSettingsProfile._serverMotd;
		AtlyssNetworkManager._current.maxConnections = _hostSettingsProfile._maxAllowedConnections;
		// Ban entries are added to the network manager's existing list rather than replacing it,
		// so loading twice adds the same entries again.
		if (_hostSettingsProfile._banList != null)
		{
			for (int i = 0; i < _hostSettingsProfile._banList.Length; i++)
			{
				AtlyssNetworkManager._current._bannedClientList.Add(_hostSettingsProfile._banList[i]);
			}
		}
	}

	[ContextMenu("Save Tutorial Profile")]
	public void Save_TutorialData()
	{
		if (!Directory.Exists(_dataPath))
		{
			Directory.CreateDirectory(_dataPath);
		}
		// Writes a fresh profile built from the tutorial manager's finished tags, replacing any
		// earlier file.
		Tutorial_Profile tutorial_Profile = new Tutorial_Profile();
		tutorial_Profile._tutorialTags = TutorialManager._current._finishedTutorialTags.ToArray();
		string contents = JsonUtility.ToJson(tutorial_Profile, prettyPrint: true);
		File.WriteAllText(_dataPath + "/tutorialProfile.json", contents);
	}

	[ContextMenu("Load Tutorial Profile")]
	public void Load_TutorialData()
	{
		if (!File.Exists(_dataPath + "/tutorialProfile.json"))
		{
			return;
		}
		string json = File.ReadAllText(_dataPath + "/tutorialProfile.json");
		_tutorialProfile = JsonUtility.FromJson<Tutorial_Profile>(json);
		// Adds the stored tags to the manager's collection without clearing it first, so tags
		// already there stay.
		for (int i = 0; i < _tutorialProfile._tutorialTags.Length; i++)
		{
			TutorialManager._current._finishedTutorialTags.Add(_tutorialProfile._tutorialTags[i]);
		}
	}
}
