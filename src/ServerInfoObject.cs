using Mirror;
using UnityEngine;

public class ServerInfoObject : NetworkBehaviour
{
	public static ServerInfoObject _current;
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
}
