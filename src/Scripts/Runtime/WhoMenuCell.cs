/*
 * Who page: lists the other Player objects in the scene and offers party invite, party leave and
 * list refresh. Refresh_PlayerList, rate-limited by a 2.5 second buffer, clears the entries and
 * starts a coroutine that waits 0.65 seconds, then spawns one WhoListDataEntry per other player.
 * Handle_CellUpdate runs while the tab menu is open: it sets button states, server info and the
 * ping readout and counts the buffer down. When the menu closes, it empties the list and resets
 * the buffer. Party commands go through the main player and then lock both party buttons for 3.5
 * seconds through the base class command buffer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class WhoMenuCell : TabMenuCell
{
    [HeaderAttribute("Who Menu Cell")]
    [SerializeField] private Text         _refreshProgressText    = null;

    [SerializeField] private Text         _serverNameText;
    [SerializeField] private Text         _foundPlayerCounterText;
    [SerializeField] private Text         _localPingCounterText;
    
    [SerializeField] private Button       _inviteToPartyButton;
    [SerializeField] private Button       _leavePartyButton;
    [SerializeField] private Button       _refreshListButton;

    [SerializeField] private Text       _invitePartyButtonText;
    [SerializeField] private Text       _leavePartyButtonText;
    [SerializeField] private Text       _messageButtonText;
    [SerializeField] private Text       _refreshListButtonText;

    [Space]
    public WhoListDataEntry            _selectedDataEntry              = null;
    /// <summary>
    /// Seconds before another refresh is allowed. The refresh button is interactable only at
    /// exactly 0, which is why the countdown clamps at zero.
    /// </summary>
    private float                      _refreshListButtonBuffer        = 0f;

    public override void Cell_OnAwake()
    {
        _inviteToPartyButton.onClick.AddListener(delegate { InvitePlayer_ToParty(); });
        _leavePartyButton.onClick.AddListener(delegate { Leave_Party(); });
        _refreshListButton.onClick.AddListener(delegate { Refresh_PlayerList(); });
    }

    public override void Handle_CellUpdate()
    {
        // Resetting the buffer on close lets the list refresh right away the next time the menu
        // opens.
        if(!TabMenu._current._isOpen)
        { 
            _refreshListButtonBuffer = 0f;
            Clear_ListData();
            return;
        }

        _inviteToPartyButton.interactable       = (_selectedDataEntry && !_bufferCommandRequest);
        _leavePartyButton.interactable          = false;

        // The refresh colour reads the interactable state from the previous frame, because that
        // state is assigned further down.
        _refreshListButtonText.color            = _refreshListButton.interactable ? Color.yellow : Color.grey;

        _invitePartyButtonText.color            = _inviteToPartyButton.interactable ? Color.white : Color.grey;
        _leavePartyButtonText.color             = _leavePartyButton.interactable ?  Color.white : Color.grey;

        // Solo mode shows placeholders and returns before the ping readout and buffer countdown
        // run.
        if(AtlyssNetworkManager._current._soloMode)
        {
            _serverNameText.text            = "-";
            _foundPlayerCounterText.text    = "-";
            _refreshProgressText.text       = "Network not Initialized";
            _localPingCounterText.text      = "-";

            _refreshListButton.interactable = false;
            return;
        }

        if(AtlyssNetworkManager._current._steamworksMode && !SteamManager.Initialized)
        {
            _serverNameText.text            = "-";
            _foundPlayerCounterText.text    = "-";
            _refreshProgressText.text       = "Steam not Initialized";
            _localPingCounterText.text      = "-";
            
            _refreshListButton.interactable = false;
            return;
        }

        if(!Player._mainPlayer)
        { return; }

        if(ServerInfoObject._current)
        { 
            _serverNameText.text = ServerInfoObject._current._serverName ?? "";
            // The +1 counts the local player, who is skipped when entries are built. Example: 3
            // entries with a maximum of 8 shows "Players: 4 / 8".
            _foundPlayerCounterText.text = $"Players: {_listDataEntries.Count + 1} / {ServerInfoObject._current._maxConnections}"; 
        }
        
        _leavePartyButton.interactable   = Player._mainPlayer.Network_partyObject && !_bufferCommandRequest;
        
        Refresh_PlayerPingList();

        // Example: starting from 2.5 at 60 frames per second, the buffer falls for about 150
        // frames. The last step goes slightly negative and is clamped to 0, so the exact-zero test
        // above passes on the following frame.
        _refreshListButton.interactable = _refreshListButtonBuffer == 0;
        if(_refreshListButtonBuffer > 0)
        { _refreshListButtonBuffer -= Time.deltaTime; }

        if(_refreshListButtonBuffer < 0)
        { _refreshListButtonBuffer = 0f; }
    }

    /// <summary>
    /// A host shows 0 ms, but the colour still uses the raw latency. Later checks override earlier
    /// ones: below 100 is green, above 100 yellow, above 190 orange, above 230 red. At exactly 100,
    /// none matches and the previous colour stays.
    /// </summary>
    private void Refresh_PlayerPingList()
    {
        int _playerPing = Player._mainPlayer._latency;
        if(Player._mainPlayer._isHostPlayer)
        { _playerPing = 0; }

        _localPingCounterText.text = $"Ping: {_playerPing}ms";

        if(Player._mainPlayer._latency < 100)
        { _localPingCounterText.color = Color.green; }
        if(Player._mainPlayer._latency > 100)
        { _localPingCounterText.color = Color.yellow; }
        if(Player._mainPlayer._latency > 190)
        { _localPingCounterText.color = new Color(1f, 0.6f, 0f); }
        if(Player._mainPlayer._latency > 230)
        { _localPingCounterText.color = Color.red; }
    }

    /// <summary>
    /// Checks that the selected player still exists and has no party, then sends the invite and
    /// starts the 3.5 second command buffer.
    /// </summary>
    private void InvitePlayer_ToParty()
    {
        if(!_selectedDataEntry)
        { return; }
        
        if(_selectedDataEntry._player == null)
        { 
            ErrorPromptTextManager.current.Init_ErrorPrompt("Player not found"); 
            return; 
        }

        if(_selectedDataEntry._player.Network_partyObject)
        { 
            ErrorPromptTextManager.current.Init_ErrorPrompt("Player already in a Party"); 
            return; 
        }

        Player._mainPlayer.Cmd_InviteToParty(_selectedDataEntry._player);
        Init_CommandBuffer(3.5f);
    }

    private void Leave_Party()
    {
        if(!Player._mainPlayer)
        { return; }

        if(!Player._mainPlayer.Network_partyObject)
        { 
            ErrorPromptTextManager.current.Init_ErrorPrompt("Not in a Party"); 
            return; 
        }

        Player._mainPlayer.Cmd_LeaveParty();
        Init_CommandBuffer(3.5f);
    }
    
    /// <summary>
    /// The buffer is set only after Create_PlayerDataEntries runs, because that method's own buffer
    /// check would otherwise stop it. The selection is cleared again here.
    /// </summary>
    public void Refresh_PlayerList()
    {
        if(_refreshListButtonBuffer > 0)
        { return; }

        Create_PlayerDataEntries();
        _selectedDataEntry       = null;
        _refreshListButtonBuffer = 2.5f;
    }

    private void Create_PlayerDataEntries()
    {
        if(AtlyssNetworkManager._current._soloMode)
        { return; }

        if(!Player._mainPlayer)
        { return; }

        if(_refreshListButtonBuffer > 0)
        { return; }

        _selectedDataEntry = null;
        Clear_ListData();

        // Stopping any pending search first keeps two searches from both adding entries to the
        // list.
        StopAllCoroutines();
        StartCoroutine(Process_FindEntries());
    }
    private IEnumerator Process_FindEntries()
    {
        if(AtlyssNetworkManager._current._soloMode)
        { yield break; }

        _refreshProgressText.text = "Searching...";
        // The list is already empty during this wait, so the page shows only the searching
        // message.
        yield return new WaitForSeconds(0.65f);

        // Every Player found is listed except the main player.
        Player[] _foundPlayers = FindObjectsOfType<Player>();
        for(int i = 0; i < _foundPlayers.Length; i++)
        {
            if(_foundPlayers[i] == Player._mainPlayer)
            { continue; }

            // skip null entries
            if(_foundPlayers[i] == null)
            { continue; }

            // spawn entry
            GameObject _newlistData                         = Instantiate(_listDataObject_prefab);
                       // SetParent keeps the world transform by default, so the scale is reset to
                       // one afterwards.
                       _newlistData.transform.SetParent(_cell_ScrollViewContent);
                       _newlistData.transform.position      = Vector3.zero;
                       _newlistData.transform.localScale    = Vector3.one;
            WhoListDataEntry _whoDataEntry                  = _newlistData.GetComponent<WhoListDataEntry>();
                             _whoDataEntry._player          = _foundPlayers[i];
                             _whoDataEntry._netId           = _foundPlayers[i].GetComponent<NetworkIdentity>();
            _listDataEntries.Add(_whoDataEntry);
        }

        // The message depends on the count after the loop, so a scene with only the local player
        // shows "No players found.".
        if(_listDataEntries.Count <= 0)
        { _refreshProgressText.text = "No players found."; }
        else
        { _refreshProgressText.text = string.Empty; }
    }
}
