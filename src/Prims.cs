/*
 * Builds the primitive objects a new sculpt starts from: an icosphere, a plane, a cube, a torus,
 * or a copy of a base mesh. Each is a new GameObject with a MeshFilter, a MeshRenderer using a
 * copy of the given material and a MeshCollider on the same mesh. Vertices are shared between
 * neighbouring triangles (welded), and every triangle is wound so that cross(b - a, c - a) points
 * outward (Unity's clockwise front faces).
 */
using System.Collections.Generic;
using UnityEngine;

public static class Prims
{
    /// <summary>
    /// Gives every vertex the colour col. With null normals they are recalculated from the
    /// triangles, which averages them over the triangles that share a vertex.
    /// </summary>
    static GameObject make(string name, Vector3 pos, Material mat, Color col, Vector3[] vertices, Vector3[] normals, int[] triangles, Vector2[] uv)
    {
        GameObject go = new GameObject(name);
        go.transform.position = pos;

        Color[] colors = new Color[vertices.Length];
        for (int i = 0; i < colors.Length; i++)
            colors[i] = col;

        Mesh mesh = new Mesh();
        mesh.setIndex();
        // Vertices are set before triangles because Unity rejects a triangle list that indexes
        // past the mesh's current vertex count.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        if (normals != null)
            mesh.normals = normals;
        else
            mesh.RecalculateNormals();
        mesh.uv = uv;
        mesh.colors = colors;
        mesh.RecalculateBounds();
        // MarkDynamic tells Unity the mesh's data will be changed often.
        mesh.MarkDynamic();

        go.AddComponent<MeshFilter>().mesh = mesh;
        // A copy, so changing one object's material leaves mat and the other objects untouched.
        go.AddComponent<MeshRenderer>().material = new Material(mat);
        // The collider uses the same Mesh instance as the filter.
        go.AddComponent<MeshCollider>().sharedMesh = mesh;
        return go;
    }

    // Adds triangle a, b, c, swapping b and c when its face normal does not point along outward.
    static void addTri(List<int> tris, List<Vector3> verts, int a, int b, int c, Vector3 outward)
    {
        Vector3 n = Vector3.Cross(verts[b] - verts[a], verts[c] - verts[a]);
        tris.Add(a);
        // A degenerate triangle, or one whose normal is perpendicular to outward, gives 0 and
        // keeps its given order.
        if (Vector3.Dot(n, outward) >= 0)
        {
            tris.Add(b);
            tris.Add(c);
        }
        else
        {
            tris.Add(c);
            tris.Add(b);
        }
    }

    public static class IcoSphere
    {
        public static GameObject Create(float radius, int recursionLevel, Material mat, Vector3 pos, Color col)
        {
            // The golden ratio. The twelve points (±1, ±t, 0) and their cyclic permutations are
            // the corners of an icosahedron.
            float t = (1f + Mathf.Sqrt(5f)) / 2f;
            List<Vector3> verts = new List<Vector3>
            {
                new Vector3(-1, t, 0), new Vector3(1, t, 0), new Vector3(-1, -t, 0), new Vector3(1, -t, 0),
                new Vector3(0, -1, t), new Vector3(0, 1, t), new Vector3(0, -1, -t), new Vector3(0, 1, -t),
                new Vector3(t, 0, -1), new Vector3(t, 0, 1), new Vector3(-t, 0, -1), new Vector3(-t, 0, 1)
            };
            // Placed on the unit sphere, so radius only scales them at the end.
            for (int i = 0; i < verts.Count; i++)
                verts[i] = verts[i].normalized;

            int[] faces =
            {
                0, 11, 5, 0, 5, 1, 0, 1, 7, 0, 7, 10, 0, 10, 11,
                1, 5, 9, 5, 11, 4, 11, 10, 2, 10, 7, 6, 7, 1, 8,
                3, 9, 4, 3, 4, 2, 3, 2, 6, 3, 6, 8, 3, 8, 9,
                4, 9, 5, 2, 4, 11, 6, 2, 10, 8, 6, 7, 9, 8, 1
            };
            List<int> tris = new List<int>();
            for (int i = 0; i < faces.Length; i += 3)
                addTri(tris, verts, faces[i], faces[i + 1], faces[i + 2], verts[faces[i]] + verts[faces[i + 1]] + verts[faces[i + 2]]);

            // Each level turns every triangle into four. The 20 faces become 1280 triangles at
            // level 3, and the vertices go 12, 42, 162, 642.
            for (int level = 0; level < recursionLevel; level++)
            {
                // A fresh cache per level, since the edges of the previous level no longer exist.
                Dictionary<long, int> cache = new Dictionary<long, int>();
                List<int> next = new List<int>();
                for (int i = 0; i < tris.Count; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    int ab = middle(a, b, verts, cache);
                    int bc = middle(b, c, verts, cache);
                    int ca = middle(c, a, verts, cache);
                    // Children keep their parent's winding, so they are added without the check in
                    // addTri.
                    next.AddRange(new int[] { a, ab, ca, b, bc, ab, c, ca, bc, ab, bc, ca });
                }
                tris = next;
            }

            Vector3[] vertices = new Vector3[verts.Count];
            Vector3[] normals = new Vector3[verts.Count];
            Vector2[] uv = new Vector2[verts.Count];
            for (int i = 0; i < verts.Count; i++)
            {
                // On a unit sphere centred on the origin, the position is also the normal.
                Vector3 n = verts[i];
                normals[i] = n;
                vertices[i] = n * radius;
                // u maps the longitude from Atan2 in (-π, π] onto (0, 1], and v maps the latitude
                // from Asin in [-π/2, π/2] onto [0, 1]. The clamp keeps rounding from pushing n.y
                // past ±1, where Asin gives NaN.
                uv[i] = new Vector2(0.5f + Mathf.Atan2(n.z, n.x) / (2f * Mathf.PI), 0.5f + Mathf.Asin(Mathf.Clamp(n.y, -1f, 1f)) / Mathf.PI);
            }
            return make("Sphere", pos, mat, col, vertices, normals, tris.ToArray(), uv);
        }

