// Stands in for the Unity engine's Transform and RectTransform: parent, ordered children and plain position/rotation/scale values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
        public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
        public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
        public Vector3 position { get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); } set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); } }
        public Quaternion rotation { get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; } set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Multiplies the scales axis by axis up the chain and ignores rotation. Under a rotated
        /// parent with unequal scales, this can differ from Unity's lossyScale, which takes the
        /// rotation into account.
        /// </summary>
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale, local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(scale.x != 0f ? local.x / scale.x : 0f, scale.y != 0f ? local.y / scale.y : 0f, scale.z != 0f ? local.z / scale.z : 0f);
        }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
        public void Translate(Vector3 translation, Space relativeTo) { position += relativeTo == Space.Self ? rotation * translation : translation; }
        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) { return m_children[index]; }
        /// <summary>
        /// Children are enumerated from a copy taken at the start, so reparenting inside a foreach
        /// still visits every child. Unity's enumerator reads the live children by index and can
        /// skip some.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent) return;
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            m_parent?.m_children.Remove(this);
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_localScale = new Vector3(parentScale.x != 0f ? worldScale.x / parentScale.x : 0f, parentScale.y != 0f ? worldScale.y / parentScale.y : 0f, parentScale.z != 0f ? worldScale.z / parentScale.z : 0f);
            }
            if (!m_gameObject.m_isAsset) EngineHost.RefreshHierarchy(m_gameObject);
        }

        List<Transform> Siblings => m_parent?.m_children;
        public void SetSiblingIndex(int index)
        {
            // A transform without a parent is left as it is here, whereas Unity reorders root
            // objects within the scene.
            if (Siblings == null) return;
            Siblings.Remove(this);
            Siblings.Insert(Math.Max(0, Math.Min(index, Siblings.Count)), this);
        }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        // "a/b/c" walks down the children by name.
        public Transform Find(string name)
        {
            string[] parts = name.Split(new[] { '/' }, 2);
            foreach (Transform child in m_children)
            {
                if (child.name != parts[0] || child.m_destroyed) continue;
                Transform found = parts.Length > 1 ? child.Find(parts[1]) : child;
                if (found != null) return found;
            }
            return null;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Used when a GameObject's Transform is replaced by a RectTransform.
        internal void TakePlaceOf(Transform old)
        {
            m_parent = old.m_parent;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(old)] = this;
            m_children = old.m_children;
            foreach (Transform child in m_children) child.m_parent = this;
            m_localPosition = old.m_localPosition;
            m_localRotation = old.m_localRotation;
            m_localScale = old.m_localScale;
        }
    }

    public enum Space { World, Self }

    // The UI layout box: anchors in the parent's rect, pivot and size; anchoredPosition is the pivot's offset from the anchors' reference point.
    public sealed class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get { return m_anchorMin; } set { m_anchorMin = value; } }
        public Vector2 anchorMax { get { return m_anchorMax; } set { m_anchorMax = value; } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }
        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }

        Rect ParentRect => m_parent is RectTransform parentRect ? parentRect.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);

        Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                return new Vector2(p.x + p.width * Mathf.LerpUnclamped(m_anchorMin.x, m_anchorMax.x, m_pivot.x), p.y + p.height * Mathf.LerpUnclamped(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set { Vector2 max = offsetMax; SetOffsets(value, max); }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set { Vector2 min = offsetMin; SetOffsets(min, value); }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            m_sizeDelta = max - min;
            anchoredPosition = min + Vector2.Scale(m_sizeDelta, m_pivot);
        }

        public Rect rect
        {
            get
            {
                Rect p = ParentRect;
                float width = p.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x, height = p.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
                return new Rect(-m_pivot.x * width, -m_pivot.y * height, width, height);
            }
        }
    }
}
