// Stand-in for the Unity engine: Time (fixed frame step, scaled game time, real clock) and Screen.
using System.Diagnostics;

namespace UnityEngine
{
    public sealed class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; } = Host.frameStep;
        public static float unscaledDeltaTime { get { return Host.frameStep; } }
        public static float time { get; private set; }
        public static int frameCount { get { return Host.frame; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void Advance() { deltaTime = Host.frameStep * timeScale; time += deltaTime; }

        internal static void Clear() { timeScale = 1f; time = 0f; deltaTime = Host.frameStep; clock.Restart(); }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The sizes are fixed here, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
    }
}
