// Plain stand-in for Unity's Transform and RectTransform: hierarchy, siblings, local/world pose, UI rect layout.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        // ---- hierarchy ----
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent) || m_destroyed) return;
            if (p != null && (p == this || p.IsChildOf(this))) { Debug.LogError("Cannot set the parent: it would create a cycle."); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            EngineLoop.ChangeHierarchy(m_go, () =>
            {
                m_parent?.m_children.Remove(this);
                m_parent = p;
                if (p != null) { p.m_children.Add(this); m_go.m_dontDestroy = false; }
                if (worldPositionStays)
                {
                    position = wp; rotation = wr;
                    var ps = p != null ? p.lossyScale : Vector3.one;
                    m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                }
            });
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;
        public int childCount => m_children.Count;
        public Transform GetChild(int index)
        {
            // Unity throws when the index is out of bounds. On a placeholder object, this stub
            // instead makes blank children named Child0, Child1 and so on until the index exists.
            // So only a negative index, or an index too high on a non-placeholder object, throws.
            if (index >= m_children.Count && index >= 0 && m_go.m_placeholder)
                while (m_children.Count <= index) Placeholders.NewChild(this, "Child" + m_children.Count);
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_children) if (c.m_go.name == part) { next = c; break; }
                if (next == null)
                {
                    // Unity returns null when a path part is not found. Here a placeholder object
                    // makes a blank child of that name and the search goes on from it. Only a
                    // missing part under a non-placeholder object gives null.
                    if (!t.m_go.m_placeholder) return null;
                    next = Placeholders.NewChild(t, part);
                }
                t = next;
            }
            return t;
        }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

        // ---- siblings ----
        List<Transform> Siblings()
        {
            if (m_parent != null) return m_parent.m_children;
            var roots = new List<Transform>();
            foreach (var go in EngineLoop.s_objects) if (!go.m_destroyed && go.transform.m_parent == null) roots.Add(go.transform);
            return roots;
        }
        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                var roots = Siblings();
                index = Math.Max(0, Math.Min(index, roots.Count - 1));
                roots.Remove(this);
                var objs = EngineLoop.s_objects;
                objs.Remove(m_go);
                int at = index < roots.Count ? objs.IndexOf(roots[index].m_go) : objs.Count;
                objs.Insert(at < 0 ? objs.Count : at, m_go);
                return;
            }
            var list = m_parent.m_children;
            list.Remove(this);
            index = Math.Max(0, Math.Min(index, list.Count));
            list.Insert(index, this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // ---- pose ----
        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value.normalized; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
        }
        public void Rotate(float x, float y, float z) => localRotation = m_localRotation * Quaternion.Euler(x, y, z);
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Only Horizontal is defined, unlike Unity's Axis, which also has Vertical.
        /// SetSizeWithCurrentAnchors uses the enum's value as the vector index, so it only ever
        /// changes the x component.
        /// </summary>
        public enum Axis { Horizontal }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);

        Vector2 ParentSize()
        {
            if (m_parent is RectTransform prt) return prt.rect.size;
            if (m_parent == null) return new Vector2(Screen.width, Screen.height);
            return Vector2.zero;
        }
        Vector2 AnchorReference()
        {
            if (!(m_parent is RectTransform prt)) return Vector2.zero;
            var pr = prt.rect;
            var a = new Vector2(Mathf.LerpUnclamped(m_anchorMin.x, m_anchorMax.x, m_pivot.x), Mathf.LerpUnclamped(m_anchorMin.y, m_anchorMax.y, m_pivot.y));
            return pr.min + Vector2.Scale(a, pr.size);
        }
        public Vector2 anchoredPosition
        {
            get => (Vector2)m_localPosition - AnchorReference();
            set { var r = AnchorReference(); m_localPosition = new Vector3(r.x + value.x, r.y + value.y, m_localPosition.z); }
        }
        public Vector2 anchorMin { get => m_anchorMin; set { var a = anchoredPosition; m_anchorMin = value; anchoredPosition = a; } }
        public Vector2 anchorMax { get => m_anchorMax; set { var a = anchoredPosition; m_anchorMax = value; anchoredPosition = a; } }
        public Vector2 pivot { get => m_pivot; set { var a = anchoredPosition; m_pivot = value; anchoredPosition = a; } }
        public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
        public Rect rect
        {
            get
            {
                var size = m_sizeDelta + Vector2.Scale(m_anchorMax - m_anchorMin, ParentSize());
                return new Rect(-m_pivot.x * size.x, -m_pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set
            {
                var off = value - offsetMin;
                var a = anchoredPosition;
                m_sizeDelta -= off;
                anchoredPosition = a + Vector2.Scale(off, Vector2.one - m_pivot);
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set
            {
                var off = value - offsetMax;
                var a = anchoredPosition;
                m_sizeDelta += off;
                anchoredPosition = a + Vector2.Scale(off, m_pivot);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var ps = ParentSize();
            var sd = m_sizeDelta;
            sd[i] = size - ps[i] * (m_anchorMax[i] - m_anchorMin[i]);
            m_sizeDelta = sd;
        }
    }
}
