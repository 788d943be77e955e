/*
 * Tower panel: on activation it asks the network tower controller for tower info, and SetTowerInfo
 * shows the remaining resets, marks each stage item passed, current or locked against the
 * manager's StageIndex, and tweens the list toward the current stage. ScrollableProps carries the
 * tweened scroll value and pushes it to the scroll area, disabling list input while the tween
 * runs. One enemy tip is created from the prefab at wake and reused by SetStageInfo.
 */
using UnityEngine;
using Holoville.HOTween;
using proto;

public class UITower : UIPanelBase
{
    public tk2dUIItem ButtonReset;
    public tk2dUIItem ButtonRules;
    public tk2dUIItem ButtonExchange;
    public TextMesh TimesLeft;
    public Transform ShowPos;
    public GameObject StageItemContainer;
    public tk2dUIItem ListUIItem;
    public tk2dUIScrollableArea ScrollableArea;

    public UITowerItem[] Items;
    
    public TowerEnemyTips Prefab_Tips;

    TowerEnemyTips _tips;
    TowerStageInfo _stageInfo;
    ScrollableProps _props = new ScrollableProps();
    
    protected override void _Awake()
    {
        _props.ScrollableArea = ScrollableArea;
        _props.ScrollableAreaUIItem = ListUIItem;

        // The tip is parented to this panel at its origin and stays hidden until a stage is
        // chosen.
        _tips = Instantiate(Prefab_Tips) as TowerEnemyTips;
        _tips.transform.parent = transform;
        _tips.transform.localPosition = Vector3.zero;
        _tips.Hide();

        int count = Items.Length;
        Vector3 itemPos = new Vector3(0f, 0f, 0f);

        //init tower items
        for (int i = 1; i < Items.Length; i++)
        {
            UITowerItem item = Items[i];
            if (item == null)
                continue;
            item.Index = i;
            item.ShowPos = ShowPos.position;

            item.Activate();
        }

        ButtonReset.OnClickUIItem += OnButtonClick;
        ButtonRules.OnClickUIItem += OnButtonClick;
        ButtonExchange.OnClickUIItem += OnButtonClick;
    }

    void OnButtonClick(tk2dUIItem item)
    {
        if (item == ButtonExchange)
        {
            mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Shop_Tower);
        }
        else if (item == ButtonReset)
        {
            // Reset asks for confirmation only while resets remain, and the request is sent only
            // if Ok is chosen; with no resets left the click does nothing.
            if (mySingleton<MyTowerManager>.Instance.ResetTimes > 0)
            {
                mySingleton<MyUIManager>.Instance.ShowMessageBox(mySingleton<MyLanguageManager>.Instance.GetSysText("tower_reset_tint"),
                    UIMessageBoxType.OkCancel,
                    type => { if (type == UIMessageBoxConfirmType.Ok) { mySingleton<MyNetManager>.Instance.towerController.TowerReset(); } });
            }
        }
        else if (item == ButtonRules)
        {
            mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_TowerIntro);
        }
    }

    protected override void _OnActived()
    {
        base._OnActived();
        mySingleton<MyNetManager>.Instance.towerController.GetTowerInfo();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
    }

    void ScrollTo(float value)
    {
        // Killing tweens on _props first keeps an earlier scroll from fighting the new one.
        HOTween.Kill(_props);
        HOTween.To(_props, 1.5f, new TweenParms()
            .Prop("Value", value)
            .Ease(EaseType.EaseOutQuint)
            .OnUpdate(_props.Update)
            .OnComplete(_props.Complete));
    }

    protected override void _SetShow()
    {
        base._SetShow();
    }

    protected override void _SetClose()
    {
        HOTween.Kill(_props);
        // Closing stops any scroll tween and applies a value of 0 directly.
        _props.Value = 0f;
        _props.Update();
        base._SetClose();
    }

    public void SetStageInfo(TowerStageInfo stageInfo)
    {
        _stageInfo = stageInfo;
        _tips.SetData(stageInfo);
        _tips.Show();
    }

    public void SetTowerInfo()
    {
        TimesLeft.text = string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("tower_timesleft"), mySingleton<MyTowerManager>.Instance.ResetTimes);

        //init tower items
        foreach (UITowerItem item in Items)
        {
            if (item == null)
                continue;

            if (item.Index < mySingleton<MyTowerManager>.Instance.StageIndex)
            {
                item.SetPassed();
            }
            else if (item.Index > mySingleton<MyTowerManager>.Instance.StageIndex)
            {
                item.SetLocked();
            }
            else
            {
                float t = 0f;
                if (mySingleton<MyTowerManager>.Instance.StageState == 1)
                {
                    item.SetCurrent();
                    // The scroll fraction comes from the item's depth in the content, e.g. a local
                    // y of -600 in content 1000 long gives 0.6.
                    t = -item.transform.localPosition.y / ScrollableArea.ContentLength;
                }
                else if (mySingleton<MyTowerManager>.Instance.StageState == 2)
                {
                    item.SetCurrentChest();
                    UITowerBubble bubble = item.Bubble;
                    t = -bubble.transform.localPosition.y / ScrollableArea.ContentLength;
                }
                // Stretches the fraction away from 0.5 by 1.2, e.g. 0.6 becomes 0.62; a stage
                // state other than 1 or 2 leaves t at 0, which gives -0.1.
                t = 0.5f + (t - 0.5f) * 1.2f;
                ScrollTo(t);
            }
        }
    }
}

public class ScrollableProps
{
    public float Value;
    public tk2dUIScrollableArea ScrollableArea;
    public tk2dUIItem ScrollableAreaUIItem;

    /// <summary>
    /// Called on each tween update: applies Value without firing scroll events and turns off the
    /// list's UI item so input cannot move the list mid-tween; Complete turns it back on.
    /// </summary>
    public void Update()
    {
        ScrollableArea.SetScrollPercentWithoutEvent(Value);
        if (ScrollableAreaUIItem.enabled)
            ScrollableAreaUIItem.enabled = false;
    }

    public void Complete()
    {
        ScrollableAreaUIItem.enabled = true;
    }
}