        // The vertex halfway along edge a-b, on the unit sphere, made once per edge.
        static int middle(int a, int b, List<Vector3> verts, Dictionary<long, int> cache)
        {
            long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
            int index;
            if (cache.TryGetValue(key, out index))
                return index;
            // The chord's midpoint lies inside the sphere; normalizing moves it back out to radius
            // 1.
            verts.Add(((verts[a] + verts[b]) * 0.5f).normalized);
            index = verts.Count - 1;
            cache.Add(key, index);
            return index;
        }
    }

    public static class Plane
    {
        public static GameObject Create(Material mat, Vector3 pos, float h, float w, Color colors, int hSegments, int wSegments)
        {
            // A (wSegments + 1) by (hSegments + 1) vertex grid in row-major order. wSegments 2 and
            // hSegments 1 give 6 vertices and 12 indices.
            int rowLength = wSegments + 1;
            Vector3[] vertices = new Vector3[rowLength * (hSegments + 1)];
            Vector3[] normals = new Vector3[vertices.Length];
            Vector2[] uv = new Vector2[vertices.Length];
            for (int z = 0; z <= hSegments; z++)
            {
                for (int x = 0; x <= wSegments; x++)
                {
                    int i = x + z * rowLength;
                    float u = (float)x / wSegments, v = (float)z / hSegments;
                    // w runs along x and h along z, both centred on the origin, with y at 0.
                    vertices[i] = new Vector3((u - 0.5f) * w, 0, (v - 0.5f) * h);
                    normals[i] = Vector3.up;
                    uv[i] = new Vector2(u, v);
                }
            }

            int[] triangles = new int[wSegments * hSegments * 6];
            int t = 0;
            for (int z = 0; z < hSegments; z++)
            {
                for (int x = 0; x < wSegments; x++)
                {
                    int i = x + z * rowLength;
                    // Seen from above these run clockwise, so the face normal is up.
                    triangles[t++] = i;
                    triangles[t++] = i + rowLength;
                    triangles[t++] = i + rowLength + 1;
                    triangles[t++] = i;
                    triangles[t++] = i + rowLength + 1;
                    triangles[t++] = i + 1;
                }
            }
            return make("Plane", pos, mat, colors, vertices, normals, triangles, uv);
        }
    }

    public static class Cube
    {
        /// <summary>
        /// Quads per cube edge, so each face is an 11 by 11 grid of points. Welded, the whole cube
        /// has 11³ − 9³ = 602 vertices.
        /// </summary>
        const int segments = 10;

