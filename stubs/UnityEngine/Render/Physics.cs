// Stand-in for Unity's colliders and physics queries: a ray hits a mesh collider by its mesh's triangles and the other colliders by
// their world bounds, nearest first; only colliders on active objects of the layer mask (engine stand-in, stubs/UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Boxes and capsules are hit by their axis-aligned world bounds rather than their true shape
    /// as in Unity, and a ray that starts inside such bounds hits at distance zero, where Unity
    /// reports no hit.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        internal float distance { get; set; }
        public int triangleIndex { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Hit(ray, maxDistance, out hitInfo);
        }

        // The ray enters the world bounds (slab test); the normal is that of the face it enters by.
        internal virtual bool Hit(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            Bounds b = bounds;
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                if (t1 > near) { near = t1; axis = i; }
                far = Mathf.Min(far, t2);
                if (near > far) return false;
            }
            Vector3 normal = Vector3.zero;
            if (axis >= 0) normal[axis] = ray.direction[axis] > 0 ? -1f : 1f;
            hitInfo = new RaycastHit { collider = this, point = ray.GetPoint(near), normal = normal, distance = near, triangleIndex = -1 };
            return true;
        }

        internal Bounds WorldBounds(Bounds local) => Bounds.ToWorld(local, transform.localToWorldMatrix);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => WorldBounds(new Bounds(center, size));
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        public override Bounds bounds
        {
            get
            {
                float d = radius * 2f, h = Mathf.Max(height, d);
                return WorldBounds(new Bounds(center, new Vector3(d, h, d)));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds => sharedMesh != null ? WorldBounds(sharedMesh.bounds) : base.bounds;

        // The nearest triangle of the mesh, both faces, in world space (Moller-Trumbore); the UV is interpolated at the hit.
        internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            // Back faces are hit and convex is ignored here, unlike Unity, which by default skips
            // back faces and tests a convex collider against its hull.
            hitInfo = default(RaycastHit);
            if (sharedMesh == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] vertices = sharedMesh.vertices;
            Vector2[] uv = sharedMesh.uv;
            int[] triangles = sharedMesh.triangles;
            bool found = false;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                int ia = triangles[i], ib = triangles[i + 1], ic = triangles[i + 2];
                Vector3 a = m.MultiplyPoint3x4(vertices[ia]), e1 = m.MultiplyPoint3x4(vertices[ib]) - a, e2 = m.MultiplyPoint3x4(vertices[ic]) - a;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-10f) continue;
                Vector3 s = ray.origin - a;
                float u = Vector3.Dot(s, p) / det;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(s, e1);
                float v = Vector3.Dot(ray.direction, q) / det;
                if (v < 0f || u + v > 1f) continue;
                float t = Vector3.Dot(e2, q) / det;
                if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance)) continue;
                Vector2 tex = uv.Length == vertices.Length ? uv[ia] * (1f - u - v) + uv[ib] * u + uv[ic] * v : Vector2.zero;
                hitInfo = new RaycastHit { collider = this, point = ray.GetPoint(t), normal = Vector3.Cross(e1, e2).normalized, distance = t, triangleIndex = i / 3, textureCoord = tex };
                found = true;
            }
            return found;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        // Every collider the ray passes, the nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, maxDistance, out RaycastHit hit))
                    hits.Add(hit);
            // Sorted nearest first here, unlike Unity, which gives RaycastAll hits in no set
            // order.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }
    }
}
