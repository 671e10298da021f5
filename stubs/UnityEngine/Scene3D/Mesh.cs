// Stand-in for Unity's Mesh and MeshFilter (engine not on these machines): vertex data held in
// arrays; getters return copies and setters copy, as Unity's do; triangles are checked against the
// vertex count; normals are recalculated area-weighted. The engine reads the arrays without copies.
using System;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        internal Vector3[] vertexArray = new Vector3[0];
        internal Vector3[] normalArray = new Vector3[0];
        internal int[] triangleArray = new int[0];
        internal Color[] colorArray = new Color[0];
        internal Vector2[] uvArray = new Vector2[0];
        internal Vector2[] uv2Array = new Vector2[0];
        Bounds m_Bounds;
        int m_SubMeshCount = 1;
        Rendering.IndexFormat m_IndexFormat = Rendering.IndexFormat.UInt16;

        public Mesh()
        {
        }

        static T[] Copy<T>(T[] a)
        {
            return a == null ? new T[0] : (T[])a.Clone();
        }

        public int vertexCount { get { return vertexArray.Length; } }

        public Vector3[] vertices
        {
            get { return Copy(vertexArray); }
            set
            {
                Vector3[] v = Copy(value);
                foreach (int i in triangleArray)
                {
                    if (i >= v.Length)
                    {
                        Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                        return;
                    }
                }
                if (v.Length != vertexArray.Length)
                {
                    normalArray = new Vector3[0];
                    colorArray = new Color[0];
                    uvArray = new Vector2[0];
                    uv2Array = new Vector2[0];
                }
                vertexArray = v;
            }
        }

        /// <summary>Copies an attribute array; an array of another length than the vertices is refused.</summary>
        T[] Attribute<T>(T[] value, T[] old, string name)
        {
            if (value != null && value.Length != 0 && value.Length != vertexArray.Length)
            {
                Debug.LogError("Mesh." + name + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                return old;
            }
            return Copy(value);
        }

        public Vector3[] normals
        {
            get { return Copy(normalArray); }
            set { normalArray = Attribute(value, normalArray, "normals"); }
        }

        public Color[] colors
        {
            get { return Copy(colorArray); }
            set { colorArray = Attribute(value, colorArray, "colors"); }
        }

        public Vector2[] uv
        {
            get { return Copy(uvArray); }
            set { uvArray = Attribute(value, uvArray, "uv"); }
        }

        public Vector2[] uv2
        {
            get { return Copy(uv2Array); }
            set { uv2Array = Attribute(value, uv2Array, "uv2"); }
        }

        /// <summary>Setting triangles makes one submesh and recalculates the bounds, as in Unity.</summary>
        public int[] triangles
        {
            get { return Copy(triangleArray); }
            set
            {
                int[] t = Copy(value);
                if (t.Length % 3 != 0)
                {
                    Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                    return;
                }
                foreach (int i in t)
                {
                    if (i < 0 || i >= vertexArray.Length)
                    {
                        Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                        return;
                    }
                }
                triangleArray = t;
                m_SubMeshCount = 1;
                RecalculateBounds();
            }
        }

        /// <summary>
        /// Only the count is stored and triangleArray stays a single list, whereas Unity's setter
        /// adds or drops the submeshes the triangles are kept in.
        /// </summary>
        public int subMeshCount { get { return m_SubMeshCount; } set { m_SubMeshCount = value; } }

        public Rendering.IndexFormat indexFormat { get { return m_IndexFormat; } set { m_IndexFormat = value; } }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            normalArray = new Vector3[0];
            triangleArray = new int[0];
            colorArray = new Color[0];
            uvArray = new Vector2[0];
            uv2Array = new Vector2[0];
            m_Bounds = new Bounds();
        }

        /// <summary>
        /// The body is empty here. In Unity this is only a hint about how often the mesh buffers
        /// change, so the mesh data and any queries on it come out the same without it.
        /// </summary>
        public void MarkDynamic()
        {
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            m_Bounds = new Bounds();
            m_Bounds.SetMinMax(min, max);
        }

        /// <summary>Each vertex gets the normalized sum of cross(b - a, c - a) of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 face = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                double len = Math.Sqrt((double)n[i].x * n[i].x + (double)n[i].y * n[i].y + (double)n[i].z * n[i].z);
                n[i] = len > 0 ? new Vector3((float)(n[i].x / len), (float)(n[i].y / len), (float)(n[i].z / len)) : Vector3.zero;
            }
            normalArray = n;
        }

        /// <summary>Tangents are not kept: nothing here draws with them.</summary>
        public void RecalculateTangents()
        {
        }
    }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        /// <summary>The shared mesh itself (no copy is made); a new empty mesh when there is none.</summary>
        public Mesh mesh
        {
            // This hands back the shared mesh itself, so edits made through it reach every other
            // filter or collider that uses that mesh. Unity's getter instead first replaces a mesh
            // shared with other users by a copy of its own.
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }
}
