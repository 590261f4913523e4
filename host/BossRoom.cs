// The start's engine part: the dungeon pattern's boss room (its BossRoomTeleporter, the boss spawner inside a CreepArena whose
// chest is the pattern's boss chest, a BeamStatue), the creeps that run the game's boss behaviours (their model prefabs and
// projectiles), the arena's Geist Lord with its minions' spawner, the field's Mekboar, and a weapon's projectile.
using System;
using Mirror;
using UnityEngine;

public static partial class GameScene
{
    static readonly Vector3 _bossRoom = new Vector3(0f, 0f, 100f);

    #region Boss room
    /// <summary>The pattern's boss room; returns its boss spawner (the arena's start enables it, its end shows the chest).</summary>
    static CreepSpawner Build_BossRoom(GameObject _container, ItemDropEntity_Chest _bossChest)
    {
        // the teleporter: the instance's players stand in it together, then each is taken to the room's teleport point
        GameObject _teleporter = Obj("_bossRoomTeleporter", _container, typeof(NetworkIdentity), typeof(BoxCollider), typeof(BossRoomTeleporter));
        _teleporter.transform.position = new Vector3(0f, 0f, 16f);
        Get<BoxCollider>(_teleporter).isTrigger = true;
        Transform _teleportPoint = Obj("_teleportPoint_0", _teleporter).transform;
        _teleportPoint.position = _bossRoom + new Vector3(0f, 0f, -20f);
        Set(Get<BossRoomTeleporter>(_teleporter), "_visualContainer", Obj("_visualContainer", _teleporter));
        Set(Get<BossRoomTeleporter>(_teleporter), "_teleportPoints", new[] { _teleportPoint });

        // the boss spawner in its arena: one wave of the boss per difficulty that has a boss room, spawned at its spawn position
        GameObject _spawner = Obj("_bossSpawner", _container, typeof(NetworkIdentity), typeof(SphereCollider), typeof(CreepSpawner), typeof(CreepArena));
        _spawner.transform.position = _bossRoom;
        Get<SphereCollider>(_spawner).isTrigger = true;
        Get<SphereCollider>(_spawner).radius = 40f;
        CreepSpawner _boss = Get<CreepSpawner>(_spawner);
        CreepArena _arena = Get<CreepArena>(_spawner);
        ScriptableCreep _diva = Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/creep_slimeDiva");
        _boss._creepToSpawn = _diva;
        _boss._creepArena = _arena;
        _boss._preventRespawning = true;
        _boss._aggroOnSpawn = _boss._aggroWithinRadius = true; // as its OnValidate saves them for an arena's spawner
        Transform _spawnPosition = Obj("_spawnPosition_0", _spawner, typeof(ChildGizmo)).transform;
        _spawnPosition.localPosition = new Vector3(0f, 0f, 10f);
        Set(_boss, "_pathFindNodes", Nodes(_spawner, 3, 15f)); // the diva hops between them
        CreepArenaWave[] _waves = { new CreepArenaWave { _creepPool = new[] { _diva }, _waveSpawnPositions = new[] { _spawnPosition } } };
        Set(_arena, "_creepArenaSlots", new[] { new CreepArenaSlot { _zoneDifficulty = ZoneDifficulty.NORMAL, _creepArenaWaves = _waves },
            new CreepArenaSlot { _zoneDifficulty = ZoneDifficulty.HARD, _creepArenaWaves = _waves } });
        _arena._oneTimeArena = true;
        Set(_arena, "_creepArenaChests", new[] { _bossChest });
        _bossChest.transform.position = _bossRoom + new Vector3(0f, 0f, 20f);

        // a beam statue on the way to the teleporter: it locks on to a player in its radius and fires its beam
        GameObject _statue = Obj("_beamStatue", _container, typeof(NetworkIdentity), typeof(SphereCollider), typeof(BeamStatue));
        _statue.transform.position = new Vector3(12f, 1f, 30f);
        Get<SphereCollider>(_statue).isTrigger = true;
        Get<SphereCollider>(_statue).radius = 20f;
        BeamStatue _beam = Get<BeamStatue>(_statue);
        Set(_beam, "_detectionCollider", Get<SphereCollider>(_statue));
        Set(_beam, "_eyeBaseRotateObject", Get<RotateObject>(Obj("_eyeBase", _statue, typeof(RotateObject))));
        Set(_beam, "_collarRotateObject", Get<RotateObject>(Obj("_collar", _statue, typeof(RotateObject))));
        GameObject _hitbox = Obj("_beamHitBox", _statue, typeof(BoxCollider), typeof(CombatCollider));
        Get<BoxCollider>(_hitbox).isTrigger = true;
        Set(_beam, "_beamHitBox", Get<CombatCollider>(_hitbox));
        return _boss;
    }

    /// <summary>Patrol nodes around a spawner (a creep's path-find nodes).</summary>
    static Transform[] Nodes(GameObject _spawner, int _count, float _radius)
    {
        Transform[] _nodes = new Transform[_count];
        for (int i = 0; i < _count; i++)
        {
            _nodes[i] = Obj("_pathNode_" + i, _spawner).transform;
            _nodes[i].localPosition = Quaternion.Euler(0f, 360f * i / _count, 0f) * new Vector3(0f, 0f, _radius);
        }
        return _nodes;
    }
    #endregion

