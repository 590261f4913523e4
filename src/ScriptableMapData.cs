using Mirror;
using UnityEngine;

[CreateAssetMenu(fileName = "mapData_", menuName = "ScriptableObjects/Map Data", order = 0)]
public class ScriptableMapData: ScriptableObject
{
	/// <summary>
	/// Runs in the editor when values change. The minimum is clamped first so the maximum check
	/// sees the corrected value. For example, min 5 and max 3 becomes max 6.
	/// </summary>
	private void OnValidate()
	{
		// can't be zero thats just silly
		if(_minimumLevel <= 0) _minimumLevel = 1;

		// you could never get past here if max is smaller than min so... what's the point
		if(_maximumLevel < _minimumLevel) _maximumLevel = _minimumLevel + 1;
	}

	[Header("Scriptable Map Data")]
	[Scene] public string _subScene = string.Empty;
	
	public string _mapCaptionTitle = "";
	public string _spawnPointTag = "startPoint";
	
	public ZoneType _mapZoneType = ZoneType.Field;

	[TextArea(4,10)]
	public string _mapDescription = "";

	public int _minimumLevel = 1;
	public int _maximumLevel = 1;

	public string _mapLockID = ""; // for requiring keys/conditions to access
}
