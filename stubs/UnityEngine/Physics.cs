// Stand-in for UnityEngine's colliders and Physics.Raycast (the engine cannot run here): a ray is tested
// against the enabled capsule and box colliders of active scene objects, in each collider's local space.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's colliders report hits only through the physics engine; in this stub each collider
    /// type does its own ray test, and a plain Collider never reports a hit.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        // Distance along the local ray o + d*t to the first hit, or null; a ray starting inside misses.
        internal virtual float? Intersect(Vector3 o, Vector3 d) => null;
    }

    // Y-axis capsule.
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;

        internal override float? Intersect(Vector3 o, Vector3 d)
        {
            float h = Math.Max(0, height / 2 - radius);
            Vector3 m = o - center;
            float cy = Math.Clamp(m.y, -h, h);
            if (m.x * m.x + (m.y - cy) * (m.y - cy) + m.z * m.z <= radius * radius) return null;
            float best = float.PositiveInfinity;
            float a = d.x * d.x + d.z * d.z;
            if (a > 1e-12f)
            {
                float b = m.x * d.x + m.z * d.z, c = m.x * m.x + m.z * m.z - radius * radius, disc = b * b - a * c;
                if (disc >= 0)
                {
                    float t = (-b - (float)Math.Sqrt(disc)) / a;
                    if (t >= 0 && Math.Abs(m.y + t * d.y) <= h) best = t;
                }
            }
            Sphere(m - new Vector3(0, h, 0), d, ref best);
            Sphere(m + new Vector3(0, h, 0), d, ref best);
            return best < float.PositiveInfinity ? best : (float?)null;
        }

        void Sphere(Vector3 m, Vector3 d, ref float best)
        {
            float a = Vector3.Dot(d, d), b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - radius * radius, disc = b * b - a * c;
            if (disc < 0) return;
            float t = (-b - (float)Math.Sqrt(disc)) / a;
            if (t >= 0 && t < best) best = t;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override float? Intersect(Vector3 o, Vector3 d)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] oo = { o.x - center.x, o.y - center.y, o.z - center.z }, dd = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-12f)
                {
                    if (Math.Abs(oo[i]) > hs[i]) return null;
                    continue;
                }
                float t1 = (-hs[i] - oo[i]) / dd[i], t2 = (hs[i] - oo[i]) / dd[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far && near >= 0 ? near : (float?)null;
        }
    }

    public static class Physics
    {
        /// <summary>
        /// Only the collider and point of hitInfo are set; Unity's RaycastHit also gives distance,
        /// normal and other fields.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.PositiveInfinity;
            foreach (GameObject go in Engine.objects)
            {
                if (go.IsDestroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (!(c is Collider col) || !col.enabled) continue;
                    Transform t = go.transform;
                    Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
                    float? s = col.Intersect(o, d);
                    if (s == null) continue;
                    Vector3 p = t.TransformPoint(o + d * s.Value);
                    float dist = Vector3.Distance(p, ray.origin);
                    if (dist <= maxDistance && dist < best)
                    {
                        best = dist;
                        hitInfo.collider = col;
                        hitInfo.point = p;
                    }
                }
            }
            return best < float.PositiveInfinity;
        }
    }
}