    #region Creeps with boss behaviours
    /// <summary>The arena's Geist Lord (its minions' spawner linked, off until it summons them) and the field's Mekboar.</summary>
    static void Build_BehaviorCreeps(string _map)
    {
        if (_map == _arenaMap)
        {
            CreepSpawner _minions = Spawner("_creepSpawner_geistMinions", new Vector3(0f, 0f, 40f), "creep_slime", 2);
            _minions._disableSpawner = true;
            _minions._preventRespawning = true;
            CreepSpawner _lord = Spawner("_creepSpawner_geistLord", new Vector3(0f, 0f, 40f), "creep_geistLord", 1);
            _lord._linkedSpawners = new[] { _minions };
            Set(_lord, "_pathFindNodes", Nodes(_lord.gameObject, 3, 20f)); // its teleport points
            StandIn.Place(_minions.gameObject, _lord.gameObject);
        }
        else if (_map == _fieldMap) StandIn.Place(Spawner("_creepSpawner_mekboar", new Vector3(0f, 0f, -60f), "creep_mekboar", 1).gameObject);
    }

    static CreepSpawner Spawner(string _name, Vector3 _position, string _creep, int _count)
    {
        GameObject _spawner = Obj(_name, null, typeof(NetworkIdentity), typeof(SphereCollider), typeof(CreepSpawner));
        _spawner.transform.position = _position;
        Get<SphereCollider>(_spawner).isTrigger = true;
        Get<SphereCollider>(_spawner).radius = 40f;
        CreepSpawner _creepSpawner = Get<CreepSpawner>(_spawner);
        _creepSpawner._creepToSpawn = Resources.Load<ScriptableCreep>("_PREFAB/_ENTITY/_CREEP/" + _creep);
        _creepSpawner._creepCount = _count;
        Obj("_spawnPosition_0", _spawner, typeof(ChildGizmo)).transform.localPosition = new Vector3(0f, 0f, 5f);
        return _creepSpawner;
    }

    /// <summary>The model prefabs of the creeps with boss behaviours, and the projectiles they and the data's wand fire.</summary>
    static void Register_BehaviorPrefabs()
    {
        GameObject _bolt = Build_Projectile("_projectile_slimeBolt");
        GameObject _orb = Build_Projectile("_projectile_darkOrb");

        GameObject _diva = Build_CreepModel("_creepModel_slimeDiva", typeof(CreepBehavior_slimeDiva));
        foreach (string _field in new[] { "_aoeAttackObject", "_slimeOrbPrefab", "_titBulletPrefab" }) Set(Get<CreepBehavior_slimeDiva>(_diva), _field, _bolt);
        GameObject _lord = Build_CreepModel("_creepModel_geistLord", typeof(CreepBehavior_GeistLord));
        CreepBehavior_GeistLord _geist = Get<CreepBehavior_GeistLord>(_lord);
        Set(_geist, "_triggerCollider", _lord.transform.Find("_hurtbox").GetComponent<Collider>());
        Set(_geist, "_meleeSwipeCollider", _lord.GetComponentInChildren<CombatCollider>(true));
        foreach (string _field in new[] { "_darkOrbProjectile", "_magicScytheProjectile", "_laserBeamProjectile" }) Set(_geist, _field, _orb);
        _geist._resetBehaviorOnSpawnTime = 2f; // after its 1.5 s intro (a reset stops the intro's coroutine)
        GameObject _boar = Build_CreepModel("_creepModel_mekboar", typeof(CreepBehavior_Mekboar));
        foreach (GameObject _model in new[] { _diva, _lord, _boar })
        {
            StandIn.MakePrefab(_model);
            StandIn.RegisterResource("_PREFAB/" + _model.name, _model);
        }
    }

    /// <summary>A creep model with its behaviour: a hurtbox a weapon touches, an attack hitbox its clips turn on.</summary>
    static GameObject Build_CreepModel(string _name, Type _behavior)
    {
        GameObject _model = Prefab(_name, typeof(Animator), _behavior);
        Obj("_hurtbox", _model, typeof(BoxCollider));
        Obj("_attackHitbox", _model, typeof(BoxCollider), typeof(CombatCollider)).GetComponent<BoxCollider>().isTrigger = true;
        return _model;
    }

    /// <summary>A projectile: a trigger body that its ProjectileObject drives forward, its CombatCollider dealing the hit.</summary>
    static GameObject Build_Projectile(string _name)
    {
        GameObject _projectile = Prefab(_name, typeof(Rigidbody), typeof(SphereCollider), typeof(CombatCollider), typeof(ProjectileObject));
        Get<Rigidbody>(_projectile).useGravity = false; // its own gravity field pulls it, if any
        Get<SphereCollider>(_projectile).isTrigger = true;
        Get<ProjectileObject>(_projectile)._offsetPosition = new Vector3(0f, 1.5f, 0f); // leaves at hand height
        StandIn.MakePrefab(_projectile);
        Get<ProjectileObject>(_projectile)._targetTransform = null; // homes only on a target its shooter gives it
        StandIn.RegisterResource("_PREFAB/" + _name, _projectile);
        return _projectile;
    }
    #endregion
}
