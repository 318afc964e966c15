// Stand-in for the Unity engine's physics, plain: every collider is a sphere at its transform; the character
// controller moves on a flat floor at y = 0 and sends OnTriggerEnter to the triggers it comes to overlap; particles
// touch the solid colliders their path passes within reach of.
using System;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        public float radius = 0.5f;
        public bool isTrigger;

        public Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return d.magnitude <= radius ? position : transform.position + d.normalized * radius;
        }

        internal bool Overlaps(Collider other, Vector3 at) { return Vector3.Distance(at, other.transform.position) < radius + other.radius; }
    }

    public class SphereCollider : Collider { }

    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            if (!enabled) return;
            Vector3 from = transform.position;
            Vector3 to = from + motion;
            if (to.y < 0) to.y = 0;
            transform.position = to;
            foreach (Collider t in Object.FindObjectsOfType<Collider>())
                if (t.isTrigger && t.enabled && t != this && !Overlaps(t, from) && Overlaps(t, to))
                {
                    Host.Send(t.gameObject, "OnTriggerEnter", this);
                    Host.Send(gameObject, "OnTriggerEnter", t);
                }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collision
    {
        public Collider collider;
        public Collision(Collider collider) { this.collider = collider; }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            // The default mask is -1, so every layer is hit, while Unity's default mask leaves out
            // the Ignore Raycast layer.
            return Raycast(origin, direction, out hitInfo, maxDistance, -1);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 oc = origin - c.transform.position;
                float b = Vector3.Dot(oc, d), q = oc.sqrMagnitude - c.radius * c.radius;
                if (q <= 0 || b * b - q < 0) continue;
                float t = -b - (float)Math.Sqrt(b * b - q);
                if (t < 0 || t > maxDistance) continue;
                maxDistance = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
            }
            return found;
        }

        // the solid collider of another root that the path from..to comes nearest to first, within its radius
        internal static Collider Touching(Vector3 from, Vector3 to, Transform ownRoot)
        {
            Collider nearest = null;
            float first = float.MaxValue;
            Vector3 d = to - from;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || c.isTrigger || c.transform.root == ownRoot) continue;
                float t = d.sqrMagnitude > 0 ? Mathf.Clamp(Vector3.Dot(c.transform.position - from, d) / d.sqrMagnitude, 0, 1) : 0;
                if (Vector3.Distance(from + d * t, c.transform.position) <= c.radius && t < first)
                {
                    first = t;
                    nearest = c;
                }
            }
            return nearest;
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetCollisionEvents(ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            Collider c = go.GetComponent<Collider>();
            collisionEvents[0].intersection = c ? c.ClosestPoint(ps.transform.position) : go.transform.position;
            // Exactly one event is always written and 1 returned, so an empty array throws, while
            // Unity writes as many events as the particles had with go and returns that count.
            return 1;
        }
    }
}
