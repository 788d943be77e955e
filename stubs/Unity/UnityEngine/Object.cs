// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform. Plain: it lets the game's code run in the frame loop of Player.cs, no more.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        /// <summary>
        /// Uses the short type name, so a GameObject named Cube prints as "Cube (GameObject)".
        /// Unity prints the full type name with its namespace, "Cube (UnityEngine.GameObject)". The
        /// two match only for types declared outside any namespace.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static void Destroy(Object obj) { Player.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Player.Destroy(obj, t); }
        public static void DestroyObject(Object obj) { Player.Destroy(obj, 0f); }
        public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target) { Player.Keep(target); }

        public static Object Instantiate(Object original) { return Prefabs.Clone(original); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Prefabs.Clone(original);
            Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject root in Player.Roots())
                foreach (Component c in root.GetComponentsInChildren(type, false))
                    return c;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _live;
        [NonSerialized] internal bool _kept;
        readonly Transform _transform;
        /// <summary>
        /// A plain field that takes any string. In Unity, tag is a property whose setter throws
        /// when given a tag that is not defined in the project's tag list. This stub accepts an
        /// unknown tag without complaint.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components)
                AddComponent(t);
        }
        internal GameObject(string name, bool live)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (live)
            {
                _live = true;
                Player.AddRoot(this);
            }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return _live && _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            Player.ActivationChanged(this, was);
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            if (_live && c is Behaviour)
                Player.Register((Behaviour)c);
            c.OnAttached();
            if (activeInHierarchy && c is Behaviour)
                Player.Wake((Behaviour)c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponentInternal(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed)
                    return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in _components)
                if (c is T && !c._destroyed)
                    list.Add((T)(object)c);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return _transform.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return _transform.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _transform.GetComponentsInChildren<T>(includeInactive); }
        internal List<Component> GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, includeInactive, list);
            return list;
        }
        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed)
                    list.Add(c);
            foreach (Transform child in _transform._children.ToArray())
                child._gameObject.Collect(type, includeInactive, list);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
                return;
            bool received = false;
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour && !c._destroyed)
                    received |= Messages.Send(c, methodName, value);
            if (!received)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>"/a/b" finds a root path; "a/b" or a plain name finds any active object with that path.</summary>
        public static GameObject Find(string name)
        {
            if (name.StartsWith("/"))
                return Player.FindPath(name.Substring(1));
            foreach (GameObject root in Player.Roots())
            {
                GameObject found = FindBelow(root, name);
                if (found != null)
                    return found;
            }
            return null;
        }
        static GameObject FindBelow(GameObject go, string name)
        {
            if (!go.activeInHierarchy)
                return null;
            if (go.name == name)
                return go;
            if (name.Contains("/"))
            {
                Transform t = go.transform.Find(name);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            foreach (Transform child in go.transform._children.ToArray())
            {
                GameObject found = FindBelow(child._gameObject, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool _awakened;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject.transform; } }
        public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>()
        {
            List<Component> list = _gameObject.GetComponentsInChildren(typeof(T), false);
            return list.Count > 0 ? (T)(object)list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return _gameObject.GetComponentsInChildren(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray();
        }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }

        /// <summary>Called once when the component is added, before any message (RequireComponent-like set-up).</summary>
        internal virtual void OnAttached() { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool _enabledCalled;
        [NonSerialized] internal bool _started;
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                Player.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Player.StartCoroutine(this, routine); }
        public void StopCoroutine(Coroutine routine) { Player.StopCoroutines(this, routine); }
        public void StopAllCoroutines() { Player.StopCoroutines(this, null); }
        public void Invoke(string methodName, float time) { Player.Invoke(this, methodName, time); }
        public void CancelInvoke() { Player.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Player.CancelInvoke(this, methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return _parent; }
            set { Player.Reparent(this, value); }
        }
        public void SetParent(Transform p) { parent = p; }

        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }
        public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t._children)
                    if (child.name == part) { next = child; break; }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (_parent == null ? p : _parent.InverseTransformPoint(p)) - localPosition;
            v = Quaternion.Inverse(localRotation) * v;
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = _parent == null ? Vector3.one : _parent.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRotation = localRotation * Quaternion.Euler(new Vector3(xAngle, yAngle, zAngle));
        }

        /// <summary>The path of names from the root, as the start prints and taps it.</summary>
        internal string Path { get { return _parent == null ? name : _parent.Path + "/" + name; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
