/*
 * Holds notice templates read from the "system" config collection and a queue of scrolling
 * notices. Templates load on the first GetNoticeConfig call, and later calls retry until that
 * collection exists. EnqueueNotice puts priority notices after any GM notices at the front but
 * before the rest. DequeueNotice always takes from the front.
 */
using System.Collections.Generic;

/// <summary>
/// 公告的类型：GM公告（服务器发来的文字）和游戏公告（按模板生成）
/// </summary>
public enum SystemNoticeType
{
    Bulletin_GM,
    Bulletin_Game,
}

/// <summary>
/// 一条滚动公告：内容、显示时长（秒），可带一个按钮打开界面（和页签）或网址
/// </summary>
public class SystemNoticeData
{
    public SystemNoticeType Type;
    public string Content;
    /// <summary>
    /// ui_None means the button opens no panel.
    /// </summary>
    public UIConfig Link_ui = UIConfig.ui_None;
    public int Link_ui_tab;
    public string Link_url;
    public string Label;
    public float Duration;
}

/// <summary>
/// 游戏公告的模板：content 里的 {0}..{4} 由服务器给的参数替换，panel/panel_args 是按钮打开的界面和页签
/// </summary>
[System.Serializable]
public class SystemNoticeConfig
{
    public int id;
    public string content;
    public UIConfig panel;
    public int panel_args;
    public string btn_text;
}

/// <summary>
/// 聊天/公告管理器：公告模板和待显示的滚动公告队列
/// </summary>
public class MyChatManager : mySingleton<MyChatManager>
{
    private readonly Dictionary<int, SystemNoticeConfig> _noticeConfigs = new Dictionary<int, SystemNoticeConfig>();
    private readonly LinkedList<SystemNoticeData> _notices = new LinkedList<SystemNoticeData>();
    /// <summary>
    /// Set only once the collection is found, so an attempt made before configs load is repeated
    /// later.
    /// </summary>
    private bool _initialized;

    private void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        SystemConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<SystemConfigCollection>("system");
        if (collection == null)
        {
            return;
        }
        _initialized = true;
        if (collection.SystemNoticeConfigList != null)
        {
            foreach (SystemNoticeConfig config in collection.SystemNoticeConfigList)
            {
                // When ids repeat, the last template wins.
                _noticeConfigs[config.id] = config;
            }
        }
    }

    public SystemNoticeConfig GetNoticeConfig(int id)
    {
        Initialize();
        SystemNoticeConfig config;
        // An unknown id leaves config null.
        _noticeConfigs.TryGetValue(id, out config);
        return config;
    }

    /// <summary>
    /// 公告排队等待滚动显示；display为false时不显示。priority的（GM公告）排在游戏公告前面。
    /// 返回是否进了队列
    /// </summary>
    public bool EnqueueNotice(SystemNoticeData data, bool display, bool priority)
    {
        // A null notice, display set to false, or empty content is not queued, and false is
        // returned.
        if (data == null || !display || string.IsNullOrEmpty(data.Content))
        {
            return false;
        }
        if (priority)
        {
            // Skip past the GM notices at the front: [GM1, GM2, Game1] plus a priority GM3 gives
            // [GM1, GM2, GM3, Game1]. The check looks at queued types only, not at data.Type.
            LinkedListNode<SystemNoticeData> node = _notices.First;
            while (node != null && node.Value.Type == SystemNoticeType.Bulletin_GM)
            {
                node = node.Next;
            }
            if (node == null)
            {
                _notices.AddLast(data);
            }
            else
            {
                _notices.AddBefore(node, data);
            }
        }
        else
        {
            // A notice without priority goes to the end, even a GM notice.
            _notices.AddLast(data);
        }
        return true;
    }

    /// <summary>
    /// 取出下一条公告，没有时为null
    /// </summary>
    public SystemNoticeData DequeueNotice()
    {
        if (_notices.Count == 0)
        {
            return null;
        }
        SystemNoticeData data = _notices.First.Value;
        _notices.RemoveFirst();
        return data;
    }
}
