// Stand-in for the few 3D physics calls of the project (Physics.Raycast/OverlapSphere, Collider, BoxCollider, Rigidbody, RaycastHit, Collision; the Unity engine is not on this machine): box colliders by real geometry, bodies moved each physics step, enter/exit messages from overlapping bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            float best = maxDistance;
            bool any = false;
            foreach (Collider c in World3D.Live(layerMask))
                if (c.Raycast(ray.origin, ray.direction, best, out RaycastHit hit)) { hitInfo = hit; best = hit.distance; any = true; }
            return any;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0) =>
            World3D.Live(layerMask).Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true, m_IsTrigger;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            World3D.Add(this);
        }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => owner == null ? null : owner.GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit) { hit = default; return false; }
        /// <summary>
        /// A plain Collider has no shape in this stub: its raycast never hits, its closest point is
        /// its own position and its bounds have zero size, so Physics.Raycast finds only colliders
        /// that override these, such as BoxCollider.
        /// </summary>
        internal virtual Vector3 ClosestPoint(Vector3 p) => transform.position;
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        public override Bounds bounds
        {
            get
            {
                Vector3 h = m_Size * 0.5f;
                var b = new Bounds(transform.TransformPoint(m_Center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(m_Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z)));
                return b;
            }
        }

        // Box in local space: slab test along the local axes, converted back to world distances.
        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 o = toLocal.MultiplyPoint3x4(origin) - m_Center;
            Vector3 d = toLocal.MultiplyVector(direction);
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { m_Size.x * 0.5f, m_Size.y * 0.5f, m_Size.z * 0.5f };
            float tMin = 0f, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float oi = os[i], di = ds[i], hi = Math.Abs(hs[i]);
                if (Math.Abs(di) < 1e-9f) { if (oi < -hi || oi > hi) return false; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > tMin) { tMin = t1; axis = i; }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            Vector3 point = transform.TransformPoint(o + d * tMin + m_Center);
            float distance = (point - origin).magnitude;
            if (distance > maxDistance) return false;
            Vector3 n = Vector3.zero;
            // When the origin is inside the box, no slab raises tMin, so this reports a hit at the
            // origin with distance 0 and a zero normal; Unity's Physics.Raycast does not detect a
            // collider its origin starts inside.
            if (axis >= 0)
            {
                float s = ds[axis] > 0f ? -1f : 1f;
                n = transform.TransformDirection(axis == 0 ? new Vector3(s, 0f, 0f) : axis == 1 ? new Vector3(0f, s, 0f) : new Vector3(0f, 0f, s));
            }
            hit = new RaycastHit { m_Point = point, m_Normal = n, m_Distance = distance, m_Collider = this };
            return true;
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p) - m_Center, h = m_Size * 0.5f;
            var c = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
            return transform.TransformPoint(c + m_Center);
        }
    }

    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public float distance => m_Distance;
        public Collider collider => m_Collider;
        public Transform transform => m_Collider != null ? (m_Collider.attachedRigidbody != null ? m_Collider.attachedRigidbody.transform : m_Collider.transform) : null;
        // Only mesh colliders give texture coordinates; the stand-in's box colliders report zero, as Unity does.
        public Vector2 textureCoord => Vector2.zero;
    }

    public class Rigidbody : Component
    {
        [SerializeField] bool m_UseGravity = true, m_IsKinematic;
        [NonSerialized] internal Vector3 linearVelocity;
        [NonSerialized] internal Vector3? movePosition;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            World3D.Add(this);
        }

        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector3 velocity { get => linearVelocity; set => linearVelocity = value; }
        public void MovePosition(Vector3 position) => movePosition = position;
    }

    // The argument of OnCollisionEnter/Exit, seen from one of the two colliders.
    public class Collision
    {
        /// <summary>
        /// Unlike Unity's Collision, no contact points or impulse are kept here, only the other
        /// collider and the relative velocity.
        /// </summary>
        internal Collider other;
        internal Vector3 relative;
        public Collider collider => other;
        public Rigidbody rigidbody => other != null ? other.attachedRigidbody : null;
        public GameObject gameObject { get { Rigidbody b = rigidbody; return b != null ? b.gameObject : other?.gameObject; } }
        public Transform transform => gameObject?.transform;
        public Vector3 relativeVelocity => relative;
    }

    internal static class World3D
    {
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly Contacts<Collider> contacts = new Contacts<Collider>();
        /// <summary>
        /// Fixed in this stub, whereas Unity takes gravity from Physics.gravity, which scripts can
        /// change.
        /// </summary>
        static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        static World3D()
        {
            Engine.OnFixed(Step);
            Engine.OnReset(() => { colliders.Clear(); bodies.Clear(); contacts.Clear(); });
        }

        internal static void Add(Collider c) => colliders.Add(c);
        internal static void Add(Rigidbody b) => bodies.Add(b);

        static bool Active(Component c) => !c.destroyed && c.gameObject != null && !c.gameObject.isAsset && c.gameObject.activeInHierarchy;

        internal static IEnumerable<Collider> Live(int layerMask)
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.enabled && Active(c) && (layerMask & (1 << c.gameObject.layer)) != 0).ToArray();
        }

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            bodies.RemoveAll(b => b.destroyed);
            // Bodies move only by gravity, velocity and MovePosition, with no drag and no
            // collision response, so they pass through each other where Unity would push them
            // apart; the pass below only reports overlaps.
            foreach (Rigidbody b in bodies)
            {
                if (!Active(b)) continue;
                if (!b.isKinematic && b.useGravity) b.linearVelocity += gravity * dt;
                if (b.movePosition.HasValue) { b.transform.position = b.movePosition.Value; b.movePosition = null; }
                else if (!b.isKinematic && b.linearVelocity != Vector3.zero) b.transform.position += b.linearVelocity * dt;
            }

            // Touching = world bounds overlap. Trigger pairs need a body on one side, collision pairs a non-kinematic body.
            var live = Live(~0).Select(c => (c, bounds: c.bounds, body: c.attachedRigidbody)).ToList();
            var found = new List<(Collider, Collider, bool)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    if (a.body == null && b.body == null) continue;
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    bool trigger = a.c.isTrigger || b.c.isTrigger;
                    if (!trigger && !((a.body != null && !a.body.isKinematic) || (b.body != null && !b.body.isKinematic))) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    found.Add((a.c, b.c, trigger));
                }
            contacts.Update(found, Send);
        }

        static void Send(Collider self, Collider other, bool trigger, string phase)
        {
            // Stay messages are dropped in this stub, while Unity sends OnTriggerStay and
            // OnCollisionStay on every physics step the contact lasts.
            if (phase == "Stay") return;
            object arg = other;
            if (!trigger)
            {
                Rigidbody sb = self.attachedRigidbody, ob = other.attachedRigidbody;
                arg = new Collision { other = other, relative = (ob != null ? ob.velocity : Vector3.zero) - (sb != null ? sb.velocity : Vector3.zero) };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            Lifecycle.Send(self.gameObject, message, arg);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, self.gameObject)) Lifecycle.Send(body.gameObject, message, arg);
        }
    }
}
