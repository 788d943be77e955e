using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

/// <summary>
/// Looping hint animation: a circle pulses between 0.8 and 1 scale while a hand bobs toward (10,
/// -10), each tween taking one second per direction and back forever. The tweens ignore time scale,
/// so they keep playing while the game is paused.
/// </summary>
public class UIQueryDungeonsHand : AbstractDisplayBase
{
    public tk2dSprite Hand;
    public tk2dSprite Circle;
    public GameObject Container;

    protected override void _OnEnable()
    {
        base._OnEnable();
        // Old tweens are killed and start values reset, so enabling again does not stack tweens or
        // start from a mid-tween pose.
        HOTween.Kill(Circle);
        HOTween.Kill(Hand.transform);
        Hand.transform.localPosition = Vector3.zero;
        Circle.scale = new Vector3(0.8f, 0.8f, 1);
        HOTween.To(Circle, 1, new TweenParms().UpdateType(UpdateType.TimeScaleIndependentUpdate).Loops(-1,LoopType.Yoyo).Prop("scale",new Vector3(1,1,1)).Ease(EaseType.EaseInOutSine));
        HOTween.To(Hand.transform, 1, new TweenParms().Prop("localPosition",new Vector3(10,-10,0)).Loops(-1,LoopType.Yoyo).UpdateType(UpdateType.TimeScaleIndependentUpdate).Ease(EaseType.EaseInOutSine));
    }
    protected override void _OnDisable()
    {
        base._OnDisable();
        HOTween.Kill(Circle);
        HOTween.Kill(Hand.transform);
        // Also stops any tweens on Container's transform, which this class does not start itself.
        HOTween.Kill(Container.transform);
    }
}
