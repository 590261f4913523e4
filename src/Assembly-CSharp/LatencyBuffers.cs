/*
 * Serializable tagged latency band: a threshold pair and its buffer value.
 */
using System;
using UnityEngine;

[Serializable]
public class LatencyBuffers
{
    public string _latencyBufferTag;
    public Vector2 _latencyThreshold;
    public float _bufferValue;
}
