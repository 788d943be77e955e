/*
 * Pop-up listing to-do entries from the to-do manager in a grid; it refreshes on activation and
 * whenever the manager calls UpdateTodolistModule. It registers with the tutorial manager only if
 * the list is non-empty when activated, and unregisters on deactivation; the tutorial then either
 * points a UI trigger at the first entry or is finished.
 */
using System.Collections.Generic;

public class UIToDoList : UIPopBase, ITutorialActivator, ITodolistModule
{
    public GridLayout Content;
    public tk2dUIItem ButtonClose;

    readonly List<IGridDataHolder> _dataList = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        ButtonClose.OnClick += Close;
    }

    protected override void _OnActived()
    {
        base._OnActived();
        UpdateList();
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
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }

    public void UpdateList()
    {
        mySingleton<MyTodolistManager>.Instance.GetListHolders(_dataList);
        Content.SetData(_dataList);
        // Each refresh scrolls the grid back to 0.
        Content.ScrollableArea.Value = 0f;
    }

    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
    }

    #region 实现接口 ITodolistModule

    public void UpdateTodolistModule()
    {
        UpdateList();
    }

    #endregion

    #region 实现接口 ITutorial

    public TutorialActivatorID ActivatorID
    {
        get { return TutorialActivatorID.Todolist; }
    }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        if (Content.Items.Count > 0)
        {
            // A first entry in state 1 gets a trigger on its UI item, built from the trigger
            // config of the tutorial's first item; any other state ends the tutorial.
            if ((Content.Items[0] as UITodolistItem).Data.data.state == 1)
            {
                TutorialTrigger_UI t = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
                t.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
                t.UIItem = (Content.Items[0] as UITodolistItem).UIItem;
                mySingleton<MyTutorialManager>.Instance.RegisterTrigger(t);
            }
            else
            {
                mySingleton<MyTutorialManager>.Instance.FinishTutorial();
            }
        }
        // Returns true in every case, including an empty grid where nothing is done.
        return true;
    }

    public void DeactiveTutorialUI()
    {
    }

    #endregion
}
