/*
 * Shows the local player's identity and stats in a tab-menu cell and lets the player preview where
 * attribute points would go before spending them. Apply_StatsCellData rebuilds every label. It
 * colors each counter by comparing current stats with base stats, and while projection mode is on
 * it appends lime previews taken from _projectionStatStruct. Project_PhantomAttributeStats fills
 * that preview from the attribute entries' held values, and Apply_AttributePoints sends those
 * values to the player stats and leaves projection mode. The methods share the projection struct,
 * the preview point count, the projection flag and the per-entry holding flags, which
 * Reset_AttributeProjection clears together. Create_StatListData builds the entries, and their
 * creation order is the index the projection and apply methods pair with the attribute lists.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Every loop over _listDataEntries in this class casts each entry straight to
/// AttributeListDataEntry, so the list must hold only that component type, or the cast throws
/// InvalidCastException.
/// </summary>
public class StatsMenuCell : TabMenuCell
{
    [Header("Stats Cell")]

    public Transform _statsInfoPanel = null;

    /// <summary>
    /// Identity labels written as plain text on each refresh; like every Text and Button field
    /// here, they are used without null checks, so each must be assigned in the Inspector.
    /// </summary>
    [SerializeField] Text _statsCell_nicknameTag = null;
    [SerializeField] Text _statsCell_raceTag = null;
    [SerializeField] Text _statsCell_levelCounter = null;
    [SerializeField] Text _statsCell_baseClassTag = null;
    [SerializeField] Text _statsCell_experience = null;

    /// <summary>
    /// Stat counters rebuilt from scratch on each refresh: one assignment writes an opening color
    /// tag, then += appends the value and the closing tag, and in projection mode a lime suffix
    /// after that.
    /// </summary>
    [SerializeField] Text _statsCell_maxHealthCounter = null;
    [SerializeField] Text _statsCell_maxManaCounter = null;
    [SerializeField] Text _statsCell_maxStaminaCounter = null;
    [SerializeField] Text _statsCell_attackCounter = null;
    [SerializeField] Text _statsCell_rangePowerCounter = null;
    [SerializeField] Text _statsCell_magicPowerCounter = null;
    [SerializeField] Text _statsCell_critCounter = null;
    [SerializeField] Text _statsCell_magicCritCounter = null;
    [SerializeField] Text _statsCell_defenseCounter = null;
    [SerializeField] Text _statsCell_magicDefenseCounter = null;
    [SerializeField] Text _statsCell_evasionCounter = null;
    [SerializeField] Text _statsCell_movementSpeedCounter = null;

    /// <summary>
    /// Shows the real attribute points outside projection mode and the preview count
    /// _phantomAtbPoints while projecting.
    /// </summary>
    [SerializeField] Text _statsCell_attributePointCounter = null;
    /// <summary>
    /// Its interactable state copies _globalApplyingAttributePoints on each refresh, so it is
    /// clickable only while points are being previewed.
    /// </summary>
    [SerializeField] Button _statsCell_applyAttributePointsButton = null;

    /// <summary>
    /// Preview of the player's stats after spending the held attribute points.
    /// Project_PhantomAttributeStats rebuilds it, Reset_AttributeProjection replaces it with a new
    /// StatStruct, and Apply_StatsCellData reads it only while projection mode is on.
    /// </summary>
    public StatStruct _projectionStatStruct;
    /// <summary>
    /// Attribute points left in the preview. Apply_StatsCellData clamps it at zero and, whenever
    /// projection mode ends up off, copies the player's current attribute points back into it.
    /// </summary>
    public int _phantomAtbPoints;
    /// <summary>
    /// Projection mode flag, true while any attribute entry is holding points. Apply_StatsCellData
    /// derives it from the entries, and Reset_AttributeProjection and Apply_AttributePoints clear
    /// it.
    /// </summary>
    public bool _globalApplyingAttributePoints = false;

    public override void Cell_OnAwake()
    {
    }

    /// <summary>
    /// Fills and shows the generic tooltip with the value from _baseStatStruct for the stat named
    /// by _statTag. Flat stats are printed as they are, and rates are printed as percentages. A tag
    /// matching no case leaves just the "Base Stat:" header, and the tooltip is still shown with
    /// that header.
    /// </summary>
    public void ToolTip_DisplayBaseStat(string _statTag)
    {
        //show tooltip, create toolip, and apply toolip message.
        PlayerStats ps = _mainPlayer._pStats;
        ToolTipManager._current.Apply_GenericToolTip(string.Empty);

        // Rich-text header: the bold label closes at once, and each case closes the italic tag
        // after the number it adds.
        string ttString = "<b>Base Stat:</b> <i>";

        switch (_statTag)
        {
            case "MaxHp":
                ttString += string.Format("{0}</i> (Max Health)", ps._baseStatStruct._maxHealth);
                break;
            case "MaxMp":
                ttString += string.Format("{0}</i> (Max Mana)", ps._baseStatStruct._maxMana);
                break;
            case "MaxStam":
                ttString += string.Format("{0}</i> (Max Stamina)", ps._baseStatStruct._maxStamina);
                break;
            case "AttackPow":
                ttString += string.Format("{0}</i> (Attack Power)", ps._baseStatStruct._attackPower);
                break;
            case "RangePow":
                ttString += string.Format("{0}</i> (Range Power)", ps._baseStatStruct._rangePower);
                break;
            case "MagicPow":
                ttString += string.Format("{0}</i> (Magic Power)", ps._baseStatStruct._magicPower);
                break;
            case "Defense":
                ttString += string.Format("{0}</i> (Defense)", ps._baseStatStruct._defense);
                break;
            case "MagicDef":
                ttString += string.Format("{0}</i> (Magic Defense)", ps._baseStatStruct._magicDefense);
                break;
            case "Crit":
                // Rates are stored as fractions, so multiplying by 100 gives a percent and "N2"
                // keeps two decimals: a _criticalRate of 0.125 shows as "12.50%".
                ttString += (ps._baseStatStruct._criticalRate * 100f).ToString("N2") + "%</i> (Critical %)";
                break;
            case "MagicCrit":
                ttString += (ps._baseStatStruct._magicCriticalRate * 100f).ToString("N2") + "%</i> (Magic Critical %)";
                break;
            case "Evasion":
                ttString += (ps._baseStatStruct._evasion * 100f).ToString("N2") + "%</i> (Evasion %)";
                break;
        }

        // Anchor position and text are applied before the tooltip is enabled, so it appears with
        // its final content and placement.
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector2(-135f, 0f));
        ToolTipManager._current.Apply_GenericToolTip(ttString);
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }

    /// <summary>
    /// Drops every pending allocation: each entry stops holding points and its points put in go
    /// back to 0, the projection is replaced, and projection mode is turned off. Entries'
    /// _heldAttributeValue is left as it is, and _phantomAtbPoints is only resynced by the next
    /// Apply_StatsCellData that gets past its early return.
    /// </summary>
    public void Reset_AttributeProjection()
    {
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            // Same unchecked cast as in every other loop over the entries.
            AttributeListDataEntry ale = (AttributeListDataEntry)_listDataEntries[i];
            ale._isApplyingAttributePoints = false;
            ale._pointsPutIn = 0;
        }

        // A new StatStruct discards the preview built by Project_PhantomAttributeStats.
        _projectionStatStruct = new StatStruct();

        // With the flag false and no entry holding points, the next refresh shows the real
        // attribute points again.
        _globalApplyingAttributePoints = false;
    }

    /// <summary>
    /// The base cell's update hook only triggers a full refresh of this cell.
    /// </summary>
    public override void Handle_CellUpdate() => Apply_StatsCellData();

    /// <summary>
    /// Rebuilds every label from the player's current state. Each stat counter is colored by
    /// comparing _statStruct with _baseStatStruct: above base gives #5fd7ff, below base or with a
    /// negative bonus gives red, and equal gives white. In projection mode, lime previews from
    /// _projectionStatStruct are appended. The method then works out projection mode and the points
    /// counter from the entries.
    /// </summary>
    public void Apply_StatsCellData() //note: this is loaded in the entire Tab Menu UI anyway so just call this as often as you need it.
    {
        // Returns unless the tab menu is open or the player is buffering status. As a result,
        // everything below that checks for a closed menu runs only while buffering.
        if (!TabMenu._current._isOpen && !_mainPlayer._bufferingStatus) return;

        StatStruct _statStruct = _mainPlayer._pStats._statStruct;

        // ?? only catches null; an empty nickname simply leaves the label empty.
        _statsCell_nicknameTag.text = _mainPlayer._nickname ??  "";
        // The level is printed with no padding or prefix, e.g. "7".
        _statsCell_levelCounter.text = string.Format("{0}", _mainPlayer._pStats._currentLevel);

        // The race tag comes from the player's appearance data, and null again shows as an empty
        // label.
        _statsCell_raceTag.text = _mainPlayer._pVisual._playerAppearanceStruct._setRaceTag ?? "";

        // Below _maxMainLevel the label shows current exp over the _statStruct._experience value,
        // e.g. "340 / 500"; at or above the cap it shows "MAX".
        if (_mainPlayer._pStats._currentLevel < GameManager._current._statLogics._maxMainLevel)
        {
            _statsCell_experience.text = string.Format("{0} / {1}", _mainPlayer._pStats._currentExp, _mainPlayer._pStats._statStruct._experience);
        }
        else _statsCell_experience.text = "MAX";

        // With a class set, its name is shown; without one, the configured empty class name is
        // shown, and null names become empty text.
        if (_mainPlayer._pStats._class)  _statsCell_baseClassTag.text = _mainPlayer._pStats._class._className ?? "";
        else  _statsCell_baseClassTag.text = GameManager._current._statLogics._emptyClassName ?? "";

        // Unity rich-text color values: one hex code and two named colors, shared by every counter
        // below.
        string increasedStatColor = "#5fd7ff";
        string decreasedStatColor = "red";
        string baseStatColor = "white";

        //stats to be shown depending if attribute points are being set.
        if (_globalApplyingAttributePoints == true)
        {
            #region base stats (before attribute addition)
            //base Max Health
            if (_mainPlayer._pStats._statStruct._maxHealth > _mainPlayer._pStats._baseStatStruct._maxHealth) _statsCell_maxHealthCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxHealth < _mainPlayer._pStats._baseStatStruct._maxHealth || _mainPlayer._pStats._bonusStatStruct._maxHealth < 0) _statsCell_maxHealthCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxHealth == _mainPlayer._pStats._baseStatStruct._maxHealth) _statsCell_maxHealthCounter.text = "<color=" + baseStatColor + ">";
            // Worked case for the color tests: max health 120 against base 100 opens the #5fd7ff
            // tag. At 100 against 100 with a bonus of -5, the red test comes before the equal
            // test, so the counter is red. Health, mana and stamina show current over max, e.g.
            // "85 / 120".
            _statsCell_maxHealthCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentHealth, _statStruct._maxHealth);
            // Both branches of the projection test above write the same base text; projection mode
            // only changes the lime suffixes added further down.
            _statsCell_maxHealthCounter.text += "</color>"; //<-- close color braces

            //base Max Mana
            if (_mainPlayer._pStats._statStruct._maxMana > _mainPlayer._pStats._baseStatStruct._maxMana) _statsCell_maxManaCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxMana < _mainPlayer._pStats._baseStatStruct._maxMana || _mainPlayer._pStats._bonusStatStruct._maxMana < 0) _statsCell_maxManaCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxMana == _mainPlayer._pStats._baseStatStruct._maxMana) _statsCell_maxManaCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_maxManaCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentMana, _statStruct._maxMana); //note currentMana needs to be updated here in case of [mana+ equip unequipped] mana drop.
            _statsCell_maxManaCounter.text += "</color>"; //<-- close color braces

            //base Max Stamina
            if (_mainPlayer._pStats._statStruct._maxStamina > _mainPlayer._pStats._baseStatStruct._maxStamina) _statsCell_maxStaminaCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxStamina < _mainPlayer._pStats._baseStatStruct._maxStamina || _mainPlayer._pStats._bonusStatStruct._maxStamina < 0) _statsCell_maxStaminaCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxStamina == _mainPlayer._pStats._baseStatStruct._maxStamina) _statsCell_maxStaminaCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_maxStaminaCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentStamina, _statStruct._maxStamina);
            _statsCell_maxStaminaCounter.text += "</color>"; //<-- close color braces

            //base Attack Power
            if (_mainPlayer._pStats._statStruct._attackPower > _mainPlayer._pStats._baseStatStruct._attackPower) _statsCell_attackCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._attackPower < _mainPlayer._pStats._baseStatStruct._attackPower || _mainPlayer._pStats._bonusStatStruct._attackPower < 0) _statsCell_attackCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._attackPower == _mainPlayer._pStats._baseStatStruct._attackPower) _statsCell_attackCounter.text = "<color=" + baseStatColor + ">";
            // Attack and the other power and defense stats show only their current value, with no
            // current-over-max form.
            _statsCell_attackCounter.text += string.Format("{0}", _statStruct._attackPower);
            _statsCell_attackCounter.text += "</color>"; //<-- close color braces

            //base Range Power
            if (_mainPlayer._pStats._statStruct._rangePower > _mainPlayer._pStats._baseStatStruct._rangePower) _statsCell_rangePowerCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._rangePower < _mainPlayer._pStats._baseStatStruct._rangePower || _mainPlayer._pStats._bonusStatStruct._rangePower < 0) _statsCell_rangePowerCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._rangePower == _mainPlayer._pStats._baseStatStruct._rangePower) _statsCell_rangePowerCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_rangePowerCounter.text += string.Format("{0}", _statStruct._rangePower);
            _statsCell_rangePowerCounter.text += "</color>"; //<-- close color braces

            //base Magic Power
            if (_mainPlayer._pStats._statStruct._magicPower > _mainPlayer._pStats._baseStatStruct._magicPower) _statsCell_magicPowerCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicPower < _mainPlayer._pStats._baseStatStruct._magicPower || _mainPlayer._pStats._bonusStatStruct._magicPower < 0) _statsCell_magicPowerCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicPower == _mainPlayer._pStats._baseStatStruct._magicPower) _statsCell_magicPowerCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicPowerCounter.text += string.Format("{0}", _statStruct._magicPower);
            _statsCell_magicPowerCounter.text += "</color>"; //<-- close color braces

            //base Defense
            if (_mainPlayer._pStats._statStruct._defense > _mainPlayer._pStats._baseStatStruct._defense) _statsCell_defenseCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._defense < _mainPlayer._pStats._baseStatStruct._defense || _mainPlayer._pStats._bonusStatStruct._defense < 0) _statsCell_defenseCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._defense == _mainPlayer._pStats._baseStatStruct._defense) _statsCell_defenseCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_defenseCounter.text += string.Format("{0}", _statStruct._defense);
            _statsCell_defenseCounter.text += "</color>"; //<-- close color braces

            //base Magic Defense
            if (_mainPlayer._pStats._statStruct._magicDefense > _mainPlayer._pStats._baseStatStruct._magicDefense) _statsCell_magicDefenseCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicDefense < _mainPlayer._pStats._baseStatStruct._magicDefense || _mainPlayer._pStats._bonusStatStruct._magicDefense < 0) _statsCell_magicDefenseCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicDefense == _mainPlayer._pStats._baseStatStruct._magicDefense) _statsCell_magicDefenseCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicDefenseCounter.text += string.Format("{0}", _statStruct._magicDefense);
            _statsCell_magicDefenseCounter.text += "</color>"; //<-- close color braces

            //Movement Speed NOT PART OF _STAT_STRUCT
            float total = (_mainPlayer._pMove._movSpeed / GameManager._current._statLogics._baseMoveSpeed) * 100;
            // Movement speed is kept outside StatStruct, so its color compares the ratio of
            // _movSpeed to _baseMoveSpeed, times 100, against a fixed 100 rather than a base
            // struct value.
            if (total > 100f) _statsCell_movementSpeedCounter.text = "<color=" + increasedStatColor + ">";
            else if (total < 100f) _statsCell_movementSpeedCounter.text = "<color=" + decreasedStatColor + ">";
            else if (total == 100f) _statsCell_movementSpeedCounter.text = "<color=" + baseStatColor + ">";
            // "F1" prints one decimal place, so the speed reads like "100.0%", unlike the two
            // decimals used for rates.
            _statsCell_movementSpeedCounter.text += total.ToString("F1") + "%";
            _statsCell_movementSpeedCounter.text += "</color>"; //<-- close color braces

            //base Evasion
            if (_mainPlayer._pStats._statStruct._evasion > _mainPlayer._pStats._baseStatStruct._evasion) _statsCell_evasionCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._evasion < _mainPlayer._pStats._baseStatStruct._evasion || _mainPlayer._pStats._bonusStatStruct._evasion < 0) _statsCell_evasionCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._evasion == _mainPlayer._pStats._baseStatStruct._evasion) _statsCell_evasionCounter.text = "<color=" + baseStatColor + ">";
            // Evasion is a fraction shown as a percent: 0.05 becomes "5.00%".
            _statsCell_evasionCounter.text += (_statStruct._evasion * 100f).ToString("N2") + "%";
            _statsCell_evasionCounter.text += "</color>"; //<-- close color braces

            //base Crit Rating
            if (_mainPlayer._pStats._statStruct._criticalRate > _mainPlayer._pStats._baseStatStruct._criticalRate) _statsCell_critCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._criticalRate < _mainPlayer._pStats._baseStatStruct._criticalRate || _mainPlayer._pStats._bonusStatStruct._criticalRate < 0) _statsCell_critCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._criticalRate == _mainPlayer._pStats._baseStatStruct._criticalRate) _statsCell_critCounter.text = "<color=" + baseStatColor + ">";
            // Crit rate uses the same fraction-to-percent formatting as evasion.
            _statsCell_critCounter.text += (_statStruct._criticalRate * 100f).ToString("N2") + "%";
            _statsCell_critCounter.text += "</color>"; //<-- close color braces

            //base Magic Crit Rating
            if (_mainPlayer._pStats._statStruct._magicCriticalRate > _mainPlayer._pStats._baseStatStruct._magicCriticalRate) _statsCell_magicCritCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicCriticalRate < _mainPlayer._pStats._baseStatStruct._magicCriticalRate || _mainPlayer._pStats._bonusStatStruct._magicCriticalRate < 0) _statsCell_magicCritCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicCriticalRate == _mainPlayer._pStats._baseStatStruct._magicCriticalRate) _statsCell_magicCritCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicCritCounter.text += (_statStruct._magicCriticalRate * 100f).ToString("N2") + "%";
            _statsCell_magicCritCounter.text += "</color>"; //<-- close color braces
            #endregion
        }
        else
        {
            #region base stats
            //base Max Health
            if (_mainPlayer._pStats._statStruct._maxHealth > _mainPlayer._pStats._baseStatStruct._maxHealth) _statsCell_maxHealthCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxHealth < _mainPlayer._pStats._baseStatStruct._maxHealth || _mainPlayer._pStats._bonusStatStruct._maxHealth < 0) _statsCell_maxHealthCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxHealth == _mainPlayer._pStats._baseStatStruct._maxHealth) _statsCell_maxHealthCounter.text = "<color=" + baseStatColor + ">";
            // Same color-tag, value and closing-tag pattern as the branch above, for the case
            // where no points are being previewed.
            _statsCell_maxHealthCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentHealth, _statStruct._maxHealth);
            _statsCell_maxHealthCounter.text += "</color>"; //<-- close color braces

            //base Max Mana
            if (_mainPlayer._pStats._statStruct._maxMana > _mainPlayer._pStats._baseStatStruct._maxMana) _statsCell_maxManaCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxMana < _mainPlayer._pStats._baseStatStruct._maxMana || _mainPlayer._pStats._bonusStatStruct._maxMana < 0) _statsCell_maxManaCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxMana == _mainPlayer._pStats._baseStatStruct._maxMana) _statsCell_maxManaCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_maxManaCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentMana, _statStruct._maxMana); //note currentMana needs to be updated here in case of [mana+ equip unequipped] mana drop.
            _statsCell_maxManaCounter.text += "</color>"; //<-- close color braces

            //base Max Stamina
            if (_mainPlayer._pStats._statStruct._maxStamina > _mainPlayer._pStats._baseStatStruct._maxStamina) _statsCell_maxStaminaCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxStamina < _mainPlayer._pStats._baseStatStruct._maxStamina || _mainPlayer._pStats._bonusStatStruct._maxStamina < 0) _statsCell_maxStaminaCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._maxStamina == _mainPlayer._pStats._baseStatStruct._maxStamina) _statsCell_maxStaminaCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_maxStaminaCounter.text += string.Format("{0} / {1}", _mainPlayer._statusEntity._currentStamina, _statStruct._maxStamina);
            _statsCell_maxStaminaCounter.text += "</color>"; //<-- close color braces

            //base Attack Power
            if (_mainPlayer._pStats._statStruct._attackPower > _mainPlayer._pStats._baseStatStruct._attackPower) _statsCell_attackCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._attackPower < _mainPlayer._pStats._baseStatStruct._attackPower || _mainPlayer._pStats._bonusStatStruct._attackPower < 0) _statsCell_attackCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._attackPower == _mainPlayer._pStats._baseStatStruct._attackPower) _statsCell_attackCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_attackCounter.text += string.Format("{0}", _statStruct._attackPower);
            _statsCell_attackCounter.text += "</color>"; //<-- close color braces

            //base Range Power
            if (_mainPlayer._pStats._statStruct._rangePower > _mainPlayer._pStats._baseStatStruct._rangePower) _statsCell_rangePowerCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._rangePower < _mainPlayer._pStats._baseStatStruct._rangePower || _mainPlayer._pStats._bonusStatStruct._rangePower < 0) _statsCell_rangePowerCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._rangePower == _mainPlayer._pStats._baseStatStruct._rangePower) _statsCell_rangePowerCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_rangePowerCounter.text += string.Format("{0}", _statStruct._rangePower);
            _statsCell_rangePowerCounter.text += "</color>"; //<-- close color braces

            //base Magic Power
            if (_mainPlayer._pStats._statStruct._magicPower > _mainPlayer._pStats._baseStatStruct._magicPower) _statsCell_magicPowerCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicPower < _mainPlayer._pStats._baseStatStruct._magicPower || _mainPlayer._pStats._bonusStatStruct._magicPower < 0) _statsCell_magicPowerCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicPower == _mainPlayer._pStats._baseStatStruct._magicPower) _statsCell_magicPowerCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicPowerCounter.text += string.Format("{0}", _statStruct._magicPower);
            _statsCell_magicPowerCounter.text += "</color>"; //<-- close color braces

            //base Defense
            if (_mainPlayer._pStats._statStruct._defense > _mainPlayer._pStats._baseStatStruct._defense) _statsCell_defenseCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._defense < _mainPlayer._pStats._baseStatStruct._defense || _mainPlayer._pStats._bonusStatStruct._defense < 0) _statsCell_defenseCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._defense == _mainPlayer._pStats._baseStatStruct._defense) _statsCell_defenseCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_defenseCounter.text += string.Format("{0}", _statStruct._defense);
            _statsCell_defenseCounter.text += "</color>"; //<-- close color braces

            //base Magic Defense
            if (_mainPlayer._pStats._statStruct._magicDefense > _mainPlayer._pStats._baseStatStruct._magicDefense) _statsCell_magicDefenseCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicDefense < _mainPlayer._pStats._baseStatStruct._magicDefense || _mainPlayer._pStats._bonusStatStruct._magicDefense < 0) _statsCell_magicDefenseCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicDefense == _mainPlayer._pStats._baseStatStruct._magicDefense) _statsCell_magicDefenseCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicDefenseCounter.text += string.Format("{0}", _statStruct._magicDefense);
            _statsCell_magicDefenseCounter.text += "</color>"; //<-- close color braces

            //Movement Speed NOT PART OF _STAT_STRUCT
            float total = (_mainPlayer._pMove._movSpeed / GameManager._current._statLogics._baseMoveSpeed) * 100;
            // Same speed ratio and coloring as in the projection branch.
            if (total > 100f) _statsCell_movementSpeedCounter.text = "<color=" + increasedStatColor + ">";
            else if (total < 100f) _statsCell_movementSpeedCounter.text = "<color=" + decreasedStatColor + ">";
            else if (total == 100f) _statsCell_movementSpeedCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_movementSpeedCounter.text += total.ToString("F1") + "%";
            _statsCell_movementSpeedCounter.text += "</color>"; //<-- close color braces

            //base Evasion
            if (_mainPlayer._pStats._statStruct._evasion > _mainPlayer._pStats._baseStatStruct._evasion) _statsCell_evasionCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._evasion < _mainPlayer._pStats._baseStatStruct._evasion || _mainPlayer._pStats._bonusStatStruct._evasion < 0) _statsCell_evasionCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._evasion == _mainPlayer._pStats._baseStatStruct._evasion) _statsCell_evasionCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_evasionCounter.text += (_statStruct._evasion*100f).ToString("N2") + "%";
            _statsCell_evasionCounter.text += "</color>"; //<-- close color braces

            //base Crit Rating
            if (_mainPlayer._pStats._statStruct._criticalRate > _mainPlayer._pStats._baseStatStruct._criticalRate) _statsCell_critCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._criticalRate < _mainPlayer._pStats._baseStatStruct._criticalRate || _mainPlayer._pStats._bonusStatStruct._criticalRate < 0) _statsCell_critCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._criticalRate == _mainPlayer._pStats._baseStatStruct._criticalRate) _statsCell_critCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_critCounter.text += (_statStruct._criticalRate * 100f).ToString("N2") + "%";
            _statsCell_critCounter.text += "</color>"; //<-- close color braces

            //base Magic Crit Rating
            if (_mainPlayer._pStats._statStruct._magicCriticalRate > _mainPlayer._pStats._baseStatStruct._magicCriticalRate) _statsCell_magicCritCounter.text = "<color=" + increasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicCriticalRate < _mainPlayer._pStats._baseStatStruct._magicCriticalRate || _mainPlayer._pStats._bonusStatStruct._magicCriticalRate < 0) _statsCell_magicCritCounter.text = "<color=" + decreasedStatColor + ">";
            else if (_mainPlayer._pStats._statStruct._magicCriticalRate == _mainPlayer._pStats._baseStatStruct._magicCriticalRate) _statsCell_magicCritCounter.text = "<color=" + baseStatColor + ">";
            _statsCell_magicCritCounter.text += (_statStruct._magicCriticalRate * 100f).ToString("N2") + "%";
            _statsCell_magicCritCounter.text += "</color>"; //<-- close color braces
            #endregion
        }

        #region attribute point-related stats
        // Suffixes are added after each counter's closing tag, so their lime color does not mix
        // with the stat's own color. A suffix appears only when the projected value is higher than
        // the current one, so stats the preview would not raise show nothing extra.
        if (_globalApplyingAttributePoints == true)
        {
            //apply attribute add stats
            if (_projectionStatStruct._maxHealth > _statStruct._maxHealth)
            {
                // Flat stats show the difference: a projected max health of 130 against a current
                // 120 appends " +(10)".
                _statsCell_maxHealthCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._maxHealth - _statStruct._maxHealth);
            }

            if (_projectionStatStruct._maxMana > _statStruct._maxMana)
            {
                _statsCell_maxManaCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._maxMana - _statStruct._maxMana);
            }

            if (_projectionStatStruct._maxStamina > _statStruct._maxStamina)
            {
                _statsCell_maxStaminaCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._maxStamina - _statStruct._maxStamina);
            }

            if (_projectionStatStruct._attackPower > _statStruct._attackPower)
            {
                _statsCell_attackCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._attackPower - _statStruct._attackPower);
            }

            if (_projectionStatStruct._rangePower > _statStruct._rangePower)
            {
                _statsCell_rangePowerCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._rangePower - _statStruct._rangePower);
            }

            // Rates show the projected total rather than the difference: a projected 0.08 appends
            // " (8.00%)" beside the current value.
            if (_projectionStatStruct._criticalRate > _statStruct._criticalRate)
            {
                _statsCell_critCounter.text += " <color=lime>(" + (_projectionStatStruct._criticalRate * 100f).ToString("N2") + "%)"
                        + "</color>";
            }

            if (_projectionStatStruct._magicPower > _statStruct._magicPower)
            {
                _statsCell_magicPowerCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._magicPower - _statStruct._magicPower);
            }

            if (_projectionStatStruct._magicCriticalRate > _statStruct._magicCriticalRate)
            {
                _statsCell_magicCritCounter.text += " <color=lime>(" + (_projectionStatStruct._magicCriticalRate * 100f).ToString("N2") + "%)"
                        + "</color>";
            }

            if (_projectionStatStruct._defense > _statStruct._defense)
            {
                _statsCell_defenseCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._defense - _statStruct._defense);
            }

            if (_projectionStatStruct._magicDefense > _statStruct._magicDefense)
            {
                _statsCell_magicDefenseCounter.text += string.Format(" <color=lime>+({0})"
                        + "</color>", _projectionStatStruct._magicDefense - _statStruct._magicDefense);
            }

            if (_projectionStatStruct._evasion > _statStruct._evasion)
            {
                _statsCell_evasionCounter.text += " <color=lime>(" + (_projectionStatStruct._evasion * 100f).ToString("N2") + "%)"
                        + "</color>";
            }
        }
        #endregion

        #region attribute point counter and apply button settings
        // Clamps a negative preview count to zero before it can be displayed.
        if (_phantomAtbPoints <= 0) _phantomAtbPoints = 0;

        //reset if menu is switched.
        if (!TabMenu._current._isOpen && _globalApplyingAttributePoints == true)
        {
            // Because of the early return, this runs only when the menu is closed while the player
            // is buffering, and then pending allocations are dropped.
            Reset_AttributeProjection();
        }

        // The button copies the flag as it stands here, before the checks below may change it, so
        // a change made below reaches the button at the next refresh.
        _statsCell_applyAttributePointsButton.interactable = _globalApplyingAttributePoints;

        //Check if phantomAtb has taken shape (i.e. you need to reset projection because no points are left.)
        if (_phantomAtbPoints == _mainPlayer._pStats._currentAttributePoints)
        {
            // When the preview count equals the player's real points, no points are pending, so
            // projection mode is turned off; the loop below turns it back on if any entry still
            // holds points.
            _globalApplyingAttributePoints = false;
        }

        // Projection mode comes on as soon as one entry is holding points. Nothing in the loop can
        // clear the flag again, so stopping at the first such entry gives the same result.
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry ale = (AttributeListDataEntry)_listDataEntries[i];

            if (ale._isApplyingAttributePoints == true && _globalApplyingAttributePoints == false)
            {
                _globalApplyingAttributePoints = true;
                break; //because the condition will never update within this loop anyway so we can save resources.
            }
        }

        if (_globalApplyingAttributePoints == true)
        {
            // While projecting, the counter shows what would be left after the held points, not
            // the real total.
            _statsCell_attributePointCounter.text = string.Format("{0}", _phantomAtbPoints);
        }
        else
        {
            _statsCell_attributePointCounter.text = string.Format("{0}", _mainPlayer._pStats._currentAttributePoints);
            // Outside projection mode the preview count is resynced to the real points, so the
            // next allocation starts from them.
            _phantomAtbPoints = _mainPlayer._pStats._currentAttributePoints;
        }
        #endregion
    }

    /// <summary>
    /// Rebuilds _projectionStatStruct: each ScriptableStatAttribute projects its effect for the
    /// matching entry's held value into the struct, then the player stats add equipment and bonus
    /// stats to the same struct. Entry i is paired with attribute i, so _listDataEntries needs at
    /// least as many entries as _statAttributes, in the same order, or the list index throws.
    /// </summary>
    public void Project_PhantomAttributeStats()
    {
        //note: this is done client-side in order to 'locally simulate' the attribute calculations as the player distrubutes attribute points.

        PlayerStats ps = Player._mainPlayer.GetComponent<PlayerStats>();
        // Only the local player's copy builds a preview; other copies return and leave the
        // projection unchanged.
        if (!ps.isLocalPlayer) return;

        // Starting from a new struct on each call means points taken back since the last
        // projection no longer count.
        _projectionStatStruct = new StatStruct();

        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++) //cycle through the attribute list.
        {
            AttributeListDataEntry ale = (AttributeListDataEntry)_listDataEntries[i];
            ScriptableStatAttribute ssa = GameManager._current._statLogics._statAttributes[i];
            // The held value, not the points put in, is what each attribute projects from.
            ssa.Project_AttributeCalculation(ps, ale._heldAttributeValue, _projectionStatStruct);
        }

        // Equipment and then bonus stats are applied to the same struct the attributes filled,
        // giving the values Apply_StatsCellData compares with _statStruct.
        ps.Apply_EquipmentStats(_projectionStatStruct);
        ps.Apply_BonusStats(_projectionStatStruct);
    }

    /// <summary>
    /// Collects every entry's held value and points put in, in list order, and passes them in one
    /// Cmd_ApplyAttributePoints call before leaving projection mode. Entries whose held value
    /// exceeds the player's stored value for that attribute play their apply animation first.
    /// </summary>
    public void Apply_AttributePoints()
    {
        // Without a main player there are no stats to apply to, so nothing is sent and projection
        // mode stays as it is.
        if (!Player._mainPlayer) return;

        PlayerStats _playerStats = Player._mainPlayer.GetComponent<PlayerStats>();

        // Both arrays are indexed like _listDataEntries, so position i in each describes the same
        // entry.
        int[] _heldData = new int[_listDataEntries.Count];
        int[] _pointsPutIn = new int[_listDataEntries.Count];

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry ale = (AttributeListDataEntry)_listDataEntries[i];
            _heldData[i] = ale._heldAttributeValue;
            _pointsPutIn[i] = ale._pointsPutIn;

            // _dataID indexes _playerAttributes, so it must be a valid index there. For example,
            // held 12 against a stored 10 triggers the animation, while held 10 does not.
            if (ale._heldAttributeValue > _playerStats._playerAttributes[ale._dataID]._attributeValue) //is actually updated.
            {
                ale._attributeAnimator.SetTrigger("_applyAttribute");
            }

            //disable holding status after editing the number.
            ale._isApplyingAttributePoints = false;
        }

        // Every entry is sent, including ones left unchanged.
        _playerStats.Cmd_ApplyAttributePoints(_heldData, _pointsPutIn);

        // Only the flag is cleared here; each entry's _pointsPutIn and the projection remain until
        // Reset_AttributeProjection or the next projection.
        _globalApplyingAttributePoints = false;
    }

    /// <summary>
    /// Spawns one attribute entry in the scroll view and appends it to _listDataEntries. The order
    /// of these calls becomes the index that Project_PhantomAttributeStats pairs with
    /// _statAttributes. Only _dataID is set here, from the struct's attribute ID.
    /// </summary>
    public void Create_StatListData(AttributeStruct _attributeStruct)
    {
        // Cloned from the cell's prefab, which must carry an AttributeListDataEntry, because
        // GetComponent below is used without a null check.
        GameObject _tempDataObj = Instantiate(_listDataObject_prefab);

        //set parent and localScale so it can be properly formatted into the layout group.
        _tempDataObj.transform.SetParent(_cell_ScrollViewContent);
        _tempDataObj.transform.localScale = Vector3.one; //so it doesn't spawn at a weird size.
        _tempDataObj.transform.position = Vector3.zero; //so it is properly inside the slot container.

        AttributeListDataEntry ale = _tempDataObj.GetComponent<AttributeListDataEntry>();
        ale._dataID = _attributeStruct._attributeID;
        // Appending keeps the list in creation order.
        _listDataEntries.Add(ale);
    }

    /// <summary>
    /// Hides the tooltip shown by ToolTip_DisplayBaseStat.
    /// </summary>
    public void Disable_Tooltip() => ToolTipManager._current._genericToolTip.Disable_ToolTip();
}
