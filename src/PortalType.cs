/// <summary>
/// Kind of portal; the hub's arena portal is built as NORMAL.
/// </summary>
public enum PortalType
{
    NORMAL,
    DUNGEON,
    ARENA
}
