/*
 * Makes a creep aggro a player seen inside its aggro capsule. The check runs only on the server;
 * clients disable the component. Update sizes the capsule from the global stat settings and
 * enables it only while the creep is active, able to aggro and without a target. OnTriggerStay
 * filters out players who are inactive, buffering or hidden. Handle_DetectEntityBehavior then
 * raycasts and assigns the player the ray hits as the creep's aggro target.
 */
using UnityEngine;
using Mirror;

// controls how a creep responds when the player sits inside its line of sight while in the creep's aggro/region radius 
public class CreepLineOfSight : MonoBehaviour
{
    private Creep _baseCreep = null;

    [Header("Creep Line Of Sight / Aggro Collider")]
    public CreepAwareness _creepAwareness = null;
    public CapsuleCollider _aggroCapsule = null;
    public LayerMask _layerMask;

    void Awake() => _baseCreep = GetComponentInParent<Creep>();

    void Update()
    {
        if (!_baseCreep.isServer) // client does not handle line of sight
        {
            enabled = false;
            return;
        }

        float _radius = GameManager._current._statLogics._lineOfSightRadius;
        float _length = GameManager._current._statLogics._aggroLength;
        Vector3 _centerPos = GameManager._current._statLogics._aggroCapsuleCenter;

        // The capsule is off once the creep has a target, so no new target is sought until it is
        // cleared.
        _aggroCapsule.enabled = !_baseCreep.Network_aggroedNetObj && _baseCreep._scriptCreep._canAggro && _baseCreep._currentCreepCondition == CreepCondition.ACTIVE;
        _aggroCapsule.radius = _radius;
        _aggroCapsule.height = _length;
        _aggroCapsule.center = _centerPos;
    }

    void OnTriggerStay(Collider other)
    {
        if (other.gameObject.scene != gameObject.scene)
        {
            return;
        }

        // A positive interest buffer postpones aggro.
        if (_creepAwareness._interestToAggroBuffer > 0)
        {
            return;
        }

        if(_baseCreep.Network_aggroedNetObj)
        {
            return;
        }

#pragma warning disable
        if (other.gameObject.GetComponentInParent<Player>())
        {
            Player _p = other.gameObject.GetComponentInParent<Player>();

            if (_p._currentPlayerCondition != PlayerCondition.ACTIVE) // player is not in an active condition
            {
                return;
            }

            if (_p._bufferingStatus) // player is buffering
            {
                return;
            }

            if (_p._isHidden) // player is hidden
            {
                return;
            }

            bool _canDetectTarget = _baseCreep.CanDetectAggroTarget(other.gameObject);
            if (_canDetectTarget)
            {
                Handle_DetectEntityBehavior(other.gameObject.transform);
            }
        }
#pragma warning restore
    }

    /// <summary>
    /// Repeats the buffer and target checks, then requires a ray to reach a player. The aggro
    /// target is whichever player the ray hits first.
    /// </summary>
    void Handle_DetectEntityBehavior(Transform _objectTransform)
    {
        if (_creepAwareness._interestToAggroBuffer > 0)
        {
            return;
        }

        if (_baseCreep.Network_aggroedNetObj)
        {
            return;
        }

        NetworkIdentity _identity = null;
        PlayerStats _playerStats = null;
        // fire raycast
        Vector3 _rayDirection = _objectTransform.position - _baseCreep.transform.position;
        // The ray starts 3.5 units above the creep's origin, is as long as the capsule height and
        // also hits trigger colliders.
        Vector3 _rayPivotPoint = _baseCreep.transform.position + (Vector3.up * 3.5f);

        if (gameObject.scene.GetPhysicsScene().Raycast(_rayPivotPoint, _rayDirection, out RaycastHit _rayHit, _aggroCapsule.height, _layerMask, QueryTriggerInteraction.Collide))
        {
            if (_rayHit.collider.gameObject.GetComponentInParent<Player>()) // see if our ray hit a player
            {

                Player _aggroPlayer = _rayHit.collider.gameObject.GetComponentInParent<Player>();

                if (_aggroPlayer._currentPlayerCondition != PlayerCondition.ACTIVE) // player is not in an active condition
                {
                    return;
                }

                if (_aggroPlayer._bufferingStatus) // player is buffering
                {
                    return;
                }

                if (_aggroPlayer._isHidden) // player is hidden
                {
                    return;
                }

                _identity = _aggroPlayer.GetComponent<NetworkIdentity>();
                _playerStats = _aggroPlayer.GetComponent<PlayerStats>();

                int _levelDifferenceToIgnore = _baseCreep._scriptCreep._levelDifferenceToIgnore;
                // Example: with an ignore difference of 5, a level-10 creep ignores a level-15
                // player unless that player is the one who tagged it. A difference of 0 disables
                // this rule.
                bool _playerIsHigherLevelThanThisCreep = _levelDifferenceToIgnore > 0 && (_playerStats._currentLevel - _baseCreep._creepLevel) >= _baseCreep._scriptCreep._levelDifferenceToIgnore && _baseCreep._playerTagged != _aggroPlayer;
                if (_playerIsHigherLevelThanThisCreep)
                {
                    return;
                }
            }
        }

        // Stays null when the ray hits nothing or a non-player, so no aggro happens.
        if (!_identity) // bad identity, no aggro
        {
            return;
        }

        if (!_playerStats) // bad aggro target, no aggro
        {
            return;
        }

        _baseCreep.Init_AggroIcon(1);

        // Clears the path block before the target is set, so the creep can start moving toward it.
        _baseCreep._pathFindCtrl._blocked = false;
        _baseCreep.Network_aggroedNetObj = _identity;
    }
}
