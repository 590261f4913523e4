using Mirror;
using UnityEngine;

public class CreepPushCollision : MonoBehaviour
{
    Creep _parentCreep = null;
    public Collider _physicalCollider = null;

    [SerializeField] float _pushJumpBuffer = 0f;

    void Awake()
    {
        _parentCreep = GetComponentInParent<Creep>();
    }

    void FixedUpdate()
    {
        if (_pushJumpBuffer > 0)
        {
            _pushJumpBuffer -= Time.deltaTime;
        }
        else
        {
            _pushJumpBuffer = 0;

            if (_parentCreep._currentCreepCondition == CreepCondition.DEAD) 
            {
                return;
            }

            PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

            Collider[] detectedColliders = new Collider[3];
            int count = physicsScene.OverlapSphere(transform.position, 4.5f, detectedColliders, LayerMask.GetMask("Creep_PushCollider", "CreepObject"), QueryTriggerInteraction.Ignore);
           
            for (int i = 0; i < count; i++)
            {
                Collider collider = detectedColliders[i];

                if (!collider) 
                {
                    continue;
                }

                Init_CollisionCheck(collider);
            }
        }
    }

    void Init_CollisionCheck(Collider _collider)
    {
        if (_collider.transform.root == transform) 
        {
            // Skip colliders belonging to this creep
            return;
        }

        // Only Check Against Other Creeps
        if (!_collider.gameObject.GetComponentInParent<Creep>())
           return;

        //  Do Not Check Against Dead Creeps
        if (_parentCreep._currentCreepCondition == CreepCondition.DEAD)
            return;

        // Do not push again while the push buffer is running
        if (_pushJumpBuffer > 0) 
        {
            return;
        }

        // Finally, Get the Creep
        var _otherCreep = _collider.gameObject.GetComponentInParent<Creep>();

        // Just in case CreepInRange.cs doesn't exculde Objects without Creep.cs
        if (!_otherCreep)
            return;

        // Dont Push Dead Creeps
        if (_otherCreep._currentCreepCondition == CreepCondition.DEAD)
            return;

        // Only Apply Force if Other Creep is at a Lower Y value than Me
        // !!! Note: This works because View Ranges are downwards. !!!
        if (_otherCreep.transform.position.y > transform.position.y)
        {
            // Dont Apply Upwards Force for Creeps at a Higher Height
            //  - i.e. Falling or In the Air
            return;
        }


        if (_otherCreep == _parentCreep)
        {
            return;
        }


        //////////////////////
        ///  Apply Force  ///
        //////////////////////


        // Server Only
        if (!_otherCreep.isServer) 
        {
            return;
        }


        _otherCreep._creepRB.AddRelativeForce(0, 15.5f, 0, ForceMode.Impulse);
        _otherCreep._creepRB.AddForce(_otherCreep.transform.forward * 8.5f, ForceMode.VelocityChange);

        _pushJumpBuffer = 0.8f;
    }
}
