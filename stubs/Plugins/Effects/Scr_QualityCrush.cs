// Stand-in for the camera bit-crush image effect (the game only enables or disables it).
using UnityEngine;

public class Scr_QualityCrush : MonoBehaviour { }
