/*
 * Eases localScale toward setScale every frame, and snaps it back to originScale each time the
 * component is enabled.
 */
using UnityEngine;

public class LerpScale : MonoBehaviour
{
    [SerializeField] private float lerpSpeed = 12.5f;
    public Vector3 setScale = Vector3.one;
    public Vector3 originScale = Vector3.one;
    
    void OnEnable() => Apply_OriginScale();

    public void Apply_OriginScale() => transform.localScale = originScale;

    /// <summary>
    /// At 60 fps the step is 12.5 × 0.0167 ≈ 0.21 of the remaining gap.
    /// </summary>
    void Update() => transform.localScale = Vector3.Lerp(transform.localScale, setScale, lerpSpeed * Time.deltaTime);


}
