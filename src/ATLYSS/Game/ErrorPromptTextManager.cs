/*
 * Shows one error message at a time on a fading canvas group. Init_ErrorPrompt shows it at full
 * alpha and restarts a stay timer. Once the timer ends, Update fades the alpha toward zero and
 * clears the text below 0.05. The sound plays only when the text is different from what is shown,
 * so a repeated message is silent until it has faded out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPromptTextManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static ErrorPromptTextManager current;

    [Header("Error Prompt UI Params")]
    [SerializeField]private CanvasGroup errorPromptGroup = null;
    [SerializeField]private Text errorPromptText = null;
    [SerializeField]private float errorPromptFadeTime = 0.85f;
    [SerializeField]private float _errorPromptStayTime = 1f;
    [SerializeField]private AudioSource _errorSoundASrc = null;
    private bool isFadingPrompt = false;

    private void Start()
    {
        errorPromptText.text = string.Empty;
        errorPromptGroup.alpha = 0;

        current = this;
    }

    public void Init_ErrorPrompt(string text)
    {
        if (errorPromptText.text != text)
        {
            // Random pitch between about 0.97 and 1.11 keeps repeated error sounds from being
            // identical.
            _errorSoundASrc.pitch = Random.Range(0.97231f, 1.109384f);
            _errorSoundASrc.Play();
        }

        errorPromptText.text = text;
        errorPromptGroup.alpha = 1;
        isFadingPrompt = false;

        // Stopping the earlier coroutine restarts the stay time on every call.
        StopAllCoroutines();
        StartCoroutine(TextDisplayTime());
    }

    private void Update()
    {
        // Exponential fade at 0.85 per second by default, so alpha takes about 3.5 s to get from 1
        // down to the 0.05 cutoff.
        if (isFadingPrompt)
            errorPromptGroup.alpha = Mathf.Lerp(errorPromptGroup.alpha, 0, errorPromptFadeTime * Time.deltaTime);

        // Hidden at once whenever the network manager is not active.
        if (!AtlyssNetworkManager._current.isNetworkActive)
        {
            errorPromptGroup.alpha = 0;
        }

        if (errorPromptGroup.alpha <= 0.05F) //Rounding caused showing atempt on first display, fudged value does not.
            errorPromptText.text = string.Empty;

    }

    IEnumerator TextDisplayTime()
    {
        yield return new WaitForSeconds(_errorPromptStayTime);
        isFadingPrompt = true;
    }

}
