/*
 * Fixed UI pieces shown on demand: a waiting hint, a one-button fatal message, a floating tip that
 * rises and hides, and an OK/Cancel message box. The fatal message and the message box both clear
 * their stored callback before calling it. Each callback therefore runs at most once per Message
 * or SetContent call, and it can open a new message without losing that message's callback.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// 网络等待提示（如“连接中”），显示时挡住点击
/// </summary>
public class UITopTint : MonoBehaviour
{
    public TextMesh Text;

    public void Message(string text)
    {
        Text.text = text;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}

/// <summary>
/// 致命错误提示框：只有一个按钮，点击后关闭并回调
/// </summary>
public class UIFatalMessage : MonoBehaviour
{
    public TextMesh Content;
    public TextMesh ButtonText;
    public tk2dUIItem Button;

    private Action _onOk;

    void Awake()
    {
        // Subscribed once in Awake; if the object starts inactive, the SetActive(true) in Message
        // runs Awake before the first click can happen.
        Button.OnClick += OnButtonClick;
    }

    public void Message(string text, string button, Action onOk)
    {
        Content.text = text;
        ButtonText.text = button;
        _onOk = onOk;
        gameObject.SetActive(true);
    }

    private void OnButtonClick()
    {
        // Hide and clear first, so a callback that calls Message again keeps the new callback
        // instead of having it erased afterwards.
        gameObject.SetActive(false);
        Action onOk = _onOk;
        _onOk = null;
        if (onOk != null)
            onOk();
    }
}

/// <summary>
/// 飘字提示：显示一会儿后上移消失
/// </summary>
public class UITextTint : MonoBehaviour
{
    public TextMesh Text;
    public float Duration = 1.5f;

    /// <summary>
    /// The local position is captured on the first Show, and each Show resets to it, so repeated
    /// tips start from the same spot even during a tween.
    /// </summary>
    private Vector3 _origin;
    private bool _originSet;

    public void Show(string text)
    {
        if (!_originSet)
        {
            _origin = transform.localPosition;
            _originSet = true;
        }
        // Killing the old tween matters: with Show at 0s and again at 1s, the first tween's
        // OnComplete would hide the second tip at 1.8s (1.5 delay + 0.3 move).
        HOTween.Kill(transform);
        transform.localPosition = _origin;
        Text.text = text;
        gameObject.SetActive(true);
        // The tip stays still for Duration seconds (1.5 by default), then moves up 50 units over
        // 0.3s and hides.
        HOTween.To(transform, 0.3f, new TweenParms()
            .Prop("localPosition", _origin + Vector3.up * 50f)
            .Delay(Duration)
            .OnComplete(Hide));
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}

/// <summary>
/// 消息框：确定，或确定和取消，选择后关闭并回调
/// </summary>
public class UIMessageBox : UIPopBase
{
    public TextMesh Content;
    public tk2dUIItem ButtonOK;
    public tk2dUIItem ButtonCancel;

    private Action<UIMessageBoxConfirmType> _callback;

    protected override void _Awake()
    {
        ButtonOK.OnClick += OnOKClick;
        ButtonCancel.OnClick += OnCancelClick;
    }

    public void SetContent(string text, UIMessageBoxType type, Action<UIMessageBoxConfirmType> callback)
    {
        Content.text = text;
        // Only OkCancel shows the Cancel button; every other type shows OK alone.
        ButtonCancel.gameObject.SetActive(type == UIMessageBoxType.OkCancel);
        _callback = callback;
    }

    /// <summary>
    /// Overridden with nothing, so a mask click neither chooses an answer nor closes the box from
    /// here.
    /// </summary>
    protected override void _OnMaskClick()
    {
    }

    private void OnOKClick()
    {
        Confirm(UIMessageBoxConfirmType.OK);
    }

    private void OnCancelClick()
    {
        Confirm(UIMessageBoxConfirmType.Cancel);
    }

    private void Confirm(UIMessageBoxConfirmType type)
    {
        // Cleared and closed before the callback, for the same reason as in UIFatalMessage.
        Action<UIMessageBoxConfirmType> callback = _callback;
        _callback = null;
        Close();
        if (callback != null)
            callback(type);
    }
}
