/*
 * A networked quest zone that reports quest progress for players who carry _scriptQuest, either
 * when a player walks into it (server side) or when an interaction reaches Server_InteractObject.
 * Each frame, Update refreshes client-side visuals and the interaction collider from the local
 * player's quest list. On the server, the same pass decides whether a linked NetTrigger stays
 * active by scanning the peers in the map instance. Progress goes back through
 * Target_QueryQuestTriggerProgress with _questTriggerTag, alongside optional chat messages and
 * effects. _completedRequirements gates walk-in progress, and an arena manager can overwrite it
 * every frame.
 */
using UnityEngine;
using Mirror;

public class QuestTrigger : NetworkBehaviour, IInteractable
{
    #region OnValidate
    [Header("Message")]
    public TriggerMessage _triggerMessage;
    /// <summary>
    /// Renames the object in the editor so the hierarchy shows quest and tag, e.g.
    /// "_QuestTrigger(Empty, A)" when no quest is assigned and the tag is "A".
    /// </summary>
    protected override void OnValidate()
    {
        base.OnValidate();
        if (_scriptQuest)
        {
            name = "_QuestTrigger(" + _scriptQuest._questName + ", " + _questTriggerTag + ")";
        }
        else 
        { 
            name = "_QuestTrigger" + "(Empty, " + _questTriggerTag + ")"; 
        }
    }
    #endregion OnValidate

    #region Mirror Callbacks
    private void Update()
    {
        if (Player._mainPlayer)
        {
            if (_visualContainer && _disableVisualIfNotOnQuest)
            {
                // The visual is only re-evaluated while the main player's _bufferingStatus is set;
                // otherwise it keeps its last active state.
                if (Player._mainPlayer._bufferingStatus)
                {
                    PlayerQuesting _playerQuesting = Player._mainPlayer.GetComponent<PlayerQuesting>();
                    bool _activeOnQuest = _playerQuesting._scriptableQuests.Contains(_scriptQuest);
                    _visualContainer.SetActive(_activeOnQuest);
                }
            }
        }
        // Both helpers run every frame on every instance and guard themselves: the first does work
        // only on an active client, the second only on an active server.
        Handle_InteractTrigger();
        Server_NetTriggerRelation();
        // Interaction triggers sit on the "Interactable" layer so raycasts can find them; walk-in
        // triggers go to "Ignore Raycast".
        if (_interactTrigger)
        {
            gameObject.layer = LayerMask.NameToLayer("Interactable"); 
        }
        else 
        { 
            gameObject.layer = LayerMask.NameToLayer("Ignore Raycast"); 
        }

        if (_patternInstanceManager)
        {
            if (_arenaSweepQuest)
            {
                // For arena sweeps, requirements count as met only once the manager reports all
                // arenas beaten; because this is copied every frame, any other assignment to
                // _completedRequirements is overwritten.
                _completedRequirements = _patternInstanceManager._allArenasBeaten;
            }
        }
    }

    [ClientCallback]
    private void Handle_InteractTrigger()
    {
        if (!NetworkClient.active) { return; }
        if (!Player._mainPlayer) { return; }
        if (!_interactTrigger) { return; }

        Player _currentPlayer = Player._mainPlayer;
        PlayerQuesting _playerQuesting = _currentPlayer.GetComponent<PlayerQuesting>();
        bool _condition = _playerQuesting._scriptableQuests.Contains(_scriptQuest);
        // The collider is enabled on this client only while the local player holds the quest, so
        // players without it cannot reach the interaction.
        _triggerCollider.enabled = _condition;
    }

