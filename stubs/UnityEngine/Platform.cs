// Stand-in for the Unity engine's player services: Time, Input, Debug, Application, Screen, SystemInfo, PlayerPrefs, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// This moves only when Advance is called, in unscaled frame steps. Unity reads a real
        /// clock, so its value also grows within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            unscaledTime += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    /// <summary>Keys come from EngineHost.PressKey: down during the next frame.</summary>
    public static class Input
    {
        static readonly List<KeyCode> s_Queued = new List<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        /// <summary>
        /// True only on the frame a queued key arrives, as with GetKeyDown. Unity's anyKey stays
        /// true for as long as any key or mouse button is held.
        /// </summary>
        public static bool anyKey { get { return s_Down.Count > 0; } }

        internal static void Press(KeyCode key) { lock (s_Queued) s_Queued.Add(key); }

        internal static void NextFrame()
        {
            s_Down.Clear();
            lock (s_Queued)
            {
                s_Down.UnionWith(s_Queued);
                s_Queued.Clear();
            }
        }

        internal static void Reset()
        {
            lock (s_Queued) s_Queued.Clear();
            s_Down.Clear();
        }
    }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323,
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }

        static void Write(string prefix, object message) { lock (s_Lock) Console.WriteLine(prefix + message); }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum SystemLanguage { English = 10 }
    public enum ApplicationInstallMode { Unknown }

    /// <summary>A desktop player.</summary>
    public static class Application
    {
        /// <summary>
        /// Always 1.0.0 in this stub. Unity returns the version set in the project's player
        /// settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }
        /// <summary>
        /// Always English in this stub. Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string installerName { get { return ""; } }
        public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Unknown; } }

        public static RuntimePlatform platform
        {
            get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Only prints the address. Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 together with height. Unity reports the current screen or window
        /// size in pixels.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public static class SystemInfo
    {
        /// <summary>Made once per data folder and kept there, so two data folders are two devices.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(EngineHost.DataDir, "device-id");
                if (File.Exists(file)) return File.ReadAllText(file).Trim();
                string id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(EngineHost.DataDir);
                File.WriteAllText(file, id);
                return id;
            }
        }

        public static string deviceName { get { return Environment.MachineName; } }
    }

    /// <summary>Kept in memory, written to playerprefs.json in the data folder by Save (and on quit).</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        static string FilePath { get { return Path.Combine(EngineHost.DataDir, "playerprefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (KeyValuePair<string, JToken> pair in JObject.Parse(File.ReadAllText(FilePath)))
                    {
                        JToken v = pair.Value;
                        s_Values[pair.Key] = v.Type == JTokenType.Integer ? (int)v : (object)(string)v;
                    }
                }
                return s_Values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            if (s_Values == null) return;
            JObject json = new JObject();
            foreach (KeyValuePair<string, object> pair in s_Values) json[pair.Key] = JToken.FromObject(pair.Value);
            Directory.CreateDirectory(EngineHost.DataDir);
            File.WriteAllText(FilePath, json.ToString());
        }

        internal static void Reset() { s_Values = null; }
    }

    /// <summary>Reads the game's Resources folder next to the running program: a file with the asked base name gives a blank
    /// Sprite/Texture2D (an image) or a TextAsset (a text file) named after it; nothing there gives null.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
        static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".yaml" };

        public static T Load<T>(string path) where T : Object
        {
            Type type = typeof(T);
            string key = path + "|" + type.Name;
            if (s_Loaded.TryGetValue(key, out Object cached)) return cached as T;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, baseName + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) != baseName) continue;
                Object asset = null;
                if (Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                {
                    if (type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset(File.ReadAllText(file));
                }
                else if (type == typeof(Sprite)) asset = new Sprite();
                else if (type.IsAssignableFrom(typeof(Texture2D))) asset = new Texture2D();
                if (asset == null) continue;
                asset.name = baseName;
                s_Loaded[key] = asset;
                return asset as T;
            }
            return null;
        }

        internal static void Add(string path, Object asset) { s_Loaded[path + "|" + asset.GetType().Name] = asset; }
        internal static void Reset() { s_Loaded.Clear(); }
    }
}
