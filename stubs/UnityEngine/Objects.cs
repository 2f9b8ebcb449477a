// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// HideFlags, Object, destroyed, _name, name, hideFlags, ==, !=, bool conversion, Equals,
    /// GetHashCode, ToString, ShallowCopy, Instantiate and the Destroy family all act here as in
    /// Unity, so none takes a comment; the stub's differences from the engine are noted where they
    /// occur below.
    /// </summary>
    public enum HideFlags { HideInHierarchy = 1 }

    public class Object
    {
        internal bool destroyed;
        string _name = "";
        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static Object Instantiate(Object original) => Copier.Instantiate(original, null, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Copier.Instantiate(original, null, false, (position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Copier.Instantiate(original, null, false, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Copier.Instantiate(original, null, false, (position, rotation));

        public static void Destroy(Object obj) { if (!(obj is null) && !obj.destroyed && !Engine.doomed.Contains(obj)) Engine.doomed.Add(obj); }
        public static void DestroyImmediate(Object obj) => DestroyNow(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = go.Tree(true).ToList();
                if (go.activeInHierarchy) foreach (var g in all) if (g.activeInHierarchy) Engine.Sleep(g);
                foreach (var g in all) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken && Engine.Alive(mb)) Engine.Send(mb, "OnDestroy");
                go.transform.Detach();
                foreach (var g in all)
                {
                    Engine.world.Remove(g); g.destroyed = true;
                    foreach (var c in g.comps) { if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); Engine.behaviours.Remove(mb); } c.destroyed = true; }
                    if (g.hidden != null) foreach (var h in g.hidden) DestroyNow(h);
                    if (g.transform.ghosts != null) foreach (var t in g.transform.ghosts.Values) DestroyNow(t.go);
                }
            }
            else if (obj is Transform) { }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.onEnabled) { mb.onEnabled = false; Engine.Send(mb, "OnDisable"); }
                    if (mb.awoken && Engine.Alive(mb)) Engine.Send(mb, "OnDestroy");
                    Engine.behaviours.Remove(mb);
                }
                c.go.comps.Remove(c); c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // For a child object this stub marks the child's root as kept. Unity instead only
            // accepts root objects and components on them, and warns about any other object.
            if (go != null) go.transform.root.gameObject.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type)
        {
            var r = new List<Object>();
            foreach (var go in Engine.world.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(go)) r.Add(go);
                    foreach (var c in go.comps) if (type.IsInstanceOfType(c)) r.Add(c);
                }
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool asset, placeholder, building, dontDestroy, self = true;
        internal List<GameObject> hidden;   // placeholders that belong to this root (not children)
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) { this.name = name; comps.Add(new Transform { go = this }); Engine.Register(this); }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => self && (transform._parent is null || transform._parent.go.activeInHierarchy);
        internal bool live => !asset && !building && !destroyed;

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            ActiveChanged(was);
        }

        internal void ActiveChanged(bool was)
        {
            bool now = activeInHierarchy;
            if (was == now || !live) return;
            foreach (var g in Tree(false).ToList()) if (g.activeInHierarchy == now) { if (now) Engine.Wake(g); else Engine.Sleep(g); }
        }

        // This object and its descendants, depth first (all, or only those that share this one's active state).
        internal IEnumerable<GameObject> Tree(bool all)
        {
            yield return this;
            foreach (var t in transform.children.ToArray())
                if (all || t.go.self) foreach (var g in t.go.Tree(all)) yield return g;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if ((type == typeof(RectTransform) || typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) && !(transform is RectTransform))
                transform.Become(new RectTransform());
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !asset)
            {
                Engine.behaviours.Add(mb);
                if (live && activeInHierarchy) Engine.WakeOne(mb);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in comps) if (type.IsInstanceOfType(c)) return c;
            // When no component matches, an object marked as a placeholder answers through
            // Placeholders.Conjure. Unity would return null here.
            return placeholder ? Placeholders.Conjure(this, type) : null;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var g in Tree(true))
                if (includeInactive || g.activeInHierarchy) foreach (var c in g.comps) if (c is T t) return t;
            // On a placeholder, a search that finds no match answers with a conjured component
            // instead of Unity's null.
            return placeholder ? (T)(object)Placeholders.Conjure(this, typeof(T)) : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            Tree(true).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.comps.OfType<T>()).ToArray();

        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in Engine.world.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t._parent; ok = !(t is null) && t.go.name == parts[i]; }
                if (ok && (!rooted || t._parent is null)) return go;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.world.Where(g => !g.destroyed && g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && go.live && go.activeInHierarchy && mb.awoken)
                {
                    if (value && !mb.onEnabled) { mb.onEnabled = true; Engine.Send(mb, "OnEnable"); }
                    else if (!value && mb.onEnabled) { mb.onEnabled = false; Engine.Send(mb, "OnDisable"); }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.live || !go.activeInHierarchy)
            {
                Engine.Out.WriteLine("error: Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this, frame = -1 };
            c.stack.Push(routine);
            Engine.routines.Add(c);
            Engine.Step(c);
            return c;
        }
        /// <summary>
        /// This only flags the coroutines as done. They leave Engine.routines later, not at this
        /// call.
        /// </summary>
        public void StopAllCoroutines() { foreach (var c in Engine.routines) if (c.owner == (object)this) c.done = true; }
    }
}
