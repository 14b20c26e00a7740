// The engine stand-in (UnityEngine): the screen. Its size is a setting (SetResolution), 1280x720 by default.
namespace UnityEngine
{
    public static class Screen
    {
        private static int m_Width = 1280;
        private static int m_Height = 720;

        public static int width { get { return m_Width; } }
        public static int height { get { return m_Height; } }
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }

        // SleepTimeout.NeverSleep (-1) or seconds; nothing sleeps here.
        public static int sleepTimeout { get; set; }
        public static bool lockCursor { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            if (width > 0) m_Width = width;
            if (height > 0) m_Height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
