/*
 * Fills an equipment tooltip from a ScriptableEquipment asset and its ItemData, and redraws it
 * every frame while _setScriptEquip is set. Update calls Apply_EquipStats, which clears and
 * rewrites the name, rarity, requirement, type and stat texts. It adds any modifier bonus scaled
 * by equipment level and, for weapons, works out a capped damage range from the main player's
 * stats. While drawing, it also caches the player's currently equipped item for the same slot, and
 * holding Left Control makes Update redraw with that cached item so the two can be compared.
 * Disable_ToolTip clears _setScriptEquip, which stops the per-frame refresh.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds on TooltipElement, and uses the _toolTipName, _toolTipSubName, _toolTipIcon and
/// _toolTipDescription fields alongside its own.
/// </summary>
public class EquipToolTip : TooltipElement
{
    #region Variables
    /// <summary>
    /// Item being shown; whenever it is non-null, Update rebuilds the whole tooltip from it with
    /// _setItemData.
    /// </summary>
    [HideInInspector] public ScriptableEquipment _setScriptEquip = null;
    /// <summary>
    /// Equipped item for the same slot as the last drawn item, paired with the ItemData in the next
    /// field. Apply_EquipStats fills it only when the compare tab is active, and Update reads it
    /// while Left Control is held. Disable_ToolTip does not clear it, so it keeps the last cached
    /// value.
    /// </summary>
    private ScriptableEquipment _cachedCompareEquip = null;
    private ItemData _cachedCompareItemData = null;

    #region Stats
    /// <summary>
    /// ItemData paired with _setScriptEquip. Its _modifierIndex picks the modifier bonus and its
    /// _isEquipped drives the equipped icon and compare behaviour. Update reads _isEquipped every
    /// frame, so it must be set whenever the tooltip is active.
    /// </summary>
    [Header("Equip ToolTip")]
    public ItemData _setItemData = null;

    [SerializeField] private Image _equipIconBackground = null;
    [SerializeField] private Image _equippedIcon = null;
    [SerializeField] private Image _errorIcon = null;

    [SerializeField] private Text _equipToolTipType = null;
    [SerializeField] private Text _equipWeaponDamageType = null;
    [SerializeField] private Image _equipElementalTypeIcon = null;

    [SerializeField] private Text _equipClassRequirement = null;
    [SerializeField] private Image _classRequirementIcon = null;
    [SerializeField] private Text _equipLevelRequirement = null;
    [SerializeField] private Text _equipStatsDisplay = null;
    #endregion

    #region Toolptip Tabs
    [Space(3)]
    [SerializeField] private GameObject _lvlRequirementTab = null;
    [SerializeField] private GameObject _weaponDamageTypeTab = null;
    [SerializeField] private GameObject _classRequirementTab = null;
    [SerializeField] private GameObject _statDisplayTab = null;

    [SerializeField] private GameObject _compareEquipTextTab = null;
    #endregion

    //Tooltip elements
    #region SELL Tooltip
    [Space(3)]

    [SerializeField] private GameObject _vendorValueTab = null;
    [SerializeField] private Text _vendorValueCounter = null;
    /// <summary>
    /// Sell value, shown only while the tab menu is in trade mode; it is never assigned in this
    /// class, only formatted.
    /// </summary>
    public int _vendorValue = 0;
    #endregion
    #endregion

    /// <summary>
    /// Working stat totals for the item being drawn. Apply_EquipStats loads them from the
    /// equipment's _statArray, adds modifier bonuses, then prints each non-zero entry.
    /// </summary>
    private StatStruct _statStruct;

    #region Trash
    /// <summary>
    /// Bundles the inputs of one Apply_EquipStats call with the rarity and name prefix derived from
    /// them. The rarity starts at the asset's value and is raised one step by a modifier.
    /// </summary>
    struct CachedEquipData
    {
        public ItemData _itemData;
        public ScriptableEquipment _scriptEquip;
        public ItemRarity _itemRarity;
        public string _modifierTag;
        public EquipToolTip _EquipToolTip;
    }
    #endregion

    /// <summary>
    /// Per-frame refresh: redraws the shown item, updates the vendor value, then decides whether
    /// the comparison view replaces the drawing for this frame.
    /// </summary>
    public override void Update()
    {
        base.Update();

        //UPDATING CODE
        if (_setScriptEquip)
        {
            Apply_EquipStats(_setScriptEquip, _setItemData);
        }

        // The vendor tab follows trade mode; this whole step is skipped when no TabMenu exists.
        if (TabMenu._current)
        {
            _vendorValueTab.SetActive(TabMenu._current._itemTradeMode);
            if (TabMenu._current._itemTradeMode)
            {
                _vendorValueCounter.text = string.Format("Value: {0}", _vendorValue);
            }
        }

        // The compare hint text is visible only while Left Control is up and the shown item is not
        // already equipped. It reads _setItemData, so that must be non-null here.
        _compareEquipTextTab.GetComponent<Text>().enabled = !Input.GetKey(KeyCode.LeftControl) && !_setItemData._isEquipped;

        // This runs after the normal redraw above, so while Left Control is held the cached
        // equipped item overwrites the shown item for this frame. Releasing the key lets the next
        // frame draw the shown item again. It needs an active compare tab, a cached item, and a
        // shown item that is not the equipped one.
        if (_compareEquipTextTab.activeInHierarchy && _cachedCompareEquip && !_setItemData._isEquipped)
        {
            if (Input.GetKey(KeyCode.LeftControl))
            {
                
                Apply_EquipStats(_cachedCompareEquip, _cachedCompareItemData);
            }
        }
    }

    /// <summary>
    /// Clearing _setScriptEquip stops Update from redrawing; the compare cache is left as it is.
    /// </summary>
    public override void Disable_ToolTip()
    {
        base.Disable_ToolTip();

        _setScriptEquip = null;
    }

    /// <summary>
    /// Rebuilds every tooltip field for one item, and hides the tooltip instead when the equipment
    /// is null. Text fields are cleared before they are appended to, so calling it every frame does
    /// not pile up text. It relies on Player._mainPlayer carrying PlayerStats, PlayerEquipment and
    /// PlayerCombat components, and on GameManager._current._statLogics.
    /// </summary>
    public void Apply_EquipStats(ScriptableEquipment _scriptEquip, ItemData _itemData)
    {
        CachedEquipData _localCache = new CachedEquipData();
        _localCache._itemData = _itemData;
        _localCache._scriptEquip = _scriptEquip;
        _localCache._EquipToolTip = this;

        if (!_localCache._scriptEquip)
        {
            Disable_ToolTip();
        }
        else
        {
            PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
            PlayerEquipment _playerEquip = Player._mainPlayer.GetComponent<PlayerEquipment>();
            PlayerCombat _playerCombat = Player._mainPlayer.GetComponent<PlayerCombat>();

            // Starting totals come from the asset's base stats; the modifier bonuses below are
            // added on top.
            _statStruct = _localCache._scriptEquip._statArray;
            _localCache._itemRarity = _localCache._scriptEquip._itemRarity;
            _localCache._modifierTag = "";

            // The error icon shows whenever CanEquipItem(false) returns false.
            _errorIcon.enabled = !_localCache._scriptEquip.CanEquipItem(false);

            #region Modifier Values
            // A _modifierIndex of -1 or lower means no modifier. Any other value indexes
            // _equipModifierSlots and must lie within that array.
            if (_localCache._itemData._modifierIndex > -1)
            {
                if (_localCache._scriptEquip._equipModifierSlots != null)
                {
                    ScriptableStatModifier _toolTipModifier = _localCache._scriptEquip._equipModifierSlots[_localCache._itemData._modifierIndex]._equipModifier;
                    // A modifier raises the displayed rarity by one step and puts its tag plus a
                    // space before the name. The raised rarity later indexes _itemRarityColors, so
                    // that array needs an entry for it.
                    _localCache._itemRarity++;
                    _localCache._modifierTag = _toolTipModifier._modifierTag + " ";

                    //Mod_HP
                    int _modHp = (int)(_toolTipModifier._modifierStatStruct._maxHealth * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    // Each integer bonus is base stat × (equipment level × modifier percentage),
                    // truncated toward zero. For example, max health 10 at level 3 with percentage
                    // 0.05 gives 10 × 0.15 = 1.5, which becomes 1. When truncation leaves 0 or
                    // less from a positive base, such as 2 × 0.1 = 0.2, the bonus is raised by
                    // one, so a positive modifier stat always adds something. Negative bases are
                    // not adjusted. The same rule repeats for each stat below.
                    if (_modHp <= 0 && _toolTipModifier._modifierStatStruct._maxHealth > 0)
                    {
                        _modHp++;
                    }

                    //Mod_Mana
                    int _modMana = (int)(_toolTipModifier._modifierStatStruct._maxMana * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modMana <= 0 && _toolTipModifier._modifierStatStruct._maxMana > 0)
                    {
                        _modMana++;
                    }

                    //Mod_Stamina
                    int _modStam = (int)(_toolTipModifier._modifierStatStruct._maxStamina * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modStam <= 0 && _toolTipModifier._modifierStatStruct._maxStamina > 0)
                    {
                        _modStam++;
                    }

                    //ATK
                    int _modAtk = (int)(_toolTipModifier._modifierStatStruct._attackPower * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modAtk <= 0 && _toolTipModifier._modifierStatStruct._attackPower > 0)
                    {
                        _modAtk++;
                    }

                    //RTK
                    int _modRtk = (int)(_toolTipModifier._modifierStatStruct._rangePower * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modRtk <= 0 && _toolTipModifier._modifierStatStruct._rangePower > 0)
                    {
                        _modRtk++;
                    }

                    //MTK
                    int _modMtk = (int)(_toolTipModifier._modifierStatStruct._magicPower * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modMtk <= 0 && _toolTipModifier._modifierStatStruct._magicPower > 0)
                    {
                        _modMtk++;
                    }

                    //DEF
                    int _modDef = (int)(_toolTipModifier._modifierStatStruct._defense * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modDef <= 0 && _toolTipModifier._modifierStatStruct._defense > 0)
                    {
                        _modDef++;
                    }

                    //MTD
                    int _modMtd = (int)(_toolTipModifier._modifierStatStruct._magicDefense * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage));
                    if (_modMtd <= 0 && _toolTipModifier._modifierStatStruct._magicDefense > 0)
                    {
                        _modMtd++;
                    }


                    _statStruct._maxHealth += _modHp;
                    _statStruct._maxMana += _modMana;
                    _statStruct._maxStamina += _modStam;

                    _statStruct._attackPower += _modAtk;
                    _statStruct._rangePower += _modRtk;
                    _statStruct._magicPower += _modMtk;

                    _statStruct._defense += _modDef;
                    _statStruct._magicDefense += _modMtd;

                    // Rate stats are fractions, so they are scaled the same way but are neither
                    // truncated nor raised. For example, 0.02 crit at level 5 with percentage 0.1
                    // adds 0.01, which later prints as 1.00.
                    _statStruct._criticalRate += _toolTipModifier._modifierStatStruct._criticalRate * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage);
                    _statStruct._magicCriticalRate += _toolTipModifier._modifierStatStruct._magicCriticalRate * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage);
                    _statStruct._evasion += _toolTipModifier._modifierStatStruct._evasion * (_localCache._scriptEquip._equipmentLevel * _toolTipModifier._modifierPercentage);
                }            
            }
            #endregion

            _toolTipName.text = _localCache._modifierTag + _localCache._scriptEquip._itemName;
            // The subtitle shows the rarity enum's name in brackets, including any modifier step.
            _toolTipSubName.text = string.Format("[{0}]", _localCache._itemRarity);
            _toolTipIcon.sprite = _localCache._scriptEquip._itemIcon;
            _equippedIcon.enabled = _localCache._itemData._isEquipped;

            // The level requirement appears only above level 1, and its text turns red while the
            // player's level is below it.
            _lvlRequirementTab.SetActive(_localCache._scriptEquip._equipmentLevel > 1);
            _classRequirementTab.SetActive(_localCache._scriptEquip._classRequirement);
            // This is an exact type match, so a subclass of ScriptableWeapon would not show the
            // damage-type tab. The same holds for every type check below.
            _weaponDamageTypeTab.SetActive(_localCache._scriptEquip.GetType() == typeof(ScriptableWeapon));

            if (_localCache._scriptEquip._equipmentLevel > 1)
            {
                _equipLevelRequirement.text = string.Format("Lv-{0}", _localCache._scriptEquip._equipmentLevel);
            }
            else
            {
                _equipLevelRequirement.text = string.Empty;
            }

            if (_playerStats._currentLevel < _localCache._scriptEquip._equipmentLevel)
            {
                _equipLevelRequirement.color = Color.red;
            }
            else
            {
                _equipLevelRequirement.color = Color.white;
            }

            // Class text starts white and turns red when the player's class differs from the
            // requirement, including when the player has no class.
            if (_localCache._scriptEquip._classRequirement)
            {
                _equipClassRequirement.text = "Class: " + _localCache._scriptEquip._classRequirement._className;
                _equipClassRequirement.color = Color.white;
                _classRequirementIcon.sprite = _localCache._scriptEquip._classRequirement._classIcon;

                if (_localCache._scriptEquip._classRequirement)
                {
                    if (_playerStats._class != _localCache._scriptEquip._classRequirement)
                    {
                        _equipClassRequirement.color = Color.red;
                    }
                }

                if (!_playerStats._class)
                {
                    if (_localCache._scriptEquip._classRequirement)
                    {
                        _equipClassRequirement.color = Color.red;
                    }
                }
            }

            // The description object is hidden when the text is null or empty.
            if (string.IsNullOrEmpty(_localCache._scriptEquip._itemDescription))
            {
                _toolTipDescription.gameObject.SetActive(false);
            }
            else
            {
                _toolTipDescription.gameObject.SetActive(true);
                _toolTipDescription.text = _localCache._scriptEquip._itemDescription;
            }

            //Colors
            _toolTipName.color = GameManager._current._statLogics._itemRarityColors[(int)_localCache._itemRarity];
            // Name, subtitle and icon background all take the rarity colour, indexed by the enum's
            // integer value.
            _toolTipSubName.color = GameManager._current._statLogics._itemRarityColors[(int)_localCache._itemRarity];
            _equipIconBackground.color = GameManager._current._statLogics._itemRarityColors[(int)_localCache._itemRarity];
            // Type text and stat text are cleared here because every type branch below appends to
            // them with +=.
            _equipToolTipType.text = string.Empty;

            //White out any extra stuf from a cached previous viewing
            _equipToolTipType.color = Color.white;

            //Wepaon Stat
            _equipStatsDisplay.text = string.Empty;

            // Tracks whether any line has been written yet. Later lines use it to add a newline
            // first, and the stat tab is shown only when it is true.
            bool _hasStat = false;

            #region Type Bools
            //Helm
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableHelm))
            {
                _equipToolTipType.text += "Helm (Armor)";

                // Unity turns the equipped asset into a bool here, so the compare tab appears only
                // when the Helm slot holds an item. The slot's asset and ItemData are cached only
                // if the tab is then active in the hierarchy, which also needs its parents to be
                // active. Each armor and shield branch follows this pattern with its own slot key.
                _compareEquipTextTab.SetActive(_playerEquip._equips["Helm"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Helm"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Helm"]._heldItem;
                }
            }

            //Chest
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableChestpiece))
            {
                _equipToolTipType.text += "Chestpiece (Armor)";

                _compareEquipTextTab.SetActive(_playerEquip._equips["Chest"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Chest"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Chest"]._heldItem;
                }
            }

            //Leggings
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableLeggings))
            {
                _equipToolTipType.text += "Leggings (Armor)";

                _compareEquipTextTab.SetActive(_playerEquip._equips["Leggings"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Leggings"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Leggings"]._heldItem;
                }
            }

            //Cape
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableCape))
            {
                _equipToolTipType.text += "Cape (Armor)";

                _compareEquipTextTab.SetActive(_playerEquip._equips["Cape"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Cape"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Cape"]._heldItem;
                }
            }

            //Ring
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableRing))
            {
                _equipToolTipType.text += "Ring (Armor)";

                _compareEquipTextTab.SetActive(_playerEquip._equips["Ring"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Ring"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Ring"]._heldItem;
                }
            }

            //Weapon
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableWeapon))
            {
                // The cast relies on the exact type check just above.
                ScriptableWeapon _weapon = (ScriptableWeapon)_localCache._scriptEquip;

                _equipToolTipType.text += _weapon.weaponType._weaponTypeName + " (Weapon)";

                // Weapons without a combat element show "Normal" and the default element's icon
                // from the stat logics.
                string _elementalName = "Normal";

                if (_weapon._combatElement)
                {
                    _elementalName = _weapon._combatElement._elementName;
                    _equipElementalTypeIcon.sprite = _weapon._combatElement._elementIcon;
                }
                else
                {
                    _equipElementalTypeIcon.sprite = GameManager._current._statLogics._defaultCombatElement._elementIcon;
                }

                _equipWeaponDamageType.text = string.Format("{0} / {1}", _weapon.weaponType._combatType, _elementalName);

                // Weapon comparison uses the combat component's equipped weapon. Its ItemData
                // comes from the Alt Weapon or Weapon slot, depending on which one is in use.
                _compareEquipTextTab.SetActive(_playerCombat._equippedWeapon);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerCombat._equippedWeapon;

                    if (_playerCombat._isUsingAltWeapon)
                    {
                        _cachedCompareItemData = _playerEquip._equips["Alt Weapon"]._heldItem;
                    }
                    else
                    {
                        _cachedCompareItemData = _playerEquip._equips["Weapon"]._heldItem;
                    }
                }
                
                #region Damage Calcing

                // Bonus from the player's matching power stat, scaled by its threshold; it stays 0
                // for any combat type not listed.
                float _damageAdd = 0f;
                switch(_weapon.weaponType._combatType)
                {
                    case DamageType.Physical:
                        _damageAdd = _playerStats._statStruct._attackPower * GameManager._current._statLogics._attackPowerWepThreshold;
                        break;

                    case DamageType.Ranged:
                        _damageAdd = _playerStats._statStruct._rangePower * GameManager._current._statLogics._rangePowerWepThreshold;
                        break;

                    case DamageType.Magical:
                        _damageAdd = _playerStats._statStruct._magicPower * GameManager._current._statLogics._magicPowerWepThreshold;
                        break;
                }

                //Low
                int _lowA = (int)(_weapon._weaponDamage + (_damageAdd * (GameManager._current._statLogics._lowDamagePowerThreshold)));
                // The low end above adds only a fraction of the power bonus to base damage. This
                // high end adds the full bonus plus _damageBonus plus 3. For example, damage 10,
                // bonus 2, power bonus 4 and low threshold 0.5 give a low end of 12 and a high end
                // of 19.
                int _lowB = (int)(_weapon._weaponDamage + _weapon._damageBonus + 3 + _damageAdd);

                float _checkPercentMinA;
                float _checkPercentMaxA;

                // Cap multipliers: above level 4 they grow with level from 1.15 using the
                // stat-logic percentages; at level 4 or below, fixed values are used.
                if (_weapon._equipmentLevel > 4)
                {
                    _checkPercentMinA = 1.15f + _weapon._equipmentLevel * GameManager._current._statLogics._weaponFloorPercent;
                    _checkPercentMaxA = 1.15f + _weapon._equipmentLevel * GameManager._current._statLogics._weaponDamageCeilingPercent;
                }
                else
                {
                    _checkPercentMinA = 1.85f;
                    _checkPercentMaxA = 1.25f;
                }

                // Caps scale the unboosted values. Continuing the example at level 2, the low cap
                // is (int)(10 × 1.85) = 18 and the high cap is (int)(15 × 1.25) = 18, so 12 stays
                // and 19 is cut to 18.
                int _forceCheckA = (int)(_weapon._weaponDamage * _checkPercentMinA);
                int _forceCheckB = (int)((_weapon._weaponDamage + _weapon._damageBonus + 3) * _checkPercentMaxA);

                // Record which ends were cut to their cap; together they choose the highlight
                // colour.
                bool _justMadeA = false;
                bool _justMadeB = false;

                if (_lowA >= _forceCheckA)
                {
                    _lowA = _forceCheckA;
                    _justMadeA = true;
                }

                if (_lowB >= _forceCheckB)
                {
                    _lowB = _forceCheckB;
                    _justMadeB = true;
                }

                // Highlighting applies when either end exceeds its unboosted value. The range is
                // gold when both ends hit their caps and light green otherwise, followed by a grey
                // line with the base range. In the example, 12 is above 10 but only the high end
                // was capped, so it shows light green as 12 - 18. With no gain, the range prints
                // uncoloured.
                if (_lowA - _weapon._weaponDamage > 0 ||
                    _lowB - (_weapon._weaponDamage + _weapon._damageBonus + 3) > 0)
                {
                    if (_justMadeA && _justMadeB)
                    {
                        _equipStatsDisplay.text += string.Format("<color=#efcc00>({0} - {1})</color> Damage", _lowA, _lowB);
                    }
                    else
                    {
                        _equipStatsDisplay.text += string.Format("<color=#c5e384>({0} - {1})</color> Damage", _lowA, _lowB);
                    }
                    _equipStatsDisplay.text += string.Format("\n<color=grey>(Base Damage: {0} - {1})</color>", _weapon._weaponDamage, (_weapon._weaponDamage + _weapon._damageBonus + 3));
                }
                else
                {
                    _equipStatsDisplay.text += string.Format("({0} - {1}) Damage", _lowA, _lowB);
                }

                // The damage line always counts as a stat, so any base stats that follow start on
                // a new line.
                _hasStat = true;

                #endregion
            }

            //Shield
            if (_localCache._scriptEquip.GetType() == typeof(ScriptableShield))
            {
                ScriptableShield _shield = (ScriptableShield)_localCache._scriptEquip;

                _equipToolTipType.text += "Shield";

                _compareEquipTextTab.SetActive(_playerEquip._equips["Shield"]._scriptableEquip);
                if (_compareEquipTextTab.activeInHierarchy)
                {
                    _cachedCompareEquip = _playerEquip._equips["Shield"]._scriptableEquip;
                    _cachedCompareItemData = _playerEquip._equips["Shield"]._heldItem;
                }

                // Block chance is stored as a fraction, so 0.25 prints as 25.0% with one decimal.
                _equipStatsDisplay.text += string.Format("Block threshold: {0} damage\n", _shield._blockDamageThreshold);
                _equipStatsDisplay.text += "(" + (_shield._blockDamageChance * 100f).ToString("N1") + "% block chance)";

                _hasStat = true;
            }
            #endregion

            #region Base Stats
            // Each non-zero stat becomes one line: positive values in lime with a "+", negative
            // values in red, and zeros skipped. The same pattern repeats for every stat below.
            if (_statStruct._maxHealth != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._maxHealth > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._maxHealth < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Max Health", _statStruct._maxHealth);
                _hasStat = true;
            }

            if (_statStruct._maxMana != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._maxMana > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._maxMana < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Max Mana", _statStruct._maxMana);
                _hasStat = true;
            }

            if (_statStruct._maxStamina != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._maxStamina > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._maxStamina < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Max Stamina", _statStruct._maxStamina);
                _hasStat = true;
            }

            if (_statStruct._attackPower != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._attackPower > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._attackPower < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Attack Power", _statStruct._attackPower);
                _hasStat = true;
            }

            if(_statStruct._rangePower != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._rangePower > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._rangePower < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Range Power", _statStruct._rangePower);
                _hasStat = true;
            }

            if (_statStruct._magicPower != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._magicPower > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._magicPower < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Magic Power", _statStruct._magicPower);
                _hasStat = true;
            }

            if (_statStruct._defense != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._defense > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._defense < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Defense", _statStruct._defense);
                _hasStat = true;
            }

            if (_statStruct._magicDefense != 0)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._magicDefense > 0)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._magicDefense < 0)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += string.Format("{0})</color> Magic Defense", _statStruct._magicDefense);
                _hasStat = true;
            }

            // Rate stats are fractions shown as percentages with two decimals, so 0.035 prints as
            // 3.50.
            if (_statStruct._criticalRate != 0f)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._criticalRate > 0f)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._criticalRate < 0f)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += (_statStruct._criticalRate * 100f).ToString("N2") + ")</color> Critical %";
                _hasStat = true;
            }

            if (_statStruct._magicCriticalRate != 0f)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._magicCriticalRate > 0f)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._magicCriticalRate < 0f)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += (_statStruct._magicCriticalRate * 100f).ToString("N2") + ")</color> Magic Critical %";
                _hasStat = true;
            }

            if (_statStruct._evasion != 0f)
            {
                if (_hasStat)
                {
                    _equipStatsDisplay.text += " \n";
                }

                if (_statStruct._evasion > 0f)
                {
                    _equipStatsDisplay.text += "<color=lime>(+";
                }
                if (_statStruct._evasion < 0f)
                {
                    _equipStatsDisplay.text += "<color=red>";
                }

                _equipStatsDisplay.text += (_statStruct._evasion * 100f).ToString("N2") + ")</color> Evasion %";
                _hasStat = true;
            }

            // The stat tab is hidden when nothing was written, for example armor whose totals are
            // all zero.
            _statDisplayTab.SetActive(_hasStat);
            #endregion
        }

        
    }
}
