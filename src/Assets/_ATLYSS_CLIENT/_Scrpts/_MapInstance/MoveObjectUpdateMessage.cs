/*
 * Mirror network message with two Vector3 arrays, one of positions and one of rotations.
 */
using Mirror;
using UnityEngine;

public struct MoveObjectUpdateMessage : NetworkMessage
{
    public Vector3[] _positions;
    public Vector3[] _rotations;
}
