// The start's engine part: a map scene holds its MapInstance with spawn points and zone type, and the pieces the game uses there.
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameScene
{
    /// <summary>
    /// Sets up one loaded map scene, choosing its name, zone type and pieces by comparing the scene
    /// path with the four map paths.
    /// </summary>
    static void Build_Map(Scene _scene)
    {
        GameObject _map = Obj("_mapInstance", null, typeof(NetworkIdentity), typeof(MapInstance));
        MapInstance _instance = Get<MapInstance>(_map);
        // A path that matches none of the hub, field or arena paths falls through to "Crescent
        // Grove" here and to ZoneType.Dungeon on the next line; for example, the field path gives
        // "Outer Sanctum" with ZoneType.Field.
        _instance._mapName = _scene.path == _hubMap ? "Sanctum" : _scene.path == _fieldMap ? "Outer Sanctum" : _scene.path == _arenaMap ? "Sanctum Arena" : "Crescent Grove";
        _instance._zoneType = _scene.path == _hubMap ? ZoneType.Safe : _scene.path == _fieldMap ? ZoneType.Field : _scene.path == _arenaMap ? ZoneType.Arena : ZoneType.Dungeon;
        _instance._isHubMap = _scene.path == _hubMap;
        _instance._instanceSpawnPoints = new List<SpawnPoint>();
        foreach (string _tag in new[] { "startPoint", "respawnPoint" })
        {
            SpawnPoint _point = Get<SpawnPoint>(Obj("_spawnPoint_" + _tag, _map, typeof(SpawnPoint)));
            _point._spawnPointTag = _tag;
            Set(_point, "_mapInstance", _instance); // the spawn point adds itself to its map in OnEnable
        }
        // Only the field map gets the slime spawner and chest.
        if (_scene.path == _fieldMap) Build_FieldCombat();
        // Build_BehaviorCreeps checks the path itself and builds creeps only for the arena and
        // field maps.
        Build_BehaviorCreeps(_scene.path);
        if (_instance._isHubMap) // the recall portal that returns a recalled player to the field
        {
            GameObject _portal = Obj("_recallPortal", _map, typeof(BoxCollider), typeof(RecallPortal));
            _portal.layer = LayerMask.NameToLayer("Interactable"); // what the player's interact searches
            Get<BoxCollider>(_portal).isTrigger = true;
            Set(Get<RecallPortal>(_portal), "_triggerCollider", Get<BoxCollider>(_portal));
            Fill_Slots(_portal);
        }
        // The pattern manager is added to the same map object and reads the spawn points made
        // above.
        if (_scene.path == _dungeonMap) Build_DungeonPatterns(_map);
        Build_WorldPieces(_scene, _instance);
        StandIn.Place(_map);
        // The ground is built separately from the map and placed by its own call.
        Build_Ground();
        // The hub's pieces sit on a ring six units from the origin, with the two map portals at
        // twelve; each caption matches the _mapName the target path gets above.
        if (_scene.path == _hubMap)
        {
            Build_Merchant(new Vector3(6f, 0f, 0f));
            Build_DialogObject("dialog_itemBank", new Vector3(-6f, 0f, 0f));
            Build_DialogObject("dialog_vanityMirror", new Vector3(0f, 0f, -6f));
            Build_Portal("_portal_field", new Vector3(-12f, 0f, 0f), _fieldMap, "Outer Sanctum", PortalType.NORMAL);
            Build_Portal("_portal_dungeon", new Vector3(0f, 0f, -12f), _dungeonMap, "Crescent Grove", PortalType.DUNGEON);
            Build_WorldPortal(new Vector3(0f, 0f, 6f));
            Build_LexiconTrigger(new Vector3(-6f, 0f, 6f), "The Sanctum portal stones answer only to attuned travelers.");
        }
        else if (_scene.path == _fieldMap)
        {
            // The field's portal back leads to the hub path, with the hub's name as its caption.
            Build_Portal("_portal_hub", new Vector3(-6f, 0f, 0f), _hubMap, "Sanctum", PortalType.NORMAL);
            Build_Waypoint(new Vector3(0f, 0f, 6f), "mapData_field");
        }
    }

    /// <summary>A collider the player's interaction sphere finds (layer "Interactable").</summary>
    static void Interactable(GameObject _obj)
    {
        // The object's existing collider is reused when it has one; if not, a SphereCollider is
        // added, and in both cases it is made a trigger.
        _obj.layer = LayerMask.NameToLayer("Interactable");
        // GetComponent returns a Unity null when nothing is found, which the overloaded != on the
        // next line treats as null.
        Collider _collider = _obj.GetComponent<Collider>();
        (_collider != null ? _collider : _obj.AddComponent<SphereCollider>()).isTrigger = true;
    }

    /// <summary>A portal to another map: a normal one teleports on interact; a dungeon one talks first (its dialog opens the difficulty panel).</summary>
    static Portal Build_Portal(string _name, Vector3 _position, string _toScene, string _caption, PortalType _type)
    {
        GameObject _obj = Obj(_name, null, typeof(NetworkIdentity), typeof(Portal));
        Portal _portal = Get<Portal>(_obj);
        // Every portal gets the same level limits; only the type, target scene and caption change
        // between calls.
        _portal._scenePortal = new ScenePortalData { _portalType = _type, _subScene = _toScene, _portalCaptionTitle = _caption, _normalLevelRequirement = 1, _maxNormalLevel = 10, _maxEasyLevel = 5, _hardLevelRequirement = 1, _maxHardLevel = 20 };
        _portal._openPortalIfQuestComplete = _portal._openPortalIfOnQuest = false; // no quest attunement (as OnValidate leaves it)
        // A normal portal becomes interactable itself; any other type gets a child dialog trigger
        // holding the dungeon-portal dialog, and only that child is on the Interactable layer.
        if (_type == PortalType.NORMAL) Interactable(_obj);
        else
        {
            GameObject _trigger = Obj("_dialogTrigger", _obj, typeof(SphereCollider), typeof(AudioSource), typeof(DialogTrigger));
            Interactable(_trigger);
            Get<DialogTrigger>(_trigger)._scriptDialogData = Resources.Load<ScriptableDialogData>("_NPC/dialog_dungeonPortal");
            Get<DialogTrigger>(_trigger)._voxAsrc = Get<AudioSource>(_trigger);
        }
        _obj.transform.position = _position; // its parts move with it
        StandIn.Place(_obj);
        return _portal;
    }

    /// <summary>The hub's world portal: its destinations are the map data the game allocates from Resources.</summary>
    static WorldPortal Build_WorldPortal(Vector3 _position)
    {
        // The sphere collider is added up front, so Interactable reuses it instead of adding
        // another.
        GameObject _obj = Obj("_worldPortal", null, typeof(NetworkIdentity), typeof(SphereCollider), typeof(AudioSource), typeof(WorldPortal));
        _obj.transform.position = _position;
        Interactable(_obj);
        WorldPortal _portal = Get<WorldPortal>(_obj);
        // The collider is assigned before Allocate_PortalData is called on the next line.
        Set(_portal, "_worldPortalCollider", Get<SphereCollider>(_obj));
        _portal.Allocate_PortalData();
        StandIn.Place(_obj);
        return _portal;
    }

    /// <summary>A world-portal waypoint the player attunes by walking into it.</summary>
    static WorldPortalWaypoint Build_Waypoint(Vector3 _position, string _mapData)
    {
        // The waypoint's trigger stays on its default layer, not on Interactable, and is found by
        // walking into it.
        GameObject _obj = Obj("_waypoint_" + _mapData, null, typeof(SphereCollider), typeof(WorldPortalWaypoint));
        _obj.transform.position = _position;
        Get<SphereCollider>(_obj).isTrigger = true;
        // The map data loads from the world-portal folder by the name given, for example
        // "mapData_field".
        Get<WorldPortalWaypoint>(_obj)._scriptMapData = Resources.Load<ScriptableMapData>("_PREFAB/_ENTITY/_PORTAL/_WORLDPORTAL/" + _mapData);
        StandIn.Place(_obj);
        return Get<WorldPortalWaypoint>(_obj);
    }

    /// <summary>A lore hint the player's lexicon picks up when walking by.</summary>
    static LexiconTrigger Build_LexiconTrigger(Vector3 _position, string _info)
    {
        GameObject _obj = Obj("_lexiconTrigger", null, typeof(SphereCollider), typeof(LexiconTrigger));
        _obj.transform.position = _position;
        // The hint text goes into the trigger's field by name.
        Set(Get<LexiconTrigger>(_obj), "_lexiconInfo", _info);
        StandIn.Place(_obj);
        return Get<LexiconTrigger>(_obj);
    }

    /// <summary>The dungeon's PatternInstanceManager beside its MapInstance: one pattern (its container, spawn point) and the boss spawner.</summary>
    static void Build_DungeonPatterns(GameObject _map)
    {
        // The pattern manager goes on the map object itself, next to the MapInstance that points
        // back to it.
        PatternInstanceManager _patterns = _map.AddComponent<PatternInstanceManager>();
        _map.GetComponent<MapInstance>()._patternInstance = _patterns;
        // The container and everything built under it make up the pattern's one room.
        GameObject _container = Obj("PATTERN CONTAINER #0", _map);
        Obj("_patternRoom", _container, typeof(PatternInstanceObject));
        // Array.Find searches the map's children, including inactive ones, for each tag; if a tag
        // is missing it yields null.
        _patterns._instancePatterns = new[] { new InstancePattern { _patternTag = "INSTANCE PATTERN #0", _patternContainerObject = _container,
            _setSpawnPoint = System.Array.Find(_map.GetComponentsInChildren<SpawnPoint>(true), _p => _p._spawnPointTag == "startPoint"),
            _setRespawnPoint = System.Array.Find(_map.GetComponentsInChildren<SpawnPoint>(true), _p => _p._spawnPointTag == "respawnPoint") } };
        // the pattern's dungeon key and the locked door it opens (interact triggers wired to them, as the scene's events are)
        GameObject _key = Obj("_dungeonKey", _container, typeof(NetworkIdentity), typeof(SphereCollider), typeof(NetTrigger), typeof(DungeonKey));
        _key.transform.position = new Vector3(4f, 0f, 0f);
        GameObject _door = Obj("_lockedDoor", _container, typeof(NetworkIdentity), typeof(SphereCollider), typeof(NetTrigger), typeof(DoorTrigger));
        _door.transform.position = new Vector3(-4f, 0f, 0f);
        NetTrigger _keyTrigger = Get<NetTrigger>(_key), _doorTrigger = Get<NetTrigger>(_door);
        _keyTrigger._requireInteractionKey = _doorTrigger._requireInteractionKey = _doorTrigger._requireDungeonKey = true;
        // Each UnityEvent has one listener: picking up the key, or opening the door on the server.
        var _pickup = new UnityEngine.Events.UnityEvent(); _pickup.AddListener(Get<DungeonKey>(_key).Init_PickupKey);
        var _open = new UnityEngine.Events.UnityEvent(); _open.AddListener(Get<DoorTrigger>(_door).Server_OpenDoor);
        Set(_keyTrigger, "_OnTriggerEvent", _pickup);
        Set(_doorTrigger, "_OnTriggerEvent", _open);
        Set(_keyTrigger, "_oneTimeOnly", true);
        Set(_doorTrigger, "_oneTimeOnly", true);
        // The puzzles and the push block are built inside the same pattern container.
        Build_Puzzles(_container);
        ScriptableLootTable _loot = Resources.Load<ScriptableLootTable>("_LOOT/lootTable_chest");
        // The chained assignment makes both fields refer to the same three-entry array, with one
        // shared table for every difficulty.
        _patterns._difficultyChestLootTables = _patterns._difficultyBreakableLootTables = new[] { _loot, _loot, _loot }; // one per difficulty
        // The boss chest is parented to the map, not the container; Build_BossRoom then moves it
        // to the boss room.
        GameObject _bossChest = Obj("_bossLootChest", _map, typeof(NetworkIdentity), typeof(BoxCollider), typeof(ItemDropEntity_Chest));
        Interactable(_bossChest);
        _patterns._bossLootChest = Get<ItemDropEntity_Chest>(_bossChest);
        CreepSpawner _boss = Build_BossRoom(_container, _patterns._bossLootChest);
        // Every difficulty uses the same boss spawner returned by the boss room.
        _patterns._bossSpawner = _patterns._normalBossSpawner = _patterns._hardBossSpawner = _boss;
        Set(_patterns._bossLootChest, "_interactableCollider", Get<BoxCollider>(_bossChest));
        // The chest's visual scaler is a LerpScale on a child model object.
        Set(_patterns._bossLootChest, "_visualScaler", Get<LerpScale>(Obj("_chestModel", _bossChest, typeof(LerpScale))));
        _patterns._normalBossLootTable = _patterns._hardBossLootTable = _loot;
    }

    /// <summary>The pattern's puzzle pieces: a floor switch whose NetTrigger opens (and on release closes) a door, and a breakable pot.</summary>
    static void Build_Puzzles(GameObject _container)
    {
        // The door carries its own NetTrigger: its on-event opens the door and its off-event
        // closes it.
        GameObject _door = Obj("_switchDoor", _container, typeof(NetworkIdentity), typeof(NetTrigger), typeof(DoorTrigger));
        _door.transform.position = new Vector3(0f, 0f, -8f);
        var _open = new UnityEngine.Events.UnityEvent(); _open.AddListener(Get<DoorTrigger>(_door).Server_OpenDoor);
        var _close = new UnityEngine.Events.UnityEvent(); _close.AddListener(Get<DoorTrigger>(_door).Server_CloseDoor);
        Set(Get<NetTrigger>(_door), "_OnTriggerEvent", _open);
        Set(Get<NetTrigger>(_door), "_OffTriggerEvent", _close);
        GameObject _switch = Obj("_floorSwitch", _container, typeof(NetworkIdentity), typeof(BoxCollider), typeof(Animator), typeof(ParticleSystem), typeof(FloorSwitch));
        _switch.transform.position = new Vector3(0f, 0f, 8f);
        Get<BoxCollider>(_switch).isTrigger = true;
        FloorSwitch _floorSwitch = Get<FloorSwitch>(_switch);
        // The floor switch drives the door's NetTrigger, not one on itself, which ties the
        // switch's press and release to the door.
        Set(_floorSwitch, "_netTrigger", Get<NetTrigger>(_door));
        Set(_floorSwitch, "_floorSwitchAnim", Get<Animator>(_switch));
        Set(_floorSwitch, "_switchParticle", Get<ParticleSystem>(_switch));
        // The pressed and unpressed sounds are separate AudioSources on their own child objects.
        Set(_floorSwitch, "_aSrc_pressed", Get<AudioSource>(Obj("_aSrc_pressed", _switch, typeof(AudioSource))));
        Set(_floorSwitch, "_aSrc_unpressed", Get<AudioSource>(Obj("_aSrc_unpressed", _switch, typeof(AudioSource))));
        GameObject _pot = Obj("_breakablePot", _container, typeof(NetworkIdentity), typeof(SphereCollider), typeof(AudioSource), typeof(ItemDropEntity), typeof(BreakableObject)); // its drop, filled by difficulty
        _pot.transform.position = new Vector3(8f, 0f, 8f);
        Set(Get<BreakableObject>(_pot), "_breakableCollider", Get<SphereCollider>(_pot));
        Set(Get<BreakableObject>(_pot), "_scriptLootTable", Resources.Load<ScriptableLootTable>("_LOOT/lootTable_chest")); // what it drops when broken
        // The pot's visual is an empty child object, handed over by name.
        Set(Get<BreakableObject>(_pot), "_objectVisualObject", Obj("_potMesh", _pot));
        Set(Get<BreakableObject>(_pot), "_breakEffect", Get<ParticleSystem>(Obj("_breakEffect", _pot, typeof(ParticleSystem))));
        // The push block and its nav tiles go into the same pattern container.
        Build_PushBlock(_container);
    }

    /// <summary>The hub's one merchant NPC: a FriendlyNPCBehavior with its DialogTrigger (on the Interactable layer) holding the merchant dialog.</summary>
    static FriendlyNPCBehavior Build_Merchant(Vector3 _position)
    {
        GameObject _npc = Obj("_npc_merchant", null, typeof(NetworkIdentity), typeof(FriendlyNPCBehavior));
        FriendlyNPCBehavior _behavior = Get<FriendlyNPCBehavior>(_npc);
        Set(_behavior, "_npcName", "Merchant");
        // _hasNavigation is false, so the merchant is set up without navigation.
        Set(_behavior, "_hasNavigation", false);
        Set(_behavior, "_nameTagElement", Get<NameTagElement>(Obj("_nameTag", _npc, typeof(NameTagElement))));
        GameObject _trigger = Obj("_dialogTrigger", _npc, typeof(SphereCollider), typeof(AudioSource), typeof(DialogTrigger));
        // Only the dialog trigger child is on the Interactable layer, so the player's interaction
        // finds it rather than the NPC root.
        _trigger.layer = LayerMask.NameToLayer("Interactable");
        Get<SphereCollider>(_trigger).isTrigger = true;
        DialogTrigger _dialog = Get<DialogTrigger>(_trigger);
        _dialog._scriptDialogData = Resources.Load<ScriptableDialogData>("_NPC/dialog_merchant");
        _dialog._voxAsrc = Get<AudioSource>(_trigger);
        Set(_dialog, "_questionMarkerMesh", Obj("_questMarker", _trigger, typeof(SpriteRenderer)));
        // Position is set after the children exist; since they are parented to the NPC, they move
        // with it.
        _npc.transform.position = _position; // its parts move with it
        StandIn.Place(_npc);
        return _behavior;
    }

    /// <summary>The field's creep spawner (spawning the data's Slime around one spawn position) and a chest with its loot table.</summary>
    static void Build_FieldCombat()
    {
        GameObject _spawner = Obj("_creepSpawner_slime", null, typeof(NetworkIdentity), typeof(SphereCollider), typeof(CreepSpawner));
        _spawner.transform.position = new Vector3(0f, 0f, 20f);
        Get<SphereCollider>(_spawner).isTrigger = true;
        // The 60-unit trigger sphere is centred 20 units along z.
        Get<SphereCollider>(_spawner).radius = 60f;
        CreepSpawner _creepSpawner = Get<CreepSpawner>(_spawner);
        _creepSpawner._creepToSpawn = Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_slime");
        // Two slimes, with a respawn chance of 1.
        _creepSpawner._creepCount = 2;
        _creepSpawner._chanceToRespawn = 1f;
        Obj("_spawnPosition_0", _spawner, typeof(ChildGizmo)).transform.localPosition = new Vector3(0f, 0f, 5f);

        GameObject _chest = Obj("_chest", null, typeof(NetworkIdentity), typeof(BoxCollider), typeof(ItemDropEntity_Chest)); // the player's interact finds the chest by its collider
        _chest.transform.position = new Vector3(3f, 0f, 0f);
        _chest.layer = LayerMask.NameToLayer("Interactable");
        Get<BoxCollider>(_chest).isTrigger = true;
        ItemDropEntity_Chest _chestEntity = Get<ItemDropEntity_Chest>(_chest);
        _chestEntity._lootTableOverride = Resources.Load<ScriptableLootTable>("_LOOT/lootTable_chest");
        // The currency amount is copied from the loot table once, when the chest is built.
        _chestEntity._currencyDrop = _chestEntity._lootTableOverride._currencyAmount;
        _chestEntity._isChestHidden = false;
        // The reset timer is set by name to 30.
        Set(_chestEntity, "_chestResetTimer", 30f);
        Set(_chestEntity, "_interactableCollider", Get<BoxCollider>(_chest));
        Set(_chestEntity, "_visualScaler", Get<LerpScale>(Obj("_chestModel", _chest, typeof(LerpScale))));
        // The spawner and the chest are both top-level objects, so both are placed here.
        StandIn.Place(_spawner, _chest);
    }

    /// <summary>A hub object the player talks to (the item bank, the vanity mirror): a DialogTrigger on the Interactable layer holding its dialog.</summary>
    static DialogTrigger Build_DialogObject(string _dialogData, Vector3 _position)
    {
        // The object name is the dialog name with a leading underscore, for example
        // "_dialog_itemBank", and the dialog loads from "_NPC/" plus that same name.
        GameObject _obj = Obj("_" + _dialogData, null, typeof(SphereCollider), typeof(AudioSource), typeof(DialogTrigger));
        _obj.transform.position = _position;
        _obj.layer = LayerMask.NameToLayer("Interactable");
        Get<SphereCollider>(_obj).isTrigger = true;
        DialogTrigger _trigger = Get<DialogTrigger>(_obj);
        _trigger._scriptDialogData = Resources.Load<ScriptableDialogData>("_NPC/" + _dialogData);
        // The trigger's voice plays through the AudioSource on the same object.
        _trigger._voxAsrc = Get<AudioSource>(_obj);
        StandIn.Place(_obj);
        return _trigger;
    }
}
