// Stand-in for the Unity engine's platform services (Debug, Application, PlayerPrefs, SystemInfo,
// Screen, Resources, JsonUtility, WWW, Android bridge): not the engine; a plain working replacement
// so the game's code runs outside Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Host hook: silences the console output (logMessageReceived still fires).</summary>
        public static bool Quiet { get; set; }

        static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            if (!Quiet) Console.WriteLine($"[Unity {type}] {text}");
            Application.Raise(text, type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public enum RuntimePlatform { Android, LinuxPlayer }

    public static class Application
    {
        static string _persistent;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        /// <summary>
        /// The stack-trace argument is always an empty string here, while Unity passes the captured
        /// stack trace with each message.
        /// </summary>
        internal static void Raise(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        public static string persistentDataPath
        {
            get
            {
                if (_persistent == null)
                {
                    var home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    SetPersistentDataPath(Path.Combine(home.Length > 0 ? home : Path.GetTempPath(), "CatCafe"));
                }
                return _persistent;
            }
        }

        /// <summary>Host hook: sets the save folder (created if missing; no trailing slash).</summary>
        public static void SetPersistentDataPath(string path)
        {
            _persistent = Path.GetFullPath(path).TrimEnd('/', '\\');
            Directory.CreateDirectory(_persistent);
            PlayerPrefs.Unload();
        }

        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
        /// <summary>
        /// Always LinuxPlayer here, whatever the host is; Unity reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Host hook: true once the game has called Quit.</summary>
        public static bool HasQuit { get; set; }
        /// <summary>
        /// Only logs a line and sets HasQuit here; Unity's Quit shuts the player down and logs
        /// nothing.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit called");
            HasQuit = true;
        }

    }

    /// <summary>Keeps its values in PlayerPrefs.json under persistentDataPath: loaded lazily, written by Save.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints = new Dictionary<string, int>();
            public Dictionary<string, float> Floats = new Dictionary<string, float>();
            public Dictionary<string, string> Strings = new Dictionary<string, string>();
        }

        static Store _store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S => _store ??= File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();

        internal static void Unload() => _store = null;

        public static bool HasKey(string key) => S.Ints.ContainsKey(key) || S.Floats.ContainsKey(key) || S.Strings.ContainsKey(key);
        public static void DeleteKey(string key) { S.Ints.Remove(key); S.Floats.Remove(key); S.Strings.Remove(key); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(S));

        public static int GetInt(string key, int defaultValue = 0) => S.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { DeleteKey(key); S.Ints[key] = value; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Taken from the memory the .NET garbage collector may use, in megabytes, which can be
        /// below the machine's physical memory that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static string deviceUniqueIdentifier
        {
            get
            {
                const string id = "/etc/machine-id";
                return File.Exists(id) ? File.ReadAllText(id).Trim() : Environment.MachineName.GetHashCode().ToString("x8");
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 unless the host sets them; Unity's width and height are read-only
        /// and give the real screen size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing here, while Unity unloads every asset that is no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation(null, 0);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    /// <summary>Serialises public fields and [SerializeField] fields, as Unity's does, through Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        class Fields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField))).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms)
            {
                var p = base.CreateProperty(m, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new Fields() };
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
    }

    /// <summary>Reads a local file path or file:// URL at once; other URLs end with an error.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            try
            {
                var path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                // A URL with any scheme other than file: gets an error here, whereas Unity's WWW
                // downloads http and https addresses.
                if (url.Contains("://") && !url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                    error = "Only local files can be read here: " + url;
                else bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) { error = e.Message; }
        }

        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;
        public override bool keepWaiting => false;
        public void Dispose() { }
    }

    /// <summary>No Java VM runs here: constructing one throws, as it does off Android.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw NoVm(className);
        internal static Exception NoVm(string cls) =>
            new PlatformNotSupportedException($"Java class '{cls}' is not available: there is no Java VM outside Android.");
        public T GetStatic<T>(string field) => throw NoVm(field);
        public T Call<T>(string method, params object[] args) => throw NoVm(method);
        public T CallStatic<T>(string method, params object[] args) => throw NoVm(method);
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
