/*
 * Scrolls one system notice across a strip of fixed width, then takes the next notice from the
 * chat manager's queue, and destroys itself when that queue is empty. Show resets the timer,
 * measures the text and places it at the start. Update moves the text through SetProgress until
 * Duration has passed. ShowNext then either reuses this same object or clears the UI manager's
 * reference and destroys it.
 */
using UnityEngine;

/// <summary>
/// 滚动公告条：公告从右向左在 Duration 秒内滚过，之后显示队列里的下一条，没有时移除自己。
/// 公告带界面或网址时显示按钮。
/// </summary>
public class UISystemNotice : MonoBehaviour
{
    public TextMesh Content;
    public tk2dUIItem Button;
    public TextMesh ButtonLabel;
    /// <summary>
    /// 滚动区域的宽度
    /// </summary>
    public float Width = 600f;

    /// <summary>
    /// Null means nothing is scrolling, and Update and OnButtonClick then return at once.
    /// </summary>
    private SystemNoticeData _data;
    private float _elapsed;
    private float _textWidth;

    public SystemNoticeData Data
    {
        get { return _data; }
    }

    void Awake()
    {
        Button.OnClick += OnButtonClick;
    }

    public void Show(SystemNoticeData data)
    {
        _data = data;
        _elapsed = 0f;
        gameObject.SetActive(true);

        Content.text = data.Content;
        // Measured after the text is assigned, so the end position lets the whole text leave the
        // left edge. Without a renderer it is 0 and the text stops right at the edge.
        _textWidth = Content.renderer != null ? Content.renderer.bounds.size.x : 0f;

        // A screen link counts whenever Link_ui is not ui_None. An empty Label falls back to the
        // localized system_ok text.
        bool hasLink = data.Link_ui != UIConfig.ui_None || !string.IsNullOrEmpty(data.Link_url);
        Button.gameObject.SetActive(hasLink);
        if (hasLink)
        {
            ButtonLabel.text = string.IsNullOrEmpty(data.Label)
                ? mySingleton<MyLanguageManager>.Instance.GetSysText("system_ok")
                : data.Label;
        }
        SetProgress(0f);
    }

    void Update()
    {
        if (_data == null)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        // A Duration of 0 or less ends the notice on the first Update, so SetProgress never
        // divides by zero.
        if (_elapsed >= _data.Duration)
        {
            ShowNext();
            return;
        }
        SetProgress(_elapsed / _data.Duration);
    }

    private void SetProgress(float t)
    {
        Vector3 pos = Content.transform.localPosition;
        // t runs from 0 to 1. With Width 600 and text 200 wide, x goes from 300 to -500, so the
        // text enters at the right edge and leaves fully past the left one.
        pos.x = Mathf.Lerp(Width / 2f, -Width / 2f - _textWidth, t);
        Content.transform.localPosition = pos;
    }

    private void ShowNext()
    {
        SystemNoticeData next = mySingleton<MyChatManager>.Instance.DequeueNotice();
        if (next != null)
        {
            Show(next);
        }
        else
        {
            _data = null;
            // Cleared only while the reference still points here, so another notice object stored
            // there is kept.
            if (mySingleton<MyUIManager>.Instance.UI_SystemNotice == this)
            {
                mySingleton<MyUIManager>.Instance.UI_SystemNotice = null;
            }
            Destroy(gameObject);
        }
    }

    private void OnButtonClick()
    {
        if (_data == null)
        {
            return;
        }
        // A screen link wins; the URL is opened only when there is no screen link.
        if (_data.Link_ui != UIConfig.ui_None)
        {
            if (mySingleton<MyUIManager>.Instance.UI_Control != null)
            {
                UIBase ui = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(_data.Link_ui);
                if (ui is ITabbed)
                {
                    (ui as ITabbed).SetTab(_data.Link_ui_tab);
                }
            }
        }
        else if (!string.IsNullOrEmpty(_data.Link_url))
        {
            Application.OpenURL(_data.Link_url);
        }
    }

    void OnDestroy()
    {
        // Same guard as in ShowNext, for when the object is destroyed some other way.
        if (mySingleton<MyUIManager>.Instance.UI_SystemNotice == this)
        {
            mySingleton<MyUIManager>.Instance.UI_SystemNotice = null;
        }
    }
}
