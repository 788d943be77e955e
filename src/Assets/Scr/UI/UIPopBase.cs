/*
 * Pop-up panel that scales in from zero to full size over 0.3s with an overshoot ease. On close it
 * shrinks to 0.01 over 0.1s and removes itself from view when the tween ends. Clicking the mask
 * closes it.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core.Easing;

public class UIPopBase : UIBase
{
    public UIPopBase()
    {
        _Type = UIType.Pop;
    }
    protected override void _SetClose()
    {
        // Stops any running show tween on this transform so the two scale tweens do not fight.
        HOTween.Kill(transform);
        TweenParms para = new TweenParms();
        para.OnComplete(OnTweenComplete);   
        para.Prop("localScale", new Vector3(0.01f, 0.01f, 0.01f));
        para.Ease(EaseType.EaseInBack);
        HOTween.To(transform, 0.1f, para);
    }
    protected void OnTweenComplete()
    {
        this.RemoveFromView();
    }
    protected override void _SetShow()
    {

        HOTween.Kill(transform);

        this.gameObject.SetActive(true);

        // Starts from zero scale so the pop grows from nothing even if it was still mid-close.
        transform.localScale = Vector3.zero;
        HOTween.To(transform, 0.3f, new TweenParms()
            .Prop("localScale", Vector3.one)
            .Ease(EaseType.EaseOutBack)
            .OnComplete(_SetShowComplete));
        
    }
    protected virtual void _SetShowComplete()
    {
        
    }
    protected override void _OnMaskClick()
    {
        this.Close();
    }
}
