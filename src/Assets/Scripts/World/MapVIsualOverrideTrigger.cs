/*
 * When the local main player's collider enters this trigger, the assigned map instance switches to
 * the override visuals. When that player leaves, the map gets a new default MapInstanceVisuals and
 * the override flag is cleared. Both handlers run the same checks first. They do nothing when
 * there is no main player, when the host's player is in a different scene from this trigger, or
 * when the collider does not belong to the main player.
 */
using UnityEngine;
using Mirror;

public class MapVisualOverrideTrigger : MonoBehaviour
{
    [SerializeField] private MapInstance _setMapInstance = null;
    [SerializeField] private MapInstanceVisuals _overrideVisuals = null;

    void OnTriggerEnter(Collider other) 
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        // Colliders with no Player on themselves or a parent are ignored.
        if (!other.GetComponentInParent<Player>())
        {
            return;
        }
        else
        {
            Player foundPlayer = other.GetComponentInParent<Player>();

            // Entries by other players must not change this client's visuals.
            if (foundPlayer != Player._mainPlayer)
            {
                return;
            }
        }
        
        _setMapInstance._setOverrideVisuals = _overrideVisuals;
        _setMapInstance._useOverrideVisuals = true;
    }

    void OnTriggerExit(Collider other) 
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        if (Player._mainPlayer._isHostPlayer && Player._mainPlayer.gameObject.scene != gameObject.scene)
        {
            return;
        }

        if (!other.GetComponentInParent<Player>())
        {
            return;
        }
        else
        {
            Player foundPlayer = other.GetComponentInParent<Player>();

            if (foundPlayer != Player._mainPlayer)
            {
                return;
            }
        }

        // Exit does not restore any earlier override; it puts in a freshly constructed visuals
        // object.
        _setMapInstance._setOverrideVisuals = new MapInstanceVisuals();
        _setMapInstance._useOverrideVisuals = false;
    }
}
