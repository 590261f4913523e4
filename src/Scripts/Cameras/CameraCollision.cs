/*
 * Keeps this camera on a line from its parent along dollyDir and shortens that line when a
 * linecast from the parent to the farthest allowed point hits the "Ground" layer. The camera eases
 * toward the resulting distance every frame. The mouse wheel changes maxDistance, which Update
 * keeps within [-2, 60]; Start sets it to 25. The main player's model is hidden while the main
 * camera is within 2.8 units of the player. Handle_DetectGroundLayer fills the shared hit field
 * that Update then reads, so it must run before the distance is worked out.
 */
using UnityEngine;

public class CameraCollision : MonoBehaviour
{
    /// <summary>
    /// Awake assigns the latest instance here, and CameraFunction reaches maxDistance through it.
    /// </summary>
    public static CameraCollision _current;

    public Vector3 dollyDir;
    public float loggedDistance;

    public float minDistance = 1f;
    public float maxDistance = 4f;
    public float smooth = 10f;
    public float distance;

    public float step = 0.9f;

    private RaycastHit hit;

    public bool _unhidePlayerModel = false;

    private void Awake()
    {
        _current = this;
        distance = transform.localPosition.magnitude; // we know how long the distance 
    }

    private void Start()
    {
        maxDistance = 25f;
    }

    public bool Handle_DetectGroundLayer()
    {
        LayerMask layerMask = LayerMask.GetMask("Ground");

        // The point dollyDir * maxDistance in the parent's local space, converted to world space,
        // is the farthest spot the camera may reach.
        Vector3 worldPos = transform.parent.TransformPoint(dollyDir * maxDistance);

        // Linecast to any object blocking the line between us.
        if (Physics.Linecast(transform.parent.position, worldPos, out hit, layerMask, QueryTriggerInteraction.Ignore))
        {
            // i hit some ground :3
            return true;
        }
        else
            return false;
    }

    void Update()
    {
        if (!Player._mainPlayer) return;
        PlayerVisual PV = Player._mainPlayer.GetComponent<PlayerVisual>();

        Handle_CameraZooming();
        if (maxDistance > 60f)
        {
            maxDistance = 60f;
        }

        float dist = Vector3.Distance(CameraFunction._current._mainCamera.transform.position, Player._mainPlayer.transform.position);

        // The flag makes RenderPlayerModel(true) run only once after the camera leaves range,
        // instead of on every frame.
        if (dist <= 2.8f)
        {
            PV.RenderPlayerModel(false);
            _unhidePlayerModel = true;
        }
        else if (_unhidePlayerModel)
        {
            PV.RenderPlayerModel(true);
            _unhidePlayerModel = false;
        }

        if (maxDistance <= -2f)
        {
            maxDistance = -2f;
        }

        if (Handle_DetectGroundLayer())
        {
            // For example, ground hit 10 units away with step 0.9 gives 9, clamped to
            // [minDistance, maxDistance], so the camera stops short of the surface.
            distance = Mathf.Clamp(hit.distance * step, minDistance, maxDistance);
        }
        else
            distance = maxDistance;

        transform.localPosition = Vector3.Lerp(transform.localPosition, dollyDir * distance, Time.deltaTime * smooth);
    }

    private void Handle_CameraZooming()
    {
        if (Player._mainPlayer._inUI) return;
        if (Player._mainPlayer._inChat) return;
        if (Player._mainPlayer._bufferingStatus) return;

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll == 0f)
            return;
        // A scroll value of 0.1 adds 3.55 units; Update applies the limits afterward.
        maxDistance += scroll * 35.5f;
    }
}
