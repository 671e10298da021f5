// Stand-in for Unity's Collider, MeshCollider, BoxCollider and SphereCollider (engine not on these
// machines): the shapes Physics tests rays and swept spheres against. A MeshCollider keeps a baked
// copy of its mesh, taken when sharedMesh is assigned and when it is enabled again, as Unity cooks it.
using System;

namespace UnityEngine
{
    [Flags]
    public enum MeshColliderCookingOptions
    {
        None = 0,
        CookForFasterSimulation = 2,
        EnableMeshCleaning = 4,
        WeldColocatedVertices = 8,
        UseFastMidphase = 16
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                bool cook = value && !m_Enabled;
                m_Enabled = value;
                if (cook) Cook();
            }
        }

        internal virtual void Cook()
        {
        }

        /// <summary>Nearest front-face hit of the ray (unit direction) within maxDistance.</summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        /// <summary>First contact of a sphere swept along the ray; none when it overlaps at the start.</summary>
        internal virtual bool SphereCast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            return false;
        }

        internal RaycastHit Hit(Vector3 point, Vector3 normal, float distance, int triangle)
        {
            return new RaycastHit { point = point, normal = normal, distance = distance, m_Collider = this, m_TriangleIndex = triangle };
        }

        /// <summary>Sweeps the sphere against triangles given in local space, moved into world space.</summary>
        internal bool SweepLocalTriangles(Vector3[] verts, int[] tris, Vector3 origin, Vector3 dir, float radius, float maxDistance, bool meshIndex, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3[] world = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++) world[i] = m.MultiplyPoint3x4(verts[i]);
            if (!Physics.SweepTriangles(world, tris, origin, dir, radius, maxDistance, out float t, out Vector3 point, out Vector3 normal, out int tri)) return false;
            hit = Hit(point, normal, t, meshIndex ? tri : -1);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_Mesh;
        [SerializeField] MeshColliderCookingOptions m_CookingOptions = MeshColliderCookingOptions.CookForFasterSimulation
            | MeshColliderCookingOptions.EnableMeshCleaning | MeshColliderCookingOptions.WeldColocatedVertices | MeshColliderCookingOptions.UseFastMidphase;
        Mesh bakedFrom;
        Vector3[] bakedVertices;
        int[] bakedTriangles;
        Bounds bakedBounds;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set
            {
                m_Mesh = value;
                Cook();
            }
        }

        /// <summary>
        /// The options are only stored. Cook copies the mesh as it is, with no removal of
        /// degenerate triangles and no welding of colocated vertices, whereas Unity's cooking
        /// applies whichever of these flags are set.
        /// </summary>
        public MeshColliderCookingOptions cookingOptions { get { return m_CookingOptions; } set { m_CookingOptions = value; } }

        internal override void Cook()
        {
            bakedFrom = m_Mesh;
            bakedVertices = null;
            bakedTriangles = null;
            if (m_Mesh == null) return;
            bakedVertices = (Vector3[])m_Mesh.vertexArray.Clone();
            bakedTriangles = (int[])m_Mesh.triangleArray.Clone();
            if (bakedVertices.Length == 0) return;
            Vector3 min = bakedVertices[0], max = bakedVertices[0];
            foreach (Vector3 v in bakedVertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bakedBounds = new Bounds();
            bakedBounds.SetMinMax(min, max);
        }

        /// <summary>A copy made by Instantiate has its mesh set without the setter: it cooks on first use.</summary>
        bool Ready()
        {
            if (!ReferenceEquals(bakedFrom, m_Mesh)) Cook();
            return bakedVertices != null && bakedTriangles.Length > 0;
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!Ready()) return false;
            Matrix4x4 w = transform.worldToLocalMatrix;
            Vector3 o = w.MultiplyPoint3x4(origin);
            Vector3 d = w.MultiplyVector(dir);
            if (!Physics.RayHitsBox(o, d, bakedBounds, maxDistance)) return false;
            if (!Physics.RaycastTriangles(bakedVertices, bakedTriangles, o, d, maxDistance, out float t, out int tri)) return false;
            hit = Hit(origin + dir * t, Physics.FaceNormal(bakedVertices, bakedTriangles, tri, w), t, tri);
            return true;
        }

        internal override bool SphereCast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!Ready()) return false;
            return SweepLocalTriangles(bakedVertices, bakedTriangles, origin, dir, radius, maxDistance, true, out hit);
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // The twelve triangles of a unit box around the origin, wound so cross(b - a, c - a) points out.
        static readonly int[] boxTriangles =
        {
            0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6,
            0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7,
            0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5
        };

        /// <summary>Corner i has x, y, z on the max side for bits 0, 1, 2.</summary>
        Vector3[] Corners()
        {
            Vector3[] c = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                Vector3 s = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                c[i] = m_Center + Vector3.Scale(m_Size, s);
            }
            return c;
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3[] corners = Corners();
            Matrix4x4 w = transform.worldToLocalMatrix;
            if (!Physics.RaycastTriangles(corners, boxTriangles, w.MultiplyPoint3x4(origin), w.MultiplyVector(dir), maxDistance, out float t, out int tri)) return false;
            hit = Hit(origin + dir * t, Physics.FaceNormal(corners, boxTriangles, tri, w), t, -1);
            return true;
        }

        internal override bool SphereCast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            // The box is swept as its twelve surface triangles, so a sphere that starts wholly
            // inside the box without touching a face does not count as overlapping, and it can
            // report a hit on a face from inside; in Unity a sphere that overlaps the solid box at
            // the start finds nothing on it.
            return SweepLocalTriangles(Corners(), boxTriangles, origin, dir, radius, maxDistance, false, out hit);
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center = Vector3.zero;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        float WorldRadius()
        {
            Vector3 s = transform.lossyScale;
            return m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }

        /// <summary>Entry of the ray into the sphere around the centre with radius r; none from inside.</summary>
        bool Enter(Vector3 origin, Vector3 dir, float r, float maxDistance, out float t, out Vector3 c)
        {
            c = transform.TransformPoint(m_Center);
            Vector3 m = origin - c;
            float b = Vector3.Dot(m, dir);
            float q = Vector3.Dot(m, m) - r * r;
            t = 0;
            if (q <= 0) return false;
            float disc = b * b - q;
            if (disc < 0) return false;
            t = -b - Mathf.Sqrt(disc);
            return t >= 0 && t <= maxDistance;
        }

        internal override bool Raycast(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            if (!Enter(origin, dir, WorldRadius(), maxDistance, out float t, out Vector3 c)) return false;
            Vector3 p = origin + dir * t;
            hit = Hit(p, (p - c).normalized, t, -1);
            return true;
        }

        internal override bool SphereCast(Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float r = WorldRadius();
            if (!Enter(origin, dir, r + radius, maxDistance, out float t, out Vector3 c)) return false;
            Vector3 n = (origin + dir * t - c).normalized;
            hit = Hit(c + n * r, n, t, -1);
            return true;
        }
    }
}
