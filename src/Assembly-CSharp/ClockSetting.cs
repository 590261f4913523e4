/// <summary>
/// Which half of a twelve-hour clock: AM or PM.
/// </summary>
public enum ClockSetting
{
    AM,
    PM
}
