/*
 * Rotates this object after each frame's movement so it faces the same way as a camera, either
 * copying the camera's full orientation or only its heading on the horizontal plane.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private bool findMainCamera;

    [SerializeField]
    private bool ignoreY;

    private void LateUpdate()
    {
        // These nested ifs look up the camera only when none is set, findMainCamera is on and
        // CameraFunction._current exists.
        if (!m_Camera)
        if (findMainCamera)
        if (CameraFunction._current) 
        m_Camera = CameraFunction._current._mainCamera;

        if (ignoreY)
        {
            if (m_Camera == null)
                return;

            Vector3 forward = m_Camera.transform.forward;
            forward.y = 0;

            transform.rotation = Quaternion.LookRotation(forward);
        }
        else
        {
            if (m_Camera == null)
                return;

             Vector3 targetPos = transform.position + m_Camera.transform.rotation * Vector3.forward;

             transform.LookAt(targetPos, m_Camera.transform.rotation * Vector3.up);
        }
    }

}
