// Engine stand-in: application, screen, time, input, logging and device facts as plain settings.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Facts about the running app; OpenURL and Quit print what they would do.</summary>
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static string version { get; set; } = "1.0";

        public static int targetFrameRate { get; set; } = 30;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity-player");

        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.Quit();
        }
    }

    /// <summary>The screen's size in pixels.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static int sleepTimeout { get; set; }
    }

    /// <summary>Game time from the real clock, fixed for the length of a frame.</summary>
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    /// <summary>Keys pressed through the player's "key" command; there is no mouse or touch.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Vector3.zero;

        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.MouseDown;
    }

    /// <summary>Logs to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);

        internal static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>Device facts.</summary>
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in player";

        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();

        public static int systemMemorySize { get; set; } = 4096;

        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName.ToLowerInvariant();
    }

    /// <summary>Render quality settings; nothing renders.</summary>
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    /// <summary>Phone features; there is no vibrator.</summary>
    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    /// <summary>The download cache, always ready.</summary>
    public static class Caching
    {
        public static bool ready => true;
    }

    /// <summary>Immediate-mode GUI; nothing is drawn.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    /// <summary>Immediate-mode GUI style.</summary>
    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }

        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    /// <summary>Immediate-mode GUI style state.</summary>
    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }
}
