// Plain stand-in for the engine: Application, PlayerPrefs, Debug, Resources, LayerMask, Input, Screen, WWW and the Android bridge.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static class Project
    {
        static string root;
        internal static string Root => root ??= Find(AppContext.BaseDirectory) ?? Find(Directory.GetCurrentDirectory()) ?? Directory.GetCurrentDirectory();
        static string Find(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "ProjectSettings", "TagManager.txt"))) return d.FullName;
            return null;
        }
        internal static IEnumerable<string> SettingLines(string file)
        {
            string p = Path.Combine(Root, "ProjectSettings", file);
            if (!File.Exists(p)) return new string[0];
            return File.ReadAllLines(p).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#"));
        }
    }

    public static class Application
    {
        static string dataPath_;
        public static string loadedLevelName { get; internal set; } = "";
        public static int loadedLevel { get; internal set; } = -1;
        public static readonly List<string> openedURLs = new List<string>();
        /// <summary>
        /// This is always false in this stub, whereas Unity reports true when running inside the
        /// editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// This stub returns the project root found by Project.Root, whereas Unity's editor value
        /// is the project's Assets folder.
        /// </summary>
        public static string dataPath => Project.Root;

        public static string persistentDataPath
        {
            get
            {
                string p = dataPath_ ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "engine-standin", "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
            set => dataPath_ = value;
        }

        internal static int LevelIndex(string name) => Project.SettingLines("EditorBuildSettings.txt").ToList().IndexOf(name);
        public static void LoadLevel(string name) => Scene.pendingLevel = name;
        public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
        static Dictionary<string, object> Prefs
        {
            get
            {
                string dir = Application.persistentDataPath;
                if (loadedFrom == dir) return prefs;
                loadedFrom = dir;
                prefs.Clear();
                if (File.Exists(FilePath))
                    foreach (var line in File.ReadAllLines(FilePath))
                    {
                        var p = line.Split('\t');
                        if (p.Length != 3) continue;
                        string key = Uri.UnescapeDataString(p[1]);
                        if (p[0] == "i" && int.TryParse(p[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) prefs[key] = i;
                        else if (p[0] == "f" && float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) prefs[key] = f;
                        else if (p[0] == "s") prefs[key] = Uri.UnescapeDataString(p[2]);
                    }
                return prefs;
            }
        }
        internal static void Reload() => loadedFrom = null;

        /// <summary>
        /// Each set rewrites the whole file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object v) { Prefs[key] = v; Save(); }
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in Prefs)
            {
                string k = Uri.EscapeDataString(kv.Key);
                if (kv.Value is int i) sb.Append("i\t").Append(k).Append('\t').Append(i.ToString(CultureInfo.InvariantCulture)).Append('\n');
                else if (kv.Value is float f) sb.Append("f\t").Append(k).Append('\t').Append(f.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
                else sb.Append("s\t").Append(k).Append('\t').Append(Uri.EscapeDataString((string)kv.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
    }

    public static class Debug
    {
        public static readonly List<string> log = new List<string>();
        // Host-facing: the build setting (true as in the editor and development builds, false for release).
        public static bool isDebugBuild { get; set; } = true;
        static void Write(string prefix, string text)
        {
            lock (log) log.Add(text);
            Console.Out.WriteLine(prefix + text);
        }
        static string Text(object m) => m == null ? "Null" : m is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : m.ToString();
        public static void Log(object message) => Write("", Text(message));
        public static void LogWarning(object message) => Write("Warning: ", Text(message));
        public static void LogError(object message) => Write("Error: ", Text(message));
        public static void LogException(Exception exception) => Write("Exception: ", exception.ToString());
        /// <summary>
        /// The context object is ignored here; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this(new byte[0]) { }
        public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; name = ""; }
        public byte[] bytes => (byte[])data.Clone();
        public string text => Encoding.UTF8.GetString(data);
        public override string ToString() => text;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            type ??= typeof(Object);
            string baseDir = Path.Combine(Project.Root, "Resources");
            string file = null;
            foreach (var ext in Extensions(type))
                if (File.Exists(Path.Combine(baseDir, path + ext))) { file = Path.Combine(baseDir, path + ext); break; }
            if (file == null) return null;
            if (!cache.TryGetValue(file, out var asset) || asset == null)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                switch (Path.GetExtension(file))
                {
                    case ".png":
                        Png.Size(File.ReadAllBytes(file), out int w, out int h);
                        asset = new Texture2D(w, h) { name = name };
                        break;
                    case ".prefab": asset = new GameObject(name, true); break;
                    default: asset = new TextAsset(File.ReadAllBytes(file)) { name = name }; break;
                }
                cache[file] = asset;
            }
            // If the prefab lacks the requested component, this stub adds one and returns it,
            // whereas Unity returns null.
            if (asset is GameObject g && typeof(Component).IsAssignableFrom(type))
                return g.GetComponent(type) ?? g.AddComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }
        static string[] Extensions(Type t)
        {
            if (typeof(Texture).IsAssignableFrom(t)) return new[] { ".png" };
            if (typeof(TextAsset).IsAssignableFrom(t)) return new[] { ".bytes", ".txt" };
            if (typeof(GameObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t)) return new[] { ".prefab" };
            return new[] { ".prefab", ".png", ".bytes", ".txt" };
        }
    }

    public struct LayerMask
    {
        static Dictionary<int, string> layers;
        static Dictionary<int, string> Layers() => layers ??= Project.SettingLines("TagManager.txt")
            .Select(l => l.Split(new[] { ' ' }, 2)).Where(p => p.Length == 2 && int.TryParse(p[0], out _))
            .GroupBy(p => int.Parse(p[0])).ToDictionary(g => g.Key, g => g.First()[1].Trim());
        public static int NameToLayer(string name) { foreach (var kv in Layers()) if (kv.Value == name) return kv.Key; return -1; }
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        public static int width { get; set; } = 960;
        public static int height { get; set; } = 640;
        public static float dpi { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<int> pendingDown = new HashSet<int>(), down = new HashSet<int>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; }

        public static void SetAxis(string name, float value) => axes[name] = value;
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out var v) ? v : 0f;
        public static void SetMouseButtonDown(int button) => pendingDown.Add(button);
        public static bool GetMouseButtonDown(int button) => down.Contains(button);
        internal static void BeginFrame() { down.Clear(); down.UnionWith(pendingDown); pendingDown.Clear(); }
        internal static void Clear() { axes.Clear(); pendingDown.Clear(); down.Clear(); mousePosition = Vector3.zero; acceleration = Vector3.zero; }
    }

    public sealed class WWW : IDisposable
    {
        readonly Task task;
        readonly Stopwatch clock = Stopwatch.StartNew();
        readonly float startedAt = Time.realtimeSinceStartup;
        byte[] data;
        string err;
        public readonly string url;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                    using var resp = await client.GetAsync(url).ConfigureAwait(false);
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e) { err = e.GetBaseException().Message; }
            });
        }

        // Simulated game time may run faster than the clock: give the request as much real time as game time has passed.
        void Sync()
        {
            if (task.IsCompleted) return;
            double owed = (Time.realtimeSinceStartup - startedAt) - clock.Elapsed.TotalSeconds;
            if (owed > 0) task.Wait(TimeSpan.FromSeconds(Math.Min(owed, 30)));
        }
        public bool isDone { get { Sync(); return task.IsCompleted; } }
        public string error => isDone ? err : null;
        public string text => isDone && data != null ? Encoding.UTF8.GetString(data) : "";
        public void Dispose() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        protected static T Answer<T>(string what) { Debug.Log("Android: " + what); return default; }
        /// <summary>
        /// No Java method is called: the call is only logged, and the default of T is returned.
        /// </summary>
        public T CallStatic<T>(string method, params object[] args) => Answer<T>(className + "." + method);
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
