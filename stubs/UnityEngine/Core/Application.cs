// Stand-in for Unity's Application, Screen, SystemInfo and PlayerPrefs (engine not on these
// machines). The data root comes from the SCULPT_DATA_ROOT environment variable (default ./data);
// PlayerPrefs are written through to a file under persistentDataPath on every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { Android = 11 }

    public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4 }

    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    public static class Application
    {
        /// <summary>
        /// Always Android in this stub, unlike Unity, which reports the platform the player
        /// actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static string version { get { return "1.4"; } }

        public static string dataRoot
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("SCULPT_DATA_ROOT") ?? "data").Replace('\\', '/'); }
        }

        public static string persistentDataPath
        {
            get
            {
                string p = dataRoot.TrimEnd('/') + "/Android/data/app/files";
                Directory.CreateDirectory(p);
                return p;
            }
        }

        /// <summary>
        /// Only logs the URL here, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            // Here Quit only logs and raises a flag for the host, while in Unity the player shuts
            // down.
            Debug.Log("Application.Quit");
            EngineHost.quitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }

        public static int height { get { return 1280; } }

        public static float dpi { get { return 320; } }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "5f2b9c1e7d3a4b60a8c4e1f0d2b7a913"; } }

        public static bool supports32bitsIndexBuffer { get { return true; } }

        public static bool supportsComputeShaders { get { return false; } }

        public static int graphicsShaderLevel { get { return 45; } }

        public static float batteryLevel { get { return 0.8f; } }

        public static BatteryStatus batteryStatus { get { return BatteryStatus.Discharging; } }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Application.persistentDataPath + "/PlayerPrefs.json"; } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(values)); }

        static void Set(string key, string value)
        {
            // This stub writes every change to disk at once, while Unity writes PlayerPrefs on
            // Save or when the app quits.
            values[key] = value;
            Save();
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }

        public static void SetString(string key, string value) { Set(key, value); }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }
    }
}
