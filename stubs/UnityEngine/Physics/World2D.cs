// Stand-in engine internals for Unity's 2D physics: the list of colliders, bodies and joints, and the physics step (motors, integration, trigger/collision messages).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class World2D
    {
        static readonly List<Collider2D> colliders = new List<Collider2D>();
        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly List<Joint2D> joints = new List<Joint2D>();
        internal static readonly int[] layerMasks = new int[32];
        static readonly Contacts<Collider2D> contacts = new Contacts<Collider2D>();

        static World2D()
        {
            ResetState();
            Engine.OnFixed(Step);
            Engine.OnReset(ResetState);
        }

        static void ResetState()
        {
            colliders.Clear(); bodies.Clear(); joints.Clear(); contacts.Clear();
            for (int i = 0; i < 32; i++) layerMasks[i] = ~0;
            Physics2D.gravity = new Vector2(0f, -9.81f);
        }

        internal static void Add(Collider2D c) => colliders.Add(c);
        internal static void Add(Rigidbody2D b) => bodies.Add(b);
        internal static void Add(Joint2D j) => joints.Add(j);

        // Live colliders on the mask's layers with their world shapes, in creation order.
        internal static IEnumerable<(Collider2D collider, Shape2D shape)> Candidates(int layerMask)
        {
            colliders.RemoveAll(c => c.destroyed);
            foreach (Collider2D c in colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Shape2D s = c.Shape();
                if (s != null) yield return (c, s);
            }
        }

        static bool Live(Rigidbody2D b) =>
            !b.destroyed && b.gameObject != null && !b.gameObject.isAsset && b.gameObject.activeInHierarchy && b.simulated;

        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            bodies.RemoveAll(b => b.destroyed);
            joints.RemoveAll(j => j.destroyed);
            // Velocities first (gravity, forces, drag, constraints), then motors, then poses.
            foreach (Rigidbody2D b in bodies)
            {
                if (!Live(b) || b.bodyType == RigidbodyType2D.Static) { b.movePosition = null; b.force = Vector2.zero; b.torque = 0f; continue; }
                if (b.bodyType == RigidbodyType2D.Dynamic)
                {
                    b.linearVelocity += dt * (Physics2D.gravity * b.gravityScale + b.force / b.mass);
                    b.linearVelocity *= 1f / (1f + dt * b.drag);
                    b.spin += dt * b.torque / b.Inertia * Mathf.Rad2Deg;
                    b.spin *= 1f / (1f + dt * b.angularDrag);
                }
                b.force = Vector2.zero; b.torque = 0f;
            }
            DriveMotors();

            // New poses are computed from the current ones first, then written parents first, so a body
            // under a moving body keeps its own world pose as in Unity.
            var writes = new List<(Rigidbody2D body, Vector3 position, Quaternion? rotation)>();
            foreach (Rigidbody2D b in bodies)
            {
                if (!Live(b) || b.bodyType == RigidbodyType2D.Static) continue;
                RigidbodyConstraints2D k = b.constraints;
                if ((k & RigidbodyConstraints2D.FreezePositionX) != 0) b.linearVelocity.x = 0f;
                if ((k & RigidbodyConstraints2D.FreezePositionY) != 0) b.linearVelocity.y = 0f;
                if ((k & RigidbodyConstraints2D.FreezeRotation) != 0) b.spin = 0f;
                Transform t = b.transform;
                Vector3 pos = t.position;
                bool moved = b.movePosition.HasValue || b.linearVelocity != Vector2.zero || b.spin != 0f;
                if (b.movePosition.HasValue) { Vector2 m = b.movePosition.Value; pos = new Vector3(m.x, m.y, pos.z); b.movePosition = null; }
                else pos += (Vector3)(b.linearVelocity * dt);
                Quaternion? rot = null;
                if (b.spin != 0f) rot = Quaternion.AngleAxis(b.spin * dt, Vector3.forward) * t.rotation;
                if (moved) writes.Add((b, pos, rot));
            }
            foreach (var (body, position, rotation) in writes.OrderBy(w => Depth(w.body.transform)))
            {
                body.transform.position = position;
                if (rotation.HasValue) body.transform.rotation = rotation.Value;
            }

            UpdateContacts();
        }

        static int Depth(Transform t) { int d = 0; for (; t.parent != null; t = t.parent) d++; return d; }

        // Wheel and hinge motors: the connected wheel spins at -motorSpeed relative to the body; a wheel
        // joint's body gets, along its x axis, the average of motorSpeed × wheel circumference / 360, and
        // its wheels share the body's linear velocity so they stay on it.
        static void DriveMotors()
        {
            var rolls = new Dictionary<Rigidbody2D, List<float>>();
            var wheels = new Dictionary<Rigidbody2D, List<Rigidbody2D>>();
            foreach (Joint2D j in joints)
            {
                if (!j.enabled || !j.gameObject.activeInHierarchy || j.gameObject.isAsset) continue;
                Rigidbody2D body = j.attachedRigidbody;
                if (body == null || !Live(body)) continue;
                Rigidbody2D wheel = j.connectedBody;
                float speed;
                // Unity drives these motors through its joint solver, limited by
                // motor.maxMotorTorque. This stub never reads maxMotorTorque and sets the wheel's
                // spin outright, so a motor speed of 90 on a body spinning at 10 gives the wheel a
                // spin of -80.
                if (j is WheelJoint2D w && w.useMotor) speed = w.motor.motorSpeed;
                else if (j is HingeJoint2D h && h.useMotor) speed = h.motor.motorSpeed;
                else continue;
                if (wheel != null && Live(wheel) && wheel.bodyType != RigidbodyType2D.Static)
                    wheel.spin = body.spin - speed;
                if (!(j is WheelJoint2D) || body.bodyType == RigidbodyType2D.Static) continue;
                float radius = 0.5f;
                CircleCollider2D circle = wheel != null ? wheel.GetComponentInChildren<CircleCollider2D>() : null;
                if (circle != null) radius = circle.Shape().radius;
                if (!rolls.TryGetValue(body, out var list)) { rolls[body] = list = new List<float>(); wheels[body] = new List<Rigidbody2D>(); }
                // Unity moves the body only through wheel friction against contacts, but this stub
                // writes the roll speed straight into the body's velocity along its x axis. For
                // example, motorSpeed 360 with radius 0.5 gives 360 × 2π × 0.5 / 360 = π ≈ 3.14
                // units per second, and two wheels at 360 and 0 average to about 1.57.
                list.Add(speed * 2f * Mathf.PI * radius / 360f);
                if (wheel != null) wheels[body].Add(wheel);
            }
            foreach (var pair in rolls)
            {
                Rigidbody2D body = pair.Key;
                Vector2 axis = body.transform.right;
                axis = axis.sqrMagnitude > 0f ? axis.normalized : new Vector2(1f, 0f);
                Vector2 v = body.linearVelocity;
                body.linearVelocity = v - axis * Vector2.Dot(v, axis) + axis * pair.Value.Average();
                foreach (Rigidbody2D wheel in wheels[body])
                    if (Live(wheel) && wheel.bodyType != RigidbodyType2D.Static) wheel.linearVelocity = body.linearVelocity;
            }
        }

        // Overlapping pairs of live colliders that Unity would report: different bodies, layers that collide,
        // a trigger pair needing a non-static body on one side, a collision pair a dynamic body.
        static void UpdateContacts()
        {
            var live = Candidates(~0).Select(x => (x.collider, x.shape, body: x.collider.attachedRigidbody)).ToList();
            var found = new List<(Collider2D, Collider2D, bool)>();
            for (int i = 0; i < live.Count; i++)
            {
                var a = live[i];
                bool aMoves = a.body != null && a.body.bodyType != RigidbodyType2D.Static;
                for (int j = 0; j < live.Count; j++)
                {
                    if (i == j) continue;
                    var b = live[j];
                    bool bMoves = b.body != null && b.body.bodyType != RigidbodyType2D.Static;
                    if (!aMoves || (bMoves && j < i)) continue;  // each pair once, led by a moving side
                    if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
                    if ((layerMasks[a.collider.gameObject.layer] & (1 << b.collider.gameObject.layer)) == 0) continue;
                    bool trigger = a.collider.isTrigger || b.collider.isTrigger;
                    if (!trigger && !(IsDynamic(a.body) || IsDynamic(b.body))) continue;
                    if (!a.shape.Overlaps(b.shape)) continue;
                    found.Add((a.collider, b.collider, trigger));
                }
            }
            contacts.Update(found, Send);
        }

        static bool IsDynamic(Rigidbody2D b) => b != null && b.bodyType == RigidbodyType2D.Dynamic;

        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            object arg = other;
            if (!trigger)
            {
                Rigidbody2D sb = self.attachedRigidbody, ob = other.attachedRigidbody;
                Vector2 rel = (ob != null ? ob.velocity : Vector2.zero) - (sb != null ? sb.velocity : Vector2.zero);
                arg = new Collision2D { self = self, other = other, relative = rel };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            GameObject go = self.gameObject;
            Lifecycle.Send(go, message, arg);
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && !ReferenceEquals(body.gameObject, go)) Lifecycle.Send(body.gameObject, message, arg);
        }
    }

    // Enter/Stay/Exit bookkeeping of touching pairs, shared by the 2D and 3D stand-ins.
    internal sealed class Contacts<T> where T : Object
    {
        readonly Dictionary<(int, int), (T a, T b, bool trigger)> touching = new Dictionary<(int, int), (T, T, bool)>();

        internal void Clear() => touching.Clear();

        static (int, int) Key(T a, T b) =>
            a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());

        // send(self, other, trigger, "Enter" | "Stay" | "Exit") is called for both sides of each pair.
        internal void Update(List<(T a, T b, bool trigger)> now, Action<T, T, bool, string> send)
        {
            var current = new Dictionary<(int, int), (T a, T b, bool trigger)>();
            foreach (var p in now) current[Key(p.a, p.b)] = p;
            foreach (var pair in touching.ToList())
            {
                if (current.TryGetValue(pair.Key, out var still) && still.trigger == pair.Value.trigger) continue;
                touching.Remove(pair.Key);
                send(pair.Value.a, pair.Value.b, pair.Value.trigger, "Exit");
                send(pair.Value.b, pair.Value.a, pair.Value.trigger, "Exit");
            }
            foreach (var pair in current)
            {
                var (a, b, trigger) = pair.Value;
                bool known = touching.ContainsKey(pair.Key);
                touching[pair.Key] = pair.Value;
                string phase = known ? "Stay" : "Enter";
                // Unity also sends OnCollisionStay2D on each step while two colliders keep
                // touching; this stub sends only Enter and Exit for collisions, and only trigger
                // pairs get Stay.
                if (known && !trigger) continue;  // collisions: enter and exit only
                send(a, b, trigger, phase);
                send(b, a, trigger, phase);
            }
        }
    }
}
