/*
 * Reuses inactive instances of prefabs grouped into pools, with each pool's instances parented
 * under its own container. Inspector-listed pools are filled at Start. GenerateObject finds a pool
 * by prefab or tag, creating one when none matches, and hands out an inactive instance or a new
 * one, optionally scheduling its return. Returned objects are matched to a pool by name,
 * reparented and deactivated. Update counts down pools with an inactivity timer and, at zero,
 * destroys their container and removes them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable()]
public class ObjectPool
{
	public string _poolTag;
	public GameObject _spawnedPrefab;
	public GameObject _objectContainer;
	public List < GameObject > _objectPool;
	public int _objectCount;

	public float _timer;
	public float _inactivityTimer = 0.0f;
	public bool _flaggedInactivity = false;
}

public class PoolManager : MonoBehaviour
{
	public static PoolManager _current;

	public List<ObjectPool> objectPools = new List<ObjectPool>();
	public Transform containerParent = null;
    public GameObject _emptyContainerFab = null;

	/// <summary>
	/// The pool chosen by the latest GenerateObject call.
	/// </summary>
	private ObjectPool requestedObjectPool;

    void Awake()
    {
        if (_current == null )
        {
            _current = this;
        }
        else
        {
            Destroy(transform.gameObject);
        }
    }

    void Start() 
    {
        Initialize_PoolManager();
    }
    void Update() 
    {
		for (int i = 0; i < objectPools.Count; i++)
		{
			if (objectPools[i]._inactivityTimer > 0.0f)
			{
				objectPools[i]._flaggedInactivity = true;
				objectPools[i]._inactivityTimer -= Time.deltaTime;
			}

			if (objectPools[i]._inactivityTimer <= 0.0f && objectPools[i]._flaggedInactivity)
			{
				/// Clean up unused pool.
				Destroy(objectPools[i]._objectContainer);
				objectPools.RemoveAt(i);
			}
		}
    }

    private void Initialize_PoolManager() 
	{
		for (int i = 0; i < objectPools.Count; i++)
		{
			// GenerateObjects appends to the existing list, so each inspector pool needs a
			// non-null _objectPool.
			objectPools[i]._objectPool = GenerateObjects(objectPools[i]._objectCount, objectPools[i]);
		}
    }

	private List < GameObject > GenerateObjects(int numOfObjects, ObjectPool objPool)
	{
		for (int i = 0; i < numOfObjects; i++)
		{
			GameObject spawnedObject = GameObject.Instantiate(objPool._spawnedPrefab);
			// Instances keep the prefab's exact name, without "(Clone)", which
			// Init_ReturnObjectToContainer relies on to find their pool.
			spawnedObject.name = objPool._spawnedPrefab.name;

			if (objPool._objectContainer)
			{
				spawnedObject.transform.SetParent(objPool._objectContainer.transform);
			}
			spawnedObject.SetActive(false);
			objPool._objectPool.Add(spawnedObject);
		}
		return objPool._objectPool;
	}

	public GameObject GenerateObject(GameObject _requestedObject, string _tag, float _time = 0f) 
	{		
		GameObject spawnedObject;

		// Search for matching object.

		for (int i = 0; i <= objectPools.Count; i++)
		{
			// The loop runs one step past the last index so that an empty list still reaches pool
			// creation. A match on either the prefab reference or the tag selects the pool.
			if (i < objectPools.Count && (objectPools[i]._spawnedPrefab == _requestedObject || objectPools[i]._poolTag == _tag))
			{
				requestedObjectPool = objectPools[i];
				break;
			}

			// Reached on the last real index without a match. For example, with 2 pools, i = 1
			// fails and creates a pool; with 0 pools, i = 0 creates one.
			if (i >= objectPools.Count - 1)
			{
				// Didn't find the specified pool. Generate new pool.
				GameObject randomContainer = GameObject.Instantiate(_emptyContainerFab, this.transform.position, Quaternion.identity);
				randomContainer.transform.SetParent(containerParent);
				randomContainer.name = "_container" + _requestedObject.name;

				// New pools start empty, use the prefab name as their tag and count down 85
				// seconds of inactivity. No instances are pre-made here.
				ObjectPool newObjectPool = new ObjectPool { _poolTag = _requestedObject.name, _objectContainer = randomContainer, _objectPool = new List<GameObject>(), _spawnedPrefab = _requestedObject, _objectCount = 3, _timer = 0.0f, _inactivityTimer = 85.0f };
				objectPools.Add(newObjectPool);
				requestedObjectPool = newObjectPool;
				break;
			}
		}

		// The first inactive, non-null instance is reused. Destroyed entries are skipped but stay
		// in the list.
		for (int i = 0; i < requestedObjectPool._objectPool.Count; i++)
		{
			if (requestedObjectPool._objectPool[i] != null)
			{
				GameObject _obj = requestedObjectPool._objectPool[i];

				if (!_obj.activeInHierarchy)
				{
					_obj.SetActive(true);
					/// Reset inactivity timer.
					if (requestedObjectPool._flaggedInactivity)
					{
						requestedObjectPool._inactivityTimer = 85.0f;
					}

					if (_time > 0.0f)
					{
						StartCoroutine(DisableObject_Timer(_obj, _time));
					}

					return _obj;
				}
			}
		}

		// No inactive instance was found, so a new one is added and returned active.
		spawnedObject = GameObject.Instantiate(requestedObjectPool._spawnedPrefab);
		spawnedObject.name = requestedObjectPool._spawnedPrefab.name;

		if (requestedObjectPool._objectContainer)
		{
			spawnedObject.transform.SetParent(requestedObjectPool._objectContainer.transform);
		}

		requestedObjectPool._objectPool.Add(spawnedObject);

		if (_time > 0.0f)
		{
			StartCoroutine(DisableObject_Timer(spawnedObject, _time));
		}
		else
		{
			// The pool's own timer applies only when the caller passes no time.
			if (requestedObjectPool._timer > 0.0f)
			{
				StartCoroutine(DisableObject_Timer(spawnedObject, requestedObjectPool._timer));
			}
		}

		/// Reset inactivity timer.
		if (requestedObjectPool._flaggedInactivity)
		{
			requestedObjectPool._inactivityTimer = 85.0f;
		}

		return spawnedObject;
	}

	System.Collections.IEnumerator DisableObject_Timer(GameObject _obj, float _timer)
	{
		yield return new WaitForSeconds(_timer);

		// Stops quietly if the object was destroyed while waiting.
		if (_obj == null)
		{
			yield break;
		}

		Init_ReturnObjectToContainer(_obj);
	}

	public void Init_ReturnObjectToContainer(GameObject _obj)
	{
		if (_obj == null)
		{
			return;
		}

		for (int i = 0; i < objectPools.Count; i++)
		{
			// An object whose name matches no pool stays under its current parent and is only
			// deactivated.
			if (objectPools[i]._spawnedPrefab.name == _obj.name)
			{
				_obj.transform.SetParent(objectPools[i]._objectContainer.transform);

				if (objectPools[i]._flaggedInactivity)
				{
					objectPools[i]._inactivityTimer = 85.0f;
				}
				break;
			}
		}

		_obj.SetActive(false);
	}
}
