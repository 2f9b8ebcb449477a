// Stand-in for the engine's services: Time, Application, Screen, Input, Debug, PlayerPrefs, Resources, SceneManager, WWW, the Java bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 60;
        static double t;
        public static float time => (float)t;
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// deltaTime is always Step times timeScale, so it is 1/60 at scale 1 and 1/120 at 0.5.
        /// realtimeSinceStartup grows by 1/60 every frame whatever the scale. Unity measures both
        /// from the real clock.
        /// </summary>
        public static float deltaTime { get; private set; } = Step;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        internal static void Advance() { frameCount++; deltaTime = Step * timeScale; t += deltaTime; realtimeSinceStartup += Step; }
        internal static void Reset() { t = 0; deltaTime = Step; timeScale = 1; realtimeSinceStartup = 0; frameCount = 0; }
    }

    public static class Application
    {
        /// <summary>
        /// This reads the GAME_DATA environment variable, falling back to the working directory.
        /// Unity gives a fixed folder for each platform.
        /// </summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_DATA") ?? Directory.GetCurrentDirectory();
        public static string productName => "Game";
        /// <summary>
        /// These are fixed values, not read from any build settings.
        /// </summary>
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Quit only sets Engine.Quitting and prints a line. Nothing here stops the process.
        /// </summary>
        public static void Quit() { Engine.Quitting = true; Engine.Out.WriteLine("application quit"); }
        public static void OpenURL(string url) => Engine.Out.WriteLine("open url: " + url);
    }

    public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 portrait. Unity reports the real display size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Out.WriteLine(message ?? "Null");
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly Queue<Touch> touches = new Queue<Touch>();
        static readonly Queue<KeyCode> keys = new Queue<KeyCode>();
        static Touch? touch;
        static KeyCode? key;

        public static void QueueTouch(TouchPhase phase, Vector2 screenPos) => touches.Enqueue(new Touch { phase = phase, position = screenPos });
        public static void QueueKey(KeyCode k) => keys.Enqueue(k);

        /// <summary>
        /// There is at most one touch per frame: BeginFrame takes one queued touch, so two queued
        /// taps arrive in two frames. Unity reports every finger at once.
        /// </summary>
        public static int touchCount => touch.HasValue ? 1 : 0;
        public static Touch GetTouch(int index)
        {
            if (index != 0 || !touch.HasValue) throw new ArgumentException("Index out of bounds.");
            return touch.Value;
        }
        public static bool GetKeyDown(KeyCode k) => key == k;

        internal static void BeginFrame()
        {
            touch = touches.Count > 0 ? touches.Dequeue() : (Touch?)null;
            key = keys.Count > 0 ? keys.Dequeue() : (KeyCode?)null;
        }
        internal static void EndFrame() { touch = null; key = null; }
        internal static void Reset() { touches.Clear(); keys.Clear(); EndFrame(); }
    }

    // Kept in a text file, one "key<TAB>type<TAB>value" a line; every Set writes through.
    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? Path.Combine(Directory.GetCurrentDirectory(), "game.prefs");
        static SortedDictionary<string, (char type, string value)> data;

        public static string FilePath { get => path; set => path = value; }

        public static void Reload()
        {
            data = new SortedDictionary<string, (char, string)>(StringComparer.Ordinal);
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var p = line.Split('\t');
                if (p.Length == 3) data[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
            }
        }

        static SortedDictionary<string, (char type, string value)> D { get { if (data == null) Reload(); return data; } }

        public static bool HasKey(string key) => D.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v.type == 'i' ? int.Parse(v.value, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v.type == 's' ? v.value : defaultValue;
        public static void SetInt(string key, int value) => Put(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Put(key, 's', value ?? "");
        static void Put(string key, char type, string value) { D[key] = (type, value); Save(); }

        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var kv in D) sb.Append(kv.Key).Append(" = ").Append(Escape(kv.Value.value)).Append('\n');
            return sb.ToString();
        }

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in D) sb.Append(Escape(kv.Key)).Append('\t').Append(kv.Value.type).Append('\t').Append(Escape(kv.Value.value)).Append('\n');
            File.WriteAllText(path, sb.ToString());
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public static class Resources
    {
        internal static Dictionary<string, string> index;   // path without extension (lower case) -> file
        static string indexDir;

        public static Object Load(string path)
        {
            if (index == null || indexDir != Engine.ResourcesDir)
            {
                index = new Dictionary<string, string>(); indexDir = Engine.ResourcesDir;
                if (Directory.Exists(Engine.ResourcesDir))
                    foreach (var f in Directory.GetFiles(Engine.ResourcesDir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        var rel = Path.GetRelativePath(Engine.ResourcesDir, f).Replace('\\', '/');
                        var key = (Path.GetDirectoryName(rel).Replace('\\', '/') + "/" + Path.GetFileNameWithoutExtension(rel)).TrimStart('/').ToLowerInvariant();
                        index.TryAdd(key, f);
                    }
            }
            if (index.TryGetValue(path.ToLowerInvariant(), out var file))
                return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            return Engine.LoadPrefab(path);
        }
        /// <summary>
        /// This always returns an empty array. Unity loads every asset under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        /// <summary>
        /// Empty body: nothing is unloaded.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public sealed class WWW
    {
        public WWW(string url) { Engine.Out.WriteLine("www: " + url); }
        /// <summary>
        /// Nothing is fetched. The error is fixed, the text is empty, and the texture is a new 8 by
        /// 8 one.
        /// </summary>
        public string error => "no network";
        public string text => "";
        public Texture2D texture => new Texture2D(8, 8);
    }

    // The Java bridge: every call is printed; results are defaults (a Java object gets a blank one).
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() { Record<object>("AndroidJNI.AttachCurrentThread", new object[0]); return 0; }
        internal static T Record<T>(string what, object[] args)
        {
            var line = "jni: " + what + (args == null ? "" : "(" + string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.className : a?.ToString() ?? "null")) + ")");
            Engine.Out.WriteLine(line);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(what, true) : default;
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        internal string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; AndroidJNI.Record<object>("new " + className, args); }
        internal AndroidJavaObject(string className, bool quiet) { this.className = className; }
        public void Call(string method, params object[] args) => AndroidJNI.Record<object>(className + "." + method, args);
        public T Call<T>(string method, params object[] args) => AndroidJNI.Record<T>(className + "." + method, args);
        public void CallStatic(string method, params object[] args) => AndroidJNI.Record<object>(className + "." + method, args);
        public T CallStatic<T>(string method, params object[] args) => AndroidJNI.Record<T>(className + "." + method, args);
        public T GetStatic<T>(string field) => AndroidJNI.Record<T>(className + "." + field, null);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
