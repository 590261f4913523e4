/// <summary>
/// Time of day: DAY or NIGHT, with NULL as the zero value.
/// </summary>
public enum WorldTime
{
    NULL,
    DAY,
    NIGHT
}