    [ServerCallback]
    private void Server_NetTriggerRelation()
    {
        if (!NetworkServer.active) { return; }

        // Without a NetTrigger to drive or a map instance to scan, the linked trigger's state is
        // left untouched.
        if (!_netTriggerToInvoke) { return; }
        if (!_mapInstance) { return; }

        // The NetTrigger stays active as soon as any single peer matches the condition, hence the
        // early returns. For example, with ENABLE_AFTER_COMPLETED_QUEST and two peers, one of whom
        // has finished the quest, the trigger is kept active.
        for (int i = 0; i < _mapInstance._peersInInstance.Count; i++) 
        {
            if (_mapInstance._peersInInstance[i] == null)
            {
                continue;
            }
            PlayerQuesting _playerQuesting = _mapInstance._peersInInstance[i].gameObject.GetComponent<PlayerQuesting>();
            if (!_playerQuesting) { continue; }

            switch (_netTriggerType)
            {
                case QuestTriggerCondition.ENABLE_BEFORE_QUEST:
                    // "Before" means the peer neither holds the quest nor has it in the finished
                    // list.
                    if (!_playerQuesting._scriptableQuests.Contains(_scriptQuest) 
                        && !_playerQuesting._finishedQuests.ContainsKey(_scriptQuest._questName))
                    {
                        _netTriggerToInvoke.Network_deactivateTrigger = false;
                        return;
                    }
                    break;
                case QuestTriggerCondition.ENABLE_DURING_QUEST:
                    if (_playerQuesting._scriptableQuests.Contains(_scriptQuest))
                    {
                        _netTriggerToInvoke.Network_deactivateTrigger = false;
                        return;
                    }
                    break;
                case QuestTriggerCondition.ENABLE_AFTER_COMPLETED_QUEST:
                    if (_playerQuesting._finishedQuests.ContainsKey(_scriptQuest._questName))
                    {
                        _netTriggerToInvoke.Network_deactivateTrigger = false;
                        return;
                    }
                    break;
                case QuestTriggerCondition.ENABLE_DURING_AND_AFTER_QUEST:
                    if (_playerQuesting._scriptableQuests.Contains(_scriptQuest)
                        || _playerQuesting._finishedQuests.ContainsKey(_scriptQuest._questName))
                    {
                        _netTriggerToInvoke.Network_deactivateTrigger = false;
                        return;
                    }
                    break;
            }
        }

        // Reached when no peer matched, including an empty instance.
        _netTriggerToInvoke.Network_deactivateTrigger = true;
    }

    /// <summary>
    /// Public so other code can assign the instance; while null, the NetTrigger relation is
    /// skipped.
    /// </summary>
    public MapInstance _mapInstance = null;
    [Header("Quest Trigger")]
    public ScriptableQuest _scriptQuest = null;
    [SerializeField] private string _questTriggerTag = string.Empty;
    [SerializeField] private Collider _triggerCollider = null;
    [SerializeField] private bool _interactTrigger = false;
    /// <summary>
    /// Defaults to true, so triggers without extra requirements report progress on first entry.
    /// </summary>
    public bool _completedRequirements = true;

    [Header("Invoke Net Trigger")]
    [SerializeField] private NetTrigger _netTriggerToInvoke = null;
    [SerializeField] private QuestTriggerCondition _netTriggerType = QuestTriggerCondition.ENABLE_DURING_QUEST;

    [Header("Instance Pattern Quest")]
    public PatternInstanceManager _patternInstanceManager = null;
    public ZoneDifficulty _difficultyRequirement = ZoneDifficulty.NORMAL;
    public bool _arenaSweepQuest = false;

    [Header("Display")]
    [SerializeField] private GameObject _visualContainer = null;
    [SerializeField] private Animator _questTriggerAnimator = null;
    [SerializeField] private ParticleSystem[] _questTriggerParticles = null;
    [Space]
    [SerializeField] private AudioSource _aSrcOnInteract = null;
    [SerializeField] private bool _disableVisualIfNotOnQuest = false;

