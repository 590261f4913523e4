/*
 * Moves a player to another scene when the condition starts, and can first record a recall point.
 * Before moving, targets with no health left, targets that are not players and players without a
 * map instance are rejected. In a Field zone with _spawnRecallPortal set, the current map name and
 * scene path are stored as the recall destination. On the server, the cached spawn tag is also
 * stored. Update and End do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Mirror;

[CreateAssetMenu(fileName = "sceneTransferCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Scene Transfer Condition", order = 0)]
public class ScriptableSceneTransferCondition : ScriptableCondition
{
    [Header("Scene Transfer Condition")]
    [Scene]
    public string _sceneToTransfer = string.Empty;
    public string _spawnTag = "";
    public bool _spawnRecallPortal = false;
    public override void Init_ConditionEffect(StatusEntity _targetEntity, StatStruct _parentStatStruct)
    {
        // Taken together, these tests return when health ≤ 0, when the target is not a player, or
        // when the player has no map instance. This guarantees that _player and its map instance
        // are not null below.
        bool _killedOrDead = _targetEntity._currentHealth <= 0 || 
        _targetEntity._currentHealth > 0 && _targetEntity._isPlayer == null ||
        _targetEntity._currentHealth > 0 && _targetEntity._isPlayer != null && _targetEntity._isPlayer.Network_playerMapInstance == null;
        if(_killedOrDead == true)
            return;

        Player _player = _targetEntity._isPlayer;

        if(_player.Network_playerMapInstance._zoneType == ZoneType.Field && _spawnRecallPortal == true)
        {
            _player._recalledMapInstanceName = _player.Network_playerMapInstance._mapName;
            _player._recalledMapInstance = _player.Network_playerMapInstance.gameObject.scene.path;

            // Only the server writes the networked recall spawn tag. The name and path fields are
            // set on every instance that runs this.
            if(_player.isServer == true)
            _player.Network_recalledSpawnPointTag = _player._cachedSpawnPointTag;
        }

        // Travel always uses NORMAL difficulty and the asset's spawn tag. An empty tag is passed
        // on as is.
        _targetEntity._isPlayer.Server_SceneTransport(_sceneToTransfer, _spawnTag, ZoneDifficulty.NORMAL);
    }

    public override void Update_ConditionEffect(StatusEntity _targetEntity, ConditionData _conDat)
    {
        return;
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        return;
    }
}
