/*
 * Pairs a consumable asset with a float timer, both serialized by Unity.
 */
using System;

[Serializable]
public class ConsumableBuffer
{
    public ScriptableConsumable _scriptableConsumable;
    public float _bufferTimer;
}
