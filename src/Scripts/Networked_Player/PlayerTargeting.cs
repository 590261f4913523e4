/*
 * Runs only on the local player. Each frame it first drops a target that died, left the scene,
 * went beyond the lose range, or whose owner is not ACTIVE; then the target key toggles between
 * clearing and picking. Set_Target and Clear_Target keep _targetedEntity, the entity's _isTargeted
 * flag and TargetInfoDisplayManager's shown target in step.
 */
using Mirror;
using UnityEngine;

// Which entity the local player has targeted (target key): the nearest living entity in range, in the player's map.
public class PlayerTargeting : NetworkBehaviour
{
    //Component!
    private Player _player = null;
    private StatusEntity _pStatus = null;

    [Header("Player Targeting")]
    public bool _isTargetingEntity = false;
    public StatusEntity _targetedEntity = null;
    public float _targetRange = 35f;
    /// <summary>
    /// Picking needs 35 units but a target is kept out to 50, so one picked at 34 is not lost as
    /// soon as it steps back a little.
    /// </summary>
    public float _loseTargetRange = 50f;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pStatus = GetComponent<StatusEntity>();
    }

    #region Base
    private void Update()
    {
        if (!isLocalPlayer) { return; }

        // Because validity is checked before the key, a target that dies this frame lets the same
        // key press pick a new one instead of clearing.
        Handle_TargetValidity();

        Client_TargetControl();

        _isTargetingEntity = _targetedEntity;
    }
    #endregion

    #region Targeting Control
    [ClientCallback]
    private void Client_TargetControl()
    {
        if (!NetworkClient.active) { return; }

        if (_player._inChat || _player._inUI || _player._bufferingStatus) { return; }

        if (!Input.GetKeyDown(InputControlManager.current._target)) { return; }

        if (_targetedEntity) { Clear_Target(); }
        else { Set_Target(Find_NearestEntity()); }
    }

    //Nearest Living Entity In Range
    private StatusEntity Find_NearestEntity()
    {
        StatusEntity _nearest = null;
        // Starting at the pick range keeps anything beyond it out. Only greater distances are
        // skipped, so of two entities at the same distance, the later one found wins.
        float _nearestDistance = _targetRange;

        foreach (StatusEntity _entity in FindObjectsOfType<StatusEntity>())
        {
            if (!Is_ValidTarget(_entity)) { continue; }

            float _distance = Vector3.Distance(transform.position, _entity.transform.position);
            if (_distance > _nearestDistance) { continue; }

            _nearest = _entity;
            _nearestDistance = _distance;
        }

        return _nearest;
    }

    private bool Is_ValidTarget(StatusEntity _entity)
    {
        if (!_entity || _entity == _pStatus) { return false; }
        if (_entity._currentHealth <= 0) { return false; }
        if (_entity.gameObject.scene != gameObject.scene) { return false; }

        return _entity._isCreep || _entity._isPlayer;
    }

    //Lose Target When Dead, Gone Or Out Of Range
    private void Handle_TargetValidity()
    {
        if (!_targetedEntity)
        {
            if (_isTargetingEntity) { Clear_Target(); }
            return;
        }

        bool _lost = !Is_ValidTarget(_targetedEntity)
            || _player._currentPlayerCondition != PlayerCondition.ACTIVE
            || Vector3.Distance(transform.position, _targetedEntity.transform.position) > _loseTargetRange;

        if (_lost) { Clear_Target(); }
    }

    public void Set_Target(StatusEntity _entity)
    {
        Clear_Target();
        if (!_entity) { return; }

        _targetedEntity = _entity;
        _targetedEntity._isTargeted = true;
        _isTargetingEntity = true;

        TargetInfoDisplayManager._current._setStatusEntityTarget = _entity;
    }

    public void Clear_Target()
    {
        if (_targetedEntity) { _targetedEntity._isTargeted = false; }

        // The display is reset only while it still shows this target, so a target another caller
        // put there is left alone.
        if (TargetInfoDisplayManager._current._setStatusEntityTarget == _targetedEntity)
        {
            TargetInfoDisplayManager._current._setStatusEntityTarget = null;
        }

        _targetedEntity = null;
        _isTargetingEntity = false;
    }
    #endregion
}
