// Stand-in for UnityEngine.Physics2D (Unity engine, not rebuilt): queries, layer matrix and the fixed step, by plain geometry.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        internal static readonly List<Collider2D> colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
        static readonly int[] matrix = new int[32];
        static HashSet<long> touching = new HashSet<long>();

        static Physics2D()
        {
            for (int i = 0; i < 32; i++)
                matrix[i] = -1;
            Engine.PhysicsStep += Step;
        }

        // The layer collision matrix (a project setting; everything collides by default). Kept symmetric.
        public static int GetLayerCollisionMask(int layer)
        {
            return matrix[layer];
        }

        public static void SetLayerCollisionMask(int layer, int layerMask)
        {
            for (int i = 0; i < 32; i++)
                IgnoreLayerCollision(layer, i, (layerMask & (1 << i)) == 0);
        }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            matrix[layer1] = ignore ? matrix[layer1] & ~(1 << layer2) : matrix[layer1] | (1 << layer2);
            matrix[layer2] = ignore ? matrix[layer2] & ~(1 << layer1) : matrix[layer2] | (1 << layer1);
        }

        internal static bool Collides(int layer1, int layer2)
        {
            return (matrix[layer1] & (1 << layer2)) != 0;
        }

        internal static bool Overlap(Bounds a, Bounds b)
        {
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            Collider2D[] found = OverlapCircleAll(point, radius, layerMask);
            return found.Length > 0 ? found[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D c in colliders)
            {
                // Colliders are tested by their axis-aligned bounds, so a circle or rotated
                // collider is hit anywhere in its bounding box; Unity tests the actual shape.
                if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0
                    && ((Vector2)c.bounds.ClosestPoint(point) - point).sqrMagnitude <= radius * radius)
                    found.Add(c);
            }
            return found.ToArray();
        }

        // Fills results up to its length, nearest first; entries beyond the count are left as they were.
        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask)
        {
            ContactFilter2D filter = new ContactFilter2D { useTriggers = true, useLayerMask = true, layerMask = layerMask };
            return Sweep(origin, Vector2.zero, direction, distance, filter, null, null, results);
        }

        // A box of half size `half` moved from origin along direction up to distance (a ray when half is zero).
        internal static int Sweep(Vector2 origin, Vector2 half, Vector2 direction, float distance, ContactFilter2D filter,
            Collider2D self, Rigidbody2D sameBody, RaycastHit2D[] results)
        {
            Vector2 d = direction.normalized;
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D c in colliders)
            {
                if (c == self || !c.Live || !filter.Passes(c) || (sameBody != null && c.attachedRigidbody == sameBody))
                    continue;
                // Sweeps and raycasts also hit the bounds box rather than the collider's shape,
                // unlike Unity.
                Bounds b = c.bounds;
                Vector2 lo = (Vector2)b.min - half, hi = (Vector2)b.max + half;
                float tMin = 0f, tMax = distance;
                Vector2 normal = -d;
                bool miss = false;
                for (int k = 0; k < 2 && !miss; k++)
                {
                    if (Math.Abs(d[k]) < 1e-6f)
                    {
                        miss = origin[k] < lo[k] || origin[k] > hi[k];
                        continue;
                    }
                    float t1 = (lo[k] - origin[k]) / d[k], t2 = (hi[k] - origin[k]) / d[k];
                    if (t1 > t2)
                    {
                        float s = t1;
                        t1 = t2;
                        t2 = s;
                    }
                    if (t1 > tMin)
                    {
                        tMin = t1;
                        normal = Vector2.zero;
                        normal[k] = -Math.Sign(d[k]);
                    }
                    tMax = Math.Min(tMax, t2);
                    miss = tMin > tMax;
                }
                if (!miss)
                    hits.Add(new RaycastHit2D { collider = c, point = b.ClosestPoint(origin + d * tMin), normal = normal,
                        distance = tMin, fraction = distance > 0f ? tMin / distance : 0f });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
                results[i] = hits[i];
            return count;
        }

        static void Step()
        {
            List<Collider2D> live = new List<Collider2D>();
            List<Rigidbody2D> body = new List<Rigidbody2D>();
            foreach (Collider2D c in colliders)
            {
                if (c.Live)
                {
                    live.Add(c);
                    body.Add(c.attachedRigidbody);
                }
            }
            foreach (Rigidbody2D rb in bodies)
            {
                if (!rb.simulated || rb.bodyType != RigidbodyType2D.Dynamic || !rb.gameObject.activeInHierarchy)
                    continue;
                Vector3 start = rb.transform.position;
                rb.Integrate(Time.fixedDeltaTime);
                // Rest on the solid colliders of static, kinematic or body-less objects.
                for (int i = 0; i < live.Count; i++)
                {
                    if (body[i] != rb || live[i].isTrigger)
                        continue;
                    for (int j = 0; j < live.Count; j++)
                    {
                        // Dynamic bodies are only pushed out of static, kinematic or body-less
                        // colliders, so two dynamic bodies pass through each other here, whereas
                        // Unity makes them collide.
                        if (!live[j].isTrigger && body[j] != rb && !IsDynamic(body[j])
                            && Collides(live[i].gameObject.layer, live[j].gameObject.layer))
                            Resolve(rb, live[i], live[j], start);
                    }
                }
            }
            // Only OnTriggerEnter2D is sent; Unity also sends OnTriggerStay2D and OnTriggerExit2D,
            // and OnCollisionEnter2D for solid contacts, none of which happen in this stub.
            Triggers(live, body);
        }

        static bool IsDynamic(Rigidbody2D rb)
        {
            return rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
        }

        // Pushes the body out of o along one axis and stops its motion into o. The axis is the one it came in
        // from during this step (within a small skin, so a body standing on the ground stays on it while walking),
        // else the one of least penetration.
        static void Resolve(Rigidbody2D rb, Collider2D c, Collider2D o, Vector3 start)
        {
            Bounds a = c.bounds, b = o.bounds;
            float px = Math.Min(a.max.x - b.min.x, b.max.x - a.min.x);
            float py = Math.Min(a.max.y - b.min.y, b.max.y - a.min.y);
            if (px <= 0f || py <= 0f)
                return;
            const float skin = 0.02f;
            Vector2 moved = rb.transform.position - start;
            Vector2 pmin = (Vector2)a.min - moved, pmax = (Vector2)a.max - moved;
            bool fromY = pmin.y >= b.max.y - skin || pmax.y <= b.min.y + skin;
            bool fromX = pmin.x >= b.max.x - skin || pmax.x <= b.min.x + skin;
            Vector2 push = Vector2.zero;
            // Only axis-aligned pushes are made and no bounce is applied, whereas Unity resolves
            // contacts along the shapes' real normals and uses the material's bounciness.
            if (fromY || (!fromX && py <= px))
                push.y = a.center.y >= b.center.y ? b.max.y - a.min.y : b.min.y - a.max.y;
            else
                push.x = a.center.x >= b.center.x ? b.max.x - a.min.x : b.min.x - a.max.x;
            rb.transform.position += (Vector3)push;
            if (push.x * rb.velocity.x < 0f)
                rb.velocity.x = 0f;
            if (push.y * rb.velocity.y < 0f)
            {
                // Friction of the default material (0.4): a body stopped on top loses sideways speed with the fall it stops.
                if (push.y > 0f)
                    rb.velocity.x = Mathf.MoveTowards(rb.velocity.x, 0f, -0.4f * rb.velocity.y);
                rb.velocity.y = 0f;
            }
        }

        // OnTriggerEnter2D to both objects when a trigger pair starts to overlap. As Unity (Box2D), a pair needs a
        // dynamic body on one side, two different bodies, and layers that collide.
        static void Triggers(List<Collider2D> live, List<Rigidbody2D> body)
        {
            Bounds[] bb = new Bounds[live.Count];
            for (int i = 0; i < live.Count; i++)
                bb[i] = live[i].bounds;
            HashSet<long> now = new HashSet<long>();
            List<Collider2D> enter = new List<Collider2D>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || (!IsDynamic(body[i]) && !IsDynamic(body[j])) || body[i] == body[j]
                        || !Collides(a.gameObject.layer, b.gameObject.layer) || !Overlap(bb[i], bb[j]))
                        continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    long key = ((long)Math.Min(ia, ib) << 32) | (uint)Math.Max(ia, ib);
                    if (now.Add(key) && !touching.Contains(key))
                    {
                        enter.Add(a);
                        enter.Add(b);
                    }
                }
            }
            touching = now;
            for (int k = 0; k < enter.Count; k += 2)
            {
                enter[k].gameObject.SendMessage("OnTriggerEnter2D", enter[k + 1], SendMessageOptions.DontRequireReceiver);
                enter[k + 1].gameObject.SendMessage("OnTriggerEnter2D", enter[k], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