    [ServerCallback]
    private void OnTriggerEnter(Collider other)
    {
        if (!NetworkServer.active) { return; }
        // Colliders from objects in another scene are ignored, so separate scene instances never
        // trigger each other.
        if (gameObject.scene != other.gameObject.scene) { return; }

        if (!other.GetComponentInParent<PlayerQuesting>()) { return; }
        // Interaction triggers never react to walking in; they only respond through
        // Server_InteractObject.
        if (_interactTrigger) { return; }

        Player _player = other.GetComponentInParent<Player>();
        PlayerQuesting _playerQuesting = other.GetComponentInParent<PlayerQuesting>();

        if (_player._bufferingStatus) { return; }

        if (!_playerQuesting._scriptableQuests.Contains(_scriptQuest)) { return; }
        if (_patternInstanceManager)
        {
            // The instance's difficulty must equal the requirement exactly.
            if (_patternInstanceManager._setDungeonDifficulty != _difficultyRequirement) { return; }
        }

        // Target Player to send Message:
        Init_SendTriggerMessage(_completedRequirements);

        // The message above goes out even when requirements are incomplete (using the incomplete
        // text), but progress is only reported when they are complete.
        if (!_completedRequirements) { return; }

        _playerQuesting.Target_QueryQuestTriggerProgress(_questTriggerTag);
    }

    /// <summary>
    /// Interaction path, given the interacting player's NetworkIdentity. Unlike walk-in, it does
    /// not check _completedRequirements or the buffering status. It also plays effects on clients
    /// and enables the linked NetTrigger.
    /// </summary>
    [ServerCallback]
    public void Server_InteractObject(NetworkIdentity _netID)
    {
        if (!NetworkServer.active) { return; }
        PlayerQuesting _playerQuesting = _netID.GetComponent<PlayerQuesting>();
        if (!_playerQuesting._scriptableQuests.Contains(_scriptQuest)) { return; }

        if (_patternInstanceManager)
        {
            if (_patternInstanceManager._setDungeonDifficulty != _difficultyRequirement) { return; }
        }

        _playerQuesting.Target_QueryQuestTriggerProgress(_questTriggerTag);
        Rpc_InitEffect();

        if (_netTriggerToInvoke)
        {
            _netTriggerToInvoke.Init_EnableTrigger();
        }
    }

    [ClientRpc]
    private void Rpc_InitEffect()
    {
        // On the host, effects are skipped when the host's own player is in a different scene from
        // this trigger.
        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer
            && gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            return;
        }

        if (_questTriggerParticles != null && _questTriggerParticles.Length > 0)
        {
            for (int i = 0; i < _questTriggerParticles.Length; i++)
            {
                _questTriggerParticles[i].Play();
            }
        }

        if (_aSrcOnInteract)
        {
            // The sound plays only while the AudioSource component is enabled.
            if (_aSrcOnInteract.enabled)
            {
                _aSrcOnInteract.Play();
            }
        }
    }

    [ServerCallback]
    private void Init_SendTriggerMessage(bool _isCompletedRequirements)
    {
        if (!NetworkServer.active) { return; }

        // Selection order: the single message, replaced by a random array entry when the array is
        // non-empty, and both replaced by the incomplete text when requirements fail. With three
        // entries, Random.Range(0, 3) yields index 0, 1 or 2.
        string _message = _triggerMessage._singleMessage;
        if (_triggerMessage._triggerMessageArray.Length > 0)
            _message = _triggerMessage._triggerMessageArray[Random.Range(0, _triggerMessage._triggerMessageArray.Length)];
        if (!_isCompletedRequirements) 
            _message = _triggerMessage._incompleteMessage;

        // An empty result sends nothing and leaves _sentMsg unset.
        if (!string.IsNullOrEmpty(_message))
        {
            // This scans every loaded ChatBehaviour, so the scene filter limits delivery to
            // players sharing this trigger's scene.
            ChatBehaviour[] _chatBehaviours = FindObjectsOfType<ChatBehaviour>();
            foreach (ChatBehaviour _cb in _chatBehaviours)
            {
                if (_cb == null) { continue; }
                if (_cb.gameObject.scene != gameObject.scene) { continue; }

                // On the first send, every matching chat receives the message and the flag is set
                // afterwards; once set, later calls break before sending anything.
                if (_triggerMessage._sentMsg)
                {
                    break;
                }
                _cb.Target_RecieveTriggerMessage(_message);
            }
            _triggerMessage._sentMsg = true;
        }
    }

    #endregion Mirror Callbacks
}
