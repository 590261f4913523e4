// The start's engine part: a map scene holds its MapInstance with spawn points and zone type, and what the jobs reach there.
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameScene
{
    static void Build_Map(Scene _scene)
    {
        GameObject _map = Obj("_mapInstance", null, typeof(NetworkIdentity), typeof(MapInstance));
        MapInstance _instance = Get<MapInstance>(_map);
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
        if (_scene.path == _fieldMap) Build_FieldCombat();
        if (_instance._isHubMap) // the recall portal that returns a recalled player to the field
        {
            GameObject _portal = Obj("_recallPortal", _map, typeof(BoxCollider), typeof(RecallPortal));
            Get<BoxCollider>(_portal).isTrigger = true;
            Set(Get<RecallPortal>(_portal), "_triggerCollider", Get<BoxCollider>(_portal));
            Fill_Slots(_portal);
        }
        StandIn.Place(_map);
        if (_scene.path == _hubMap) Build_Merchant(new Vector3(6f, 0f, 0f));
    }

    /// <summary>The hub's one merchant NPC: a FriendlyNPCBehavior with its DialogTrigger (on the Interactable layer) holding the merchant dialog.</summary>
    static FriendlyNPCBehavior Build_Merchant(Vector3 _position)
    {
        GameObject _npc = Obj("_npc_merchant", null, typeof(NetworkIdentity), typeof(FriendlyNPCBehavior));
        _npc.transform.position = _position;
        FriendlyNPCBehavior _behavior = Get<FriendlyNPCBehavior>(_npc);
        Set(_behavior, "_npcName", "Merchant");
        Set(_behavior, "_hasNavigation", false);
        Set(_behavior, "_nameTagElement", Get<NameTagElement>(Obj("_nameTag", _npc, typeof(NameTagElement))));
        GameObject _trigger = Obj("_dialogTrigger", _npc, typeof(SphereCollider), typeof(AudioSource), typeof(DialogTrigger));
        _trigger.layer = LayerMask.NameToLayer("Interactable");
        Get<SphereCollider>(_trigger).isTrigger = true;
        DialogTrigger _dialog = Get<DialogTrigger>(_trigger);
        _dialog._scriptDialogData = Resources.Load<ScriptableDialogData>("_NPC/dialog_merchant");
        _dialog._voxAsrc = Get<AudioSource>(_trigger);
        Set(_dialog, "_questionMarkerMesh", Obj("_questMarker", _trigger, typeof(SpriteRenderer)));
        StandIn.Place(_npc);
        return _behavior;
    }

    /// <summary>The field's creep spawner (spawning the data's Slime around one spawn position) and a chest with its loot table.</summary>
    static void Build_FieldCombat()
    {
        GameObject _spawner = Obj("_creepSpawner_slime", null, typeof(NetworkIdentity), typeof(SphereCollider), typeof(CreepSpawner));
        _spawner.transform.position = new Vector3(0f, 0f, 20f);
        Get<SphereCollider>(_spawner).isTrigger = true;
        Get<SphereCollider>(_spawner).radius = 60f;
        CreepSpawner _creepSpawner = Get<CreepSpawner>(_spawner);
        _creepSpawner._creepToSpawn = Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_slime");
        _creepSpawner._creepCount = 2;
        _creepSpawner._chanceToRespawn = 1f;
        Obj("_spawnPosition_0", _spawner, typeof(ChildGizmo)).transform.localPosition = new Vector3(0f, 0f, 5f);

        GameObject _chest = Obj("_chest", null, typeof(NetworkIdentity), typeof(BoxCollider), typeof(ItemDropEntity_Chest)); // the player's interact finds the chest by its collider
        _chest.transform.position = new Vector3(3f, 0f, 0f);
        _chest.layer = LayerMask.NameToLayer("Interactable");
        Get<BoxCollider>(_chest).isTrigger = true;
        ItemDropEntity_Chest _chestEntity = Get<ItemDropEntity_Chest>(_chest);
        _chestEntity._lootTableOverride = Resources.Load<ScriptableLootTable>("_LOOT/lootTable_chest");
        _chestEntity._currencyDrop = _chestEntity._lootTableOverride._currencyAmount;
        _chestEntity._isChestHidden = false;
        Set(_chestEntity, "_chestResetTimer", 30f);
        Set(_chestEntity, "_interactableCollider", Get<BoxCollider>(_chest));
        Set(_chestEntity, "_visualScaler", Get<LerpScale>(Obj("_chestModel", _chest, typeof(LerpScale))));
        StandIn.Place(_spawner, _chest);
    }
}
