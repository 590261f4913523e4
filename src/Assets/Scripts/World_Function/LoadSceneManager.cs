/*
 * Drives a loading-screen overlay for a networked client. Init_LoadScreen sets the loading flag
 * and briefly fades a canvas group in. Timed invokes then start the particle effects and an
 * animator state, and later let player input push a physics cursor around. Update fades the group,
 * turns the screen off whenever no network client is active, and outside solo mode starts a
 * timeout check. Disable_LoadScreen stops the effects, cancels pending invokes and sets alpha to 1
 * so the overlay fades back out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

// manages everything to do with loading screens.

public class LoadSceneManager : MonoBehaviour
{
    #region 1.0 Variable Declarations

    /// <summary>
    /// Assigned in Awake, so it refers to the most recently awoken instance.
    /// </summary>
    public static LoadSceneManager _current;

    [Header("Load Scene Management")]
    [SerializeField] private Camera _renderLoadSceneCamera = null;
    [SerializeField] private GameObject _loadConeEffectObject = null;
    [SerializeField] private float _loadCursorSpeed = 35.65f;
    [SerializeField] private CanvasGroup _fadeGroup = null;
    [SerializeField] private AudioSource _aSrc    = null;
    [SerializeField] private ParticleSystem _loadSwirlEffect, _loadIcoEffect, _loadCursorEffect;
    [SerializeField] private Rigidbody _loadCursorRb;

    [Header("Fade In / Out")]
    public bool _isLoadingScreen = false;      //turn on and off with fade effect
    public bool _loadInteractionBuffer = false;
    private bool _fadeIn;
    private bool _timeoutPrediction = false;

    #endregion

    #region 2.0 MonoBehaviour & IEnumerator
    private void Awake()
    {
        _current = this;
        _fadeGroup.alpha = 0f;
        // Disable_LoadScreen leaves alpha at 1, so the scene opens covered and fades out at 3.65
        // per second, in about 0.27 s.
        Disable_LoadScreen();
    }
    private void Update()
    {
        Handle_FadeEffect();

        if (!NetworkClient.active)
        {
            _isLoadingScreen = false;
            _loadConeEffectObject.SetActive(false);

        }

        // The flag is set at the start of the coroutine, so only one timeout check runs per
        // loading screen.
        if (/* timeout prediction*/ !AtlyssNetworkManager._current._soloMode && _isLoadingScreen && !_timeoutPrediction) StartCoroutine(Buffer_TimeoutPrediction());
        // Stopping all coroutines here cancels a pending timeout check; clearing the flag lets the
        // next loading screen start a new one.
        if (!_isLoadingScreen) { StopAllCoroutines(); _timeoutPrediction = false; }

    }
    private IEnumerator Buffer_TimeoutPrediction()
    {
        _timeoutPrediction = true;
        // If a main player exists by now, yield break leaves the flag true, so no further check
        // starts until the loading screen ends.
        yield return new WaitForSeconds(12.65f);

        if (!Player._mainPlayer)
        {
            AtlyssNetworkManager._current.StopClient();
            HostConsole._current.Init_NetworkStatusMessage("Connection Timed Out.");
        }
        else yield break;

        _timeoutPrediction = false;
    }
    private void FixedUpdate()
    {
        if (_isLoadingScreen)
        {
            if (_loadInteractionBuffer)
            {
                // Full right input, for example, pushes with a force of 35.65 on x.
                Vector3 _loadForce = new Vector3(InputControlManager.current.horiz_input, InputControlManager.current.vert_input, 0) * _loadCursorSpeed;
                _loadCursorRb.AddForce(_loadForce);
                _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0.65f, 1.50f * Time.deltaTime);
            }    

            _loadConeEffectObject.SetActive(true);
        }
        else
        {
            // While hidden, the cursor is held at its start point and at rest.
            _loadCursorRb.position = new Vector3(0, 0, 8.75f);
            _loadCursorRb.velocity = Vector3.zero;

            _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0, 3.50f * Time.deltaTime);

            _loadConeEffectObject.SetActive(false);
        }

        _loadCursorRb.isKinematic = !_isLoadingScreen;
    }
    #endregion

    #region 3.0 Fade Transition

    private void Handle_FadeEffect()
    {
        // While loading, alpha only rises during the 0.45 s fade-in and otherwise holds.
        if (!_isLoadingScreen) _fadeGroup.alpha -= 3.65f * Time.deltaTime;
        if (_fadeIn) _fadeGroup.alpha += 3.65f * Time.deltaTime;
    }
    public void Init_LoadScreen()
    {
        _fadeIn = true;
        _fadeGroup.alpha = 0f;

        _isLoadingScreen = true;

        Invoke("LoadScreen_Effect", 0.45f);
        Invoke("AllowCursorMove", 1.25f);
        
    }
    private void LoadScreen_Effect()
    {
        _fadeIn          = false;
        // Ends the fade-in flash; alpha stays at 0 for the rest of the loading screen.
        _fadeGroup.alpha = 0f;

        _renderLoadSceneCamera.enabled = true;

        _loadSwirlEffect.Play();
        _loadCursorEffect.Play();
        _loadIcoEffect.Play();

        // 0 crossfade rates result in 0 anim time.
        GetComponent<Animator>().CrossFade("_animCtrl_loadScreenInit", 0, 0);

        // stop cursor movement
        _loadCursorRb.velocity = Vector3.zero;
    }
    private void AllowCursorMove()                              => _loadInteractionBuffer = true;
    public void Disable_LoadScreen()
    {
        _loadSwirlEffect.Stop();
        _loadCursorEffect.Stop();
        _loadIcoEffect.Stop();

        CancelInvoke("LoadScreen_Effect");
        CancelInvoke("AllowCursorMove");
        _fadeIn = false;

        _renderLoadSceneCamera.enabled = false;
        _isLoadingScreen = false;
        _loadInteractionBuffer = false;

        // Alpha starts at 1 here, and Handle_FadeEffect then lowers it each frame.
        _fadeGroup.alpha = 1f;
    }

    #endregion
}
