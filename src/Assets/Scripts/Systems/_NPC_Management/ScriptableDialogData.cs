/*
 * An NPC's dialog asset: dialog branches, shop and quest data and voice settings, with editor
 * tools that export the dialog text to a text file and read it back. OnValidate gives every dialog
 * in _dialogBranches a key; Generate_DialogFile writes each key with its text, and Load_DialogFile
 * matches keys in the file back to dialogs through Locate_DialogKey. Keys follow dialog order, so
 * reordering dialogs after exporting changes which dialog a stored key reaches.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

[CreateAssetMenu(fileName = "dialogData_", menuName = "ScriptableObjects/Game Logic/Dialog Data", order = 0)]
public class ScriptableDialogData : ScriptableObject
{
    public string _nameTag = string.Empty;

    [Space]
    public DialogBranch[] _introductionBranches;

    public DialogBranch[] _dialogBranches;

    [Header("Shopkeep Parameters")]

    public ScriptableShopkeep _scriptableShopkeep;
    public string[] _shopkeepResponses;
    public string[] _shopkeepRejections;

    [Header("Quest Giver Parameters")]

    public ScriptableQuest[] _scriptableQuests;
    public string[] _questAcceptResponses;
    public string[] _questCompleteResponses;

    [Header("NPC Audio")]
    public AudioClip[] _voxSounds;
    public float _voxSpeed = 0.185f;

    // Editor Functions //
    private void OnValidate()
    {
        // The counter runs across all branches, so keys are unique within the asset: with _nameTag
        // "Bob" and branches of 2 and 1 dialogs, keys are Bob0, Bob1, Bob2.
        int i = 0;

        for (int b = 0; b < _dialogBranches.Length; b++)
        {
            _dialogBranches[b]._dialogIndexTag = string.Format("Dialog Branch Index #{0}", b);

            for(int d = 0; d < _dialogBranches[b].dialogs.Length; d++)
            {
                _dialogBranches[b].dialogs[d]._dialogKey = string.Format("{0}{1}", _nameTag, i);
                i++;
            }
        }
    }

    [ContextMenu("Generate Dialog File")]
    public void Generate_DialogFile()
    {
        string _dfpath = Application.dataPath + "/profileCollections/dialogCache/";

        if(!Directory.Exists(_dfpath))
        {
            Directory.CreateDirectory(_dfpath);
        }

        string _generatedString = string.Empty;

        for (int b = 0; b < _dialogBranches.Length; b++)
        {
            // An existing file is never overwritten, so the file must be deleted before
            // regenerating.
            if (!File.Exists(_dfpath + "dialogData_" + _nameTag + ".txt"))
            {
                foreach (Dialog dialog in _dialogBranches[b].dialogs)
                {
                    // Each entry is a "<KEY:" line, the dialog text, then a blank separator line.
                    _generatedString += "<KEY:" + dialog._dialogKey + "\n";
                    _generatedString += dialog._dialogInput + "\n\n";
                }
            }
        }

        if (!File.Exists(_dfpath + "dialogData_" + _nameTag + ".txt")) File.WriteAllText(_dfpath + "dialogData_" + _nameTag + ".txt", _generatedString);
    }

    [ContextMenu("Load Dialog File")]
    public void Load_DialogFile()
    {
        string _dfpath = Application.dataPath + "/profileCollections/dialogCache/";

        if (!Directory.Exists(_dfpath))
        {
            return;
        }

        List<string> _dFileList = new List<string>(File.ReadAllLines(_dfpath + "dialogData_" + _nameTag + ".txt"));

        for(int a = 0; a < _dFileList.Count; a++)
        {
            // Splitting "<KEY:Bob1" on '<' and ':' yields "", "KEY", "Bob1", so index 2 holds the
            // key.
            string[] _readData = _dFileList[a].Split(new char[2] { '<', ':' });
            foreach(string _entry in _readData)
            {
                if(_entry == "KEY")
                {
                    Dialog _sD = Locate_DialogKey(_readData[2]);
                    int _end = a + 1;
                    while (_end < _dFileList.Count && !_dFileList[_end].StartsWith("<KEY:")) _end++;
                    // Drops the blank separator line, but only when the body has at least two
                    // lines.
                    if (_end - 1 > a + 1 && _dFileList[_end - 1] == string.Empty) _end--;
                    _sD._dialogInput = string.Join("\n", _dFileList.GetRange(a + 1, _end - a - 1));
                }
            }
        }
    }

    /// <summary>
    /// Searches branches in order and returns the first dialog with the key, or null if none has
    /// it.
    /// </summary>
    Dialog Locate_DialogKey(string _key)
    {
        for (int b = 0; b < _dialogBranches.Length; b++)
        {
            foreach (Dialog dialog in _dialogBranches[b].dialogs)
            {
                if(dialog._dialogKey == _key)
                {
                    return dialog;
                }
            }
        }
        return null;
    }
}
