// Stand-in for UnityEngine's 2D physics: no forces or rigid-body simulation; queries are answered
// geometrically from box and circle colliders at their transforms, and trigger and collision
// callbacks fire when two colliders (one with a Rigidbody2D) start or stop overlapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool simulated { get; set; } = true;
        public RigidbodyType2D bodyType { get; set; }
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints2D constraints { get; set; }
        public Vector2 position { get { return transform.position; } }
        /// <summary>
        /// Moves the transform at once in this stub, unlike Unity, which moves the body during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which adds the force to the body for the
        /// physics simulation. velocity, gravityScale and mass are stored here but never move the
        /// body either.
        /// </summary>
        public void AddForce(Vector2 force) { }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { Vector3 s = transform.lossyScale; return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y); } }
        /// <summary>Half extents of the shape in world units, grown by r.</summary>
        internal abstract Vector2 Half(float r);
        internal abstract bool Circle { get; }
        internal abstract float Radius { get; }
        public Bounds bounds { get { Vector2 h = Half(0); return new Bounds(Center, new Vector3(h.x * 2, h.y * 2, 0)); } }
        public bool OverlapPoint(Vector2 p) { return Physics2D.Contains(this, p, 0f); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool Circle { get { return false; } }
        internal override float Radius { get { return 0f; } }
        /// <summary>
        /// Transform rotation is ignored here, so boxes stay axis-aligned in world space. Unity
        /// turns the box with its transform.
        /// </summary>
        internal override Vector2 Half(float r) { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2 + r, Math.Abs(size.y * s.y) / 2 + r); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override bool Circle { get { return true; } }
        internal override float Radius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override Vector2 Half(float r) { return new Vector2(Radius + r, Radius + r); }
    }

    /// <summary>
    /// These three are boxes of the inherited size here. In Unity each has its own shape and
    /// derives from Collider2D directly.
    /// </summary>
    public class PolygonCollider2D : BoxCollider2D { }
    public class CapsuleCollider2D : BoxCollider2D { }
    public class EdgeCollider2D : BoxCollider2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = ~0;
        public static bool queriesHitTriggers { get; set; } = true;
        public static bool queriesStartInColliders { get; set; } = true;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { touching.Clear(); }

        static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            return Runtime.FindAll<Collider2D>(false).Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));
        }

        internal static bool Contains(Collider2D c, Vector2 p, float r)
        {
            Vector2 d = p - c.Center;
            if (c.Circle) return d.magnitude <= c.Radius + r;
            Vector2 h = c.Half(0);
            float dx = Math.Max(Math.Abs(d.x) - h.x, 0f), dy = Math.Max(Math.Abs(d.y) - h.y, 0f);
            return dx * dx + dy * dy <= r * r;
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a.Circle) return Contains(b, a.Center, a.Radius);
            if (b.Circle) return Contains(a, b.Center, b.Radius);
            Vector2 d = a.Center - b.Center, ha = a.Half(0), hb = b.Half(0);
            return Math.Abs(d.x) <= ha.x + hb.x && Math.Abs(d.y) <= ha.y + hb.y;
        }

        /// <summary>Distance along the ray (unit dir) at which a circle of radius r first touches c, or -1.</summary>
        static float Cast(Collider2D c, Vector2 origin, Vector2 dir, float r, float max)
        {
            if (Contains(c, origin, r)) return 0f;
            Vector2 o = origin - c.Center;
            if (c.Circle)
            {
                float R = c.Radius + r, b = Vector2.Dot(o, dir), q = o.sqrMagnitude - R * R, disc = b * b - q;
                if (disc < 0f) return -1f;
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0f && t <= max ? t : -1f;
            }
            // Slabs of the box grown by r (its corners taken square).
            Vector2 h = c.Half(r);
            float tmin = 0f, tmax = max;
            for (int axis = 0; axis < 2; axis++)
            {
                float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? dir.x : dir.y, ha = axis == 0 ? h.x : h.y;
                if (Math.Abs(da) < 1e-8f) { if (Math.Abs(oa) > ha) return -1f; continue; }
                float t1 = (-ha - oa) / da, t2 = (ha - oa) / da;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return -1f;
            }
            return tmin;
        }

        static RaycastHit2D[] CastAll(Vector2 origin, float r, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            // Casts stop at 1000 units in this stub; Unity has no such cap on an infinite or long
            // distance.
            if (float.IsInfinity(distance) || distance > 1000f) distance = 1000f;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                Vector2 h = c.Half(r);
                // Skip what the ray's box cannot reach.
                Vector2 end = origin + dir * distance, ctr = c.Center;
                if (ctr.x + h.x < Math.Min(origin.x, end.x) || ctr.x - h.x > Math.Max(origin.x, end.x) ||
                    ctr.y + h.y < Math.Min(origin.y, end.y) || ctr.y - h.y > Math.Max(origin.y, end.y)) continue;
                float t = Cast(c, origin, dir, r, distance);
                if (t < 0f || (t == 0f && !queriesStartInColliders)) continue;
                // The normal here is always the reverse of the cast direction. Unity gives the
                // surface normal at the hit point.
                hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t, fraction = distance > 0 ? t / distance : 0, normal = -dir });
            }
            return hits.OrderBy(hh => hh.distance).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return CastAll(origin, 0f, direction, distance, layerMask).FirstOrDefault(); }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask) { return CastAll(origin, 0f, direction, distance, layerMask); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction) { return CircleCast(origin, radius, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) { return CircleCast(origin, radius, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) { return CastAll(origin, radius, direction, distance, layerMask).FirstOrDefault(); }
        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) { return CastAll(origin, radius, direction, distance, layerMask); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) { return Colliders(layerMask).Where(c => Contains(c, point, radius)).ToArray(); }
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) { return OverlapCircleAll(point, radius, layerMask).FirstOrDefault(); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return Colliders(layerMask).FirstOrDefault(c => Contains(c, point, 0f)); }
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB) { return OverlapArea(pointA, pointB, DefaultRaycastLayers); }
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask) { return OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault(); }
        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            Vector2 ctr = (min + max) / 2, half = (max - min) / 2;
            return Colliders(layerMask).Where(c =>
            {
                Vector2 d = c.Center - ctr, h = c.Half(0);
                return Math.Abs(d.x) <= half.x + h.x && Math.Abs(d.y) <= half.y + h.y;
            }).ToArray();
        }
        /// <summary>
        /// Does nothing here, unlike Unity, which stops contacts between colliders on the two
        /// layers.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { }

        /// <summary>After LateUpdate: Enter and Exit messages for pairs that started or stopped overlapping.</summary>
        internal static void Step()
        {
            List<Collider2D> all = Runtime.FindAll<Collider2D>(false).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject || a.attachedRigidbody == null && b.attachedRigidbody == null) continue;
                    if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
                    if (Overlap(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            // Only Enter and Exit messages are sent in this stub. Unity also sends Stay messages
            // every physics step while a contact lasts. Unity also pushes overlapping non-trigger
            // bodies apart, which never happens here.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Send(pair.Item1, pair.Item2, "Enter");
            foreach (var pair in touching.Where(p => !now.Contains(p) || !p.Item1 || !p.Item2).ToList()) Send(pair.Item1, pair.Item2, "Exit");
            touching = now;
        }

        static void Send(Collider2D a, Collider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                if (!self || self.gameObject.destroyed) continue;
                object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
                foreach (Component c in self.gameObject.GetComponents<MonoBehaviour>())
                    if (((Behaviour)c).enabled || trigger) Runtime.Call(c, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
            }
        }
    }
}
