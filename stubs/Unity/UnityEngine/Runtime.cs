// Plain stand-in for Unity's runtime services: Time, Debug, Application, PlayerPrefs, Screen, Input, Resources, Camera.
// A TextAsset under Resources is read from the game's Assets/Resources folder, which the build copies beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const double Step = 1.0 / 60.0;
        internal static double s_time, s_unscaledTime, s_levelLoadTime;
        internal static int s_frameCount;
        static float s_timeScale = 1f;

        internal static void ResetClock() { s_time = s_unscaledTime = s_levelLoadTime = 0; s_frameCount = 0; s_timeScale = 1f; fixedDeltaTime = 0.02f; }
        internal static void Advance() { s_time += Step * s_timeScale; s_unscaledTime += Step; }
        /// <summary>
        /// Always 1/60 s times timeScale in this stub, whereas in Unity it is the measured length
        /// of the last frame.
        /// </summary>
        public static float deltaTime => (float)(Step * s_timeScale);
        public static float unscaledDeltaTime => (float)Step;
        public static float realtimeSinceStartup => (float)s_unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale
        {
            get => s_timeScale;
            set { if (value < 0) throw new ArgumentException("Time.timeScale is out of range. Needs to be between 0 and 100."); s_timeScale = value; }
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string text, string stack = "")
        {
            string prefix = type == LogType.Warning ? "[Warning] " : type == LogType.Error ? "[Error] " : type == LogType.Exception ? "[Exception] " : type == LogType.Assert ? "[Assert] " : "";
            Console.Out.WriteLine(prefix + text);
            Application.RaiseLog(text, stack, type);
        }
        static string Str(object o) => o == null ? "Null" : Convert.ToString(o, CultureInfo.InvariantCulture);
        static string Fmt(string f, object[] a) => string.Format(CultureInfo.InvariantCulture, f, a);

        public static void Log(object message) => Write(LogType.Log, Str(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, Fmt(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Str(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, Fmt(format, args));
        public static void LogError(object message) => Write(LogType.Error, Str(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, Fmt(format, args));
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
        {
            if (exception == null) return;
            var frames = (exception.StackTrace ?? "").Split('\n').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
            var frame = frames.FirstOrDefault(s => !s.StartsWith("at System.")) ?? frames.FirstOrDefault() ?? "";
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message + (frame.Length > 0 ? " (" + frame + ")" : ""), exception.StackTrace ?? "");
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string c, string s, LogType t) { try { logMessageReceived?.Invoke(c, s, t); } catch { } }

        /// <summary>The last URL given to OpenURL (the phone's browser).</summary>
        public static string lastOpenedURL;

        public static string persistentDataPath
        {
            get
            {
                if (EngineLoop.s_dataPath == null) EngineLoop.SetDataPath(null);
                Directory.CreateDirectory(EngineLoop.s_dataPath);
                return EngineLoop.s_dataPath;
            }
        }
        public static bool isEditor => false;
        /// <summary>
        /// Fixed at Android here, whereas Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        public static NetworkReachability internetReachability => EngineLoop.InternetReachability;

        /// <summary>
        /// This stub only records and logs the URL, whereas Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            EngineLoop.RequestQuit();
        }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void Load()
        {
            s_values.Clear();
            var path = FilePath;
            if (!File.Exists(path)) return;
            try
            {
                var o = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(path));
                foreach (var p in o.Properties())
                {
                    var v = p.Value;
                    if (v.Type == Newtonsoft.Json.Linq.JTokenType.Integer) s_values[p.Name] = (int)(long)v;
                    else s_values[p.Name] = (string)v;
                }
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
        }

        public static void Save()
        {
            var o = new Newtonsoft.Json.Linq.JObject();
            foreach (var kv in s_values)
                o[kv.Key] = kv.Value is int i ? new Newtonsoft.Json.Linq.JValue((long)i) : new Newtonsoft.Json.Linq.JValue((string)kv.Value);
            File.WriteAllText(FilePath, o.ToString());
        }

        public static void SetInt(string key, int value) => s_values[key] = value;
        public static void SetString(string key, string value) => s_values[key] = value ?? "";
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_values.ContainsKey(key);
        public static void DeleteKey(string key) => s_values.Remove(key);
        public static void DeleteAll() => s_values.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed portrait size and dpi, unlike Unity, which reports the actual display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420f;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_pending = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; } = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        internal static void ResetState() { s_pending.Clear(); s_down.Clear(); mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }
        internal static void Press(KeyCode k) => s_pending.Add(k);
        internal static void BeginFrame() { s_down.Clear(); s_down.UnionWith(s_pending); s_pending.Clear(); }

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_loaded = new Dictionary<(string, Type), Object>();
        internal static void ResetState() => s_loaded.Clear();

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            var key = (path, systemTypeInstance);
            if (s_loaded.TryGetValue(key, out var found) && !Object.IsNull(found)) return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object asset;
            // A path with no asset still gives a placeholder object here, whereas Unity returns
            // null.
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(Object))
            {
                var go = new GameObject(name, true, true) { m_placeholder = true };
                if (EngineLoop.ResourcePrefabs.TryGetValue(name, out var held)) foreach (var t in held) go.AddComponent(t);
                asset = go;
                if (typeof(Component).IsAssignableFrom(systemTypeInstance)) asset = go.GetComponent(systemTypeInstance);
            }
            else if (systemTypeInstance.IsAbstract) return null;
            else if (systemTypeInstance == typeof(TextAsset))
            {
                var dir = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path));
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
                if (file == null) return null;
                asset = new TextAsset { text = File.ReadAllText(file), m_name = name };
            }
            else { asset = (Object)Serialization.NewInstance(systemTypeInstance); asset.m_name = name; }
            return s_loaded[key] = asset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in EngineLoop.s_objects)
                    if (!go.m_destroyed && go.CompareTag("MainCamera") && go.activeInHierarchy)
                        foreach (var c in go.m_components) if (c is Camera cam && !cam.m_destroyed && cam.m_enabled) return cam;
                // With no enabled camera tagged MainCamera, this stub creates one, whereas Unity
                // returns null.
                var made = new GameObject("Main Camera") { tag = "MainCamera" };
                var camera = made.AddComponent<Camera>();
                made.transform.position = new Vector3(0, 0, -10);
                return camera;
            }
        }
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + Screen.width / 2f, (w.y - c.y) / UnitsPerPixel + Screen.height / 2f, w.z - c.z);
        }
    }
}
