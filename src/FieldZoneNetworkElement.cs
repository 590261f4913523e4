/*
 * Holds a partition ID string and session number as serialized fields.
 */
using UnityEngine;
public class FieldZoneNetworkElement : MonoBehaviour
{
    public string _partitionID = "A1";
    public int _sessionID = 0;
}
