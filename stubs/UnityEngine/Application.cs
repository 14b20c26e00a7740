// The engine stand-in (UnityEngine): Application: data paths from the host's settings, scene loading, quit.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string _loadedLevelName = string.Empty;
        private static int _loadedLevel = -1;

        public static string persistentDataPath { get { return EngineHost.Folder(EngineHost.PersistentDataPath, "persistent"); } }
        public static string dataPath { get { return EngineHost.Folder(EngineHost.DataPath, "data"); } }
        public static string temporaryCachePath { get { return EngineHost.Folder(EngineHost.TemporaryCachePath, "cache"); } }

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;

        // The build's own integrity can't be vouched for here: the check is available and answers false.
        public static bool genuine { get { return false; } }
        public static bool genuineCheckAvailable { get { return true; } }

        public static string loadedLevelName { get { return _loadedLevelName; } }
        public static int loadedLevel { get { return _loadedLevel; } }

        internal static void SetLoadedLevel(string name, int index)
        {
            _loadedLevelName = name ?? string.Empty;
            _loadedLevel = index;
        }

        public static void LoadLevel(string name) { PlayerLoop.RequestLoad(name, null); }
        public static void LoadLevel(int index) { LoadLevel(SceneName(index)); }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.RequestLoad(name, op);
            return op;
        }

        public static AsyncOperation LoadLevelAsync(int index) { return LoadLevelAsync(SceneName(index)); }

        private static string SceneName(int index)
        {
            if (index < 0 || index >= PlayerLoop.SceneOrder.Count)
            {
                Debug.LogError("Application.LoadLevel: scene index " + index + " is not registered");
                return "#" + index;
            }
            return PlayerLoop.SceneOrder[index];
        }

        // No browser here: the address is logged.
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

        // As in the player: the quit happens at the end of the frame (at once when called outside a frame).
        public static void Quit()
        {
            PlayerLoop.QuitRequested = true;
            if (!PlayerLoop.Deferring)
                PlayerLoop.Quit();
        }
    }
}
