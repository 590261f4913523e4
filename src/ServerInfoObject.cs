/*
 * Holds the server name, message of the day and connection limit as Mirror SyncVars, which the
 * server replicates to clients, and exposes the last awakened instance through a static field.
 */
using Mirror;
using UnityEngine;

public class ServerInfoObject : NetworkBehaviour
{
	public static ServerInfoObject _current;
	/// <summary>
	/// Each Awake overwrites _current, so with several instances the last one to wake wins.
	/// </summary>
	void Awake()
	{
		_current = this;
	}
	[Header("Server Info Object")]
	[SyncVar]
	public string _serverName = string.Empty;

	[SyncVar]
	public string _serverMOTD = string.Empty;

	[SyncVar]
	public int _maxConnections = 2;

	#region Weaver
	/// <summary>
	/// Each setter marks its own dirty bit (1, 2, 4), one per field.
	/// </summary>
	public string Network_serverName { get => _serverName; set => GeneratedSyncVarSetter(value, ref _serverName, 1UL, null); }
	public string Network_serverMOTD { get => _serverMOTD; set => GeneratedSyncVarSetter(value, ref _serverMOTD, 2UL, null); }
	public int Network_maxConnections { get => _maxConnections; set => GeneratedSyncVarSetter(value, ref _maxConnections, 4UL, null); }
	#endregion
}
