/*
 * Applies this camera's own fog density only while it renders, then restores the global value for
 * other cameras.
 */
using UnityEngine;

public class CameraFogDensity : MonoBehaviour
{
    public float fogDensity;
    float previousFogDensity;

    void OnPreRender()
    {
        // Saving before overriding lets OnPostRender undo the change.
        previousFogDensity = RenderSettings.fogDensity;
        RenderSettings.fogDensity = fogDensity;
    }

    void OnPostRender()
    {
        RenderSettings.fogDensity = previousFogDensity;
    }
}
