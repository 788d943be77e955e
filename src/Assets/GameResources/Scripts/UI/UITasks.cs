/*
 * A pop-up that lists tasks in a grid. Each activation refills the list from the task manager,
 * resets the scroll, and registers with the tutorial manager when the list has entries.
 * Deactivation unregisters it. For the tutorial, ActiveTutorialUI points a UI trigger at the first
 * task row's click item.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITasks : UIPopBase, ITutorialActivator, ITaskModule
{
    public GridLayout Content;
    public tk2dUIItem ButtonClose;

    /// <summary>
    /// Reused on every refresh; the task manager fills this same list, which is then handed to the
    /// grid.
    /// </summary>
    private List<IGridDataHolder> _dataList = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        ButtonClose.OnClick += Close;
    }

    protected override void _OnActived()
    {
        base._OnActived();

        UpdateList();
        //tutorial
        if (_dataList.Count > 0)
            mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }

    protected override void _SetShowComplete()
    {
        base._SetShowComplete();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();

        //tutorial
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }

    public void UpdateList()
    {
        mySingleton<MyTaskManager>.Instance.GetTaskListHolders(_dataList);
        Content.SetData(_dataList);
        // Scrolls back to the top after each refresh.
        Content.ScrollableArea.Value = 0;
    }

    public void UpdateTaskModule()
    {
        UpdateList();
    }

    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
    }

    #region ITutorialActivator
    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Task; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        if (Content.Items.Count > 0)
        {
            var trigger = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            trigger.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            // Assumes the grid's items are UITaskItem rows.
            trigger.UIItem = (Content.Items[0] as UITaskItem).UIItem;

            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(trigger);
        }
        // Reports true even when the grid is empty and no trigger was registered.
        return true;
    }

    public void DeactiveTutorialUI()
    {
    }

    #endregion

}
