/*
 * Loads every text asset in a config bundle and groups the raw JSON by the part of the asset name
 * before the first dot. A group is parsed into a collection class on the first GetCollection
 * request and cached by name. Each part is parsed on its own, and its non-null public
 * reference-type fields are copied onto one result object. Value-type fields are never copied, so
 * they keep the result's defaults. GetGameConfig and UnloadGameConfig read and remove string
 * constants in the "game" group.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// 配置管理器：配置包（configs.unity3d）里每个文本是一组配置的JSON，
/// 名为“组名”或“组名.部分名”的文本合成一组（例如 game 和 game.shop）。
/// </summary>
public class MyConfigManager : mySingleton<MyConfigManager>
{
    /// <summary>
    /// Group name mapped to the raw JSON of each part, in the order the bundle returned them.
    /// </summary>
    private readonly Dictionary<string, List<string>> _texts = new Dictionary<string, List<string>>();
    /// <summary>
    /// Parsed groups; the first call fixes the type cached for each name.
    /// </summary>
    private readonly Dictionary<string, object> _collections = new Dictionary<string, object>();
    private bool _baseConfigCompleted;

    public bool BaseConfigCompleted
    {
        get { return _baseConfigCompleted; }
    }

    public void LoadAllCollection(AssetBundle bundle)
    {
        // Both are cleared, so loading a new bundle makes every group be parsed again.
        _texts.Clear();
        _collections.Clear();
        foreach (Object asset in bundle.LoadAll(typeof(TextAsset)))
        {
            TextAsset text = asset as TextAsset;
            // "game.shop" and "game" both give "game".
            string name = text.name.Split('.')[0];
            List<string> parts;
            if (!_texts.TryGetValue(name, out parts))
            {
                parts = new List<string>();
                _texts[name] = parts;
            }
            parts.Add(text.text);
        }
        _baseConfigCompleted = true;
    }

    /// <summary>
    /// 取一组配置（第一次取时解析，各部分的字段合在一起）
    /// </summary>
    public T GetCollection<T>(string name) where T : class, new()
    {
        object collection;
        if (_collections.TryGetValue(name, out collection))
        {
            // If the group was first requested as a different type, the as cast returns null.
            return collection as T;
        }
        List<string> parts;
        if (!_texts.TryGetValue(name, out parts))
        {
            myDebug.LogError("MyConfigManager: no config collection " + name);
            return null;
        }
        T result = new T();
        foreach (string part in parts)
        {
            T one = LitJson.JsonMapper.ToObject<T>(part);
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                object value = field.GetValue(one);
                // Only non-null references are copied, so a part that lacks a field does not wipe
                // another part's value; when two parts set the same field, the later one wins.
                if (value != null && !field.FieldType.IsValueType)
                {
                    field.SetValue(result, value);
                }
            }
        }
        // Cached even when no part set any field.
        _collections[name] = result;
        return result;
    }

    /// <summary>
    /// game 配置里的常量（如名字库、体力规则）
    /// </summary>
    public string GetGameConfig(string key)
    {
        GameConfigCollection game = GetCollection<GameConfigCollection>("game");
        string value;
        if (game == null || game.GameConfigs == null || !game.GameConfigs.TryGetValue(key, out value))
        {
            // A missing group, dictionary or key gives an empty string, not null.
            return string.Empty;
        }
        return value;
    }

    /// <summary>
    /// 用过一次的大常量不再保留
    /// </summary>
    public void UnloadGameConfig(string key)
    {
        GameConfigCollection game = GetCollection<GameConfigCollection>("game");
        if (game != null && game.GameConfigs != null)
        {
            // Removed from the cached collection, so a later GetGameConfig for this key returns an
            // empty string.
            game.GameConfigs.Remove(key);
        }
    }
}

/// <summary>
/// system 配置组
/// </summary>
public partial class SystemConfigCollection
{
    public ServerErrorConfig[] SystemErrorList;
    public List<ResourceData> ResourceVersionList;
}

/// <summary>
/// game 配置组
/// </summary>
public partial class GameConfigCollection
{
    public Dictionary<string, string> GameConfigs;
}
