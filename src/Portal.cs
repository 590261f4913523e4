/*
 * Scene portal component and its serializable destination settings. In the editor, OnValidate
 * renames the object after its type and target and previews the effect. Each frame on the local
 * client, Update drives the effect and audio and recomputes _isPortalOpen from solo mode and quest
 * state, while the server can force-close it through the synced _netDisablePortal.
 * Server_InteractPortal asks the map instancing manager to move the using player's connection to
 * _subScene at the tagged spawn point.
 */
using System;
using Mirror;
using TMPro;
using UnityEngine;

[Serializable]
public class ScenePortalData
{
	public PortalType _portalType = PortalType.NORMAL;

	[Scene]
	public string _subScene = string.Empty;

	public string _portalCaptionTitle = "";

	public string _spawnPointTag = "startPoint";

	[Header("Dungeon Portal")]
	public int _easyLevelRequirement = 1;

	public int _maxEasyLevel = 1;

	[Space]
	public int _normalLevelRequirement = 1;

	public int _maxNormalLevel = 1;

	[Space]
	public int _hardLevelRequirement = 1;

	public int _maxHardLevel = 1;
}
public class Portal : NetworkBehaviour
{
	[Header("Portal Parameters")]
	public ScenePortalData _scenePortal;

	[Space]
	[SyncVar]
	public bool _netDisablePortal = false;

	public bool _isPortalOpen = true;

	public bool _disableIfSoloMode = false;

	[Header("Visual")]
	public GameObject _portalVisualContainer = null;

	public ParticleSystem _portalEffect = null;

	private AudioSource[] _aSrcCache = null;

	[Header("Quest Attunement")]
	public ScriptableQuest _scriptQuestOverride = null;

	public bool _openPortalIfQuestComplete = true;

	public bool _openPortalIfOnQuest = true;

	/// <summary>
	/// The object name encodes portal type, target scene and spawn tag: a NORMAL portal to scene
	/// path X with tag startPoint becomes "_entity_portal (X -&gt; startPoint)".
	/// </summary>
	protected override void OnValidate()
	{
		base.OnValidate();
		switch (_scenePortal._portalType)
		{
		case PortalType.NORMAL:
			if (_scenePortal._subScene != string.Empty)
			{
				base.gameObject.name = "_entity_portal (" + _scenePortal._subScene + " -> " + _scenePortal._spawnPointTag + ")";
			}
			else
			{
				base.gameObject.name = "_entity_portal (No Scene Attached)";
			}
			break;
		case PortalType.DUNGEON:
			if (_scenePortal._subScene != string.Empty)
			{
				base.gameObject.name = "_entity_dungeonPortal (" + _scenePortal._subScene + " -> " + _scenePortal._spawnPointTag + ")";
			}
			else
			{
				base.gameObject.name = "_entity_dungeonPortal (No Scene Attached)";
			}
			break;
		case PortalType.ARENA:
			if (_scenePortal._subScene != string.Empty)
			{
				base.gameObject.name = "_entity_arenaPortal (" + _scenePortal._subScene + " -> " + _scenePortal._spawnPointTag + ")";
			}
			else
			{
				base.gameObject.name = "_entity_arenaPortal (No Scene Attached)";
			}
			break;
		}
		// Without a quest override both quest flags are forced off, so
		// Handle_QuestOverrideConditions never reads the absent quest's name.
		if (!_scriptQuestOverride)
		{
			_openPortalIfOnQuest = false;
			_openPortalIfQuestComplete = false;
		}
		if (_isPortalOpen)
		{
			_portalEffect.Play();
		}
		else
		{
			_portalEffect.Stop();
		}
	}

	[ServerCallback]
	public void Toggle_NetDisabler(bool _isTrue)
	{
		_netDisablePortal = _isTrue;
	}

	private void Awake()
	{
		_aSrcCache = GetComponentsInChildren<AudioSource>(includeInactive: true);
	}

	public virtual void Update()
	{
		Client_PortalRuntime();
	}

	[ClientCallback]
	private void Client_PortalRuntime()
	{
		// Portal state is judged per client against the local main player, so nothing happens
		// before that player exists.
		if (!Player._mainPlayer)
		{
			return;
		}
		if (!Player._mainPlayer.isLocalPlayer)
		{
			return;
		}
		if (!_netDisablePortal && _isPortalOpen && !_portalEffect.isEmitting)
		{
			_portalEffect.Play();
		}
		if (_netDisablePortal || !_isPortalOpen)
		{
			_portalEffect.Stop();
		}
		// Only on the host player's client is audio toggled: each source is enabled only while the
		// portal is open and in the same scene as the player.
		if (Player._mainPlayer._isHostPlayer)
		{
			for (int i = 0; i < _aSrcCache.Length; i++)
			{
				_aSrcCache[i].enabled = base.gameObject.scene == Player._mainPlayer.gameObject.scene && _isPortalOpen;
			}
		}
		// Solo mode closes such portals on this client, and the return keeps the quest check from
		// reopening them.
		if (_disableIfSoloMode && AtlyssNetworkManager._current._soloMode)
		{
			_isPortalOpen = false;
			return;
		}
		if (_netDisablePortal)
		{
			return;
		}
		Handle_QuestOverrideConditions(Player._mainPlayer);
	}

	/// <summary>
	/// With only the complete flag, the portal is open exactly when the override quest's name is in
	/// _finishedQuests. A finished quest returns early and skips the on-quest rule; otherwise that
	/// rule, if set, overwrites the result, so with both flags the portal is open while the quest
	/// is active or finished and closed otherwise.
	/// </summary>
	private void Handle_QuestOverrideConditions(Player _p)
	{
		PlayerQuesting _pQuest = _p.GetComponent<PlayerQuesting>();
		if (!_pQuest)
		{
			return;
		}
		if (_openPortalIfQuestComplete)
		{
			if (_pQuest._finishedQuests.Count <= 0)
			{
				_isPortalOpen = false;
			}
			else if (_pQuest._finishedQuests.ContainsKey(_scriptQuestOverride._questName))
			{
				_isPortalOpen = true;
				return;
			}
			_isPortalOpen = false;
		}
		if ((bool)_scriptQuestOverride && _openPortalIfOnQuest)
		{
			_isPortalOpen = _pQuest._scriptableQuests.Contains(_scriptQuestOverride);
		}
	}

	[ServerCallback]
	public void Server_InteractPortal(NetworkIdentity _netID, ZoneDifficulty _setDifficulty)
	{
		MapInstancingManager mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;
		Player _player = _netID.GetComponent<Player>();
		if (_scenePortal._subScene != string.Empty)
		{
			mapInstanceManager.Init_SendPeer_ToScene(_netID.connectionToClient, _player.gameObject.scene.path, _scenePortal._subScene, _scenePortal._spawnPointTag, _setDifficulty);
		}
		else
		{
			Debug.LogError("No subscene applied to this portal.");
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(base.transform.position + Vector3.up * 4.5f, "_portalIco", false);
	}
}
