// Stand-in for Unity's Renderer, MeshRenderer, SpriteRenderer, Material, Shader and Light (engine not
// on these machines): nothing is drawn; renderers hold their material and report world bounds,
// materials hold their properties by name, Shader.Find hands out one named shader per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        /// <summary>The shared material itself: no copy is made.</summary>
        public Material material { get { return m_Material; } set { m_Material = value; } }

        /// <summary>World-space box around the MeshFilter's mesh bounds; a point at the position without a mesh.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null) return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A SpriteRenderer's bounds come from a MeshFilter here, as for any renderer, so without one
    /// they are a zero-size point at the position, unlike Unity, where they cover the sprite.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        Shader()
        {
        }

        /// <summary>
        /// Any name gets a shader here: the first call for a name creates it and later calls return
        /// that same one, so the result is never null, unlike Unity, where a shader that cannot be
        /// found gives null.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader s))
            {
                s = new Shader();
                s.name = name;
                shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        int m_RenderQueue = -1;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material(Shader shader)
        {
            m_Shader = shader;
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_RenderQueue = source.m_RenderQueue;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        /// <summary>The shader's queue (Geometry, 2000) until set.</summary>
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }

        public float GetFloat(string name) { return floats.TryGetValue(name, out float v) ? v : 0f; }

        public void SetColor(string name, Color value) { colors[name] = value; }

        public Color GetColor(string name) { return colors.TryGetValue(name, out Color v) ? v : Color.white; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture v) ? v : null; }
    }
}
