// Part of the stand-in for the Unity engine: ray casts against colliders that are spheres around their objects.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public float radius = 0.5f;
        public Vector3 center = Vector3.zero;   // the sphere's centre, in the object's own axes

        internal Vector3 WorldCenter => transform.position + transform.rotation * center;
    }

    public class CapsuleCollider : Collider
    {
    }

    public struct RaycastHit
    {
        public Transform transform => collider is null ? null : collider.transform;
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    // Passed to OnCollisionEnter; nothing raises collisions in the stand-in.
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject is null ? null : gameObject.transform;
    }

    public static class Physics
    {
        // Nearest enabled collider of an active object hit within maxDistance, on a layer in layerMask.
        // A collider the ray starts inside is skipped.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0)
        {
            hitInfo = default(RaycastHit);
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude == 0f)
                return false;
            bool hit = false;
            foreach (Collider c in Engine.Components<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Vector3 m = origin - c.WorldCenter;
                float outside = Vector3.Dot(m, m) - c.radius * c.radius;
                if (outside <= 0f)
                    continue;
                float b = Vector3.Dot(m, d);
                float disc = b * b - outside;
                if (b > 0f || disc < 0f)
                    continue;
                float t = -b - (float)System.Math.Sqrt(disc);
                if (t <= maxDistance && (!hit || t < hitInfo.distance))
                {
                    hit = true;
                    hitInfo = new RaycastHit { collider = c, point = origin + d * t, distance = t };
                }
            }
            return hit;
        }
    }
}
