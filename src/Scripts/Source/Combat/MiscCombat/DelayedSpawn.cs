/*
 * Holds serializable settings for spawning an object after a delay, shown and edited as a group in
 * Unity's inspector.
 */
using UnityEngine;
using Mirror;

[System.Serializable]
public class DelaySpawn
{
    [Header("Delay Spawn")]
    public float _timeDelay = 1.0f;
    public GameObject _objectToSpawn = null;
    public bool _useObjectPool = true;
    public bool _copyParentRotation = true;
    public Vector3 _rotationAdjust = Vector3.zero;
}
