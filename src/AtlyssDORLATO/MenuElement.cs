/*
 * Eases a UI element between two states (an anchored position, a scale or a CanvasGroup alpha)
 * toward whichever state isEnabled selects. Start and OnEnable snap it to its starting state.
 * LateUpdate then moves it part of the remaining gap each frame, so EnableElement only flips the
 * flag and the motion follows.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour {
    RectTransform menuRect = null;
    public bool isEnabled;

    /// <summary>
    /// Index 0 is the target while enabled and index 1 while disabled; both are read, so the array
    /// needs at least two entries.
    /// </summary>
    [SerializeField] Vector2[] rectValue = new Vector2[2];
    [SerializeField] float lerpSpeed = 0f;
    [SerializeField] CanvasGroup _canvasGroup = null;
    [SerializeField] bool _startDisabledOnEnable = false;

    enum LerpType { Positional, Scale, Fade }
    [SerializeField] LerpType lerpType = LerpType.Positional;

    public void EnableElement(bool isTrue) {
        isEnabled = isTrue;
    }

    private void Start() {
        menuRect = GetComponent<RectTransform>();
        Init_StartElement();
    }
    private void OnEnable() {
        menuRect = GetComponent<RectTransform>();
        Init_StartElement();
    }

    void Init_StartElement() {
        switch (lerpType) {
            case LerpType.Positional:
                if (isEnabled) {
                    // Placing an enabled element at its disabled value lets LateUpdate animate it
                    // in after each enable. Fade ignores this flag.
                    if (_startDisabledOnEnable) menuRect.anchoredPosition = rectValue[1];
                    else menuRect.anchoredPosition = rectValue[0];
                } else menuRect.anchoredPosition = rectValue[1];
             break;
             
            case LerpType.Scale:
                if (isEnabled) {
                    // Assigning a Vector2 to localScale sets z to 0.
                    if (_startDisabledOnEnable) menuRect.localScale = rectValue[1];
                    else menuRect.localScale = rectValue[0];
                } else menuRect.localScale = rectValue[1];
                break;

            case LerpType.Fade:
                if (isEnabled) _canvasGroup.alpha = 1f;
                else _canvasGroup.alpha = 0f;
                break;
        }
    }

    /// <summary>
    /// t = lerpSpeed × deltaTime, which Lerp clamps to 1. At speed 10 with 0.016 s frames, each
    /// frame closes 16% of the gap and eases in without quite arriving; t ≥ 1 snaps to the target.
    /// </summary>
    private void LateUpdate() {
        switch (lerpType) {
            case LerpType.Positional:
                if (isEnabled) menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[0], lerpSpeed * Time.deltaTime);
                else menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[1], lerpSpeed * Time.deltaTime);
                break;

            case LerpType.Scale:
                if (isEnabled) menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[0], lerpSpeed * Time.deltaTime);
                else menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[1], lerpSpeed * Time.deltaTime);
                break;

            case LerpType.Fade:
                if (isEnabled) _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 1f, lerpSpeed * Time.deltaTime);
                else _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 0f, lerpSpeed * Time.deltaTime);
                break;
        }
    }
}
