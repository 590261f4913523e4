/// <summary>
/// Whether a quest can be done once or repeated.
/// </summary>
public enum QuestType
{
    SINGLE,
    REPEATABLE
}
