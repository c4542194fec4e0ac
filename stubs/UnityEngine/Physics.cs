// Stand-in for Unity's physics queries (the Unity engine is not available here): rays are cast for real against the
// sphere and box colliders of the live scene objects, in world space.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only Raycast is here, while Unity's Physics also has SphereCast, RaycastAll, OverlapSphere
    /// and more.
    /// </summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest collider hit along the ray within maxDistance, among layers in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (var go in Engine.AllObjects())
            {
                // Trigger colliders are hit like any other, as under Unity's default settings;
                // queriesHitTriggers and QueryTriggerInteraction have no counterpart here.
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider>())
                    if (c.enabled && c.Raycast(ray, out var h, maxDistance) && (!found || h.distance < hitInfo.distance))
                    { hitInfo = h; found = true; }
            }
            return found;
        }
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Hits only from outside the collider, as Unity does.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray, out float t, out Vector3 normal) || t > maxDistance) return false;
            hitInfo = new RaycastHit { point = ray.GetPoint(t), normal = normal, distance = t, collider = this };
            return true;
        }
        /// <summary>
        /// A collider type that does not override Intersect is never hit, whereas Unity also casts
        /// against capsule, mesh and terrain colliders.
        /// </summary>
        internal virtual bool Intersect(Ray ray, out float t, out Vector3 normal) { t = 0; normal = default; return false; }
        static protected float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            t = 0; normal = default;
            var c = transform.TransformPoint(center);
            float r = radius * MaxAbs(transform.lossyScale);
            var oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
            if (q <= 0f) return false;
            float disc = b * b - q;
            if (disc < 0f || b > 0f) return false;
            t = -b - Mathf.Sqrt(disc);
            normal = (ray.GetPoint(t) - c).normalized;
            return true;
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float t, out Vector3 normal)
        {
            t = 0; normal = default;
            var rot = transform.rotation; var inv = Quaternion.Inverse(rot);
            var c = transform.TransformPoint(center);
            var s = transform.lossyScale;
            var e = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            Vector3 o = inv * (ray.origin - c), d = inv * ray.direction;
            float[] oo = { o.x, o.y, o.z }, dd = { d.x, d.y, d.z }, ee = { e.x, e.y, e.z };
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dd[i]) < 1e-12f) { if (Math.Abs(oo[i]) > ee[i]) return false; continue; }
                float t1 = (-ee[i] - oo[i]) / dd[i], t2 = (ee[i] - oo[i]) / dd[i];
                float sg = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sg = 1f; }
                if (t1 > tMin) { tMin = t1; axis = i; sign = sg; }
                if (t2 < tMax) tMax = t2;
                if (tMin > tMax) return false;
            }
            if (axis < 0 || tMin < 0f) return false;
            t = tMin;
            var n = Vector3.zero;
            if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
            normal = rot * n;
            return true;
        }
    }
}
