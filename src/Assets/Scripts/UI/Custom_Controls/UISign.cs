/*
 * A sign-in popup. It drops in from y 600 and hides the main menu when it does. Sign info is
 * requested from the server once the show tween completes, and again when the popup is reactivated
 * after being deactivated. UpdateSignInfo fills the grid, title and total from MySignManager.
 * Dispose clears the grid.
 */
using Holoville.HOTween;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class UISign : UIPopBase
{
    public tk2dUIItem ButtonClose;
    public TextMesh Title;
    public TextMesh Total;
    public GridLayout Content;

    /// <summary>
    /// Set on deactivation and cleared on show, so only a return to an already shown popup triggers
    /// the extra request in _OnActived.
    /// </summary>
    private bool _isDeactived;

    protected override void _Awake()
    {
        ButtonClose.OnClick += Close;
    }

    protected override void _OnActived()
    {
        // The request is made before base._OnActived runs.
        if (_isDeactived)
        {
            _isDeactived = false;
            mySingleton<MyNetManager>.Instance.playerController.GetSignInfo();
        }

        base._OnActived();
    }

    protected override void _SetShowComplete()
    {
        base._SetShowComplete();
        mySingleton<MyNetManager>.Instance.playerController.GetSignInfo();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        _isDeactived = true;
    }

    protected override void _SetShow()
    {
        _isDeactived = false;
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

        // The main menu is hidden here and is not shown again in this class.
        if (mySingleton<MyUIManager>.Instance.UI_MainMenu != null)
        {
            mySingleton<MyUIManager>.Instance.UI_MainMenu.Show = false;
        }
    }

    protected override void _SetClose()
    {
        HOTween.Kill(transform);

        var prarms = new TweenParms();
        prarms.OnComplete(OnTweenComplete);
        prarms.Prop("localPosition", new Vector3(0f, 600f, transform.localPosition.z));
        prarms.Ease(EaseType.EaseInBack);

        HOTween.To(transform, 0.1f, prarms);
    }

    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
    }

    public void UpdateSignInfo()
    {
        // The month is read from the current sign info, and it picks both the configs and the
        // title.
        ushort month = (ushort)mySingleton<MySignManager>.Instance.SignInfo.month;
        List<IGridDataHolder> list = new List<IGridDataHolder>();
        List<SignConfig> configs = mySingleton<MySignManager>.Instance.GetSignConfigs(month);
        // Null configs are skipped, so the grid gets fewer cells rather than empty ones.
        configs.ForEach((SignConfig config) =>
        {
            if (config != null)
            {
                list.Add(config);
            }
        });
        Content.SetData(list);
        Title.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("sign_month"), month);
        Total.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("sign_times"), mySingleton<MySignManager>.Instance.SignInfo.sign_times);
    }
}
