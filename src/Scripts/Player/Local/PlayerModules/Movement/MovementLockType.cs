/// <summary>
/// How strongly movement is locked: none, soft, soft with bounce, or hard.
/// </summary>
public enum MovementLockType
{
    NONE,
    SOFT_LOCK,
    SOFTLOCK_BOUNCE,
    HARD_LOCK
}
