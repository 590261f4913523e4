/*
 * Holds a control setup as plain public fields: a gamepad type, a float sensitivity, a
 * lock-direction toggle flag and one string per bound action. [Serializable] lets Unity store
 * these fields by name, so renaming one loses its saved value.
 */
using System;

[Serializable]
public class ControlInputProfile
{
    public GamepadType _gamepadType;
    public float altAxisSensitivity;

    public string _jumpInput;

    public string _forwardInput;

    public string _backwardInput;

    public string _leftInput;

    public string _rightInput;

    public string _dashInput;

    public string _lockDirection;

    public bool isLockDirectionToggled;

    public string _attackInput;

    public string _chargeAttackInput;

    public string _blockInput;

    public string _targetInput;

    public string _interactInput;

    public string _resetCameraInput;

    public string _flagPvpInput;

    public string gamepad_actionBarInitializeInput;

    /// <summary>
    /// The action bar entries are six separate fields with suffixes 0 through 5, not an array, so
    /// code has to pick each one by name.
    /// </summary>
    public string actionBarInput_0;

    public string actionBarInput_1;

    public string actionBarInput_2;

    public string actionBarInput_3;

    public string actionBarInput_4;

    public string actionBarInput_5;

    public string _recallInput;

    public string _quickSwapWeaponInput;

    public string _sheatheWeaponInput;

    public string _sitInput;

    /// <summary>
    /// Likewise, the consumable slots are five separate fields, 0 through 4.
    /// </summary>
    public string _consumableSlot_0;

    public string _consumableSlot_1;

    public string _consumableSlot_2;

    public string _consumableSlot_3;

    public string _consumableSlot_4;

    public string _tabMenuInput;

    public string _lexiconHotkeyInput;

    public string _itemMenuHotkeyInput;

    public string _skillMenuHotkeyInput;

    public string _statMenuHotkeyInput;

    public string _questMenuHotkeyInput;

    public string _whoMenuHotkeyInput;

    public string _hideUIInput;
}
