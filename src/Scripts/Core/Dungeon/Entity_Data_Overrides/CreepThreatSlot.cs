/*
 * Serializable entry pairing a player and network object with a 0–150 threat value.
 */
using Mirror;
using UnityEngine;

[System.Serializable]
public class CreepThreatSlot
{
    [Range(0, 150)]
    public float _currentThreat;
    public NetworkIdentity _netObj = null;
    public Player _player = null;
}
