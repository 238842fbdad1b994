// Stand-in for Unity's Collider, BoxCollider, SphereCollider, Rigidbody, Collision and ContactPoint (UnityEngine), written for PeakSuite's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        /// <summary>Every collider, in creation order; Physics sweeps the live ones.</summary>
        internal static readonly List<Collider> s_All = new List<Collider>();

        protected Collider()
        {
            s_All.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or its nearest ancestor that has one.</summary>
        public Rigidbody attachedRigidbody => gameObject != null ? gameObject.GetComponentInParent<Rigidbody>(true) : null;

        /// <summary>World-space axis-aligned bounds.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>
        /// Sweeps a sphere (radius 0 for a ray) from origin along the unit direction up to maxDistance.
        /// Starting inside: distance 0, point zero, normal against the direction.
        /// </summary>
        internal abstract bool Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance,
            out float distance, out Vector3 point, out Vector3 normal);

        internal override void Forget() => s_All.Remove(this);
    }

    /// <summary>Collides as its world-space axis-aligned box: center and size through the transform.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// The bounds here are computed even while the collider is disabled or its object inactive,
        /// unlike Unity, which then returns empty bounds.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 half = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    b.Encapsulate(transform.TransformPoint(center + corner));
                }
                return b;
            }
        }

        /// <summary>
        /// A rotated box hits like its larger world-space axis-aligned hull in this stub, unlike
        /// Unity, which collides against the oriented box.
        /// </summary>
        internal override bool Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance,
            out float distance, out Vector3 point, out Vector3 normal)
        {
            Bounds box = bounds;
            Vector3 lo = box.min, hi = box.max;
            distance = 0f;
            point = Vector3.zero;
            normal = -direction;

            Vector3 closest = Vector3.Max(lo, Vector3.Min(hi, origin));
            if ((closest - origin).sqrMagnitude <= radius * radius) return true;

            // The ray against the box grown by the radius (slab test); the contact is the box point
            // nearest the sphere's centre there.
            Vector3 glo = lo - Vector3.one * radius, ghi = hi + Vector3.one * radius;
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis], d = direction[axis];
                if (Math.Abs(d) < 1E-12f)
                {
                    if (o < glo[axis] || o > ghi[axis]) return false;
                    continue;
                }
                float t1 = (glo[axis] - o) / d, t2 = (ghi[axis] - o) / d;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = axis; }
                if (t2 < tExit) tExit = t2;
            }
            if (enterAxis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance) return false;

            Vector3 centre = origin + direction * tEnter;
            point = Vector3.Max(lo, Vector3.Min(hi, centre));
            Vector3 away = centre - point;
            if (away.sqrMagnitude > 1E-12f)
            {
                normal = away.normalized;
            }
            else
            {
                Vector3 n = Vector3.zero;
                n[enterAxis] = direction[enterAxis] > 0f ? -1f : 1f;
                normal = n;
            }
            distance = tEnter;
            return true;
        }
    }

    /// <summary>A sphere: center through the transform, radius times the largest scale axis.</summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius));

        internal override bool Sweep(Vector3 origin, float radius, Vector3 direction, float maxDistance,
            out float distance, out Vector3 point, out Vector3 normal)
        {
            Vector3 c = transform.TransformPoint(center);
            float reach = WorldRadius + radius;
            distance = 0f;
            point = Vector3.zero;
            normal = -direction;
            Vector3 m = origin - c;
            float cc = Vector3.Dot(m, m) - reach * reach;
            if (cc <= 0f) return true;
            float b = Vector3.Dot(m, direction);
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            float t = -b - (float)Math.Sqrt(disc);
            if (t > maxDistance) return false;
            Vector3 centre = origin + direction * t;
            normal = (centre - c).normalized;
            point = c + normal * WorldRadius;
            distance = t;
            return true;
        }
    }

    /// <summary>Plain body state; nothing integrates it here.</summary>
    public class Rigidbody : Component
    {
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float linearDamping { get; set; }
        public float angularDamping { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;

        public Vector3 position
        {
            get => transform.position;
            // The transform moves at once in this stub, unlike Unity, where setting
            // Rigidbody.position or rotation updates the transform only after the next physics
            // step.
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    /// <summary>A contact report; the game's stand-in builds one where its flight touches a collider.</summary>
    public class Collision
    {
        private readonly ContactPoint[] m_Contacts;

        /// <param name="collider">The collider that was hit.</param>
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            m_Contacts = contacts ?? Array.Empty<ContactPoint>();
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        /// <summary>
        /// This is always the hit collider's object here (and transform below is its transform),
        /// unlike Unity, which gives the attached Rigidbody's object and transform when there is
        /// one.
        /// </summary>
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public int contactCount => m_Contacts.Length;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();

        public ContactPoint GetContact(int index) => m_Contacts[index];
    }
}
