// Stand-in for the Unity engine: Physics, Rigidbody, colliders and collision data. Detects nothing: plain behaviour, no rendering and no physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Detects nothing: casts answer no hit. Collisions and triggers come only from EngineLoop.SendCollision/SendTrigger.
    /// </summary>
    public static partial class Physics
    {
        public const int DefaultRaycastLayers = -5;
        private static readonly HashSet<(Collider, Collider)> _Ignored = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return new RaycastHit[0];
        }

        /// <summary>
        /// Records that collisions between the two colliders are ignored (or no longer).
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
                return;
            if (ignore)
                _Ignored.Add((collider1, collider2));
            else
            {
                _Ignored.Remove((collider1, collider2));
                _Ignored.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
        {
            return _Ignored.Contains((collider1, collider2)) || _Ignored.Contains((collider2, collider1));
        }

        internal static void Clear()
        {
            _Ignored.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    /// <summary>
    /// A body's data; nothing integrates it. Forces change velocity as one physics step would; MovePosition moves at once.
    /// </summary>
    public partial class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }

        public float mass { get; set; } = 1f;

        public bool isKinematic { get; set; }

        public bool useGravity { get; set; } = true;

        public bool detectCollisions { get; set; } = true;

        public RigidbodyConstraints constraints { get; set; }

        public void MovePosition(Vector3 position) { transform.position = position; }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            // The velocity changes at once, and neither isKinematic nor constraints is checked,
            // whereas Unity gathers the force into the next physics step and a kinematic body
            // takes none. For example, with mass 2 and force (10, 0, 0), Impulse adds (5, 0, 0) to
            // the velocity, and Force with a fixedDeltaTime of 0.02 adds (0.1, 0, 0).
            switch (mode)
            {
                case ForceMode.VelocityChange: velocity += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                default: velocity += force / mass * Time.fixedDeltaTime; break;
            }
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        /// <summary>
        /// World-space box around the collider (from its center and size and the transform).
        /// </summary>
        public Bounds bounds { get { return ComputeBounds(); } }

        internal virtual Bounds ComputeBounds() { return Box(Vector3.zero, Vector3.zero); }

        /// <summary>
        /// The world-space box around a local box of that center and size.
        /// </summary>
        internal Bounds Box(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 extents = Vector3.Scale(Abs(t.lossyScale), size) * 0.5f;
            Quaternion r = t.rotation;
            Vector3 ax = Abs(r * new Vector3(extents.x, 0f, 0f));
            Vector3 ay = Abs(r * new Vector3(0f, extents.y, 0f));
            Vector3 az = Abs(r * new Vector3(0f, 0f, extents.z));
            return new Bounds(t.TransformPoint(center), (ax + ay + az) * 2f);
        }

        private static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

        /// <summary>
        /// This always reports no hit, even for a ray that passes through the collider's bounds,
        /// unlike Unity, which tests the ray against this collider's shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Bounds ComputeBounds() { return Box(center, size); }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Bounds ComputeBounds()
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
        }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        /// <summary>
        /// The axis of the capsule: 0 x, 1 y, 2 z.
        /// </summary>
        public int direction { get; set; } = 1;

        internal override Bounds ComputeBounds()
        {
            Vector3 size = Vector3.one * (2f * radius);
            size[direction] = Math.Max(height, 2f * radius);
            return Box(center, size);
        }
    }

    public partial class CharacterController : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        internal override Bounds ComputeBounds()
        {
            return Box(center, new Vector3(2f * radius, Math.Max(height, 2f * radius), 2f * radius));
        }
    }

    /// <summary>
    /// What a collision message carries: the other collider and the contacts.
    /// </summary>
    public partial class Collision
    {
        private readonly Collider _Collider;
        private readonly ContactPoint[] _Contacts;

        public Collision(Collider other, ContactPoint[] contacts)
        {
            _Collider = other;
            _Contacts = contacts != null ? contacts : new ContactPoint[0];
        }

        public Collider collider { get { return _Collider; } }

        public GameObject gameObject { get { return _Collider != null ? _Collider.gameObject : null; } }

        public ContactPoint[] contacts { get { return _Contacts; } }
    }

    public partial struct ContactPoint
    {
        private readonly Vector3 _Point;
        private readonly Vector3 _Normal;
        private readonly Collider _OtherCollider;

        public ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
        {
            _Point = point;
            _Normal = normal;
            _OtherCollider = otherCollider;
        }

        public Vector3 point { get { return _Point; } }

        public Vector3 normal { get { return _Normal; } }

        public Collider otherCollider { get { return _OtherCollider; } }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; set; }

        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }
    }
}
