// Stand-in for Unity's ScrollRect (vertical, elastic, no inertia), VerticalLayoutGroup and
// ContentSizeFitter (engine not on these machines). A drag moves the content up and down with the
// finger within its range (top at 0, bottom at its height less the view's); past either end it
// stretches as Unity's rubber band does and springs back after the release. A layout group with a
// content size fitter gives its object the height of its active rows (the rows are not placed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        const float Elasticity = 0.1f;
        bool dragging;
        float startY, pointerY;

        /// <summary>The moving content, top-anchored: anchoredPosition.y is how far it is scrolled down.</summary>
        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        /// <summary>How far the content may scroll: its height less the view's (this object's rect).</summary>
        float Range() { return Mathf.Max(0, m_Content.rect.height - ((RectTransform)transform).rect.height); }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            dragging = true;
            startY = m_Content.anchoredPosition.y;
            pointerY = 0;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            pointerY += eventData.delta.y / m_Content.lossyScale.y;
            float y = startY + pointerY;
            float inside = Mathf.Clamp(y, 0, Range());
            float over = y - inside, view = ((RectTransform)transform).rect.height;
            if (over != 0) y = inside + (1 - 1 / (Mathf.Abs(over) * 0.55f / view + 1)) * view * Mathf.Sign(over);
            m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, y);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

        /// <summary>Out of range and not held, the content eases back to the nearest end (a third of the way a frame, with Elasticity 0.1 s).</summary>
        void LateUpdate()
        {
            if (dragging || m_Content == null) return;
            float y = m_Content.anchoredPosition.y, inside = Mathf.Clamp(y, 0, Range());
            if (y == inside) return;
            y = Mathf.Abs(y - inside) < 0.5f ? inside : y + (inside - y) * Mathf.Clamp01(Time.deltaTime / Elasticity);
            m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, y);
        }
    }

    public class VerticalLayoutGroup : UIBehaviour { }

    /// <summary>Vertical fit "preferred size": each frame, where Unity rebuilds the layout, the height
    /// becomes that of the layout group's active rows (no spacing).</summary>
    public class ContentSizeFitter : UIBehaviour
    {
        void LateUpdate()
        {
            RectTransform rt = (RectTransform)transform;
            float height = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf && transform.GetChild(i) is RectTransform row) height += row.rect.height;
            }
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, height);
        }
    }
}
