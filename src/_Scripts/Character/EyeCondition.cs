/// <summary>
/// Eye poses and expressions a character's face can show.
/// </summary>
public enum EyeCondition
{
    Center,
    Up,
    Down,
    Left,
    Right,
    Hurt,
    Happy,
    Pissed,
    Closed
}
