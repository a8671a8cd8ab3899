// Stands in for Unity's Debug, Application, Time, Resources, TextAsset, PlayerPrefs, Screen, QualitySettings and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum SystemLanguage { English = 10, Korean = 23 }

    public static class Debug
    {
        static readonly object gate = new object();

        static void Write(LogType type, string message)
        {
            string prefix = type == LogType.Log ? "" : "[" + type + "] ";
            lock (gate) Console.Out.WriteLine(prefix + message);
            Application.Raise(message, type == LogType.Log ? "" : Environment.StackTrace, type);
        }
        public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceivedThreaded;
        static string dataPath;

        internal static void Raise(string message, string stack, LogType type)
        {
            logMessageReceivedThreaded?.Invoke(message, stack, type);
        }
        internal static void Reset()
        {
            logMessageReceivedThreaded = null; dataPath = null; targetFrameRate = -1; QuitRequested = false;
        }

        internal static bool QuitRequested;
        public static int targetFrameRate = -1;
        /// <summary>
        /// The version is fixed at 1.0 rather than taken from the build.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    var p = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
                    dataPath = Path.GetFullPath(string.IsNullOrEmpty(p) ? "PersistentData" : p);
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        public static SystemLanguage systemLanguage
        {
            // The language comes from the UNITY_LANGUAGE environment variable, not from the
            // device, and only Korean or English can result.
            get { return Environment.GetEnvironmentVariable("UNITY_LANGUAGE") == "Korean" ? SystemLanguage.Korean : SystemLanguage.English; }
        }
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
        public static void Quit() { Console.Out.WriteLine("Application.Quit"); QuitRequested = true; }
    }

    public static class Time
    {
        internal static double timeD, fixedTimeD;
        public static float time { get { return (float)timeD; } }
        public static float fixedTime { get { return (float)fixedTimeD; } }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        internal static int frameCount;
        internal static void Reset() { timeD = fixedTimeD = 0; deltaTime = 0; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0; }
    }

    public static class QualitySettings { public static int vSyncCount = 1; }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1280 by 720, whatever the window or device.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public class TextAsset : Object
    {
        byte[] _bytes;
        public TextAsset() { }
        internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }
        public byte[] bytes { get { return _bytes; } }
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        internal static void Reset() { cache.Clear(); }

        static string FilePath(string path)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('\\', '/'));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
        }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        // Text assets are the real files; prefabs, sprites, materials and clips are blank placeholders.
        static Object Load(string path, Type type)
        {
            if (path == null) return null;
            var key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            Object result;
            var file = FilePath(path);
            var name = path.Substring(path.LastIndexOf('/') + 1);
            // A GameObject or component type gets a blank placeholder even when no file exists,
            // where Unity's Resources.Load gives null for a missing asset. A text asset still
            // needs its file.
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
                result = file == null ? null : new TextAsset(File.ReadAllBytes(file), name);
            else if (type == typeof(GameObject) || type == typeof(Object))
                result = Engine.NewAsset(name);
            else if (typeof(Component).IsAssignableFrom(type))
                result = Engine.CanAdd(type) ? Engine.NewAsset(name).AddComponent(type) : null;
            else if (!type.IsAbstract)
            {
                result = (Object)Activator.CreateInstance(type, true);
                result.name = name;
            }
            else result = null;
            if (result != null) cache[key] = result;
            return result;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FileName { get { return Path.Combine(Application.persistentDataPath, "prefs.txt"); } }
        internal static void Reset() { values = null; }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FileName))
                    foreach (var line in File.ReadAllLines(FileName))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n").Replace("\\\\", "\\");
                    }
                return values;
            }
        }
        /// <summary>
        /// Each set rewrites the whole prefs file at once, while Unity keeps changes in memory
        /// until Save is called or the player quits.
        /// </summary>
        static void Put(string key, string value) { Values[key] = value; Save(); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue; }
        public static void SetInt(string key, int value) { Put(key, value.ToString()); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Put(key, value ?? ""); }
        public static void Save()
        {
            File.WriteAllLines(FileName, Values.Select(p => p.Key + "\t" + p.Value.Replace("\\", "\\\\").Replace("\n", "\\n")));
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { EngineLoop.RequestScene(sceneName, null); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineLoop.RequestScene(sceneName, op);
            return op;
        }
    }
}
