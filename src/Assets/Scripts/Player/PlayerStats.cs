/*
 * Keeps a player's level, experience, points, class and stats as SyncVars, plus a synced attribute
 * list. Server-side paths (GainExp, the attribute and skill point commands, class requests and
 * resets) change these through the Network_ property setters. Apply_StatCalculations then rebuilds
 * the base stats from the stat attributes and the level curve, and adds equipment and bonus stats
 * on top. A TargetRpc asks the owning client to save its profile. Clients mirror the synced
 * attributes into _playerAttributes through a list callback. That copy feeds the stats menu and
 * Apply_ToStatProfile, which writes these values into the character file.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerStats : NetworkBehaviour
{
    private Player _player;
    private PlayerEquipment _pEquipment;
    private PlayerCombat _pCombat;
    private PlayerCasting _pCasting;
    private PlayerVisual _pVisual;

    [Header("Level / Experience")]
    [SyncVar] public int _currentLevel = 1;
    [SyncVar] public int _currentExp = 0;
    [SyncVar] public int _currentAttributePoints = 0;
    [SyncVar] public int _currentSkillPoints = 0;

    [Header("Class")]
    [SyncVar(hook = nameof(On_ClassChange))] public string _syncClass = string.Empty;
    [SyncVar] public int _classTier = 0;
    /// <summary>
    /// Not synced; it is derived from _syncClass by On_ClassChange.
    /// </summary>
    public ScriptablePlayerBaseClass _class = null;

    [Header("Stats")]
    [SyncVar] public StatStruct _statStruct = new StatStruct();
    [SyncVar] public StatStruct _baseStatStruct = new StatStruct();
    [SyncVar] public StatStruct _bonusStatStruct = new StatStruct();
    /// <summary>
    /// Apply_StatCalculations takes this field as its running total after each attribute's
    /// calculation, so those calculations must leave their result here.
    /// </summary>
    [HideInInspector] public StatStruct _newStatStruct = new StatStruct();

    [Header("Attributes")]
    public readonly SyncList<AttributeStruct> _syncAttributes = new SyncList<AttributeStruct>();
    public List<AttributeStruct> _playerAttributes = new List<AttributeStruct>();

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pCombat = GetComponent<PlayerCombat>();
        _pCasting = GetComponent<PlayerCasting>();
        _pVisual = GetComponent<PlayerVisual>();
        _playerAttributes = new List<AttributeStruct>();
        // The callback is registered in Awake, so every later list change reaches the local copy.
        _syncAttributes.Callback += On_AttributesUpdated;
    }

    private void Start()
    {
        // Items already in the synced list that no callback delivered are replayed as adds, so the
        // local copy starts complete. The Count check keeps them from being added twice.
        if (_playerAttributes.Count == 0)
        {
            for (int i = 0; i < _syncAttributes.Count; i++)
                On_AttributesUpdated(SyncList<AttributeStruct>.Operation.OP_ADD, i, default, _syncAttributes[i]);
        }
        // The class is resolved here as well if the hook has not set it yet.
        if (!_class && !string.IsNullOrEmpty(_syncClass)) On_ClassChange(string.Empty, _syncClass);
    }

    private void Update()
    {
        // Only the local player has a stats menu to fill.
        if (isLocalPlayer) Handle_AttributeListEntries();
    }

    // the local player's stats menu holds one entry per attribute.
    void Handle_AttributeListEntries()
    {
        StatsMenuCell _statsCell = TabMenu._current._statsCell;
        // The loop starts at the menu's entry count, so each attribute gets one entry: with 3
        // entries and 5 attributes, only indexes 3 and 4 are created.
        for (int i = _statsCell._listDataEntries.Count; i < _playerAttributes.Count; i++)
            _statsCell.Create_StatListData(_playerAttributes[i]);
    }

    #region Hooks
    void On_ClassChange(string _old, string _new)
    {
        // An empty name clears the class.
        _class = string.IsNullOrEmpty(_new) ? null : GameManager._current.LocateClass(_new);
    }

    void On_AttributesUpdated(SyncList<AttributeStruct>.Operation _op, int _index, AttributeStruct _oldItem, AttributeStruct _newItem)
    {
        switch (_op)
        {
            case SyncList<AttributeStruct>.Operation.OP_ADD:
                _playerAttributes.Add(_newItem);
                break;
            case SyncList<AttributeStruct>.Operation.OP_SET:
                // A set beyond the local copy's length is ignored rather than thrown.
                if (_index < _playerAttributes.Count) _playerAttributes[_index] = _newItem;
                break;
            case SyncList<AttributeStruct>.Operation.OP_CLEAR:
                _playerAttributes.Clear();
                break;
        }
    }
    #endregion

    #region Level / Experience
    public void GainExp(int _value, int _objectLevel)
    {
        // Experience is granted only by the server.
        if (!isServer) return;

        StatLogics _sl = GameManager._current._statLogics;
        // Gains of zero or less, and any gain at the max level, change nothing.
        if (_value <= 0 || _currentLevel >= _sl._maxMainLevel) return;

        int _level = _currentLevel;
        int _exp = _currentExp + _value;
        int _atbPoints = _currentAttributePoints;
        int _skillPoints = _currentSkillPoints;

        // Each pass spends the curve value at the current level and raises the level. For example,
        // level 1 gains 250, with curve(1)=100 and curve(2)=120. This leaves 150 at level 2, then
        // 30 at level 3, and it stops if curve(3) is over 30.
        while (_level < _sl._maxMainLevel && _exp >= (int)_sl._experienceCurve.Evaluate(_level))
        {
            _exp -= (int)_sl._experienceCurve.Evaluate(_level);
            _level++;
            // Attribute points come every level. The following check tests level-1 after the
            // increment, so skill points come on reaching levels 3, 5 and so on.
            _atbPoints += _sl._attributePointsEachLevel;
            // skill points every other level.
            if ((_level - 1) % 2 == 0) _skillPoints += _sl._skillPointsEachLevel;
        }
        // Leftover experience at the max level is dropped.
        if (_level >= _sl._maxMainLevel || _exp < 0) _exp = 0;

        // This is compared before the setters below overwrite _currentLevel.
        bool _leveledUp = _level != _currentLevel;
        Network_currentLevel = _level;
        Network_currentExp = _exp;
        Network_currentAttributePoints = _atbPoints;
        Network_currentSkillPoints = _skillPoints;

        // Stats are rebuilt and the profile saved only on a level-up; plain experience gain just
        // syncs.
        if (!_leveledUp) return;
        Apply_StatCalculations();
        Target_SaveProfileData();
    }
    #endregion

    #region Stat Calculations
    public void Apply_StatCalculations()
    {
        if (!isServer) return;

        StatLogics _sl = GameManager._current._statLogics;
        StatStruct _calc = new StatStruct();

        // level curves and attributes.
        for (int i = 0; i < _sl._statAttributes.Length; i++)
        {
            // A missing synced attribute counts as value 1, so stat attributes beyond the list's
            // length still apply.
            int _atbValue = i < _syncAttributes.Count ? _syncAttributes[i]._attributeValue : 1;
            _sl._statAttributes[i].Apply_AttributeCalculation(this, _atbValue, _calc);
            // Each calculation's output becomes the next one's input, so the order of
            // _statAttributes matters.
            _calc = _newStatStruct;
        }
        // The experience field holds the curve value at the current level, replacing whatever the
        // attributes wrote there.
        _calc._experience = (int)_sl._experienceCurve.Evaluate(_currentLevel);
        // Base stats are attributes plus the level curve only; equipment and bonus stats are added
        // below for the full stats.
        Network_baseStatStruct = _calc;

        _calc = Add_StatStruct(_calc, Calculate_EquipmentStats());
        _calc = Add_StatStruct(_calc, _bonusStatStruct);
        Network_statStruct = _calc;
    }

    // called by the stats menu's client-side projection: adds to the projected stats.
    public void Apply_EquipmentStats(StatStruct _projection)
    {
        // The result is not returned; it is written to the stats menu, and only for the local
        // player.
        Set_Projection(Add_StatStruct(_projection, Calculate_EquipmentStats()));
    }

    public void Apply_BonusStats(StatStruct _projection)
    {
        Set_Projection(Add_StatStruct(_projection, _bonusStatStruct));
    }

    void Set_Projection(StatStruct _projected)
    {
        if (!isLocalPlayer) return;
        TabMenu._current._statsCell._projectionStatStruct = _projected;
    }

    StatStruct Calculate_EquipmentStats()
    {
        StatStruct _sum = new StatStruct();
        // With no equipment component or dictionary, equipment adds zero.
        if (!_pEquipment || _pEquipment._equips == null) return _sum;

        bool _altWeapon = _pCombat && _pCombat._isUsingAltWeapon;
        foreach (KeyValuePair<string, EquipData> _slot in _pEquipment._equips)
        {
            // only the weapon in hand counts.
            if (_slot.Key == "Weapon" && _altWeapon) continue;
            // Together with the previous check, this keeps exactly one weapon slot: the main
            // weapon normally, the alt weapon while it is in use.
            if (_slot.Key == "Alt Weapon" && !_altWeapon) continue;

            ScriptableEquipment _equip = _slot.Value._scriptableEquip;
            if (!_equip) continue;

            // The equipment's own stats are added even when it has no valid modifier.
            _sum = Add_StatStruct(_sum, _equip._statArray);

            ItemData _item = _slot.Value._heldItem;
            // A negative index means no modifier. An index outside the equipment's slot array is
            // skipped too.
            if (_item == null || _item._modifierIndex < 0 || _equip._equipModifierSlots == null
                || _item._modifierIndex >= _equip._equipModifierSlots.Length) continue;

            ScriptableStatModifier _mod = _equip._equipModifierSlots[_item._modifierIndex]._equipModifier;
            if (!_mod) continue;

            // the modifier scales with the equipment's level.
            StatStruct _m = _mod._modifierStatStruct;
            // The scale is the equipment level times the percentage. Level 10 at 0.05 gives 0.5,
            // so an attack power of 7 adds (int)3.5 = 3.
            float _scale = _equip._equipmentLevel * _mod._modifierPercentage;
            _sum._maxHealth += Modifier_Value(_m._maxHealth, _scale);
            _sum._maxMana += Modifier_Value(_m._maxMana, _scale);
            _sum._maxStamina += Modifier_Value(_m._maxStamina, _scale);
            _sum._attackPower += Modifier_Value(_m._attackPower, _scale);
            _sum._rangePower += Modifier_Value(_m._rangePower, _scale);
            _sum._magicPower += Modifier_Value(_m._magicPower, _scale);
            _sum._defense += Modifier_Value(_m._defense, _scale);
            _sum._magicDefense += Modifier_Value(_m._magicDefense, _scale);
            // Rates and evasion are floats, scaled without rounding or a minimum.
            _sum._criticalRate += _m._criticalRate * _scale;
            _sum._magicCriticalRate += _m._magicCriticalRate * _scale;
            _sum._evasion += _m._evasion * _scale;
        }
        return _sum;
    }

    static int Modifier_Value(int _stat, float _scale)
    {
        int _value = (int)(_stat * _scale);
        // Truncation could erase small positive stats, so they get at least 1: 3 × 0.2 = 0.6,
        // which truncates to 0 and is raised to 1. Zero and negative stats keep the truncated
        // value.
        if (_value <= 0 && _stat > 0) _value++;
        return _value;
    }

    static StatStruct Add_StatStruct(StatStruct _a, StatStruct _b)
    {
        // Sums the twelve fields listed here; any StatStruct field not listed comes back at its
        // default.
        return new StatStruct
        {
            _maxHealth = _a._maxHealth + _b._maxHealth,
            _maxMana = _a._maxMana + _b._maxMana,
            _maxStamina = _a._maxStamina + _b._maxStamina,
            _experience = _a._experience + _b._experience,
            _attackPower = _a._attackPower + _b._attackPower,
            _rangePower = _a._rangePower + _b._rangePower,
            _magicPower = _a._magicPower + _b._magicPower,
            _criticalRate = _a._criticalRate + _b._criticalRate,
            _magicCriticalRate = _a._magicCriticalRate + _b._magicCriticalRate,
            _defense = _a._defense + _b._defense,
            _magicDefense = _a._magicDefense + _b._magicDefense,
            _evasion = _a._evasion + _b._evasion
        };
    }
    #endregion

    #region Attribute Points
    public void Init_AttributeListing()
    {
        if (!isServer) return;

        ScriptableStatAttribute[] _attributes = GameManager._current._statLogics._statAttributes;
        // Only attributes missing from the list are added, so repeated calls never duplicate. Each
        // starts at 1, with its ID equal to its index.
        for (int i = _syncAttributes.Count; i < _attributes.Length; i++)
        {
            _syncAttributes.Add(new AttributeStruct
            {
                _attributeID = i,
                _attributeName = _attributes[i]._attributeName,
                _attributeValue = 1
            });
        }
    }

    [Command]
    public void Cmd_ApplyAttributePoints(int[] _heldData, int[] _pointsPutIn)
    {
        // Command arguments come from the client, so every value is checked before anything
        // changes.
        if (_pointsPutIn == null) return;

        int _total = 0;
        for (int i = 0; i < _pointsPutIn.Length; i++)
        {
            // Each entry must be non-negative and fit within the points still unspent. With 5
            // points, [2,3,1] passes 2 and 3, then fails on 1, and the whole request is dropped.
            if (_pointsPutIn[i] < 0 || _pointsPutIn[i] > _currentAttributePoints - _total) return;
            _total += _pointsPutIn[i];
        }
        // This rejects a request that spends nothing, or one with more entries than there are
        // attributes.
        if (_total <= 0 || _total > _currentAttributePoints || _pointsPutIn.Length > _syncAttributes.Count) return;

        for (int i = 0; i < _pointsPutIn.Length; i++)
        {
            if (_pointsPutIn[i] == 0) continue;
            AttributeStruct _atb = _syncAttributes[i];
            // Reassigning the element sends an OP_SET, which clients mirror through
            // On_AttributesUpdated.
            _syncAttributes[i] = new AttributeStruct
            {
                _attributeID = _atb._attributeID,
                _attributeName = _atb._attributeName,
                _attributeValue = _atb._attributeValue + _pointsPutIn[i]
            };
        }

        // Points are deducted only after every attribute is updated.
        Network_currentAttributePoints = _currentAttributePoints - _total;
        Apply_StatCalculations();
        Target_SaveProfileData();
    }

    public void Reset_AttributePoints()
    {
        if (!isServer) return;

        for (int i = 0; i < _syncAttributes.Count; i++)
        {
            AttributeStruct _atb = _syncAttributes[i];
            // Attributes already at 1 are skipped, so they send no needless set.
            if (_atb._attributeValue == 1) continue;
            _syncAttributes[i] = new AttributeStruct { _attributeID = _atb._attributeID, _attributeName = _atb._attributeName, _attributeValue = 1 };
        }

        // all points owned at this level.
        Network_currentAttributePoints = (_currentLevel - 1) * GameManager._current._statLogics._attributePointsEachLevel + 6;
        // The refund above is (level-1) times the points per level, plus 6: level 10 at 2 per
        // level gets 9×2+6 = 24.
        Apply_StatCalculations();
        Target_SaveProfileData();
    }
    #endregion

    #region Skill Points
    int Get_SkillPointsOwned()
    {
        int _owned = 0;
        // This counts even numbers below the level, so the owned amount is ceil(level/2) × the
        // points per level. Level 1 owns 1×, and levels 3 and 4 own 2×, which matches GainExp's
        // grants at odd levels.
        for (int s = 0; s < _currentLevel; s++)
            if (s % 2 == 0) _owned += GameManager._current._statLogics._skillPointsEachLevel;
        return _owned;
    }

    [Command]
    public void Cmd_RequestSkillPoints(int _points)
    {
        if (_points <= 0) return;
        // The total is capped at what the level owns: with 4 owned and 3 held, a request for 5
        // gives 4.
        Network_currentSkillPoints = Mathf.Min(_currentSkillPoints + _points, Get_SkillPointsOwned());
    }

    public void Reset_SkillPoints()
    {
        if (!isServer) return;

        Network_currentSkillPoints = Get_SkillPointsOwned();
        // The client's learned skill ranks are cleared to match the full refund.
        if (_pCasting) _pCasting.Target_ClearSkillStructRanks();
    }
    #endregion

    #region Class
    public bool Check_RequestForClass(string _className, int _tier, bool _isButtonPrompt)
    {
        ScriptablePlayerBaseClass _requested = string.IsNullOrEmpty(_className) ? null : GameManager._current.LocateClass(_className);
        int _levelRequirement = GameManager._current._statLogics._baseClassLevelRequirement;
        string _error = null;

        // The checks run in order and the first failure wins. Tier 0 needs no current class. A
        // higher tier needs the same class, the current tier exactly one below, and a tier within
        // the class's tier array: from tier 0, tier 1 is allowed but tier 2 is not.
        if (!_requested) _error = "Invalid Class";
        else if (_currentLevel < _levelRequirement) _error = $"Requires Level {_levelRequirement}";
        else if (_tier <= 0 && _class) _error = "Already assigned to a Class";
        else if (_tier > 0 && (_class != _requested || _classTier != _tier - 1
            || _requested._playerClassTiers == null || _tier > _requested._playerClassTiers.Length)) _error = "Cannot advance Class";

        // The error is shown only for button prompts; the server path passes false.
        if (_error != null && _isButtonPrompt)
            ErrorPromptTextManager.current.Init_ErrorPrompt(_error);

        return _error == null;
    }

    public void Apply_RequestClass(string _className, int _tier)
    {
        if (!isServer) return;
        // The server repeats the check, because the client's own check proves nothing to it.
        if (!Check_RequestForClass(_className, _tier, false)) return;

        // This setter passes On_ClassChange as its hook.
        Network_syncClass = _className;
        Network_classTier = _tier;
        Apply_StatCalculations();

        // The client's skill library is built from the race tag, class and tier.
        if (_pCasting && _pVisual)
            _pCasting.Target_InitSkillLibrary(_pVisual._playerAppearanceStruct._setRaceTag, _className, _tier);

        Target_SaveProfileData();
    }
    #endregion

    #region Profile
    public void Apply_ToStatProfile()
    {
        CharacterFile _file = ProfileDataManager._current._characterFile;
        // A stats profile is created on the first save.
        if (_file._statsProfile == null) _file._statsProfile = new PlayerStats_Profile();

        PlayerStats_Profile _profile = _file._statsProfile;
        _profile._currentLevel = _currentLevel;
        _profile._currentExp = _currentExp;
        // The class name is taken from the resolved class object; it is empty when there is none.
        _profile._classID = _class ? _class._className : string.Empty;
        _profile._classTier = _classTier;
        _profile._skillPoints = _currentSkillPoints;
        _profile._attributePoints = _currentAttributePoints;

        // The attributes are copied from the local mirror into a fresh array, so the profile does
        // not share the list.
        AttributeStruct[] _attributes = new AttributeStruct[_playerAttributes.Count];
        for (int i = 0; i < _attributes.Length; i++)
        {
            _attributes[i] = new AttributeStruct
            {
                _attributeID = _playerAttributes[i]._attributeID,
                _attributeName = _playerAttributes[i]._attributeName,
                _attributeValue = _playerAttributes[i]._attributeValue
            };
        }
        _profile._attributes = _attributes;
    }

    [TargetRpc]
    void Target_SaveProfileData()
    {
        if (!isLocalPlayer) return;
        ProfileDataManager._current.Save_ProfileData();
    }
    #endregion

    #region Weaver
    /// <summary>
    /// Each wrapper gives its SyncVar its own dirty bit, a power of two. The setter marks that bit
    /// so the new value is sent to clients.
    /// </summary>
    public int Network_currentLevel { get => _currentLevel; set => GeneratedSyncVarSetter(value, ref _currentLevel, 1UL, null); }
    public int Network_currentExp { get => _currentExp; set => GeneratedSyncVarSetter(value, ref _currentExp, 2UL, null); }
    public int Network_currentAttributePoints { get => _currentAttributePoints; set => GeneratedSyncVarSetter(value, ref _currentAttributePoints, 4UL, null); }
    public int Network_currentSkillPoints { get => _currentSkillPoints; set => GeneratedSyncVarSetter(value, ref _currentSkillPoints, 8UL, null); }
    public string Network_syncClass { get => _syncClass; set => GeneratedSyncVarSetter(value, ref _syncClass, 16UL, On_ClassChange); }
    public int Network_classTier { get => _classTier; set => GeneratedSyncVarSetter(value, ref _classTier, 32UL, null); }
    public StatStruct Network_statStruct { get => _statStruct; set => GeneratedSyncVarSetter(value, ref _statStruct, 64UL, null); }
    public StatStruct Network_baseStatStruct { get => _baseStatStruct; set => GeneratedSyncVarSetter(value, ref _baseStatStruct, 128UL, null); }
    public StatStruct Network_bonusStatStruct { get => _bonusStatStruct; set => GeneratedSyncVarSetter(value, ref _bonusStatStruct, 256UL, null); }
    #endregion
}
