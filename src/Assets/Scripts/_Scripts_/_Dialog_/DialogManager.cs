/*
 * Runs one on-screen conversation at a time. A trigger passes in a branch, and its sentences are
 * queued and typed out letter by letter by a coroutine while vox clips play. Key presses either
 * advance to the next sentence or, after two presses, jump the typing to its end. When a sentence
 * finishes, Complete_Dialog shows choice buttons that jump to another branch of the same
 * ScriptableDialogData, and it opens any quest, shop, mirror or portal panel the line asks for.
 * End_Dialog undoes all of this and gives control, camera and cursor back to the player.
 * DialogTrigger reaches this object through the static _current and reads its flags and
 * introduction tags.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by whichever instance wakes last; DialogTrigger reaches the manager only
    /// through this.
    /// </summary>
    public static DialogManager _current;
    /// <summary>
    /// Stays null until Player._mainPlayer exists, and while it is null Update keeps the dialog
    /// hidden and runs nothing else.
    /// </summary>
    Player mainPlayer;

    public ScriptableDialogData _scriptableDialog = null;
    public FriendlyNPCBehavior _cachedNpc = null;
    /// <summary>
    /// Set from the current dialog only when its sentence finishes typing, and reset to NULL when
    /// the next sentence starts or the dialog ends.
    /// </summary>
    public DialogUIPrompt _currentDialogUIPrompt = DialogUIPrompt.NULL;

    [Header("Runtime Dialog Trigger Data")]
    public DialogTrigger _currentDialogTrigger;
    /// <summary>
    /// Dialog entries of the running branch, read at _dialogIndex; _dialogSentences holds their
    /// chosen text in the same order, except that null entries are left out.
    /// </summary>
    private Dialog[] _currentDialogBranch;
    private Dialog _currentDialog;
    /// <summary>
    /// Index of the next entry to show, not the one on screen: Display_NextSentence reads this
    /// entry and then increments.
    /// </summary>
    private int _dialogIndex = 0;

    [Header("Dialog Parameters")]
    [SerializeField] float TextSpeed = 0.0002f;
    /// <summary>
    /// Set to 0.65 by End_Dialog and counted down to zero in Update.
    /// </summary>
    public float _dialogBuffer = 0f;
    readonly Queue<string> _dialogSentences = new Queue<string>();
    /// <summary>
    /// Full text of the sentence being typed; comparing the text field with it is how the code
    /// tells whether typing has finished.
    /// </summary>
    string _dialogReference = string.Empty;
    public bool _isDialogEnabled = false;
    /// <summary>
    /// False during a quick sentence, which makes Handle_DialogRuntime zero the press count every
    /// frame, so those lines cannot be skipped.
    /// </summary>
    bool _canSkipPress = true;
    /// <summary>
    /// Interact or attack presses, capped at 2; reaching 2 while the text is still typing completes
    /// it at once.
    /// </summary>
    int _skipPresses = 0;

    [Header("Dialog Selection Parameters")]
    [SerializeField] MenuElement _dialogSelectionElement = null;
    [SerializeField] Transform _selectionContainer = null;
    [SerializeField] GameObject _selectionButtonPrefab = null;
    readonly List<Button> _selectionButtons = new List<Button>();


    [Header("Dialog UI")]
    [SerializeField] CanvasGroup dialogCanvasGroup = null;
    [SerializeField] Animator _dialogCanvasAnim = null;
    [SerializeField] GameObject _dialogNextIndicator = null;
    [SerializeField] Text _dialogTextField = null;
    [Space]
    [SerializeField] Text _characterNameText = null;
    [SerializeField] GameObject _characterNameCaption = null;
    [Space]
    [SerializeField] GameObject _facePicObject = null;
    [SerializeField] Image _facePicImage = null;
    /// <summary>
    /// Text box size used when a face picture is shown; the box is also shifted 45 units right to
    /// make room for the picture.
    /// </summary>
    [SerializeField] Vector2 _facePicDialogTextSize = new Vector2(345.0f, 85.0f);
    /// <summary>
    /// Wider size used without a face picture, with the box back at the origin.
    /// </summary>
    [SerializeField] Vector2 _noFacePicDialogTextSize = new Vector2(435.0f, 85.0f);

    [Header("Dialog Introduction Runtime Tags")]
    public List<string> _dialogIntroductionTags = new List<string>();

    private void Awake()
    {
        _current = this;
    }

    private void Start()
    {
        dialogCanvasGroup.alpha = 0f;
        _facePicImage.enabled = false;
    }

    private void Update()
    {
        // Counts down by frame time and is clamped so it stops at exactly zero.
        if (_dialogBuffer > 0f)
            _dialogBuffer -= Time.deltaTime;

        if (_dialogBuffer < 0f)
            _dialogBuffer = 0f;


        if (!mainPlayer)
        {
            dialogCanvasGroup.alpha = 0f;
            _dialogSelectionElement.isEnabled = false;
            _dialogTextField.text = string.Empty;
            _isDialogEnabled = false;

            if (Player._mainPlayer)
            {
                // On the frame the player is found, speakers saved in the profile are appended, so
                // their introductions are not replayed.
                if (ProfileDataManager._current._characterFile._dialogIntroProfile != null)
                {
                    for (int i = 0; i < ProfileDataManager._current._characterFile._dialogIntroProfile.Length; i++)
                    {
                        _dialogIntroductionTags.Add(ProfileDataManager._current._characterFile._dialogIntroProfile[i]);
                    }
                }

                mainPlayer = Player._mainPlayer;
            }

            return;
        }

        Handle_DialogRuntime();
    }

    void Handle_DialogRuntime()
    {
        // Alpha closes 15.5 × deltaTime of the remaining gap each frame; at 60 fps that is about
        // 26% per frame, so the fade gets within 3% in roughly 0.2 s.
        if (_isDialogEnabled)
        {
            dialogCanvasGroup.alpha = Mathf.Lerp(dialogCanvasGroup.alpha, 1f, 15.5f * Time.deltaTime);
        }
        else
        {
            // While hidden, the fade continues, and trade mode, leftover choice buttons and the
            // press count are reset every frame; nothing below runs.
            dialogCanvasGroup.alpha = Mathf.Lerp(dialogCanvasGroup.alpha, 0f, 15.5f * Time.deltaTime);

            TabMenu._current._itemTradeMode = false;
            Clear_DialogSelectionButtons();
            _skipPresses = 0;

            return;
        }

        // Camera and cursor are released every frame the dialog is open; End_Dialog locks them
        // again.
        CameraFunction._current._unlockedCamera = true;
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        if (!_canSkipPress)
        {
            _skipPresses = 0;
        }

        // End_Dialog clears _isDialogEnabled, but the rest of this method still runs this frame.
        if (Input.GetKey(KeyCode.Escape))
        {
            End_Dialog();
        }

        if (Input.GetKeyDown(InputControlManager.current._interact) || Input.GetKeyDown(InputControlManager.current._attack))
        {
            // A press advances only once the sentence is fully typed and no choices are shown;
            // choices must be answered with their buttons.
            if (_dialogTextField.text == _dialogReference && !_dialogSelectionElement.isEnabled)
            {
                Display_NextSentence();
            }

            // Display_NextSentence sets the count to 0 before this increment, so the advancing
            // press already counts as 1, and a single press during the next sentence's typing
            // jumps it to the end.
            if (_skipPresses < 2 && _canSkipPress)
            {
                _skipPresses++;
            }
        }

        // Writing the full text also ends PlayVoxSound's loop and Type_Sentence's wait;
        // Complete_Dialog then stops both coroutines and shows choices or panels.
        if (_skipPresses >= 2 && _dialogTextField.text != _dialogReference)
        {
            _dialogTextField.text = _dialogReference;
            Complete_Dialog();
            _skipPresses = 0;
        }
    }

    /// <summary>
    /// Used both by DialogTrigger.BeginDialog and by choice buttons that jump to another branch, so
    /// it resets the index, queue and buttons before filling them again.
    /// </summary>
    public void Start_Dialog(DialogBranch _dialogBranch, DialogTrigger _dialogTrigger)
    {
        _currentDialogTrigger = _dialogTrigger;

        // If the trigger has no FriendlyNPCBehavior above it, _cachedNpc is left as it was.
        if (_currentDialogTrigger.GetComponentInParent<FriendlyNPCBehavior>())
        {
            _cachedNpc = _currentDialogTrigger.GetComponentInParent<FriendlyNPCBehavior>();
        }

        _dialogIndex = 0;

        _dialogSentences.Clear();

        Clear_DialogSelectionButtons();

        mainPlayer.GetComponent<PlayerMove>()._lockControl = true;

        // Null entries are skipped here but stay in _currentDialogBranch.
        for (int i = 0; i < _dialogBranch.dialogs.Length; ++i)
        {
            var _currDialog = _dialogBranch.dialogs[i];
            if (_currDialog == null) continue;

            string _inputBuffer = _currDialog._dialogInput;

            // When alternates exist, _dialogInput is ignored and one alternate is picked; the int
            // Random.Range excludes its upper bound, so any index from 0 to Length-1 can come up.
            if (_currDialog._altInputs != null && _currDialog._altInputs.Length > 0)
            {
                _inputBuffer = _currDialog._altInputs[Random.Range(0, _currDialog._altInputs.Length)];
            }

            _dialogSentences.Enqueue(_inputBuffer);
        }

        _isDialogEnabled = true;
        _currentDialogBranch = _dialogBranch.dialogs;


        if (TabMenu._current._isOpen)
        {
            TabMenu._current.Close_TabMenu();
        }

        // _canSkipPress is set here too, because Display_NextSentence can return before reaching
        // its own reset.
        Display_NextSentence();

        _canSkipPress = true;
    }

    /// <summary>
    /// Types a one-off line with vox but no branch: the queue and index are untouched, and because
    /// Type_Sentence is told it is quick, no choices or UI panels follow.
    /// </summary>
    public void Start_QuickSentence(string _sentence)
    {
        StopAllCoroutines();
        _dialogReference = _sentence;
        _canSkipPress = false;

        StartCoroutine(Type_Sentence(_sentence, TextSpeed, true));

        StartCoroutine(PlayVoxSound());
    }

    private void Display_NextSentence()
    {
        // Past the last entry, the conversation ends unless choice buttons are waiting for an
        // answer.
        if (_dialogIndex >= _currentDialogBranch.Length)
        {
            if (!_dialogSelectionElement.isEnabled)
            {
                End_Dialog();
            }

            return;
        }

        if (_dialogSentences.Count == 0)
        {
            return;
        }

        _dialogSelectionElement.isEnabled = false;
        _currentDialogUIPrompt = DialogUIPrompt.NULL;

        TabMenu._current._itemTradeMode = false;

        if (TabMenu._current._isOpen)
        {
            TabMenu._current.Close_TabMenu();
        }

        _currentDialog = _currentDialogBranch[_dialogIndex];

        RectTransform _dialogTextRect = _dialogTextField.GetComponent<RectTransform>();

        // The caption is hidden when the dialog data's name tag is null or empty.
        _characterNameCaption.SetActive(!string.IsNullOrEmpty(_scriptableDialog._nameTag));
        _characterNameText.text = _scriptableDialog._nameTag;

        if (_cachedNpc != null && _cachedNpc._animator)
        {
            // A tag other than the empty string plays on animator layer 2 and flags the NPC as
            // emoting; otherwise layer 2 goes back to its "Empty" state.
            if (_currentDialog._npcAnimationTag != string.Empty)
            {
                _cachedNpc.Local_CrossFade_Anim(_currentDialog._npcAnimationTag, 0.1f, 2);
                _cachedNpc._animator.SetBool("_isEmoting", true);
            }
            else
            {
                _cachedNpc.Local_CrossFade_Anim("Empty", 0.1f, 2);
                _cachedNpc._animator.SetBool("_isEmoting", false);
            }
        }

        // If current DialogBranch has a facepic sprite attached
        _facePicObject.SetActive(_currentDialog.facepic != null);
        _facePicImage.enabled = _currentDialog.facepic != null;
        if (_currentDialog.facepic != null)
        {
            // The face-picture intro animation plays only when the sprite changes, so consecutive
            // lines with the same face don't replay it.
            if (_currentDialog.facepic != _facePicImage.sprite)
            {
                _dialogCanvasAnim.SetTrigger("init_facepic");
            }

            _facePicImage.sprite = _currentDialog.facepic;

            _dialogTextRect.sizeDelta = _facePicDialogTextSize;
            _dialogTextRect.anchoredPosition = new Vector2(45.0f, 0.0f);
        }
        else
        {
            _dialogTextRect.sizeDelta = _noFacePicDialogTextSize;
            _dialogTextRect.anchoredPosition = Vector2.zero;
        }

        // Dequeuing here and advancing the index just below keep queue and index in step; after
        // the last sentence the index equals Length, so the next press ends the dialog.
        string _displaySentence = _dialogSentences.Dequeue();
        _dialogReference = _displaySentence;

        _skipPresses = 0;
        _canSkipPress = true;

        // Buffer to finish dialog..
        if (_dialogIndex < _currentDialogBranch.Length)
            _dialogIndex++;

        // Stopping coroutines first keeps the previous sentence's typing and vox from writing into
        // the new one.
        StopAllCoroutines();
        StartCoroutine(Type_Sentence(_displaySentence, TextSpeed, false));

        StartCoroutine(PlayVoxSound());
    }

    void Create_DialogSelectionButton(int _index, DialogSelection _dialogSelection)
    {
        // Each button is parented to the container and reset to unit scale; the click handler
        // captures this call's _index, so each button reports its own choice number.
        GameObject _createButton = Instantiate(_selectionButtonPrefab, Vector2.zero, Quaternion.identity);
        _createButton.transform.SetParent(_selectionContainer);
        _createButton.transform.position = Vector3.zero;
        _createButton.transform.localScale = Vector3.one;

        Text _createText = _createButton.GetComponentInChildren<Text>();
        _createText.text = _dialogSelection._selectionCaption;

        Button _createSelButton = _createButton.GetComponent<Button>();
        _selectionButtons.Add(_createSelButton);
        _createSelButton.onClick.AddListener(() => Select_DialogButton(_index));
    }

    void Select_DialogButton(int _buttonIndex)
    {
        // A negative _setDialogIndex closes the conversation; otherwise it names the branch in
        // _scriptableDialog._dialogBranches to restart with.
        if (_currentDialog._dialogSelections[_buttonIndex]._setDialogIndex < 0)
        {
            End_Dialog();
        }
        else
        {
            Clear_DialogSelectionButtons();

            DialogBranch _setBranch = _scriptableDialog._dialogBranches[_currentDialog._dialogSelections[_buttonIndex]._setDialogIndex];
            Start_Dialog(_setBranch, _currentDialogTrigger);
        }
    }

    void Clear_DialogSelectionButtons()
    {
        for (int i = 0; i < _selectionButtons.Count; i++)
        {
            // The list is cleared afterwards because it would otherwise hold destroyed buttons.
            Destroy(_selectionButtons[i].gameObject);
        }
        _selectionButtons.Clear();
    }

    IEnumerator Type_Sentence(string sentence, float speed, bool _quickSentence)
    {
        _dialogNextIndicator.SetActive(false);

        _dialogTextField.text = string.Empty;
        _dialogTextField.text = "";

        if (_cachedNpc != null)
        {
            _cachedNpc.Local_CrossFade_Anim("Mouth_Talk", 0.0f, 1);
        }

        // Typing text function
        foreach (char letter in sentence.ToCharArray())
        {
            _dialogTextField.text += letter;

            // Holding interact shortens each letter's wait to a single frame, which speeds typing
            // up without finishing it.
            if (Input.GetKey(InputControlManager.current._interact))
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(speed);
            }
        }

        // Waits until the field matches the full sentence; normally it already does once the loop
        // ends.
        while (_dialogTextField.text != _dialogReference)
        {
            yield return null;
        }

        if (_cachedNpc != null)
        {
            _cachedNpc.Local_CrossFade_Anim("Mouth_Closed", 0.0f, 1);
        }

        // Quick sentences stop here, with no choices, next indicator or UI prompt.
        if (!_quickSentence)
        {
            Complete_Dialog();
        }
    }

    private IEnumerator PlayVoxSound()
    {
        // With no vox clips the sentence types silently.
        if (_scriptableDialog._voxSounds == null)
            yield break;

        AudioSource _aSrc = _currentDialogTrigger._voxAsrc;
        // _voxAmount never changes, so the loop runs until the text matches the full sentence or a
        // StopAllCoroutines call ends it.
        int _voxAmount = 1;

        while (_voxAmount > 0 && _dialogTextField.text != _dialogReference)
        {
            // One clip plays every _voxSpeed seconds at 0.35 volume, with pitch between about 0.98
            // and 1.07.
            _aSrc.pitch = Random.Range(0.9784623f, 1.0734295f);
            _aSrc.PlayOneShot(_scriptableDialog._voxSounds[Random.Range(0, _scriptableDialog._voxSounds.Length)], 0.35f);

            yield return new WaitForSeconds(_scriptableDialog._voxSpeed);
        }
    }

    void Complete_Dialog()
    {
        // Typing and vox may still be running when this is reached through the two-press jump, so
        // both are stopped.
        StopAllCoroutines();

        if (_cachedNpc != null)
        {
            _cachedNpc.Local_CrossFade_Anim("Mouth_Closed", 0.0f, 1);
        }

        Clear_DialogSelectionButtons();
        // Buttons are rebuilt from the finished dialog's selections; when there are none the
        // selection element is left as it is, and while it is disabled the next indicator shows
        // instead.
        if (_currentDialog._dialogSelections.Length > 0)
        {
            for (int i = 0; i < _currentDialog._dialogSelections.Length; ++i)
                Create_DialogSelectionButton(i, _currentDialog._dialogSelections[i]);

            _dialogSelectionElement.isEnabled = true;
        }

        _dialogNextIndicator.SetActive(!_dialogSelectionElement.isEnabled);

        _currentDialogUIPrompt = _currentDialog._dialogUI;

        if (!_scriptableDialog)
        {
            // Client Dialog Uninitialized - User Entered Scene After Host Obtained Dialog Data..
            return;
        }
        // QUEST, SHOP, VANITY_MIRROR and DUNGEON_PORTAL hand this dialog's data to their managers;
        // NULL and STORAGE only set _currentDialogUIPrompt.
        switch (_currentDialogUIPrompt)
        {
            case DialogUIPrompt.NULL:
                break;
            case DialogUIPrompt.QUEST:
                QuestSelectionManager._current.Create_QuestListing(_scriptableDialog._scriptableQuests);
                break;
            case DialogUIPrompt.SHOP:
                ShopkeepManager._current._scriptShopkeep = _scriptableDialog._scriptableShopkeep;
                ShopkeepManager._current.Refresh_ShopkeepListings(_cachedNpc);
                TabMenu._current._itemCell.Init_InventoryTab(0);
                break;
            case DialogUIPrompt.STORAGE:
                break;
            case DialogUIPrompt.VANITY_MIRROR:
                VanityMirrorManager._current.Reset_RaceModelDisplayRotation();
                break;
            case DialogUIPrompt.DUNGEON_PORTAL:
                // Portal details are copied only if the trigger sits under a Portal; otherwise the
                // portal manager keeps its previous values.
                if (_currentDialogTrigger.GetComponentInParent<Portal>())
                {
                    Portal _foundPortal = _currentDialogTrigger.GetComponentInParent<Portal>();

                    DungeonPortalManager _dpm = DungeonPortalManager._current;

                    _dpm._scenePortal = _foundPortal._scenePortal;
                    _dpm._setPortal = _foundPortal;
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Reached from Escape, from the end of a branch, or from a closing choice, and undoes what
    /// Start_Dialog and Complete_Dialog set up.
    /// </summary>
    public void End_Dialog()
    {
        PlayerMove _pMove = mainPlayer.GetComponent<PlayerMove>();
        PlayerCombat _pCombat = mainPlayer.GetComponent<PlayerCombat>();
        PlayerInteract _playerInteract = mainPlayer.GetComponent<PlayerInteract>();

        StopAllCoroutines();

        _dialogTextField.text = string.Empty;
        _dialogSentences.Clear();

        _dialogIndex = 0;

        _facePicImage.enabled = false;
        _facePicImage.sprite = null;

        // The NPC's mouth (layer 1) and emote (layer 2) animations are reset, and both sides of
        // the player–NPC link are cleared before the reference is dropped.
        if (_cachedNpc)
        {
            _playerInteract.Cmd_RemoveInteraction(_cachedNpc.netIdentity);

            if (_cachedNpc._animator)
            {
                _cachedNpc.Local_CrossFade_Anim("Mouth_Closed", 0.0f, 1);
                _cachedNpc.Local_CrossFade_Anim("Empty", 0.1f, 2);
                _cachedNpc._animator.SetBool("_isEmoting", false);
            }

            _cachedNpc._localPlayerInteraction = null;
            _cachedNpc = null; // Set NPC interaction to null
        }

        _currentDialogBranch = null;
        _dialogReference = string.Empty;

        if (_currentDialogTrigger)
        {
            // Deactivating the trigger stops it turning the player and overriding the camera.
            _currentDialogTrigger.triggerActive = false;
            _currentDialogTrigger = null;
            _currentDialogUIPrompt = DialogUIPrompt.NULL;
        }

        // UI Reset
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        // Control is released here rather than after the fade-out, so the player can move as soon
        // as the dialog ends.
        _pMove._lockControl = false;
        _pCombat._focusWindowBuffer = 0.35f;

        QuestSelectionManager._current.Clear_QuestListing();

        CameraFunction._current._unlockedCamera = false;
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        ShopkeepManager._current._scriptShopkeep = null;
        ShopkeepManager._current.Clear_ShopkeepListings();

        ToolTipManager._current._equipToolTip.Disable_ToolTip();
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
        ToolTipManager._current._itemToolTip.Disable_ToolTip();

        TabMenu._current._itemTradeMode = false;
        if (TabMenu._current._isOpen)
        {
            TabMenu._current.Close_TabMenu();
        }

        _isDialogEnabled = false;
        _scriptableDialog = null; // Set NPC ScriptableData to null
        _dialogBuffer = 0.65f;
    }
}
