// The engine stand-in (UnityEngine): shaders, materials and property blocks. Shader properties are kept
// (by property id) and read back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly HashSet<string> keywords = new HashSet<string>();
        internal static readonly PropertySheet globals = new PropertySheet();

        private Shader() { }
        private Shader(string name) { this.name = name; }

        /// <summary>
        /// Always true in this stub, while Unity answers for the shader on the running graphics
        /// hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        // The engine's shaders are not here: any name gives a (shared) shader object of that name.
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it can't find, but here every non-null name
            // succeeds.
            if (name == null) return null;
            lock (shaders)
            {
                Shader s;
                if (!shaders.TryGetValue(name, out s) || s == null) shaders[name] = s = new Shader(name);
                return s;
            }
        }

        // The same name gives the same id for the whole run.
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                int id;
                if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        public static void EnableKeyword(string keyword) { lock (keywords) keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { lock (keywords) keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { lock (keywords) return keywords.Contains(keyword); }

        /// <summary>
        /// Does nothing in this stub, where Unity prewarms the loaded shader variants.
        /// </summary>
        public static void WarmupAllShaders() { }

        public static void SetGlobalFloat(string name, float value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalFloat(int nameID, float value) { globals.Set(nameID, value); }
        public static void SetGlobalColor(string name, Color value) { globals.Set(PropertyToID(name), (Vector4)value); }
        public static void SetGlobalColor(int nameID, Color value) { globals.Set(nameID, (Vector4)value); }
        public static void SetGlobalVector(string name, Vector4 value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals.Set(nameID, value); }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) { globals.Set(nameID, value); }
        public static void SetGlobalTexture(string name, Texture value) { globals.Set(PropertyToID(name), value); }
        public static void SetGlobalTexture(int nameID, Texture value) { globals.Set(nameID, value); }

        public static float GetGlobalFloat(string name) { return globals.Get(PropertyToID(name), 0f); }
        public static Vector4 GetGlobalVector(string name) { return globals.Get(PropertyToID(name), Vector4.zero); }
        public static Vector4 GetGlobalVector(int nameID) { return globals.Get(nameID, Vector4.zero); }
        public static Matrix4x4 GetGlobalMatrix(string name) { return globals.Get(PropertyToID(name), Matrix4x4.identity); }
        public static Matrix4x4 GetGlobalMatrix(int nameID) { return globals.Get(nameID, Matrix4x4.identity); }
    }

    // Property values by id (floats, vectors/colours, matrices, textures).
    internal sealed class PropertySheet
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        public void Set(int id, object value) { lock (values) values[id] = value; }
        public bool Has(int id) { lock (values) return values.ContainsKey(id); }
        public void Clear() { lock (values) values.Clear(); }
        public bool IsEmpty { get { lock (values) return values.Count == 0; } }

        public T Get<T>(int id, T fallback)
        {
            lock (values)
            {
                object v;
                return values.TryGetValue(id, out v) && v is T ? (T)v : fallback;
            }
        }

        public void CopyFrom(PropertySheet other)
        {
            if (ReferenceEquals(other, this)) return;
            lock (values)
                lock (other.values)
                {
                    values.Clear();
                    foreach (KeyValuePair<int, object> kv in other.values) values[kv.Key] = kv.Value;
                }
        }
    }

    public class Material : Object
    {
        private static readonly int colorId = Shader.PropertyToID("_Color");
        private static readonly int mainTexId = Shader.PropertyToID("_MainTex");
        internal readonly PropertySheet properties = new PropertySheet();
        private readonly HashSet<string> keywords = new HashSet<string>();

        // A blank placeholder for missing art (Resources.Load).
        private Material() : this(Shader.Find("Diffuse")) { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            if (source == null) return;
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;

        public Color color { get { return GetColor(colorId); } set { SetColor(colorId, value); } }
        public Texture mainTexture { get { return GetTexture(mainTexId); } set { SetTexture(mainTexId, value); } }

        /// <summary>
        /// True here only once a value has been set on this material, while Unity answers from the
        /// properties the shader declares, even before anything is set.
        /// </summary>
        public bool HasProperty(string propertyName) { return properties.Has(Shader.PropertyToID(propertyName)); }
        public bool HasProperty(int nameID) { return properties.Has(nameID); }

        public void SetFloat(string propertyName, float value) { SetFloat(Shader.PropertyToID(propertyName), value); }
        public void SetFloat(int nameID, float value) { properties.Set(nameID, value); }
        public float GetFloat(string propertyName) { return GetFloat(Shader.PropertyToID(propertyName)); }
        public float GetFloat(int nameID) { return properties.Get(nameID, 0f); }

        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }

        // A colour never set reads white, the tint of a blank material.
        public void SetColor(string propertyName, Color value) { SetColor(Shader.PropertyToID(propertyName), value); }
        public void SetColor(int nameID, Color value) { properties.Set(nameID, (Vector4)value); }
        public Color GetColor(string propertyName) { return GetColor(Shader.PropertyToID(propertyName)); }
        public Color GetColor(int nameID) { return properties.Get(nameID, (Vector4)Color.white); }

        public void SetVector(string propertyName, Vector4 value) { SetVector(Shader.PropertyToID(propertyName), value); }
        public void SetVector(int nameID, Vector4 value) { properties.Set(nameID, value); }
        public Vector4 GetVector(string propertyName) { return GetVector(Shader.PropertyToID(propertyName)); }
        public Vector4 GetVector(int nameID) { return properties.Get(nameID, Vector4.zero); }

        public void SetTexture(string propertyName, Texture value) { SetTexture(Shader.PropertyToID(propertyName), value); }
        public void SetTexture(int nameID, Texture value) { properties.Set(nameID, value); }
        public Texture GetTexture(string propertyName) { return GetTexture(Shader.PropertyToID(propertyName)); }
        public Texture GetTexture(int nameID) { return properties.Get<Texture>(nameID, null); }

        public void SetMatrix(string propertyName, Matrix4x4 value) { properties.Set(Shader.PropertyToID(propertyName), value); }
        public Matrix4x4 GetMatrix(string propertyName) { return properties.Get(Shader.PropertyToID(propertyName), Matrix4x4.identity); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            properties.CopyFrom(mat.properties);
            keywords.Clear();
            keywords.UnionWith(mat.keywords);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet properties = new PropertySheet();

        public bool isEmpty { get { return properties.IsEmpty; } }
        public void Clear() { properties.Clear(); }

        public void SetFloat(string name, float value) { properties.Set(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { properties.Set(nameID, value); }
        public void SetVector(string name, Vector4 value) { properties.Set(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { properties.Set(nameID, value); }
        public void SetColor(string name, Color value) { properties.Set(Shader.PropertyToID(name), (Vector4)value); }
        public void SetColor(int nameID, Color value) { properties.Set(nameID, (Vector4)value); }
        public void SetTexture(string name, Texture value) { properties.Set(Shader.PropertyToID(name), value); }
        public void SetTexture(int nameID, Texture value) { properties.Set(nameID, value); }

        public float GetFloat(int nameID) { return properties.Get(nameID, 0f); }
        public Vector4 GetVector(int nameID) { return properties.Get(nameID, Vector4.zero); }
        public Texture GetTexture(int nameID) { return properties.Get<Texture>(nameID, null); }
    }
}
