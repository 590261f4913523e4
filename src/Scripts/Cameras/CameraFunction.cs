/*
 * Runs a single camera rig that follows the main player, turns from alternate-axis input and
 * controls cursor locking. Update disables both cameras when there is no main player. In game it
 * runs Handle_CameraControl for cursor and rotation. Otherwise it snaps to the player through
 * CameraReset and frees the cursor. LateUpdate then moves the position toward the player plus
 * positionAdjust, either by lerp or by snapping once the player has been out of game for 0.3 s.
 * While _initCameraOverride is set, the rig blends toward a fixed pose and stops following, and
 * CameraReset_Lerp opens a 0.45 s window in which rotation eases to the player's yaw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MilkShake;

public class CameraFunction : MonoBehaviour
{
    public static CameraFunction _current;

    [Header("Cameras")]
    public Camera _mainCamera = null;
    public Camera _UICamera = null;

    [Header("Transform Key")]
    [SerializeField] Transform _CameraFollowObj = null;
    public Vector3 _overridePosition = Vector3.zero;
    public Vector3 _overrideRotation = Vector3.zero;
    public bool _initCameraOverride = false;
    public Vector3 positionAdjust = Vector3.zero;

    public Shaker MyShaker;
    public ShakePreset ShakePreset;
    public ShakePreset _verticalShakePreset;

    [Header("Control Values")]
    public float step = 0f;
    public float _clampAngleUp = 80f;
    public float _clampAngleDown = 50f;
    public float inputSensitivity = 0f;
    private float finalInputX = 0f;
    private float finalInputZ = 0f;
    public float _RotX = 0f;
    public float _RotY = 0f;
    private Quaternion localRotation;

    public bool _unlockedCamera = false;

    private float _snapLoadCameraBuffer = 0f;

    #region Unity Functions

    private void Awake()
    {
        // Only the first instance is kept. A later duplicate destroys its GameObject and returns
        // before axis setup.
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // set up camera axis
        Vector3 rot = transform.localRotation.eulerAngles;
        // Seeding the accumulators from the starting rotation lets the first input continue from
        // that pose instead of jumping to zero.
        _RotY = rot.y;
        _RotX = rot.x;
    }

    void Update()
    {
        // Until a follow target is known, the rig is held at identity rotation.
        if (!(bool)_CameraFollowObj)
        {
            transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        // sync up UICamera.
        _UICamera.fieldOfView = _mainCamera.fieldOfView;

        if (!Player._mainPlayer)
        {
            _mainCamera.enabled = false;
            _UICamera.enabled = false;

            return;
        }

        // The target is reassigned every frame, so it follows whichever object is currently the
        // main player.
        _CameraFollowObj = Player._mainPlayer.transform;

        // if we are ingame.
        if (Player._mainPlayer._currentGameCondition == GameCondition.IN_GAME)
        {
            _mainCamera.enabled = true;
            _UICamera.enabled = true;
            Handle_CameraControl();
        }
        else
        {
            // CameraReset reads _CameraFollowObj, which was assigned just above, so it never runs
            // before a target exists.
            CameraReset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }

    private void Handle_CameraControl()
    {
        // keep camera unlocked if targeting an entity
        if (_unlockedCamera)
        {
            // While unlocked with an entity targeted, the cursor state is left as it is. Without a
            // target it is freed, and when locked it is locked and hidden.
            if (!Player._mainPlayer.GetComponent<PlayerTargeting>()._targetedEntity)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        // This toggle can be overridden by the branches below in the same frame. For example, with
        // a targeted entity and the tab menu closed, the camera ends up unlocked whatever was
        // pressed.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.BackQuote) || Input.GetKeyDown(InputControlManager.current._tabMenu))
            _unlockedCamera = !_unlockedCamera;

        // if player is targeting an entity.
        if (Player._mainPlayer.GetComponent<PlayerTargeting>()._targetedEntity)
        {
            if (TabMenu._current._isOpen)
            {
                _unlockedCamera = false;
            }
            else
                _unlockedCamera = true;
        }
        else
        {
            if (TabMenu._current._isOpen)
            {
                _unlockedCamera = true;
            }
            else if (Input.GetKey(InputControlManager.current._tabMenu))
            {
                _unlockedCamera = false;
            }

            if (Player._mainPlayer._inChat)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                _unlockedCamera = true;
            }

            if (_initCameraOverride)
            {
                transform.SetPositionAndRotation(Vector3.Lerp(transform.position, _overridePosition, 3f * Time.deltaTime), Quaternion.Lerp(transform.rotation, Quaternion.Euler(_overrideRotation), 3f * Time.deltaTime));
                // While the override is active, the collision dolly's limit drifts toward 30
                // units, and CameraCollision still caps it at 60.
                CameraCollision._current.maxDistance = Mathf.Lerp(CameraCollision._current.maxDistance, 30f, 3f * Time.deltaTime);
            }

            // The override blend above still runs, but returning here skips all input-driven
            // rotation while unlocked.
            if (_unlockedCamera)
            {
                return;
            }

            finalInputX = InputControlManager.current.altHoriz_input;
            finalInputZ = InputControlManager.current.altVert_input;

            // Vertical input pitches and horizontal input yaws. Only pitch is clamped: with the
            // defaults _RotX stays within [-50, 80], while _RotY grows without wrapping.
            _RotX += finalInputZ * inputSensitivity;
            _RotY += finalInputX * inputSensitivity;
            _RotX = Mathf.Clamp(_RotX, -_clampAngleDown, _clampAngleUp);

            localRotation = Quaternion.Euler(new Vector3(_RotX, _RotY, 0f));

            // During the reset window the rig eases to the cached yaw at level pitch. The
            // accumulators are overwritten each frame, so input taken in that window is discarded
            // and control resumes from the reset pose.
            if (_isLerpingReset)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0f, _cachedEuler, 0f)), 12.5f * Time.deltaTime);
                _RotY = _cachedEuler;
                _RotX = 0f;
            }
            else if ((bool)_CameraFollowObj)
                transform.rotation = localRotation;
        }
    }

    /// <summary>
    /// Reset camera to the object's whereabouts. 
    /// </summary>
    public void CameraReset()
    {
        transform.position = _CameraFollowObj.position + positionAdjust;
        _RotY = _CameraFollowObj.transform.eulerAngles.y;
        _RotX = 0f;
    }

    public void CameraReset_Lerp()
    {
        // A second call during a reset is ignored, so the cached yaw is not replaced partway
        // through.
        if (_isLerpingReset) return;

        StartCoroutine(Handle_CamReset_Lerp());
    }

    private float _cachedEuler = 0f;
    private bool _isLerpingReset = false;
    /// <summary>
    /// Only the flag and target yaw are set here; the easing itself happens in Handle_CameraControl
    /// while this waits.
    /// </summary>
    IEnumerator Handle_CamReset_Lerp()
    {
        _cachedEuler = _CameraFollowObj.transform.eulerAngles.y;
        _isLerpingReset = true;

        yield return new WaitForSeconds(.45f);

        _isLerpingReset = false;

    }
    #region general camera stuff

    private void LateUpdate()
    {
        FollowTargetObj();
    }

    private void FollowTargetObj()
    {
        if (!Player._mainPlayer)
            return;

        if (!(bool)_CameraFollowObj) return;

        // doSnapLoad is decided before the buffer grows. At 60 fps the buffer reaches 0.3 after
        // about 18 frames out of game, and snapping starts on the next frame. The buffer stops at
        // 0.3 and returns to 0 in any other condition.
        bool doSnapLoad = Player._mainPlayer._currentGameCondition == GameCondition.NOT_IN_GAME && _snapLoadCameraBuffer >= 0.3f;

        if (Player._mainPlayer._currentGameCondition == GameCondition.NOT_IN_GAME && _snapLoadCameraBuffer < 0.3f)
            _snapLoadCameraBuffer += Time.deltaTime;

        if (Player._mainPlayer._currentGameCondition != GameCondition.NOT_IN_GAME)
            _snapLoadCameraBuffer = 0f;

        // The override owns the position, but the buffer above is still updated.
        if (_initCameraOverride)
            return;

        // The lerp factor is step * Time.deltaTime, so with step left at 0 the position does not
        // move unless snapping.
        if (doSnapLoad)
            transform.position = _CameraFollowObj.position + positionAdjust;
        else
            transform.position = Vector3.Lerp(transform.position, _CameraFollowObj.position + positionAdjust, step * Time.deltaTime);

    }
    #endregion

    #endregion
}
