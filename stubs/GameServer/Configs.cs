/*
 * Loads each named config collection once from a zip bundle under the app directory, merging every
 * entry whose name starts with that name, and caches it under a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>The game's own config collections, read from the same configs bundle the client ships.</summary>
    public static class Configs
    {
        static readonly Dictionary<string, object> _collections = new Dictionary<string, object>();

        static string Bundle { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "Data", "Android", "configs.unity3d"); } }

        /// <summary>A collection (its "name" and "name.*" parts merged), as the client's MyConfigManager reads it.</summary>
        public static T Get<T>(string name) where T : class, new()
        {
            lock (_collections)
            {
                object cached;
                if (_collections.TryGetValue(name, out cached))
                    return (T)cached;
                T result = new T();
                using (ZipArchive zip = ZipFile.OpenRead(Bundle))
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (Path.GetFileNameWithoutExtension(entry.Name).Split('.')[0] != name)
                            continue;
                        using (StreamReader reader = new StreamReader(entry.Open()))
                        {
                            T part = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
                                if (field.GetValue(part) != null && !field.FieldType.IsValueType)
                                    field.SetValue(result, field.GetValue(part));
                        }
                    }
                _collections[name] = result;
                return result;
            }
        }
    }
}
