/// <summary>
/// How a session starts: single player, hosting, or joining a multiplayer game.
/// </summary>
public enum NetworkInitCondition
{
    Singleplayer,
    Host_Multiplayer,
    Join_Multiplayer
}
