// Stand-in for the Unity engine's services: Debug (to the console), Application (scene loads through
// EngineHost), SceneManager (the active scene), PlayerPrefs (kept in a file), Screen, SystemInfo,
// QualitySettings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// This is always true here, whereas the engine gives true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        static void Write(LogType type, string text, string trace = "")
        {
            Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Raise(text, trace, type);
        }
        public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
        public static void LogException(Exception ex) => Write(LogType.Exception, ex?.GetType().Name + ": " + ex?.Message + "\n" + ex?.StackTrace, ex?.StackTrace ?? "");
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        // A failing handler is reported on the console and the others still run, as in the engine.
        internal static void Raise(string text, string trace, LogType type)
        {
            foreach (LogCallback handler in logMessageReceived?.GetInvocationList() ?? new Delegate[0])
            {
                try { handler(text, trace, type); }
                catch (Exception ex) { Console.Error.WriteLine("log handler failed: " + ex.Message); }
            }
        }

        /// <summary>
        /// This is always false here, even when the program is started from a development setup.
        /// </summary>
        public static bool isEditor => false;
        // The platform this build runs as: GAME_PLATFORM (e.g. Android), else the desktop player.
        public static RuntimePlatform platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
        public static string loadedLevelName { get; internal set; } = "";
        public static int targetFrameRate { get; set; }

        // Settable, for tests and runs: GAME_DATA_PATH; else a folder of the user's.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static void LoadLevel(string name) => EngineHost.RequestScene(name, false, null);
        public static void LoadLevelAdditive(string name) => EngineHost.RequestScene(name, true, null);
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            var op = new AsyncOperation();
            EngineHost.RequestScene(name, true, op);
            return op;
        }
        /// <summary>
        /// This only prints the URL, whereas the engine opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);
        public static bool Quitting { get; private set; }
        // Every object hears OnApplicationQuit, as in the engine; the host then stops.
        public static void Quit()
        {
            Quitting = true;
            EngineHost.Broadcast("OnApplicationQuit");
            Console.WriteLine("[quit]");
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> store;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, JsonElement> Store
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return store;
            }
        }

        static void Set(string key, object value)
        {
            // Each set writes the whole file at once, whereas the engine keeps changes in memory
            // until Save or quit.
            Store[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int def) =>
            Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : def;
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float def) =>
            Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : def;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string def) =>
            Store.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : def;
        public static bool HasKey(string key) => Store.ContainsKey(key);
        public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Store));
    }

    public static class Screen
    {
        /// <summary>
        /// These are settable here and default to 1280 by 720, whereas in the engine they are
        /// read-only and give the window's actual size.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        // Kept between runs, as the engine keeps it.
        public static bool fullScreen
        {
            get { return PlayerPrefs.GetInt("Screen.fullScreen", 0) == 1; }
            set { PlayerPrefs.SetInt("Screen.fullScreen", value ? 1 : 0); }
        }
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Headless";
        public static string operatingSystem => Environment.OSVersion.ToString();
        /// <summary>
        /// This is built from the machine and user names, not from the hardware as in the engine.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName + "-" + Environment.UserName;
    }

    // The quality level is kept between runs, as the engine keeps it.
    public static class QualitySettings
    {
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => PlayerPrefs.GetInt("QualitySettings.level", 3);
        /// <summary>
        /// applyExpensiveChanges is ignored and the index isn't checked against names; only the
        /// number is stored.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => PlayerPrefs.SetInt("QualitySettings.level", index);
        public static int vSyncCount { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Application.loadedLevelName };
    }
}
