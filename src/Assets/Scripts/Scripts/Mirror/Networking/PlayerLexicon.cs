/*
 * Runs a client-side lexicon panel for the local player. Update polls each frame: while the player
 * is buffering, the text resets and the window and icon are hidden; otherwise the hotkey toggles
 * the window, but not while another UI or chat is open. Apply_LexiconInfo stores new text,
 * enlarges the icon, posts a chat hint and rings a bell. It then schedules ResetLexiconIcon to set
 * the icon's scale to zero. Open, close and bell sounds each get a slightly randomized pitch.
 */
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLexicon : NetworkBehaviour
{
    [Header("Player Lexicon")]
    [SerializeField] private Text _lexiconTextField = null;
    [SerializeField] private GameObject _lexiconWindowObject = null;
    [SerializeField] private GameObject _lexiconIcoObject = null;
    /// <summary>
    /// Text copied into the field each unblocked frame; buffering resets it to this default.
    /// </summary>
    private string _lexiconHeldString = "Universal Lexicon";

    private Player _mainPlayer;
    private PlayerSound _pSound;
    private ChatBehaviour _chatBehaviour;

    private void Awake()
    {
        _mainPlayer = GetComponent<Player>();
        _pSound = GetComponent<PlayerSound>();
        _chatBehaviour = GetComponent<ChatBehaviour>();

        // The window starts hidden, so the first hotkey press opens it.
        _lexiconWindowObject.SetActive(false);
    }

    private void Update()
    {
        Handle_LexiconControl();
    }

    [ClientCallback]
    private void Handle_LexiconControl()
    {
        if (!NetworkClient.active) { return; }

        _lexiconIcoObject.SetActive(isLocalPlayer);
        if (!isLocalPlayer)
        {
            // Disabling stops Update, so remote player copies stop polling after their first
            // client frame.
            enabled = false;
        }
        else
        {
            if (_mainPlayer._bufferingStatus)
            {
                _lexiconHeldString = "Universal Lexicon";
                _lexiconWindowObject.SetActive(false);
                _lexiconIcoObject.SetActive(false);
                return;
            }
            else
            {
                // Entering another UI closes an open lexicon so the two never show together.
                if (_lexiconWindowObject.activeInHierarchy && _mainPlayer._inUI) { Close_Lexicon(); }

                if (_mainPlayer._inChat)
                {
                    // While chat is open the icon sits on this layer and the hotkey is ignored;
                    // closing chat returns it to the UI layer.
                    _lexiconIcoObject.layer = LayerMask.NameToLayer("Cull Object Render");
                }
                else
                {
                    _lexiconIcoObject.layer = LayerMask.NameToLayer("UI");
                    if (_mainPlayer._inUI) { return; }

                    _lexiconTextField.text = _lexiconHeldString;
                    if (Input.GetKeyDown(InputControlManager.current._lexiconHotkey))
                    {
                        if (!_lexiconWindowObject.activeInHierarchy)
                        {
                            Open_Lexicon();
                        }
                        else
                        {
                            Close_Lexicon();
                        }
                    }
                }
            }
            
        }
    }

    [ClientCallback]
    public void Open_Lexicon()
    {
        if (!NetworkClient.active) { return; }

        _pSound._aSrcLexicon.pitch = Random.Range(0.98536403635f, 1.09853065394f);
        _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconOpen, 0.45f);
        _lexiconWindowObject.SetActive(true);
    }

    [ClientCallback]
    public void Close_Lexicon()
    {
        if (!NetworkClient.active) { return; }

        // Closing an already hidden window plays no sound; Open_Lexicon has no matching guard.
        if(!_lexiconWindowObject.activeInHierarchy) { return; }
        _pSound._aSrcLexicon.pitch = Random.Range(0.98536403635f, 1.09853065394f);
        _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconClose, 0.45f);
        _lexiconWindowObject.SetActive(false);
    }

    [ClientCallback]
    public void Apply_LexiconInfo(string _stringInfo)
    {
        if (!NetworkClient.active) { return; }

        if (!isLocalPlayer) { return; }     // Is this the local player object...?

        // Receiving the same string again does nothing: no chat hint, bell or icon pulse.
        if (_lexiconHeldString == _stringInfo) { return; }

        _lexiconHeldString = _stringInfo;
        _lexiconIcoObject.SetActive(true);
        _lexiconIcoObject.GetComponent<LerpScale>().setScale = Vector3.one * 3.5f;
        _chatBehaviour.Init_GameLogicMessage(string.Format("Your lexicon glows... Press ({0}) to read.", InputControlManager.current._lexiconHotkey));
        _pSound._aSrcLexicon.pitch = Random.Range(0.98536403635f, 1.09853065394f);
        _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconBell, 0.45f);

        // Cancelling first restarts the timer, so the icon stays enlarged until 1.25 s after the
        // latest new string.
        if (IsInvoking("ResetLexiconIcon")) { CancelInvoke("ResetLexiconIcon"); }
        Invoke("ResetLexiconIcon", 1.25f);
    }

    [ClientCallback]
    private void ResetLexiconIcon()
    {
        if (!NetworkClient.active) { return; }

        // Sets LerpScale's target scale to zero.
        _lexiconIcoObject.GetComponent<LerpScale>().setScale = Vector3.zero;
    }
}
