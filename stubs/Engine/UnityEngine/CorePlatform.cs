// Stand-in of the Unity engine: Application, SystemInfo, Screen, Debug, PlayerPrefs and Input (a landscape phone run by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public static class Application
    {
        public static string persistentDataPath { get { return EngineHost.s_DataFolder; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        // The app is a phone app: it runs as on Android.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // The URL is only written to the log, while Unity hands it to the system to open, for
            // instance in a browser.
            Debug.Log("OpenURL " + url);
        }
    }

    public static class SystemInfo
    {
        internal static string s_DeviceId;

        // Made once and kept in the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_DeviceId == null)
                {
                    string file = Path.Combine(EngineHost.s_DataFolder, "device_id.txt");
                    // The identifier is a random GUID saved in the data folder, so a missing file
                    // yields a new one, while Unity derives it from the device itself.
                    s_DeviceId = File.Exists(file) ? File.ReadAllText(file).Trim() : Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, s_DeviceId);
                }
                return s_DeviceId;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 whatever the window, where Unity reports the current
        /// screen or window resolution.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.WriteLog(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            EngineHost.WriteLog("Warning: " + message);
        }

        public static void LogError(object message)
        {
            EngineHost.WriteLog("Error: " + message);
        }
    }

    // Kept in PlayerPrefs.json in the data folder, written on every change.
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store = new Store();

        static string FilePath { get { return Path.Combine(EngineHost.s_DataFolder, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store));
        }

        public static bool HasKey(string key)
        {
            return s_Store.Ints.ContainsKey(key) || s_Store.Floats.ContainsKey(key) || s_Store.Strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Remove(key);
            Save();
        }

        static void Remove(string key)
        {
            s_Store.Ints.Remove(key);
            s_Store.Floats.Remove(key);
            s_Store.Strings.Remove(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return s_Store.Ints.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            float v;
            return s_Store.Floats.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return s_Store.Strings.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Remove(key);
            s_Store.Ints[key] = value;
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Remove(key);
            s_Store.Floats[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Remove(key);
            s_Store.Strings[key] = value;
            Save();
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    // Reads what EngineHost injected for the current frame.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_NextKeys = new HashSet<KeyCode>();
        internal static Touch[] s_NextTouches = new Touch[0];
        internal static Vector3 s_NextMouse;
        internal static bool s_NextButton;
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static Touch[] s_Touches = new Touch[0];
        static Vector3 s_Mouse;
        static bool s_Button, s_WasButton;

        internal static void Reset()
        {
            s_NextKeys.Clear();
            s_Keys.Clear();
            s_NextTouches = s_Touches = new Touch[0];
            s_NextMouse = s_Mouse = Vector3.zero;
            s_NextButton = s_Button = s_WasButton = false;
        }

        internal static void BeginFrame()
        {
            s_Keys.Clear();
            s_Keys.UnionWith(s_NextKeys);
            s_NextKeys.Clear();
            s_Touches = s_NextTouches;
            s_NextTouches = new Touch[0];
            s_Mouse = s_NextMouse;
            s_WasButton = s_Button;
            s_Button = s_NextButton;
        }

        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static Vector3 mousePosition { get { return s_Mouse; } }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 is ever reported, so buttons 1 and 2 always give false, while Unity
            // also tracks the right and middle buttons.
            return button == 0 && s_Button;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_Button && !s_WasButton;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Keys.Contains(key);
        }
    }
}
