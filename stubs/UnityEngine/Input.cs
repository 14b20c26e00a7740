// The engine stand-in (UnityEngine): input. Nothing is pressed unless the host (run/, a test) sets it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Keys and buttons held, and the frame (Time.frameCount) at which each was last pressed or released:
        // "down"/"up" is seen until the end of the frame that follows the change.
        private static readonly HashSet<string> held = new HashSet<string>();
        private static readonly Dictionary<string, int> pressedAt = new Dictionary<string, int>();
        private static readonly Dictionary<string, int> releasedAt = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly List<Touch> touchList = new List<Touch>();

        // Screen pixels, origin at the bottom left; settable by the host.
        public static Vector3 mousePosition { get; set; }

        public static int touchCount { get { return touchList.Count; } }
        public static Touch[] touches { get { return touchList.ToArray(); } }
        public static Touch GetTouch(int index) { return touchList[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(Key(key)); }
        public static bool GetKeyDown(KeyCode key) { return Recent(pressedAt, Key(key)); }
        public static bool GetKeyUp(KeyCode key) { return Recent(releasedAt, Key(key)); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// An axis never set reads 0 here, where Unity throws ArgumentException for an axis missing
        /// from its input settings, and the value comes back as set, without Unity's keyboard
        /// smoothing.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { float v = GetAxis(axisName); return v > 0f ? 1f : (v < 0f ? -1f : 0f); }

        public static bool GetButton(string buttonName) { return held.Contains(Button(buttonName)); }
        public static bool GetButtonDown(string buttonName) { return Recent(pressedAt, Button(buttonName)); }
        public static bool GetButtonUp(string buttonName) { return Recent(releasedAt, Button(buttonName)); }

        public static void ResetInputAxes()
        {
            axes.Clear();
            held.Clear();
            pressedAt.Clear();
            releasedAt.Clear();
        }

        // ---- host side: the engine's input devices are played by run/ or a test ----

        public static void SetKey(KeyCode key, bool pressed) { Set(Key(key), pressed); }
        public static void SetButton(string buttonName, bool pressed) { Set(Button(buttonName), pressed); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = Mathf.Clamp(value, -1f, 1f); }

        public static void SetTouches(params Touch[] newTouches)
        {
            touchList.Clear();
            if (newTouches != null) touchList.AddRange(newTouches);
        }

        private static void Set(string id, bool pressed)
        {
            if (pressed) { if (held.Add(id)) pressedAt[id] = Time.frameCount; }
            else if (held.Remove(id)) releasedAt[id] = Time.frameCount;
        }

        private static bool Recent(Dictionary<string, int> at, string id)
        {
            int frame;
            // Unity reports a press or release only in the frame of the change, but here the
            // following frame sees it too.
            return at.TryGetValue(id, out frame) && Time.frameCount >= frame && Time.frameCount <= frame + 1;
        }

        private static string Key(KeyCode key) { return "k" + (int)key; }
        private static string Button(string name) { return "b" + name; }

        // The engine's key names ("a", "1", "space", "left shift", "mouse 0", "[1]" for the keypad ...).
        private static KeyCode KeyFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            string n = name.Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            if (n == "up" || n == "down" || n == "left" || n == "right") n += "arrow";
            if (n == "enter") n = "return";
            n = n.Replace(" ", string.Empty);
            KeyCode k;
            // An unknown name gives KeyCode.None here and so reads as never pressed, where Unity
            // throws ArgumentException.
            return Enum.TryParse(n, true, out k) ? k : KeyCode.None;
        }
    }
}
