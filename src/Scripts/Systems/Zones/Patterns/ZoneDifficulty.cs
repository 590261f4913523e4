/// <summary>
/// Difficulty level of a zone: easy, normal or hard.
/// </summary>
public enum ZoneDifficulty
{
    EASY,
    NORMAL,
    HARD
}
