// Engine stand-in (UnityEngine): axis-aligned 2D boxes, the queries the game makes, and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual void GetBounds(out Vector2 min, out Vector2 max) { min = max = transform.position; }

        internal bool Usable(int layerMask)
        {
            // Trigger colliders are left out of every query here. Unity includes them by default
            // through Physics2D.queriesHitTriggers.
            return !isTrigger && Live && (layerMask & (1 << gameObject.layer)) != 0;
        }

        internal bool Live { get { return Engine.Live(this); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;

        internal override void GetBounds(out Vector2 min, out Vector2 max)
        {
            // Scale and rotation are ignored here. Unity scales the box by the transform and turns
            // it with it.
            Vector2 centre = (Vector2)transform.position + offset;
            min = centre - size * 0.5f;
            max = centre + size * 0.5f;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        internal float distance;
    }

    /// <summary>
    /// Queries skip trigger colliders, filter by layer mask (all layers when none is given), and the
    /// casts skip colliders that already hold their start.
    /// </summary>
    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>
        /// The angle argument is ignored, so the box is always swept axis-aligned. Unity turns the
        /// box by that angle.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask = -1)
        {
            List<RaycastHit2D> hits = Cast(origin, size * 0.5f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1)
        {
            List<RaycastHit2D> hits = Cast(start, Vector2.zero, end - start, Vector2.Distance(start, end), layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = -1)
        {
            return Cast(start, Vector2.zero, end - start, Vector2.Distance(start, end), layerMask).ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1)
        {
            return Cast(origin, Vector2.zero, direction, distance, layerMask).ToArray();
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = -1)
        {
            Vector2 min = new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y));
            Vector2 max = new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y));
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in Engine.colliders)
            {
                Vector2 cmin, cmax;
                c.GetBounds(out cmin, out cmax);
                if (c.Usable(layerMask) && cmin.x <= max.x && cmax.x >= min.x && cmin.y <= max.y && cmax.y >= min.y)
                    found.Add(c);
            }
            return found.ToArray();
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            foreach (Collider2D c in Engine.colliders)
            {
                Vector2 min, max;
                c.GetBounds(out min, out max);
                Vector2 nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                if (c.Usable(layerMask) && Vector2.Distance(nearest, point) <= radius)
                    return c;
            }
            return null;
        }

        /// <summary>Sweeps a box of the given half size (zero for a line) and returns the hits nearest first.</summary>
        private static List<RaycastHit2D> Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
        {
            float length = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            Vector2 dir = length > 0f ? direction * (1f / length) : Vector2.zero;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Engine.colliders)
            {
                if (!c.Usable(layerMask))
                    continue;
                Vector2 min, max;
                c.GetBounds(out min, out max);
                min -= half;
                max += half;
                // Unity by default (Physics2D.queriesStartInColliders) reports a collider that
                // holds the start, at distance zero, rather than skipping it.
                if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y)
                    continue;
                float enter = 0f, exit = distance;
                if (!Slab(origin.x, dir.x, min.x, max.x, ref enter, ref exit) || !Slab(origin.y, dir.y, min.y, max.y, ref enter, ref exit))
                    continue;
                hits.Add(new RaycastHit2D { collider = c, distance = enter });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (dir == 0f)
                return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        /// <summary>OnTriggerEnter2D on the first frame two colliders overlap, OnTriggerStay2D on every frame.</summary>
        internal static void SendTriggers()
        {
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            Collider2D[] all = Engine.colliders.ToArray();
            for (int i = 0; i < all.Length; i++)
            {
                if (!all[i].Live)
                    continue;
                Vector2 amin, amax;
                all[i].GetBounds(out amin, out amax);
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !b.Live)
                        continue;
                    Vector2 bmin, bmax;
                    b.GetBounds(out bmin, out bmax);
                    if (amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y)
                        now.Add((a, b));
                }
            }
            // No Rigidbody2D is needed on either collider here, unlike Unity. A pair that stops
            // overlapping gets no OnTriggerExit2D, which Unity would send.
            foreach ((Collider2D a, Collider2D b) in now)
            {
                string message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                Tell(a, b, message);
                Tell(b, a, message);
            }
            touching = now;
        }

        private static void Tell(Collider2D self, Collider2D other, string message)
        {
            if (!self.Live || !other.Live)
                return;
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour && ((MonoBehaviour)c).enabled)
                    Engine.Send((MonoBehaviour)c, message, other);
        }
    }
}
