// Stand-in for the Unity engine: a simple 2D physics with axis-aligned boxes, gravity, landing on
// solid colliders, trigger messages and the queries the scripts make.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public enum CapsuleDirection2D { Vertical, Horizontal }

    public struct Bounds
    {
        public Vector3 center, extents;

        public Bounds(Vector3 center, Vector3 extents) { this.center = center; this.extents = extents; }

        public Vector3 min => center - extents;
        public Vector3 max => center + extents;

        internal bool Overlaps(Bounds o) => min.x < o.max.x && max.x > o.min.x && min.y < o.max.y && max.y > o.min.y;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual Vector2 Size => Vector2.zero;

        /// <summary>
        /// The box of the collider's size and offset, scaled by the transform.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(scale, Size);
                return new Bounds(transform.position + Vector3.Scale(scale, offset), new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0) / 2);
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 Size => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        public CapsuleDirection2D direction;

        /// <summary>
        /// The capsule is handled as a plain box of this size, and direction is ignored; Unity
        /// rounds its ends along that direction.
        /// </summary>
        internal override Vector2 Size => size;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
        public float gravityScale = 1;
        public float mass = 1;
        public Vector2 centerOfMass;
        Vector2 force;

        public float linearVelocityX { get => linearVelocity.x; set => linearVelocity.x = value; }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) linearVelocity += f / mass;
            else force += f;
        }

        /// <summary>
        /// Bodies don't turn here, so a force at a point is a force.
        /// </summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(f, mode);

        /// <summary>
        /// Moves under gravity and the forces added since the last step; a falling body that comes
        /// down onto a solid collider lands on top of it, and slides there against Unity's default
        /// friction of 0.4.
        /// </summary>
        internal void Step(float dt)
        {
            Vector2 v = linearVelocity + (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            Collider2D own = GetComponents<Collider2D>().FirstOrDefault(c => c.enabled && !c.isTrigger);
            float bottom = own ? own.bounds.min.y : 0;
            transform.position += (Vector3)(v * dt);
            if (own && v.y <= 0)
            {
                foreach (Collider2D other in Physics2D.Colliders().Where(c => !c.isTrigger && c.gameObject != gameObject))
                {
                    Bounds box = own.bounds, ground = other.bounds;
                    if (box.Overlaps(ground) && bottom >= ground.max.y - 0.05f)
                    {
                        transform.position += Vector3.up * (ground.max.y - box.min.y);
                        v.y = 0;
                        float friction = 0.4f * Math.Abs(Physics2D.gravity.y * gravityScale) * dt;
                        v.x = Math.Abs(v.x) <= friction ? 0 : v.x - Math.Sign(v.x) * friction;
                    }
                }
            }
            linearVelocity = v;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform => collider?.transform;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() => touching.Clear();

        internal static Collider2D[] Colliders() => Object.FindObjectsByType<Collider2D>(FindObjectsSortMode.None).Where(c => c.enabled).ToArray();

        /// <summary>
        /// Moves the bodies, then sends trigger enter, stay and exit to both objects of each pair in
        /// which a trigger starts, keeps or stops overlapping another enabled collider.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsByType<Rigidbody2D>(FindObjectsSortMode.None)) body.Step(dt);

            Collider2D[] live = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Length; i++)
            {
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // Solid colliders that touch send no messages here, unlike Unity's
                    // OnCollisionEnter2D and related calls; they only stop falling bodies in
                    // Rigidbody2D.Step.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.bounds.Overlaps(b.bounds)) now.Add((a, b));
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(a, b, message);
                Tell(b, a, message);
            }
            foreach ((Collider2D a, Collider2D b) in touching.Where(p => !now.Contains(p)).ToArray())
            {
                Tell(a, b, "OnTriggerExit2D");
                Tell(b, a, "OnTriggerExit2D");
            }
            touching = now;
        }

        static void Tell(Collider2D self, Collider2D other, string message)
        {
            if (!self || !self.gameObject.activeInHierarchy) return;
            foreach (MonoBehaviour behaviour in self.GetComponents<MonoBehaviour>()) Host.Send(behaviour, message, other);
        }

        static bool InMask(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        static IEnumerable<Collider2D> InBox(Vector2 point, Vector2 size, int layerMask)
        {
            var box = new Bounds(point, (Vector3)size / 2);
            return Colliders().Where(c => InMask(c, layerMask) && c.bounds.Overlaps(box));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) => Colliders().Where(c =>
        {
            Bounds b = c.bounds;
            float dx = Math.Max(Math.Max(b.min.x - point.x, point.x - b.max.x), 0), dy = Math.Max(Math.Max(b.min.y - point.y, point.y - b.max.y), 0);
            return InMask(c, layerMask) && dx * dx + dy * dy <= radius * radius;
        }).ToArray();

        /// <summary>
        /// The angle is ignored and the box stays axis-aligned, unlike Unity, which rotates the box
        /// by it.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = -1) => InBox(point, size, layerMask).FirstOrDefault();

        /// <summary>
        /// Direction and angle are ignored and the capsule is tested as a box, so colliders near
        /// its corners count that Unity's rounded ends would miss.
        /// </summary>
        public static Collider2D[] OverlapCapsuleAll(Vector2 point, Vector2 size, CapsuleDirection2D direction, float angle, int layerMask = -1)
            => InBox(point, size, layerMask).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
            => Cast(origin, Vector2.zero, direction, distance, layerMask);

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1)
            => Cast(start, Vector2.zero, end - start, (end - start).magnitude, layerMask);

        /// <summary>
        /// The capsule sweeps as a box of the same size with the angle ignored, unlike Unity's
        /// rounded, rotatable capsule.
        /// </summary>
        public static RaycastHit2D CapsuleCast(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -1)
            => Cast(origin, size / 2, direction, distance, layerMask);

        /// <summary>
        /// Sweeps a box of the given half size from origin; the nearest collider met within distance
        /// is the hit. A cast that starts inside a collider hits it at once.
        /// </summary>
        static RaycastHit2D Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D();
            foreach (Collider2D c in Colliders().Where(c => InMask(c, layerMask)))
            {
                Bounds b = c.bounds;
                float enter = 0, exit = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 2; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, dir = axis == 0 ? d.x : d.y;
                    float min = (axis == 0 ? b.min.x : b.min.y) - (axis == 0 ? half.x : half.y);
                    float max = (axis == 0 ? b.max.x : b.max.y) + (axis == 0 ? half.x : half.y);
                    if (Math.Abs(dir) < 1e-6f)
                    {
                        miss |= o < min || o > max;
                        continue;
                    }
                    float t0 = (min - o) / dir, t1 = (max - o) / dir;
                    enter = Math.Max(enter, Math.Min(t0, t1));
                    exit = Math.Min(exit, Math.Max(t0, t1));
                }
                if (miss || enter > exit || enter > distance || (best.collider != null && enter >= best.distance)) continue;
                Vector2 at = origin + d * enter;
                best = new RaycastHit2D
                {
                    collider = c,
                    distance = enter,
                    point = new Vector2(Math.Clamp(at.x, b.min.x, b.max.x), Math.Clamp(at.y, b.min.y, b.max.y)),
                };
            }
            return best;
        }
    }
}
