// Stand-in for the Unity engine (UnityEngine.Time, Input, KeyCode, Screen, Application, QualitySettings, SystemInfo): plain, only what the scripts call.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta;
        internal static bool inFixed;

        public static float timeScale { get; set; } = 1;
        public static float time { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 with no setter in this stub, whereas Unity's Time.fixedDeltaTime defaults
        /// to 0.02 but can be assigned.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            scaledDelta = seconds * timeScale;
            time += scaledDelta;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = scaledDelta = unscaledDeltaTime = 0;
            inFixed = false;
        }
    }

    public enum KeyCode
    {
        B, D, G, L, M, R, S, Escape, LeftArrow, RightArrow, UpArrow, DownArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static bool pendingDown, pendingUp;
        static bool down, up;

        public static bool multiTouchEnabled { get; set; }
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

        internal static void BeginFrame()
        {
            keys.UnionWith(pendingKeys);
            pendingKeys.Clear();
            down = pendingDown;
            up = pendingUp;
            pendingDown = pendingUp = false;
        }

        internal static void EndFrame()
        {
            keys.Clear();
            down = up = false;
        }

        internal static void Reset()
        {
            EndFrame();
            pendingKeys.Clear();
            pendingDown = pendingUp = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 720 by 1280 here, unlike Unity, where Screen.width and height report the real
        /// display or window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn"; } }
        public static string operatingSystem { get { return "StandIn"; } }
    }
}
