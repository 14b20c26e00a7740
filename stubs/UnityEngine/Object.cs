// The engine stand-in (UnityEngine): the base of engine objects, with the engine's null semantics for destroyed objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        private int _id = System.Threading.Interlocked.Increment(ref _nextId);
        private string _name = string.Empty;
        internal bool _destroyed;
        internal bool _dying;

        public virtual string name { get { return _name; } set { _name = value ?? string.Empty; } }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() { return _id; }

        // A field-by-field copy with its own identity (Instantiate of an object that is not a game object or component).
        internal Object ShallowCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy._id = System.Threading.Interlocked.Increment(ref _nextId);
            copy._destroyed = false;
            copy._dying = false;
            return copy;
        }

        // The object is gone once it has been destroyed.
        internal virtual bool IsAlive { get { return !_destroyed; } }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || !x.IsAlive;
            bool yNull = (object)y == null || !y.IsAlive;
            if ((object)x == null || (object)y == null)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return (object)exists != null && exists.IsAlive; }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null)
                return false;
            return this == o;
        }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { PlayerLoop.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }
        /// <summary>
        /// allowDestroyingAssets is ignored here, so this overload acts like the one above. Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { PlayerLoop.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if ((object)c != null)
                go = c.gameObject;
            // In this stub, a child game object, or a component on one, marks its root to survive
            // scene loads. Unity only logs a warning for objects that are not roots and does not
            // keep them.
            if ((object)go != null)
                go.transform.root.gameObject._keepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Instantiator.Clone(original, null, false, Vector3.zero, Quaternion.identity, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiator.Clone(original, null, true, position, rotation, false); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return Instantiator.Clone(original, parent, true, position, rotation, false); }
        public static Object Instantiate(Object original, Transform parent) { return Instantiator.Clone(original, parent, false, Vector3.zero, Quaternion.identity, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Instantiator.Clone(original, parent, false, Vector3.zero, Quaternion.identity, instantiateInWorldSpace); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        // Active objects of the type in the loaded scenes (components of active game objects, or active game objects).
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsAssignableFrom(typeof(GameObject)))
                    found.Add(go);
                foreach (Component c in go.ComponentList)
                    if (c.IsAlive && type.IsInstanceOfType(c))
                        found.Add(c);
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
                result[i] = (T)all[i];
            return result;
        }
    }
}
