// Stand-in for UnityEngine's static services (the engine cannot run here): Time (advanced by Engine.Tick),
// Application and Screen (set by the host), Debug (prints to a TextWriter), Gizmos (no-op),
// HideInInspector, and SceneManager.LoadScene (does nothing).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;

        internal static void Reset()
        {
            time = deltaTime = 0;
            timeScale = 1;
        }
    }

    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "persistentData");
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        /// <summary>
        /// Settable here; in Unity, platform is read-only and reports the running player.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen.width and height are read-only and give the real display size.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public static class Debug
    {
        public static TextWriter Out { get; set; } = Console.Error;
        public static void Log(object message) => Out.WriteLine("log: " + Text(message));
        public static void LogError(object message) => Out.WriteLine("error: " + Text(message));
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class HideInInspector : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // No scene is loaded here.
        public static void LoadScene(string sceneName) { }
    }
}
