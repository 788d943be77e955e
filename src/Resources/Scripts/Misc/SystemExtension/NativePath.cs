/*
 * Builds the resource path strings the loader tasks use. Package paths are prefixed with the
 * language folder, so with Language "cn" Pkg_UIPath is "cn/ui/". Streamed paths point into an
 * Android folder under Unity's streaming assets. Persistent paths point into a res folder under
 * persistent data, one as a file URL for loading and one as a plain path for file IO.
 */
using UnityEngine;

public class NativePath
{
    #region  MyRegion
    /// <summary>
    /// 本地化文件
    /// </summary>
    public static string Language = "cn";

    /// <summary>
    /// 获取pkg配置路径
    /// </summary>
    public static string Pkg_ConfigPath
    {
        get
        {
            return NativePath.Language + "/config/";
        }
    }

    /// <summary>
    /// 获取UI路径
    /// </summary>
    public static string Pkg_UIPath
    {
        get
        {
            return NativePath.Language + "/ui/";
        }
    }
    /// <summary>
    /// 获取UIeffect路径
    /// </summary>
    public static string Pkg_UIEffectPath
    {
        get
        {
            return NativePath.Language + "/ui_effect/";
        }
    }

    /// <summary>
    /// 远征路径
    /// </summary>
    public static string Pkg_DungeonChapterPath
    {
        get
        {
            return NativePath.Language + "/ui/chapters/";
        }
    }

    /// <summary>
    /// 教程路径
    /// </summary>
    public static string Pkg_TutorialPath
    {
        get
        {
            return NativePath.Language + "/tutorial/";
        }
    }
    #endregion

    private static string _BasePath = string.Empty;

    public static string BasePath
    {
        get
        {
            // Recomputed on every read; the cached field is overwritten each time, and the
            // platform folder is the literal Android.
            _BasePath = string.Format("{0}/Data/{1}/", Application.streamingAssetsPath, "Android");
            return _BasePath;
        }
    }
    public static string GetRealResPath(string key)
    {
        // Keys the resource manager reports as persistent resolve to the file URL form of the
        // persistent folder; all others resolve to the streaming-assets base.
        if (mySingleton<MyResourceManager>.Instance.IsPersistentPath(key))
        {
            return NativePath.PersistentPath;
        }
        
        return NativePath.BasePath;
    }

    public static string PersistentPath
    {
        get
        {
            return "file:///" + Application.persistentDataPath + "/res/";
        }
    }

    private static string _BaseResPath = string.Empty;

    public static string BaseResPath
    {
        get
        {
            _BaseResPath = string.Format("{0}/Data/{1}/", Application.streamingAssetsPath, "Android");
            return _BaseResPath;
        }
    }

    public static string PersistentResPath
    {
        get
        {
            return Application.persistentDataPath + "/res/";
        }
    }

}
