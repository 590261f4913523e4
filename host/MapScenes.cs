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
        _instance._mapName = _scene.path == _hubMap ? "Sanctum" : _scene.path == _fieldMap ? "Outer Sanctum" : "Crescent Grove";
        _instance._zoneType = _scene.path == _hubMap ? ZoneType.Safe : _scene.path == _fieldMap ? ZoneType.Field : ZoneType.Dungeon;
        _instance._isHubMap = _scene.path == _hubMap;
        _instance._instanceSpawnPoints = new List<SpawnPoint>();
        foreach (string _tag in new[] { "startPoint", "respawnPoint" })
        {
            SpawnPoint _point = Get<SpawnPoint>(Obj("_spawnPoint_" + _tag, _map, typeof(SpawnPoint)));
            _point._spawnPointTag = _tag;
            Set(_point, "_mapInstance", _instance); // the spawn point adds itself to its map in OnEnable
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
}
