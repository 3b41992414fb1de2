// Plain stand-in for Unity's serializer: scene/prefab content as blank placeholders, and Instantiate's deep copy with remapped references.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serialization
    {
        const BindingFlags Decl = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_all = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        /// <summary>A type of this stand-in (UnityEngine and the plug-ins), as opposed to the game's own.</summary>
        internal static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        /// <summary>The fields Unity's serializer writes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_serialized.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Decl))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    list.Add(f);
                }
            return s_serialized[type] = list.ToArray();
        }

        /// <summary>All instance fields below the engine base classes (the native state of the stand-in's own components).</summary>
        internal static FieldInfo[] AllFields(Type type)
        {
            if (s_all.TryGetValue(type, out var r)) return r;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (var f in t.GetFields(Decl)) if (!f.IsLiteral) list.Add(f);
            return s_all[type] = list.ToArray();
        }

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
            && t != typeof(string) && !t.IsArray && t.IsDefined(typeof(SerializableAttribute), false)
            && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static bool IsSerializableLeaf(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsSerializableClass(t)
            || (t.IsValueType && (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine") && t != typeof(decimal) && !t.IsGenericType);

        internal static bool IsSerializableType(Type t)
        {
            var e = ElementType(t);
            if (e != null) return ElementType(e) == null && IsSerializableLeaf(e);
            return IsSerializableLeaf(t);
        }

        internal static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }
    }

    /// <summary>Blank placeholders for what a scene, prefab or art would have held.</summary>
    internal static class Placeholders
    {
        static List<GameObject> s_sceneObjects;
        static List<Component> s_sceneComponents;

        static List<(GameObject go, Dictionary<string, int> lists)> s_sceneLists;

        internal static void BeginScene(List<GameObject> objects, List<Component> components, List<(GameObject, Dictionary<string, int>)> lists = null) { s_sceneObjects = objects; s_sceneComponents = components; s_sceneLists = lists; }
        internal static void EndScene() { s_sceneObjects = null; s_sceneComponents = null; s_sceneLists = null; s_scenePrefabs = null; s_scenePlaces = null; }

        static List<(GameObject go, Dictionary<string, string> places)> s_scenePlaces;
        internal static void ScenePlaces(List<(GameObject, Dictionary<string, string>)> places) => s_scenePlaces = places;

        static List<(GameObject go, Dictionary<string, Type[]> prefabs)> s_scenePrefabs;
        internal static void ScenePrefabs(List<(GameObject, Dictionary<string, Type[]>)> prefabs) => s_scenePrefabs = prefabs;

        /// <summary>The prefab asset a scene object's field holds, as the scene says (its root's components, their fields blank placeholders); null when none.</summary>
        static GameObject Prefab(GameObject host, string field, string name)
        {
            var held = s_scenePrefabs?.FirstOrDefault(x => x.go == host).prefabs;
            if (held == null || !held.TryGetValue(field, out var types)) return null;
            var prefab = new GameObject(name, true, true) { m_placeholder = true };
            var scene = (s_sceneObjects, s_sceneComponents);
            s_sceneObjects = null; s_sceneComponents = null;
            try { foreach (var t in types) prefab.AddComponent(t); }
            finally { (s_sceneObjects, s_sceneComponents) = scene; }
            return prefab;
        }

        internal static Transform NewChild(Transform parent, string name)
        {
            var go = new GameObject(name, true, parent.m_go.m_asset) { m_placeholder = true, m_depth = parent.m_go.m_depth + 1 };
            go.transform.m_parent = parent;
            parent.m_children.Add(go.transform);
            return go.transform;
        }

        internal static void FillComponent(Component c)
        {
            var go = c.gameObject;
            Fill(c, c.GetType(), go, go.m_depth);
        }

        static void Fill(object target, Type type, GameObject host, int depth)
        {
            foreach (var f in Serialization.SerializedFields(type))
            {
                bool shown = !f.IsDefined(typeof(HideInInspector), true);
                object v = f.GetValue(target);
                object nv = Value(v, f.FieldType, f.Name, f.Name, shown, host, depth, false);
                if (!ReferenceEquals(v, nv)) f.SetValue(target, nv);
            }
        }

        static object Value(object v, Type t, string name, string field, bool shown, GameObject host, int depth, bool element)
        {
            if (t == typeof(string)) return v ?? "";
            if (typeof(Object).IsAssignableFrom(t))
            {
                // Unity leaves an unassigned object reference null, but here a null reference on a
                // field without [HideInInspector] gets a made-up object from MakeObject, as long
                // as the depth is within EngineLoop.PlaceholderDepth.
                if (v != null || !shown) return v;
                return MakeObject(t, name, field, host, depth, element);
            }
            var et = Serialization.ElementType(t);
            if (et != null)
            {
                IList list = (IList)v;
                if (list == null)
                {
                    // Unity gives an unassigned array or list field an empty collection. Here a
                    // shown field within the placeholder depth gets
                    // EngineLoop.PlaceholderListCount blank items, or the count the scene lists
                    // for that field.
                    int n = shown && depth <= EngineLoop.PlaceholderDepth ? EngineLoop.PlaceholderListCount : 0;
                    var held = s_sceneLists?.FirstOrDefault(x => x.go == host).lists;
                    if (held != null && held.TryGetValue(field, out var count)) n = count;
                    list = t.IsArray ? (IList)Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(t);
                    if (!t.IsArray) for (int i = 0; i < n; i++) list.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    var item = list[i];
                    var ni = Value(item, et, name + "[" + i + "]", field, shown, host, depth, true);
                    if (!ReferenceEquals(item, ni)) list[i] = ni;
                }
                return list;
            }
            if (Serialization.IsSerializableClass(t))
            {
                if (depth > EngineLoop.PlaceholderDepth + 2) return v;
                if (v == null) v = Serialization.NewInstance(t);
                Fill(v, t, host, depth + 1);
                return v;
            }
            return v;
        }

        /// <summary>The placeholder of a field: a child named after it inside its own blank group "[field]" under the component's
        /// object (a list's items share one group), so that walking up from it (transform.parent) reaches a group, not the scene object.</summary>
        static Transform NewField(GameObject host, string field, string name)
        {
            var places = s_scenePlaces?.FirstOrDefault(x => x.go == host).places;
            if (places != null && places.TryGetValue(field, out var path))
            {
                // the object the scene keeps at that path under the host (the path's groups made as needed)
                var at = host.transform;
                foreach (var part in path.Split('/'))
                    at = at.m_children.FirstOrDefault(c => c.m_go.m_placeholder && c.m_go.name == part) ?? NewChild(at, part);
                return at;
            }
            string groupName = "[" + field + "]";
            Transform group = null;
            foreach (var c in host.transform.m_children) if (c.m_go.m_placeholder && c.m_go.name == groupName) { group = c; break; }
            if (group == null) group = NewChild(host.transform, groupName);
            var t = NewChild(group, name);
            t.m_go.m_depth = group.m_go.m_depth;
            return t;
        }

        static string Norm(string s) => new string(s.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());

        static object MakeObject(Type t, string name, string field, GameObject host, int depth, bool element)
        {
            if (depth > EngineLoop.PlaceholderDepth) return null;
            GameObject named = null;
            if (!element && s_sceneObjects != null) named = s_sceneObjects.FirstOrDefault(g => !g.m_destroyed && Norm(g.name) == Norm(name));
            if (t == typeof(GameObject))
                return named ?? Prefab(host, field, name) ?? NewField(host, field, name).gameObject;
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (named != null)
                {
                    var c = named.GetComponent(t);
                    if (c != null) return c;
                }
                if (!element && s_sceneComponents != null && !Serialization.IsStandIn(t))
                {
                    var c = s_sceneComponents.FirstOrDefault(x => !x.m_destroyed && t.IsInstanceOfType(x));
                    if (c != null) return c;
                }
                if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return null;
                var child = NewField(host, field, name).gameObject;
                if (t == typeof(Transform) || t == typeof(RectTransform)) return child.transform;
                return child.AddComponent(t);
            }
            if (t.IsAbstract) return null;
            var o = (Object)Serialization.NewInstance(t);
            o.m_name = name;
            if (!Serialization.IsStandIn(t)) Fill(o, t, host, depth + 1);
            return o;
        }
    }

    /// <summary>Instantiate's copy of a GameObject tree: components' serialized fields, references inside the tree remapped to the clones.</summary>
    internal static class Cloner
    {
        internal static Dictionary<Object, Object> CloneTree(GameObject src, Transform parent, bool worldStays, bool setPose, Vector3 pos, Quaternion rot)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            EngineLoop.BeginDefer();
            try
            {
                var root = CreateClones(src, null, map);
                root.m_name = src.m_name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map, 0);
                var rt = root.transform;
                if (parent == null)
                {
                    if (setPose) { rt.m_localPosition = pos; rt.m_localRotation = rot; }
                    else { rt.m_localPosition = src.transform.position; rt.m_localRotation = src.transform.rotation; }
                }
                else
                {
                    rt.m_parent = parent;
                    parent.m_children.Add(rt);
                    if (setPose) { rt.position = pos; rt.rotation = rot; }
                    else if (worldStays)
                    {
                        rt.position = src.transform.position; rt.rotation = src.transform.rotation;
                        var ps = parent.lossyScale; var ws = src.transform.lossyScale;
                        rt.m_localScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
                    }
                }
            }
            finally { EngineLoop.EndDefer(); }
            return map;
        }

        static GameObject CreateClones(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var st = src.transform;
            var go = new GameObject(src.m_name, st is RectTransform, false)
            {
                m_active = src.m_active, m_placeholder = src.m_placeholder, m_depth = src.m_depth, tag = src.tag, layer = src.layer,
            };
            var t = go.transform;
            map[src] = go; map[st] = t;
            t.m_localPosition = st.m_localPosition; t.m_localRotation = st.m_localRotation; t.m_localScale = st.m_localScale;
            if (st is RectTransform sr && t is RectTransform tr)
            {
                tr.m_anchorMin = sr.m_anchorMin; tr.m_anchorMax = sr.m_anchorMax; tr.m_pivot = sr.m_pivot; tr.m_sizeDelta = sr.m_sizeDelta;
            }
            if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
            foreach (var c in src.m_components.ToArray())
            {
                if (c is Transform || c.m_destroyed) continue;
                var cc = EngineLoop.CreateComponentRaw(go, c.GetType());
                if (cc == null) continue;
                if (c is Behaviour b) ((Behaviour)cc).m_enabled = b.m_enabled;
                map[c] = cc;
            }
            foreach (var ch in st.m_children.ToArray()) CreateClones(ch.m_go, t, map);
            return go;
        }

        static readonly object Keep = new object();

        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            bool standIn = Serialization.IsStandIn(type);
            var fields = standIn ? Serialization.AllFields(type) : Serialization.SerializedFields(type);
            foreach (var f in fields)
            {
                var v = Copy(f.GetValue(src), map, depth, standIn);
                if (!ReferenceEquals(v, Keep)) f.SetValue(dst, v);
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth, bool standIn)
        {
            switch (v)
            {
                // A null string, list, array or [Serializable] class value stays null in the clone
                // here. Unity's deserializer gives such serialized fields an empty string, an
                // empty collection or a new instance.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string _: return v;
                case Delegate _: return Keep;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (depth > 16) return Keep;
            if (v is Array arr && arr.Rank == 1)
            {
                var na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) { var e = Copy(arr.GetValue(i), map, depth + 1, standIn); if (!ReferenceEquals(e, Keep)) na.SetValue(e, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in src) { var e = Copy(item, map, depth + 1, standIn); nl.Add(ReferenceEquals(e, Keep) ? item : e); }
                return nl;
            }
            if (Serialization.IsSerializableClass(t))
            {
                var n = Serialization.NewInstance(t);
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return Keep;
        }
    }
}
