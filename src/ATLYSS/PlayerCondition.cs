/// <summary>
/// Player lifecycle state; ChatBehaviour allows emotes only while it is ACTIVE.
/// </summary>
public enum PlayerCondition
{
    NULL,
    CONNECTING,
    ACTIVE,
    DEAD
}
