/*
 * Splits every triangle of a mesh into four. The midpoint of an edge is made once and shared by
 * the triangles on both sides of it. Each attribute array that is not empty gets the average of
 * the edge's two ends for every midpoint (normals normalized); empty arrays stay empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshHelper
{
    /// <summary>
    /// Holds the result. An attribute that came in null or empty is handed back as the same array
    /// that was passed in.
    /// </summary>
    public class data
    {
        public Vector3[] vertices_, normals_;
        public int[] triangles_;
        public Color[] colors_;
        public Vector2[] uv_, uv1_, uv2_;
    }

    /// <summary>
    /// Needs triangles.Length to be a multiple of three, and every index must be valid in vertices
    /// and in each non-empty attribute array. One triangle over three vertices comes back as 6
    /// vertices and 12 indices.
    /// </summary>
    public static data Subdivide4(Vector3[] vertices, Vector3[] normals, int[] triangles, Color[] colors, Vector2[] uv, Vector2[] uv1, Vector2[] uv2)
    {
        List<Vector3> verts = new List<Vector3>(vertices);
        List<Vector3> norms = has(normals) ? new List<Vector3>(normals) : null;
        List<Color> cols = has(colors) ? new List<Color>(colors) : null;
        List<Vector2> uvs = has(uv) ? new List<Vector2>(uv) : null;
        List<Vector2> uvs1 = has(uv1) ? new List<Vector2>(uv1) : null;
        List<Vector2> uvs2 = has(uv2) ? new List<Vector2>(uv2) : null;

        Dictionary<long, int> cache = new Dictionary<long, int>();
        int[] tris = new int[triangles.Length * 4];
        int t = 0;
        for (int i = 0; i < triangles.Length; i += 3)
        {
            int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
            // Midpoints are appended to the end of every list, so the original vertices keep their
            // indices.
            int ab = middle(a, b), bc = middle(b, c), ca = middle(c, a);
            // Each child keeps the parent's winding: a, ab, ca runs the same way round as a, b, c,
            // and so does the centre triangle ab, bc, ca.
            tris[t++] = a; tris[t++] = ab; tris[t++] = ca;
            tris[t++] = b; tris[t++] = bc; tris[t++] = ab;
            tris[t++] = c; tris[t++] = ca; tris[t++] = bc;
            tris[t++] = ab; tris[t++] = bc; tris[t++] = ca;
        }

        int middle(int p, int q)
        {
            // The smaller index goes in the high 32 bits, so both triangles on an edge build one
            // key: (5, 2) and (2, 5) both give (2 << 32) | 5.
            long key = p < q ? ((long)p << 32) | (uint)q : ((long)q << 32) | (uint)p;
            int index;
            if (cache.TryGetValue(key, out index))
                return index;
            // Read before the Add, so it is the new vertex's position in every list.
            index = verts.Count;
            cache.Add(key, index);
            verts.Add((verts[p] + verts[q]) * 0.5f);
            if (norms != null) norms.Add((norms[p] + norms[q]).normalized);
            if (cols != null) cols.Add((cols[p] + cols[q]) * 0.5f);
            if (uvs != null) uvs.Add((uvs[p] + uvs[q]) * 0.5f);
            if (uvs1 != null) uvs1.Add((uvs1[p] + uvs1[q]) * 0.5f);
            if (uvs2 != null) uvs2.Add((uvs2[p] + uvs2[q]) * 0.5f);
            return index;
        }

        data d = new data();
        d.vertices_ = verts.ToArray();
        d.normals_ = norms != null ? norms.ToArray() : normals;
        d.triangles_ = tris;
        d.colors_ = cols != null ? cols.ToArray() : colors;
        d.uv_ = uvs != null ? uvs.ToArray() : uv;
        d.uv1_ = uvs1 != null ? uvs1.ToArray() : uv1;
        d.uv2_ = uvs2 != null ? uvs2.ToArray() : uv2;
        return d;
    }

    static bool has(System.Array a)
    {
        return a != null && a.Length > 0;
    }
}
