/*
 * Scales a flare sprite with camera distance and fades its alpha beyond a set distance, once per
 * LateUpdate.
 */
using UnityEngine;

public class LightSpriteDistance : MonoBehaviour
{
    [SerializeField] private Transform _m_Camera = null;
    [SerializeField] private bool findMainCamera = true;
    [SerializeField] private Transform _flareSpriteTransform = null;
    [SerializeField] private SpriteRenderer _flareSpriteRenderer = null;

    [SerializeField] private float _minScale = 6.5f,
                                   _maxScale = 25.5f;
    [SerializeField] private float _solidDistance = 15.0f, _solidDistModifier = 2.5f;

    private void LateUpdate()
    {
        // The else pairs with the innermost if, so when searching is on and
        // CameraFunction._current is not yet set, this frame is skipped.
        if (!_m_Camera) if (findMainCamera) if (CameraFunction._current) _m_Camera = CameraFunction._current._mainCamera.transform;
                                                                    else return;

        // clamp between min and max scale
        float _scale = Vector3.Distance(_m_Camera.position, transform.position);
        // Scale is the raw distance in world units, held between 6.5 and 25.5 by default.
        _scale = Mathf.Clamp(_scale, _minScale, _maxScale);
        
        // alpha
        float _distance = Vector3.Distance(_m_Camera.position, transform.position);

        // Distances under _solidDistance count as equal to it, which caps alpha at
        // _solidDistModifier.
        if (_distance < _solidDistance) _distance = _solidDistance;

        _flareSpriteTransform.localScale = Vector3.one * _scale;
        // Alpha is (solid/distance)*modifier: with defaults, 30 units gives 0.5*2.5 = 1.25 and 75
        // gives 0.2*2.5 = 0.5.
        _flareSpriteRenderer.color       = new Color(_flareSpriteRenderer.color.r, _flareSpriteRenderer.color.g, _flareSpriteRenderer.color.b, (_solidDistance / _distance) * _solidDistModifier);

    }
}
