/*
 * On the server only, plays a configured animation on the parent NPC when a non-support combat
 * collider from the same scene enters this trigger. Hits are ignored while the buffer is above
 * zero. Update counts the buffer down each server frame from its serialized starting value.
 */
using UnityEngine;

public class FriendlyNPC_Hitbox : MonoBehaviour
{
    FriendlyNPCBehavior _npc = null;
    [SerializeField] private float _disableHitboxBuffer = 0;
    [SerializeField] private string _animToEvoke = string.Empty;

    private void Awake()
    {
        _npc = GetComponentInParent<FriendlyNPCBehavior>();
    }

    private void Update()
    {
        if (!_npc.isServer) { return; }
        if (_disableHitboxBuffer > 0) { _disableHitboxBuffer -= Time.deltaTime; }
        // Clamps the overshoot from the last subtraction. For example, 0.01 minus a 0.016 frame
        // gives -0.006, which is reset to 0.
        if (_disableHitboxBuffer < 0) { _disableHitboxBuffer = 0; }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Several scenes can be loaded at once, so colliders from other scenes are ignored.
        if (other.gameObject.scene != this.gameObject.scene) { return; }
        if (!other.GetComponent<CombatCollider>()) { return; }

        if (_disableHitboxBuffer > 0) { return; }
        if (!_npc) { return; }

        CombatCollider _combatCollider = other.GetComponent<CombatCollider>();

        if (_combatCollider._colliderType == CombatColliderType.SUPPORT) { return; }

        if (!_npc.isServer) { return; }

        _npc.Rpc_CrossFade_Anim(_animToEvoke, 0, 0);
        
    }
}
