/*
 * A server notice popup. It drops in from y 600 over 0.3, and once the drop finishes it resets the
 * scroll and sizes the scroll area to the rendered text. Closing slides it back up over 0.1 and
 * stores the current server time under the per-player key that ServerNoticeDetector compares
 * against. Update removes the popup while a card-acquired screen is on top or a tutorial is
 * triggering.
 */
using Holoville.HOTween;
using UnityEngine;
public class UIServerNotice : UIPopBase
{
    public TextMesh Content;
    public tk2dUIScrollableArea ScrollArea;
    public tk2dUIItem ButtonClose;

    protected override void _Awake()
    {
        ButtonClose.OnClick += Close;
    }

    protected override void _SetShowComplete()
    {
        base._SetShowComplete();
        ScrollArea.SetScrollPercentWithoutEvent(0);
        // The content length comes from the rendered text bounds plus 10 of padding, so SetNotice
        // must run before the show tween completes.
        ScrollArea.ContentLength = Content.renderer.bounds.size.y + 10;
    }

    protected override void _SetShow()
    {
        // Killing running tweens first keeps a close tween that is still going from fighting the
        // new show tween.
        HOTween.Kill(transform);

        gameObject.SetActive(true);
        transform.localPosition = new Vector3(0f, 600f, transform.localPosition.z);

        HOTween.To(
            transform,
            0.3f,
            new TweenParms()
                .Prop("localPosition", new Vector3(0f, 0f, transform.localPosition.z))
                .Ease(EaseType.EaseOutBack)
                .OnComplete(_SetShowComplete));
    }

    protected override void _SetClose()
    {
        HOTween.Kill(transform);

        var prarms = new TweenParms();
        prarms.OnComplete(OnTweenComplete);
        prarms.Prop("localPosition", new Vector3(0f, 600f, transform.localPosition.z));
        prarms.Ease(EaseType.EaseInBack);

        HOTween.To(transform, 0.1f, prarms);

        // The save happens when the close starts, so any close marks today's notice as seen.
        PlayerPrefs.SetInt(GameUtility.GetPlayerIdentifier("notice_timestamp"), ServerTime.Time);
        PlayerPrefs.Save();
    }

    void Update()
    {
        if (mySingleton<MyUIManager>.Instance.UI_Control != null)
        {
            if (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null)
            {
                UIBase top = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                if (top != null)
                {
                    if (top.Name == UIConfig.ui_CardAcquired)
                    {
                        RemoveFromView();
                        return;
                    }
                }
            }
        }

        if (mySingleton<MyTutorialManager>.Instance.IsTriggering())
        {
            RemoveFromView();
        }
    }

    protected override void _OnDestroy()
    {
        base._OnDestroy();
    }
    /// <summary>
    /// Only sets the text. The scroll length is measured later, in _SetShowComplete.
    /// </summary>
    public void SetNotice(string text)
    {
        Content.text = text;
    }
}
