// Stand-in for the MilkShake camera-shake asset's Shaker component (no camera motion here).
using UnityEngine;

namespace MilkShake
{
    public class Shaker : MonoBehaviour
    {
        public void Shake(ShakePreset shakeData, int? seed = null) { }
    }
}
