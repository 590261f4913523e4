using UnityEngine;
using Mirror;

// controls how a creep responds when the player enters its general awareness radius (radius expanded to be as wide as possible)
public class CreepAwareness : MonoBehaviour
{
    [Header("Creep Awareness Behavior")]
    public SphereCollider _awarenessSphere = null;
    private int _awarenessChance = 1;

    private Vector3 _pointOfInterestSpot;
    private Creep _baseCreep = null;

    [Header("Runtime")]
    public NetworkIdentity _aggroTargetBeforeDeath = null;
    public float _interestToAggroBuffer = 0f;
    public float _assistAggroBuffer = 0.6f;
    public float _onDeathBuffer = 0f;
    private float _generalInterestBuffer = 0f;
    private bool _isInterested = false;

    void Awake() => _baseCreep = GetComponentInParent<Creep>();
    void Update()
    {
        if (!_baseCreep.isServer) // client does not handle awareness
        {
            enabled = false;
            return;
        }

        if (!_baseCreep._scriptCreep._canAggro) // creep cannot be aggroed, so no awareness behavior should be active
        {
            return;
        }

        // Read every frame so a change to the shared radius takes effect at once.
        float _radius = GameManager._current._statLogics._awarenessRadius;
        _awarenessSphere.radius = _radius;

        Handle_BufferParams();

        // in the event the creep has lost awareness, reset all values
        if (_baseCreep._currentCreepCondition != CreepCondition.ACTIVE)
        {
            // The sphere stays on while _onDeathBuffer runs so a dead creep keeps reaching
            // OnTriggerStay and can pull neighbours onto _aggroTargetBeforeDeath.
            _awarenessSphere.enabled = _onDeathBuffer > 0f;

            // Re-set every frame while not active, so once the creep becomes active again it
            // cannot become interested for about one second.
            _generalInterestBuffer = 1f;
            _isInterested = false;

            return;
        }

        // enable awareness sphere 
        _awarenessSphere.enabled = true;

        // Only a creep that is not active may keep a remembered target, so it is dropped as soon
        // as the creep is active.
        _aggroTargetBeforeDeath = null;

        Handle_InterestCondition();
    }

    void Handle_BufferParams()
    {
        _awarenessChance = _baseCreep._scriptCreep._awarenessChance;

        // Each buffer can dip a little below zero for one frame before it is clamped. Every check
        // uses > 0, so a negative value already counts as expired.
        if (_generalInterestBuffer > 0f)
        {
            _generalInterestBuffer -= Time.deltaTime;
        }
        else
        {
            _generalInterestBuffer = 0f;
        }

        if (_onDeathBuffer > 0f)
        {
            _onDeathBuffer -= Time.deltaTime;
        }
        else
        {
            _onDeathBuffer = 0f;
        }

        if (_assistAggroBuffer > 0f)
        {
            _assistAggroBuffer -= Time.deltaTime;
        }
        else
        {
            _assistAggroBuffer = 0f;
        }

        if(_interestToAggroBuffer > 0)
        {
            _interestToAggroBuffer -= Time.deltaTime;
        }
        else
        {
            _interestToAggroBuffer = 0f;
        }
    }

    // called when looking to see if we should aggro on the player while staying idle
    public void Init_InterestPoint(Vector3 _position)
    {
        if (_baseCreep._currentCreepCondition != CreepCondition.ACTIVE)
        {
            return;
        }

        if (_baseCreep.Network_aggroedNetObj) // creep already aggroed
        {
            return;
        }

        _baseCreep.Init_AggroIcon(0);
        _interestToAggroBuffer = GameManager._current._statLogics._awareToAggroTime;

        _generalInterestBuffer = 3.5f;
        _isInterested = true;
        _pointOfInterestSpot = _position;
    }

    void Handle_InterestCondition() // creep becomes interested after point of interest was set by awareness sphere collider
    {
        if (_baseCreep.Network_aggroedNetObj) // creep has already aggroed
        {
            return;
        }

        // Interest lasts only as long as the 3.5 second buffer set in Init_InterestPoint, then
        // lapses by itself.
        _isInterested = _isInterested && _generalInterestBuffer > 0f;

        // stop pathfinding from continuing
        if (!_isInterested)
        {
            return;
        }

        Vector3 _lookDirect = _pointOfInterestSpot - _baseCreep.transform.position;
        // Flattened so the creep only turns about the vertical axis.
        _lookDirect.y = 0f;

        _baseCreep._pathFindCtrl._target = null;
        // Re-issued every frame while interested, so pathfinding stays held until interest lapses.
        _baseCreep._pathFindCtrl.Disable_Pathfinding(0.65f);

        // At 60 fps the blend factor is about 9.5 / 60 ≈ 0.16 per frame, a quick turn that eases
        // in.
        _baseCreep.transform.rotation = Quaternion.Lerp(_baseCreep.transform.rotation, Quaternion.LookRotation(_lookDirect), 9.5f * Time.deltaTime);
    }

    void OnTriggerStay(Collider other)
    {
        // Ignores colliders from any other loaded scene.
        if(other.gameObject.scene != gameObject.scene)
        {
            return;
        }

#pragma warning disable
        if (other.gameObject.GetComponentInParent<Player>())
        {
            Player _player = other.gameObject.GetComponentInParent<Player>();
            Handle_PlayerCollisionBehavior(_player, other);
        }
#pragma warning restore
#pragma warning disable
            // When Player sits on the collider object itself, this is a second call for the same
            // player. The call then returns early, since the first set interest or the cooldown.
            if (other.gameObject.TryGetComponent(out Player _p))
        {
            Handle_PlayerCollisionBehavior(_p, other);
        }
#pragma warning restore
#pragma warning disable
        if (other.gameObject.GetComponentInParent<CreepBehavior>())
        {
            Handle_AggroAssist(other.gameObject.GetComponentInParent<CreepBehavior>());
        }
#pragma warning restore
#pragma warning disable
        if (other.gameObject.GetComponentInParent<ProjectileObject>())
        {
            Handle_ProjectileAwareness(other.gameObject.GetComponentInParent<ProjectileObject>());
        }
#pragma warning restore
    }

