// Plain stand-in for the engine: rigidbodies moved by their velocities, colliders with bounds, raycasts against bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity also defines VelocityChange with the value 2. This stub has no member for it.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }
    [Flags]
    public enum RigidbodyConstraints
    {
        /// <summary>
        /// Unity also defines None and the combined values FreezePosition, FreezeRotation and
        /// FreezeAll. Only the six single-axis flags exist here.
        /// </summary>
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 vel, angVel;
        [NonSerialized] Vector3? inertia;
        Vector3 com;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public bool isKinematic, freezeRotation;
        public RigidbodyConstraints constraints;

        public Vector3 velocity { get => vel; set => vel = value; }
        public Vector3 angularVelocity { get => angVel; set => angVel = Clamp(value); }
        public Vector3 centerOfMass { get => com; set => com = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(com);
        /// <summary>
        /// If no tensor has been assigned, this returns mass on every axis; a body of mass 2 gives
        /// (2, 2, 2). Unity instead computes the tensor from the attached colliders.
        /// </summary>
        public Vector3 inertiaTensor { get => inertia ?? Vector3.one * mass; set => inertia = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        Vector3 Clamp(Vector3 w) => w.magnitude > maxAngularVelocity ? w.normalized * maxAngularVelocity : w;

        public void AddForce(float x, float y, float z, ForceMode mode) => AddForce(new Vector3(x, y, z), mode);
        public void AddForce(Vector3 f, ForceMode mode) { if (!isKinematic) vel += Change(f, mode, Vector3.one * mass); }
        public void AddTorque(Vector3 t) => AddTorque(t, ForceMode.Force);
        public void AddTorque(Vector3 t, ForceMode mode) { if (!isKinematic) angularVelocity = angVel + Change(t, mode, inertiaTensor); }
        public void AddForceAtPosition(Vector3 f, Vector3 pos) => AddForceAtPosition(f, pos, ForceMode.Force);
        public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode)
        {
            AddForce(f, mode);
            AddTorque(Vector3.Cross(pos - worldCenterOfMass, f), mode);
        }

        static Vector3 Change(Vector3 f, ForceMode mode, Vector3 m)
        {
            float dt = Time.fixedDeltaTime;
            Vector3 inv = new Vector3(m.x != 0 ? 1 / m.x : 0, m.y != 0 ? 1 / m.y : 0, m.z != 0 ? 1 / m.z : 0);
            switch (mode)
            {
                case ForceMode.Force: return Vector3.Scale(f, inv) * dt;
                case ForceMode.Acceleration: return f * dt;
                case ForceMode.Impulse: return Vector3.Scale(f, inv);
                default: return f;
            }
        }

        /// <summary>
        /// This step applies no gravity and no contact response. Unity's simulation also applies
        /// gravity to non-kinematic bodies that use it and resolves collisions.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic) return;
            vel *= Mathf.Clamp01(1f - drag * dt);
            angVel = Clamp(angVel * Mathf.Clamp01(1f - angularDrag * dt));
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) vel.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) vel.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) vel.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0 || freezeRotation) angVel.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0 || freezeRotation) angVel.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0 || freezeRotation) angVel.z = 0;
            transform.position += vel * dt;
            float w = angVel.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angVel / w) * transform.rotation;
        }
    }

    public class PhysicMaterial : Object
    {
        public float staticFriction = 0.6f;
        public PhysicMaterial() { name = "Default"; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        [NonSerialized] PhysicMaterial mat;
        PhysicMaterial shared;
        public PhysicMaterial material
        {
            get
            {
                if (mat == null) { mat = shared != null ? (PhysicMaterial)Instantiate(shared) : new PhysicMaterial(); shared = mat; }
                return mat;
            }
            set { mat = value; shared = value; }
        }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.one;
        /// <summary>
        /// Rotation is ignored here. The box is the local size scaled by the absolute lossy scale,
        /// centred on the scaled offset, while Unity's bounds enclose the rotated collider.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = Vector3.Scale(LocalSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position + Vector3.Scale(LocalCenter, s), size);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => size;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => Vector3.one * radius * 2;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize { get { var v = Vector3.one * radius * 2; v[direction] = Math.Max(height, radius * 2); return v; } }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        internal override Vector3 LocalCenter => sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero;
        internal override Vector3 LocalSize => sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero;
    }

    public class WheelCollider : Collider
    {
        public Vector3 center; public float radius = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 LocalSize => new Vector3(0, radius * 2, radius * 2);
    }

    /// <summary>
    /// Unity's RaycastHit also carries point, normal and more. Only distance and collider exist
    /// here.
    /// </summary>
    public struct RaycastHit
    {
        public float distance;
        public Collider collider;
    }

    /// <summary>
    /// Unity's Collision also carries contacts, relative velocity and more. Here it holds only the
    /// collider.
    /// </summary>
    public class Collision
    {
        public Collider collider;
        public Collision() { }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~4;
        public static readonly HashSet<(int, int)> ignoredLayerPairs = new HashSet<(int, int)>();
        public static readonly HashSet<(Collider, Collider)> ignoredColliderPairs = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore)
        {
            var k = (Math.Min(a, b), Math.Max(a, b));
            if (ignore) ignoredLayerPairs.Add(k); else ignoredLayerPairs.Remove(k);
        }
        public static void IgnoreCollision(Collider a, Collider b) => IgnoreCollision(a, b, true);
        public static void IgnoreCollision(Collider a, Collider b, bool ignore)
        {
            if (a == null || b == null) { Debug.LogError("IgnoreCollision needs two colliders"); return; }
            if (ignore) { ignoredColliderPairs.Add((a, b)); ignoredColliderPairs.Add((b, a)); }
            else { ignoredColliderPairs.Remove((a, b)); ignoredColliderPairs.Remove((b, a)); }
        }
        internal static void Clear() { ignoredLayerPairs.Clear(); ignoredColliderPairs.Clear(); }

        internal static void Step(float dt)
        {
            foreach (var rb in Scene.components.OfType<Rigidbody>().Where(r => r.gameObject.IsLive && r.gameObject.activeInHierarchy).ToList())
                if (!rb.destroyed) rb.Integrate(dt);
        }

        internal static bool RayAgainst(Collider c, Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            // The ray is tested against the collider's axis-aligned bounds rather than its actual
            // shape, as Unity does. A sphere or capsule can therefore report a hit at an empty box
            // corner.
            var b = c.bounds;
            if (b.Contains(origin)) return false;
            var ray = new Ray(origin, dir);
            if (!b.IntersectRay(ray, out float d) || d > maxDistance) return false;
            hit = new RaycastHit { distance = d, collider = c };
            return true;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in Scene.components.OfType<Collider>().ToList())
            {
                if (c.destroyed || !c.enabled || !c.gameObject.IsLive || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (RayAgainst(c, origin, direction, distance, out var h)) hits.Add(h);
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var all = RaycastAll(origin, direction, distance, layerMask);
            hit = all.Length > 0 ? all[0] : default;
            return all.Length > 0;
        }
    }
}
