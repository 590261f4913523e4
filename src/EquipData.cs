/*
 * Bundles two ScriptableEquipment references and an ItemData into one serializable record.
 */
using UnityEngine;

[System.Serializable]
public class EquipData
{
    public ScriptableEquipment _scriptableEquip;
    public ScriptableEquipment _vanityEquip;
    public ItemData _heldItem;

    public EquipData()
    {

    }
}
