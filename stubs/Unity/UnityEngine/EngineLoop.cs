// Plain stand-in for Unity's player loop: the engine API the host and the tests drive (frames, scenes, input, OS events).
//
// Engine API (the host and tests use only these):
//   EngineLoop.SetDataPath(string dir)     Application.persistentDataPath (null: env UNITY_PERSISTENT_DATA_PATH or <temp>/knife-game); reloads PlayerPrefs.
//   EngineLoop.Reset()                     drop every object (no messages), time/frame to 0, input/keyboard/quit cleared, PlayerPrefs reloaded from disk.
//   EngineLoop.Frame() / Frames(int n)     one frame in Unity's order: OnApplicationPause(false) and Start (pending), Update, plug-in answers, coroutines (yield null, WaitForSeconds,
//                                          WaitUntil...), Invoke timers, LateUpdate, WaitForEndOfFrame, end-of-frame Destroy,
//                                          scene loads, quit; then time advances by 1/60 s (scaled by Time.timeScale).
//   EngineLoop.SceneBuilder                Action<int>: builds the scene of a build index (set by the host).
//   EngineLoop.ResourcePrefabs             the root components of the prefabs that Resources.Load answers (by name; set by the host).
//   EngineLoop.LoadScene(int index)        unload the scene's objects (not DontDestroyOnLoad ones) and build scene <index> now.
//   EngineLoop.BuildScene(IEnumerable<SceneObject>)  create objects + components without Awake, fill serialized fields
//                                          (scene links first, then blank placeholders), then Awake+OnEnable in order; Start next frame.
//   EngineLoop.FindObject(string nameOrPath)          a live scene object by name or path, active ones first, else inactive ones.
//   EngineLoop.SendMessageTo(string obj, string method, string arg)   a wired button/event trigger or the phone's message: Unity's SendMessage
//                                          to public handlers only, the argument converted to the parameter type.
//   EngineLoop.Trigger(GameObject a, GameObject b) / Collide(a, b)   OnTriggerEnter2D / OnCollisionEnter2D on both sides.
//   EngineLoop.PressKey(KeyCode key)       the key is down during the next frame.
//   EngineLoop.Pointer(float x, float y)   the touch is at screen position (x, y) (Input.mousePosition).
//   EngineLoop.Drag(GameObject go, float dx, float dy)   a finger drags the ScrollRect on <go> by (dx, dy) screen pixels.
//   EngineLoop.Pause(bool paused)          OnApplicationFocus/OnApplicationPause on every behaviour of active objects.
//   EngineLoop.Type(string text)           the open on-screen keyboard gets <text> and is done.
//   EngineLoop.Quit() / IsQuitting         OnApplicationQuit, destroy all, PlayerPrefs saved.
//   EngineLoop.PlaceholderListCount / PlaceholderDepth / InternetReachability   settings of the stand-in.
//   EngineLoop.TrackBackgroundWork(Task)   real work of a stand-in off the main thread (HTTP): the next frame waits for it (at most 10 s),
//                                          so a loopback answer is there one frame later, whatever the machine's speed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>One object of a scene table: its path ("Parent/Child"), its components, tag and active state.</summary>
    public sealed class SceneObject
    {
        public string path;
        public Type[] components;
        public string tag;
        public bool active = true;
        /// <summary>How many items the scene holds in a list field of this object's components (by field name); others get the placeholder count.</summary>
        public Dictionary<string, int> lists = new Dictionary<string, int>();
        /// <summary>The placeholders under this object (by name, e.g. "menuImg[1]", or by field path, e.g. "wormDialogPanel.self") that the scene holds inactive.</summary>
        public HashSet<string> inactive = new HashSet<string>();
        /// <summary>The prefabs that GameObject fields of this object's components hold (by field name): the components of the prefab's root.</summary>
        public Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
        /// <summary>The child each placeholder item of a field holds (by "field/child", e.g. "color/CloseColider"): that child's components.</summary>
        public Dictionary<string, Type[]> parts = new Dictionary<string, Type[]>();
        /// <summary>Where the scene keeps a field's object under this object (by field name → path, e.g. "enterBtn" → "Panel/Enter Button"), instead of the field's own group.</summary>
        public Dictionary<string, string> places = new Dictionary<string, string>();
        public SceneObject(string path, params Type[] components) { this.path = path; this.components = components ?? new Type[0]; }
    }

    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly Stack<List<Component>> s_defer = new Stack<List<Component>>();
        static readonly List<(Object obj, double at)> s_pendingDestroy = new List<(Object, double)>();
        static readonly List<AsyncOperation> s_asyncOps = new List<AsyncOperation>();
        static bool s_quitRequested, s_quitting;
        internal static bool s_inFrame;
        internal static int s_phase;          // 0 start, 1 update, 2 coroutines, 3 late, 4 end of frame, 5 after
        internal static string s_dataPath;

        public static Action<int> SceneBuilder;
        /// <summary>The components of the root of each prefab under Resources (by name), as the project's assets hold them (set by the host).</summary>
        public static Dictionary<string, Type[]> ResourcePrefabs = new Dictionary<string, Type[]>();
        public static int PlaceholderListCount = 8;
        public static int PlaceholderDepth = 4;
        public static NetworkReachability InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool IsQuitting => s_quitting;

        // ---------------- setup ----------------
        public static void SetDataPath(string dir)
        {
            if (string.IsNullOrEmpty(dir)) dir = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(dir)) dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "knife-game");
            System.IO.Directory.CreateDirectory(dir);
            s_dataPath = dir;
            PlayerPrefs.Load();
        }

        public static void Reset()
        {
            foreach (var go in s_objects) { go.m_destroyed = true; foreach (var c in go.m_components) c.m_destroyed = true; }
            s_objects.Clear();
            s_behaviours.Clear();
            s_defer.Clear();
            s_pendingDestroy.Clear();
            s_asyncOps.Clear();
            lock (s_background) s_background.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            Later.Clear();
            s_quitRequested = s_quitting = false;
            s_inFrame = false;
            Time.ResetClock();
            Input.ResetState();
            TouchScreenKeyboard.ResetState();
            Resources.ResetState();
            AndroidJavaObject.ResetState();
            AppLovin.ResetState();
            Application.lastOpenedURL = null;
            Random.InitState(0);
            if (s_dataPath == null) SetDataPath(null); else PlayerPrefs.Load();
        }

        static readonly List<System.Threading.Tasks.Task> s_background = new List<System.Threading.Tasks.Task>();

        public static void TrackBackgroundWork(System.Threading.Tasks.Task task)
        {
            if (task == null) return;
            lock (s_background) s_background.Add(task);
        }

        static void WaitBackground()
        {
            System.Threading.Tasks.Task[] tasks;
            lock (s_background) { tasks = s_background.ToArray(); s_background.Clear(); }
            if (tasks.Length == 0) return;
            try { System.Threading.Tasks.Task.WhenAll(tasks).Wait(TimeSpan.FromSeconds(10)); }
            catch (Exception) { }
            lock (s_background) s_background.AddRange(tasks.Where(t => !t.IsCompleted));
        }

        // ---------------- frames ----------------
        public static void Frames(int n) { for (int i = 0; i < n && !s_quitting; i++) Frame(); }

        public static void Frame()
        {
            if (s_quitting) return;
            s_inFrame = true;
            Time.s_frameCount++;
            Input.BeginFrame();
            WaitBackground();
            try
            {
                s_phase = 0;
                for (int pass = 0; pass < 8; pass++)
                {
                    var pending = s_behaviours.Where(b => !b.m_destroyed && b.m_awoken && !b.m_started && b.m_enabled && b.m_go.activeInHierarchy).ToArray();
                    if (pending.Length == 0) break;
                    foreach (var b in pending)
                    {
                        if (b.m_destroyed || b.m_started || !b.m_enabled || !b.m_go.activeInHierarchy) continue;
                        b.m_started = true;
                        Messages.CallWith(b, "OnApplicationPause", false); // as Unity does when a behaviour starts, after its Awake
                        Messages.Call(b, "Start");
                    }
                }
                s_phase = 1;
                foreach (var b in s_behaviours.ToArray())
                    if (!b.m_destroyed && b.m_started && b.m_enabled && b.m_go.activeInHierarchy) Messages.Call(b, "Update");
                Later.Run();
                s_phase = 2;
                Coroutines.RunPhase(false);
                Invokes.Run();
                s_phase = 3;
                foreach (var b in s_behaviours.ToArray())
                    if (!b.m_destroyed && b.m_started && b.m_enabled && b.m_go.activeInHierarchy) Messages.Call(b, "LateUpdate");
                s_phase = 4;
                Coroutines.RunPhase(true);
                s_phase = 5;
                RunDestroys();
                RunSceneLoads();
                s_behaviours.RemoveAll(b => b.m_destroyed);
            }
            finally
            {
                s_inFrame = false;
                Time.Advance();
            }
            if (s_quitRequested) Quit();
        }

        // ---------------- components and activation ----------------
        internal static void BeginDefer() => s_defer.Push(new List<Component>());
        internal static void EndDefer()
        {
            var list = s_defer.Pop();
            foreach (var c in list)
                if (c is MonoBehaviour mb && !mb.m_destroyed && mb.m_go.activeInHierarchy) AwakeAndEnable(mb);
        }

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return go.transform;
            if (type == typeof(RectTransform)) return ToRect(go);
            var c = CreateComponentRaw(go, type);
            if (c == null) return null;
            if (fill) Placeholders.FillComponent(c);
            if (s_defer.Count == 0 && c is MonoBehaviour mb && go.activeInHierarchy) AwakeAndEnable(mb);
            return c;
        }

        internal static Component CreateComponentRaw(GameObject go, Type type)
        {
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            c.m_go = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb) s_behaviours.Add(mb);
            if (s_defer.Count > 0) s_defer.Peek().Add(c);
            return c;
        }

        static RectTransform ToRect(GameObject go)
        {
            if (go.transform is RectTransform r) return r;
            var old = go.transform;
            var rt = new RectTransform { m_go = go, m_parent = old.m_parent, m_localPosition = old.m_localPosition, m_localRotation = old.m_localRotation, m_localScale = old.m_localScale };
            rt.m_children.AddRange(old.m_children);
            foreach (var ch in rt.m_children) ch.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            go.m_components[0] = rt;
            old.m_destroyed = true;
            return rt;
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.m_awoken && !mb.m_destroyed)
            {
                mb.m_awoken = true;
                Messages.Call(mb, "Awake");
            }
            if (!mb.m_destroyed && mb.m_enabled && !mb.m_onEnableCalled && mb.m_go.activeInHierarchy)
            {
                mb.m_onEnableCalled = true;
                Messages.Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_onEnableCalled) return;
            mb.m_onEnableCalled = false;
            Messages.Call(mb, "OnDisable");
        }

        static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++) foreach (var c in list[i].transform.m_children) list.Add(c.m_go);
            return list;
        }

        /// <summary>Runs a change of activeSelf or parent and sends OnEnable/OnDisable (Awake on first activation) to what changed.</summary>
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var tree = Subtree(root);
            var before = tree.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
                if (before[i] && !tree[i].activeInHierarchy)
                    foreach (var mb in tree[i].m_components.OfType<MonoBehaviour>().ToArray())
                    {
                        Disable(mb);
                        Coroutines.StopAll(mb);
                    }
            for (int i = 0; i < tree.Count; i++)
                if (!before[i] && tree[i].activeInHierarchy)
                    foreach (var mb in tree[i].m_components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.m_destroyed && tree[i].activeInHierarchy && !InDefer(mb)) AwakeAndEnable(mb);
        }
        static bool InDefer(Component c) { foreach (var l in s_defer) if (l.Contains(c)) return true; return false; }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            b.m_enabled = value;
            if (!(b is MonoBehaviour mb) || mb.m_destroyed || !mb.m_awoken || !mb.m_go.activeInHierarchy) return;
            if (value) AwakeAndEnable(mb); else Disable(mb);
        }

        // ---------------- destroy ----------------
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            s_pendingDestroy.Add((obj, t <= 0 ? -1 : Time.s_time + t));
        }

        static void RunDestroys()
        {
            var due = s_pendingDestroy.Where(p => p.at < 0 || p.at <= Time.s_time + 1e-9).ToList();
            s_pendingDestroy.RemoveAll(p => p.at < 0 || p.at <= Time.s_time + 1e-9);
            foreach (var p in due) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                default: obj.m_destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var tree = Subtree(root);
            foreach (var go in tree)
                if (go.activeInHierarchy)
                    foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray()) if (!mb.m_destroyed) Disable(mb);
            foreach (var go in tree)
                foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray())
                    if (mb.m_awoken && !mb.m_destroyed) Messages.Call(mb, "OnDestroy");
            if (root.m_destroyed) return;
            root.transform.m_parent?.m_children.Remove(root.transform);
            foreach (var go in tree)
            {
                foreach (var c in go.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invokes.Cancel(mb, null); }
                }
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_go.activeInHierarchy) Disable(mb);
                if (mb.m_awoken) Messages.Call(mb, "OnDestroy");
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
            c.m_destroyed = true;
            c.m_go.m_components.Remove(c);
        }
        internal static AsyncOperation RequestSceneLoadAsync(int index)
        {
            var op = new AsyncOperation { m_onActivate = () => LoadScene(index) };
            s_asyncOps.Add(op);
            return op;
        }

        static void RunSceneLoads()
        {
            foreach (var op in s_asyncOps.ToArray())
            {
                if (op.m_framesLeft > 0) { op.m_framesLeft--; op.m_progress = 0.9f; continue; }
                if (!op.allowSceneActivation) continue;
                s_asyncOps.Remove(op);
                op.m_onActivate?.Invoke();
                op.Complete();
            }
        }

        public static void LoadScene(int index)
        {
            foreach (var go in s_objects.Where(g => !g.m_destroyed && g.transform.m_parent == null && !g.m_dontDestroy).ToArray())
                DestroyNow(go);
            Time.s_levelLoadTime = Time.s_time;
            if (SceneBuilder == null) { Debug.LogWarning("No scene builder: scene " + index + " is empty."); return; }
            SceneBuilder(index);
        }

        public static List<GameObject> BuildScene(IEnumerable<SceneObject> objects)
        {
            var entries = objects.ToList();
            var built = new List<GameObject>();
            var comps = new List<Component>();
            BeginDefer();
            try
            {
                foreach (var e in entries)
                {
                    var go = MakePath(e.path);
                    if (!string.IsNullOrEmpty(e.tag)) go.tag = e.tag;
                    foreach (var t in e.components)
                    {
                        if (t == null) continue;
                        var c = go.GetComponents(t).FirstOrDefault(x => x.GetType() == t) ?? AddComponent(go, t, false);
                        if (c != null) comps.Add(c);
                    }
                    built.Add(go);
                }
                foreach (var go in built) { go.m_placeholder = true; go.m_depth = 0; }
                Placeholders.BeginScene(built, comps, built.Select((g, i) => (g, entries[i].lists)).ToList());
                Placeholders.ScenePrefabs(built.Select((g, i) => (g, entries[i].prefabs)).ToList());
                Placeholders.ScenePlaces(built.Select((g, i) => (g, entries[i].places)).ToList());
                try { foreach (var c in comps) Placeholders.FillComponent(c); }
                finally { Placeholders.EndScene(); }
                for (int i = 0; i < entries.Count; i++) foreach (var p in entries[i].parts) AddParts(built[i].transform, p.Key, p.Value);
                for (int i = 0; i < entries.Count; i++) if (!entries[i].active) built[i].m_active = false;
                for (int i = 0; i < entries.Count; i++) if (entries[i].inactive.Count > 0) HideHeld(built[i].transform, entries[i].inactive);
                for (int i = 0; i < entries.Count; i++) foreach (var p in entries[i].inactive.Where(n => n.Contains('.'))) HideField(built[i], p);
            }
            finally { EndDefer(); }
            return built;
        }

        static void AddParts(Transform t, string key, Type[] types)
        {
            string group = "[" + key.Substring(0, key.IndexOf('/')) + "]", child = key.Substring(key.IndexOf('/') + 1);
            foreach (var c in t.m_children.ToArray())
            {
                if (c.m_go.m_placeholder && c.m_go.name == group)
                    foreach (var item in c.m_children.ToArray())
                    {
                        var part = Placeholders.NewChild(item, child).gameObject;
                        foreach (var type in types) AddComponent(part, type, true);
                    }
                AddParts(c, key, types);
            }
        }

        static void HideHeld(Transform t, HashSet<string> names)
        {
            foreach (var c in t.m_children) { if (c.m_go.m_placeholder && names.Contains(c.m_go.name)) c.m_go.m_active = false; HideHeld(c, names); }
        }

        static void HideField(GameObject go, string path)
        {
            foreach (var c in go.m_components)
            {
                object v = c;
                foreach (var name in path.Split('.')) v = v?.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(v);
                if (v is GameObject held) held.m_active = false;
            }
        }

        static GameObject MakePath(string path)
        {
            Transform parent = null;
            GameObject go = null;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                go = null;
                var siblings = parent != null ? parent.m_children.Select(c => c.m_go) : s_objects.Where(g => g.transform.m_parent == null && !g.m_dontDestroy);
                go = siblings.FirstOrDefault(g => !g.m_destroyed && g.name == part && g.m_placeholder);
                if (go == null)
                {
                    go = new GameObject(part, true, false) { m_placeholder = parent != null };
                    if (parent != null) { go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
                }
                parent = go.transform;
            }
            go.m_placeholder = false;
            return go;
        }

        // ---------------- host events ----------------
        public static GameObject FindObject(string nameOrPath)
        {
            if (string.IsNullOrEmpty(nameOrPath)) return null;
            var live = s_objects.Where(g => !g.m_destroyed && GameObject.MatchesPath(g, nameOrPath)).ToList();
            return live.FirstOrDefault(g => g.activeInHierarchy) ?? live.FirstOrDefault();
        }

        public static bool SendMessageTo(string objectName, string method, string arg) => SendMessageTo(FindObject(objectName), objectName, method, arg);

        /// <summary>A wired button, event trigger or the phone's message: reaches public handlers only.</summary>
        public static bool SendMessageTo(GameObject go, string objectName, string method, string arg)
        {
            if (go == null) { Debug.LogWarning("No object named " + objectName); return false; }
            if (!go.activeInHierarchy) { Debug.LogWarning(objectName + " is inactive: " + method + " not sent"); return false; }
            bool any = Deliver(go, method, arg, true, arg != null, true);
            if (!any) Debug.LogError("SendMessage " + method + " has no receiver!");
            return any;
        }

        /// <summary>Calls <paramref name="method"/> on every MonoBehaviour of <paramref name="go"/> that has it (any access level unless <paramref name="publicOnly"/>).</summary>
        internal static bool Deliver(GameObject go, string method, object arg, bool includeDisabled, bool hasArg, bool publicOnly = false)
        {
            bool any = false;
            foreach (var mb in go.m_components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb.m_destroyed || (!includeDisabled && !mb.m_enabled)) continue;
                var m = Messages.FindMethod(mb.GetType(), method, hasArg ? 1 : -1, publicOnly);
                if (m == null) continue;
                any = true;
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { Messages.ConvertArg(arg, ps[0].ParameterType) };
                Messages.Invoke(mb, m, args);
            }
            return any;
        }

        public static void Trigger(GameObject a, GameObject b)
        {
            var ca = ColliderOf(a); var cb = ColliderOf(b);
            if (a.activeInHierarchy) Deliver(a, "OnTriggerEnter2D", cb, true, true);
            if (b.activeInHierarchy) Deliver(b, "OnTriggerEnter2D", ca, true, true);
        }

        public static void Collide(GameObject a, GameObject b)
        {
            if (a.activeInHierarchy) Deliver(a, "OnCollisionEnter2D", new Collision2D(), true, true);
            if (b.activeInHierarchy) Deliver(b, "OnCollisionEnter2D", new Collision2D(), true, true);
        }

        static Collider2D ColliderOf(GameObject go) => go.GetComponents<Collider2D>().FirstOrDefault() ?? (Collider2D)AddComponent(go, typeof(Collider2D), false);

        public static void PressKey(KeyCode key) => Input.Press(key);
        public static void Pointer(float x, float y) => Input.mousePosition = new Vector3(x, y, 0f);
        public static void Drag(GameObject go, float dx, float dy)
        {
            if (go.activeInHierarchy) go.GetComponent<UI.ScrollRect>()?.Drag(new Vector2(dx, dy));
        }
        public static void Type(string text) => TouchScreenKeyboard.HostType(text);

        public static void Pause(bool paused)
        {
            if (paused)
            {
                foreach (var mb in ActiveBehaviours()) Messages.CallWith(mb, "OnApplicationFocus", false);
                foreach (var mb in ActiveBehaviours()) Messages.CallWith(mb, "OnApplicationPause", true);
                PlayerPrefs.Save(); // the player writes its prefs when the activity pauses
            }
            else
            {
                foreach (var mb in ActiveBehaviours()) Messages.CallWith(mb, "OnApplicationPause", false);
                foreach (var mb in ActiveBehaviours()) Messages.CallWith(mb, "OnApplicationFocus", true);
            }
        }

        static MonoBehaviour[] ActiveBehaviours() => s_behaviours.Where(b => !b.m_destroyed && b.m_awoken && b.m_go.activeInHierarchy).ToArray();

        internal static void RequestQuit() { if (s_inFrame) s_quitRequested = true; else Quit(); }

        public static void Quit()
        {
            if (s_quitting) return;
            s_quitRequested = false;
            foreach (var mb in ActiveBehaviours()) Messages.Call(mb, "OnApplicationQuit");
            s_quitting = true;
            foreach (var go in s_objects.Where(g => !g.m_destroyed && g.transform.m_parent == null).ToArray()) DestroyNow(go);
            PlayerPrefs.Save();
        }
    }
}
