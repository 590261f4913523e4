/*
 * Stores per-race armor meshes and transform offsets for non-skinned display. Validation labels
 * each entry with its race's name so the inspector list shows which race it covers.
 */
using UnityEngine;

[System.Serializable]
public class RaceArmorRender
{
    public string _raceNameTag = string.Empty;
    public ScriptablePlayerRace _scriptableRace = null;

    public Mesh _raceArmorMesh = null;

    [Header("Chestpiece Rendering")]
    public Mesh _boobOverrideMesh = null;

    [Header("Non-Skinned Transforms")]
    public Vector3 _meshPosition = new Vector3(0f, 0.005f, 0f);
    public Vector3 _meshRotation = Vector3.zero;
    public Vector3 _meshScale = new Vector3(0.008f, 0.008f, 0.008f);
}

[CreateAssetMenu(fileName = "armorRender_", menuName = "ScriptableObjects/Item/Equipment/RenderDisplayData", order = 0)]
public class ScriptableArmorRender : ScriptableObject
{
    [Header("Armor Render Display")]
    public RaceArmorRender[] _raceArmorRenders;

    private void OnValidate()
    {
        for (int i = 0; i < _raceArmorRenders.Length; ++i)
        {
            // An entry with no race keeps whatever tag it had before.
            if (_raceArmorRenders[i]._scriptableRace)
            {
                _raceArmorRenders[i]._raceNameTag = _raceArmorRenders[i]._scriptableRace._raceName;
            }
        }
    }
}
