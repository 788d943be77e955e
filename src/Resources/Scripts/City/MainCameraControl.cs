/*
 * Turns the city's Earth object about its z axis, either at once or with a half-second ease-out
 * tween, and exposes the most recently awakened instance statically. Moved and Locked are only
 * stored here, for other code to set and read.
 */
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 主城镜头：把地球（Earth）转到指定角度；记着本次触摸是否拖动过（拖动过点击建筑不打开界面）和是否锁定（教程用）
/// </summary>
public class MainCameraControl : MonoBehaviour
{
    public static MainCameraControl Instance { get; private set; }

    public GameObject Earth;

    /// <summary>
    /// 本次触摸中镜头是否被拖动过
    /// </summary>
    public bool Moved { get; set; }

    /// <summary>
    /// 是否禁止拖动
    /// </summary>
    public bool Locked { get; set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only the current instance clears the static, so destroying an older one cannot undo a
        // newer one's Awake.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// 把地球转到指定角度（绕z轴）
    /// </summary>
    public void RotateTo(float angle, bool animated)
    {
        Quaternion rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        // Tweens on the transform are killed first, so an earlier rotation cannot keep running
        // against this one.
        HOTween.Kill(Earth.transform);
        if (animated)
        {
            HOTween.To(Earth.transform, 0.5f, new TweenParms().Prop("localRotation", rotation).Ease(EaseType.EaseOutQuad));
        }
        else
        {
            Earth.transform.localRotation = rotation;
        }
    }
}
