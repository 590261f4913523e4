/*
 * Fills one row of the character-select list from a CharacterFile and keeps it in sync every frame
 * with the profile manager's current character. Update decides whether the row is highlighted and
 * clickable, then writes either the empty-slot text or the filled-slot text and emblems. Clicking
 * the row hands this entry's data ID to the profile manager.
 */
using Mirror;


using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectListDataEntry : ListDataEntry
{
    [Header("Character Select Data Entry")]
    public CharacterFile _characterFileData = null;

    public Button _characterFileSelectButton = null;

    [SerializeField]
    private Image _selectedImage = null;
    [SerializeField]
    private Image _raceEmblemIcon = null;
    [SerializeField]
    private Image _classEmblemIcon = null;

    [SerializeField]
    private Text _characterNicknameText = null;
    [SerializeField]
    private Text _characterInfoText = null;

    /// <summary>
    /// Passes the inherited _dataID as the file index, so the row's ID has to match that file's
    /// position in the profile list.
    /// </summary>
    public void Select_CharacterData()
        => ProfileDataManager._current.Set_FileIndex(_dataID);

    /// <summary>
    /// Runs every frame, so a change of character anywhere shows up on every row without any
    /// explicit refresh call.
    /// </summary>
    void Update()
    {
        // The highlight and the button state are opposites: the row that holds the current file is
        // highlighted and cannot be clicked again.
        _selectedImage.enabled = (_characterFileData == ProfileDataManager._current._characterFile);
        _raceEmblemIcon.gameObject.SetActive(!_characterFileData._isEmptySlot);
        _classEmblemIcon.gameObject.SetActive(!_characterFileData._isEmptySlot);
        _characterFileSelectButton.interactable = (_characterFileData != ProfileDataManager._current._characterFile);

        // Empty slots hide both emblems above, so only the text needs resetting here.
        if (_characterFileData._isEmptySlot)
        {
            Apply_EmptyCharacterText();
        }
        else
        {
            Apply_FilledCharacterText();
        }
    }

    void Apply_EmptyCharacterText()
    {
        _characterNicknameText.text = "Empty Slot";
        _characterInfoText.text = string.Empty;
    }

    void Apply_FilledCharacterText()
    {
        // A null nickname becomes an empty label.
        _characterNicknameText.text = _characterFileData._nickName ?? string.Empty;

        // For example, a level 4 character with no class shows "Lv-4", the race tag, and the logic
        // object's empty-class name.
        if (_characterFileData._statsProfile._classID == string.Empty)
        {
            // ~ No Class Has Been Assigned, Use Empty Class Naming From Logic Object
            _characterInfoText.text = string.Format("Lv-{0} {1} {2}", 
                _characterFileData._statsProfile._currentLevel, _characterFileData._appearanceProfile._setRaceTag, GameManager._current._statLogics._emptyClassName);
        }
        else
        {
            _characterInfoText.text = string.Format("Lv-{0} {1} {2}", 
                _characterFileData._statsProfile._currentLevel, _characterFileData._appearanceProfile._setRaceTag, _characterFileData._statsProfile._classID);
        }

        // The race tag is used both for the info text and to look up the race asset that supplies
        // the emblem.
        ScriptablePlayerRace _raceData = GameManager._current.LocateRace(_characterFileData._appearanceProfile._setRaceTag);
        _raceEmblemIcon.sprite = _raceData._raceEmblemIcon;

        // A class ID is only looked up when it is set; otherwise the shared empty-class emblem is
        // used.
        if (string.IsNullOrEmpty(_characterFileData._statsProfile._classID))
        {
            _classEmblemIcon.sprite = GameManager._current._statLogics._emptyClassEmblem;
        }
        else
        {
            ScriptablePlayerBaseClass _classData = GameManager._current.LocateClass(_characterFileData._statsProfile._classID);
            _classEmblemIcon.sprite = _classData._classIcon;
        }
    }
}
