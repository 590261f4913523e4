/*
 * Serializable data classes for NPC dialog: a branch holds dialog lines, each line may offer
 * selections, and a line's UI prompt value can open a panel such as the quest window.
 */
using UnityEngine;

[System.Serializable]
public class DialogBranch
{
    [HideInInspector] public string _dialogIndexTag = string.Empty;
    public Dialog[] dialogs = new Dialog[1];
}

[System.Serializable]
public class Dialog
{
    [TextArea(3, 3)] public string _dialogInput;
    public string _dialogKey = string.Empty;
    public Sprite facepic;

    public string[] _altInputs = new string[0];

    public string _npcAnimationTag = string.Empty;

    [Space]
    public DialogSelection[] _dialogSelections;

    public DialogUIPrompt _dialogUI = DialogUIPrompt.NULL;
}

[System.Serializable]
public class DialogSelection
{
    public string _selectionCaption;
    /// <summary>
    /// A value of -1 stands for a selection that sets no dialog index.
    /// </summary>
    public int _setDialogIndex = -1;
}
