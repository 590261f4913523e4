/// <summary>
/// Main menu screens; In_Game is pinned to 5, so values skip 4.
/// </summary>
public enum MainMenuCondition
{
    MainMenu,
    CharacterSelect,
    CharacterCreation,
    ServerMenu,
    In_Game = 5
}
