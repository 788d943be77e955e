/*
 * Loads and destroys the dungeon prefabs: chapter maps and mini-star markers from
 * NativePath.Pkg_DungeonChapterPath, and sweep-result entries from NativePath.Pkg_UIPath. Each
 * prefab name is a fixed prefix with a type or id appended.
 */
using UnityEngine;

/// <summary>
/// 副本：章节地图（cn/ui/chapters/chapter_类型_章）、关卡小星星（cn/ui/chapters/ministars_种类）、
/// 扫荡结果的一项（cn/ui/dungeonfarm_item_种类，0为每次的掉落，1为额外掉落）
/// </summary>
public partial class UIFactory
{
    public const string DungeonMiniStarsPath = "ministars_";
    public const string DungeonFarmItemPath = "dungeonfarm_item_";

    public static string GetDungeonChapterName(DungeonChapter chapter)
    {
        // The chapter type is cast to int, so the name holds numbers only; for example, a type
        // whose value is 1 and ChapterID 3 give "chapter_1_3".
        return "chapter_" + (int)chapter.Type + "_" + chapter.ChapterID;
    }

    public GameObject CreateDungeonChapter(DungeonChapter chapter)
    {
        return Create(NativePath.Pkg_DungeonChapterPath + GetDungeonChapterName(chapter));
    }

    public void DestroyStageChapter(GameObject chapter)
    {
        if (chapter != null)
        {
            Object.Destroy(chapter);
        }
    }

    public UIDungenMiniStars CreateDungeonMiniStars(UIDungeonMiniStarType type)
    {
        // Unlike the chapter name, the type is appended without an int cast, so its string form
        // goes into the path.
        GameObject go = Create(NativePath.Pkg_DungeonChapterPath + DungeonMiniStarsPath + type);
        return go == null ? null : go.GetComponent<UIDungenMiniStars>();
    }

    public GameObject CreateDungeonFarmItem(int type)
    {
        // The number is appended as it is; for example, type 1 loads "dungeonfarm_item_1".
        return Create(NativePath.Pkg_UIPath + DungeonFarmItemPath + type);
    }

    public void DestroyDungeonFarmItem(GameObject item, int type)
    {
        if (item != null)
        {
            Object.Destroy(item);
        }
    }
}
