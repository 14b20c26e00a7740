// The engine stand-in (UnityEngine): Resources: assets from the folder "Resources" beside the built assembly
// (002_Helper/Resources is copied there; EngineHost.ResourcesRoot overrides it).
//
// Resources.Load(path) looks, below the root, for:
//  - <path>.prefab: a prefab, a plain text file. Each line names a component type (full type name, e.g. "MistEvent" or
//    "UnityEngine.AudioSource") to put on the prefab's root object; a line "child/path: Type" puts the component on a
//    child object at that path (made as needed; "child/path:" alone just makes the child). Blank lines and lines
//    starting with '#' are skipped. A line "name: X" is not special: use the file name for the root's name.
//    A type may be followed by settings of the component, "member=value" separated by spaces (a field or property;
//    a vector is written "x,y,z"); a line of settings alone sets the object itself (e.g. "layer=13").
//    Loading gives a template object (not in the scene, gets no messages); Instantiate builds a live copy. Every
//    serialized field (public or [SerializeField]) of the template's components that refers to a component or a
//    game object and is still unset gets a component of that type on the same object if there is one, else a fresh
//    child named after the field holding it (to a depth of 4); an array of components gets the children of the child
//    named after the field ("Field/0: Type", "Field/1: Type"...), in order; other unset strings, arrays and lists get
//    empty values.
//  - <path>.bytes, .txt, .xml, .json, .csv or the bare file: a TextAsset.
//  - art (a type deriving from Texture, Sprite, AudioClip, Material, Font, Shader, Mesh or AnimationClip requested, or
//    an image/sound/material/font/shader file at the path): a blank placeholder object of that type.
// A path with nothing behind it loads null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".bytes", ".txt", ".xml", ".json", ".csv", "" };
        private static readonly string[] ArtBases = { "UnityEngine.Texture", "UnityEngine.Sprite", "UnityEngine.AudioClip", "UnityEngine.Material", "UnityEngine.Font", "UnityEngine.Shader", "UnityEngine.Mesh", "UnityEngine.AnimationClip" };
        private static readonly Dictionary<string, string> ArtByExtension = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".png", "UnityEngine.Texture2D" }, { ".jpg", "UnityEngine.Texture2D" }, { ".jpeg", "UnityEngine.Texture2D" }, { ".tga", "UnityEngine.Texture2D" }, { ".psd", "UnityEngine.Texture2D" },
            { ".wav", "UnityEngine.AudioClip" }, { ".ogg", "UnityEngine.AudioClip" }, { ".mp3", "UnityEngine.AudioClip" },
            { ".mat", "UnityEngine.Material" }, { ".ttf", "UnityEngine.Font" }, { ".otf", "UnityEngine.Font" }, { ".shader", "UnityEngine.Shader" },
            { ".anim", "UnityEngine.AnimationClip" }
        };
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static string Root
        {
            get { return EngineHost.ResourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void ClearCache() { _cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));

            bool wantsObject = type.IsAssignableFrom(typeof(GameObject));
            bool wantsComponent = typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if ((wantsObject || wantsComponent) && File.Exists(full + ".prefab"))
            {
                GameObject template = (GameObject)Cached(path + ".prefab", () => BuildPrefab(path, full + ".prefab"));
                return wantsObject ? (Object)template : template.GetComponent(type);
            }

            if (type.IsAssignableFrom(typeof(TextAsset)))
                foreach (string ext in TextExtensions)
                    if (File.Exists(full + ext) && (ext.Length > 0 || !ArtByExtension.ContainsKey(Path.GetExtension(full))))
                    {
                        string file = full + ext;
                        return Cached(path + "|text", () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) });
                    }

            if (IsArt(type) && !type.IsAbstract)
                return Cached(path + "|" + type.FullName, () => Placeholder(type, path));
            if (type == typeof(Object) || type.IsAbstract)
                foreach (KeyValuePair<string, string> art in ArtByExtension)
                {
                    Type artType = FindType(art.Value);
                    if (artType != null && type.IsAssignableFrom(artType) && (File.Exists(full + art.Key) || Path.GetExtension(full).Equals(art.Key, StringComparison.OrdinalIgnoreCase) && File.Exists(full)))
                        return Cached(path + "|" + artType.FullName, () => Placeholder(artType, path));
                }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        // Loaded at once; the request reports done.
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.asset = Load(path, type);
            request.Complete();
            return request;
        }

        // Forgets a loaded asset (not a game object or component); the next Load gives a fresh one.
        public static void UnloadAsset(Object assetToUnload)
        {
            if ((object)assetToUnload == null || assetToUnload is GameObject || assetToUnload is Component)
                return;
            foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(_cache))
                if (ReferenceEquals(kv.Value, assetToUnload))
                    _cache.Remove(kv.Key);
        }

        // Nothing is held beyond what the code references: the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        private static Object Cached(string key, Func<Object> make)
        {
            Object o;
            if (_cache.TryGetValue(key, out o) && o)
                return o;
            o = make();
            if ((object)o != null)
                _cache[key] = o;
            return o;
        }

        internal static bool IsArt(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (Array.IndexOf(ArtBases, t.FullName) >= 0)
                    return true;
            return false;
        }

        private static Object Placeholder(Type type, string path)
        {
            Object o;
            try
            {
                o = (Object)Activator.CreateInstance(type, true);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Resources.Load: no placeholder of " + type.FullName + " for '" + path + "': " + e.Message);
                return null;
            }
            o.name = Path.GetFileName(path);
            return o;
        }

        // A type by full name from any loaded assembly.
        internal static Type FindType(string fullName)
        {
            Type found;
            if (_types.TryGetValue(fullName, out found))
                return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = asm.GetType(fullName, false);
                if (found != null)
                    break;
            }
            if (found != null)
                _types[fullName] = found;
            return found;
        }

        private static GameObject BuildPrefab(string path, string file)
        {
            GameObject root = new GameObject(Path.GetFileName(path), true);
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                GameObject target = root;
                int colon = line.IndexOf(':');
                if (colon >= 0)
                {
                    target = Child(root, line.Substring(0, colon).Trim());
                    line = line.Substring(colon + 1).Trim();
                    if (line.Length == 0)
                        continue;
                }
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words[0].Contains("="))
                {
                    Set(target, words, 0);
                    continue;
                }
                Type type = FindType(words[0]);
                if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogWarning("Prefab " + path + ": no component type '" + words[0] + "'");
                    continue;
                }
                Set(target.AddComponent(type), words, 1);
            }
            FillTree(root, 0);
            return root;
        }

        // The "member=value" settings from the index on, given to the object's fields or properties.
        private static void Set(object target, string[] settings, int from)
        {
            for (int i = from; i < settings.Length; i++)
            {
                string[] pair = settings[i].Split('=');
                FieldInfo f = target.GetType().GetField(pair[0]);
                PropertyInfo p = f == null ? target.GetType().GetProperty(pair[0]) : null;
                Type t = f != null ? f.FieldType : p.PropertyType;
                float[] xyz = t == typeof(Vector3) ? Array.ConvertAll(pair[1].Split(','), v => float.Parse(v, CultureInfo.InvariantCulture)) : null;
                object value = xyz != null ? new Vector3(xyz[0], xyz[1], xyz[2]) : t.IsEnum ? Enum.Parse(t, pair[1]) : Convert.ChangeType(pair[1], t, CultureInfo.InvariantCulture);
                if (f != null)
                    f.SetValue(target, value);
                else
                    p.SetValue(target, value);
            }
        }

        private static GameObject Child(GameObject parent, string childPath)
        {
            GameObject at = parent;
            foreach (string part in childPath.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform found = at.transform.Find(part);
                if (found == null)
                {
                    GameObject child = new GameObject(part, true);
                    child.transform.SetParent(at.transform, false);
                    found = child.transform;
                }
                at = found.gameObject;
            }
            return at;
        }

        private static void FillTree(GameObject go, int depth)
        {
            foreach (Component c in go.ComponentList.ToArray())
                if (!(c is Transform) && c.GetType().Assembly != typeof(Object).Assembly)
                    FillFields(c, go, depth);
            if (depth < 4)
                foreach (Transform child in go.transform._children.ToArray())
                    FillTree(child.gameObject, depth + 1);
        }

        // An array of components gets, in order, each child of the child named after the field holding one ("Field/0: Type"
        // lines); empty without that child.
        private static Array ChildrenArray(GameObject owner, string field, Type element)
        {
            Transform holder = typeof(Component).IsAssignableFrom(element) ? owner.transform.Find(field) : null;
            List<Component> found = new List<Component>();
            if (holder != null)
                foreach (Transform child in holder._children)
                {
                    Component held = child.GetComponent(element);
                    if (held != null)
                        found.Add(held);
                }
            Array array = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++)
                array.SetValue(found[i], i);
            return array;
        }

        // Unset serialized references get something to bind to (see the top of this file).
        private static void FillFields(Component c, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Instantiator.SerializedFields(c.GetType(), false))
            {
                Type ft = f.FieldType;
                Array given = f.GetValue(c) as Array;
                if (f.GetValue(c) != null && !(given != null && given.Length == 0))
                    continue;
                object value = null;
                if (ft == typeof(string))
                    value = string.Empty;
                else if (ft.IsArray)
                    value = ChildrenArray(owner, f.Name, ft.GetElementType());
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(ft);
                else if (depth < 4 && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
                {
                    Component existing = ft == typeof(GameObject) || ft == typeof(Transform) ? null : owner.GetComponent(ft);
                    if (existing != null && existing != c)
                        value = existing;
                    else if (ft == typeof(GameObject) || ft == typeof(Transform) || !ft.IsAbstract)
                    {
                        GameObject child = Child(owner, f.Name);
                        if (ft == typeof(GameObject))
                            value = child;
                        else if (ft == typeof(Transform))
                            value = child.transform;
                        else
                        {
                            Component held = child.GetComponent(ft) ?? child.AddComponent(ft);
                            FillFields(held, child, depth + 1);
                            value = held;
                        }
                    }
                }
                if (value != null)
                    f.SetValue(c, value);
            }
        }
    }
}
