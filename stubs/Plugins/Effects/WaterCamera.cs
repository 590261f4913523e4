// Stand-in for the underwater camera effect: keeps whether it is on and its wobble material, renders nothing.
using UnityEngine;

public class WaterCamera : MonoBehaviour
{
    public bool effectActive;
    public Material Wobble = new Material(); // blank until a real one is set
}
