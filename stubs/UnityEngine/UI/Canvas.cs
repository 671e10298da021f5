// Stand-in for Unity's Canvas, CanvasScaler, CanvasGroup and RectTransformUtility (engine not on
// these machines). A root canvas covers the screen as an overlay: its world units are screen pixels
// (origin bottom-left), scaled by the CanvasScaler's "scale with screen size" factor (width match).
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : UIBehaviour
    {
        [SerializeField] Camera m_WorldCamera;

        public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }

        /// <summary>Screen width over the reference width of the root canvas's CanvasScaler; 1 without one.</summary>
        public float scaleFactor
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                CanvasScaler scaler = root.GetComponent<CanvasScaler>();
                return scaler != null ? Screen.width / scaler.referenceResolution.x : 1f;
            }
        }

        protected override void OnEnable() { Place(); }

        /// <summary>A root canvas: centred on the screen, scaled by scaleFactor, its rect the screen size in canvas units.</summary>
        internal void Place()
        {
            if (transform.parent != null && transform.parent.GetComponentInParent<Canvas>() != null) return;
            RectTransform rt = (RectTransform)transform;
            float s = scaleFactor;
            rt.anchorMin = rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            rt.rotation = Quaternion.identity;
            rt.localScale = new Vector3(s, s, s);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value; } }

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

    }

    public static class RectTransformUtility
    {
        /// <summary>True when the point lies inside the rect's four world corners (world units are screen pixels).</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            if (rect == null) return false;
            Vector3[] c = WorldCorners(rect);
            bool positive = false, negative = false;
            for (int i = 0; i < 4; i++)
            {
                Vector3 a = c[i], b = c[(i + 1) % 4];
                float cross = (b.x - a.x) * (screenPoint.y - a.y) - (b.y - a.y) * (screenPoint.x - a.x);
                if (cross > 0) positive = true;
                if (cross < 0) negative = true;
            }
            return positive != negative;
        }

        /// <summary>The camera is not needed: every canvas here maps its world units to screen pixels.</summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return RectangleContainsScreenPoint(rect, screenPoint);
        }

        /// <summary>Bottom-left, top-left, top-right, bottom-right corners of the rect in world space.</summary>
        internal static Vector3[] WorldCorners(RectTransform rect)
        {
            Rect r = rect.rect;
            Matrix4x4 m = rect.localToWorldMatrix;
            return new[]
            {
                m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0)),
                m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0)),
                m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0)),
                m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0)),
            };
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

        /// <summary>The canvas is scaled so that this width fills the screen width.</summary>
        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set
            {
                m_ReferenceResolution = value;
                if (isActiveAndEnabled) PlaceCanvas();
            }
        }

        protected override void OnEnable() { PlaceCanvas(); }

        void PlaceCanvas()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null) canvas.Place();
        }
    }
}
