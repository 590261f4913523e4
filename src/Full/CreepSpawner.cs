using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class CreepSpawner : NetworkBehaviour {
	#region Variables
	[Header("Creep Spawn General Params")]
	[SerializeField]
	private WorldTime _spawnerWorldTime = WorldTime.NULL; // We can assign specific linked spawners, that refer to different times of the day, live, based on the world time of day we're inside.
	[SerializeField] private CreepSpawnOrder _spawnOrderType = CreepSpawnOrder.RANDOM;
	[Space]
	public ScriptableCreep _creepToSpawn = null; // Determines if we base our creeps off a scriptable creep object.
	[SerializeField] private EquipModifierSlot[] _creepModifierSlots = new EquipModifierSlot[0];
	public CreepSpawner[] _linkedSpawners = new CreepSpawner[0]; // A list of linked spawners we want to use so that we can refer to eachother during gameplay.
	[Space]
	[Range(1, 12)] public int _creepCount = 1; // How many creeps have we spawned?
	[Range(0.001f, 1f)] public float _chanceToRespawn = 0.6f; // The chance when creept die to respawn.
	private float _originChanceToRespawn = 0f; // Handles normalizing the respawn chance on events.
	[Tooltip("Shuts off respawning for this creep spawner, until otherwise re-activated by a net trigger object.")]
	public bool _preventRespawning = false; // Do the creeps respawn at all?
	[Tooltip("Prevents the spawner from increasing the respawn chance in response to the overall kill count accumulation by players killing creeps.")]
	public bool _preventChanceGrowth = false;

	[Header("Creep Spawner Behavior")]
	public float _spawnInitializeTime = 0.6f; // The initial time between spawning the creeps and creating the net objects.
	public float _destroyInitializeTime = 2.65f; // The initial time between deleting the creeps.
	[Space]
	[Tooltip("Resets all aggroed creeps if the spawner radius player count is <= 0. This will teleport them back and reset all their stat values.")]
	public bool _resetAggroedCreepsIfEmptyRadius = false;
	[Tooltip("Force deletion of aggroed creeps while the spawner deletes the spawned creep pool rather than waiting for them to die.")]
	public bool _forceDeleteAggroedCreeps = false;
	[Tooltip("Turns off any wandering behavior on creeps, regardless if they are set to wander by their scriptable object data.")]
	public bool _suppressWandererBehavior = false;
	[Tooltip("Any spawning creep will aggro any player within the spawners radius. Does not affect creeps that have already been spawned. (Always enabled if a creep arena is tied to it.)")]
	public bool _aggroOnSpawn = false;
	[Tooltip("Any currently spawned creep will aggro any player within the spawners radius. (Always enabled if a creep arena is tied to it.)")]
	public bool _aggroWithinRadius = false;

	public CreepArena _creepArena;

	[Header("Network Trigger")]
	public NetTrigger _deathCounterTrigger = null; // Does this spawner have a linked NetTrigger that is tied to the death count?

	[Header("Patrol Nodes")]
	[SerializeField] private Transform[] _pathFindNodes = new Transform[0];
	[SerializeField] private float _timeBetweenNodes = 7.5f;
	public bool _ignoreNodesAtStart = false;

	[Header("Runtime")]
	public int _currentKillCount = 0; // This increases the respawn chance, creating a risk/reward system.
	public bool _disableSpawner = false; // Disables any spawning logic. Built in for NetTriggers referencing this component.
	[Space]
	public List<Creep> _spawnedCreeps = new List<Creep>(); // A list of the currently spawned creeps.
	public List<Player> _playersWithinSpawnerRadius = new List<Player>();
	bool _isSpawningCreeps = false; // This handles toggling any new creeps from being spawned until the creep spawner start routine has expired.
	bool _isDestroyingCreeps = false; // This handles any calls made for creep deletion while the routine is already in motion.
	#endregion

	#region Editor Tools
	[Header("Spawn Point Generation (Editor Only)")]
	[SerializeField] int _spawnPositionsToGenerate = 6; // How many spawn points are we going to generate to spawn creeps? This only generates game objects under this transform.
    [SerializeField, Range(1f, 300f)] float _spawnGeneratorRadius = 0f; // The generation radius for creating spawn positions.
	[SerializeField]
	Transform[] _spawnPositions = new Transform[0]; // If we have a creep spawner script, we can iterate through these in order and destory upon death, etc.
	[Tooltip("Allocates all spawn positions for the creep spawner. Detects the positions with the correct component attached to them.")]
	[SerializeField] bool _allocateOnStart = true;
	int _currentSpawnIndex = 0;
	public int CurrentSpawnIndex {
		get => _currentSpawnIndex;
		set {
			if(value < 0) {
				value = _spawnPositions.Length - 1;
			}
            if (value >= _spawnPositions.Length) {
                value = 0;
            }
            _currentSpawnIndex = value;
		}
	}

	/// <summary>
	/// Updates the inspector name to represent what creeps are being spawned with what world time.
	/// </summary>
	protected override void OnValidate() {
		base.OnValidate();

		if(_creepToSpawn) {
			this.name = string.Format("Creep Spawner ({0}) ({1})", _creepToSpawn._creepName, _spawnerWorldTime);
		} else {
            this.name = string.Format("Creep Spawner (Empty) ({0})", _spawnerWorldTime);
        }

		if(_spawnGeneratorRadius < 1f) {
			_spawnGeneratorRadius = 1f;
		}

		if(_creepArena) {
			_spawnerWorldTime = WorldTime.NULL;
			this.name = "Creep Spawner (Creep Arena)";
			_creepToSpawn = null;
			_aggroOnSpawn = true;
			_aggroWithinRadius = true;
		}
    }

	[ContextMenu("Generate Spawn Locations")]
	void Generate_SpawnLocations() {
		for (int i = 0; i < _spawnPositions.Length; i++) {
			DestroyImmediate(_spawnPositions[i].gameObject);
		}
		_spawnPositions = new Transform[0]; // Clear the array.

		IEnumerator _routine = Init_SpawnLocations();
		while (_routine.MoveNext()) { }
	}

	IEnumerator Init_SpawnLocations() {
		int _setGenerationCount = _spawnPositionsToGenerate;
        do {

			Vector3 _spawnPos = transform.position + UnityEngine.Random.insideUnitSphere * _spawnGeneratorRadius;
			_spawnPos.y = transform.position.y + 25.5f;

            if (Physics.Raycast(_spawnPos, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground"))) {

                _spawnPos = _hit.point; // We need the Y co-ordinate to conform to the terrain.

                GameObject _newObject = new GameObject {
                    name = $"Spawn Positioner #{_setGenerationCount}"
                };
                _newObject.AddComponent<ChildGizmo>();

                _newObject.transform.SetParent(transform);  // Parent it to the creep spawner.
                _newObject.transform.SetPositionAndRotation(_spawnPos + Vector3.up * 4.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0, 360))); // We want to make sure we apply a random rotation to it as well.

				_setGenerationCount--;
			}
			yield return null;
		} while (_setGenerationCount > 0);

		Allocate_SpawnLocations();
	}

	[ContextMenu("Allocate Spawn Locations")]
	void Allocate_SpawnLocations() {
		var _childObjects = GetComponentsInChildren<Transform>();
		List<Transform> _spawnPositionObjects = new List<Transform>();
		for (int i = 0; i < _childObjects.Length; i++) {
			if (_childObjects[i] == transform) {
				continue;
			}
			if (!_childObjects[i].GetComponent<ChildGizmo>()) {
				continue;
			}
			_spawnPositionObjects.Add(_childObjects[i]);
		}
		_spawnPositions = _spawnPositionObjects.ToArray();
    }

	[ContextMenu("Randomize Spawn Rotations")]
	void Randomize_SpawnRotations() {
		for (int i = 0; i < _spawnPositions.Length; i++) {
			_spawnPositions[i].localRotation = Quaternion.Euler(Vector3.up * (UnityEngine.Random.Range(0f, 360f)));
		}
	}

	[ContextMenu("Reset Spawn Rotations")]
	void Reset_SpawnRotations() {
		for (int i = 0; i < _spawnPositions.Length; i++) {
			_spawnPositions[i].localRotation = Quaternion.identity;
		}
	}
	#endregion

	#region Creep Spawner Setup
	void Awake() {
		if (_creepArena) {
			_disableSpawner = true;
        }

		if(_allocateOnStart) {
			Allocate_SpawnLocations();
		}
		_originChanceToRespawn = _chanceToRespawn;
	}
	private void Start() => Invoke(nameof(Start_EnemySpawns), 1.25f);

	[ServerCallback]
	void Start_EnemySpawns() {
		if (!NetworkServer.active) { return; }

        if (_spawnerWorldTime != WorldTime.NULL) {
			return;
        }

        if (_disableSpawner) {
			return;
        }
        StartCoroutine(Init_SpawnedCreeps(0.12f));
	}

    private void Update() {
        if(_currentKillCount > 99) {
			_currentKillCount = 99;
        } else if(_currentKillCount < 0) {
			_currentKillCount = 0;
        }
		
		if(_chanceToRespawn > 1f) {
			_chanceToRespawn = 1f;
        }
		else if (_chanceToRespawn < 0.001f) {
			_chanceToRespawn = 0.001f;
		}

        Iterate_SpawnerRadiusPlayerList();
        Server_DayNightSpawnBehavior();
        Server_SpawnChanceRate();
    }

	/// <summary>
    /// Handles re-toggling of creeps spawned in from the creep spawners that are using the day and night cycle system.
    /// </summary>
	[ServerCallback]
    void Server_DayNightSpawnBehavior() {
        if (!NetworkServer.active) { return; }
        if (_spawnerWorldTime == WorldTime.NULL) {
			return;
        }

		if(!_creepToSpawn && !_creepArena) {
			return;
        }

        if (_disableSpawner) {
			return;
        }

        if (_creepArena) {
			return;
        }

		if(_spawnerWorldTime != GameWorldManager._current._worldTime && _spawnedCreeps.Count > 0 && !_isDestroyingCreeps) {
			Init_DestroyAllSpawnedCreeps();
		}

		if(_spawnerWorldTime == GameWorldManager._current._worldTime && _spawnedCreeps.Count <= 0 && !_isSpawningCreeps) {
			StartCoroutine(Init_SpawnedCreeps(2.35f));
        }
    }

    [ServerCallback]
	void Server_SpawnChanceRate() {
        if (!NetworkServer.active) { return; }
        if (_disableSpawner) {
			return;
        }

        if (_preventChanceGrowth) {
			return;
        }

        float _overallChangeToRespawn = _originChanceToRespawn;
		// The origin rate of respawn gains 5% extra for each started set of 10 kills.
		for(int i = 0; i < _currentKillCount; i++) {
			if(i % 10 == 0) {
				_overallChangeToRespawn += 0.05f;
			}
		}
		_chanceToRespawn = _overallChangeToRespawn;
    }

	/// <summary>
	/// Toggles the enabling of a creep spawner, so that new enemies can be spawned. Spawns after the origin delay.
	/// </summary>
	[ServerCallback]
	public void Enable_Spawner() {
        if (!NetworkServer.active) { return; }
        if (!_disableSpawner) {
			return;
        }

		_isSpawningCreeps = false;
        _disableSpawner = false;
		StartCoroutine(Init_SpawnedCreeps(_spawnInitializeTime));
    }

	/// <summary>
	/// Toggles the disable of a creep spawner, and destroys all spawned creeps. Triggers a one-off method in which no respawning can be applied. You'll need a disable spawner trigger object to handle a delayed death of the entire spawn pool when no one is around.
	/// </summary>
	[ServerCallback]
    public void Disable_Spawner() {
        if (!NetworkServer.active) { return; }
        if (_disableSpawner) {
			return;
        }

        _disableSpawner = true;
		Init_DestroyAllSpawnedCreeps();
    }

	[ServerCallback]
	public void Init_CreepArenaSpawnPool() {
		if (!NetworkServer.active) { return; }

		_isSpawningCreeps = false;
		StartCoroutine(Init_SpawnedCreeps(0.4f));
	}

	[ServerCallback]
    IEnumerator Init_SpawnedCreeps(float _timeBeforeSpawnInit) {
        if (!NetworkServer.active) { yield break; }
        if (_spawnerWorldTime != WorldTime.NULL) {
            if (GameWorldManager._current._worldTime != _spawnerWorldTime) {
                yield break;
            }
        }

        if (_disableSpawner) {
			yield break;
        }

		if(_isSpawningCreeps) {
			yield break;
        }

		_isSpawningCreeps = true; // Prevents redundant coroutine calls.
        do {
			yield return null;
		} while (_isDestroyingCreeps);

		int _spawnCount = _creepCount;
		if(_creepArena && _creepArena._setArenaSlot != null) {
			_spawnCount = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._creepPool.Length;
		}

		yield return new WaitForSeconds(_timeBeforeSpawnInit);

		do {
			Server_NewCreepObject();
            _spawnCount--;
			yield return new WaitForSeconds(0.3f);
        } while (_spawnCount > 0);

		yield return new WaitForSeconds(4.85f);
		
		_isSpawningCreeps = false; // This is set to true when the method is called, and set to false when the pool has been spawned in, to allow for another spawn call to happen if applicable.
	}

    [ServerCallback]
	void Server_NewCreepObject() {
        if (!NetworkServer.active) { return; }

        ScriptableCreep _scriptableCreep = _creepToSpawn;
        if(_creepArena && _creepArena._setArenaSlot != null) {
			var _scriptablePool = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._creepPool;
			_scriptableCreep = _scriptablePool[_spawnedCreeps.Count];
        }

        GameObject _creepObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._creepObject);
        RaycastPathFinder _creepRaycastPathFinder = _creepObject.GetComponent<RaycastPathFinder>();
        Creep _baseCreepObj = _creepObject.GetComponent<Creep>();
        _baseCreepObj.Network_currentCreepCondition = CreepCondition.SPAWNING;
        _baseCreepObj._scriptCreep = _scriptableCreep;
        _baseCreepObj.Network_creepNameID = _scriptableCreep._creepName; // Auth Client.
        _baseCreepObj._suppressWandererBehavior = _suppressWandererBehavior;
        _baseCreepObj._parentCreepSpawner = this;

        // Respawning logic.
        if (!_preventRespawning) {
			_baseCreepObj._setRespawnBuffer = GameManager._current._statLogics._generalRespawnTime;
		} else {
            _baseCreepObj._setRespawnBuffer = 0f;
        }

		// Set the patrol nodes for eventual respawned creeps.
        if (_pathFindNodes.Length != 0) {
            _creepRaycastPathFinder._pathFindNodes = _pathFindNodes;
            _creepRaycastPathFinder._timeBetweenNodes = _timeBetweenNodes;
        }

        _creepRaycastPathFinder.marginCollision = 2.85f; // For preventing stuck creeps.
        _spawnedCreeps.Add(_baseCreepObj);

        UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(_creepObject, gameObject.scene);

        int _spawnIndex = _currentSpawnIndex;
        Set_CreepSpawnPosition(_creepObject.transform);
        _currentSpawnIndex = _spawnIndex; // The spawn routine sets the position again and moves the index forward.
        NetworkServer.Spawn(_creepObject);

        Init_CreepSpawn(_baseCreepObj);

	}

    /// <summary>
    /// Sets the initial spawn position of the creeps. If a snapshot interpolation takes place after this, the new position will take over. Allows for creeps to have a transition to get to their destination if done correctly.
    /// </summary>
    /// <param name="_baseCreepObj"></param>
    [ServerCallback]
	void Set_CreepSpawnPosition(Transform _baseCreepObj) {
        if (!NetworkServer.active) { return; }
        var _creepSceneObj = gameObject.scene.GetPhysicsScene();

        // We need to make sure we check if the creep arena is setup to only adjust the spawnpos transform if we are in the active arena.
		if(_spawnPositions.Length != 0 || _creepArena && _spawnOrderType != CreepSpawnOrder.RANDOM) {

            switch (_spawnOrderType) {
				case CreepSpawnOrder.RANDOM:
					// Randomize this to make it unpredictable.
					var _randSpawnPos = _spawnPositions[UnityEngine.Random.Range(0, _spawnPositions.Length)];
					_baseCreepObj.SetPositionAndRotation(_randSpawnPos.position + Vector3.up * 5f, _randSpawnPos.rotation);
					break;
				case CreepSpawnOrder.IN_ORDER:
                    // Do not move index forward if we are in the creep arena.
                    bool _isCreepArena = _creepArena;
					if (!_isCreepArena) {
						_baseCreepObj.SetPositionAndRotation(_spawnPositions[_currentSpawnIndex].position + Vector3.up * 5f, _spawnPositions[_currentSpawnIndex].rotation);
					} else {
						// We need to handle wave setups for the creep arena.
						Vector3 _spawnPos = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._waveSpawnPositions[_spawnedCreeps.Count - 1].position + Vector3.up * 5f;
						Quaternion _spawnRot = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._waveSpawnPositions[_spawnedCreeps.Count - 1].rotation;
						_baseCreepObj.SetPositionAndRotation(_spawnPos, _spawnRot);
					}
					CurrentSpawnIndex++;
					break;
				case CreepSpawnOrder.REVERSE_ORDER:
                    // Do not move index forward if we are in the creep arena.
                    _isCreepArena = _creepArena;
                    if (!_isCreepArena)
                    {
                        _baseCreepObj.SetPositionAndRotation(_spawnPositions[_currentSpawnIndex].position + Vector3.up * 5f, _spawnPositions[_currentSpawnIndex].rotation);
                    }
                    else
                    {
                        // We need to handle wave setups for the creep arena.
                        Vector3 _spawnPos = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._waveSpawnPositions[_spawnedCreeps.Count - 1].position + Vector3.up * 5f;
                        Quaternion _spawnRot = _creepArena._setArenaSlot._creepArenaWaves[_creepArena._currentWave]._waveSpawnPositions[_spawnedCreeps.Count - 1].rotation;
                        _baseCreepObj.SetPositionAndRotation(_spawnPos, _spawnRot);
                    }

                    CurrentSpawnIndex--;
					break;
			}

		} else {
			if (_creepSceneObj.Raycast(transform.position + Vector3.up * 5f, Vector3.down, out RaycastHit _hit, Mathf.Infinity, LayerMask.GetMask("Ground"))) {
				_baseCreepObj.position = _hit.point + (Vector3.up * 5f); // We'll use a raycast to find where the ground is and spawn the creeps there. To prevent them sinking, we raise this 5 units up before spawning those in.
			} else {
				_baseCreepObj.position = transform.position + (Vector3.up * 5f);
			}
			_baseCreepObj.rotation = transform.rotation;
		}
	}

	/// <summary>
	/// Handles tht timing for initializing the creep spawn.
	/// </summary>
	/// <param name="_baseCreepObj"></param>
	[ServerCallback]
	public void Init_CreepSpawn(Creep _baseCreepObj) {
        if (!NetworkServer.active) { return; }
		StartCoroutine(CreepSpawn(_baseCreepObj));
    }
	[ServerCallback]
	IEnumerator CreepSpawn(Creep _baseCreepObj) { // Currently there's no programmed routine start/reset call. Everything is handled by the creep boss components.
		if (!NetworkServer.active) { yield break; }
        if (!_baseCreepObj) {
			yield break;
        }

		if(_spawnedCreeps.Count <= 0) {
			yield break;
        }
        Set_CreepSpawnPosition(_baseCreepObj.transform); // We'll just make sure we set the position again to be safe.
        _baseCreepObj._scriptStatModifier = null;
		
		bool _canApplyModifier = _creepArena && _creepArena._oneTimeArena || _currentKillCount >= 10 || _creepArena && _playersWithinSpawnerRadius.Count > 1;
		if(_canApplyModifier) {
			// Creep arenas w/t multiple players do not get multiple modded creeps.
			if(!_creepArena || _creepArena._setArenaSlot._zoneDifficulty != ZoneDifficulty.EASY) {
				if (_creepModifierSlots != null && _creepModifierSlots.Length != 0) {
					for(int i = 0; i < _creepModifierSlots.Length; i++) {
						float _chance = UnityEngine.Random.Range(0f, 1f);
						if(_chance <= _creepModifierSlots[i]._modifierChance) {
							_baseCreepObj._scriptStatModifier = _creepModifierSlots[i]._equipModifier;
							break;
						}
					}
				}
			}
		}

		_baseCreepObj.BaseCreep_OnSpawn();
		yield return new WaitForSeconds(0.4f);
        
        if (_aggroOnSpawn) {
            
            if (!_baseCreepObj) {
                yield break;
            }

            if (_baseCreepObj.Network_aggroedNetObj) {
				yield break;
            }
            if (_playersWithinSpawnerRadius.Count > 0) {
                // Create builds may defy this but it should be fine.
				for(int i = 0; i < _playersWithinSpawnerRadius.Count; i++) {
                    if (_playersWithinSpawnerRadius[i] == null) {
                        continue;
                    }

                    if (_playersWithinSpawnerRadius[i]._currentPlayerCondition != PlayerCondition.ACTIVE) {
						continue;
                    }
                    if (_playersWithinSpawnerRadius[i]._isHidden) {
                        continue;
                    }

                    _baseCreepObj.Network_aggroedNetObj = _playersWithinSpawnerRadius[i].netIdentity;
					_baseCreepObj.Server_AddThreat(_baseCreepObj.Network_aggroedNetObj, 5f);
                    _baseCreepObj.Init_AggroIcon(1);
					break;
                }
            }
        }
    }
	#endregion

	#region Creep Despawn Behavior
	[ServerCallback]
    public void Destroy_SingleCreep(GameObject _creepObject) {
        if (!NetworkServer.active) { return; }
        if(_creepObject == null) {
			return;
        }
        NetworkServer.UnSpawn(_creepObject);
        Destroy(_creepObject);
    }

	[ServerCallback]
	public void Init_DestroyAllSpawnedCreeps() {
        if (!NetworkServer.active) { return; }
        if(_spawnedCreeps.Count <= 0) {
			return;
        }

		if(_isDestroyingCreeps) {
			return;
        }
		StopAllCoroutines();
        StartCoroutine(Destroy_AllSpawnedCreeps());
    }
	[ServerCallback]
    IEnumerator Destroy_AllSpawnedCreeps() {
        if (!NetworkServer.active) { yield break; }

		if(_spawnedCreeps.Count <= 0) {
			yield break;
        }

		if(_isDestroyingCreeps) {
			yield break;
        }
		_isDestroyingCreeps = true;

		List<Creep> _aggroedCreeps = new List<Creep>();
		yield return new WaitForSeconds(_destroyInitializeTime); // Created a delay for the creeps deletion. Obviously not for respawned creeps, just on spawn.
        for (int i = 0; i < _spawnedCreeps.Count; i++) {
            if(_spawnedCreeps[i] == null) {
				continue;
            }

            if (_spawnedCreeps[i].Network_aggroedNetObj && !_forceDeleteAggroedCreeps && !_creepArena) {
				_aggroedCreeps.Add(_spawnedCreeps[i]);
				continue;
			}

            if (_spawnedCreeps[i]._currentCreepCondition == CreepCondition.ACTIVE) Rpc_InitUnspawnEffect(_spawnedCreeps[i].transform.position + Vector3.up * _spawnedCreeps[i]._scriptCreep._generalCreepVisual._targeterOffset, 0f, _spawnedCreeps[i]);
			
			Destroy_SingleCreep(_spawnedCreeps[i].gameObject);
		}

		while(_aggroedCreeps.Count > 0 && !_forceDeleteAggroedCreeps) { // This prevents aggroed creeps from leaving the spawner radius and resetting.
			for(int j = 0; j < _aggroedCreeps.Count; j++) {
                if (_aggroedCreeps[j] == null) {
                    _aggroedCreeps.RemoveAt(j);
                    j--;
                    continue;
                }
				if(_aggroedCreeps[j]._currentCreepCondition != CreepCondition.DEAD) {
					continue;
                }
                yield return new WaitForSeconds(0.95f);

                Rpc_InitUnspawnEffect(_aggroedCreeps[j].transform.position + Vector3.up * _aggroedCreeps[j]._scriptCreep._generalCreepVisual._targeterOffset, 0f, _aggroedCreeps[j]);

                Destroy_SingleCreep(_aggroedCreeps[j].gameObject);
            }
			yield return null; // Prevents unity from crashing due to instant iteration.
        }

        // Cleanup.
        CurrentSpawnIndex = 0;
		_spawnedCreeps.Clear();

		_isDestroyingCreeps = false;
        _isSpawningCreeps = false;
	}
    #endregion

    #region Respawn Logic
    void OnTriggerStay(Collider other) {
		if (other.GetComponentInParent<Player>()) {
            Player _player = other.GetComponentInParent<Player>();
            if (_player._isHostPlayer && _player.gameObject.scene != gameObject.scene) {
                return;
            }

            if (_player._currentPlayerCondition != PlayerCondition.ACTIVE) {
                return;
            }

            if (_player._bufferingStatus) {
				return;
            }
			if (!_playersWithinSpawnerRadius.Contains(_player)) {
				_playersWithinSpawnerRadius.Add(_player);
			}
		}
	}

	void OnTriggerExit(Collider other) {
		if (other.GetComponentInParent<Player>()) {
            Player _player = other.GetComponentInParent<Player>();
            if (_player._isHostPlayer && _player.gameObject.scene != gameObject.scene) {
                return;
            }

            if (_playersWithinSpawnerRadius.Contains(_player)) {
                _playersWithinSpawnerRadius.Remove(_player);
            }
		}
	}

    [ServerCallback]
    void Iterate_SpawnerRadiusPlayerList() {
        if (!NetworkServer.active) { return; }

        bool _hasPlayers = _playersWithinSpawnerRadius.Count > 0;
        if (!_hasPlayers) {
            _currentKillCount = 0;
        }

		for(int i = 0; i < _playersWithinSpawnerRadius.Count; i++) {
            if(_playersWithinSpawnerRadius[i] == null) {
				_playersWithinSpawnerRadius.RemoveAt(i);
				return;
            }
			if (_playersWithinSpawnerRadius[i]._bufferingStatus) {
                _playersWithinSpawnerRadius.RemoveAt(i);
                return;
			}
			if (_playersWithinSpawnerRadius[i]._currentPlayerCondition != PlayerCondition.ACTIVE) {
				_playersWithinSpawnerRadius.RemoveAt(i);
                return;
			}
        }
	}

	// Only start a respawn protocol when the creep timer has stopped.
	[ServerCallback]
	public void Callback_RespawnCreep(Creep _creepObject) {
        if (!NetworkServer.active) { return; }

        // Prevent crashing.
        if (_creepObject._setRespawnBuffer <= 0f) {
			return;
        }

        if (_creepObject._respawnBuffer > 0f) {
			return;
        }
		// Do not respawn. A client called this callback which triggered this method on the server.
        if (_creepArena) {
			return;
        }

		float _spawnChance = UnityEngine.Random.Range(0f, 1f);
		if (_spawnChance <= _chanceToRespawn) {
            Init_CreepSpawn(_creepObject);
            _creepObject._respawnBuffer = _creepObject._setRespawnBuffer;
		} else {
            _creepObject._respawnBuffer = _creepObject._setRespawnBuffer;
        }
    }
    #endregion

    #region Reactors ClientRpc
    [ClientRpc]
    public void Rpc_InitUnspawnEffect(Vector3 _setPosition, float _time, Creep _creepObj) {
        if (!Player._mainPlayer) {
            return;
        }
        if (Player._mainPlayer._isHostPlayer && gameObject.scene != Player._mainPlayer.gameObject.scene) {
            return;
        }
        StartCoroutine(Init_UnspawnEffect_Timed(_setPosition, _time, _creepObj));
    }

    IEnumerator Init_UnspawnEffect_Timed(Vector3 _setPosition, float _time, Creep _creepObj) {
        yield return new WaitForSeconds(_time);

        Init_UnspawnEffect(_setPosition);

        if (_creepObj) {
			_creepObj.Toggle_ModelRend(false);
		}
	}

    [ClientCallback]
    public void Init_UnspawnEffect(Vector3 _setPosition) {
        if (!NetworkClient.active) { return; }
        if (!Player._mainPlayer) {
            return;
        }
        if (Player._mainPlayer._isHostPlayer && gameObject.scene != Player._mainPlayer.gameObject.scene) {
            return;
        }
        GameObject _effectType = PoolManager._current.GenerateObject(null, "deAggro", 1.25f);
        _effectType.transform.SetParent(transform);
        _effectType.transform.SetParent(null);
        _effectType.transform.position = _setPosition;

        var _particles = _effectType.GetComponent<ParticleSystem>();
        var _audioSrc = _effectType.GetComponentInChildren<AudioSource>();

        _particles.Play();
        _audioSrc.Play();
    }
    #endregion
}
