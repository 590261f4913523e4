/*
 * Moves a skill indicator to the point under the mouse cursor and tints it to show whether that
 * spot is allowed. Each frame, once the main player and game manager exist, it casts a ray from
 * the main camera through the cursor into this object's physics scene, using the layers and limits
 * in _IP. A hit shows the renderer, places the indicator 0.5 units above the point and sets
 * _isConfirm; a miss hides it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class MouseWorldPosition : MonoBehaviour
{
     //INSTANCE REF.
    public static MouseWorldPosition _current { get; private set; }


    //INDICATOR PARAMETERS REF
    public SkillIndicator_Parameters _IP;


    //REF. SPHERE TO MOVE TO MOUSE POSITION
    [Header("Indicator Mouse World Positioner")]
    [SerializeField] Transform _displayObj = null;
    [SerializeField] Renderer _objRend = null;


    //OTHER VARIABLES
    public bool _isConfirm = false;
    float _distanceFromPlayer = 0f;


    //RAYCAST OBJ DATA
    RaycastHit hitData;
    Ray ray;
    Vector3 worldPosition;
    Vector3 _normal;


    #region | UNITY BUILT-IN CALLS |

    void Awake()
    {
        //ASSERT INSTANCE
        _current = this;


        //INITIALIZE
        _objRend.enabled = false;
    }
    void Update()
    {
        if (!Player._mainPlayer) { return; }
        if (!GameManager._current) { return; }
        

        // While the main player is buffering, the indicator follows the player's transform.
        if (Player._mainPlayer._bufferingStatus) { transform.SetParent(Player._mainPlayer.transform); }
        else { transform.SetParent(null); }


        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
            ray = CameraFunction._current._mainCamera.ScreenPointToRay(Input.mousePosition);

            // The ray is limited to 1000 units and to the layers in _IP.layerMask.
            if (_physicsScene.Raycast(ray.origin, ray.direction, out hitData, 1000f, _IP.layerMask))
            {
                _objRend.enabled = true;
                

                //SET POSITIONS
                worldPosition = hitData.point + new Vector3(0, 0.5f, 0);
                _normal = hitData.normal;


                //CONFIRM DISTANCE FROM PLAYER
                _objRend.material.SetColor("_TintColor", _IP._confirmColor); _isConfirm = true;
                if (_IP._measureDistanceFromPlayer)
                {
                    // This measures from where the indicator was placed last frame, because it is
                    // moved only further down.
                    _distanceFromPlayer = Vector3.Distance(_displayObj.position, Player._mainPlayer.transform.position);

                    if (_distanceFromPlayer >= _IP._distanceToDeny) { _objRend.material.SetColor("_TintColor", _IP._denyColor); _isConfirm = false; }
                }


                //CONFIRM IF HIT IS NOT OUTSIDE GIVEN CLAMP DEGREE RANGE
                if (hitData.normal.z <= (-_IP._clampAngleAxis.z) || hitData.normal.x <= (-_IP._clampAngleAxis.x))
                { _objRend.material.SetColor("_TintColor", _IP._denyColor); _isConfirm = false; }

                if (hitData.normal.z >= (_IP._clampAngleAxis.z) || hitData.normal.x >= (_IP._clampAngleAxis.x))
                { _objRend.material.SetColor("_TintColor", _IP._denyColor); _isConfirm = false; }
                

                //APPLY POSITIONS
                if (_IP._snapAngle) _displayObj.SetPositionAndRotation(worldPosition, Quaternion.LookRotation(_normal));
                if (!_IP._snapAngle) _displayObj.position = worldPosition;
            }
            else _objRend.enabled = false;
    }

    #endregion
}
