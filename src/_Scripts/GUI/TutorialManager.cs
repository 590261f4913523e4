using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows one tutorial line with a fade, then copies it into the player's chat.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public static TutorialManager _current;

    public Text _tutorialText = null;
    public float _displayBuffer = 0;
    private string _cachedMessage;
    private Queue<string> _cachedMessages = new Queue<string>();

    public bool _disableWhenOpenTabMenu = false;

    public List<string> _finishedTutorialTags = new List<string>();

    private void Awake()
    {
        _current = this;
        _tutorialText.text = string.Empty;
    }

    private void Start()
    {
        ProfileDataManager._current.Load_TutorialData();
    }

    private void Update()
    {
        if(!Player._mainPlayer)return;

        // While buffering, the text is hidden at once instead of fading.
        if(Player._mainPlayer._bufferingStatus)
        {
            _tutorialText.color = Color.clear;
            _displayBuffer = 0;
        }

        // Disable when opened tab menu
        if(_disableWhenOpenTabMenu)
        {
            if(TabMenu._current._isOpen)
            {
                _displayBuffer = 0;
            }
        }

        if(_displayBuffer > 0)
        {
            // The fade eases toward white or clear by 12.5 * deltaTime per frame, about 0.21 at 60
            // fps.
            _tutorialText.color = Color.Lerp(_tutorialText.color, Color.white, 12.5f * Time.deltaTime);
            _displayBuffer -= Time.deltaTime;
        }
        else
            _tutorialText.color = Color.Lerp(_tutorialText.color, Color.clear, 12.5f * Time.deltaTime);
    }

    /// <summary>
    /// Activate this tutorial when player is in-game for the first time to initiate this info.
    /// </summary>
    /// <param name="_message">Message body when displayed.</param>
    /// <param name="_tutorialTag">encapsulates tutorial info and avioids duplicates.</param>
    public void Init_TutorialMessage(string _message, string _tutorialTag)
    {
        if(LoadSceneManager._current._isLoadingScreen)return;
        if(!Player._mainPlayer)return;
        if(Player._mainPlayer._bufferingStatus)return;
        if(!Player._mainPlayer.isLocalPlayer)return;
        
        // Cancel if tutorial tag was already read
        foreach (string t in ProfileDataManager._current._tutorialProfile._tutorialTags)
            if(t == _tutorialTag)return;

        //If the tag has already completed, disregard the method call.
        if(_finishedTutorialTags.Contains(_tutorialTag))return;

        _tutorialText.text = _message;
        // The text shows for 9.5 s, and the chat relay fires at 10.5 s, after the fade-out has
        // begun.
        _displayBuffer = 9.5f;
        _finishedTutorialTags.Add(_tutorialTag);

        // Once set, this stays true, so opening the tab menu cuts the display short.
        _disableWhenOpenTabMenu = true;

        // Display tutorial info on player chat.
        _cachedMessages.Enqueue(_message);
        // Each call enqueues one message and schedules one relay, so relays dequeue in the same
        // order as the calls.
        Invoke("Init_ChatMessageRelay", 10.5f);

        // Save to data.
        ProfileDataManager._current.Save_TutorialData();
    }

    void Init_ChatMessageRelay()
    {
        _cachedMessage = _cachedMessages.Dequeue();
        if(string.IsNullOrEmpty(_cachedMessage))return;
        ChatBehaviour _pChat = Player._mainPlayer.GetComponent<ChatBehaviour>();
        _pChat.New_ChatMessage(_cachedMessage);
    }
}
