/*
 * Displays one player in the who list, refreshing each frame from the bound Player and its
 * NetworkIdentity. The row shows the name with level, the map, party membership and a color-coded
 * latency. Clicking the entry's button makes it the who cell's selected entry, and Update turns
 * that selection into the highlight.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using UnityEngine.Events;

public class WhoListDataEntry : ListDataEntry
{                
    [Header("Who List Data Entry")]
    public Player _player = null;
    public NetworkIdentity _netId = null;

    [Space]
    public Image _highlightImage = null;
    public Text _nicknameText;
    public Text _mapNameText;
    public Text _inPartyText;
    public Text _latencyText;
    public Button _dataEntryButton = null;

    private PlayerStats _pStats = null;

    void Awake() 
    {
        this._dataEntryButton.onClick.AddListener(Select_Entry);
    }

    private void Update() => Handle_WhoDataEntry();
    private void Handle_WhoDataEntry()
    {
        if (!this._player) { return; }
        if (!this._netId) { return; }

        // Fetches PlayerStats again on every frame instead of caching it.
        this._pStats = this._player.GetComponent<PlayerStats>();

        this._nicknameText.text = $"{this._player._nickname} (lv-{this._pStats._currentLevel})";
        this._mapNameText.text = this._player._mapName ?? "";
        
        if (this._player.Network_partyObject) { this._inPartyText.text = "YES"; }
        else { this._inPartyText.text = "NO"; }
        
        // Latency of zero or less reads as Host. Colors run green under 100, yellow above 100,
        // orange above 190 and red above 230. Exactly 100 matches neither of the first two checks,
        // so the text keeps its previous color.
        if (this._player._latency <= 0) { this._latencyText.text = "Host"; }
        else { this._latencyText.text = $"{this._player._latency}ms"; }
        if (this._player._latency < 100) { this._latencyText.color = Color.green; }
        if (this._player._latency > 100) { this._latencyText.color = Color.yellow; }
        if (this._player._latency > 190) { this._latencyText.color = new Color32(255, 153, 0, 255); }
        if (this._player._latency > 230) { this._latencyText.color = Color.red; }

        this._highlightImage.enabled = TabMenu._current._whoCell._selectedDataEntry == this;
    }
    
    private void Select_Entry()
    {
        TabMenu._current._whoCell._selectedDataEntry = this;
    }
}
