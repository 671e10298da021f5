// Stand-in for the Parabox CSG library's union (CSG_Vertex, CSG_Polygon, CSG.Union), used with the
// CSG_Model in src: the union keeps each mesh's triangles whose centre lies outside the other
// closed mesh (ray parity test in world space). Triangles that cross the other surface are kept
// whole, not cut.
using System.Collections.Generic;
using UnityEngine;

namespace Parabox.CSG
{
    public class CSG_Vertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector2 uv;
        public Color color;

        public CSG_Vertex(Vector3 position, Vector3 normal, Vector2 uv, Color color)
        {
            this.position = position;
            this.normal = normal;
            this.uv = uv;
            this.color = color;
        }
    }

    public class CSG_Polygon
    {
        public List<CSG_Vertex> vertices;

        public CSG_Polygon(List<CSG_Vertex> list)
        {
            vertices = list;
        }
    }

    public static class CSG
    {
        // A direction not along any axis, so rays rarely graze edges of axis-aligned meshes.
        static readonly Vector3 rayDirection = new Vector3(0.5377f, 0.6104f, 0.5814f);

        public static Mesh Union(GameObject lhs, GameObject rhs)
        {
            List<CSG_Polygon> a = new CSG_Model(lhs).ToPolygons();
            List<CSG_Polygon> b = new CSG_Model(rhs).ToPolygons();

            List<CSG_Polygon> result = new List<CSG_Polygon>();
            AddOutside(a, b, result);
            AddOutside(b, a, result);
            return new CSG_Model(result).ToMesh();
        }

        static void AddOutside(List<CSG_Polygon> polygons, List<CSG_Polygon> other, List<CSG_Polygon> result)
        {
            foreach (CSG_Polygon p in polygons)
            {
                Vector3 centre = (p.vertices[0].position + p.vertices[1].position + p.vertices[2].position) / 3f;
                if (!Inside(centre, other))
                {
                    result.Add(p);
                }
            }
        }

        // Odd number of crossings of a ray from the point means inside.
        static bool Inside(Vector3 point, List<CSG_Polygon> mesh)
        {
            int hits = 0;
            foreach (CSG_Polygon p in mesh)
            {
                if (RayHitsTriangle(point, rayDirection, p.vertices[0].position, p.vertices[1].position, p.vertices[2].position))
                {
                    hits++;
                }
            }
            return hits % 2 == 1;
        }

        // Möller–Trumbore intersection, hits in front of the origin only.
        static bool RayHitsTriangle(Vector3 origin, Vector3 dir, Vector3 v0, Vector3 v1, Vector3 v2)
        {
            Vector3 e1 = v1 - v0;
            Vector3 e2 = v2 - v0;
            Vector3 p = Vector3.Cross(dir, e2);
            float det = Vector3.Dot(e1, p);
            if (det > -1e-9f && det < 1e-9f)
            {
                return false;
            }
            float inv = 1f / det;
            Vector3 s = origin - v0;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(dir, q) * inv;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            return Vector3.Dot(e2, q) * inv > 1e-6f;
        }
    }
}
