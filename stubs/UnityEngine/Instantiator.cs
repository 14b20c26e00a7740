// The engine stand-in (UnityEngine): Object.Instantiate: copies a game object with its children and components; serialized
// fields are copied, references into the copied hierarchy pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Instantiator
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation, bool worldSpace)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go == null && (object)comp == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject source = (object)go != null ? go : comp.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";

            Transform t = clone.transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            if (placed)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent != null && worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            PlayerLoop.OnHierarchyActivated(clone);
            return (object)go != null ? (Object)clone : map[comp];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.SetActiveSelfQuietly(source.activeSelf);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            map[source] = copy;
            map[source.transform] = copy.transform;
            Transform st = source.transform, ct = copy.transform;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c._destroyed)
                    continue;
                Component cc = PlayerLoop.CreateComponent(c.GetType());
                cc._gameObject = copy;
                copy.ComponentList.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st._children)
            {
                if (child.gameObject._destroyed)
                    continue;
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform._parent = ct;
                ct._children.Add(cc.transform);
            }
            return copy;
        }

        // The fields the engine would serialize: for scripts, public or [SerializeField] ones; for the engine's own
        // components, all of them; in both cases only of types the engine can serialize.
        internal static FieldInfo[] SerializedFields(Type type, bool allAccess)
        {
            FieldInfo[] found;
            if (_fields.TryGetValue(type, out found))
                return found;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(AnyInstance))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral || (f.IsInitOnly && !engine))
                        continue;
                    if (!(engine || allAccess || f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        continue;
                    if (Serializable(f.FieldType, 0))
                        list.Add(f);
                }
            }
            return _fields[type] = list.ToArray();
        }

        private static bool Serializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsPointer || t.IsByRef || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition)
                return false;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && depth < 1 && Serializable(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return depth < 1 && Serializable(t.GetGenericArguments()[0], depth + 1);
            if (t.IsValueType)
                return !t.IsGenericType;
            if (t.Namespace != null && t.Namespace.StartsWith("System"))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), false))
            {
                if (f.DeclaringType == typeof(Transform))
                    continue;
                f.SetValue(to, Remap(f.GetValue(from), map, 0));
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null in the clone here, while Unity's serializer gives a fresh empty
            // array or list, or a new object of a [Serializable] class, for such a field.
            if (value == null)
                return null;
            Object o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
                return value;
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                    copy.Add(Remap(item, map, depth));
                return copy;
            }
            // Past MaxDepth nested levels the value is handed on uncopied, so the clone shares it
            // with the original, where Unity's serializer copies down to a depth of 10.
            if (depth >= MaxDepth || t.Assembly == typeof(Object).Assembly || !Serializable(t, 0))
                return value;
            // A serializable class or struct of the scripts: copied field by field, as the engine's serializer does.
            object clone;
            try
            {
                clone = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                clone = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            }
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(AnyInstance))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, 0))
                        f.SetValue(clone, Remap(f.GetValue(value), map, depth + 1));
            return clone;
        }
    }
}
