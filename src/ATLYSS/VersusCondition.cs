/// <summary>
/// Combat mode with two values: PVE, the default zero, and PVP.
/// </summary>
public enum VersusCondition
{
    PVE,
    PVP
}
