/*
 * Shows one task row in a grid. DoSetData fills the name, description and progress, picks a
 * background by task state, and sets an icon from the goods atlas. It then builds a horizontal
 * strip of reward rows from the task config through SetAwards. Clicking a row whose state is 1
 * asks the task controller to finish that task. Reward rows are owned in _awardItems and are
 * returned to UIFactory on every refresh and when the row is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITaskItem : UIGridItem
{
    public tk2dBaseSprite Back_Completed;
    public tk2dBaseSprite Back_Uncompleted;
    public tk2dSprite Icon;
    public TextMesh TaskName;
    public TextMesh TaskDesc;
    public TextMesh TaskAwards;
    public TextMesh TaskCount;
    public tk2dUIItem UIItem;
    public UISortingLayerSetup AwardSortingSetup;

    /// <summary>
    /// Last data passed to DoSetData; stays null or stale if that call returned early.
    /// </summary>
    private TaskItem _taskItem;
    private readonly List<UIAwardItems> _awardItems = new List<UIAwardItems>();

    private void Awake()
    {
        UIItem.OnClick += OnItemClick;
        TaskAwards.text = mySingleton<MyLanguageManager>.Instance.GetSysText("task_label_award");
    }

    void OnItemClick()
    {
        // State 1 is the same value DoSetData treats as completed, so only rows drawn with the
        // completed background send FinishTask.
        if (_taskItem != null && _taskItem.taskData.state == 1)
        {
            mySingleton<MyNetManager>.Instance.taskController.FinishTask(_taskItem.taskData.task_id);
        }
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _taskItem = data as TaskItem;
        // Returns before touching any text, so a row with missing data keeps its previous
        // contents.
        if (_taskItem == null || _taskItem.taskData == null)
            return;

        TaskName.text = _taskItem.taskConfig.name;
        TaskDesc.text = _taskItem.taskConfig.desc;
        if (_taskItem.taskData.content.Count > 0)
        {
            // Only the first content entry is shown, as now/target, for example "3/5". A task with
            // no entries shows no count.
            TaskCount.text = _taskItem.taskData.content[0].now_num + "/" + _taskItem.taskData.content[0].num;
        }
        else
        {
            TaskCount.text = string.Empty;
        }
        if (_taskItem.taskData.state == 1)
        {
            SetCompleted();
        }
        else
        {
            SetUncompleted();
        }

        // The sprite name is "Item" followed by the config's icon value, looked up in the goods
        // atlas.
        Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _taskItem.taskConfig.icon);

        // Only coin, gold, exp, power and the goods lists are filled from the config; tower_coin
        // and arena_coin are not set here. ToArray gives the award data its own arrays.
        SetAwards(new AwardData()
        {
            coin = _taskItem.taskConfig.coin,
            gold = _taskItem.taskConfig.gold,
            exp = _taskItem.taskConfig.exp,
            goods_tid = _taskItem.taskConfig.goods_tid.ToArray(),
            goods_num = _taskItem.taskConfig.goods_num.ToArray(),
            power = _taskItem.taskConfig.power
        });
    }

    /// <summary>
    /// Uses the same reward order as the chest tip, but rows run left to right from the origin and
    /// are not re-centred.
    /// </summary>
    private void SetAwards(AwardData config)
    {
        ClearAwards();

        UIAwardItems lastItem = null;

        // Runs before any reward field is read, so the rows follow the data as it stands after
        // this call.
        config.ConvertGoodsToMoney();

        if (config.exp > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_exp);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_exp.ToString());
            lastItem.Count.text = "x" + config.exp;
            // Layout must run before the next AddAwards, because AddAwards reads this row's Size
            // to place the following one.
            lastItem.Layout();

            _awardItems.Add(lastItem);
        }
        if (config.coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_coin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_coin.ToString());
            lastItem.Count.text = "x" + config.coin;
            lastItem.Layout();

            _awardItems.Add(lastItem);
        }
        if (config.gold > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_gold);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_gold.ToString());
            lastItem.Count.text = "x" + config.gold;
            lastItem.Layout();

            _awardItems.Add(lastItem);
        }
        if (config.power > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_energy);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_energy.ToString());
            lastItem.Count.text = "x" + config.power;
            lastItem.Layout();

            _awardItems.Add(lastItem);
        }

        if (config.tower_coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_towercoin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_towercoin.ToString());
            lastItem.Count.text = "x" + config.tower_coin;
            lastItem.Layout();

            _awardItems.Add(lastItem);

        }
        if (config.arena_coin > 0)
        {
            lastItem = AddAwards(lastItem, AwardItemType.awardsmall_arenacoin);
            lastItem.Icon.SetSprite(AwardItemType.awardsmall_arenacoin.ToString());
            lastItem.Count.text = "x" + config.arena_coin;
            lastItem.Layout();

            _awardItems.Add(lastItem);
        }

        // Entries whose id is not positive are skipped, and the count comes from goods_num at the
        // same index.
        if (config.goods_tid.Length > 0)
        {
            int len = config.goods_tid.Length;
            for (int i = 0; i < len; ++i)
            {
                int tid = config.goods_tid[i];
                if (tid > 0)
                {
                    int num = config.goods_num[i];
                    lastItem = AddAwards(lastItem, AwardItemType.awardsmall_goods);
                    lastItem.Count.text = "x" + num;
                    lastItem.GoodsIcon.SetData(new GoodsNode().Init(1, tid, num, 0, 1, 0, mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(tid)));
                    lastItem.Layout();

                    _awardItems.Add(lastItem);
                }
            }
        }

        // Called once after all rows are parented under AwardSortingSetup, so every row picks up
        // the layers.
        AwardSortingSetup.UpdateLayers();
    }

    /// <summary>
    /// The first row sits at the origin, and each later row starts 5 past the previous row's right
    /// edge. Widths 80 and 60 put rows at x 0, 85 and 150. Scale is reset to one after reparenting.
    /// </summary>
    private UIAwardItems AddAwards(UIAwardItems lastItem, AwardItemType type)
    {
        UIAwardItems item = UIFactory.Instance.CreateAwardItem(type);
        item.transform.parent = AwardSortingSetup.transform;
        if (lastItem != null)
        {
            Vector3 pos = lastItem.transform.localPosition;

            pos.x += lastItem.Size.x + 5;
            item.transform.localPosition = pos;
        }
        else
        {
            item.transform.localPosition = Vector3.zero;
        }
        item.transform.localScale = Vector3.one;
        return item;
    }

    /// <summary>
    /// Exactly one of the two backgrounds is active at a time; SetUncompleted is the mirror image.
    /// </summary>
    private void SetCompleted()
    {
        Back_Completed.gameObject.SetActive(true);
        Back_Uncompleted.gameObject.SetActive(false);
    }

    private void SetUncompleted()
    {
        Back_Completed.gameObject.SetActive(false);
        Back_Uncompleted.gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        // Returns the reward rows to UIFactory, since they were created through it rather than as
        // plain children.
        ClearAwards();
    }

    private void ClearAwards()
    {
        foreach (var item in _awardItems)
        {
            UIFactory.Instance.DestroyAwardItem(item);
        }
        _awardItems.Clear();
    }

}
