using UnityEngine;

// Stick axes of a pad, read from the input axes named "Joy<n>_<axis>" (XboxOne) or "Joy<n>_PS4_<axis>" (PS4).
// With no pad attached the axes read 0.
public static class GamepadInput
{
    public static float GetAxis(GamepadAxis _axis, GamepadInfo _pad)
    {
        string _layout = _pad._gamepadType == GamepadType.PS4 ? "PS4_" : string.Empty;
        float _value = Input.GetAxis($"Joy{_pad._padIndex}_{_layout}{_axis}");

        // Unity's joystick Y axes point down; sticks pushed up read positive here.
        if (_axis == GamepadAxis.LeftY || _axis == GamepadAxis.RightY) _value = -_value;

        return Mathf.Abs(_value) < 0.15f ? 0f : _value;
    }
}
