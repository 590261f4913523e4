// Stand-in for the Melee Weapon Trail asset's component: keeps the trail's ends and colours, draws nothing.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour
{
    public Transform _base;
    public Transform _tip;
    public Color[] _colors;
}
