// Stand-in for UnityEngine.Transform and RectTransform (the Unity engine is not available here): the scene hierarchy
// with local and world position, rotation and scale. Find of a path that does not exist creates it, as a scene would
// have held it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToList().GetEnumerator();
        /// <summary>
        /// Never set by moves here; Unity sets it whenever the transform changes.
        /// </summary>
        public bool hasChanged { get; set; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = p;
            p?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = gameObject.activeInHierarchy;
            if (wasActive != nowActive) Engine.OnActiveChanged(gameObject, nowActive);
        }
        static float Div(float a, float b) => Math.Abs(b) < 1e-8f ? a : a / b;

        /// <summary>
        /// Root objects always report 0; Unity gives their order among the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // Roots keep their order here; Unity reorders them among the scene's roots.
            if (m_parent == null) return;
            var list = m_parent.m_children; list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public void DetachChildren() { foreach (var c in m_children.ToList()) c.SetParent(null); }

        /// <summary>Finds a child by name or by a '/' path. A path the scene does not hold is created (the scene data
        /// is not here), unless the object is being searched among existing ones with FindExisting.</summary>
        public Transform Find(string path)
        {
            var t = FindExisting(path);
            if (t != null) return t;
            t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.m_children.FirstOrDefault(c => c.name == part);
                if (next == null) { var go = new GameObject(part); go.transform.SetParent(t, false); next = go.transform; }
                t = next;
            }
            return t;
        }
        public Transform FindChild(string path) => Find(path);
        public Transform FindExisting(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                t = t.m_children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.LocalToWorld(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.WorldToLocal(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        internal Vector3 LocalToWorld(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        internal Vector3 WorldToLocal(Vector3 p)
        {
            var v = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
    }

    public partial class RectTransform : Transform
    {
    }
}
