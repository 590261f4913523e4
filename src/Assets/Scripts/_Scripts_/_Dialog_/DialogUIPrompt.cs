/// <summary>
/// Prompts a dialog can lead to, with NULL as its first value.
/// </summary>
public enum DialogUIPrompt
{
    NULL,
    QUEST,
    SHOP,
    STORAGE,
    VANITY_MIRROR,
    DUNGEON_PORTAL
}
