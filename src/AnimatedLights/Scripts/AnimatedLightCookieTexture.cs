/*
 * Cycles the light's cookie through the texture array in an endless coroutine started in Start,
 * showing each texture for _framerate seconds and wrapping back to index 0 after the last.
 */
using UnityEngine;
using System.Collections;

public class AnimatedLightCookieTexture : MonoBehaviour {
    [SerializeField] private Light _lightSource = null;
    [SerializeField] private Texture[] _lightCookieTextures = new Texture[1];
    [SerializeField] private float _framerate = 0.10f;
    private int _currentTexIndex = 0;

    void Start() {
        StartCoroutine(AnimateTextures());
    }

    IEnumerator AnimateTextures() {
        while (true) {
            _lightSource.cookie = _lightCookieTextures[_currentTexIndex];
            // _framerate is the delay per frame, so the default 0.10 gives ten cookie swaps per
            // second.
            yield return new WaitForSeconds(_framerate);

            // iterate textures
            _currentTexIndex++;

            // check for index end, default back
            if (_currentTexIndex >= _lightCookieTextures.Length) {
                _currentTexIndex = 0;
            }
        }
    }
}
