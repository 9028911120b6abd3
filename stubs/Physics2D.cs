// Stand-in for the Unity engine's 2D physics (UnityEngine): bodies, box colliders, ray and circle
// queries, and the physics step of the frame loop. Every collider is an axis-aligned box.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public float gravityScale = 1;
        internal Vector2 force;

        // Force mode: at the next physics step the velocity changes by force / mass x the fixed step.
        public void AddForce(Vector2 value) => force += value;
    }

    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;
        public bool isTrigger;

        internal Vector2 Min => (Vector2)transform.position + offset - size / 2;
        internal Vector2 Max => (Vector2)transform.position + offset + size / 2;
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        // True when the ray hit.
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const float FixedStep = 0.02f;
        public static Vector2 gravity = new Vector2(0, -9.81f);

        // The nearest collider on a layer in the mask; an origin inside a collider hits it at the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) =>
            RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();

        // Every collider on the ray, nearest first.
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Colliders(layerMask))
            {
                float enter = 0, exit = distance;
                if (Slab(origin.x, direction.x, c.Min.x, c.Max.x, ref enter, ref exit) &&
                    Slab(origin.y, direction.y, c.Min.y, c.Max.y, ref enter, ref exit))
                    hits.Add(new RaycastHit2D { collider = c, point = origin + direction * enter, distance = enter });
            }

            return hits.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => (new Vector2(Mathf.Clamp(point.x, c.Min.x, c.Max.x),
                Mathf.Clamp(point.y, c.Min.y, c.Max.y)) - point).magnitude <= radius).ToArray();

        private static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.All<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0);

        private static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(direction) < 1e-6f) return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }

        // Gravity, forces and velocity; a body falling onto the top of a solid collider rests there,
        // and a body overlapping a trigger is sent OnTriggerStay2D.
        internal static void Step(float deltaTime)
        {
            foreach (var body in Engine.All<Rigidbody2D>())
            {
                var own = body.GetComponent<Collider2D>();
                float bottom = own.Min.y;
                body.velocity += gravity * body.gravityScale * deltaTime + body.force / body.mass * FixedStep;
                body.force = Vector2.zero;
                body.transform.position += (Vector3)(body.velocity * deltaTime);
                foreach (var c in Engine.All<Collider2D>())
                {
                    if (c == own || own.Min.x > c.Max.x || own.Max.x < c.Min.x || own.Min.y > c.Max.y || own.Max.y < c.Min.y) continue;
                    if (c.isTrigger)
                    {
                        body.gameObject.Broadcast("OnTriggerStay2D", c);
                    }
                    else if (body.velocity.y <= 0 && bottom >= c.Max.y - 1e-3f)
                    {
                        body.transform.position += Vector3.up * (c.Max.y - own.Min.y);
                        body.velocity.y = 0;
                    }
                }
            }
        }
    }
}
