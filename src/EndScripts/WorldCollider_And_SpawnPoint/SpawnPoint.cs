/*
 * Adds itself to an assigned MapInstance's spawn point list when enabled, renames its GameObject
 * after the tag in the editor, and draws an icon and a facing ray as gizmos.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	[Header("Map Instance Spawn Point")]
	public string _spawnPointTag = "spawnPoint";
	[SerializeField] MapInstance _mapInstance = null;

	private void OnValidate()
	{
		gameObject.name = "Spawnpoint (" + _spawnPointTag + ")";
	}

	private void OnEnable()
	{
		if (_mapInstance)
		{
			_mapInstance._instanceSpawnPoints.Add(this);
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position + Vector3.up * (1.5f), "_spawnPointIco", false);

		Ray ray = new Ray(transform.position, transform.forward);

		Gizmos.DrawRay(ray);
	}
}
