// Stand-in for the engine's serializer: Instantiate's deep copy, inspector defaults and blank placeholders for unset references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Copier
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static bool EngineType(Type t) => t.Namespace != null && (t.Namespace == "UnityEngine" || t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace == "UnityEngine.EventSystems");

        // Fields the engine would serialize on a project class.
        internal static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && SerializableType(f.FieldType);

        internal static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && EngineType(t))) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && SerializableType(t.GetElementType());
            // A List whose element type is itself a List or an array passes this check, so nested
            // collections are copied and filled here; Unity does not serialize nested collections
            // such as List<List<T>> or List<int[]>.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
        }

        internal static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, (Vector3, Quaternion)? at)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var o = original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            var root = CloneTree(srcGo, map, made);
            if (srcGo.hidden != null)
            {
                root.hidden = new List<GameObject>();
                foreach (var h in srcGo.hidden) { Engine.placeholderMode = true; Engine.placeholderAsset = root.asset; try { root.hidden.Add(CloneTree(h, map, null)); } finally { Engine.placeholderMode = false; } }
            }
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c) CopyComponent(c, (Component)kv.Value, map);
            if (at.HasValue) { root.transform.position = at.Value.Item1; root.transform.rotation = at.Value.Item2; }
            if (parent != null) root.transform.SetParent(parent, worldStays);
            if (root.live) foreach (var g in made) if (!g.destroyed && g.activeInHierarchy) Engine.Wake(g);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name);
            made?.Add(go);
            map[src] = go;
            go.self = src.self; go.tag = src.tag; go.layer = src.layer; go.placeholder |= src.placeholder; go.hideFlags = src.hideFlags;
            if (src.transform is RectTransform) go.transform.Become(new RectTransform());
            map[src.transform] = go.transform;
            for (int i = 1; i < src.comps.Count; i++)
            {
                var c = (Component)Activator.CreateInstance(src.comps[i].GetType(), true);
                c.go = go; go.comps.Add(c); map[src.comps[i]] = c;
                if (c is MonoBehaviour mb && !go.asset) Engine.behaviours.Add(mb);
            }
            foreach (var t in src.transform.children)
            {
                var child = CloneTree(t.go, map, made).transform;
                child._parent = go.transform; go.transform.children.Add(child);
            }
            return go;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map)
        {
            if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
            if (src is Transform t) { var d = (Transform)dst; d.lp = t.lp; d.lr = t.lr; d.ls = t.ls; }
            CopyFields(src, dst, map, 0);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            for (var type = src.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component) && type != typeof(Transform) && type != typeof(object); type = type.BaseType)
                foreach (var f in type.GetFields(Fields))
                {
                    if (!(EngineType(type) || Serialized(f))) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return na;
                case IList l when v.GetType().IsGenericType:
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) nl.Add(CopyValue(e, map, depth));
                    return nl;
                // Dictionary fields reach this case because Dictionary carries [Serializable] and
                // so passes SerializableType. The clone gets a new dictionary holding the same
                // keys and values. Unity does not serialize dictionaries, so its Instantiate does
                // not carry their entries into a clone.
                case IDictionary d:
                    var nd = (IDictionary)Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in d) nd[e.Key] = e.Value;
                    return nd;
            }
            var t = v.GetType();
            if (t.IsValueType || depth > 10 || EngineType(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return v;
            var n = New(t);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }

    static class Placeholders
    {
        internal static GameObject Make(string name, Type comp, bool asset)
        {
            Engine.placeholderMode = true; Engine.placeholderAsset = asset;
            GameObject go;
            try { go = new GameObject(name); } finally { Engine.placeholderMode = false; }
            go.transform.Become(new RectTransform());
            if (comp != null) go.AddComponent(comp);
            return go;
        }

        internal static Component Conjure(GameObject go, Type t)
        {
            t = Concrete(t);
            return t == null ? null : go.AddComponent(t);
        }

        static Type Concrete(Type t)
        {
            if (t == typeof(Renderer)) return typeof(SpriteRenderer);
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            return typeof(Component).IsAssignableFrom(t) && Copier.EngineType(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) ? t : null;
        }

        // Serializer defaults and placeholders for the unset inspector fields of a component a builder made.
        internal static void Fill(Component c, GameObject root)
        {
            if (!Copier.EngineType(c.GetType())) FillFields(c, c.GetType(), root, 0);
        }

        static void FillFields(object target, Type type, GameObject root, int depth)
        {
            for (; type != null && type != typeof(object) && !Copier.EngineType(type); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Copier.Serialized(f)) continue;
                    var v = f.GetValue(target); var ft = f.FieldType;
                    if (v is Object o ? o != null : v != null)
                    {
                        if (depth < 10 && !ft.IsValueType && !Copier.EngineType(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && !(v is Object)) FillFields(v, v.GetType(), root, depth + 1);
                        continue;
                    }
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType) v = Activator.CreateInstance(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) { if (f.IsDefined(typeof(HideInInspector))) continue; v = Blank(ft, f.Name, root); }
                    else if (!ft.IsValueType && depth < 10) { v = Copier.New(ft); FillFields(v, ft, root, depth + 1); }
                    if (v != null) f.SetValue(target, v);
                }
        }

        /// <summary>
        /// An unassigned serialized reference of an asset or engine component type gets a made-up
        /// object here: a blank Sprite, AudioClip, TextAsset or 100x100 Texture2D, or a hidden
        /// placeholder GameObject. In Unity, a field left unset in the inspector stays null.
        /// </summary>
        static Object Blank(Type t, string name, GameObject root)
        {
            if (t == typeof(Sprite)) return Sprite.Blank(name);
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(TextAsset)) return new TextAsset("") { name = name };
            if (t == typeof(Texture2D)) return new Texture2D(100, 100) { name = name };
            var comp = t == typeof(GameObject) ? null : Concrete(t);
            if (t != typeof(GameObject) && comp == null) return null;
            var go = Make(name, typeof(Transform).IsAssignableFrom(comp ?? typeof(GameObject)) ? null : comp, root.asset);
            (root.hidden ??= new List<GameObject>()).Add(go);
            return t == typeof(GameObject) ? go : (Object)go.GetComponent(t);
        }
    }
}
