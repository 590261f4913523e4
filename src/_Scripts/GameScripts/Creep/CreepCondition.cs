/// <summary>
/// Life state of a creep: spawning, active or dead.
/// </summary>
public enum CreepCondition
{
    SPAWNING,
    ACTIVE,
    DEAD
}