        public static GameObject Create(Vector3 pos, Material mat, float size, Color col)
        {
            int n = segments;
            List<Vector3> verts = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> tris = new List<int>();
            Dictionary<int, int> welded = new Dictionary<int, int>();

            // Each face lies on a grid point plane; the corners of its quads are found by their
            // whole-number grid position, so faces meeting at an edge share those vertices.
            for (int axis = 0; axis < 3; axis++)
            {
                // Takes only 0 and n, the two faces perpendicular to axis.
                for (int side = 0; side <= n; side += n)
                {
                    float s = side == 0 ? -1 : 1;
                    Vector3 outward = new Vector3(axis == 0 ? s : 0, axis == 1 ? s : 0, axis == 2 ? s : 0);
                    int[,] grid = new int[n + 1, n + 1];
                    for (int a = 0; a <= n; a++)
                    {
                        for (int b = 0; b <= n; b++)
                        {
                            int[] p = new int[3];
                            p[axis] = side;
                            // The other two axes in cyclic order, so a and b span the face.
                            p[(axis + 1) % 3] = a;
                            p[(axis + 2) % 3] = b;
                            // The grid point read as a base (n + 1) number, unique for coordinates
                            // 0..n. (10, 0, 5) gives (10 * 11 + 0) * 11 + 5 = 1215.
                            int key = (p[0] * (n + 1) + p[1]) * (n + 1) + p[2];
                            int index;
                            if (!welded.TryGetValue(key, out index))
                            {
                                index = verts.Count;
                                welded.Add(key, index);
                                // Grid 0..n maps to -0.5..0.5 and is scaled by size, so the cube
                                // is centred with edge length size.
                                verts.Add(new Vector3((float)p[0] / n - 0.5f, (float)p[1] / n - 0.5f, (float)p[2] / n - 0.5f) * size);
                                // A vertex shared by several faces keeps the uv of the first face
                                // that made it.
                                uvs.Add(new Vector2((float)a / n, (float)b / n));
                            }
                            grid[a, b] = index;
                        }
                    }
                    for (int a = 0; a < n; a++)
                    {
                        for (int b = 0; b < n; b++)
                        {
                            // Two triangles per quad. The same grid order faces opposite ways on
                            // the two sides, so addTri orders each one against outward.
                            addTri(tris, verts, grid[a, b], grid[a + 1, b], grid[a + 1, b + 1], outward);
                            addTri(tris, verts, grid[a, b], grid[a + 1, b + 1], grid[a, b + 1], outward);
                        }
                    }
                }
            }
            // Null normals make make recalculate them, so vertices on edges and corners get
            // normals averaged across the faces that meet there.
            return make("Cube", pos, mat, col, verts.ToArray(), null, tris.ToArray(), uvs.ToArray());
        }
    }

    public static class Torus
    {
        /// <summary>
        /// The tube's centre line has radius majorRadius and the tube has radius minorRadius, so
        /// the torus spans 2.8 across and 0.8 high.
        /// </summary>
        const float majorRadius = 1f, minorRadius = 0.4f;
        const int ringSegments = 48, tubeSegments = 24;

        public static GameObject Create(Vector3 pos, Material mat, Color col)
        {
            List<Vector3> verts = new List<Vector3>();
            // 48 * 24 = 1152 vertices, with no duplicates at the seams. The modulo below wraps the
            // last ring and the last tube step back to index 0.
            Vector3[] normals = new Vector3[ringSegments * tubeSegments];
            Vector2[] uv = new Vector2[normals.Length];
            for (int i = 0; i < ringSegments; i++)
            {
                float u = 2f * Mathf.PI * i / ringSegments;
                Vector3 center = new Vector3(Mathf.Cos(u), 0, Mathf.Sin(u)) * majorRadius;
                for (int j = 0; j < tubeSegments; j++)
                {
                    float v = 2f * Mathf.PI * j / tubeSegments;
                    // Unit length, pointing from the tube's centre line at angle v in the plane of
                    // y and the ring direction at u. It doubles as the vertex normal.
                    Vector3 normal = new Vector3(Mathf.Cos(v) * Mathf.Cos(u), Mathf.Sin(v), Mathf.Cos(v) * Mathf.Sin(u));
                    // verts.Count before the Add is the index the new vertex gets.
                    normals[verts.Count] = normal;
                    uv[verts.Count] = new Vector2((float)i / ringSegments, (float)j / tubeSegments);
                    verts.Add(center + normal * minorRadius);
                }
            }

            List<int> tris = new List<int>();
            for (int i = 0; i < ringSegments; i++)
            {
                int i1 = (i + 1) % ringSegments;
                for (int j = 0; j < tubeSegments; j++)
                {
                    int j1 = (j + 1) % tubeSegments;
                    // a and d lie on ring i, b and c on ring i + 1: the quad between two
                    // neighbouring rings and two neighbouring tube steps.
                    int a = i * tubeSegments + j, b = i1 * tubeSegments + j;
                    int c = i1 * tubeSegments + j1, d = i * tubeSegments + j1;
                    // The sum of the corners' normals stands in for outward, since the torus's
                    // inner faces point back towards the origin.
                    addTri(tris, verts, a, b, c, normals[a] + normals[b] + normals[c]);
                    addTri(tris, verts, a, c, d, normals[a] + normals[c] + normals[d]);
                }
            }
            return make("Torus", pos, mat, col, verts.ToArray(), normals, tris.ToArray(), uv);
        }
    }

    public static class baseMesh
    {
        public static GameObject Create(Mesh mesh, Material mat, Color col)
        {
            Vector3[] normals = mesh.normals;
            // Built at the origin under the mesh's name. The normals are used only when the mesh
            // has some; otherwise they are recalculated.
            return make(mesh.name, Vector3.zero, mat, col, mesh.vertices, normals.Length > 0 ? normals : null, mesh.triangles, mesh.uv);
        }
    }
}
