/*
 * Marks an object the local player can talk to. BeginDialog passes DialogManager the first
 * introduction branch for a speaker not yet met, and otherwise the first normal branch. While
 * triggerActive is set, each frame turns the player toward the trigger and aims the camera at
 * _cameraFocusTransform, until End_Dialog clears the flag. A marker mesh is shown when any quest
 * in the dialog data is complete in the player's progress.
 */
using UnityEngine;

public class DialogTrigger : MonoBehaviour
{
    Player _mainPlayer;
    PlayerQuesting _pQuest;

    DialogManager dialogManager;

    [Header("Quest Visuals")]
    [SerializeField] GameObject _questionMarkerMesh = null;

    [Header("Trigger Settings")]
    public bool triggerActive = false;

    [Header("Actor Object")]
    [SerializeField] Transform actorObject;
    [SerializeField] Transform _cameraFocusTransform;

    [Header("Dialog")]
    public ScriptableDialogData _scriptDialogData = null;
    public AudioSource _voxAsrc = null;

    private void Update()
    {
        // Player and manager are picked up on separate frames, and nothing else runs until both
        // exist.
        if (!_mainPlayer)
        {
            if (Player._mainPlayer)
            {
                _mainPlayer = Player._mainPlayer;
            }
            return;
        }

        if (!dialogManager)
        {
            if (DialogManager._current)
            {
                dialogManager = DialogManager._current;
            }
            return;
        }

        // Clearing this while no dialog is open makes the next dialog wait 0.4 s again before the
        // camera override starts.
        if (!dialogManager._isDialogEnabled)
        {
            CameraFunction._current._initCameraOverride = false;
        }

        if (triggerActive)
        {
            Handle_ActiveTriggerBehavior();
        }

        Handle_QuestMarkers();
    }

    void Handle_QuestMarkers()
    {
        if (!_questionMarkerMesh) return;
        if (!_mainPlayer) return;

        // A host player in a different scene does not see this marker.
        if (_mainPlayer._isHostPlayer && _mainPlayer.gameObject.scene != gameObject.scene)
        {
            _questionMarkerMesh.SetActive(false);
            return;
        }

        // Without quest data the marker keeps whatever state it had.
        if (_scriptDialogData._scriptableQuests == null)
        {
            return;
        }

        _pQuest = _mainPlayer.GetComponent<PlayerQuesting>();

        for (int i = 0; i < _scriptDialogData._scriptableQuests.Length; i++)
        {
            for (int x = 0; x < _pQuest._questProgressData.Count; x++)
            {
                // Quests are matched by name against the progress tag, and the first completed
                // match shows the marker.
                if (_pQuest._questProgressData[x]._questTag == _scriptDialogData._scriptableQuests[i]._questName)
                {
                    if (_pQuest._questProgressData[x]._questComplete)
                    {
                        _questionMarkerMesh.SetActive(true);
                        _questionMarkerMesh.GetComponent<SpriteRenderer>().enabled = true;
                        return;
                    }
                }
            }
        }

        _questionMarkerMesh.SetActive(false);
    }

    void Handle_ActiveTriggerBehavior()
    {
        Vector3 _targetDir = transform.position - _mainPlayer.transform.position;
        // Flattening the direction keeps the player upright; each frame the player turns 6.45 ×
        // deltaTime of the way toward facing the trigger.
        _targetDir.y = 0;
        Quaternion _targetRot = Quaternion.LookRotation(_targetDir);
        _mainPlayer.transform.rotation = Quaternion.Slerp(_mainPlayer.transform.rotation, _targetRot, 6.45f * Time.deltaTime);

        if (_cameraFocusTransform)
        {
            CameraFunction._current._overridePosition = _cameraFocusTransform.position;
            CameraFunction._current._overrideRotation = _cameraFocusTransform.eulerAngles;
            // The override position is refreshed every frame, but the flag that turns it on is set
            // only once, 0.4 s after the dialog starts.
            if (!IsInvoking("Init_CameraPosOverride") && !CameraFunction._current._initCameraOverride)
            {
                Invoke("Init_CameraPosOverride", 0.4f);
            }
        }
    }

    void Init_CameraPosOverride() => CameraFunction._current._initCameraOverride = true;

    public void BeginDialog(ScriptableDialogData _dialogData)
    {
        dialogManager._scriptableDialog = _dialogData;

        // Speakers already introduced, or whose data has no introduction branches, start at branch
        // 0; a tag is recorded only when its introduction is started.
        if (DialogManager._current._dialogIntroductionTags.Contains(_dialogData._nameTag))
        {
            dialogManager.Start_Dialog(_dialogData._dialogBranches[0], this);
        }
        else
        {
            if (_dialogData._introductionBranches != null)
            {
                dialogManager.Start_Dialog(_dialogData._introductionBranches[0], this);
                DialogManager._current._dialogIntroductionTags.Add(_dialogData._nameTag);
            }
            else
            {
                dialogManager.Start_Dialog(_dialogData._dialogBranches[0], this);
            }

        }

        // Set after Start_Dialog, so from the next Update this trigger steers the player and
        // camera.
        triggerActive = true;
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "dialog_ico", true);
    }
}
