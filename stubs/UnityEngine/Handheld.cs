// The engine stand-in (UnityEngine): the handheld device's vibration and activity indicator (logged only).
namespace UnityEngine
{
    public static class Handheld
    {
        private static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;

        public static void Vibrate() { Debug.Log("Handheld: vibrate"); }

        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle newStyle) { style = newStyle; }

        public static void StartActivityIndicator() { Debug.Log("Handheld: activity indicator shown (" + style + ")"); }

        public static void StopActivityIndicator() { Debug.Log("Handheld: activity indicator hidden"); }
    }
}
