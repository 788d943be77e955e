// Stand-in for Unity's asset loading: Resources.Load reads the plain files under the Resources folder beside the
// build (prefab files, text), an AssetBundle is a zip archive of named assets, and WWW reads file:// and http://
// for real. Missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Load finds text by file name (any extension but .prefab) under Root, parses and caches
    /// .prefab files for GameObjects and components, and otherwise falls back to blank art. An
    /// AssetBundle keys its zip entries by file name without extension. WWW reads files at once and
    /// http(s) through one shared client, and isDone stores the download's outcome on the first
    /// check after it completes.
    /// </summary>
    public static class Resources
    {
        /// <summary>The Resources folder; settable.</summary>
        public static string Root = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string file = System.IO.Path.Combine(Root, path);
            string name = System.IO.Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                string dir = System.IO.Path.GetDirectoryName(file);
                if (!Directory.Exists(dir))
                    return null;
                foreach (string f in Directory.GetFiles(dir, name + ".*"))
                    if (System.IO.Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".prefab"))
                        return Assets.Text(name, File.ReadAllBytes(f));
                return null;
            }
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab;
                if (!_prefabs.TryGetValue(file, out prefab) && File.Exists(file + ".prefab"))
                    _prefabs[file] = prefab = Prefabs.Load(file + ".prefab", name);
                if (prefab != null)
                    return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type) as Object;
                if (type == typeof(Object) || type == typeof(GameObject))
                    return null;
            }
            // A missing sprite, texture or component still comes back as a blank named object,
            // unlike Unity, which returns null.
            return Assets.Placeholder(type, name);
        }

        /// <summary>
        /// Empty here; Unity frees the asset.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    static class Assets
    {
        internal static TextAsset Text(string name, byte[] bytes)
        {
            return new TextAsset { name = name, bytes = bytes, text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF') };
        }

        /// <summary>Blank art: a sprite, texture, atlas or clip with just a name.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject holder = new GameObject(name, false);
                Component c = holder.AddComponentInternal(type);
                c.OnAttached();
                return c;
            }
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    /// <summary>A zip archive of named assets; anything it lacks is blank art.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> _entries = new Dictionary<string, byte[]>();

        internal AssetBundle(string name, byte[] data)
        {
            this.name = name;
            mainAsset = new Object { name = name };
            if (data != null && data.Length > 3 && data[0] == 'P' && data[1] == 'K')
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                        using (MemoryStream ms = new MemoryStream())
                        {
                            entry.Open().CopyTo(ms);
                            _entries[System.IO.Path.GetFileNameWithoutExtension(entry.FullName)] = ms.ToArray();
                        }
        }

        public Object mainAsset { get; private set; }

        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type)
        {
            byte[] bytes;
            if (_entries.TryGetValue(name, out bytes) && (type == typeof(TextAsset) || type == typeof(Object)))
                return Assets.Text(name, bytes);
            if (type == typeof(TextAsset) || type == typeof(Object))
                return null;
            // Likewise, a non-text asset the bundle lacks is blank art, where Unity gives null.
            return Assets.Placeholder(type, name);
        }

        /// <summary>Every text asset of the bundle (the other types have no entries).</summary>
        public Object[] LoadAll(Type type)
        {
            List<Object> all = new List<Object>();
            if (type == typeof(TextAsset) || type == typeof(Object))
                foreach (KeyValuePair<string, byte[]> entry in _entries)
                    all.Add(Assets.Text(entry.Key, entry.Value));
            return all.ToArray();
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    /// <summary>Reads file:// at once and http:// in the background.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<byte[]> _download;
        byte[] _bytes;
        string _error;
        AssetBundle _bundle;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://") || url.StartsWith("https://"))
                _download = _http.GetByteArrayAsync(url);
            else
            {
                string path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
                if (File.Exists(path))
                    _bytes = File.ReadAllBytes(path);
                else
                    _error = "Couldn't open file " + path;
            }
        }

        public string url { get; private set; }

        public bool isDone
        {
            get
            {
                if (_download == null)
                    return true;
                if (!_download.IsCompleted)
                    return false;
                if (_bytes == null && _error == null)
                {
                    if (_download.IsCompletedSuccessfully)
                        _bytes = _download.Result;
                    else
                        _error = _download.Exception == null ? "cancelled" : _download.Exception.GetBaseException().Message;
                }
                return true;
            }
        }

        /// <summary>
        /// Only 0 or 1, unlike Unity's fraction downloaded.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? _error : null; } }
        public byte[] bytes { get { return isDone ? _bytes : null; } }
        public string text { get { return bytes == null ? null : Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }

        public AssetBundle assetBundle
        {
            get
            {
                if (_bundle == null && bytes != null)
                {
                    string file = url.Split('?')[0];
                    _bundle = new AssetBundle(System.IO.Path.GetFileNameWithoutExtension(file), bytes);
                }
                return _bundle;
            }
        }

        public void Dispose() { }
    }
}
