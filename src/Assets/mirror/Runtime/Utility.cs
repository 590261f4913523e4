/*
 * Pairs a networked object's identity with a FloatingValue reference.
 */
using System;
using UnityEngine;
using Mirror;

[Serializable]
public class DamageNumberSlot
{
    public NetworkIdentity _netObj = null;
    public FloatingValue _floatValue = null;
}
