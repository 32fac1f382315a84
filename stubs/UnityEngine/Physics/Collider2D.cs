// Stand-in for Unity's 2D colliders (the Unity engine is not on this machine): real world-space shapes for the stand-in's physics queries and trigger messages.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Each collider registers with World2D when attached and gives its outline as a world-space
    /// Shape2D built through World, which is read only while Live holds; the base class has no
    /// shape, so its bounds shrink to the transform's position.
    /// </summary>
    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;
        [SerializeField] PhysicsMaterial2D m_Material;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            World2D.Add(this);
        }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }
        public Rigidbody2D attachedRigidbody => owner == null ? null : owner.GetComponentInParent<Rigidbody2D>();

        public Bounds bounds
        {
            get
            {
                Shape2D s = Shape();
                float z = transform.position.z;
                if (s == null) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds();
                b.SetMinMax(new Vector3(s.min.x, s.min.y, z), new Vector3(s.max.x, s.max.y, z));
                return b;
            }
        }

        // Takes part in queries and contacts: enabled, on an active scene object, its body simulated.
        internal bool Live
        {
            get
            {
                if (destroyed || owner == null || owner.destroyed || owner.isAsset || !enabled || !owner.activeInHierarchy) return false;
                Rigidbody2D body = attachedRigidbody;
                return body == null || body.simulated;
            }
        }

        internal virtual Shape2D Shape() => null;

        // Local point (offset applied) to world space: position, rotation and lossy scale of the transform.
        internal Vector2 World(Vector2 local) => transform.TransformPoint(new Vector3(local.x + m_Offset.x, local.y + m_Offset.y, 0f));
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override Shape2D Shape()
        {
            Vector2 h = m_Size * 0.5f;
            return Shape2D.Polygon(new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(new Vector2(h.x, h.y)), World(new Vector2(-h.x, h.y)) });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] float m_Radius = 0.5f;
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override Shape2D Shape()
        {
            Vector3 s = transform.lossyScale;
            return Shape2D.Circle(World(Vector2.zero), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Without a sprite Unity starts from a small default shape; here a unit square.
        [SerializeField] Vector2[] m_Points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }

        internal override Shape2D Shape()
        {
            var world = new Vector2[m_Points.Length];
            for (int i = 0; i < world.Length; i++) world[i] = World(m_Points[i]);
            return Shape2D.Polygon(world);
        }
    }

    /// <summary>
    /// Unlike Unity's PhysicsMaterial2D, which has friction and bounciness properties, this class
    /// has neither and carries only a name.
    /// </summary>
    public class PhysicsMaterial2D : Object
    {
        public PhysicsMaterial2D() { }
        public PhysicsMaterial2D(string name) { this.name = name; }
    }
}
