// The engine stand-in (UnityEngine): lights, lens flares and the scene's render settings. Their state is kept; nothing is lit.
namespace UnityEngine
{
    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowSoftness { get; set; } = 4f;
        public float shadowSoftnessFade { get; set; } = 1f;
        public Flare flare { get; set; }
        public int cullingMask { get; set; } = -1;
    }

    public sealed class Flare : Object { }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
        // The scene's skybox: a blank material until the host or a script sets one.
        public static Material skybox { get; set; } = new Material(Shader.Find("Skybox/6 Sided")) { name = "Default-Skybox" };
    }
}
