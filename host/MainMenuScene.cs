// The start's engine part: the main-menu scene (the game's managers, as the scene file holds them side by side).
using System;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    /// <summary>
    /// Reads an InputField held in a possibly private instance field by reflection, then writes the
    /// default text only when the field is empty, so text that is already there is kept.
    /// </summary>
    static void Set_DefaultText(Component _owner, string _field, string _text)
    {
        InputField _input = (InputField)_owner.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(_owner);
        // string.Empty is compared against the live text; a single space counts as filled and
        // keeps the default out.
        if (_input.text == string.Empty) _input.text = _text;
    }

    /// <summary>The death prompt: its window (a menu element on a panel that it shows while dead) and the release button calling Init_ReleaseSoul.</summary>
    static GameObject Build_DeathPrompt()
    {
        // The manager sits on a root object; the panel, window and release button are its
        // children, so placing the root carries the whole prompt.
        GameObject _prompt = Obj("_deathPromptManager", null, typeof(DeathPromptManager));
        GameObject _panel = Obj("_deathPromptPanel", _prompt, typeof(RectTransform));
        Set(_prompt.GetComponent<DeathPromptManager>(), "_deathPromptElement", Get<MenuElement>(Obj("_deathPromptWindow", _panel, typeof(RectTransform), typeof(CanvasGroup), typeof(MenuElement))));
        Button _release = Get<Button>(Obj("_releaseSoulButton", _prompt, typeof(RectTransform), typeof(Image), typeof(Button)));
        // The click listener goes to the same DeathPromptManager component that the field on the
        // next line points back to.
        _release.onClick.AddListener(_prompt.GetComponent<DeathPromptManager>().Init_ReleaseSoul);
        Set(_prompt.GetComponent<DeathPromptManager>(), "_releaseSoulButton", _release);
        return _prompt;
    }

    /// <summary>
    /// Builds every menu manager object, wires their fields and child widgets, adds pool prefabs
    /// and places the roots; the roots are collected first, so the later loops can find each
    /// manager by its component.
    /// </summary>
    static void Build_MainMenu()
    {
        // network manager, with the components the code finds beside it; it and Steam live on through a return to the menu (their scene is loaded once)
        bool _firstLoad = !AtlyssNetworkManager._current;
        GameObject _network = !_firstLoad ? null : Obj("_networkManager", null, typeof(AtlyssNetworkManager), typeof(MapInstancingManager), typeof(ProfileDataSender), typeof(TelepathyTransport));
        GameObject _console = Obj("_hostConsole", null, typeof(HostConsole), typeof(ConsoleCommandManager));
        GameObject _game = Obj("_gameManager", null, typeof(GameManager), typeof(StatLogics));
        GameObject _menuRoot = Obj("_mainMenuRoot", null);
        // The three menu managers share one object, so every Get on _menu below finds its own
        // component on it.
        GameObject _menu = Obj("_mainMenuManager", _menuRoot, typeof(MainMenuManager), typeof(CharacterSelectManager), typeof(CharacterCreationManager));
        GameObject _cameraRig = Obj("_cameraRig", null, typeof(CameraFunction));
        GameObject _camera = Obj("_mainCamera", _cameraRig, typeof(Camera), typeof(CameraCollision), typeof(WaterCamera), typeof(AudioListener));
        // The "MainCamera" tag is what Camera.main looks up.
        _camera.tag = "MainCamera";
        Get<CameraFunction>(_cameraRig)._mainCamera = Get<Camera>(_camera);
        Get<CameraFunction>(_cameraRig).MyShaker = _camera.AddComponent<MilkShake.Shaker>(); // the camera's shaker with its two shakes
        // CreateInstance yields empty presets, one for the main shake and one for the vertical
        // shake.
        Get<CameraFunction>(_cameraRig).ShakePreset = ScriptableObject.CreateInstance<MilkShake.ShakePreset>();
        Get<CameraFunction>(_cameraRig)._verticalShakePreset = ScriptableObject.CreateInstance<MilkShake.ShakePreset>();
        GameObject _settings = Obj("_settingsManager", null, typeof(SettingsManager), typeof(VisualManager));
        GameObject _tabMenu = Obj("_tabMenu", null, typeof(Canvas), typeof(TabMenu));
        // Order matters: index 0 stats, 1 skills, 2 items, 3 quests, 4 who; the lines below reach
        // the cells only by these indices.
        TabMenuCell[] _cells =
        {
            Get<TabMenuCell>(Obj("_statsCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(StatsMenuCell))),
            Get<TabMenuCell>(Obj("_skillsCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(SkillsMenuCell))),
            Get<TabMenuCell>(Obj("_itemCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(ItemMenuCell))),
            Get<TabMenuCell>(Obj("_questCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(QuestMenuCell))),
            Get<TabMenuCell>(Obj("_whoCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(WhoMenuCell))),
        };
        // The field is set by name through Set, so it can be private on TabMenu.
        Set(Get<TabMenu>(_tabMenu), "_menuCells", _cells);

        // Each entry is a top-level object; the loops below check every root for each manager's
        // component, so this order only decides which root a search meets first.
        GameObject[] _roots =
        {
            _network, _console, _game,
            Obj("_inputControlManager", null, typeof(InputControlManager)),
            _settings, _cameraRig, Build_CameraWaterDetector(_camera),
            Obj("_poolManager", null, typeof(PoolManager)),
            Obj("_profileDataManager", null, typeof(ProfileDataManager)),
            _firstLoad ? Obj("_steamManager", null, typeof(SteamManager), typeof(SteamLobby), typeof(SteamAchievementManager)) : null,
            Obj("_lobbyListManager", null, typeof(LobbyListManager)),
            Obj("_loadSceneManager", null, typeof(Animator), typeof(LoadSceneManager)),
            Obj("_inGameUI", null, typeof(InGameUI), typeof(QuickSwapWeaponGUI)),
            _tabMenu,
            Obj("_gameWorldManager", null, typeof(GameWorldManager)),
            Obj("_dialogManager", null, typeof(DialogManager)),
            Obj("_shopkeepManager", null, typeof(ShopkeepManager)),
            Obj("_itemStorageManager", null, typeof(ItemStorageManager)),
            Obj("_vanityMirrorManager", null, typeof(VanityMirrorManager)),
            Obj("_questSelectionManager", null, typeof(QuestSelectionManager)),
            Obj("_questTrackerManager", null, typeof(QuestTrackerManager)),
            Obj("_zoneSelectionManager", null, typeof(ZoneSelectionManager)),
            Obj("_dungeonPortalManager", null, typeof(DungeonPortalManager)),
            Obj("_actionBarManager", null, typeof(ActionBarManager)),
            Obj("_quickItemActionBar", null, typeof(QuickItemActionBarGUI)),
            Obj("_partyUIManager", null, typeof(PartyUIManager)),
            Obj("_errorPromptTextManager", null, typeof(ErrorPromptTextManager)),
            Obj("_tutorialManager", null, typeof(TutorialManager)),
            Obj("_toolTipManager", null, typeof(CanvasGroup), typeof(ToolTipManager)),
            Obj("_targetInfoDisplayManager", null, typeof(TargetInfoDisplayManager)),
            Obj("_mouseWorldPosition", null, typeof(MouseWorldPosition)),
            Build_DeathPrompt(),
            _menuRoot,
        };
        // The predicate uses the same implicit bool, so the null network and Steam entries on a
        // later load are dropped and later GetComponent calls never see null.
        _roots = Array.FindAll(_roots, _root => _root);

        // the race display models of character creation and select
        CharacterCreationManager _creation = Get<CharacterCreationManager>(_menu);
        _creation._scriptablePlayerRaces = Resources.LoadAll<ScriptablePlayerRace>("_RACE/");
        _creation._raceDisplayModels = new PlayerRaceModel[_creation._scriptablePlayerRaces.Length];
        for (int i = 0; i < _creation._scriptablePlayerRaces.Length; i++)
        {
            // Each race's model prefab is instantiated under the menu object, and its
            // PlayerRaceModel is kept at the same index as its race.
            _creation._raceDisplayModels[i] = UnityEngine.Object.Instantiate(_creation._scriptablePlayerRaces[i]._raceModel, _menu.transform).GetComponent<PlayerRaceModel>();
            _creation._raceDisplayModels[i]._scriptablePlayerRace = _creation._scriptablePlayerRaces[i];
            _creation._raceDisplayModels[i]._isCharacterCreationDisplay = true;
        }

        // the settings window's key-bind buttons, one per input the game binds (buttons and labels are the scene's widgets)
        string[] _inputs = { "Up", "Down", "Left", "Right", "Jump", "Dash", "LockDirection", "Attack", "ChargeAttack", "Block", "Target", "Interact", "PvpFlag", "ResetCamera",
            "SkillSlot01", "SkillSlot02", "SkillSlot03", "SkillSlot04", "SkillSlot05", "SkillSlot06", "Recall", "QuickSwapWeapon", "SheatheWeapon", "Sit",
            "QuickSlot01", "QuickSlot02", "QuickSlot03", "QuickSlot04", "QuickSlot05", "Lexicon", "TabMenu", "StatsTab", "SkillsTab", "ItemTab", "QuestTab", "WhoTab", "HideUI" };
        // The list holds 37 input names; ConvertAll makes one KeyBindButton per name with only its
        // input reference set, in the list's order.
        Set(Get<SettingsManager>(_settings), "keyBindButtons", Array.ConvertAll(_inputs, _input => new KeyBindButton { _inputReference = _input }));

        // character select's camera: a turning base with its camera
        GameObject _selectCamera = Obj("_characterSelectCamera", _menu);
        // The turning base is the empty parent, and the camera below is its child, so turning the
        // base swings the camera around it.
        Set(Get<CharacterSelectManager>(_menu), "_baseCamTransform", _selectCamera.transform);
        Get<CharacterSelectManager>(_menu)._mainCamTransform = Obj("_camera", _selectCamera, typeof(Camera)).transform;

        // the creation screen's add/subtract buttons, one per attribute (filled below)
        Set(_creation, "_addPointButtons", new Button[4]);
        // Both arrays hold four null entries, one per attribute.
        Set(_creation, "_subtractPointButtons", new Button[4]);

        // the inventory tab's 48 item slots, its equip cells and race model displays; the bank's 48 slots
        ItemMenuCell _itemCell = (ItemMenuCell)_cells[2];
        _itemCell._vanityInitEffect = Obj("_vanityInitEffect", _itemCell.gameObject, typeof(ParticleSystem)); // the transmog's burst
        _itemCell._itemSlots = new ItemSlotUI[48];
        // Each of the 48 slots is a child of the item cell with a RectTransform, Image, Button and
        // ItemSlotUI.
        for (int i = 0; i < 48; i++) _itemCell._itemSlots[i] = Get<ItemSlotUI>(Obj("_itemSlot_" + i, _itemCell.gameObject, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ItemSlotUI)));
        // A slot's ID is its index in this list: Helm 0, Chest 1, and so on to Shield 7, with "Alt
        // Weapon" at 6.
        string[] _equipTags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Weapon", "Alt Weapon", "Shield" };
        EquipUISlot[] _equipSlots = new EquipUISlot[_equipTags.Length];
        for (int i = 0; i < _equipTags.Length; i++)
        {
            _equipSlots[i] = Get<EquipUISlot>(Obj("_equipSlot_" + _equipTags[i], _itemCell.gameObject, typeof(RectTransform), typeof(EquipUISlot)));
            _equipSlots[i]._equipSlot_tag = _equipTags[i];
            _equipSlots[i]._equipSlot_ID = i;
        }
        // The finished slot array is handed over by name, as the field may not be public.
        Set(_itemCell, "_equipSlots", _equipSlots);
        // This makes a second set of race models, parented under the item cell for the inventory
        // view, one per loaded race.
        _itemCell._playerRaceModelDisplays = new PlayerRaceModel[_creation._scriptablePlayerRaces.Length];
        for (int i = 0; i < _creation._scriptablePlayerRaces.Length; i++)
        {
            _itemCell._playerRaceModelDisplays[i] = UnityEngine.Object.Instantiate(_creation._scriptablePlayerRaces[i]._raceModel, _itemCell.transform).GetComponent<PlayerRaceModel>();
            _itemCell._playerRaceModelDisplays[i]._scriptablePlayerRace = _creation._scriptablePlayerRaces[i];
        }
        // The root holding the storage manager gets one container of 48 slots, each marked as a
        // storage slot, and the container's transform goes to the manager.
        foreach (GameObject _root in _roots)
            if (_root.GetComponent<ItemStorageManager>())
            {
                GameObject _bank = Obj("_slotContainer", _root);
                for (int i = 0; i < 48; i++) Get<ItemSlotUI>(Obj("_storageSlot_" + i, _bank, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ItemSlotUI)))._isStorageSlot = true;
                Set(_root.GetComponent<ItemStorageManager>(), "_slotContainer", _bank.transform);
            }

        // the quest tab's log slots (one per quest the log holds) and its reward entries
        Set(_cells[3], "_questMenuCellSlots", new QuestMenuCellSlot[5]);
        Set(_cells[3], "_itemRewardDataEntries", new ItemListDataEntry[4]);

        // list entries and widgets the managers instantiate
        Entry(Get<CharacterSelectManager>(_menu), "_characterSelectPrefab", typeof(CharacterSelectListDataEntry));
        Entry(_cells[0], "_listDataObject_prefab", typeof(Animator), typeof(AttributeListDataEntry));
        Entry(_cells[1], "_listDataObject_prefab", typeof(SkillListDataEntry));
        Entry(_cells[2], "_listDataObject_prefab", typeof(ItemListDataEntry));
        Entry(_cells[4], "_listDataObject_prefab", typeof(WhoListDataEntry));
        Entry(Get<HostConsole>(_console), "_peerListDataEntryPrefab", typeof(HC_PeerListEntry));
        Entry(Get<HostConsole>(_console), "_instanceListDataEntryPrefab", typeof(HC_InstanceListEntry));
        // Every root is tested against every manager type, so a root holding several of these
        // components gets each of their entries.
        foreach (GameObject _root in _roots)
        {
            if (_root.GetComponent<ItemStorageManager>()) Entry(_root.GetComponent<ItemStorageManager>(), "_storageEntryPrefab", typeof(ItemListDataEntry));
            if (_root.GetComponent<ShopkeepManager>()) Entry(_root.GetComponent<ShopkeepManager>(), "_listDataPrefab", typeof(ShopListDataEntry));
            if (_root.GetComponent<QuestSelectionManager>()) Entry(_root.GetComponent<QuestSelectionManager>(), "_questSelectionPrefab", typeof(MenuElement), typeof(QuestListDataEntry));
            if (_root.GetComponent<QuestTrackerManager>()) Entry(_root.GetComponent<QuestTrackerManager>(), "_questTrackPrefab", typeof(QuestTrackElement));
            if (_root.GetComponent<InGameUI>()) Entry(_root.GetComponent<InGameUI>(), "_conditionIconPrefab", typeof(ConditionListDataEntry));
            if (_root.GetComponent<TargetInfoDisplayManager>()) Entry(_root.GetComponent<TargetInfoDisplayManager>(), "_conditionIconPrefab", typeof(ConditionListDataEntry));
            // The lobby list takes a prefab from Build_LobbyDataEntry rather than the generic
            // Entry call.
            if (_root.GetComponent<LobbyListManager>()) Set(_root.GetComponent<LobbyListManager>(), "_lobbyListEntryPrefab", Build_LobbyDataEntry());
            if (_root.GetComponent<DialogManager>()) Entry(_root.GetComponent<DialogManager>(), "_selectionButtonPrefab", typeof(Button));
            if (_root.GetComponent<ZoneSelectionManager>()) Entry(_root.GetComponent<ZoneSelectionManager>(), "_zoneSelectPrefab", typeof(ZoneSelectionEntry));
            if (_root.GetComponent<QuickItemActionBarGUI>())
            {
                QuickItemActionBarGUI _bar = _root.GetComponent<QuickItemActionBarGUI>();
                // The loop fills the array the component already holds, so its existing length
                // sets how many quick slots are made; a zero-length array makes none.
                for (int i = 0; i < _bar._quickItemSlots.Length; i++) _bar._quickItemSlots[i] = Get<QuickItemSlot>(Obj("_quickItemSlot_" + i, _root, typeof(RectTransform), typeof(MenuElement), typeof(QuickItemSlot)));
            }
            if (_root.GetComponent<ActionBarManager>()) // six skill slots, each its own transform with an icon glow
            {
                ActionBarManager _bar = _root.GetComponent<ActionBarManager>();
                // The slot count comes from the length of the transform array already on the
                // manager, and each transform entry is then replaced by the new slot's
                // RectTransform.
                ActionSlot[] _slots = new ActionSlot[_bar._actionSlotTransforms.Length];
                for (int i = 0; i < _slots.Length; i++)
                {
                    _slots[i] = Get<ActionSlot>(Obj("_actionSlot_" + i, _root, typeof(RectTransform), typeof(ActionSlot)));
                    // Each slot gets an _iconGlow child with a CanvasGroup.
                    Obj("_iconGlow", _slots[i].gameObject, typeof(RectTransform), typeof(CanvasGroup));
                    _bar._actionSlotTransforms[i] = _slots[i].GetComponent<RectTransform>();
                }
                Set(_bar, "_actionSlots", _slots);
            }
        }
        // Array.Find returns the first root with a PoolManager; this sets a new pool list holding
        // only the damage-number pool, so it must run before the loop below adds to it.
        Set(Array.Find(_roots, r => r.GetComponent<PoolManager>()).GetComponent<PoolManager>(), "objectPools", new System.Collections.Generic.List<ObjectPool> { new ObjectPool { _poolTag = "damageNumber", _spawnedPrefab = Build_FloatingText() } });
        // Ten more pools follow, each tagged with its effect name, giving eleven pools in all; Add
        // works only on the list set on the line above.
        foreach (string _effect in new[] { "hurtCloud", "blockHit", "parryHit", "critHit", "missHit", "absorbHit", "wallHit", "deAggro", "coinPickup", "angelaTearEffect" }) // the pooled hit and spawn effects: particles with their sound
        {
            GameObject _prefab = Prefab("_effect_" + _effect, typeof(ParticleSystem), typeof(AudioSource));
            StandIn.MakePrefab(_prefab);
            // The PoolManager root is found again on each pass of the loop.
            Array.Find(_roots, r => r.GetComponent<PoolManager>()).GetComponent<PoolManager>().objectPools.Add(new ObjectPool { _poolTag = _effect, _spawnedPrefab = _prefab });
        }

        // Only the first load sets up the network manager, as _network is null otherwise.
        if (_firstLoad)
        {
            AtlyssNetworkManager _manager = Get<AtlyssNetworkManager>(_network);
            _manager._steamworksMode = _steamworksMode; // before MainMenuManager.Awake reads it
            // The network object library and the player prefab are built only here, once per run.
            _manager._networkObjectLibrary = Build_NetworkPrefabs();
            _manager.playerPrefab = Build_PlayerPrefab();
            Get<MapInstancingManager>(_network)._hubMap = _hubMap;
        }
        // StatLogics is filled from its resource path before GameManager takes the reference on
        // the next line.
        StandIn.Fill(Get<StatLogics>(_game), "_GAME/StatLogics");
        Get<GameManager>(_game)._statLogics = Get<StatLogics>(_game);
        Wire(_roots, typeof(MenuElement), typeof(TooltipElement), typeof(SkillToolTip), typeof(ItemToolTip), typeof(EquipToolTip));
        foreach (GameObject _root in _roots) Fill_Slots(_root);
        foreach (GameObject _root in _roots)
            if (_root.GetComponent<InGameUI>()) // one title gradient per zone type
                Set(_root.GetComponent<InGameUI>(), "_zoneTypeGradients", Array.ConvertAll(Enum.GetNames(typeof(ZoneType)), _n => ScriptableObject.CreateInstance<TMPro.TMP_ColorGradient>()));
        StandIn.Place(_roots);
        // The host console gets linked after the roots are placed.
        Link_HostConsole(Get<HostConsole>(_console));
        // the host window's fields as the scene holds them, until a saved host profile fills them
        Set_DefaultText(Get<MainMenuManager>(_menu), "_serverNameInput", "Atlyss Server");
        // "16" matches the maximum of the lobby size slider set below.
        Set_DefaultText(Get<MainMenuManager>(_menu), "_serverMaxConnectionsInput", "16");
        // the Steam lobby host window's size slider: 2..16 players, whole numbers
        Slider _lobbySize = LobbyListManager._current._lobbyMaxConnectionSlider;
        // The slider's range is 2 to 16, and wholeNumbers keeps its value to integers.
        _lobbySize.wholeNumbers = true; _lobbySize.maxValue = 16; _lobbySize.minValue = 2;
        // the camera settings sliders with their ranges and the profile's defaults, as the scene holds them, until a saved settings file fills them
        SettingsManager _settingsManager = Get<SettingsManager>(_settings);
        // Each tuple is (field, max, value); the minimum stays as it is, so sensitivity runs up to
        // 20 with value 5, smoothing up to 30 with 15, and field of view up to 120 with 90.
        foreach ((string _field, float _max, float _value) in new[] { ("_cameraSensitivitySlider", 20f, 5f), ("_cameraSmoothingSlider", 30f, 15f), ("_cameraFieldOfViewSlider", 120f, 90f) })
        {
            Slider _slider = (Slider)typeof(SettingsManager).GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(_settingsManager);
            _slider.maxValue = _max;
            // The value is set after the maximum because a Slider clamps its value to its range;
            // set first, 90 would be clamped to the old maximum.
            _slider.value = _value;
        }
        // the equip tooltip's compare tab is a text
        EquipToolTip _equipTip = ToolTipManager._current._equipToolTip;
        ((GameObject)typeof(EquipToolTip).GetField("_compareEquipTextTab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(_equipTip)).AddComponent<Text>();
        // a button's label is its child text
        foreach (GameObject _root in _roots)
            foreach (Button _button in _root.GetComponentsInChildren<Button>(true))
                if (!_button.GetComponentInChildren<Text>(true)) Obj("_label", _button.gameObject, typeof(RectTransform), typeof(Text)).SetActive(true);
    }
}
