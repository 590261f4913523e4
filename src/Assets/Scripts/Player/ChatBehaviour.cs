/*
 * Runs one player's chat. The local player's Update opens the input on Return and closes it on
 * Escape or after sending, and fades the log. Typed text becomes a matched emote or goes to the
 * Cmd_SendChatMessage command. There the server strips tags, trims, caps the length, formats the
 * line by channel and sends it to the Target_RecieveMessage of each matching player. Every line
 * the client receives, whether from a player, a server broadcast or a game notice, ends in
 * New_ChatMessage. That method keeps a capped log and restarts the fade. Chat ignores keys while
 * the host console has focus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Mirror;

public class ChatBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Set_ChatChannel casts the dropdown's index straight to this type, so these values must
    /// follow the dropdown's option order.
    /// </summary>
    public enum ChatChannel : byte
    {
        GLOBAL = 0,
        ZONE = 1,
        PARTY = 2,
    }

    private Player _player;
    private PlayerVisual _pVisual;

    [Header("Chat Behaviour")]
    [SerializeField] private ScriptableEmoteList _scriptableEmoteList = null;
    public ChatChannel _setChatChannel = ChatChannel.GLOBAL;
    public bool _focusedInChat = false;
    public float _textFadeTimer = 0f;
    /// <summary>
    /// Seconds the log stays fully visible after a new line; it is held there while typing.
    /// </summary>
    [SerializeField] private float _textFadeTime = 12f;
    /// <summary>
    /// The server cuts lines longer than this, counted after the angle brackets are stripped.
    /// </summary>
    [SerializeField] private int _maxMessageLength = 125;
    /// <summary>
    /// Once the log grows past this count, New_ChatMessage drops the oldest line.
    /// </summary>
    [SerializeField] private int _maxChatLines = 50;
    public List<string> _chatMessages = new List<string>();

    [Header("Chat UI")]
    [SerializeField] private CanvasGroup _chatCanvasGroup = null;
    [SerializeField] private InputField _chatInputField = null;
    [SerializeField] private Text _chatText = null;
    [SerializeField] private Dropdown _chatChannelDropdown = null;

    #region Startup
    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();

        // The channel listener is hooked only when a dropdown is assigned.
        if (_chatChannelDropdown) _chatChannelDropdown.onValueChanged.AddListener(Set_ChatChannel);
    }

    // The client receives the host console's broadcasts (HostConsole.Init_ServerMessage) here.
    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
        // Replacing rather than registering means a repeated authority start overwrites the
        // handler instead of adding another.
        NetworkClient.ReplaceHandler<ServerMessage>(Client_RecieveServerMessage);
    }
    #endregion

    #region Local Chat Control
    private void Update()
    {
        // Only the local player reads keys and fades its own log.
        if (!isLocalPlayer) return;

        Handle_ChatInput();
        Handle_ChatFade();
    }

    private void Handle_ChatInput()
    {
        // While the host console has focus, Return and Escape belong to it and must not open or
        // send chat.
        if (HostConsole._current._focusedInInput) return;

        if (_focusedInChat && Input.GetKeyDown(KeyCode.Escape))
        {
            Close_ChatInput();
            return;
        }

        if (!Input.GetKeyDown(KeyCode.Return)) return;

        // The first Return only focuses the field; the next Return sends the text.
        if (!_focusedInChat)
        {
            _focusedInChat = true;
            _chatInputField.ActivateInputField();
            return;
        }

        // The text must be read before Close_ChatInput, which clears it.
        Send_ChatMessage(_chatInputField.text);
        Close_ChatInput();
    }

    // The channel selector's choice: the channel the typed lines go out on.
    public void Set_ChatChannel(int _channel) => _setChatChannel = (ChatChannel)_channel;

    private void Close_ChatInput()
    {
        _chatInputField.text = string.Empty;
        _focusedInChat = false;
        // Deselecting takes keyboard focus away from the field, so keys stop typing into it.
        EventSystem.current.SetSelectedGameObject(null);
    }

    private void Handle_ChatFade()
    {
        if (_focusedInChat) _textFadeTimer = _textFadeTime;

        if (_textFadeTimer > 0f)
        {
            _textFadeTimer -= Time.deltaTime;
            _chatCanvasGroup.alpha = 1f;
        }
        else
        {
            // Each frame moves alpha 5·deltaTime of the way to zero; at 0.02 s frames that is 10%,
            // so 1.0 goes to 0.9 and then to 0.81.
            _chatCanvasGroup.alpha = Mathf.Lerp(_chatCanvasGroup.alpha, 0f, 5f * Time.deltaTime);
        }
    }

    // Called with the text typed in the chat field: emote command or chat line.
    public void Send_ChatMessage(string _message)
    {
        // Empty or whitespace-only text sends nothing.
        if (string.IsNullOrWhiteSpace(_message)) return;
        _message = _message.Trim();

        // Slash text is compared with each emote command, ignoring case. Text that matches no
        // emote falls through and is sent as an ordinary chat line.
        if (_message.StartsWith("/") && _scriptableEmoteList)
        {
            foreach (EmoteCommand _emote in _scriptableEmoteList._emoteCommandList)
            {
                if (!string.Equals(_emote._emoteChatCommand, _message, System.StringComparison.OrdinalIgnoreCase)) continue;

                Init_Emote(_emote);
                return;
            }
        }

        Cmd_SendChatMessage(_message, _setChatChannel, false);
    }

    private void Init_Emote(EmoteCommand _emote)
    {
        // A matched emote does nothing unless the player is ACTIVE, and its text is not sent as
        // chat either.
        if (_player._currentPlayerCondition != PlayerCondition.ACTIVE) return;

        if (!string.IsNullOrEmpty(_emote._emoteAnimationTag))
            _pVisual.Send_CrossFadeAnim(_emote._emoteAnimationTag, 0.1f, 11, LatencyCheck.IGNORE_LATENCY);

        if (!string.IsNullOrEmpty(_emote._emoteChatMessage))
            Cmd_SendChatMessage(_emote._emoteChatMessage, ChatChannel.ZONE, true);
    }
    #endregion

    #region Server Relay
    [Command]
    private void Cmd_SendChatMessage(string _message, ChatChannel _chatChannel, bool _isEmote)
    {
        // The server repeats the empty check because command arguments come straight from the
        // client.
        if (string.IsNullOrWhiteSpace(_message)) return;

        // Stripping both brackets stops rich-text tags: "<b>hi</b>" becomes "bhi/b".
        _message = _message.Replace("<", string.Empty).Replace(">", string.Empty).Trim();
        // The cut comes after stripping: 200 remaining characters keep the first 125.
        if (_message.Length > _maxMessageLength) _message = _message.Substring(0, _maxMessageLength);
        // A message made only of brackets or spaces is empty by now and is dropped.
        if (_message == string.Empty) return;

        // Only the sender is told when it has no party; nothing is broadcast.
        if (_chatChannel == ChatChannel.PARTY && !_player._partyObject)
        {
            Target_RecieveMessage("You are not in a party.");
            return;
        }

        string _formatted;
        if (_isEmote) _formatted = $"<color=#ffcf8a>{_player._nickname} {_message}</color>";
        else
        {
            switch (_chatChannel)
            {
                case ChatChannel.ZONE: _formatted = $"<color=#9fe8ff>(Zone)</color> {_player._nickname}: {_message}"; break;
                case ChatChannel.PARTY: _formatted = $"<color=#7cff9f>(Party)</color> {_player._nickname}: {_message}"; break;
                default: _formatted = $"{_player._nickname}: {_message}"; break;
            }
        }

        // The server scans every Player; players without a chat behaviour cannot receive lines and
        // are skipped.
        foreach (Player _peer in FindObjectsOfType<Player>())
        {
            if (!_peer || !_peer._cB) continue;

            // Zone means the same Unity scene as the sender; Global has no filter.
            if (_chatChannel == ChatChannel.ZONE && _peer.gameObject.scene != gameObject.scene) continue;
            // Party peers share the sender's party object, so the sender also gets its own line.
            if (_chatChannel == ChatChannel.PARTY && _peer._partyObject != _player._partyObject) continue;

            // Each peer's own ChatBehaviour sends the TargetRpc, so the line reaches that peer's
            // client.
            _peer._cB.Target_RecieveMessage(_formatted);
        }
    }
    #endregion

    #region Client Messages
    [TargetRpc]
    public void Target_RecieveMessage(string _message) => New_ChatMessage(_message);

    [TargetRpc]
    public void Target_GameLogicMessage(string _message) => Init_GameLogicMessage(_message);

    /// <summary>
    /// Trigger messages are shown in italics in their own colour.
    /// </summary>
    [TargetRpc]
    public void Target_RecieveTriggerMessage(string _message) => New_ChatMessage($"<color=#d8c8ff><i>{_message}</i></color>");

    public void Init_GameLogicMessage(string _message) => New_ChatMessage($"<color=#f7e5a0>{_message}</color>");

    private void Client_RecieveServerMessage(ServerMessage _serverMessage)
        => New_ChatMessage($"<color=yellow>[SERVER]: {_serverMessage.servMsg}</color>");

    // Adds a line to the local chat log.
    public void New_ChatMessage(string _message)
    {
        // Empty lines are not logged.
        if (string.IsNullOrEmpty(_message)) return;

        _chatMessages.Add(_message);
        // One line is removed per add, so the log stays at the cap: the 51st line pushes out the
        // first.
        if (_chatMessages.Count > _maxChatLines) _chatMessages.RemoveAt(0);

        // The whole text is rebuilt from the list on each new line.
        _chatText.text = string.Join("\n", _chatMessages);
        // A new line makes the log fully visible again for the whole fade time.
        _textFadeTimer = _textFadeTime;
    }
    #endregion
}
