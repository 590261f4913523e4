/*
 * Keeps this trigger object 1.25 units above the main camera. While it overlaps a collider on the
 * "Water" layer, it turns on the camera's WaterCamera effect, its low-pass filter and a child
 * audio source at 0.65 volume, and leaving the water turns them off. While the main player is
 * buffering, the trigger callbacks do nothing, the object is parented to the player, and Update
 * forces the effects off, so they stay off whatever the trigger state.
 */
using UnityEngine;

public class CameraWaterDetector : MonoBehaviour
{
    private void Update()
    {
        Handle_CameraWaterDetector();

        // The override runs after repositioning on every buffering frame, so it wins over any
        // effect state left from before.
        if (Player._mainPlayer && Player._mainPlayer._bufferingStatus && Player._mainPlayer.isLocalPlayer)
        {
            GameObject obj = CameraFunction._current._mainCamera.gameObject;
            obj.GetComponent<WaterCamera>().effectActive = false;
            obj.GetComponent<AudioLowPassFilter>().enabled = false;
            obj.GetComponentInChildren<AudioSource>().volume = 0f;
        }
    }
    private void Handle_CameraWaterDetector()
    {
        if (!CameraFunction._current)
            return;

        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._bufferingStatus)
        {
            // The parent changes, but the position is set just below either way, so the object
            // stays over the camera.
            transform.SetParent(Player._mainPlayer.transform);
        }
        else
        {
            transform.SetParent(null);
        }

        const float rangeUp = 1.25f;
        Vector3 pos = CameraFunction._current._mainCamera.transform.position;
        // Only the height is offset; x and z match the camera.
        pos.y = CameraFunction._current._mainCamera.transform.position.y + rangeUp;
        transform.position = pos;
    }
    private void OnTriggerStay(Collider other)
    {
        if (!CameraFunction._current)
            return;

        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._bufferingStatus)
            return;

        GameObject obj = CameraFunction._current._mainCamera.gameObject;
        // OnTriggerStay fires on every physics step of the overlap, so the effects are applied
        // again while the object stays in water.
        if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            obj.GetComponent<WaterCamera>().effectActive = true;
            obj.GetComponent<AudioLowPassFilter>().enabled = true;
            obj.GetComponentInChildren<AudioSource>().volume = 0.65f;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!CameraFunction._current)
            return;

        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._bufferingStatus)
            return;

        GameObject obj = CameraFunction._current._mainCamera.gameObject;

        if (other.gameObject.layer == LayerMask.NameToLayer("Water"))
        {
            obj.GetComponent<WaterCamera>().effectActive = false;
            obj.GetComponent<AudioLowPassFilter>().enabled = false;
            obj.GetComponentInChildren<AudioSource>().volume = 0f;
        }
    }
}
