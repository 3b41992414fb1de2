// Plain stand-in for the phone side: Unity's AndroidJavaObject/AndroidJavaClass (logged calls) and TouchScreenKeyboard (typed by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>The packages installed on the phone: env UNITY_ANDROID_INSTALLED (comma-separated); tests may change the list.</summary>
        public static List<string> installedPackages = FromEnv();

        static List<string> FromEnv() =>
            (Environment.GetEnvironmentVariable("UNITY_ANDROID_INSTALLED") ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
        internal static void ResetState() => installedPackages = FromEnv();

        protected readonly string m_className;

        /// <summary>
        /// No Java object is created: the call is only logged, where Unity builds the object
        /// through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_className = className;
            if (!(this is AndroidJavaClass)) Log("new " + className, args);
        }
        AndroidJavaObject(string className, bool fromJava) { m_className = className; }

        static string Arg(object a) => a == null ? "null" : a is string s ? "\"" + s + "\"" : a is AndroidJavaObject j ? j.m_className : Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture);
        static void Log(string what, object[] args) => Debug.Log("[Android] " + what + "(" + string.Join(", ", (args ?? new object[0]).Select(Arg)) + ")");

        public void Call(string methodName, params object[] args) => Log(m_className + "." + methodName, args);
        public T Call<T>(string methodName, params object[] args)
        {
            Log(m_className + "." + methodName, args);
            return Answer<T>(methodName, args);
        }
        /// <summary>
        /// This works as Call&lt;T&gt; does here, so static and instance calls are not told apart;
        /// only the members Answer names get a value, and any other gives default(T).
        /// </summary>
        public T CallStatic<T>(string methodName, params object[] args)
        {
            Log(m_className + "." + methodName, args);
            return Answer<T>(methodName, args);
        }
        public T GetStatic<T>(string fieldName) { Debug.Log("[Android] " + m_className + "." + fieldName); return Answer<T>(fieldName, null); }

        T Answer<T>(string member, object[] args)
        {
            object r = null;
            switch (member)
            {
                case "DetectGame": r = args != null && args.Length > 0 && installedPackages.Contains(args[0] as string); break;
                case "currentActivity": r = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", true); break;
                case "getContentResolver": r = new AndroidJavaObject("android.content.ContentResolver", true); break;
                case "getString":
                    if (args != null && args.Length > 1 && args[1] as string == "android_id") r = AndroidId();
                    break;
            }
            return r is T t ? t : default;
        }

        static string AndroidId()
        {
            var path = Path.Combine(Application.persistentDataPath, "android_id");
            if (File.Exists(path)) return File.ReadAllText(path).Trim();
            var id = Guid.NewGuid().ToString("N").Substring(0, 16);
            File.WriteAllText(path, id);
            return id;
        }
        /// <summary>
        /// Unity releases the Java reference here; this stub does nothing.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public enum TouchScreenKeyboardType { Default }

    public class TouchScreenKeyboard
    {
        public enum Status { Visible, Done, Canceled }
        static TouchScreenKeyboard s_open;
        internal static void ResetState() => s_open = null;

        public string text { get; set; }
        public Status status { get; private set; } = Status.Visible;
        public bool active { get; set; } = true;
        public bool done => status == Status.Done;
        public bool wasCanceled => status == Status.Canceled;
        public int characterLimit { get; set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "", int characterLimit = 0)
        {
            // Only text and characterLimit are kept, and no input comes until the host's type
            // command, whose text is not cut to characterLimit as Unity's is.
            s_open = new TouchScreenKeyboard { text = text ?? "", characterLimit = characterLimit };
            Debug.Log("[Keyboard] open" + (string.IsNullOrEmpty(textPlaceholder) ? "" : ": " + textPlaceholder));
            return s_open;
        }

        /// <summary>The host's `type` command: the open keyboard gets the text and is done.</summary>
        internal static void HostType(string text)
        {
            if (s_open == null || !s_open.active) { Debug.LogWarning("No on-screen keyboard is open"); return; }
            s_open.text = text ?? "";
            s_open.status = Status.Done;
            s_open.active = false;
        }
    }
}
