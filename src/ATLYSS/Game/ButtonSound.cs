/*
 * Plays a hover clip and a click clip from the required AudioSource in response to pointer events.
 * It stays silent when the button is not interactable or the clip is not assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class ButtonSound : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler
{
    public Button _button;

    AudioSource _aSrc = null;

    public AudioClip _hoverSoundClip;
    public AudioClip _clickSoundClip;

    private void Awake()
    {
        // Can be null when the object has no Button; the interactable check is then skipped and
        // sounds always play.
        _button = GetComponent<Button>();
        _aSrc = GetComponent<AudioSource>();
        _aSrc.playOnAwake = false;
    }

    private void Start()
    {
        // Turns this component off if no AudioSource was found.
        if (!_aSrc)
            enabled = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_button && !_button.interactable)
            return;

        if (!_hoverSoundClip)
            return;

        _aSrc.PlayOneShot(_hoverSoundClip, 1);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_button && !_button.interactable)
            return;

        if (!_clickSoundClip)
            return;

        // Clicks play at 0.45 volume, while hovers play at full volume.
        _aSrc.PlayOneShot(_clickSoundClip, 0.45f);
    }
}
