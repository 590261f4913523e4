/*
 * Drives the dungeon portal dialog panel each frame, showing it only while the current dialog
 * prompt is the dungeon portal and choosing the entry buttons from the main player's party role.
 * The easy, normal and hard buttons send a portal interaction command with their difficulty, while
 * the party button always sends normal. Presses need _setPortal to be set, and Update needs
 * _scenePortal to be set. After sending the command, a press plays the portal sound and ends the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonPortalManager : MonoBehaviour {
    [Space]
    [SerializeField]
    private Text _dungeonNameHeaderText = null;
    [SerializeField]
    private MenuElement _menuElement = null;
    [SerializeField]
    private GameObject _questPartyQueueHeader = null;
    [SerializeField]
    private Button _enterDungeonButton_easy = null;
    [SerializeField]
    private Button _enterDungeonButton_normal = null;
    [SerializeField]
    private Button _enterDungeonButton_hard = null;
    [SerializeField]
    private Button _enterPartyButton = null;

    /// <summary>
    /// Static handle assigned in Awake, so the last instance to wake is the one other code reaches.
    /// </summary>
    public static DungeonPortalManager _current;
    private PlayerInteract _pInteract;
    private PlayerQuesting _pQuest;
    public bool _isOpen = false;

	// Dungeon Preview Data.
	public Portal _setPortal = null;
	public ScenePortalData _scenePortal = null;
	void Awake()
    {
        _current = this;
        // Each lambda passes a fixed difficulty, so one handler serves all three buttons.
        _enterDungeonButton_easy.onClick.AddListener(() => { OnPress_EnterDungeon(ZoneDifficulty.EASY); });
        _enterDungeonButton_normal.onClick.AddListener(() => { OnPress_EnterDungeon(ZoneDifficulty.NORMAL); });
        _enterDungeonButton_hard.onClick.AddListener(() => { OnPress_EnterDungeon(ZoneDifficulty.HARD); });
        _enterPartyButton.onClick.AddListener(OnPress_EnterPartyDungeon);
    }

	//	Interaction with selecting the dungeon to travel to.
	private void OnPress_EnterDungeon(ZoneDifficulty _setDifficulty) {
        // Unity's bool conversion treats an unassigned or destroyed portal as false, so the press
        // is ignored.
        if(!_setPortal) {
            return;
        }
        _pInteract.Cmd_InteractWithPortal(Player._mainPlayer.netIdentity, _setPortal, _setDifficulty);
		Player._mainPlayer._pSound._aSrcGeneral.PlayOneShot(Player._mainPlayer._pSound._portalInteract, 0.85f);
		DialogManager._current.End_Dialog();
	}

    //	Interaction with selecting the party dungeon to travel to.
    private void OnPress_EnterPartyDungeon() {
        if(!_setPortal) {
            return;
        }
        // Only a player in a party can take the party route.
        if(!Player._mainPlayer.Network_partyObject) {
            return;
        }

        _pInteract.Cmd_InteractWithPortal(Player._mainPlayer.netIdentity, _setPortal, ZoneDifficulty.NORMAL);
        Player._mainPlayer._pSound._aSrcGeneral.PlayOneShot(Player._mainPlayer._pSound._portalInteract, 0.85f);
        DialogManager._current.End_Dialog();
    }

    void Update() {
        if(!Player._mainPlayer) {
            return;
        }
        // Each lookup returns early, so the panel is first laid out on the third frame that has a
        // main player.
        if(!_pInteract) {
            _pInteract = Player._mainPlayer.GetComponent<PlayerInteract>();
            return;
        }
        if(!_pQuest) {
            _pQuest = Player._mainPlayer.GetComponent<PlayerQuesting>();
            return;
        }

        _isOpen = DialogManager._current._currentDialogUIPrompt == DialogUIPrompt.DUNGEON_PORTAL;
        _menuElement.gameObject.SetActive(_isOpen);
        // While closed, only the easy and party buttons are hidden here, and normal and hard keep
        // their last active state.
        if(!_isOpen) {
            _enterDungeonButton_easy.gameObject.SetActive(false);
            _enterPartyButton.gameObject.SetActive(false);
            return;
        }

        // Queuing means a non-leader member whose leader is not buffering and whose party is in a
        // pattern instance.
        bool _isQueuing = Player._mainPlayer.Network_partyObject && Player._mainPlayer.Network_partyObject.Network_partyLeaderPlayer != Player._mainPlayer && !Player._mainPlayer.Network_partyObject.Network_partyLeaderPlayer._bufferingStatus && Player._mainPlayer.Network_partyObject._inPatternInstance;
        bool _isPartyLeader = Player._mainPlayer.Network_partyObject && Player._mainPlayer.Network_partyObject.Network_partyLeaderPlayer == Player._mainPlayer;
        bool _isPartyMember = Player._mainPlayer.Network_partyObject && Player._mainPlayer.Network_partyObject.Network_partyLeaderPlayer != Player._mainPlayer;

        bool _isEligible = true;
        if(_isPartyMember) {
            _enterDungeonButton_easy.gameObject.SetActive(false);
            _enterDungeonButton_normal.gameObject.SetActive(false);
            _enterDungeonButton_hard.gameObject.SetActive(false);
        }
        else {
            // This reads the party button's state from the previous frame, because that button is
            // only updated at the end of Update.
            _enterDungeonButton_easy.gameObject.SetActive(!_enterPartyButton.gameObject.activeInHierarchy && _isEligible);
            _enterDungeonButton_normal.gameObject.SetActive(!_enterPartyButton.gameObject.activeInHierarchy && _isEligible);
            _enterDungeonButton_hard.gameObject.SetActive(!_enterPartyButton.gameObject.activeInHierarchy && _isEligible);

            // A button is clickable once the level reaches its requirement, so level 10 against an
            // easy requirement of 8 enables it. The maximum level is only shown in the label.
            _enterDungeonButton_easy.interactable = Player._mainPlayer._pStats._currentLevel >= _scenePortal._easyLevelRequirement;
            _enterDungeonButton_easy.GetComponentInChildren<Text>().text = string.Format("Enter Dungeon (LV {0}-{1})", _scenePortal._easyLevelRequirement, _scenePortal._maxEasyLevel);

            _enterDungeonButton_normal.interactable = Player._mainPlayer._pStats._currentLevel >= _scenePortal._normalLevelRequirement;
            _enterDungeonButton_normal.GetComponentInChildren<Text>().text = string.Format("Enter Dungeon (LV {0}-{1})", _scenePortal._normalLevelRequirement, _scenePortal._maxNormalLevel);

            _enterDungeonButton_hard.interactable = Player._mainPlayer._pStats._currentLevel >= _scenePortal._hardLevelRequirement;
            _enterDungeonButton_hard.GetComponentInChildren<Text>().text = string.Format("Enter Dungeon (LV {0}-{1})", _scenePortal._hardLevelRequirement, _scenePortal._maxHardLevel);
        }


        // The queue header shows for a party member who is not queuing, since party leaders are
        // excluded.
        _questPartyQueueHeader.SetActive(Player._mainPlayer.Network_partyObject && !_isQueuing && !_isPartyLeader);
        _enterPartyButton.gameObject.SetActive(_isQueuing && !_isPartyLeader);

        _dungeonNameHeaderText.text = $"- {_scenePortal._portalCaptionTitle} -";
    }
}
