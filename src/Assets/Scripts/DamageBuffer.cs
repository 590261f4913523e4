/*
 * A serializable pair of an entity object and a float output buffer value.
 */
using UnityEngine;

[System.Serializable]
public class DamageBuffer
{
    public GameObject _entity;
    public float _currentOutputBuffer;
}
