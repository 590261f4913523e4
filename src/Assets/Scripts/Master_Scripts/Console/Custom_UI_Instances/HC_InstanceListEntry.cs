/*
 * Fills a host console list entry for a map instance, taking the MapInstance from the entry's
 * NetworkIdentity when not assigned and labelling it with the map name, plus its pattern ID when a
 * pattern exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class HC_InstanceListEntry : ListDataEntry
{
    [Header("Host Console Instance List Entry")]
    public NetworkIdentity _netId = null;
    public MapInstance _mapInstance = null;
    private PatternInstanceManager _patternInstance = null;

    public void Apply_MapInstanceData()
    {
        if (!_netId)
        { 
            return;
        }

        if (!_mapInstance)
            _mapInstance = _netId.GetComponent<MapInstance>();
        

        // The instance's network ID becomes the entry ID; with no _netId set, the method returns
        // early and nothing changes.
        _dataID = (int)_mapInstance.netId;

        if (_mapInstance._patternInstance)
        {
            _patternInstance = _mapInstance._patternInstance;
            _dataNameText.text = string.Format("{0} [Pattern: {1}]", _mapInstance._mapName, _mapInstance._patternInstance._instancePatternID);

            return;
        }

        _dataNameText.text = _mapInstance._mapName ?? "";
    }
}
