// Stand-in for Unity's Camera (engine not on these machines): Unity's projection (vertical field of
// view, aspect of the pixel rect, or orthographic size), camera space looking down -z, screen rays
// and screen points in pixels. Render is the renderer stand-in: it clears the target texture to the
// background colour and draws nothing.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_NearClipPlane = 0.3f;
        [SerializeField] float m_FarClipPlane = 1000f;
        [SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] RenderTexture m_TargetTexture;
        bool customProjection;
        Matrix4x4 projection;

        /// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineHost.components)
                {
                    if (c is Camera cam && !cam.destroyed && cam.isActiveAndEnabled && cam.CompareTag("MainCamera")) return cam;
                }
                return null;
            }
        }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }

        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>The viewport rect (clamped to 0..1) in pixels of the target texture, or of the screen.</summary>
        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                float x0 = Mathf.Clamp01(m_Rect.xMin), x1 = Mathf.Clamp01(m_Rect.xMax);
                float y0 = Mathf.Clamp01(m_Rect.yMin), y1 = Mathf.Clamp01(m_Rect.yMax);
                return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
            }
        }

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.height > 0 ? r.width / r.height : 1f;
            }
        }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (customProjection) return projection;
                if (!m_Orthographic) return Matrix4x4.Perspective(m_FieldOfView, aspect, m_NearClipPlane, m_FarClipPlane);
                float w = m_OrthographicSize * aspect;
                return Matrix4x4.Ortho(-w, w, -m_OrthographicSize, m_OrthographicSize, m_NearClipPlane, m_FarClipPlane);
            }
            set
            {
                projection = value;
                customProjection = true;
            }
        }

        public void ResetProjectionMatrix() { customProjection = false; }

        /// <summary>Camera space as Unity's: the camera's position and rotation (no scale), looking down -z.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }

        /// <summary>Camera space (x right, y up, z forward, so the depth is z) to world.</summary>
        Vector3 ToWorld(Vector3 v)
        {
            return transform.position + transform.rotation * v;
        }

        /// <summary>A ray from the near plane through the screen point (pixels); parallel to forward when orthographic.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect r = pixelRect;
            float x = (pos.x - r.x) / r.width * 2f - 1f;
            float y = (pos.y - r.y) / r.height * 2f - 1f;
            Matrix4x4 inv = projectionMatrix.inverse;
            Vector3 near = inv.MultiplyPoint(new Vector3(x, y, -1f));
            Vector3 mid = inv.MultiplyPoint(new Vector3(x, y, 0f));
            near.z = -near.z;
            mid.z = -mid.z;
            return new Ray(ToWorld(near), transform.rotation * (mid - near));
        }

        /// <summary>Pixels on the screen (or target); z is the depth along the camera's forward in world units.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
            Rect r = pixelRect;
            float w = clip.w != 0f ? clip.w : 1f;
            return new Vector3(r.x + (clip.x / w + 1f) * 0.5f * r.width, r.y + (clip.y / w + 1f) * 0.5f * r.height, -v.z);
        }

        /// <summary>Clears the target's pixel rect to the background colour between the camera scripts' OnPreRender and OnPostRender.</summary>
        public void Render()
        {
            Message("OnPreRender");
            if (m_TargetTexture != null)
            {
                Color32 c = m_BackgroundColor;
                Rect r = pixelRect;
                int w = m_TargetTexture.width;
                for (int y = (int)r.yMin; y < (int)r.yMax; y++)
                {
                    for (int x = (int)r.xMin; x < (int)r.xMax; x++) m_TargetTexture.pixels[y * w + x] = c;
                }
            }
            Message("OnPostRender");
        }

        void Message(string message)
        {
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy) EngineHost.Call(b, message);
            }
        }
    }
}
