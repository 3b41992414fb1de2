// Plain stand-in for Unity's GameObject: components, activation, tags/layers, Find by name or path, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_dontDestroy;
        internal bool m_placeholder;   // stands for scene/prefab content: answers GetComponent/GetChild/Find by adding blanks
        internal bool m_asset;         // a prefab asset (Resources.Load): not in the scene, no life cycle
        internal int m_depth;          // placeholder fill depth
        string m_tag = "Untagged";
        int m_layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool rect, bool asset)
        {
            m_name = name ?? "";
            m_asset = asset;
            var tr = rect ? new RectTransform() : new Transform();
            tr.m_go = this;
            m_components.Add(tr);
            if (!asset) EngineLoop.s_objects.Add(this);
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || m_asset) return false;
                for (var t = transform; t != null; t = t.m_parent) if (!t.m_go.m_active) return false;
                return true;
            }
        }
        /// <summary>
        /// Any string is accepted here, with null or empty becoming "Untagged", whereas Unity
        /// throws for a tag that is not defined in the project.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public int layer
        {
            get => m_layer;
            set { if (value < 0 || value > 31) { Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]"); return; } m_layer = value; }
        }
        /// <summary>
        /// This is a plain string comparison, so an undefined tag simply gives false here, where
        /// Unity also logs an error that the tag is not defined.
        /// </summary>
        public bool CompareTag(string t) => m_tag == t;

        public void SetActive(bool value)
        {
            if (m_destroyed || m_active == value) return;
            EngineLoop.ChangeHierarchy(this, () => m_active = value);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => EngineLoop.AddComponent(this, componentType, m_placeholder);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            if (m_destroyed) return null;
            foreach (var c in m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            // On a placeholder object a missing component is created and returned, so the lookup
            // succeeds where Unity would return null.
            return PlaceholderAdd(type);
        }

        internal Component PlaceholderAdd(Type type)
        {
            if (!m_placeholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface
                || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            return AddComponent(type);
        }

        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = FindInTree(type, includeInactive, true).FirstOrDefault();
            if (found != null) return found;
            // The same placeholder fill applies here when nothing in the tree matches, unlike
            // Unity, which only returns null.
            return (includeInactive || activeInHierarchy || m_asset) ? PlaceholderAdd(type) : null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) => FindInTree(typeof(T), includeInactive, false).Cast<T>().ToArray();

        IEnumerable<Component> FindInTree(Type type, bool includeInactive, bool first)
        {
            var stack = new List<GameObject> { this };
            for (int i = 0; i < stack.Count; i++)
            {
                var go = stack[i];
                if (!includeInactive && !go.m_asset && !go.activeInHierarchy) continue;
                foreach (var c in go.m_components) if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
                foreach (var ch in go.transform.m_children) stack.Add(ch.m_go);
            }
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var go in EngineLoop.s_objects.ToArray())
                if (!go.m_destroyed && go.activeInHierarchy && MatchesPath(go, name)) return go;
            return null;
        }
        internal static bool MatchesPath(GameObject go, string path)
        {
            bool rooted = path.StartsWith("/");
            var parts = path.Trim('/').Split('/');
            var t = go.transform;
            for (int i = parts.Length - 1; i >= 0; i--)
            {
                if (t == null || t.m_go.name != parts[i]) return false;
                t = t.m_parent;
            }
            return !rooted || t == null;
        }

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            if (!EngineLoop.Deliver(this, methodName, value, true, value != null))
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}
