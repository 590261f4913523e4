/*
 * Moves a UI element around a circle of radius `radius` at `speed` radians per second, centred on
 * `offset`.
 */
using UnityEngine;

public class SinRot : MonoBehaviour
{
    public float radius = 10f;
    public float speed = 1f;

    public bool offsetIsCenter = true;
    public Vector3 offset;
    public RectTransform pos;

    void Start() 
    {
        if (offsetIsCenter) offset = pos.anchoredPosition;
    }

    void Update()
    {
        // At time zero the element sits at offset.x + radius, offset.y.
        pos.anchoredPosition = new Vector3(radius * Mathf.Cos(Time.time * speed) + offset.x, radius * Mathf.Sin(Time.time * speed) + offset.y, offset.z);
    }
}
