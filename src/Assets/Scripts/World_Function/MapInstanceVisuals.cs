/*
 * Holds one map's lighting, fog and weather settings as a serializable inspector block, with no
 * behaviour of its own.
 */
using UnityEngine;

[System.Serializable]
public class MapInstanceVisuals
{
    [Header("Day/Night Cycle Conditions")]
    public bool _isInteriorInstance = false;
    [Space]
    public Color _skySolidColor         = Color.white;
    public Color _fogColor              = Color.white;
    public bool _shareFogWithSkyColor   = true;
    public Color _ambientColor          = Color.white;
    public Color _directionalLightColor = Color.white;
    [Space]
    public Color _directionalLightNightColor = Color.black;
    public Color _skySolidNightColor         = Color.black;
    public Color _ambientNightColor          = Color.black;
    [Space]
    public Vector3 _directionalLightNightRotation = Vector3.zero; // day->night & night->day

    [Header("Fog")]
    public FogMode _fogMode = FogMode.ExponentialSquared;
    public float _skybox_fogDensity = 0.03f,
                 _mainCam_fogDensity= 0.03f;
    public bool _enableFog = true;

    [Header("Weather Conditions")]
    public ParticleSystem _weatherParticleSystem = null;
    /// <summary>
    /// The Range attribute limits only the inspector slider to 0–100.
    /// </summary>
    [Range(0, 100)]         public int _chanceForWeather = 0;
    public float _weatherIntervalBuffer = 250.89f;                       // every x amount of seconds, there is a percent chance to start weather.
}
