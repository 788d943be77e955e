/*
 * Keeps a path-to-version map from the system config's resource version list, along with the icon
 * and art-mini sprite atlases. The goods, hero head and skill getters all return the same icon
 * atlas. Each atlas stays null until its setter is called.
 */
using System.Collections.Generic;
using UnityEngine;


public class MyResourceManager : mySingleton<MyResourceManager>
{
    public void Initialize()
    {
        InitResConfig(mySingleton<MyConfigManager>.Instance.GetCollection<SystemConfigCollection>("system"));
    }
    public Dictionary<string, string> resDic = new Dictionary<string, string>();
    public void InitResConfig(SystemConfigCollection collection)
    {
        foreach (var item in collection.ResourceVersionList)
        {
            // A later entry with the same path overwrites an earlier one.
            resDic[item.path] = item.version;
        }
    }

    public bool IsPersistentPath(string key)
    {
        // A path counts as persistent when it appears in the version list, whatever its version.
        return resDic.ContainsKey(key);
    }

    /// <summary>
    /// 设置公共物品图集
    /// </summary>
    /// <param name="atlas">物品图集.</param>
    /// icons and skills, used for creating avatar base frame.
    tk2dSpriteCollectionData _atlas_icon;
    public void SetIconAtlas(tk2dSpriteCollectionData atlas)
    {
        _atlas_icon = atlas;
    }

    tk2dSpriteCollectionData _atlas_art_mini;
    public void SetArtMini (tk2dSpriteCollectionData atlas)
    {
        _atlas_art_mini = atlas;
    }

    public tk2dSpriteCollectionData GetGoodsAtlas()
    {
        return _atlas_icon;
    }

    public tk2dSpriteCollectionData GetHeroHeadAtlas()
    {
        return _atlas_icon;
    }

    public tk2dSpriteCollectionData GetArtMiniAtlas ()
    {
        return _atlas_art_mini;
    }

    public tk2dSpriteCollectionData GetSkillAtlas()
    {
        return _atlas_icon;
    }
}

public class ResourceList
{
    public List<ResourceData> rules;
}

[System.Serializable]
public class ResourceData
{
    public string path;
    public string version;
}
