// Stand-in for the Unity engine (UnityEngine 2D physics): plain gravity on non-kinematic bodies, no collision response,
// point raycasts against collider boxes and OnCollisionEnter2D when two boxes start to overlap.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each step moves active non-kinematic bodies by gravity, then sends a collision to both game
    /// objects on the step two live boxes, at least one on a dynamic body, first overlap.
    /// </summary>
    public class Rigidbody2D : Component
    {
        [field: SerializeField] public bool isKinematic { get; set; }
        [field: SerializeField] public Vector2 velocity { get; set; }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>Box in world units: position ± |localScale| / 2 × size, extents swapped at 90° and 270° about z.</summary>
        internal bool Box(out float cx, out float cy, out float hx, out float hy)
        {
            var t = transform;
            var p = t.position;
            var s = t.localScale;
            var size = this is BoxCollider2D box ? box.size : Vector2.one;
            cx = p.x;
            cy = p.y;
            hx = Math.Abs(s.x) * size.x / 2;
            hy = Math.Abs(s.y) * size.y / 2;
            // Other angles leave the box axis-aligned, while Unity turns it with the object: at
            // 45° the extents stay unrotated.
            float r = t.localEulerAngles.z % 180f;
            if (Math.Abs(r - 90f) < 1f)
            {
                float h = hx;
                hx = hy;
                hy = h;
            }
            return enabled && !destroyed && gameObject.activeInHierarchy;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [field: SerializeField] public Vector2 size { get; set; } = Vector2.one;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider is null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return !(hit.collider is null); }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        /// <summary>A point query: the last added active collider whose box holds origin (direction is not used).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            foreach (var c in StandIn.physics)
            {
                if (c is Collider2D col && col.Box(out var x, out var y, out var hx, out var hy)
                    && Math.Abs(origin.x - x) <= hx && Math.Abs(origin.y - y) <= hy)
                {
                    hit = new RaycastHit2D { collider = col };
                }
            }
            return hit;
        }

        internal static void Step(float dt)
        {
            var live = new List<Collider2D>();
            foreach (var c in StandIn.physics.ToArray())
            {
                if (c is Rigidbody2D body && !body.isKinematic && !body.destroyed && body.gameObject.activeInHierarchy)
                {
                    var v = body.velocity;
                    // Only the y part of gravity is used, with no gravity scale or drag, so unlike
                    // Unity a sideways gravity.x never moves anything.
                    v.y += gravity.y * dt;
                    body.velocity = v;
                    body.transform.position += new Vector3(v.x * dt, v.y * dt, 0);
                }
                else if (c is Collider2D col && col.Box(out _, out _, out _, out _))
                {
                    live.Add(col);
                }
            }
            var boxes = new float[live.Count, 4];
            for (int i = 0; i < live.Count; i++)
            {
                live[i].Box(out boxes[i, 0], out boxes[i, 1], out boxes[i, 2], out boxes[i, 3]);
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            var started = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (Math.Abs(boxes[i, 0] - boxes[j, 0]) < boxes[i, 2] + boxes[j, 2] - 1e-4f
                        && Math.Abs(boxes[i, 1] - boxes[j, 1]) < boxes[i, 3] + boxes[j, 3] - 1e-4f
                        && (Dynamic(live[i]) || Dynamic(live[j])))
                    {
                        var pair = (live[i], live[j]);
                        now.Add(pair);
                        if (!touching.Contains(pair))
                        {
                            started.Add(pair);
                        }
                    }
                }
            }
            touching.Clear();
            touching.UnionWith(now);
            foreach (var (a, b) in started)
            {
                StandIn.SendCollision(a.gameObject, new Collision2D { collider = b });
                StandIn.SendCollision(b.gameObject, new Collision2D { collider = a });
            }
        }

        static bool Dynamic(Collider2D c)
        {
            var body = c.GetComponent<Rigidbody2D>();
            return !(body is null) && !body.isKinematic;
        }
    }
}
