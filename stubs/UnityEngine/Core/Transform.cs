// Stand-in for Unity's Transform and RectTransform (engine not on these machines): the hierarchy,
// local and world position, rotation and scale, and the UI rectangle (anchors, pivot, size) without
// a layout engine: anchoredPosition is the local position measured from the anchor point.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Transform parentInternal;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] Vector3 m_LocalPosition = Vector3.zero;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            m_LocalPosition = other.m_LocalPosition;
            m_LocalRotation = other.m_LocalRotation;
            m_LocalScale = other.m_LocalScale;
            parentInternal = other.parentInternal;
            children.AddRange(other.children);
            foreach (Transform c in children) c.parentInternal = this;
            if (parentInternal != null) parentInternal.children[parentInternal.children.IndexOf(other)] = this;
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return parentInternal == null ? local : parentInternal.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 position
        {
            get { return parentInternal == null ? m_LocalPosition : parentInternal.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition); }
            set { m_LocalPosition = parentInternal == null ? value : parentInternal.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentInternal == null ? m_LocalRotation : parentInternal.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentInternal == null ? value : Quaternion.Inverse(parentInternal.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            // Multiplies the scales axis by axis and ignores rotation, while Unity derives
            // lossyScale from the world matrix. For example, a parent scaled (2,1,1) with a child
            // turned 90 degrees about z gives about (1,2,1) in Unity but (2,1,1) here.
            get { return parentInternal == null ? m_LocalScale : Vector3.Scale(parentInternal.lossyScale, m_LocalScale); }
        }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }

        public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

        public Vector3 TransformVector(Vector3 v) { return localToWorldMatrix.MultiplyVector(v); }

        public Vector3 InverseTransformVector(Vector3 v) { return worldToLocalMatrix.MultiplyVector(v); }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

        public Transform parent
        {
            get { return parentInternal; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentInternal != null) t = t.parentInternal;
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException for a child out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Finds a descendant by name or by a path such as "Menu/InputField".</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t.children)
                {
                    if (c.gameObject_.name == part) { next = c; break; }
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentInternal) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool wasActive = gameObject_.activeInHierarchy;
            List<Transform> oldList = parentInternal != null ? parentInternal.children : EngineHost.RootList(this);
            oldList.Remove(this);
            parentInternal = p;
            if (p != null) p.children.Add(this);
            else EngineHost.RootList(this).Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x != 0 ? scale.x / ps.x : scale.x, ps.y != 0 ? scale.y / ps.y : scale.y, ps.z != 0 ? scale.z / ps.z : scale.z);
            }
            EngineHost.ActivationChanged(gameObject_, wasActive);
        }

        List<Transform> Siblings() { return parentInternal != null ? parentInternal.children : EngineHost.RootList(this); }

        public int GetSiblingIndex() { return Siblings().IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = Siblings();
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_SizeDelta = r.m_SizeDelta;
                m_Pivot = r.m_Pivot;
            }
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        /// <summary>The parent's rectangle; the screen for a root (a canvas covers the screen).</summary>
        Rect ParentRect()
        {
            if (parentInternal is RectTransform p) return p.rect;
            return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
        }

        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            Vector2 aMin = pr.min + Vector2.Scale(pr.size, m_AnchorMin);
            Vector2 aMax = pr.min + Vector2.Scale(pr.size, m_AnchorMax);
            return aMin + Vector2.Scale(aMax - aMin, m_Pivot);
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRectSize(), m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 ParentRectSize()
        {
            if (m_AnchorMin == m_AnchorMax) return Vector2.zero;
            return ParentRect().size;
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference(); }
            set
            {
                Vector2 p = value + AnchorReference();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 change = value - offsetMin;
                m_SizeDelta -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 change = value - offsetMax;
                m_SizeDelta += change;
                anchoredPosition += Vector2.Scale(change, m_Pivot);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 parentSize = ParentRectSize();
            Vector2 s = m_SizeDelta;
            s[i] = size - parentSize[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = s;
        }
    }
}
