/// <summary>
/// Cast cancel setting for a condition: NONE or OFFENSIVE.
/// </summary>
public enum CancelConditionOnCastType
{
    NONE,
    OFFENSIVE
}
