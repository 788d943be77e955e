using UnityEngine;
using System.Collections.Generic;
using Config;
using GameCore;

public class UITodolistItem : UIGridItem
{
    public tk2dBaseSprite Back_Completed;
    public tk2dBaseSprite Back_Uncompleted;
    public tk2dSprite Icon;

    public TextMesh TaskName;
    public TextMesh TaskDesc;
    public TextMesh TaskAwards;
    public TextMesh TaskCount;
    public tk2dUIItem UIItem;

    public TextMesh ButtonText;
    public tk2dUIItem ButtonItem;

    public UISortingLayerSetup AwardSortingSetup;

    TodolistItem _data;
    /// <summary>
    /// These are the award items currently shown. ClearAwards hands each one back to UIFactory and
    /// empties the list, so every SetAwards call starts from none.
    /// </summary>
    readonly List<UIAwardItems> _awardItems = new List<UIAwardItems>();

    public TodolistItem Data
    {
        get { return _data; }
    }

    void Awake()
    {
        UIItem.OnClick += OnItemClick;
        ButtonItem.OnClick += OnButtonClick;

        // The award label is set once here because it does not depend on the row's data.
        TaskAwards.text = mySingleton<MyLanguageManager>.Instance.GetSysText("task_label_award");
    }

    void OnButtonClick()
    {
        if (_data != null && _data.config != null)
        {
            // Converts the module value to UIConfig to choose which UI to open.
            UIConfig ui = (UIConfig)System.Enum.ToObject(typeof(UIConfig), _data.config.module);
            Debug.Log(ui + " " + _data.config.module);
            // For config id 10, once more than 259200 seconds have passed since
            // month_card_end_time, a message box is shown instead of any UI, matching the done
            // test in DoSetData; otherwise a layer is created first.
            switch(_data.config.id){
                case 10:
                    if (ServerTime.Time - mySingleton<PlayerInfo>.Instance.month_card_end_time > 259200) {
                        mySingleton<MyUIManager>.Instance.ShowMessageBox(mySingleton<MyLanguageManager>.Instance.GetSysText("monthcard_notready"));
                        return;
                    }
                    else{
                        mySingleton<MyUIManager>.Instance.UI_Control.CreateLayer();
                    }
                    break;
            }
            UIBase b = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(ui);
            // Only tabbed UIs receive module_args. If SetTab throws, the error is logged together
            // with the module and args instead of being rethrown.
            if (b is ITabbed)
            {
                try
                {
                    (b as ITabbed).SetTab(_data.config.module_args);
                }
                catch(System.Exception e)
                {
                    myDebug.LogError(e.Message + " " + _data.config.module + " " + _data.config.module_args);
                }
            }
        }
    }

    void OnItemClick()
    {
        // Only state 1 entries send Finish with their activity id; taps in other states do
        // nothing.
        if (_data != null && _data.data.state == 1)
        {
            mySingleton<MyNetManager>.Instance.todolistController.Finish(_data.data.activity_id);
        }
    }

    protected override void DoSetData(IGridDataHolder data)
    {
        _data = data as TodolistItem;
        // With no item or no data, the row keeps its previous texts, button and awards.
        if (_data == null || _data.data == null)
            return;

        TaskName.text = _data.config.name;
        TaskDesc.text = _data.config.desc;
        // A count such as 2/5 is shown only when max_num is positive.
        if (_data.data.max_num > 0)
            TaskCount.text = _data.data.num + "/" + _data.data.max_num;
        else
            TaskCount.text = string.Empty;

        if (_data.data.state == 1)//完成/领取
        {
            SetCompleted();
        }
        else
        {
            SetUncompleted();
        }

        Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _data.config.icon);
        SetAwards(new AwardData
        {
            coin = _data.config.coin, 
            gold = _data.config.gold, 
            exp = _data.config.exp, 
            goods_tid = _data.config.goods_tid,
            goods_num = _data.config.goods_num, 
            power = _data.config.power
        });

