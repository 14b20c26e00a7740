// The engine stand-in (UnityEngine): the player loop: object registry, messages found by reflection, coroutines, Invoke, Destroy, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public bool Cancelled;
        }

        private sealed class PendingDestroy
        {
            public Object Target;
            public float Due;
        }

        private sealed class PendingLoad
        {
            public string Scene;
            public AsyncOperation Operation;
            public int Frame;
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<PendingDestroy> _destroys = new List<PendingDestroy>();
        private static readonly List<PendingLoad> _loads = new List<PendingLoad>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
        private static float _fixedAccumulator;

        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<string> SceneOrder = new List<string>();
        internal static bool InFrame;
        private static int _callDepth;

        // Inside a frame or a script's message: Destroy and LoadLevel wait for the end of the frame, as in the engine.
        internal static bool Deferring { get { return InFrame || _callDepth > 0; } }
        internal static bool QuitRequested;
        internal static bool HasQuit;

        // --- registry ---

        internal static void Register(GameObject go) { _objects.Add(go); }

        internal static GameObject[] LiveObjects()
        {
            _objects.RemoveAll(o => o._destroyed);
            return _objects.ToArray();
        }

        internal static Component CreateComponent(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: '" + type + "' is not a concrete Component type");
            return (Component)Activator.CreateInstance(type, true);
        }

        // --- messages ---

        private static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!_methods.TryGetValue(type, out byName))
                _methods[type] = byName = new Dictionary<string, MethodInfo[]>();
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found))
                return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(AnyInstance))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(b => b.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return byName[name] = list.ToArray();
        }

        internal static bool HasMethod(Component c, string name) { return Methods(c.GetType(), name).Length > 0; }

        private static MethodInfo Pick(MethodInfo[] candidates, object value, bool withValue)
        {
            MethodInfo noArg = null;
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArg == null)
                        noArg = m;
                }
                else if (withValue && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    return m;
                else if (!withValue && ps[0].HasDefaultValue)
                    return m;
            }
            return noArg;
        }

        // Calls a method by name (any access level); logs what it throws. Returns its result; 'found' tells whether it existed.
        internal static object CallMethod(Component c, string name, object value, bool withValue, out bool found)
        {
            MethodInfo m = Pick(Methods(c.GetType(), name), value, withValue);
            found = m != null;
            if (m == null)
                return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new object[] { withValue ? value : ps[0].DefaultValue };
            _callDepth++;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, c);
            }
            catch (Exception e)
            {
                Debug.LogException(e, c);
            }
            finally
            {
                _callDepth--;
            }
            return null;
        }

        internal static object CallMethod(Component c, string name, object value, bool withValue)
        {
            bool found;
            return CallMethod(c, name, value, withValue, out found);
        }

        // A message to one component; a method returning IEnumerator runs as a coroutine, as in the engine.
        internal static bool Send(Component c, string name) { return Send(c, name, null, false); }

        internal static bool Send(Component c, string name, object value, bool withValue)
        {
            bool found;
            object result = CallMethod(c, name, value, withValue, out found);
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = c as MonoBehaviour;
            if (routine != null && mb != null && mb.IsAlive)
                StartCoroutine(mb, routine, null);
            return found;
        }

        internal static bool SendToObject(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.ComponentList.ToArray())
                if (c is MonoBehaviour && c.IsAlive)
                    received |= Send(c, name, value, value != null);
            return received;
        }

        internal static void SendToAll(string name, object value, bool withValue)
        {
            foreach (GameObject go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.ComponentList.ToArray())
                        if (c is MonoBehaviour && c.IsAlive && c._awoken)
                            Send(c, name, value, withValue);
        }

        // --- life cycle ---

        internal static void Awaken(Component c)
        {
            if (c._awoken)
                return;
            c._awoken = true;
            Send(c, "Awake");
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && c.IsAlive && c.gameObject.activeInHierarchy)
                Send(c, "OnEnable");
        }

        // The object has just become active in the hierarchy: wake or enable what is below it.
        internal static void OnHierarchyActivated(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (!c.IsAlive || !go.activeInHierarchy)
                    continue;
                if (!c._awoken)
                    Awaken(c);
                else if (c is Behaviour && ((Behaviour)c).enabled)
                    Send(c, "OnEnable");
            }
            foreach (Transform child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf)
                    OnHierarchyActivated(child.gameObject);
        }

        // The object is about to become inactive in the hierarchy: disable what is below it and stop its coroutines.
        internal static void OnHierarchyDeactivating(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.ComponentList.ToArray())
            {
                if (c._awoken && c.IsAlive && c is Behaviour && ((Behaviour)c).enabled)
                    Send(c, "OnDisable");
                if (c is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)c, x => true);
            }
            foreach (Transform child in go.transform._children.ToArray())
                if (child.gameObject.activeSelf)
                    OnHierarchyDeactivating(child.gameObject);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj == null || obj._destroyed)
                return;
            _destroys.Add(new PendingDestroy { Target = obj, Due = Time.time + (delay > 0f ? delay : 0f) });
            // Outside any frame and any script message, a Destroy with no delay takes effect at
            // once here. In Unity, Destroy always waits until after the current update loop.
            if (!Deferring && delay <= 0f)
                ProcessDestroys();
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed || obj._dying)
                return;
            obj._dying = true;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if ((object)go != null)
            {
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                    t.gameObject._dying = true;
                OnHierarchyDeactivating(go);
                DestroyTree(go);
                if (go.transform._parent != null)
                    go.transform._parent._children.Remove(go.transform);
                go.transform._parent = null;
            }
            else if ((object)comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the game object instead.");
                    return;
                }
                if (comp._awoken && comp is Behaviour && ((Behaviour)comp).isActiveAndEnabled)
                    Send(comp, "OnDisable");
                if (comp._awoken)
                    Send(comp, "OnDestroy");
                Forget(comp);
                comp._destroyed = true;
                if (comp.gameObject != null)
                    comp.gameObject.ComponentList.Remove(comp);
            }
            else
                obj._destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.ComponentList.ToArray())
                if (c._awoken && !c._destroyed)
                    Send(c, "OnDestroy");
            foreach (Transform child in go.transform._children.ToArray())
                DestroyTree(child.gameObject);
            foreach (Component c in go.ComponentList)
            {
                Forget(c);
                c._destroyed = true;
            }
            go._destroyed = true;
        }

        private static void Forget(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
                return;
            StopCoroutines(mb, x => true);
            CancelInvoke(mb, null);
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 8 && _destroys.Count > 0; guard++)
            {
                List<PendingDestroy> due = _destroys.FindAll(d => d.Due <= Time.time);
                if (due.Count == 0)
                    break;
                _destroys.RemoveAll(d => d.Due <= Time.time);
                foreach (PendingDestroy d in due)
                    DestroyNow(d.Target);
            }
        }

        // --- coroutines ---

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.IsAlive || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.Routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e, co.Owner);
                more = false;
            }
            if (!more || co.Done)
            {
                co.Done = true;
                return;
            }
            object y = co.Routine.Current;
            co.YieldFrame = Time.frameCount;
            if (y is WaitForSeconds)
                co.WaitUntil = Time.time + ((WaitForSeconds)y).Seconds;
            else if (y is IEnumerator && co.Owner.IsAlive)
                y = StartCoroutine(co.Owner, (IEnumerator)y, null);
            co.Waiting = y;
        }

        internal enum Phase { Fixed, Update, EndOfFrame }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.Waiting;
            if (y is WaitForFixedUpdate)
                return phase == Phase.Fixed;
            if (y is WaitForEndOfFrame)
                return phase == Phase.EndOfFrame;
            if (y is Coroutine)
                return ((Coroutine)y).Done;
            if (phase != Phase.Update)
                return false;
            if (y is WaitForSeconds)
                return Time.time >= co.WaitUntil;
            if (y is AsyncOperation)
                return ((AsyncOperation)y).isDone;
            if (y is WWW)
                return ((WWW)y).isDone;
            return co.YieldFrame < Time.frameCount;
        }

        internal static void ResumeCoroutines(Phase phase)
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.Done)
                    continue;
                if (!co.Owner.IsAlive || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Done = true;
                    continue;
                }
                if (Ready(co, phase))
                    Step(co);
            }
            _coroutines.RemoveAll(c => c.Done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in _coroutines)
                if (co.Owner == (object)owner && which(co))
                    co.Done = true;
        }

        // --- Invoke ---

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            _invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = Time.time + Math.Max(0f, time), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in _invokes)
                if (e.Owner == (object)owner && (method == null || e.Method == method))
                    e.Cancelled = true;
            _invokes.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return _invokes.Exists(e => !e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method));
        }

        private static void ProcessInvokes()
        {
            foreach (InvokeEntry e in _invokes.ToArray())
            {
                if (e.Cancelled || !e.Owner.IsAlive)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (Time.time < e.Due)
                    continue;
                if (e.Repeat > 0f)
                    e.Due += e.Repeat;
                else
                    e.Cancelled = true;
                bool found;
                CallMethod(e.Owner, e.Method, null, false, out found);
                if (!found)
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        // --- the frame ---

        private static List<MonoBehaviour> Behaviours(string message)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Component c in go.ComponentList)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.enabled && !mb._destroyed && mb._awoken && (message == null || HasMethod(mb, message)))
                        list.Add(mb);
                }
            }
            return list;
        }

        private static void RunStarts()
        {
            for (int guard = 0; guard < 16; guard++)
            {
                List<MonoBehaviour> pending = Behaviours(null).FindAll(b => !b._started);
                if (pending.Count == 0)
                    return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (mb._started || !mb.isActiveAndEnabled)
                        continue;
                    mb._started = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void CallAll(string message)
        {
            RunStarts();
            foreach (MonoBehaviour mb in Behaviours(message))
                if (mb._started && mb.isActiveAndEnabled)
                    Send(mb, message);
        }

        internal static void Frame(float realDelta)
        {
            if (HasQuit)
                return;
            InFrame = true;
            try
            {
                Time.Advance(realDelta);
                float frameDelta = Time.deltaTime;
                _fixedAccumulator += frameDelta;
                for (int steps = 0; _fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f; steps++)
                {
                    _fixedAccumulator -= Time.fixedDeltaTime;
                    if (steps >= 16)
                        continue;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    CallAll("FixedUpdate");
                    ResumeCoroutines(Phase.Fixed);
                    Time.deltaTime = frameDelta;
                }
                CallAll("Update");
                ProcessInvokes();
                ResumeCoroutines(Phase.Update);
                CallAll("LateUpdate");
                ResumeCoroutines(Phase.EndOfFrame);
                ProcessDestroys();
                ProcessLoads();
            }
            finally
            {
                InFrame = false;
            }
            if (QuitRequested)
                Quit();
        }

        // --- scenes ---

        internal static void LoadScene(string name)
        {
            foreach (GameObject go in LiveObjects())
                if (!go._destroyed && go.transform._parent == null && !go._keepOnLoad)
                    DestroyNow(go);
            _destroys.RemoveAll(d => d.Target._destroyed);
            int index = SceneOrder.IndexOf(name);
            Application.SetLoadedLevel(name, index);
            Time.timeSinceLevelLoad = 0f;
            Action build;
            if (name != null && Scenes.TryGetValue(name, out build) && build != null)
            {
                try
                {
                    build();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            SendToAll("OnLevelWasLoaded", index, true);
        }

        internal static void RequestLoad(string name, AsyncOperation operation)
        {
            if (!Deferring && operation == null)
            {
                LoadScene(name);
                return;
            }
            _loads.Add(new PendingLoad { Scene = name, Operation = operation, Frame = Time.frameCount });
        }

        private static void ProcessLoads()
        {
            foreach (PendingLoad load in _loads.ToArray())
            {
                if (load.Operation != null && load.Frame >= Time.frameCount)
                {
                    load.Operation.progress = 0.9f;
                    continue;
                }
                _loads.Remove(load);
                LoadScene(load.Scene);
                if (load.Operation != null)
                    load.Operation.Complete();
            }
        }

        // --- quit and reset ---

        internal static void Quit()
        {
            if (HasQuit)
                return;
            QuitRequested = false;
            SendToAll("OnApplicationQuit", null, false);
            HasQuit = true;
            try
            {
                PlayerPrefs.Save();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            foreach (GameObject go in LiveObjects())
                if (go.transform._parent == null)
                    DestroyNow(go);
        }

        internal static void Reset()
        {
            bool wasQuit = HasQuit;
            HasQuit = true;
            foreach (GameObject go in LiveObjects())
                if (go.transform._parent == null)
                    DestroyNow(go);
            _objects.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _loads.Clear();
            Scenes.Clear();
            SceneOrder.Clear();
            _fixedAccumulator = 0f;
            QuitRequested = false;
            HasQuit = false;
            InFrame = false;
            _callDepth = 0;
            Time.Reset();
            Application.SetLoadedLevel(string.Empty, -1);
        }
    }
}
