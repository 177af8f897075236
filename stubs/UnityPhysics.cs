// Stand-in for the Unity engine (headless): plain 2D physics. Boxes stay axis-aligned; bodies
// integrate forces, drag and velocity each fixed step; overlaps send the trigger and collision
// messages; a static solid collider stops a body.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public struct LayerMask
    {
        internal static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        public static int NameToLayer(string layerName)
        {
            return s_names.Where(x => x.Value == layerName).Select(x => x.Key).DefaultIfEmpty(-1).First();
        }

        public static int GetMask(params string[] layerNames)
        {
            // A name NameToLayer does not find gives -1, and 1 << -1 sets bit 31 here; Unity's
            // GetMask leaves such names out.
            return layerNames.Aggregate(0, (mask, x) => mask | (1 << NameToLayer(x)));
        }
    }

    public class Rigidbody2D : Component
    {
        private Vector2 m_force;

        public Vector2 velocity { get; set; }

        /// <summary>
        /// Nothing in this stub reads angularVelocity, so it never turns the body, unlike Unity,
        /// which integrates it each physics step.
        /// </summary>
        public float angularVelocity { get; set; }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        /// <summary>
        /// Degrees about z, the transform's own rotation.
        /// </summary>
        public float rotation
        {
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                m_force += force;
            }
        }

        public void MoveRotation(float angle)
        {
            rotation = angle;
        }

        internal void Integrate(float dt)
        {
            // No gravity is added here, unlike Unity, which applies Physics2D.gravity times
            // gravityScale; only AddForce and drag change the velocity.
            velocity = (velocity + m_force / mass * dt) * (1f / (1f + drag * dt));
            m_force = Vector2.zero;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        private static int s_nextId;
        internal readonly int m_id = s_nextId++;

        public bool isTrigger { get; set; }

        /// <summary>
        /// Both shapes sit on the transform position with no offset or scale, and boxes ignore
        /// rotation, unlike Unity's colliders.
        /// </summary>
        internal Vector2 center { get { return transform.position; } }

        internal bool live { get { return !m_destroyed && enabled && gameObject.activeInHierarchy; } }

        /// <summary>
        /// Whether this overlaps a circle; normal points from the circle towards this.
        /// </summary>
        internal abstract bool OverlapCircle(Vector2 c, float r, out Vector2 normal, out float depth);

        internal abstract float RayDistance(Vector2 origin, Vector2 direction);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool OverlapCircle(Vector2 c, float r, out Vector2 normal, out float depth)
        {
            var d = center - c;
            float distance = d.magnitude;
            normal = distance > 1e-5f ? d / distance : Vector2.up;
            depth = radius + r - distance;
            return depth > 0f;
        }

        internal override float RayDistance(Vector2 origin, Vector2 direction)
        {
            var m = origin - center;
            float b = Vector2.Dot(m, direction);
            float c = Vector2.Dot(m, m) - radius * radius;
            float discriminant = b * b - c;
            if ((c > 0f && b > 0f) || discriminant < 0f)
            {
                return -1f;
            }
            return Mathf.Max(0f, -b - Mathf.Sqrt(discriminant));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override bool OverlapCircle(Vector2 c, float r, out Vector2 normal, out float depth)
        {
            var half = size / 2f;
            var min = center - half;
            var max = center + half;
            var closest = new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y));
            var d = c - closest;
            float distance = d.magnitude;
            if (distance > 1e-5f)
            {
                normal = -d / distance;
                depth = r - distance;
                return depth > 0f;
            }
            // The circle's centre is inside: leave by the nearest face.
            float[] gaps = { c.x - min.x, max.x - c.x, c.y - min.y, max.y - c.y };
            int nearest = Array.IndexOf(gaps, gaps.Min());
            normal = new[] { Vector2.right, -Vector2.right, Vector2.up, -Vector2.up }[nearest];
            depth = r + gaps[nearest];
            return true;
        }

        internal bool OverlapBox(BoxCollider2D other, out Vector2 normal, out float depth)
        {
            var d = center - other.center;
            float px = (size.x + other.size.x) / 2f - Mathf.Abs(d.x);
            float py = (size.y + other.size.y) / 2f - Mathf.Abs(d.y);
            normal = px < py ? new Vector2(Math.Sign(d.x) >= 0 ? 1f : -1f, 0f) : new Vector2(0f, Math.Sign(d.y) >= 0 ? 1f : -1f);
            depth = Mathf.Min(px, py);
            return px > 0f && py > 0f;
        }

        internal override float RayDistance(Vector2 origin, Vector2 direction)
        {
            var half = size / 2f;
            float[] o = { origin.x, origin.y };
            float[] d = { direction.x, direction.y };
            float[] lo = { center.x - half.x, center.y - half.y };
            float[] hi = { center.x + half.x, center.y + half.y };
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            return far < Mathf.Max(near, 0f) ? -1f : Mathf.Max(near, 0f);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }

        public GameObject gameObject { get { return collider.gameObject; } }

        public ContactPoint2D[] contacts { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        internal static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        private static Dictionary<(int, int), (Collider2D, Collider2D)> s_touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Live().Where(x => (layerMask & (1 << x.gameObject.layer)) != 0))
            {
                float t = c.RayDistance(origin, direction.normalized);
                if (t >= 0f && t <= distance && t < hit.distance)
                {
                    hit = new RaycastHit2D { collider = c, point = origin + direction.normalized * t, distance = t };
                }
            }
            return hit;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            return Live().FirstOrDefault(x => (layerMask & (1 << x.gameObject.layer)) != 0 && x.OverlapCircle(point, radius, out _, out _));
        }

        internal static void Clear()
        {
            s_colliders.Clear();
            s_bodies.Clear();
            s_touching.Clear();
        }

        private static List<Collider2D> Live()
        {
            s_colliders.RemoveAll(x => x.m_destroyed);
            return s_colliders.Where(x => x.live).ToList();
        }

        /// <summary>
        /// The normal points from b towards a.
        /// </summary>
        private static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth)
        {
            if (b is CircleCollider2D circle)
            {
                return a.OverlapCircle(circle.center, circle.radius, out normal, out depth);
            }
            if (a is CircleCollider2D)
            {
                bool overlap = Overlap(b, a, out normal, out depth);
                normal = -normal;
                return overlap;
            }
            return ((BoxCollider2D)a).OverlapBox((BoxCollider2D)b, out normal, out depth);
        }

        internal static void Step()
        {
            s_bodies.RemoveAll(x => x.m_destroyed);
            var colliders = Live();
            foreach (var body in s_bodies.Where(x => x.gameObject.activeInHierarchy))
            {
                body.Integrate(Time.fixedDeltaTime);
                var own = body.GetComponent<Collider2D>();
                if (own == null || !own.live || own.isTrigger)
                {
                    continue;
                }
                // A body is pushed out only of solid colliders without a Rigidbody2D, so two
                // bodies pass through each other; Unity also resolves contacts between bodies.
                foreach (var wall in colliders.Where(x => !x.isTrigger && x.GetComponent<Rigidbody2D>() == null))
                {
                    if (Overlap(own, wall, out var normal, out var depth))
                    {
                        body.transform.position += (Vector3)(normal * depth);
                        float into = Vector2.Dot(body.velocity, normal);
                        if (into < 0f)
                        {
                            body.velocity -= normal * into;
                        }
                    }
                }
            }

            var touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            var entered = new List<(Collider2D a, Collider2D b, Vector2 normal)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var a = colliders[i];
                    var b = colliders[j];
                    // Colliders on different objects pair up even when neither has a Rigidbody2D;
                    // Unity sends contact messages only when one of them has one.
                    if (a.gameObject != b.gameObject && Overlap(a, b, out var normal, out _))
                    {
                        var key = (a.m_id, b.m_id);
                        touching[key] = (a, b);
                        if (!s_touching.ContainsKey(key))
                        {
                            entered.Add((a, b, normal));
                        }
                    }
                }
            }
            var exited = s_touching.Where(x => !touching.ContainsKey(x.Key)).Select(x => x.Value).ToList();
            s_touching = touching;

            // Only the Enter messages and OnTriggerExit2D are sent; Unity also sends
            // OnCollisionStay2D, OnTriggerStay2D and OnCollisionExit2D.
            foreach (var (a, b, normal) in entered)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter2D", b);
                    Send(b, "OnTriggerEnter2D", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter2D", new Collision2D { collider = b, contacts = new[] { new ContactPoint2D { normal = normal } } });
                    Send(b, "OnCollisionEnter2D", new Collision2D { collider = a, contacts = new[] { new ContactPoint2D { normal = -normal } } });
                }
            }
            // A pair that ends because a collider was switched off or removed is dropped silently.
            foreach (var (a, b) in exited.Where(x => x.Item1.live && x.Item2.live && (x.Item1.isTrigger || x.Item2.isTrigger)))
            {
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
        }

        private static void Send(Collider2D to, string message, object value)
        {
            if (to.live)
            {
                to.gameObject.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
