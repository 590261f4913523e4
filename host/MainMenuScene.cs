// The start's engine part: the main-menu scene (the game's managers, as the scene file holds them side by side).
using System;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    static void Build_MainMenu()
    {
        // network manager, with the components the code finds beside it
        GameObject _network = Obj("_networkManager", null, typeof(AtlyssNetworkManager), typeof(MapInstancingManager), typeof(ProfileDataSender), typeof(TelepathyTransport));
        GameObject _console = Obj("_hostConsole", null, typeof(HostConsole), typeof(ConsoleCommandManager));
        GameObject _game = Obj("_gameManager", null, typeof(GameManager));
        GameObject _menuRoot = Obj("_mainMenuRoot", null);
        GameObject _menu = Obj("_mainMenuManager", _menuRoot, typeof(MainMenuManager), typeof(CharacterSelectManager), typeof(CharacterCreationManager));
        GameObject _camera = Obj("_mainCamera", null, typeof(Camera), typeof(CameraFunction), typeof(CameraCollision), typeof(WaterCamera), typeof(AudioListener));
        _camera.tag = "MainCamera";
        GameObject _settings = Obj("_settingsManager", null, typeof(SettingsManager), typeof(VisualManager));
        GameObject _tabMenu = Obj("_tabMenu", null, typeof(TabMenu));
        TabMenuCell[] _cells =
        {
            Get<TabMenuCell>(Obj("_statsCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(StatsMenuCell))),
            Get<TabMenuCell>(Obj("_skillsCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(SkillsMenuCell))),
            Get<TabMenuCell>(Obj("_itemCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(ItemMenuCell))),
            Get<TabMenuCell>(Obj("_questCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(QuestMenuCell))),
            Get<TabMenuCell>(Obj("_whoCell", _tabMenu, typeof(RectTransform), typeof(MenuElement), typeof(WhoMenuCell))),
        };
        Set(Get<TabMenu>(_tabMenu), "_menuCells", _cells);

        GameObject[] _roots =
        {
            _network, _console, _game, _settings, _camera,
            Obj("_poolManager", null, typeof(PoolManager)),
            Obj("_profileDataManager", null, typeof(ProfileDataManager)),
            Obj("_inputControlManager", null, typeof(InputControlManager)),
            Obj("_steamManager", null, typeof(SteamManager), typeof(SteamLobby), typeof(SteamAchievementManager)),
            Obj("_lobbyListManager", null, typeof(LobbyListManager)),
            Obj("_loadSceneManager", null, typeof(Animator), typeof(LoadSceneManager)),
            Obj("_inGameUI", null, typeof(InGameUI)),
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
            _menuRoot,
        };

        AtlyssNetworkManager _manager = Get<AtlyssNetworkManager>(_network);
        _manager._networkObjectLibrary = Build_NetworkPrefabs();
        _manager.playerPrefab = Build_PlayerPrefab();
        Get<MapInstancingManager>(_network)._hubMap = _hubMap;
        Get<GameManager>(_game)._statLogics = Resources.Load<StatLogics>("_GAME/StatLogics");
        Wire(_roots, typeof(MenuElement));
        StandIn.Place(_roots);
    }
}
