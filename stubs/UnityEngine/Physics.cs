// Stand-in for Unity's engine: physics (rays and sphere overlaps find colliders by their bounds; a non-kinematic body moves by its velocity each fixed step and rests on a static collider below; no contact or trigger events), NavMesh.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics queries and fixed-step motion over the shared Collider.All and
    /// Rigidbody.All lists. Ray and line queries go through Cast, and sphere overlaps go through
    /// Overlap; PhysicsScene passes its scene to both so they only look in that scene. Step moves
    /// each active non-kinematic body, and that body uses Cast to land on a static collider below.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    [Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.GetComponentInParent<Rigidbody>() : null;
    }
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.GetComponentInParent<Rigidbody>() : null;
    }
    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => collider ? collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
        public static float bounceThreshold { get; set; } = 2;
        public static bool autoSimulation { get; set; } = true;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, origin, direction, maxDistance, layerMask, q, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, origin, direction, maxDistance, layerMask, q, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, ray.origin, ray.direction, maxDistance, layerMask, q, out _);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, ray.origin, ray.direction, maxDistance, layerMask, q, out hitInfo);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, start, end - start, (end - start).magnitude, layerMask, q, out _);
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Cast(null, start, end - start, (end - start).magnitude, layerMask, q, out hitInfo);
        /// <summary>
        /// Always misses with a default hit in this stub, where Unity sweeps a sphere along the
        /// direction; the other SphereCast overloads here and on PhysicsScene do the same.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public static bool SphereCast(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => false;
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Overlap(null, position, radius, layerMask, q).ToArray();
        /// <summary>Active, enabled colliders on the mask (in that scene, or in any) whose bounds the sphere touches.</summary>
        internal static List<Collider> Overlap(SceneData scene, Vector3 position, float radius, int layerMask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            foreach (var go in Engine.AllObjects(false))
            {
                if ((layerMask & (1 << go.layer)) == 0 || (scene != null && go.scene._d != scene)) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (Queried(c, q) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found;
        }
        static bool Queried(Collider c, QueryTriggerInteraction q) => c.enabled && !(c.isTrigger && (q == QueryTriggerInteraction.Ignore || (q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers)));
        /// <summary>The nearest active, enabled collider on the mask (in that scene, or in any) whose bounds the ray enters within maxDistance; a collider the ray starts inside is not hit.</summary>
        internal static bool Cast(SceneData scene, Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction q, out RaycastHit hitInfo, Func<Collider, bool> only = null)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            float best = maxDistance;
            foreach (var c in Collider.All)
            {
                GameObject go = c.gameObject;
                if (c._destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0 || (scene != null && go.scene._d != scene)) continue;
                if (!Queried(c, q) || (only != null && !only(c))) continue;
                // Tests the collider's bounds box, not its shape as Unity does, so a ray can hit
                // the empty corners around a sphere; Overlap likewise measures to the box.
                Bounds b = c.bounds; float enter = float.NegativeInfinity, exit = float.PositiveInfinity; int axis = -1;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f) { if (origin[i] < b.min[i] || origin[i] > b.max[i]) exit = float.NegativeInfinity; continue; }
                    float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > enter) { enter = t1; axis = i; }
                    exit = Math.Min(exit, t2);
                }
                if (axis < 0 || enter < 0 || enter > exit || enter > best || (hitInfo.collider != null && enter == best)) continue;
                Vector3 n = Vector3.zero; n[axis] = dir[axis] > 0 ? -1 : 1;
                best = enter;
                hitInfo = new RaycastHit { point = origin + dir * enter, normal = n, distance = enter, collider = c };
            }
            return hitInfo.collider != null;
        }
        /// <summary>The fixed step's simulation: each active non-kinematic body moves by its velocity.</summary>
        internal static void Step(float dt)
        {
            Collider.All.RemoveAll(c => c._destroyed); Rigidbody.All.RemoveAll(rb => rb._destroyed);
            foreach (var rb in Rigidbody.All.ToArray()) if (!rb._destroyed && !rb.isKinematic && rb.gameObject.activeInHierarchy) rb.Step(dt);
        }
        internal static int Fill(List<Collider> found, Collider[] results) { int n = Math.Min(found.Count, results.Length); found.CopyTo(0, results, 0, n); return n; }
    }

    public struct PhysicsScene : IEquatable<PhysicsScene>
    {
        internal SceneData _scene;
        /// <summary>
        /// Always true here, where Unity reports false for a scene that is not valid.
        /// </summary>
        public bool IsValid() => true;
        public bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Physics.Cast(_scene, origin, direction, maxDistance, layerMask, q, out _);
        public bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => Physics.Cast(_scene, origin, direction, maxDistance, layerMask, q, out hitInfo);
        /// <summary>
        /// Always returns 0 and fills nothing, where Unity writes the hits into the array and
        /// returns their count.
        /// </summary>
        public int Raycast(Vector3 origin, Vector3 direction, RaycastHit[] raycastHits, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) { hitInfo = default; return false; }
        public int SphereCast(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = Physics.DefaultRaycastLayers, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal) => 0;
        public int OverlapSphere(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction q) => Physics.Fill(Physics.Overlap(_scene, position, radius, layerMask, q), results);
        /// <summary>
        /// Every PhysicsScene equals every other here and all share one hash, unlike Unity, which
        /// compares the scenes they stand for.
        /// </summary>
        public bool Equals(PhysicsScene o) => true;
        public override bool Equals(object o) => o is PhysicsScene;
        public override int GetHashCode() => 0;
    }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> All = new List<Rigidbody>(); // the bodies the fixed step moves
        public Rigidbody() { All.Add(this); }
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1;
        public float drag { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        /// <summary>
        /// Does nothing here; in Unity the body goes to sleep until something wakes it.
        /// </summary>
        public void Sleep() { }
        static Vector3 Dv(Vector3 f, ForceMode m, float mass) => m switch { ForceMode.Force => f * Time.fixedDeltaTime / Math.Max(mass, 1e-4f), ForceMode.Acceleration => f * Time.fixedDeltaTime, ForceMode.Impulse => f / Math.Max(mass, 1e-4f), _ => f };
        /// <summary>One fixed step: gravity and drag change the velocity, the body moves by it; moving down, it stops with its pivot on the top of a static collider below (as a character controller stands on its floor).</summary>
        internal void Step(float dt)
        {
            Vector3 v = velocity + (useGravity ? Physics.gravity * dt : Vector3.zero);
            v *= Math.Max(0f, 1f - drag * dt);
            for (int i = 0; i < 3; i++) if (((int)constraints & ((int)RigidbodyConstraints.FreezePositionX << i)) != 0) v[i] = 0;
            Vector3 from = transform.position, to = from + v * dt;
            if (v.y <= 0 && Physics.Cast(gameObject.scene._d, from, Vector3.down, from.y - to.y, Physics.AllLayers, QueryTriggerInteraction.Ignore, out RaycastHit ground,
                c => c.attachedRigidbody == null && !c.GetComponentInParent<CharacterController>()))
            { to.y = ground.point.y; v.y = 0; }
            transform.position = to; velocity = v;
        }
        /// <summary>Changes velocity as the force would; the fixed step moves the body.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Dv(force, mode, mass); }
        /// <summary>
        /// Velocity changes at once here, where Unity applies the force during its next physics
        /// step.
        /// </summary>
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);
    }

    public class Collider : Component
    {
        internal static readonly List<Collider> All = new List<Collider>(); // the colliders rays test
        public Collider() { All.Add(this); }
        bool _en = true;
        public bool enabled { get => _en; set => _en = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial material { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// Colliders without an override here, such as capsule, mesh and terrain colliders and the
        /// character controller, get a unit cube at the pivot, where Unity's bounds enclose the
        /// real shape.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.one);
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// Always misses here; Unity casts the ray against this collider alone.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        /// <summary>
        /// Ignores rotation, where Unity's bounds enclose the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Ignores the transform's scale, where Unity scales the radius by the largest axis of it.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * radius * 2);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;
    }
    public class MeshCollider : Collider { public Mesh sharedMesh { get; set; } }
    public class TerrainCollider : Collider { public TerrainData terrainData { get; set; } }
    public class CharacterController : Collider
    {
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; }
        public float slopeLimit { get; set; } = 45;
        public float stepOffset { get; set; } = 0.3f;
        public Vector3 velocity { get; private set; }
        /// <summary>Set by each Move: the controller touched the floor (StandIn.FloorHeight) moving down or along it.</summary>
        public bool isGrounded { get; set; } = true;
        public CollisionFlags collisionFlags { get; set; } = CollisionFlags.Below;
        /// <summary>Moves the transform by motion; no colliders, but the world's flat floor stops a downward move (the pivot stands on it).</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's controller slides against colliders using slopeLimit and stepOffset, which
            // this stub never reads.
            if (!enabled) return CollisionFlags.None;
            Vector3 from = transform.position, to = from + motion;
            float floor = StandIn.FloorHeight;
            bool onFloor = !float.IsNaN(floor) && from.y >= floor - 0.001f && to.y <= floor + 0.001f && motion.y <= 0f;
            if (onFloor) to.y = floor;
            transform.position = to;
            isGrounded = onFloor;
            collisionFlags = onFloor ? CollisionFlags.Below : CollisionFlags.None;
            velocity = Time.deltaTime > 0 ? (to - from) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
    public class NavMeshPath { public Vector3[] corners { get; internal set; } = new Vector3[0]; public NavMeshPathStatus status { get; internal set; } }
    public struct NavMeshHit { public Vector3 position { get; set; } public Vector3 normal { get; set; } public float distance { get; set; } public bool hit { get; set; } public int mask { get; set; } }
    public static class NavMesh
    {
        /// <summary>No navmesh: every point samples to itself.</summary>
        public static bool CalculatePath(Vector3 source, Vector3 target, int areaMask, NavMeshPath path) { path.corners = new[] { source, target }; path.status = NavMeshPathStatus.PathComplete; return true; }
        /// <summary>
        /// Always reports no hit, where Unity traces the line over the navmesh and reports where it
        /// is blocked.
        /// </summary>
        public static bool Raycast(Vector3 source, Vector3 target, out NavMeshHit hit, int areaMask) { hit = default; return false; }
    }
    public class NavMeshAgent : Behaviour
    {
        /// <summary>
        /// Setting it moves nothing here, where a Unity agent steers along a path toward it each
        /// frame.
        /// </summary>
        public Vector3 destination { get; set; }
        public float speed { get; set; } = 3.5f;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public Vector3 velocity { get; set; }
        public int areaMask { get; set; } = -1;
        public NavMeshPath path { get; set; } = new NavMeshPath();
        public void Move(Vector3 offset) => transform.position += offset;
        public bool CalculatePath(Vector3 target, NavMeshPath p) => NavMesh.CalculatePath(transform.position, target, areaMask, p);
    }
}
