/// <summary>
/// Game progress states in order: not in game, loading, in game.
/// </summary>
public enum GameCondition
{
    NOT_IN_GAME,
    LOADING_GAME,
    IN_GAME
}
