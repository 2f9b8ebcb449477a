// Stand-in for the engine's Transform and RectTransform: hierarchy, child order, local/world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();
        internal Dictionary<int, Transform> ghosts;   // placeholder children answered by GetChild
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, sc = lossyScale; Quaternion wr = rotation;
            Detach();
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p is null ? Vector3.one : p.lossyScale;
                ls = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
            }
            go.ActiveChanged(was);
        }
        internal void Detach() { _parent?.children.Remove(this); _parent = null; }

        // Swaps this Transform for a RectTransform in place (the engine does so when a UI component is added).
        internal void Become(Transform t)
        {
            t.go = go; t._parent = _parent; t.children = children; t.lp = lp; t.lr = lr; t.ls = ls;
            if (!(_parent is null)) _parent.children[_parent.children.IndexOf(this)] = t;
            foreach (var c in children) c._parent = t;
            go.comps[0] = t;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index >= 0 && index < children.Count) return children[index];
            // An index out of range throws as in Unity. On a placeholder object, though, a
            // non-negative index past the end yields a ghost child. That child is cached per index
            // and kept out of children and childCount.
            if (!go.placeholder || index < 0) throw new UnityException("Transform child out of bounds");
            ghosts ??= new Dictionary<int, Transform>();
            if (!ghosts.TryGetValue(index, out var t))
            {
                t = ghosts[index] = Placeholders.Make(go.name + "[" + index + "]", null, go.asset).transform;
                t._parent = this;
            }
            return t;
        }
        public Transform root { get { var t = this; while (!(t._parent is null)) t = t._parent; return t; } }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 position
        {
            get => _parent is null ? lp : _parent.TransformPoint(lp);
            set => lp = _parent is null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent is null ? lr : _parent.rotation * lr;
            set => lr = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get { var s = _parent is null ? Vector3.one : _parent.lossyScale; return new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z); }
        }
        public Vector3 TransformPoint(Vector3 v)
        {
            var p = lp + lr * new Vector3(v.x * ls.x, v.y * ls.y, v.z * ls.z);
            return _parent is null ? p : _parent.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 v)
        {
            var p = Quaternion.Inverse(lr) * ((_parent is null ? v : _parent.InverseTransformPoint(v)) - lp);
            return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
        }
        /// <summary>
        /// A zero scale divides to 0 here instead of giving an infinity.
        /// </summary>
        static float Div(float a, float b) => b == 0 ? 0 : a / b;
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get => lp; set => lp = new Vector3(value.x, value.y, lp.z); }
        public Rect rect
        {
            get
            {
                var ps = _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x, h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }
}
