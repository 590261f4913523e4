// Stand-in for the MilkShake camera-shake asset's ShakePreset (a shake's settings asset).
using UnityEngine;

namespace MilkShake
{
    public class ShakePreset : ScriptableObject { }
}
