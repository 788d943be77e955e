/*
 * Builds UI prefabs for award entries and the scrolling notice bar by path under
 * NativePath.Pkg_UIPath, hands back their components, and destroys award entries. The award
 * entry's path depends on its type, so each AwardItemType value loads its own prefab.
 */
using UnityEngine;

/// <summary>
/// 奖励项（cn/ui/award/奖励类型）和滚动公告条（cn/ui/system_notice）
/// </summary>
public partial class UIFactory
{
    public const string AwardItemPath = "award/";
    public const string SystemNoticePath = "system_notice";

    public UIAwardItems CreateAwardItem(AwardItemType type)
    {
        // The type is appended through its string form, which for an enum is the member name, not
        // its number.
        GameObject go = Create(NativePath.Pkg_UIPath + AwardItemPath + type);
        if (go == null)
        {
            return null;
        }
        UIAwardItems item = go.GetComponent<UIAwardItems>();
        // The requested type is stored on the component before it is returned.
        item.type = type;
        return item;
    }

    public void DestroyAwardItem(UIAwardItems item)
    {
        if (item != null)
        {
            // The whole GameObject is destroyed, not just the component, and a null item is
            // ignored.
            Object.Destroy(item.gameObject);
        }
    }

    public UISystemNotice CreateSystemNotice()
    {
        GameObject go = Create(NativePath.Pkg_UIPath + SystemNoticePath);
        return go == null ? null : go.GetComponent<UISystemNotice>();
    }
}
