/*
 * Asset type for a combat element: a display name, a reference to another element asset, an icon,
 * a hit effect prefab and three hit sound clips.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "comElement_", menuName = "ScriptableObjects/Game Logic/Combat Element", order = 0)]
public class ScriptableCombatElement: ScriptableObject
{
    [Header("Combat Element")]
    public string _elementName = "New Element";
    /// <summary>
    /// Points to another element asset of the same type; nothing in this class reads or checks it.
    /// </summary>
    public ScriptableCombatElement _elementWeaknessAgainst;

    [Header("Visual")]
    public Sprite _elementIcon = null;
    public GameObject _elementHitEffect = null;

    public AudioClip _lightHitSfx;
    public AudioClip _mediumHitSfx;
    public AudioClip _heavyHitSfx;
}
