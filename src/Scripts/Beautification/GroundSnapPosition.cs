/*
 * Each frame, shows the target object only when the main player exists and is in this object's
 * scene. It then sphere-casts down against the Ground layer in this scene's own physics scene. On
 * a hit, it turns the target's forward axis along the surface normal and moves the target to the
 * hit point plus an offset. On a miss, it hides only the renderer and leaves the target where it
 * last was.
 */
using UnityEngine;

public class GroundSnapPosition : MonoBehaviour
{
    [SerializeField] private Transform _transformObject = null;
    [SerializeField] private Renderer _objectRend = null;

    [SerializeField] private float _groundDetectRadius = 1.25f;
    [SerializeField] private float _groundDetectLength = 10.5f;
    [SerializeField] private float _groundDetectionAdjust = 1.5f;
    [SerializeField] private Vector3 _snapPositionAdjust = Vector3.zero;
    [SerializeField] private bool _snapToGround = true;
    [SerializeField] private bool _applyRotationAngle = true;
    [SerializeField] private bool _useLocalPosition = false;
    [SerializeField] private bool _useLocalRotation = false;


    private Vector3 _hitPointNormal;

    private void Update()
    {
        if (!Player._mainPlayer)
        {
            // Deactivates the whole target object, not just its renderer.
            _transformObject.gameObject.SetActive(false);
        }
        else if (this.gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            _transformObject.gameObject.SetActive(false);
        }
        else
        {
            _transformObject.gameObject.SetActive(true);

            RaycastHit _vHit;
            // The cast starts _groundDetectionAdjust above this transform, so ground slightly
            // above the pivot is still found. With the defaults, it starts 1.5 up and sweeps 10.5
            // down with radius 1.25, reaching about 9 below the pivot.
            if (gameObject.scene.GetPhysicsScene().SphereCast(transform.position + new Vector3(0, _groundDetectionAdjust, 0), 
                _groundDetectRadius, Vector3.down, out _vHit, _groundDetectLength, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal))
            {
                _hitPointNormal = _vHit.normal;
                if (_objectRend) { _objectRend.enabled = true; }

                if (_applyRotationAngle)
                {
                    if (_useLocalRotation)
                    {
                        _transformObject.localRotation = Quaternion.LookRotation(_hitPointNormal);
                    }
                    else if (_hitPointNormal != Vector3.zero)
                    {
                        _transformObject.rotation = Quaternion.LookRotation(_hitPointNormal);
                    }
                }

                if (_snapToGround)
                {
                    // The offset is added as-is and is not rotated by the surface normal.
                    if (_useLocalPosition) { _transformObject.localPosition = _vHit.point + _snapPositionAdjust; }
                    else { _transformObject.position = _vHit.point + _snapPositionAdjust; }
                }
            }
            else if (_objectRend) { _objectRend.enabled = false; }
        }
    }
}
