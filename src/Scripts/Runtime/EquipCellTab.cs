/// <summary>
/// Equipment window tab: worn gear or vanity.
/// </summary>
public enum EquipCellTab
{
    GEAR,
    VANITY
}
