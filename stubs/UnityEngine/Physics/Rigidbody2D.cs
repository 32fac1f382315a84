// Stand-in for UnityEngine.Rigidbody2D (the Unity engine is not on this machine): a body integrated each physics step of the stand-in (gravity, velocity, drag, MovePosition); no contact solver.
using System;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7
    }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] float m_GravityScale = 1f, m_Mass = 1f, m_LinearDrag, m_AngularDrag = 0.05f;
        [SerializeField] RigidbodyConstraints2D m_Constraints;
        [SerializeField] bool m_Simulated = true;
        [SerializeField] PhysicsMaterial2D m_Material;

        [NonSerialized] internal Vector2 linearVelocity, force;
        [NonSerialized] internal float spin, torque;              // degrees per second; torque in N·m
        [NonSerialized] internal Vector2? movePosition;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            World2D.Add(this);
        }

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static) { linearVelocity = Vector2.zero; spin = 0f; }
            }
        }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-4f); }
        public float drag { get => m_LinearDrag; set => m_LinearDrag = Math.Max(0f, value); }
        public float angularDrag { get => m_AngularDrag; set => m_AngularDrag = Math.Max(0f, value); }
        public PhysicsMaterial2D sharedMaterial { get => m_Material; set => m_Material = value; }

        public Vector2 velocity
        {
            get => linearVelocity;
            set { if (m_BodyType != RigidbodyType2D.Static) linearVelocity = value; }
        }
        public float angularVelocity
        {
            get => spin;
            set { if (m_BodyType != RigidbodyType2D.Static) spin = value; }
        }

        // Degrees around z, read from and written to the transform at once.
        public float rotation
        {
            get => transform.eulerAngles.z;
            set { Vector3 e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); }
        }

        public RigidbodyConstraints2D constraints
        {
            get => m_Constraints;
            set
            {
                m_Constraints = value;
                if ((value & RigidbodyConstraints2D.FreezePositionX) != 0) linearVelocity.x = 0f;
                if ((value & RigidbodyConstraints2D.FreezePositionY) != 0) linearVelocity.y = 0f;
                if ((value & RigidbodyConstraints2D.FreezeRotation) != 0) spin = 0f;
            }
        }
        public bool freezeRotation
        {
            get => (m_Constraints & RigidbodyConstraints2D.FreezeRotation) != 0;
            set => constraints = value ? m_Constraints | RigidbodyConstraints2D.FreezeRotation : m_Constraints & ~RigidbodyConstraints2D.FreezeRotation;
        }

        // Moves the body to the position at the next physics step.
        public void MovePosition(Vector2 position) => movePosition = position;

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForceAtPosition(f, transform.position, mode);

        // The centre of mass is taken at the body's position and its inertia as a unit disc's (mass × 0.5).
        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            Vector2 arm = position - (Vector2)transform.position;
            float t = arm.x * f.y - arm.y * f.x;
            if (mode == ForceMode2D.Impulse)
            {
                linearVelocity += f / m_Mass;
                spin += t / Inertia * Mathf.Rad2Deg;
            }
            else { force += f; torque += t; }
        }

        /// <summary>
        /// Unity derives inertia from the shapes of the attached colliders, but this stub ignores
        /// colliders and uses mass × 0.5. A body of mass 2 therefore always gets 1, and both the
        /// impulse torque here and the force torque in the world step divide by it.
        /// </summary>
        internal float Inertia => m_Mass * 0.5f;
    }
}
