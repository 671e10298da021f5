// Stand-in for Unity's Physics queries and RaycastHit (engine not on these machines): rays and swept
// spheres tested against the enabled colliders of active scene objects in the layer mask; the
// nearest hit wins. As in Unity, a ray hits mesh triangles from their front side only and finds
// nothing from inside a collider; a swept sphere ignores colliders it overlaps at the start.
using System;

namespace UnityEngine
{
    public struct RaycastHit
    {
        Vector3 m_Point;
        Vector3 m_Normal;
        float m_Distance;
        internal Collider m_Collider;
        internal int m_TriangleIndex;

        public Vector3 point { get { return m_Point; } set { m_Point = value; } }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }

        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public Collider collider { get { return m_Collider; } }

        /// <summary>
        /// This is always the collider's own transform. Unity's gives the transform of the attached
        /// Rigidbody when the collider has one, and that can belong to a parent object.
        /// </summary>
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

        /// <summary>Index of the hit triangle of a MeshCollider; -1 for other shapes.</summary>
        public int triangleIndex { get { return m_TriangleIndex; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, -1f, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>A ray when radius is negative, else a swept sphere.</summary>
        static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero) return false;
            bool found = false;
            foreach (Component c in EngineHost.components.ToArray())
            {
                if (!(c is Collider col) || col.destroyed || !col.enabled) continue;
                GameObject go = col.gameObject;
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                float limit = found ? Math.Min(hitInfo.distance, maxDistance) : maxDistance;
                RaycastHit h;
                bool hit = radius < 0 ? col.Raycast(origin, dir, limit, out h) : col.SphereCast(origin, dir, radius, limit, out h);
                if (hit && (!found || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        /// <summary>Whether the ray o + t d, 0 &lt;= t &lt;= max, meets the box (slab test).</summary>
        internal static bool RayHitsBox(Vector3 o, Vector3 d, Bounds box, float max)
        {
            Vector3 pad = Vector3.one * (box.size.magnitude * 1e-4f + 1e-6f);
            Vector3 lo = box.min - pad, hi = box.max + pad;
            float t0 = 0f, t1 = max;
            for (int k = 0; k < 3; k++)
            {
                if (Math.Abs(d[k]) < 1e-12f)
                {
                    if (o[k] < lo[k] || o[k] > hi[k]) return false;
                    continue;
                }
                float a = (lo[k] - o[k]) / d[k], b = (hi[k] - o[k]) / d[k];
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a);
                t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            return true;
        }

        /// <summary>
        /// Nearest triangle the ray o + t d meets from its front side (cross(b - a, c - a) against d),
        /// with 0 &lt;= t &lt;= max (Moller-Trumbore).
        /// </summary>
        internal static bool RaycastTriangles(Vector3[] v, int[] tris, Vector3 o, Vector3 d, float max, out float best, out int bestTri)
        {
            // Written out in floats: sculpted meshes have many triangles and this runs every frame.
            best = max;
            bestTri = -1;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                float e1x = b.x - a.x, e1y = b.y - a.y, e1z = b.z - a.z;
                float e2x = c.x - a.x, e2y = c.y - a.y, e2z = c.z - a.z;
                float px = d.y * e2z - d.z * e2y, py = d.z * e2x - d.x * e2z, pz = d.x * e2y - d.y * e2x;
                float det = e1x * px + e1y * py + e1z * pz;
                if (det <= 0f) continue;
                float sx = o.x - a.x, sy = o.y - a.y, sz = o.z - a.z;
                float u = sx * px + sy * py + sz * pz;
                if (u < 0f || u > det) continue;
                float qx = sy * e1z - sz * e1y, qy = sz * e1x - sx * e1z, qz = sx * e1y - sy * e1x;
                float w = d.x * qx + d.y * qy + d.z * qz;
                if (w < 0f || u + w > det) continue;
                float t = (e2x * qx + e2y * qy + e2z * qz) / det;
                if (t < 0f || t > best) continue;
                best = t;
                bestTri = i / 3;
            }
            return bestTri >= 0;
        }

        /// <summary>World normal of local triangle tri, given the world-to-local matrix (outward also when mirrored).</summary>
        internal static Vector3 FaceNormal(Vector3[] v, int[] tris, int tri, Matrix4x4 w)
        {
            Vector3 a = v[tris[tri * 3]];
            Vector3 n = Vector3.Cross(v[tris[tri * 3 + 1]] - a, v[tris[tri * 3 + 2]] - a);
            return new Vector3(
                w.m00 * n.x + w.m10 * n.y + w.m20 * n.z,
                w.m01 * n.x + w.m11 * n.y + w.m21 * n.z,
                w.m02 * n.x + w.m12 * n.y + w.m22 * n.z).normalized;
        }

        /// <summary>
        /// First contact of a sphere of radius r moving along o + t d with world triangles: the entry
        /// into the faces' slabs, the edges' cylinders or the corners' spheres. False when the sphere
        /// overlaps a triangle at the start, or nothing is met within max.
        /// </summary>
        internal static bool SweepTriangles(Vector3[] v, int[] tris, Vector3 o, Vector3 d, float r, float max,
            out float best, out Vector3 point, out Vector3 normal, out int bestTri)
        {
            best = max;
            point = normal = Vector3.zero;
            bestTri = -1;
            bool overlap = false;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                Vector3 a = v[tris[i]], b = v[tris[i + 1]], c = v[tris[i + 2]];
                bool found = false;
                Vector3 n = Vector3.Cross(b - a, c - a);
                float len = n.magnitude;
                if (len > 0f)
                {
                    n /= len;
                    float dist0 = Vector3.Dot(o - a, n);
                    if (dist0 < 0f)
                    {
                        n = -n;
                        dist0 = -dist0;
                    }
                    if (dist0 <= r && InTriangle(o - n * dist0, a, b, c)) overlap = true;
                    float toward = Vector3.Dot(d, n);
                    if (toward < 0f)
                    {
                        float t = (r - dist0) / toward;
                        Vector3 p = o + d * t - n * r;
                        if (t >= 0f && t < best && InTriangle(p, a, b, c))
                        {
                            best = t;
                            point = p;
                            normal = n;
                            found = true;
                        }
                    }
                }
                found |= SweepEdge(a, b, o, d, r, ref best, ref point, ref normal, ref overlap);
                found |= SweepEdge(b, c, o, d, r, ref best, ref point, ref normal, ref overlap);
                found |= SweepEdge(c, a, o, d, r, ref best, ref point, ref normal, ref overlap);
                found |= SweepCorner(a, o, d, r, ref best, ref point, ref normal, ref overlap);
                found |= SweepCorner(b, o, d, r, ref best, ref point, ref normal, ref overlap);
                found |= SweepCorner(c, o, d, r, ref best, ref point, ref normal, ref overlap);
                if (found) bestTri = i / 3;
            }
            return !overlap && bestTri >= 0;
        }

        static bool InTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 v0 = b - a, v1 = c - a, v2 = p - a;
            float d00 = Vector3.Dot(v0, v0), d01 = Vector3.Dot(v0, v1), d11 = Vector3.Dot(v1, v1);
            float d20 = Vector3.Dot(v2, v0), d21 = Vector3.Dot(v2, v1);
            float den = d00 * d11 - d01 * d01;
            if (den <= 0f) return false;
            float y = (d11 * d20 - d01 * d21) / den;
            float z = (d00 * d21 - d01 * d20) / den;
            const float eps = 1e-6f;
            return y >= -eps && z >= -eps && y + z <= 1f + eps;
        }

        static bool SweepEdge(Vector3 p0, Vector3 p1, Vector3 o, Vector3 d, float r, ref float best, ref Vector3 point, ref Vector3 normal, ref bool overlap)
        {
            Vector3 e = p1 - p0;
            float ee = Vector3.Dot(e, e);
            if (ee <= 0f) return false;
            Vector3 m = o - p0;
            float md = Vector3.Dot(m, e), dd = Vector3.Dot(d, e);
            Vector3 dPerp = d - e * (dd / ee), mPerp = m - e * (md / ee);
            float A = Vector3.Dot(dPerp, dPerp), B = 2f * Vector3.Dot(mPerp, dPerp), C = Vector3.Dot(mPerp, mPerp) - r * r;
            if (C <= 0f && md >= 0f && md <= ee) overlap = true;
            if (A < 1e-12f) return false;
            float disc = B * B - 4f * A * C;
            if (disc < 0f) return false;
            float t = (-B - Mathf.Sqrt(disc)) / (2f * A);
            if (t < 0f || t >= best) return false;
            float s = (md + t * dd) / ee;
            if (s < 0f || s > 1f) return false;
            Vector3 contact = p0 + e * s;
            best = t;
            point = contact;
            normal = (o + d * t - contact).normalized;
            return true;
        }

        static bool SweepCorner(Vector3 v, Vector3 o, Vector3 d, float r, ref float best, ref Vector3 point, ref Vector3 normal, ref bool overlap)
        {
            Vector3 m = o - v;
            float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - r * r;
            if (c <= 0f)
            {
                overlap = true;
                return false;
            }
            float disc = b * b - c;
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t >= best) return false;
            best = t;
            point = v;
            normal = (o + d * t - v).normalized;
            return true;
        }
    }
}
