// Stand-in for the Unity player's frame loop: object life cycle (Awake, OnEnable, Start, Update, FixedUpdate,
// LateUpdate, OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded), coroutines, Invoke, deferred Destroy and scenes by id.
// Plain: the start (play/) or a test drives it with Frame/Frames/Wait.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a simulated game loop one fixed frame at a time. Frame advances the Time values and
    /// calls Start on behaviours that are running but not yet started. It then broadcasts the frame
    /// messages, runs due Invokes, coroutines and the tween tick, carries out due destroys and any
    /// requested level load, and drops destroyed behaviours. MakeLive, Activate, Deactivate,
    /// EnabledChanged and DestroyNow send Awake, OnEnable, OnDisable and OnDestroy as objects
    /// change, using flags on each behaviour so that Awake and OnEnable are not sent twice in a
    /// row.
    /// </summary>
    public static class Player
    {
        /// <summary>The fixed step of one frame, in seconds.</summary>
        public const float FrameTime = 1f / 60f;
        /// <summary>Pace frames at wall-clock speed (the start does; tests run as fast as they can).</summary>
        public static bool Realtime;
        /// <summary>Every error and exception the game logged, in order.</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static Action TweenTick;

        static readonly List<GameObject> _roots = new List<GameObject>();
        static readonly List<Behaviour> _behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly Dictionary<int, string[]> _scenes = new Dictionary<int, string[]>();
        static readonly Stopwatch _clock = new Stopwatch();
        static int _pendingLevel = -1;
        static AsyncOperation _pendingOperation;

        class Invocation { public MonoBehaviour Owner; public string Method; public float At; }

        /// <summary>The scene with this build id: the prefab files (under Resources) of its root objects, in order.</summary>
        public static void RegisterScene(int id, params string[] rootPrefabs) { _scenes[id] = rootPrefabs; }

        public static IEnumerable<GameObject> Roots() { return _roots.ToArray(); }

        public static GameObject FindPath(string path)
        {
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in _roots)
            {
                if (root.name != rootName)
                    continue;
                if (slash < 0)
                    return root;
                Transform t = root.transform.Find(path.Substring(slash + 1));
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        public static void Wait(float seconds) { Frames(Math.Max(1, (int)Math.Round(seconds / FrameTime))); }

        public static void Frame()
        {
            if (!_clock.IsRunning)
                _clock.Start();
            Time.frameCount++;
            // Every frame lasts exactly FrameTime here, whatever the wall clock did, unlike Unity,
            // where deltaTime measures the real length of the last frame.
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // realtimeSinceStartup also moves on by the fixed step instead of reading a real clock
            // as Unity's does; the Realtime pacing at the end of Frame compares it with the
            // stopwatch.
            Time.realtimeSinceStartup += FrameTime;

            foreach (Behaviour b in _behaviours.ToArray())
                if (Running(b) && !b._started)
                {
                    b._started = true;
                    Messages.Call(b, "Start");
                }
            // FixedUpdate runs exactly once per frame in this stub, unlike Unity, which runs it
            // zero or more times per frame to keep to its own fixed timestep.
            Broadcast("FixedUpdate");
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            if (TweenTick != null)
                TweenTick();
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame here, whereas Unity calls it once for each GUI event,
            // so usually several times a frame.
            Broadcast("OnGUI");

            foreach (KeyValuePair<Object, float> entry in _destroyQueue.ToArray())
                if (entry.Value <= Time.time)
                {
                    _destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            if (_pendingLevel >= 0)
            {
                int level = _pendingLevel;
                _pendingLevel = -1;
                LoadLevel(level);
            }
            else if (_pendingOperation != null)
            {
                AsyncOperation operation = _pendingOperation;
                _pendingOperation = null;
                LoadLevel(operation.level);
                operation.progress = 1f;
                operation.isDone = true;
            }
            _behaviours.RemoveAll(b => b._destroyed);

            if (Realtime)
            {
                double ahead = Time.realtimeSinceStartup - _clock.Elapsed.TotalSeconds;
                if (ahead > 0)
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
        }

        static bool Running(Behaviour b) { return !b._destroyed && b._enabledCalled; }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in _behaviours.ToArray())
                if (Running(b) && b._started)
                    Messages.Call(b, message);
        }

        /// <summary>Loads the scene now: destroys the roots not kept, creates the scene's roots, sends OnLevelWasLoaded.</summary>
        public static void LoadLevel(int id)
        {
            foreach (GameObject root in _roots.ToArray())
                if (!root._kept)
                    DestroyNow(root);
            Application.loadedLevel = id;
            string[] prefabs;
            if (!_scenes.TryGetValue(id, out prefabs))
            {
                Debug.LogError("Scene " + id + " is not registered");
                return;
            }
            foreach (string path in prefabs)
            {
                GameObject asset = Resources.Load(path) as GameObject;
                if (asset == null)
                    Debug.LogError("Scene " + id + ": no prefab file " + path);
                else
                    Prefabs.Clone(asset, asset.name);
            }
            foreach (Behaviour b in _behaviours.ToArray())
                if (!b._destroyed && b._awakened)
                    Messages.Send(b, "OnLevelWasLoaded", id);
        }

        internal static void RequestLevel(int id) { _pendingLevel = id; }

        internal static AsyncOperation RequestLevelAsync(int id)
        {
            _pendingOperation = new AsyncOperation { level = id };
            return _pendingOperation;
        }

        // ---- life cycle ----

        internal static void AddRoot(GameObject go)
        {
            if (!_roots.Contains(go))
                _roots.Add(go);
        }

        internal static void Register(Behaviour b) { _behaviours.Add(b); }

        /// <summary>Makes a built tree live (a root of the scene) and wakes it if it is active.</summary>
        internal static void MakeLive(GameObject root)
        {
            MarkLive(root);
            AddRoot(root);
            if (root.activeInHierarchy)
                Activate(root);
        }
        static void MarkLive(GameObject go)
        {
            go._live = true;
            foreach (Component c in go._components)
                if (c is Behaviour)
                    Register((Behaviour)c);
            foreach (Transform child in go.transform._children)
                MarkLive(child._gameObject);
        }

        internal static void Wake(Behaviour b)
        {
            if (!b._awakened)
            {
                b._awakened = true;
                Messages.Call(b, "Awake");
            }
            if (b.enabled && !b._enabledCalled && !b._destroyed && b._gameObject.activeInHierarchy)
            {
                b._enabledCalled = true;
                Messages.Call(b, "OnEnable");
            }
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                if (c is Behaviour && !c._destroyed)
                    Wake((Behaviour)c);
            }
            foreach (Transform child in go.transform._children.ToArray())
                if (child._gameObject.activeInHierarchy)
                    Activate(child._gameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b._enabledCalled)
                {
                    b._enabledCalled = false;
                    Messages.Call(b, "OnDisable");
                }
                if (c is MonoBehaviour)
                    StopCoroutines((MonoBehaviour)c, null);
            }
            foreach (Transform child in go.transform._children.ToArray())
                if (child._gameObject._activeSelf)
                    Deactivate(child._gameObject);
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (!was && now)
                Activate(go);
            else if (was && !now)
                Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b._destroyed || b._gameObject == null || !b._gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Wake(b);
            else if (b._enabledCalled)
            {
                b._enabledCalled = false;
                Messages.Call(b, "OnDisable");
            }
        }

        /// <summary>Sets a parent keeping the world position, rotation and scale, as Unity's Transform.parent does.</summary>
        internal static void Reparent(Transform t, Transform parent)
        {
            if (t._parent == parent)
                return;
            Vector3 position = t.position;
            Quaternion rotation = t.rotation;
            Vector3 scale = t.lossyScale;
            GameObject go = t._gameObject;
            bool was = go.activeInHierarchy;
            if (t._parent != null)
                t._parent._children.Remove(t);
            else
                _roots.Remove(go);
            t._parent = parent;
            if (parent != null)
                parent._children.Add(t);
            else if (go._live)
                _roots.Add(go);
            t.position = position;
            t.rotation = rotation;
            Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
            t.localScale = new Vector3(ps.x == 0 ? scale.x : scale.x / ps.x, ps.y == 0 ? scale.y : scale.y / ps.y, ps.z == 0 ? scale.z : scale.z / ps.z);
            if (go._live)
                ActivationChanged(go, was);
        }

        internal static void Keep(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go == null)
                return;
            while (go.transform._parent != null)
                go = go.transform._parent._gameObject;
            go._kept = true;
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj != null)
                _destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed)
                return;
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            // Destroying a Transform destroys its whole GameObject in this stub; Unity refuses to
            // destroy a Transform component and logs an error instead.
            if (component is Transform)
                go = component.gameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                    Deactivate(go);
                if (go.transform._parent != null)
                    go.transform._parent._children.Remove(go.transform);
                else
                    _roots.Remove(go);
                Dispose(go);
            }
            else if (component != null)
            {
                Behaviour b = component as Behaviour;
                if (b != null && b._enabledCalled)
                {
                    b._enabledCalled = false;
                    Messages.Call(b, "OnDisable");
                }
                if (b != null && b._awakened)
                    Messages.Call(b, "OnDestroy");
                component._destroyed = true;
                component._gameObject._components.Remove(component);
            }
            else
                obj._destroyed = true;
        }

        static void Dispose(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
                if (c is Behaviour && c._awakened && !c._destroyed)
                    Messages.Call(c, "OnDestroy");
            foreach (Transform child in go.transform._children.ToArray())
                Dispose(child._gameObject);
            go._destroyed = true;
            foreach (Component c in go._components)
                c._destroyed = true;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine only)
        {
            foreach (Coroutine co in _coroutines)
                if (co.owner == owner && (only == null || co == only))
                    co.done = true;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                return;
            }
            object yielded = co.routine.Current;
            co.wait = null;
            co.until = 0;
            co.frame = Time.frameCount + 1;
            if (yielded is WaitForSeconds)
                co.until = Time.time + ((WaitForSeconds)yielded).seconds;
            else if (yielded is IEnumerator)
                co.wait = StartCoroutine(co.owner, (IEnumerator)yielded);
            else
                co.wait = yielded;
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.frame || Time.time < co.until)
                return false;
            if (co.wait is Coroutine)
                return ((Coroutine)co.wait).done;
            if (co.wait is AsyncOperation)
                return ((AsyncOperation)co.wait).isDone;
            if (co.wait is WWW)
                return ((WWW)co.wait).isDone;
            return true;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                else if (Ready(co))
                    Step(co);
            }
            _coroutines.RemoveAll(co => co.done);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay)
        {
            _invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.time + delay });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            _invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (Invocation i in _invokes.ToArray())
                if (i.At <= Time.time)
                {
                    _invokes.Remove(i);
                    // A method name the owner lacks is skipped silently, since Send just returns
                    // false, while Unity logs an error when Invoke cannot find the method.
                    if (i.Owner != null)
                        Messages.Call(i.Owner, i.Method);
                }
        }
    }

    /// <summary>Calls the game's message methods by name, as Unity does: any visibility, the most derived one.</summary>
    static class Messages
    {
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo found;
            if (_cache.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0)
                            break;
                    }
            _cache[key] = found;
            return found;
        }

        internal static void Call(Component c, string name) { Send(c, name, null); }

        /// <summary>Calls the method if the component has it; false if it has none.</summary>
        internal static bool Send(Component c, string name, object arg)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null)
                return false;
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }
    }
}
