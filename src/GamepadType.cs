/// <summary>
/// Pad layout; PS4 adds a PS4_ part to GamepadInput's axis names, while the others do not.
/// </summary>
public enum GamepadType
{
    Keyboard = 0,
    XboxOne = 1,
    PS4 = 2,
}
