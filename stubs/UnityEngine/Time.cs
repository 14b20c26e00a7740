// The engine stand-in (UnityEngine): frame and clock times, from a real clock; the player loop advances the frame values.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static float _timeScale = 1f;

        /// <summary>Seconds since start, unaffected by timeScale.</summary>
        public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }
    }
}
