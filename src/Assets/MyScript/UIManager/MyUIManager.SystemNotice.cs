/// <summary>
/// 滚动公告
/// </summary>
public partial class MyUIManager
{
    /// <summary>
    /// 正在显示的滚动公告条，没有时为null
    /// </summary>
    public UISystemNotice UI_SystemNotice { get; set; }

    public void ShowSystemNotice(SystemNoticeData data)
    {
        // Only the first call, or a call after the bar was cleared, creates the bar; later calls
        // reuse the same bar and just pass it the new data.
        if (UI_SystemNotice == null)
        {
            UI_SystemNotice = UIFactory.Instance.CreateSystemNotice();
            // When the factory returns null, nothing is shown and the property stays null, so the
            // next call tries to create the bar again.
            if (UI_SystemNotice == null)
            {
                return;
            }
            // UI_Static is tried before UI_Control; if both are null, this method leaves the new
            // bar's parent as it is.
            if (UI_Static != null)
            {
                UI_SystemNotice.transform.parent = UI_Static.transform;
            }
            else if (UI_Control != null)
            {
                UI_SystemNotice.transform.parent = UI_Control.transform;
            }
        }
        UI_SystemNotice.Show(data);
    }
}
