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
        StandIn.Place(_map);
    }
}
