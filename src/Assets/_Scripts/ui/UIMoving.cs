/*
 * Slides a panel between local positions with a HOTween tween and remembers its starting local
 * position as the origin. The origin is captured once, on Awake or on the first OriginPosition or
 * MoveTo call, whichever comes first. Show and Hide only toggle the active state and the IsShow
 * flag; they do not move the panel.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// 可以滑入滑出的面板：OriginPosition 为它原本的位置
/// </summary>
public class UIMoving : MonoBehaviour
{
    public float Duration = 0.3f;

    bool _isShow = false;
    bool _originSet = false;
    Vector3 _origin;
    Action _onMoved;

    void Awake()
    {
        SetOrigin();
    }

    void SetOrigin()
    {
        if (!_originSet)
        {
            _originSet = true;
            _origin = transform.localPosition;
        }
    }

    public Vector3 OriginPosition
    {
        get
        {
            SetOrigin();
            return _origin;
        }
    }

    public bool IsShow
    {
        get { return _isShow; }
    }

    public void Show()
    {
        _isShow = true;
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        _isShow = false;
        gameObject.SetActive(false);
    }

    public void MoveTo(Vector3 target)
    {
        MoveTo(target, null);
    }

    public void MoveTo(Vector3 target, Action onMoved)
    {
        SetOrigin();
        // Killing the tweens on this transform first means a new move replaces a running one, and
        // the replaced move's callback is overwritten and never fires.
        HOTween.Kill(transform);
        _onMoved = onMoved;
        HOTween.To(transform, Duration, new TweenParms().Prop("localPosition", target).Ease(EaseType.EaseOutQuint).OnComplete(OnMoveComplete));
    }

    public void MoveTo(Vector3 target, Action onMoved, Vector3 from)
    {
        SetOrigin();
        HOTween.Kill(transform);
        transform.localPosition = from;
        MoveTo(target, onMoved);
    }

    void OnMoveComplete()
    {
        // The field is cleared before the call, so the callback can start another move with its
        // own callback.
        Action onMoved = _onMoved;
        _onMoved = null;
        if (onMoved != null)
        {
            onMoved();
        }
    }
}