        // For id 10, when the same 259200-second test is true, the row shows monthcard_getted and
        // hides the button. Other ids show the button only when module is not ui_None.
        switch(_data.config.id){
            case 10:
                bool done = ServerTime.Time - mySingleton<PlayerInfo>.Instance.month_card_end_time > 259200;
                ButtonText.text = done ? mySingleton<MyLanguageManager>.Instance.GetSysText("monthcard_getted") : mySingleton<MyLanguageManager>.Instance.GetSysText("monthcard_renewal");
                ButtonItem.gameObject.SetActive(!done);
                break;
            default:
                ButtonText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("todolist_go");
                ButtonItem.gameObject.SetActive(_data.config.module != UIConfig.ui_None);
                break;
        }
    }

    /// <summary>
    /// Adds one award item for each positive amount in a fixed order: exp, coin, gold, power, tower
    /// coin and arena coin. It then adds one per goods entry with a positive tid.
    /// ConvertGoodsToMoney runs before any amount is read.
    /// </summary>
    void SetAwards(AwardData config)
    {
        ClearAwards();

        UIAwardItems lastAwardItem = null;

        config.ConvertGoodsToMoney();

        if (config.exp > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_exp);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_exp.ToString());
            lastAwardItem.Count.text = "x" + config.exp;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.coin > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_coin);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_coin.ToString());
            lastAwardItem.Count.text = "x" + config.coin;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.gold > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_gold);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_gold.ToString());
            lastAwardItem.Count.text = "x" + config.gold;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.power > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_energy);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_energy.ToString());
            lastAwardItem.Count.text = "x" + config.power;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.tower_coin > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_towercoin);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_towercoin.ToString());
            lastAwardItem.Count.text = "x" + config.tower_coin;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.arena_coin > 0)
        {
            lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_arenacoin);
            lastAwardItem.Icon.SetSprite(AwardItemType.awardsmall_arenacoin.ToString());
            lastAwardItem.Count.text = "x" + config.arena_coin;
            lastAwardItem.Layout();
            _awardItems.Add(lastAwardItem);
        }

        if (config.goods_tid.Length > 0)
        {
            int count = config.goods_tid.Length;
            for (int i = 0; i < count; i++)
            {
                int tid = config.goods_tid[i];
                if (tid > 0)
                {
                    // goods_num is read at the same index as goods_tid, so it must be at least as
                    // long as goods_tid.
                    int num = config.goods_num[i];
                    lastAwardItem = AddAwards(lastAwardItem, AwardItemType.awardsmall_goods);
                    lastAwardItem.Count.text = "x" + num;
                    lastAwardItem.GoodsIcon.SetData(new GoodsNode().Init(1, tid, num, 0, 1, 0,
                        mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(tid), -1));
                    lastAwardItem.Layout();
                    _awardItems.Add(lastAwardItem);
                }
            }
        }

        // Called once, after every award item has been parented under AwardSortingSetup.
        AwardSortingSetup.UpdateLayers();
    }

    /// <summary>
    /// Creates an award item under AwardSortingSetup and places it 5 units to the right of the
    /// previous one. For example, a previous item at x 0 with width 40 puts this one at x 45; the
    /// first item goes at the origin.
    /// </summary>
    UIAwardItems AddAwards(UIAwardItems lastItem, AwardItemType type)
    {
        UIAwardItems item = UIFactory.Instance.CreateAwardItem(type);
        item.transform.parent = AwardSortingSetup.transform;
        if (lastItem != null)
        {
            Vector3 v = lastItem.transform.localPosition;
            v.x += lastItem.Size.x + 5f;
            item.transform.localPosition = v;
        }
        else
        {
            item.transform.localPosition = Vector3.zero;
        }
        item.transform.localScale = Vector3.one;

        return item;
    }

    void SetCompleted()
    {
        Back_Completed.gameObject.SetActive(true);
        Back_Uncompleted.gameObject.SetActive(false);
    }

    void SetUncompleted()
    {
        Back_Completed.gameObject.SetActive(false);
        Back_Uncompleted.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        ClearAwards();
    }

    void ClearAwards()
    {
        foreach (UIAwardItems award in _awardItems)
        {
            UIFactory.Instance.DestroyAwardItem(award);
        }
        _awardItems.Clear();
    }
}
