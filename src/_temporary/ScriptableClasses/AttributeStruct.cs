/*
 * Serializable named attribute with an ID and an integer value.
 */
using System;

[Serializable]
public struct AttributeStruct
{
    public string _attributeName;
    public int _attributeID;
    public int _attributeValue;
}
