/*
 * Each frame, moves this object to a target's position plus an offset, optionally copying the
 * target's rotation or the camera's yaw. It then turns the object toward a LookDirection transform
 * or, when none is set, toward the main player.
 */
using UnityEngine;

public class PositionSet : MonoBehaviour
{
    [Header("Transform Key")]
    public Transform target = null;
    public Transform LookDirection = null;
    public Vector3 positionAdjust = Vector3.zero;
    public bool SetRotation = false;
    public bool SetRotation_ToCameraRotation = false;
    public bool SetToPlayer = false;
    public bool lookAtPlayer = false;
    public bool useLocalPosition = false;
    
    void Update() 
    {
        if (SetToPlayer && Player._mainPlayer)
        {
            target = Player._mainPlayer.transform;
        }
        
        if (target)
        {
            if (!useLocalPosition)
            {
                transform.position = target.position + positionAdjust;
            }
            else
            {
                // Writes the target's world position into localPosition. This matches the
                // world-space branch only when the parent has an identity transform.
                transform.localPosition = target.position + positionAdjust;
            }
            
            if (SetRotation)
            {
                transform.rotation = target.rotation;
            }

            if (SetRotation_ToCameraRotation)
            {
                // Only the camera's Y rotation is used, so the object turns around the vertical
                // axis only.
                transform.localRotation = Quaternion.Euler(new Vector3(0.0f, CameraFunction._current._RotY, 0.0f));
            }
        }

        // Facing runs after the rotation copies, so it overrides them whenever it applies.
        if (LookDirection)
        {
            Vector3 dir = LookDirection.position - transform.position;
            transform.rotation = Quaternion.LookRotation(dir.normalized);
        }
        else
        {
            if (lookAtPlayer && Player._mainPlayer)
            {
                Vector3 dir = Player._mainPlayer.transform.position - transform.position;
                transform.rotation = Quaternion.LookRotation(dir.normalized);
            }
        }
    }
}
