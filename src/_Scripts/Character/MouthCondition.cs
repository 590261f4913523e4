/// <summary>
/// Mouth poses a character's face can show.
/// </summary>
public enum MouthCondition
{
    Closed,
    Open,
    Hurt,
    Happy,
    Pissed
}
