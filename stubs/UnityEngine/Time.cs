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
        public static float smoothDeltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = value < 0f ? 0f : value; }
        }

        // Moves the frame clock on by one frame of the given real duration.
        internal static void Advance(float realDelta)
        {
            // fixedTime is left unchanged here, while Unity moves it on in fixedDeltaTime steps.
            float unscaled = realDelta < 0f ? 0f : realDelta;
            float scaled = (unscaled > maximumDeltaTime ? maximumDeltaTime : unscaled) * _timeScale;
            unscaledDeltaTime = unscaled;
            unscaledTime += unscaled;
            deltaTime = scaled;
            time += scaled;
            timeSinceLevelLoad += scaled;
            smoothDeltaTime = frameCount == 0 ? scaled : smoothDeltaTime + (scaled - smoothDeltaTime) * 0.2f;
            frameCount++;
        }

        internal static void Reset()
        {
            time = unscaledTime = deltaTime = unscaledDeltaTime = smoothDeltaTime = timeSinceLevelLoad = fixedTime = 0f;
            frameCount = 0;
            _timeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 0.3333333f;
        }
    }
}
