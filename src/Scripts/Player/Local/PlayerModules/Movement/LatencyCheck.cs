/// <summary>
/// Two-way switch: ignore latency or check it.
/// </summary>
public enum LatencyCheck
{
    IGNORE_LATENCY,
    CHECK_LATENCY
}
