// The engine stand-in (UnityEngine): the host side, for run/ and the tests: scenes, settings, running frames, quit, reset, log capture.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly object _logLock = new object();
        private static readonly Stopwatch _frameClock = new Stopwatch();
        private static double _lastFrame;

        // Settings; null means the default (a folder under the system's temp folder, or "Resources" beside the assembly).
        public static string PersistentDataPath { get; set; }
        public static string DataPath { get; set; }
        public static string TemporaryCachePath { get; set; }
        public static string ResourcesRoot { get; set; }
        public static string PlayerPrefsPath { get; set; }

        /// <summary>Every log line (as written to the console), oldest first.</summary>
        public static readonly List<string> LogLines = new List<string>();
        /// <summary>Called for each log message with its kind and text.</summary>
        public static event Action<LogType, string> LogMessage;
        /// <summary>Whether log lines go to stdout too.</summary>
        public static bool LogToConsole { get; set; } = true;

        /// <summary>True once the application has quit (Application.Quit or EngineHost.Quit).</summary>
        public static bool HasQuit { get { return PlayerLoop.HasQuit; } }

        internal static string Folder(string setting, string sub)
        {
            string path = setting ?? Path.Combine(Path.GetTempPath(), "engine-standin", sub);
            Directory.CreateDirectory(path);
            return path;
        }

        // A scene the game can load by name (Application.LoadLevel); its index is the order of registration.
        public static void RegisterScene(string name, Action build)
        {
            if (!PlayerLoop.SceneOrder.Contains(name))
                PlayerLoop.SceneOrder.Add(name);
            PlayerLoop.Scenes[name] = build;
        }

        // Loads a scene at once: destroys what is not kept (DontDestroyOnLoad), then runs its builder.
        public static void LoadLevel(string name) { PlayerLoop.LoadScene(name); }

        /// <summary>Runs one frame; its delta time is the real time since the last frame (the first one: 1/30 s).</summary>
        public static void RunFrame()
        {
            if (!_frameClock.IsRunning)
            {
                _frameClock.Start();
                _lastFrame = -1.0 / 30.0;
            }
            double now = _frameClock.Elapsed.TotalSeconds;
            float delta = (float)(now - _lastFrame);
            _lastFrame = now;
            PlayerLoop.Frame(delta);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !HasQuit; i++)
                RunFrame();
        }

        /// <summary>Runs frames for the given real time, at about fps frames a second (sleeping between them).</summary>
        public static void RunFor(float seconds, float fps = 30f)
        {
            RunUntil(() => false, seconds, fps);
        }

        /// <summary>Runs frames until the condition holds (checked before each frame) or the real time is up; tells whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds, float fps = 30f)
        {
            Stopwatch watch = Stopwatch.StartNew();
            int frameMs = fps > 0f ? (int)(1000f / fps) : 0;
            while (!HasQuit)
            {
                if (condition())
                    return true;
                if (watch.Elapsed.TotalSeconds >= timeoutSeconds)
                    return false;
                long start = watch.ElapsedMilliseconds;
                RunFrame();
                int rest = frameMs - (int)(watch.ElapsedMilliseconds - start);
                if (rest > 0)
                    Thread.Sleep(rest);
            }
            return condition();
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script.</summary>
        public static void SetPaused(bool paused) { PlayerLoop.SendToAll("OnApplicationPause", paused, true); }

        /// <summary>Quits as the player does: OnApplicationQuit to every active script, PlayerPrefs saved, then everything destroyed.</summary>
        public static void Quit() { PlayerLoop.Quit(); }

        /// <summary>Back to a fresh start for the next test: all objects destroyed (no messages but OnDisable/OnDestroy), scenes,
        /// coroutines, invokes, loaded resources, the PlayerPrefs held in memory, the clock and the log cleared. Settings stay.</summary>
        public static void Reset()
        {
            PlayerLoop.Reset();
            Resources.ClearCache();
            PlayerPrefs.ClearCache();
            _frameClock.Reset();
            lock (_logLock)
                LogLines.Clear();
        }

        internal static void WriteLog(LogType type, string text)
        {
            string line = type == LogType.Log ? text : "[" + type + "] " + text;
            lock (_logLock)
                LogLines.Add(line);
            if (LogToConsole)
                Console.WriteLine(line);
            Action<LogType, string> handler = LogMessage;
            if (handler != null)
                handler(type, text);
        }
    }
}
