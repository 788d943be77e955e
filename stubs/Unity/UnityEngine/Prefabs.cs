// Stand-in for Unity's prefab assets and Instantiate. A prefab file is plain JSON:
//   { "name": "UILogin", "active": true, "position": [0,0,-5], "scale": [1,1,1], "rotation": [0,0,90],
//     "components": { "UILogin": { "IsStatic": true, "Gateway": "Panel/Gateway" }, "BoxCollider": {} },
//     "children": [ { "name": "Panel", ... } ] }
// A member's value is a number, string, enum name, [x,y(,z(,w))] for vectors and colours, or a list. For a
// GameObject or Component member a string is the path of an object of the same file ("" is the root), and an
// object is a new child (named after the member unless it names itself) holding that component or a subclass.
// Fields of the game's components that the file leaves unset are wired as the editor would have: a serialized
// GameObject or Component field gets a new child named after the field holding that type (recursively; a type
// already on the path from the root stays unset; arrays and lists get only what the file lists).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Builds prefab assets from JSON files and copies object trees for Instantiate. Load builds
    /// the tree with Build, runs the deferred path references once the whole tree exists, then Wire
    /// fills the serialized object fields that the file left unset with new child objects. Clone
    /// copies the tree with CopyTree, recording each source object and component against its copy.
    /// CopyFields then copies the serialized fields, redirecting references into the source tree to
    /// their copies, before MakeLive wakes the result.
    /// </summary>
    static class Prefabs
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static readonly Assembly _engine = typeof(Object).Assembly;

        class BuildState
        {
            public GameObject Root;
            public readonly List<Action> Deferred = new List<Action>();
            public readonly HashSet<KeyValuePair<Component, string>> Set = new HashSet<KeyValuePair<Component, string>>();
        }

        // ---- building a prefab asset from its file ----

        internal static GameObject Load(string file, string name)
        {
            BuildState state = new BuildState();
            GameObject root = Build(JObject.Parse(File.ReadAllText(file)), name, null, state);
            foreach (Action resolve in state.Deferred)
                resolve();
            Wire(root, new List<Type>(), state);
            return root;
        }

        static GameObject Build(JObject node, string defaultName, Transform parent, BuildState state)
        {
            GameObject go = new GameObject((string)node["name"] ?? defaultName, false);
            if (state.Root == null)
                state.Root = go;
            if (parent != null)
            {
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            go._activeSelf = (bool?)node["active"] ?? true;
            if (node["tag"] != null)
                go.tag = (string)node["tag"];
            if (node["position"] != null)
                go.transform.localPosition = (Vector3)Convert(node["position"], typeof(Vector3));
            if (node["scale"] != null)
                go.transform.localScale = (Vector3)Convert(node["scale"], typeof(Vector3));
            if (node["rotation"] != null)
                go.transform.localRotation = Quaternion.Euler((Vector3)Convert(node["rotation"], typeof(Vector3)));
            JObject components = node["components"] as JObject;
            if (components != null)
                foreach (JProperty p in components.Properties())
                {
                    Type type = FindType(p.Name);
                    Component c = type == typeof(Transform) ? go.transform : go.AddComponentInternal(type);
                    c.OnAttached();
                    foreach (JProperty member in ((JObject)p.Value).Properties())
                        SetMember(c, member.Name, member.Value, state);
                }
            JArray children = node["children"] as JArray;
            if (children != null)
                foreach (JToken child in children)
                    Build((JObject)child, "GameObject", go.transform, state);
            return go;
        }

        internal static Type FindType(string name)
        {
            Type type;
            if (_types.Count == 0 || !_types.TryGetValue(name, out type))
            {
                List<Assembly> assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                foreach (Assembly a in assemblies.ToArray())
                    foreach (AssemblyName reference in a.GetReferencedAssemblies())
                        try { assemblies.Add(Assembly.Load(reference)); } catch (IOException) { }
                foreach (Assembly a in assemblies)
                    foreach (Type t in a.GetTypes())
                        if (typeof(Component).IsAssignableFrom(t))
                        {
                            _types[t.Name] = t;
                            _types[t.FullName] = t;
                        }
                if (!_types.TryGetValue(name, out type))
                    throw new ArgumentException("No component class named " + name);
            }
            return type;
        }

        static void SetMember(Component c, string name, JToken value, BuildState state)
        {
            Type type;
            Action<object> set = Setter(c, name, out type);
            state.Set.Add(new KeyValuePair<Component, string>(c, name));
            if (value.Type == JTokenType.Null)
                set(null);
            else if (IsObjectType(type))
                SetReference(c.gameObject, name, type, value, set, state);
            else if (ElementType(type) != null && IsObjectType(ElementType(type)))
            {
                Type element = ElementType(type);
                JArray items = (JArray)value;
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    if (!type.IsArray)
                        list.Add(null);
                    if (items[i].Type != JTokenType.Null)
                        SetReference(c.gameObject, name + i, element, items[i], v => list[index] = v, state);
                }
                set(list);
            }
            else
                set(Convert(value, type));
        }

        static Action<object> Setter(object target, string name, out Type type)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceFields);
                if (f != null)
                {
                    type = f.FieldType;
                    return v => f.SetValue(target, v);
                }
                PropertyInfo p = t.GetProperty(name, InstanceFields);
                if (p != null && p.CanWrite)
                {
                    type = p.PropertyType;
                    return v => p.SetValue(target, v);
                }
            }
            throw new ArgumentException(target.GetType().Name + " has no member " + name);
        }

        static void SetReference(GameObject holder, string name, Type type, JToken value, Action<object> set, BuildState state)
        {
            if (value.Type == JTokenType.String)
            {
                string path = (string)value;
                state.Deferred.Add(() =>
                {
                    Transform t = path == "" ? state.Root.transform : state.Root.transform.Find(path);
                    if (t == null)
                        throw new ArgumentException("No object " + path + " in prefab " + state.Root.name);
                    set(Pick(t.gameObject, type));
                });
            }
            else
            {
                GameObject child = Build((JObject)value, name, holder.transform, state);
                if (type != typeof(GameObject) && child.GetComponent(type) == null)
                    child.AddComponentInternal(type).OnAttached();
                set(Pick(child, type));
            }
        }

        static object Pick(GameObject go, Type type) { return type == typeof(GameObject) ? (object)go : go.GetComponent(type); }

        static bool IsObjectType(Type type) { return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type); }

        static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        static object Convert(JToken value, Type type)
        {
            if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color))
            {
                float[] v = value.ToObject<float[]>();
                float At(int i, float d) { return i < v.Length ? v[i] : d; }
                if (type == typeof(Vector2))
                    return new Vector2(At(0, 0), At(1, 0));
                if (type == typeof(Vector3))
                    return new Vector3(At(0, 0), At(1, 0), At(2, 0));
                return new Color(At(0, 0), At(1, 0), At(2, 0), At(3, 1));
            }
            Type element = ElementType(type);
            if (element != null && value is JArray)
            {
                JArray items = (JArray)value;
                IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < items.Count; i++)
                    if (type.IsArray)
                        list[i] = Convert(items[i], element);
                    else
                        list.Add(Convert(items[i], element));
                return list;
            }
            return value.ToObject(type);
        }

        // ---- wiring the fields that the file leaves unset ----

        static void Wire(GameObject go, List<Type> path, BuildState state)
        {
            List<Type> here = new List<Type>(path);
            foreach (Component c in go._components)
                here.Add(c.GetType());
            Transform[] children = go.transform._children.ToArray();
            foreach (Component c in go._components.ToArray())
                WireComponent(c, here, state);
            foreach (Transform child in children)
                Wire(child._gameObject, here, state);
        }

        static void WireComponent(Component c, List<Type> path, BuildState state)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != _engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    Type type = f.FieldType;
                    if (!Serialized(f) || f.IsDefined(typeof(HideInInspector), false) || !IsObjectType(type) || type.IsAbstract
                        || state.Set.Contains(new KeyValuePair<Component, string>(c, f.Name)) || !ReferenceEquals(f.GetValue(c), null)
                        || (type != typeof(GameObject) && type != typeof(Transform) && path.Exists(p => type.IsAssignableFrom(p))))
                        continue;
                    GameObject child = new GameObject(f.Name, false);
                    child.transform._parent = c.transform;
                    c.transform._children.Add(child.transform);
                    if (type == typeof(GameObject) || type == typeof(Transform))
                    {
                        f.SetValue(c, Pick(child, type));
                        continue;
                    }
                    Component added = child.AddComponentInternal(type);
                    added.OnAttached();
                    f.SetValue(c, added);
                    List<Type> deeper = new List<Type>(path);
                    deeper.Add(type);
                    WireComponent(added, deeper, state);
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, string name = null)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, null, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = name ?? source.name + "(Clone)";
            Player.MakeLive(copy);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name, false);
            go._activeSelf = source._activeSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            if (parent != null)
            {
                go.transform._parent = parent;
                parent._children.Add(go.transform);
            }
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source._components)
                if (!(c is Transform) && !c._destroyed)
                    map[c] = go.AddComponentInternal(c.GetType());
            foreach (Transform child in source.transform._children)
                CopyTree(child._gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                    if (Serialized(f) && Copyable(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static bool Copyable(Type type)
        {
            // Any value type counts as copyable here, whereas Unity's serializer copies only
            // built-in structs and those marked Serializable, so other struct fields keep their
            // default values on a Unity clone.
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.IsValueType || typeof(Object).IsAssignableFrom(type))
                return true;
            Type element = ElementType(type);
            if (element != null)
                return Copyable(element);
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            object mapped;
            if (value is Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            Type type = value.GetType();
            if (value is IList && ElementType(type) != null)
            {
                IList source = (IList)value;
                IList list = type.IsArray ? (IList)Array.CreateInstance(ElementType(type), source.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < source.Count; i++)
                    if (type.IsArray)
                        list[i] = CopyValue(source[i], map);
                    else
                        list.Add(CopyValue(source[i], map));
                return list;
            }
            object copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, map);
            return copy;
        }
    }
}