    void Handle_PlayerCollisionBehavior(Player _p, Collider other)
    {
        if(_baseCreep.Network_aggroedNetObj) // creep is already aggroed towards a player, awareness behavior need not be activated
        {
            return;
        }

        if (_p._currentPlayerCondition != PlayerCondition.ACTIVE)
            return;

        if (_p._bufferingStatus)
            return;

        bool _canDetectTarget = _baseCreep.CanDetectAggroTarget(other.gameObject);
        if(!_canDetectTarget)
        {
            return;
        }

        if (_isInterested) // creep is already interested in moving to an aggro target
        {
            return;
        }

        if(_generalInterestBuffer > 0) // creep cannot become interested from buffer
        {
            return;
        }

        // roll the dice to see if this creep should become interested and begin tracking towards target
        int _rand = Random.Range(0, 101);
        if (_rand <= _awarenessChance)
        {
            Vector3 _pointOfInterestSpot = _p.transform.position;
            _pointOfInterestSpot.y = 0f;

            Init_InterestPoint(_pointOfInterestSpot);
        }
        else
        {
            // A failed roll blocks any new roll for 3.5 seconds, because both roll paths return
            // early while this buffer is above zero.
            _generalInterestBuffer = 3.5f;
        }
    }
    void Handle_AggroAssist(CreepBehavior _cB) // who is causing a creep to go into aggro assist
    {
        if (_cB == _baseCreep._creepBehavior) // this is the creep instigating and cannot assist itself
        {
            return;
        }

        // Throttles assists to one every 0.35 seconds. The 0.6 starting value also holds them off
        // right after spawn.
        if (_assistAggroBuffer > 0f)
        {
            return;
        }


        NetworkIdentity _targetToAggroOn = null;
        if (_baseCreep._parentCreepSpawner._playersWithinSpawnerRadius.Count <= 0 && _baseCreep._parentCreepSpawner._resetAggroedCreepsIfEmptyRadius)
        {
            return;
        }

        // This branch and the next need different conditions (ACTIVE vs DEAD), so at most one of
        // them picks the target.
        if (_baseCreep.Network_aggroedNetObj && _baseCreep._currentCreepCondition == CreepCondition.ACTIVE) // this given creep is aggroed on a player
        {
            _targetToAggroOn = _baseCreep.Network_aggroedNetObj;
        }

        if(_aggroTargetBeforeDeath && _baseCreep._currentCreepCondition == CreepCondition.DEAD) // this creep is currently dead but has awareness trigger left active (asking for mercy)
        {
            _targetToAggroOn = _aggroTargetBeforeDeath;
        }

        if (!_targetToAggroOn) // something went wrong, we dont have a desired aggro target to print over
        {
            return;
        }

        if (_cB == null || !_cB._baseCreep)
        {
            return;
        }

        Creep _creep = _cB._baseCreep;

        if (_creep._currentCreepCondition != CreepCondition.ACTIVE) // creep is dead, doesnt need to be aggroed
        {
            return;
        }

        if (_creep._parentCreepSpawner._playersWithinSpawnerRadius.Count <= 0) // creep has no one in its spawner
        {
            return;
        }

        if (_creep.Network_aggroedNetObj)
        {
            // already aggroed on something
            return;
        }

        // An assist type not listed here falls through and assists.
        switch (_creep._scriptCreep._creepAssistType)
        {
            case CreepAssistType.ASSIST_OTHER_CREEPS:
                break;

            case CreepAssistType.ASSIST_SAME_CREEP:
                {
                    if (_baseCreep._scriptCreep != _creep._scriptCreep)
                    {
                        // not the same script creep type
                        return;
                    }
                }
                break;

            case CreepAssistType.NO_ASSISTANCE:
                return;
        }
        
        _creep.Network_aggroedNetObj = _targetToAggroOn;
        // forced threat registration
        _creep.Server_AddThreat(_targetToAggroOn, 5f);
        _creep.Init_AggroIcon(1);

        // Only a successful assist starts the throttle. Early returns leave it at zero.
        _assistAggroBuffer = 0.35f;
    }
    void Handle_ProjectileAwareness(ProjectileObject _projObj)
    {
        if (_baseCreep.Network_aggroedNetObj) // creep is already aggroed
        {
            return;
        }

        if (!_projObj)
        {
            return;
        }

        if (!_projObj._parentTransform)
        {
            return;
        }

        // Only projectiles whose parent transform carries a Player draw interest.
        if (!_projObj._parentTransform.GetComponent<Player>())
        {
            return;
        }

        if (_isInterested) // creep is already interested in moving to an aggro target
        {
            return;
        }

        if (_generalInterestBuffer > 0) // creep cannot become interested from buffer
        {
            return;
        }

        // roll the dice to see if this creep should become interested and begin tracking towards target
        int _rand = Random.Range(0, 101);
        if (_rand <= _awarenessChance)
        {
            Vector3 _pointOfInterestSpot = _projObj.transform.position;
            _pointOfInterestSpot.y = 0f;

            Init_InterestPoint(_pointOfInterestSpot);
        }
        else
        {
            _generalInterestBuffer = 3.5f;
        }
    }
}
