// Stand-in for UnityEngine.Physics2D, RaycastHit2D and Collision2D (the Unity engine is not on this machine): queries answered by real geometry over the live 2D colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // Overlap results come in order of increasing z of the collider's object, as Unity documents.
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Overlap(layerMask, s => s.Contains(point));

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
            OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape2D circle = Shape2D.Circle(point, radius);
            return Overlap(layerMask, s => s.Overlaps(circle));
        }

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Shape2D box = Shape2D.Box(point, size, angle);
            return Overlap(layerMask, s => s.Overlaps(box));
        }

        // Cast results come nearest first.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0f, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, 0f, direction, distance, layerMask);

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, radius, direction, distance, layerMask).FirstOrDefault();
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
            Cast(origin, radius, direction, distance, layerMask);

        // Which layers a layer's colliders touch (trigger and collision messages); kept symmetric as Unity's matrix is.
        public static void SetLayerCollisionMask(int layer, int layerMask)
        {
            for (int other = 0; other < 32; other++) IgnoreLayerCollision(layer, other, (layerMask & (1 << other)) == 0);
        }
        public static int GetLayerCollisionMask(int layer) => World2D.layerMasks[layer];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { World2D.layerMasks[layer1] &= ~(1 << layer2); World2D.layerMasks[layer2] &= ~(1 << layer1); }
            else { World2D.layerMasks[layer1] |= 1 << layer2; World2D.layerMasks[layer2] |= 1 << layer1; }
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (World2D.layerMasks[layer1] & (1 << layer2)) == 0;

        static Collider2D[] Overlap(int layerMask, Func<Shape2D, bool> test) =>
            World2D.Candidates(layerMask)
                .Where(x => test(x.shape))
                .OrderBy(x => x.collider.transform.position.z)
                .Select(x => x.collider).ToArray();

        static RaycastHit2D[] Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
            if (distance < 0f) distance = 0f;
            var hits = new List<RaycastHit2D>();
            foreach (var (col, shape) in World2D.Candidates(layerMask))
                if (shape.Cast(origin, d, radius, distance, out float dist, out Vector2 point, out Vector2 normal))
                    hits.Add(new RaycastHit2D(col, point, normal, dist, origin + d * dist));
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }

    public struct RaycastHit2D
    {
        Collider2D m_Collider;
        Vector2 m_Point, m_Normal, m_Centroid;
        /// <summary>
        /// This stub keeps no fraction of the cast distance, which Unity's RaycastHit2D also
        /// reports alongside distance.
        /// </summary>
        float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, Vector2 centroid)
        {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance; m_Centroid = centroid;
        }

        public Collider2D collider => m_Collider;
        public Vector2 point => m_Point;
        public Vector2 normal => m_Normal;
        public float distance => m_Distance;
        public Vector2 centroid => m_Centroid;
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        // The body's transform when the collider has a body, else the collider's (Unity's rule).
        public Transform transform
        {
            get
            {
                Rigidbody2D body = rigidbody;
                if (body != null) return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    // The argument of OnCollisionEnter2D/Exit2D, seen from one of the two colliders.
    public class Collision2D
    {
        /// <summary>
        /// This stub keeps only the two colliders and their relative velocity, while Unity's
        /// Collision2D also carries the contact points (contacts, contactCount, GetContact).
        /// </summary>
        internal Collider2D self, other;
        internal Vector2 relative;

        public Collider2D collider => other;
        public Collider2D otherCollider => self;
        public Rigidbody2D rigidbody => other != null ? other.attachedRigidbody : null;
        public Rigidbody2D otherRigidbody => self != null ? self.attachedRigidbody : null;
        public GameObject gameObject { get { Rigidbody2D b = rigidbody; return b != null ? b.gameObject : other?.gameObject; } }
        public Transform transform => gameObject?.transform;
        public Vector2 relativeVelocity => relative;
    }
}
