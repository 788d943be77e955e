/*
 * Static helpers shared across the game. They convert server seconds to local time, build
 * per-account save keys, pick random loading texts, format countdowns, choose a facing direction
 * and deep-copy protocol objects. GameUtil also restores the saved resource version through
 * SaveConfig and mirrors the bundled resource folders under the persistent path through
 * NativePath. SaveConfig puts config_ in front of every key it stores in PlayerPrefs, which keeps
 * these settings apart from keys stored without that prefix.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// 游戏工具：时间、玩家存档键、加载描述、资源类型
/// </summary>
public static partial class GameUtility
{
    public const int MAX_ROLE_LEVEL = 100;

    /// <summary>
    /// 界面设计分辨率
    /// </summary>
    public static readonly Vector2 DesignResolution = new Vector2(960, 640);

    public enum AssetBundleType
    {
        Unit,
        Effect,
        Stage,
        Update,
    }

    public enum DamageType
    {
        Damage,
        Heal,
        Dodge,
        SubMp,
    }

    public enum BattleItem
    {
        HpBar,
        Boss,
        SkillRelease,
        BigRelease,
        HitItem,
        Baodian1,
        ChenMo,
        Yun,
        Meihuo,
        Arrow,
        DropItem,
    }

    /// <summary>
    /// 服务器时间（秒）转为本地时间
    /// </summary>
    public static DateTime GetDateTime(int seconds)
    {
        // Counts the seconds from the Unix epoch in UTC, then converts the result to the device's
        // time zone. For example, 3600 gives one hour past the epoch in UTC, expressed as local
        // time.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
    }

    /// <summary>
    /// 按服务器和账号区分的本地存档键
    /// </summary>
    public static string GetPlayerIdentifier(string key)
    {
        // For example, key "music" with server 3 and account abc gives "music_3_abc". Each account
        // on each server therefore keeps its own values.
        return key + "_" + mySingleton<UserInfo>.Instance.server_id + "_" + mySingleton<UserInfo>.Instance.accid;
    }

    public static string GetNormalLoadingDesc()
    {
        return mySingleton<MyLanguageManager>.Instance.GetRandomText("loaddesc_normal");
    }

    public static string GetBattleLoadingDesc()
    {
        return mySingleton<MyLanguageManager>.Instance.GetRandomText("loaddesc_battle");
    }

    public static Vector2 GetUIAdaptResolution(GameObject go)
    {
        // The go argument is not used, so every object gets the design resolution.
        return DesignResolution;
    }

    /// <summary>
    /// 配置里以字符串保存的JSON数组去掉引号
    /// </summary>
    public static string ReplaceJSONArray(string json)
    {
        // Removes every double quote anywhere in the string. For example, ["a","b"] becomes [a,b].
        return json.Replace("\"", string.Empty);
    }
}

public static partial class GameUtil
{
    /// <summary>
    /// 读取上次更新到的资源版本
    /// </summary>
    public static void LastVersion()
    {
        // PlayerPrefs gives an empty string for a key that was never set. In that case the
        // built-in GameInfo.Version stays in place.
        string version = SaveConfig.Get("Version");
        if (!string.IsNullOrEmpty(version))
        {
            GameInfo.Version = version;
        }
    }

    /// <summary>
    /// 创建下载资源的本地目录（与随包资源相同的子目录，补丁按路径存放）
    /// </summary>
    public static void InitPersistentFolder()
    {
        Directory.CreateDirectory(NativePath.PersistentResPath);
        if (Directory.Exists(NativePath.BasePath))
        {
            foreach (string folder in Directory.GetDirectories(NativePath.BasePath, "*", SearchOption.AllDirectories))
            {
                // Keeps the part of each path after BasePath and appends it to PersistentResPath,
                // so BasePath/ui/icons becomes PersistentResPath/ui/icons. CreateDirectory leaves
                // existing folders alone, so this can run on every start.
                Directory.CreateDirectory(NativePath.PersistentResPath + folder.Substring(NativePath.BasePath.Length));
            }
        }
    }

    /// <summary>
    /// 时:分:秒
    /// </summary>
    public static string GetTimerFormat(int seconds)
    {
        if (seconds < 0)
            seconds = 0;
        // 3725 seconds gives 01:02:05. Hours do not wrap, so 90000 gives 25:00:00, and negative
        // input shows 00:00:00.
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// 从from到to的朝向：1向右，-1向左；重合时按阵营（左边的朝右）
    /// </summary>
    public static int GetDir(Vector3 from, Vector3 to, int group)
    {
        if (to.x > from.x)
            return 1;
        if (to.x < from.x)
            return -1;
        // When both points share the same x, group 1 faces right and every other group faces left.
        return group == 1 ? 1 : -1;
    }

    /// <summary>
    /// 协议数据的深拷贝
    /// </summary>
    public static T CloneOf<T>(T data) where T : class
    {
        // Round-trips the object through protobuf-net, so only members marked for serialization
        // are copied. All other members come back with their default values.
        return ProtoBuf.Serializer.DeepClone(data);
    }
}

/// <summary>
/// 本地保存的客户端设置（如资源版本）
/// </summary>
public static class SaveConfig
{
    private const string Prefix = "config_";

    public static string Get(string key)
    {
        // Returns an empty string for a missing key.
        return PlayerPrefs.GetString(Prefix + key);
    }

    public static void Set(string key, string value)
    {
        // Changes the value in memory only. Save writes the stored values to storage.
        PlayerPrefs.SetString(Prefix + key, value);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
