// Stand-in for the editor gizmo marking a spawner's child objects (draws nothing).
using UnityEngine;

public class ChildGizmo : MonoBehaviour { }
