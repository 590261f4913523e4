/*
 * Asset holding a list of emote entries. Each entry pairs a chat command with an animation tag and
 * a chat message, and all three default to empty strings.
 */
using System;
using UnityEngine;

[Serializable] public class EmoteCommand
{
    public string _emoteChatCommand = string.Empty;
    public string _emoteAnimationTag = string.Empty;
    public string _emoteChatMessage = string.Empty;
}

// ============================================================================================================
[CreateAssetMenu(fileName = "emoteList_", menuName = "ScriptableObjects/Game Logic/Emote List", order = 0)]
public class ScriptableEmoteList: ScriptableObject
{
    /// <summary>
    /// Starts empty, so the list holds only the entries added in the inspector.
    /// </summary>
    public EmoteCommand[] _emoteCommandList = new EmoteCommand[0];
}
