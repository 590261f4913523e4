/// <summary>
/// Order in which creeps are taken for spawning: random, forward or reversed.
/// </summary>
public enum CreepSpawnOrder
{
    RANDOM,
    IN_ORDER,
    REVERSE_ORDER
}
