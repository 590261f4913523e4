/*
 * Settings read by MouseWorldPosition: the layers the cursor ray can hit, confirm and deny tints,
 * a deny distance from the player, per-axis normal limits and surface alignment.
 */
using UnityEngine;
using UnityEngine.Events;


[System.Serializable]
public class SkillIndicator_Parameters
{
    //DISPLAY
    [Header("Display")]
    public Texture _indicatorTexture;
    public Mesh _indicatorMesh;


    //LOGIC
    [Header("Logic")]
    public LayerMask layerMask;
    public Color _confirmColor = Color.cyan;
    public Color _denyColor = Color.red;

    //DISTANCE CALCULATIONS
    [Header("Distance Calculation")]
    public bool _measureDistanceFromPlayer = true;
    public float _distanceToDeny = 20.5f;

    public Vector3 _clampAngleAxis = Vector3.zero;
    public bool _snapAngle = true;
}
