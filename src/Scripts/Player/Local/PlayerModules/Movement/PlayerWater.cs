using UnityEngine;

// Sits on a trigger child of the player: tells movement and visuals whether the player swims,
// and whether it is deep enough under the surface to swim up.
public class PlayerWater : MonoBehaviour
{
    [Header("Player Water")]
    public bool _isInWater = false;
    public bool _canSwimUp = false;
    [SerializeField] private float _swimUpDepth = 0.85f;

    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water")) return;

        _isInWater = true;
        float _surfaceHeight = other.ClosestPointOnBounds(transform.position + Vector3.up * 1000f).y;
        _canSwimUp = _surfaceHeight - transform.position.y > _swimUpDepth;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != LayerMask.NameToLayer("Water")) return;

        _isInWater = false;
        _canSwimUp = false;
    }
}
