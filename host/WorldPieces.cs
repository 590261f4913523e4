// The start's engine part: the world pieces the game uses in a map (the hub's tutorial tip, rope, pool and arena portal;
// the field's teleporter, trigger quest, weather and visual override zone; the dungeon's timed trap), wired as the scene files would hold them.
using Mirror;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static partial class GameScene
{
    /// <summary>The network manager's inspector setting of a Steam build (the start's --steam option sets it).</summary>
    public static bool _steamworksMode;

    /// <summary>Called with the map's MapInstance before it comes alive.</summary>
    static void Build_WorldPieces(Scene _scene, MapInstance _instance)
    {
        if (_scene.path == _hubMap)
        {
            Build_TutorialTrigger(new Vector3(0f, 0f, 3f), "tut_move", "Use WASD to move, Space to jump. Walk into a portal stone and press the interact key to travel.");
            Build_Rope(new Vector3(10f, 0f, 10f), 10f);
            Build_Pool(new Vector3(-14f, 0f, 14f));
            Build_Portal("_portal_arena", new Vector3(12f, 0f, 0f), _arenaMap, "Sanctum Arena", PortalType.NORMAL);
        }
        else if (_scene.path == _fieldMap)
        {
            Build_Teleporter(new Vector3(-10f, 0f, 10f), new Vector3(-40f, 0f, 40f));
            Build_TriggerQuest(_instance, new Vector3(10f, 0f, -10f));
            Build_Weather(_instance);
            Build_VisualOverride(_instance, new Vector3(-20f, 0f, -20f));
        }
        else if (_scene.path == _dungeonMap)
            Build_TimedTrap(new Vector3(-8f, 0f, 8f));
    }

    /// <summary>A one-time tutorial tip the local player gets by walking into its trigger.</summary>
    static TutorialTrigger Build_TutorialTrigger(Vector3 _position, string _tag, string _prompt)
    {
        GameObject _obj = Obj("_tutorialTrigger_" + _tag, null, typeof(BoxCollider), typeof(TutorialTrigger));
        _obj.transform.position = _position;
        Get<BoxCollider>(_obj).isTrigger = true;
        Get<TutorialTrigger>(_obj)._tutorialTag = _tag;
        Get<TutorialTrigger>(_obj)._tutorialPrompt = _prompt;
        StandIn.Place(_obj);
        return Get<TutorialTrigger>(_obj);
    }

    /// <summary>A climbing rope: a tall trigger on the "Rope" layer, with the end cap at its top that jumps the climber off.</summary>
    static void Build_Rope(Vector3 _position, float _height)
    {
        GameObject _rope = Obj("_rope", null, typeof(BoxCollider));
        _rope.layer = LayerMask.NameToLayer("Rope");
        BoxCollider _collider = Get<BoxCollider>(_rope);
        _collider.isTrigger = true;
        _collider.size = new Vector3(1f, _height, 1f);
        _collider.center = new Vector3(0f, _height / 2f, 0f);
        GameObject _top = Obj("_ladderEndCap_top", _rope, typeof(BoxCollider), typeof(LadderEndCap));
        _top.layer = _rope.layer;
        _top.transform.localPosition = new Vector3(0f, _height, 0f);
        Get<BoxCollider>(_top).isTrigger = true;
        _rope.transform.position = _position;
        StandIn.Place(_rope);
    }

    /// <summary>A deep pool: a trigger volume on the "Water" layer, whose surface the player's PlayerWater measures to swim up.</summary>
    static void Build_Pool(Vector3 _position)
    {
        GameObject _pool = Obj("_pool", null, typeof(BoxCollider));
        _pool.layer = LayerMask.NameToLayer("Water");
        BoxCollider _collider = Get<BoxCollider>(_pool);
        _collider.isTrigger = true;
        _collider.size = new Vector3(8f, 8f, 8f);
        _collider.center = new Vector3(0f, 3f, 0f);
        _pool.transform.position = _position;
        StandIn.Place(_pool);
    }

    /// <summary>The main camera's underwater detector (a trigger the game keeps above the camera), and what it switches on the
    /// camera: the water effect, a low-pass filter and the underwater ambience.</summary>
    static GameObject Build_CameraWaterDetector(GameObject _camera)
    {
        _camera.AddComponent<AudioLowPassFilter>().enabled = false;
        Obj("_underwaterAmbience", _camera, typeof(AudioSource));
        GameObject _detector = Obj("_cameraWaterDetector", null, typeof(SphereCollider), typeof(Rigidbody), typeof(CameraWaterDetector));
        Get<SphereCollider>(_detector).isTrigger = true;
        Get<Rigidbody>(_detector).isKinematic = true;
        return _detector;
    }

    /// <summary>The dungeon's timed flame trap: the server's TimerNetObject turns its networked animator on and off every 2 seconds.</summary>
    static void Build_TimedTrap(Vector3 _position)
    {
        GameObject _trap = Obj("_timedFlameTrap", null, typeof(NetworkIdentity), typeof(Animator), typeof(NetworkAnimator), typeof(TimerNetObject));
        _trap.transform.position = _position;
        Obj("_aSrc_flame", _trap, typeof(AudioSource));
        Set(Get<TimerNetObject>(_trap), "_netAnimator", Get<NetworkAnimator>(_trap));
        Set(Get<TimerNetObject>(_trap), "_repeatRate", 2f);
        StandIn.Place(_trap);
    }

    /// <summary>An in-map teleporter, on, sending the player (and no creeps) to its point.</summary>
    static Teleporter Build_Teleporter(Vector3 _position, Vector3 _to)
    {
        GameObject _obj = Obj("_teleporter", null, typeof(BoxCollider), typeof(Teleporter));
        Get<BoxCollider>(_obj).isTrigger = true;
        Teleporter _teleporter = Get<Teleporter>(_obj);
        _teleporter._isEnabled = true;
        Set(_teleporter, "_teleporterVisualContainer", Obj("_visualContainer", _obj, typeof(MeshRenderer)));
        Set(_teleporter, "_teleporterEffect", Get<ParticleSystem>(Obj("_teleportEffect", _obj, typeof(ParticleSystem), typeof(AudioSource))));
        _obj.transform.position = _position;
        GameObject _point = Obj("_teleportPoint", null);
        _point.transform.position = _to;
        Set(_teleporter, "_teleportPoint", _point.transform);
        StandIn.Place(_obj, _point);
        return _teleporter;
    }

    /// <summary>The field's shrine of the "Shrine Visit" quest: a QuestTrigger the player walks into, whose collider the map's
    /// QuestPrefabGroup turns on (through its NetTrigger) only while a player in the map is on the quest.</summary>
    static void Build_TriggerQuest(MapInstance _instance, Vector3 _position)
    {
        ScriptableQuest _quest = Resources.Load<ScriptableQuest>("_QUEST/quest_shrineVisit");
        GameObject _obj = Obj("_questTrigger_shrine", null, typeof(NetworkIdentity), typeof(BoxCollider), typeof(NetTrigger), typeof(QuestTrigger));
        _obj.transform.position = _position;
        QuestTrigger _trigger = Get<QuestTrigger>(_obj);
        _trigger._scriptQuest = _quest;
        _trigger._mapInstance = _instance;
        _trigger._triggerMessage = new TriggerMessage { _singleMessage = "The old shrine hums as you draw near." };
        Set(_trigger, "_questTriggerTag", "shrine");
        Set(_trigger, "_triggerCollider", Get<BoxCollider>(_obj));
        Set(_trigger, "_visualContainer", Obj("_shrineGlow", _obj, typeof(MeshRenderer)));
        NetTrigger _net = Get<NetTrigger>(_obj); // the quest group's switch: its collider is on while the group is enabled
        Set(_net, "_triggerCollider", Get<BoxCollider>(_obj));
        Set(_net, "_OnTriggerEvent", new UnityEvent());
        Set(_net, "_OffTriggerEvent", new UnityEvent());
        _net._deactiveVisualContainer = Obj("_shrineSealed", _obj, typeof(MeshRenderer));
        GameObject _group = Obj("_questPrefabGroup_shrine", null, typeof(NetworkIdentity), typeof(QuestPrefabGroup));
        QuestPrefabGroup _prefabGroup = Get<QuestPrefabGroup>(_group);
        Set(_prefabGroup, "_mapInstance", _instance);
        Set(_prefabGroup, "_scriptableQuest", _quest);
        _prefabGroup._netTriggers = new[] { _net };
        _prefabGroup._creepSpawners = new CreepSpawner[0];
        StandIn.Place(_obj, _group);
    }

    /// <summary>The field's weather: rain particles with their sound, a chance each interval to turn on or off.</summary>
    static void Build_Weather(MapInstance _instance)
    {
        GameObject _rain = Obj("_weather_rain", _instance.gameObject, typeof(ParticleSystem), typeof(AudioSource));
        Set(_instance, "_mapVisuals", new MapInstanceVisuals { _weatherParticleSystem = Get<ParticleSystem>(_rain), _chanceForWeather = 40, _weatherIntervalBuffer = 90f });
        Set(_instance, "_weatherASrc", Get<AudioSource>(_rain));
    }

    /// <summary>A grove in the field whose trigger swaps the map's visuals for its own dim, green fog while the player is inside.</summary>
    static void Build_VisualOverride(MapInstance _instance, Vector3 _position)
    {
        GameObject _obj = Obj("_visualOverride_grove", null, typeof(BoxCollider), typeof(MapVisualOverrideTrigger));
        _obj.transform.position = _position;
        Get<BoxCollider>(_obj).isTrigger = true;
        Get<BoxCollider>(_obj).size = new Vector3(12f, 8f, 12f);
        Color _fog = new Color(0.25f, 0.4f, 0.3f);
        Set(Get<MapVisualOverrideTrigger>(_obj), "_setMapInstance", _instance);
        Set(Get<MapVisualOverrideTrigger>(_obj), "_overrideVisuals", new MapInstanceVisuals { _fogColor = _fog, _skySolidColor = _fog, _ambientColor = _fog, _skySolidNightColor = _fog * 0.5f, _ambientNightColor = _fog * 0.5f, _skybox_fogDensity = 0.06f, _mainCam_fogDensity = 0.06f });
        StandIn.Place(_obj);
    }
}
