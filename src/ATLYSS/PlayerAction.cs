/// <summary>
/// What a player is doing: idle, attacking, blocking or casting.
/// </summary>
public enum PlayerAction
{
    IDLE,
    ATTACKING,
    BLOCKING,
    CASTING
}
