/// <summary>
/// Kind of map zone: Safe (zero), Field, Dungeon or Arena.
/// </summary>
public enum ZoneType
{
    Safe,
    Field,
    Dungeon,
    Arena
}
