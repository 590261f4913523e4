using System;

// The pad InputControlManager reads: its joystick number and its layout.
[Serializable]
public class GamepadInfo
{
    public int _padIndex = 1;
    public GamepadType _gamepadType = GamepadType.Keyboard;

    public GamepadInfo() { }

    public GamepadInfo(int _index, GamepadType _type)
    {
        _padIndex = _index;
        _gamepadType = _type;
    }
}
