/// <summary>
/// Stick axes; GamepadInput puts the member name into the axis name, e.g. Joy1_LeftX.
/// </summary>
public enum GamepadAxis
{
    LeftX = 0,
    LeftY = 1,
    RightX = 2,
    RightY = 3,
}
