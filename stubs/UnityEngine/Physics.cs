// Stand-in for the Unity engine: plain 2D physics (bodies, circle colliders, contact messages, queries).
// Not Unity's code: no gravity, no bounce or friction; forces and velocities integrate each fixed step, and
// touching solid bodies are pushed apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;
        Vector2 force;
        float torque;

        public void AddForce(Vector2 f) { force += f; }
        public void AddTorque(float t) { torque += t; }

        internal void Integrate(float dt)
        {
            velocity += force / mass * dt;
            // Torque is divided by mass here, while Unity divides it by the body's rotational
            // inertia, so the same torque turns a body in this stub at a different rate.
            angularVelocity += torque / mass * dt;
            force = Vector2.zero;
            torque = 0f;
            transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0f) transform.Rotate(0f, 0f, angularVelocity * dt, Space.World);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal virtual float Radius { get { return 0f; } }
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.gameObject.rigidbody2D != null) return t.gameObject.rigidbody2D;
                return null;
            }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override float Radius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
    }

    public class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public Rigidbody2D rigidbody;
    }

    public struct RaycastHit2D
    {
        public Vector2 point;
        public float distance;
        public Collider2D collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

        static List<Collider2D> Colliders(int layerMask)
        {
            return Host.Scene().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        internal static void Step(float dt)
        {
            foreach (GameObject g in Host.Scene().Where(g => g.activeInHierarchy))
                foreach (Rigidbody2D rb in g.components.OfType<Rigidbody2D>().ToList()) rb.Integrate(dt);

            List<Collider2D> cols = Colliders(~0);
            HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
            List<Tuple<Collider2D, Collider2D>> started = new List<Tuple<Collider2D, Collider2D>>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (Vector2.Distance(a.transform.position, b.transform.position) >= a.Radius + b.Radius) continue;
                    Tuple<Collider2D, Collider2D> pair = Tuple.Create(a, b);
                    now.Add(pair);
                    if (!touching.Contains(pair)) started.Add(pair);
                }
            touching = now;
            foreach (Tuple<Collider2D, Collider2D> p in now)
                if (!p.Item1.isTrigger && !p.Item2.isTrigger) Separate(p.Item1, p.Item2);

            // Only enter messages are sent. A pair that stops touching just drops out of touching,
            // with none of the OnCollisionExit2D, OnTriggerExit2D or Stay messages that Unity
            // sends.
            foreach (Tuple<Collider2D, Collider2D> p in started)
            {
                if (p.Item1.isTrigger || p.Item2.isTrigger)
                {
                    Host.SendToObject(p.Item1.gameObject, "OnTriggerEnter2D", p.Item2);
                    Host.SendToObject(p.Item2.gameObject, "OnTriggerEnter2D", p.Item1);
                }
                else
                {
                    Host.SendToObject(p.Item1.gameObject, "OnCollisionEnter2D", Contact(p.Item2));
                    Host.SendToObject(p.Item2.gameObject, "OnCollisionEnter2D", Contact(p.Item1));
                }
            }
        }

        /* Pushes two touching colliders' bodies apart along the line between their centres, each by its share of
         * inverse mass (no body, no move), and takes away the speed with which they approach each other */
        static void Separate(Collider2D a, Collider2D b)
        {
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            float wa = ra == null ? 0f : 1f / ra.mass, wb = rb == null ? 0f : 1f / rb.mass;
            Vector2 d = b.transform.position - a.transform.position;
            float dist = d.magnitude;
            Vector2 n = dist > 0f ? d / dist : new Vector2(0f, 1f);
            float depth = a.Radius + b.Radius - dist;
            float approach = Vector2.Dot((ra == null ? Vector2.zero : ra.velocity) - (rb == null ? Vector2.zero : rb.velocity), n);
            if (ra != null)
            {
                ra.transform.position -= (Vector3)(n * depth * wa / (wa + wb));
                if (approach > 0f) ra.velocity -= n * approach * wa / (wa + wb);
            }
            if (rb != null)
            {
                rb.transform.position += (Vector3)(n * depth * wb / (wa + wb));
                if (approach > 0f) rb.velocity += n * approach * wb / (wa + wb);
            }
        }

        static Collision2D Contact(Collider2D other)
        {
            return new Collision2D { gameObject = other.gameObject, collider = other, rigidbody = other.attachedRigidbody };
        }

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            int n = 0;
            foreach (Collider2D c in Colliders(layerMask))
                if (n < results.Length && Vector2.Distance(point, c.transform.position) < radius + c.Radius) results[n++] = c;
            return n;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            Collider2D[] one = new Collider2D[1];
            return OverlapCircleNonAlloc(point, radius, one, layerMask) > 0 ? one[0] : null;
        }

        /* The nearest circle along the ray; a ray that starts inside a circle hits it at once */
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit2D best = new RaycastHit2D { distance = Mathf.Infinity };
            Vector2 d = direction.normalized;
            foreach (Collider2D c in Colliders(layerMask))
            {
                Vector2 m = origin - (Vector2)c.transform.position;
                float b = Vector2.Dot(m, d), k = Vector2.Dot(m, m) - c.Radius * c.Radius;
                if (k > 0 && b > 0) continue;
                float disc = b * b - k;
                if (disc < 0) continue;
                float t = Math.Max(0f, -b - (float)Math.Sqrt(disc));
                if (t <= distance && t < best.distance) best = new RaycastHit2D { distance = t, point = origin + d * t, collider = c };
            }
            return best.collider == null ? new RaycastHit2D() : best;
        }
    }
}
