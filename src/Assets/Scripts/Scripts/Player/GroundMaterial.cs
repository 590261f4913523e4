/// <summary>
/// Kinds of ground surface a player can stand on: basic or water.
/// </summary>
public enum GroundMaterial
{
    Basic,
    Water
}
