// Stand-in for UnityEngine.Collider2D (Unity engine, not rebuilt): plain-geometry 2D physics, shapes as world polygons.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        // The shape's corners in the object's local space, before offset.
        internal abstract Vector2[] LocalPoints();

        internal Vector2[] WorldPoints()
        {
            Vector2[] pts = LocalPoints();
            Vector2[] w = new Vector2[pts.Length];
            for (int i = 0; i < pts.Length; i++)
                w[i] = transform.TransformPoint(offset + pts[i]);
            return w;
        }

        public Bounds bounds
        {
            get
            {
                Vector2[] w = WorldPoints();
                Vector2 lo = w[0], hi = w[0];
                foreach (Vector2 p in w)
                {
                    lo = Vector2.Min(lo, p);
                    hi = Vector2.Max(hi, p);
                }
                Vector2 c = (lo + hi) * 0.5f;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), hi - lo);
            }
        }

        // The Rigidbody2D on this object or the nearest parent.
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                        return rb;
                }
                return null;
            }
        }

        // Takes part in physics and queries: active, enabled, and its body (if any) simulated.
        internal bool Live
        {
            get
            {
                if (!isActiveAndEnabled)
                    return false;
                Rigidbody2D rb = attachedRigidbody;
                return rb == null || rb.simulated;
            }
        }

        internal override void OnComponentAttached()
        {
            Physics2D.colliders.Add(this);
        }

        internal override void OnComponentDestroyed()
        {
            Physics2D.colliders.Remove(this);
        }

        // Other colliders overlapping this one's bounds, those on the same body excluded.
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            if (!Live)
                return 0;
            Bounds b = bounds;
            Rigidbody2D rb = attachedRigidbody;
            int n = 0;
            foreach (Collider2D c in Physics2D.colliders)
            {
                if (n >= results.Length)
                    break;
                if (c == this || !c.Live || !contactFilter.Passes(c) || (rb != null && c.attachedRigidbody == rb))
                    continue;
                // Only the bounding boxes are compared, so shapes that merely share box space
                // count; Unity tests the real shapes.
                if (Physics2D.Overlap(b, c.bounds))
                    results[n++] = c;
            }
            return n;
        }

        // The same into a list, which it clears first: all of them, whatever their number.
        public int OverlapCollider(ContactFilter2D contactFilter, List<Collider2D> results)
        {
            Collider2D[] all = new Collider2D[Physics2D.colliders.Count];
            int n = OverlapCollider(contactFilter, all);
            results.Clear();
            for (int i = 0; i < n; i++)
                results.Add(all[i]);
            return n;
        }

        // Exact point-in-polygon test (even-odd rule).
        public bool OverlapPoint(Vector2 point)
        {
            if (!Live)
                return false;
            Vector2[] w = WorldPoints();
            bool inside = false;
            for (int i = 0, j = w.Length - 1; i < w.Length; j = i++)
            {
                if ((w[i].y > point.y) != (w[j].y > point.y)
                    && point.x < (w[j].x - w[i].x) * (point.y - w[i].y) / (w[j].y - w[i].y) + w[i].x)
                    inside = !inside;
            }
            return inside;
        }

        // Sweeps this collider's bounds along direction; results sorted by distance.
        public int Cast(Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance, bool ignoreSiblingColliders)
        {
            if (!Live)
                return 0;
            Bounds b = bounds;
            // Unity casts the collider's actual shape, not its box.
            return Physics2D.Sweep(b.center, b.extents, direction, distance, contactFilter, this,
                ignoreSiblingColliders ? attachedRigidbody : null, results);
        }
    }
}
