// Stand-in for Unity's UI Graphic, Image, RawImage, Text, VertexHelper and UIVertex (engine not on
// these machines): data holders; nothing is drawn. Marking the vertices dirty rebuilds the mesh at
// once through OnPopulateMesh, and the counts of the last mesh are kept.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Mesh data types and UI graphics that build a mesh only to count it. Property setters that
    /// change a value, and OnEnable, reach SetVerticesDirty, which runs OnPopulateMesh into a fresh
    /// VertexHelper and records its vertex and index counts.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = new Vector3(0, 0, -1),
            color = new Color32(255, 255, 255, 255),
            uv0 = Vector2.zero,
        };
    }

    public class VertexHelper
    {
        readonly List<UIVertex> vertices = new List<UIVertex>();
        readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return vertices.Count; } }

        public int currentIndexCount { get { return indices.Count; } }

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void AddVert(UIVertex v) { vertices.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        /// <summary>Adds four vertices and the two triangles 0-1-2 and 2-3-0 between them.</summary>
        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            for (int i = 0; i < 4; i++) AddVert(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        /// <summary>Vertex and index counts of the mesh last built.</summary>
        internal int vertexCount, indexCount;

        protected static Texture2D s_WhiteTexture { get { return Texture2D.whiteTexture; } }

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        protected override void OnEnable() { SetAllDirty(); }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>Rebuilds the mesh now when the graphic is active in the scene.</summary>
        public virtual void SetVerticesDirty()
        {
            if (!IsActive() || !gameObject_.inScene || EngineHost.loading > 0) return;
            VertexHelper vh = new VertexHelper();
            try
            {
                OnPopulateMesh(vh);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            vertexCount = vh.currentVertCount;
            indexCount = vh.currentIndexCount;
        }

        /// <summary>Nothing is drawn, so there is no material to update.</summary>
        public virtual void SetMaterialDirty() { }

        /// <summary>A quad covering the rect in the graphic's color.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            Vector2[] corners = { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) };
            UIVertex[] quad = new UIVertex[4];
            for (int i = 0; i < 4; i++)
            {
                quad[i] = UIVertex.simpleVert;
                quad[i].position = corners[i];
                quad[i].color = m_Color;
                quad[i].uv0 = new Vector2(i >= 2 ? 1 : 0, i == 1 || i == 2 ? 1 : 0);
            }
            vh.AddUIVertexQuad(quad);
        }
    }

    /// <summary>
    /// Image keeps Graphic's single quad, so its counts ignore the sprite and fillAmount, unlike
    /// Unity, which shapes the mesh from both.
    /// </summary>
    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;
        float alphaThreshold;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (m_FillAmount == v) return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }

        public float alphaHitTestMinimumThreshold { get { return alphaThreshold; } set { alphaThreshold = value; } }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        /// <summary>
        /// mainTexture is not overridden, so a RawImage still reports the white texture, unlike
        /// Unity, which returns this texture when one is set.
        /// </summary>
        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture == value) return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                if (value == null) value = "";
                if (m_Text == value) return;
                m_Text = value;
                SetVerticesDirty();
            }
        }
    }
}
