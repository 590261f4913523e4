/*
 * Holds one action bar slot's UI references, default counter colours and inactive flag, which
 * ActionBarManager writes each frame. This component's own Update only swaps the icon: an empty
 * slot gets the manager's empty sprite and grey colour and hides all four counters, and a filled
 * slot gets its skill's sprite while the manager keeps control of its colours.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActionSlot : MonoBehaviour
{
    /// <summary>
    /// Written each frame by ActionBarManager from the player's loadout.
    /// </summary>
    [HideInInspector]public ScriptableSkill _scriptSkill = null;
    public Image _skillIcon = null;
    public Text _actionSlotHotkey = null;
    public Image _skillCoolDown = null;
    public GameObject _ammoCounterObject = null;
    public GameObject _manaCounterObject = null;
    public GameObject _healthCounterObject = null;
    public GameObject _staminaCounterObject = null;
    public Text _ammoCounter = null;
    public Text _manaCounter = null;
    public Text _healthCounter = null;
    public Text _staminaCounter = null;

    public Color _defaultAmmoColor;
    public Color _defaultManaColor;
    public Color _defaultHealthColor;
    public Color defaultStaminaColor;

    /// <summary>
    /// Set back to false and then to true each frame by ActionBarManager, and read there when a
    /// hotkey is pressed.
    /// </summary>
    public bool _isInactive = false;

    private void Update() => Assign_ScriptSkillData();

    private void Assign_ScriptSkillData()
    {
        if (!_scriptSkill)
        {
            // Needs ActionBarManager._current to be set before this runs.
            _skillIcon.sprite = ActionBarManager._current._emptySkillIcon;
            _skillIcon.color = ActionBarManager._current._inactiveIconColor;
            _manaCounterObject.SetActive(false);
            _healthCounterObject.SetActive(false);
            _ammoCounterObject.SetActive(false);
            _staminaCounterObject.SetActive(false);
            return;
        }

        _skillIcon.sprite = _scriptSkill._skillIcon;
    }
}
