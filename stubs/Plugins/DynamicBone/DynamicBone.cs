// Stand-in for the Dynamic Bone asset's component (jiggle physics; the game only switches it on and off).
using UnityEngine;

public class DynamicBone : MonoBehaviour { }
