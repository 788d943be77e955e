/*
 * Sets the width of a sliced sprite from a 0–1 ratio, either at once (SetW) or linearly over
 * Duration seconds, by having HOTween animate the Value property; both paths clamp the ratio and
 * resize Bar through Value.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 跟随进度条缓慢变化的底条：SetW立即设置比例，SetTween在Duration秒内变到比例。
/// 比例决定Bar的宽度（FullWidth × 比例）。
/// </summary>
public class BarTween : MonoBehaviour
{
    public tk2dSlicedSprite Bar;
    public float FullWidth = 100f;
    public float Duration = 0.5f;

    private float _value = 1f;

    public float Value
    {
        get { return _value; }
        set
        {
            // With FullWidth 100, 1.3 clamps to 1 for a width of 100, and 0.25 gives 25.
            _value = Mathf.Clamp01(value);
            Apply();
        }
    }

    public void SetW(float value)
    {
        // Killing a running tween keeps it from overwriting this value on the next frame.
        HOTween.Kill(this);
        Value = value;
    }

    public void SetTween(float value)
    {
        HOTween.Kill(this);
        HOTween.To(this, Duration, new TweenParms()
            .Prop("Value", Mathf.Clamp01(value))
            .Ease(EaseType.Linear)
            .UpdateType(UpdateType.Update));
    }

    private void Apply()
    {
        if (Bar != null)
        {
            Bar.dimensions = new Vector2(FullWidth * _value, Bar.dimensions.y);
        }
    }
}
