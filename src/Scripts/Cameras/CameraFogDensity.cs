using UnityEngine;

public class CameraFogDensity : MonoBehaviour
{
    public float fogDensity;
    float previousFogDensity;

    void OnPreRender()
    {
        previousFogDensity = fogDensity;
    }

    void OnPostRender()
    {
        RenderSettings.fogDensity = previousFogDensity;
    }
}
