/*
 * Stores one skill's settings and per-rank data as an asset shared by all casters, and runs the
 * cast steps on a caster. Init_SkillInput puts a player into the casting state. When the cast goes
 * through, Init_SkillBehavior charges costs and applies self conditions on the server, then spawns
 * the rank's skill objects. Spawn_SkillObject serves both spawn paths: it ties each new object to
 * the caster and records passive objects and early projectiles on the caster's PlayerCasting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "skill_", menuName = "ScriptableObjects/Skill/Skill", order = 0)]
public class ScriptableSkill : ScriptableObject
{
    [Header("Skill Info")]
    public string _skillName = "new skill";
    public Sprite _skillIcon = null;
    [TextArea(2, 4)] public string _skillDescription = string.Empty;
    public SkillControlType _skillControlType = SkillControlType.Standard;
    public DamageType _skillDamageType = DamageType.Physical;
    public int _baseSkillPower = 0;
    public bool _allowAsBonusSkill = false;

    [Header("Skill Ranks")]
    public SkillRanking[] _skillRanks = new SkillRanking[0];
    public SkillRankParams _skillRankParams = new SkillRankParams();

    [Header("Cast Requirements")]
    public SkillWeaponRequirement[] _weaponTypeRequirements = new SkillWeaponRequirement[0];
    public bool _requireShield = false;
    public bool _groundOnlySkill = false;

    [Header("Weapon Display")]
    public bool _applySheatheCondition = false;
    public WeaponSheatheCondition _setSheatheCondition = WeaponSheatheCondition.PUT_AWAY;
    public bool _hideWeapon = false;

    [Header("Movement While Casting")]
    public float _movementSpeedDecrease = 0f;
    public bool _attackForceInputInfluence = false;
    public bool _strafeDirection = false;

    [Header("Cast Effect")]
    public CastEffectCollection _castEffectCollection = null;
    public bool _useGlyphEffect = true;

    #region Skill Input
    // Begins the cast on the caster (owning client and server): casting state and timer.
    public void Init_SkillInput(StatusEntity _caster, int _rank)
    {
        // _isPlayer holds a Player reference, so only player casters get a casting state; passive
        // skills never enter it.
        if (!_caster || !_caster._isPlayer) { return; }
        if (_skillControlType == SkillControlType.Passive) { return; }

        Player _player = _caster._isPlayer;
        PlayerCasting _pCast = _player.GetComponent<PlayerCasting>();

        _player._currentPlayerAction = PlayerAction.CASTING;

        _pCast._currentCastSkill = this;
        _pCast._isCasting = true;
        _pCast._castTimer = 0f;
    }
    #endregion

    #region Skill Behavior
    // The cast went through: costs and self conditions (server), then the rank's skill objects (every peer).
    public void Init_SkillBehavior(StatusEntity _caster, int _rank)
    {
        if (!_caster) { return; }
        if (_rank < 0 || _rank >= _skillRanks.Length) { return; }

        SkillRanking _ranking = _skillRanks[_rank];

        // Costs and self conditions are applied only where the caster is server-side, so they
        // happen once; the spawning loop below runs on every call.
        if (_caster.isServer)
        {
            Server_ApplyCastCost(_caster, _ranking);

            for (int i = 0; i < _ranking._selfConditionOutputs.Length; i++)
            {
                if (!_ranking._selfConditionOutputs[i]) { continue; }

                _caster._foundConditionSenderID = _caster.netIdentity;
                _ranking._selfConditionOutputs[i].Apply_ConditionToEntity(_caster);
            }
        }

        for (int i = 0; i < _ranking._skillObjectOutputs.Length; i++)
        {
            // Null slots are skipped here; a slot with no prefab is caught by the guard in
            // Spawn_SkillObject.
            if (_ranking._skillObjectOutputs[i] == null) { continue; }

            // Passing false leaves _cachedProjectileObj alone: only early spawns through
            // Init_NewSkillObject are cached.
            Spawn_SkillObject(_ranking._skillObjectOutputs[i]._skillObject, _caster, i, _rank, false);
        }
    }

    void Server_ApplyCastCost(StatusEntity _caster, SkillRanking _ranking)
    {
        Player _player = _caster._isPlayer;
        // For a player with _ignoreCost set, every cost below is skipped, including the item;
        // non-player casters always pay.
        if (_player && _player.GetComponent<PlayerCasting>()._ignoreCost) { return; }

        // Mana and stamina are set to a new total, so 40 mana and a cost of 15 give
        // Change_Mana(25). Health instead takes the cost itself through Subtract_health.
        if (_ranking._manaCost > 0) { _caster.Change_Mana(_caster._currentMana - _ranking._manaCost); }
        if (_ranking._staminaCost > 0) { _caster.Change_Stamina(_caster._currentStamina - _ranking._staminaCost); }
        if (_ranking._healthCost > 0) { _caster.Subtract_health(_ranking._healthCost); }

        if (!_player || !_ranking._requiredItem || _ranking._requiredItemQuantity <= 0) { return; }

        PlayerInventory _pInventory = _player.GetComponent<PlayerInventory>();
        // Items match by name. The first held item with that name gives up the quantity and the
        // loop ends; when none matches, no item is taken.
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (_pInventory._heldItems[i]._itemName != _ranking._requiredItem._itemName) { continue; }

            _pInventory.Target_RemoveItem(_pInventory._heldItems[i], _ranking._requiredItemQuantity);
            return;
        }
    }
    #endregion

    #region Skill Object
    // Spawns one skill object locally for the caster (skill objects are not network objects: every peer makes its own).
    // A projectile spawned before the cast ends (early slot) is cached on the caster, so that the cast's end or interrupt stops it.
    public void Init_NewSkillObject(GameObject _skillObject, StatusEntity _caster, int _index, int _rank)
    {
        Spawn_SkillObject(_skillObject, _caster, _index, _rank, true);
    }

    void Spawn_SkillObject(GameObject _skillObject, StatusEntity _caster, int _index, int _rank, bool _cacheProjectile)
    {
        if (!_skillObject || !_caster) { return; }

        Transform _casterTransform = _caster.transform;
        bool _isPassive = _skillControlType == SkillControlType.Passive;

        GameObject _newObj = Instantiate(_skillObject, _casterTransform.position, _casterTransform.rotation);
        _newObj.name = string.Format("{0}_{1}", _skillObject.name, _index);

        // Passive objects are parented so they follow the caster. Others stay unparented, and
        // Instantiate without a parent places them in the active scene, so they are moved when the
        // caster is in another loaded scene.
        if (_isPassive)
        {
            _newObj.transform.SetParent(_casterTransform);
        }
        else if (_newObj.scene != _caster.gameObject.scene)
        {
            SceneManager.MoveGameObjectToScene(_newObj, _caster.gameObject.scene);
        }

        SkillObject _setSkillObj = _newObj.GetComponent<SkillObject>();
        if (!_setSkillObj) { _setSkillObj = _newObj.AddComponent<SkillObject>(); }

        _setSkillObj._scriptSkill = this;
        _setSkillObj._skillRank = _rank;
        _setSkillObj._parentPlayer = _caster._isPlayer;

        // Inactive children are included, so colliders that are switched on later also know their
        // owner.
        foreach (CombatCollider _cc in _newObj.GetComponentsInChildren<CombatCollider>(true))
        {
            _cc._parentObject = _caster.gameObject;
        }

        ProjectileObject _projectile = _newObj.GetComponent<ProjectileObject>();
        if (_projectile)
        {
            _projectile._parentTransform = _casterTransform;
        }

        if (!_caster._isPlayer) { return; }

        PlayerCasting _pCast = _caster._isPlayer.GetComponent<PlayerCasting>();
        if (_isPassive)
        {
            _pCast._passiveSkillObjects.Add(_newObj);
        }
        else if (_projectile && _cacheProjectile)
        {
            _pCast._cachedProjectileObj = _projectile;
        }
    }
    #endregion
}
