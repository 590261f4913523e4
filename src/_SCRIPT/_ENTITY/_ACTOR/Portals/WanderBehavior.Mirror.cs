/*
 * Makes an agent wander on the server. It picks random ground points at random intervals and hands
 * them to RaycastPathFinder as its target. A marker Transform is created once and holds the chosen
 * point. Wandering stops while the path finder targets an object that has a NetworkIdentity, so a
 * chase is not overridden. Clients that are not also the server turn the component off.
 */
using UnityEngine;
using UnityEngine.AI;
using Mirror;

[RequireComponent(typeof(RaycastPathFinder))]
public class WanderBehavior : NetworkBehaviour
{
    [Header("Wandering Behavior")]
    #region Variables
    public float _wanderingRadius = 7.5f;
    public float _wanderResetFloor = 2.5f;
    public float _wanderResetCeiling = 12.85f;
    private float _currentWanderResetTimer = 0f;
    /// <summary>
    /// Starts at 0, so the first frame that gets past the guards picks a position at once. After
    /// that it is a random value between floor and ceiling, 2.5 to 12.85 s by default.
    /// </summary>
    private float _wanderResetTimer;

    private Transform _wanderPositionTarget;
    private RaycastPathFinder _pathFindCtrl = null;

    public bool _disableWanderBehavior = false;
    #endregion

    #region Awake
        private void Awake() => _pathFindCtrl = GetComponent<RaycastPathFinder>();

        private void Update() => Handle_WanderingBehavior();
    #endregion

    #region OnStartClient 
    public override void OnStartClient()
    {
        base.OnStartClient();
        // A host is both client and server, so it keeps running; pure clients disable the
        // component.
        if(isServer == false)
            this.enabled = false;
    }
    #endregion
    #region Wandering Behavior
        [ServerCallback]
        private void Handle_WanderingBehavior()
        {
            // return if disabled by something.
            if(_disableWanderBehavior == true)
                return;

            // return if we have a networked target.
            if(_pathFindCtrl._target != null)
            {
                if(_pathFindCtrl._target.GetComponent<NetworkIdentity>())
                    return;
            }

            if(_wanderPositionTarget == null)
            {
                // The marker is made lazily the first time wandering runs. Its name includes the
                // netId to tell markers apart. It is parented here only until New_WanderPosition
                // detaches it.
                GameObject _wPosGen = new GameObject(string.Format("[netID: {0}] _wanderPositioner", netIdentity.netId));
                _wPosGen.transform.SetParent(this.transform);
                _wPosGen.transform.position = Vector3.zero;
                _wanderPositionTarget = _wPosGen.transform;
            }

             _currentWanderResetTimer += Time.deltaTime;
            if (_currentWanderResetTimer >= _wanderResetTimer) 
            {
                New_WanderPosition();
                _wanderResetTimer = Random.Range(_wanderResetFloor, _wanderResetCeiling);
                _currentWanderResetTimer = 0f;
            }
        }

        [ServerCallback]
        private void New_WanderPosition()
        {
            Vector3 newPos = RandomNavSphere(transform.position, _wanderingRadius, LayerMask.GetMask("AI_Navigation"));
            _pathFindCtrl._target = _wanderPositionTarget;

            // The marker is unparented so it stays at its world point while the agent walks toward
            // it.
            _wanderPositionTarget.transform.SetParent(null);
            _wanderPositionTarget.position = newPos;
        }
        [ServerCallback]
        private Vector3 RandomNavSphere(Vector3 origin, float dist, int layermask)
        {
            PhysicsScene currentPhysicsScene = gameObject.scene.GetPhysicsScene();
            // The sample is flattened to the agent's height and raised 35.85 units, then cast
            // straight down. For example, from origin (10, 0, 5) with radius 7.5, the ray starts
            // near (10±7.5, 35.85, 5±7.5) and lands on the AI_Navigation surface below.
            Vector3 randDirection = origin + Random.insideUnitSphere * dist;
            randDirection.y = transform.position.y;

            randDirection += Vector3.up * 35.85f;

            // The raycast uses this object's own physics scene, so a host running several scenes
            // hits the ground of the right one.
            if (currentPhysicsScene.Raycast(randDirection, Vector3.down, out RaycastHit hit, Mathf.Infinity, layermask, QueryTriggerInteraction.UseGlobal))
            {
                return hit.point;
            }

            // With no hit, the agent's current position is used, so it stays where it is until the
            // next pick.
            return transform.position;
        }

        private void OnDestroy() 
        {
            // The marker is not a child after its first use, so it has to be destroyed here or it
            // would be left in the scene.
            if(_wanderPositionTarget != null)
            Destroy(_wanderPositionTarget.gameObject);    
        }
    #endregion
}
