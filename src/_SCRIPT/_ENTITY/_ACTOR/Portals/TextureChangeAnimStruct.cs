/*
 * A texture paired with a float buffer time, serialized by Unity.
 */
using System;
using UnityEngine;

[Serializable]
public struct TextureChangeAnimStruct
{
    public Texture _texture;
    public float _bufferTime;
}
