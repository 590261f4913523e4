// The start's engine part: the event links the scene and prefab files hold between the game's widgets and its methods.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    /// <summary>The host console's input field: ending its edit (Return) sends the typed line, as the inspector links it.</summary>
    static void Link_HostConsole(HostConsole _console)
    {
        InputField _input = (InputField)typeof(HostConsole).GetField("_consoleInputField", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_console);
        _input.onEndEdit.AddListener(_console.Send_ServerMessage);
    }

    /// <summary>The chat box's channel selector, one option per ChatChannel in its order.</summary>
    static void Build_ChatChannelSelector(GameObject _player)
    {
        Dropdown _channels = Get<Dropdown>(Obj("_chatChannelDropdown", _player, typeof(RectTransform), typeof(Dropdown)));
        _channels.AddOptions(new List<string> { "Global", "Zone", "Party" });
        Set(_player.GetComponent<ChatBehaviour>(), "_chatChannelDropdown", _channels);
    }
}
