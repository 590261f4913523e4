/*
 * Trigger at one end of a ladder that launches the local main player off it. A top cap fires only
 * while climbing up, and a bottom cap only while going down. The object deactivates itself in
 * Awake, so it does nothing until reactivated.
 */
using UnityEngine;

public class LadderEndCap : MonoBehaviour
{
    [Header("Ladder End Cap")]
    public bool _bottomEndcap = false;
    [SerializeField] private float _topEndCapJumpForce = 45.5f;

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!Player._mainPlayer) { return; }

        if (!other.gameObject.GetComponent<Player>()) { return; }
        if (other.gameObject.GetComponent<Player>())
        {
            Player _otherPlayer = other.gameObject.GetComponent<Player>();
            PlayerClimbing _colliderClimb = other.gameObject.GetComponent<PlayerClimbing>();

            // The player must be both the main player and locally owned, so remote players'
            // climbing never fires this.
            if (_otherPlayer != Player._mainPlayer) { return; }
            if (!_otherPlayer.isLocalPlayer) { return; }

            if (!_colliderClimb._isClimbing) { return; }

            // These two checks pair the cap with the climb direction: bottom with going down, top
            // with going up.
            if (_bottomEndcap && !_colliderClimb._isGoingDown) { return; }
            if (!_bottomEndcap && _colliderClimb._isGoingDown) { return; }

            if (!_bottomEndcap)
            {
                // The top cap uses the serialized force with a second argument of 0. The bottom
                // cap uses fixed values of 15.5 and -3.5.
                _colliderClimb.Init_JumpOffRope(_topEndCapJumpForce, 0);
            }
            else { _colliderClimb.Init_JumpOffRope(15.5f, -3.5f); }
        }
    }
}
