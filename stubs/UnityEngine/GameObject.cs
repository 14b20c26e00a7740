// The engine stand-in (UnityEngine): GameObject, a node of the scene holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private readonly Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";
        internal bool _keepOnLoad;
        internal bool _isAsset;   // a prefab template loaded from Resources: not part of a scene, gets no messages

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            _isAsset = asset;
            _transform = new Transform();
            _transform._gameObject = this;
            ComponentList.Add(_transform);
            if (!asset)
                PlayerLoop.Register(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is stored as given; Unity's layer setter accepts only 0 to 31 and logs an error
        /// for other values.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any non-empty string is accepted and null or empty becomes "Untagged"; Unity throws when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string tag) { return _tag == tag; }

        // The engine's old shortcuts to the first component of a kind.
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (_destroyed || _isAsset)
                    return false;
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf)
                        return false;
                return true;
            }
        }

        // Active along the chain of parents; unlike activeInHierarchy also true inside a prefab template.
        internal bool ActiveInTree
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._gameObject._activeSelf || t._gameObject._destroyed)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed)
                return;
            bool parentActive = _transform._parent == null || _transform._parent._gameObject.activeInHierarchy;
            if (!parentActive || _isAsset)
            {
                _activeSelf = value;
                return;
            }
            if (!value)
            {
                PlayerLoop.OnHierarchyDeactivating(this);
                _activeSelf = false;
            }
            else
            {
                _activeSelf = true;
                PlayerLoop.OnHierarchyActivated(this);
            }
        }

        internal void SetActiveSelfQuietly(bool value) { _activeSelf = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return _transform;
            Component c = PlayerLoop.CreateComponent(componentType);
            c._gameObject = this;
            ComponentList.Add(c);
            if (activeInHierarchy)
                PlayerLoop.Awaken(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() { return Cast<T>(GetComponents(typeof(T))); }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            Collect(type, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!t._gameObject.ActiveInTree)
                    continue;
                Component c = t._gameObject.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            for (Transform t = _transform; t != null; t = t._parent)
                if (includeInactive || t._gameObject.ActiveInTree)
                    t._gameObject.Collect(typeof(T), found);
            return Cast<T>(found.ToArray());
        }

        private void Collect(Type type, List<Component> found)
        {
            foreach (Component c in ComponentList)
                if (!c._destroyed && type.IsInstanceOfType(c))
                    found.Add(c);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !ActiveInTree)
                return;
            Collect(type, found);
            foreach (Transform child in _transform._children.ToArray())
                child._gameObject.CollectInChildren(type, includeInactive, found);
        }

        private static T[] Cast<T>(Component[] components)
        {
            T[] result = new T[components.Length];
            for (int i = 0; i < components.Length; i++)
                result[i] = (T)(object)components[i];
            return result;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!PlayerLoop.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t._parent)
                received |= PlayerLoop.SendToObject(t._gameObject, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy)
                return false;
            bool received = PlayerLoop.SendToObject(this, methodName, parameter);
            foreach (Transform child in _transform._children.ToArray())
                received |= child._gameObject.Broadcast(methodName, parameter);
            return received;
        }

        // The first active game object with this name; a path "a/b" names a child below an object named "a".
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            string[] parts = name.TrimStart('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in PlayerLoop.LiveObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[0] || (rooted && go._transform._parent != null))
                    continue;
                if (parts.Length == 1)
                    return go;
                Transform t = go._transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (t != null && t._gameObject.activeInHierarchy)
                    return t._gameObject;
            }
            return null;
        }

    }
}
