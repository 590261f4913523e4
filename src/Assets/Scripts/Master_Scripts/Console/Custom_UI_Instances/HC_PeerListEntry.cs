/*
 * Labels a host console peer entry with its _dataID, nickname and latency, showing "Connecting"
 * until a Player is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class HC_PeerListEntry : ListDataEntry
{
    [Header("Host Console Peer List Entry")]
    public NetworkIdentity _netId;
    public Player _peerPlayer;
    
    public void Apply_PeerDataEntry()
    {
        string _name = "Connecting";
        string _job = string.Empty;

        if (_peerPlayer)
        {
            // Example: ID 2, nickname Rook and latency 42 read "[connID: 2] Rook [42ms] ", with
            // the job slot left empty.
            _name = string.Format("{0} [{1}ms]", _peerPlayer._nickname, _peerPlayer._latency);
        }

        _dataNameText.text = string.Format("[connID: {0}] {1} {2}", _dataID, _name, _job);
    }
}
