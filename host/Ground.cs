// The start's engine part: each map's ground (a static collider on the "Ground" layer, as a scene's terrain), and the
// physics parts of the creep and player prefabs (bodies, senses, the spawn sound) as the prefabs hold them.
using Mirror;
using UnityEngine;

public static partial class GameScene
{
    /// <summary>The map's ground: a wide box on the "Ground" layer whose top is the character controller's flat floor.</summary>
    static void Build_Ground()
    {
        GameObject _ground = Obj("_ground", null, typeof(BoxCollider));
        _ground.layer = LayerMask.NameToLayer("Ground");
        Get<BoxCollider>(_ground).size = new Vector3(2000f, 100f, 2000f);
        _ground.transform.position = new Vector3(0f, StandIn.FloorHeight - 50f, 0f);
        StandIn.Place(_ground);
    }

    /// <summary>The creep's body (its drag holds the pathfinder's impulses to a walk), its spawn effect's sound, and its senses wired to their own colliders.</summary>
    static void Fill_CreepPhysics(GameObject _creep)
    {
        Rigidbody _body = _creep.GetComponent<Rigidbody>();
        _body.mass = 2f;
        _body.drag = 15f;
        _body.constraints = RigidbodyConstraints.FreezeRotation;
        Creep _base = _creep.GetComponent<Creep>();
        _base._creepPushCollider.gameObject.layer = LayerMask.NameToLayer("Creep_PushCollider");
        _creep.GetComponent<RaycastPathFinder>()._pushCollider = _base._creepPushCollider;
        Set(_base, "_spawnInEffect", Get<ParticleSystem>(Obj("_spawnInEffect", _creep, typeof(ParticleSystem), typeof(AudioSource))));
        CreepAwareness _awareness = _creep.GetComponentInChildren<CreepAwareness>(true);
        _awareness._awarenessSphere = _awareness.GetComponent<SphereCollider>();
        CreepLineOfSight _sight = _creep.GetComponentInChildren<CreepLineOfSight>(true);
        _sight._creepAwareness = _awareness;
        _sight._aggroCapsule = _sight.GetComponent<CapsuleCollider>();
        _sight._layerMask = LayerMask.GetMask("Ground", "Player_TriggerCollider"); // players, and the ground that hides them
    }

    /// <summary>The player's trigger collider: the size of its body (what world triggers and a creep's eyes find).</summary>
    static void Fill_PlayerPhysics(GameObject _player)
    {
        SphereCollider _trigger = _player.transform.Find("_triggerCollider").GetComponent<SphereCollider>();
        _trigger.center = new Vector3(0f, 2.5f, 0f);
        _trigger.radius = 2.5f;
    }

    /// <summary>The pattern's push block (a 15-unit cube on the Interactable layer, standing on the ground) and the floor's push-block nav tiles one step around it.</summary>
    static void Build_PushBlock(GameObject _container)
    {
        Vector3 _at = new Vector3(-30f, 1.25f, 30f); // its pivot the ground adjust above the floor
        GameObject _block = Obj("_pushBlock", _container, typeof(NetworkIdentity), typeof(Rigidbody), typeof(BoxCollider), typeof(PushBlock));
        _block.layer = LayerMask.NameToLayer("Interactable"); // the grab zone the player's interaction finds
        _block.transform.position = _at;
        Get<BoxCollider>(_block).isTrigger = true;
        Get<BoxCollider>(_block).size = new Vector3(18f, 15f, 18f);
        PushBlock _push = Get<PushBlock>(_block);
        GameObject _cube = Obj("_pushblockCube", _block, typeof(BoxCollider), typeof(GroundType), typeof(MeshRenderer)); // the solid cube, ground one can stand on
        _cube.layer = LayerMask.NameToLayer("Ground");
        _cube.transform.localScale = new Vector3(15f, 15f, 15f);
        _push._pushblockCube = _cube.transform;
        Set(_push, "_pushBlockGravityDmgCollider", Get<CombatCollider>(Obj("_gravityDamageCollider", _block, typeof(BoxCollider), typeof(CombatCollider))));
        foreach (Vector3 _step in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
        {
            GameObject _tile = Obj("_pushblockNav", _container, typeof(BoxCollider));
            _tile.layer = LayerMask.NameToLayer("Pushblock_Nav");
            _tile.transform.position = new Vector3(_at.x, 0f, _at.z) + _step * 15f;
            Get<BoxCollider>(_tile).size = new Vector3(15f, 0.5f, 15f);
        }
    }
}
