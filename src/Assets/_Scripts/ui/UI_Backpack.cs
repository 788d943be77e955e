#if NETFX_CORE
using Windows.Storage;
using Windows.Storage.Streams;
#endif
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIBackpack : UIPanelBase, ITutorialActivator, IGoodsModule
{
    public tk2dUIToggleButtonGroup TabGroup;
    public GridLayout Goods;
    public UIGoodsDetail Details;

    GoodsType _CurrentType;
    List<GoodsNode> _GoodsList = new List<GoodsNode>();
    GoodsType[] _GoodsTypes = new GoodsType[] { GoodsType.All, GoodsType.Scrolls, GoodsType.Consumable };
    List<IGridDataHolder> _ContentList = new List<IGridDataHolder>();

    protected override void _Awake()
    {
        base._Awake();
        TabGroup.OnChange += OnTabChange;
        Goods.OnItemClick += OnItemClick;
        Details.Reset();
    }

    protected override void _OnMaskClick()
    {
        base._OnMaskClick();
        Close();
    }

    protected override void _OnActived()
    {
        base._OnActived();
        RefreshList();
        UpdateList();
        UpdateDetail();
        mySingleton<MyTutorialManager>.Instance.RegisterTutorialUI(this);
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        mySingleton<MyTutorialManager>.Instance.UnregisterTutorialUI(this);
    }

    public void RefreshList()
    {
        _GoodsList.Clear();
        mySingleton<MyGoodsManager>.Instance.ForEach(
            delegate(GoodsNode node)
            {
                if (node.LocateHero == null)
                {
                    _GoodsList.Add(node);
                }
            }
        );
        _GoodsList.Sort(SortComparar);
    }

    private int SortComparar(IGridDataHolder x, IGridDataHolder y)
    {
        GoodsNode g1 = x as GoodsNode;
        GoodsNode g2 = y as GoodsNode;
        int result = g2.TypeId - g1.TypeId;
        return result;
    }

    public void UpdateList()
    {
        _ContentList.Clear();
        _CurrentType = _GoodsTypes[TabGroup.SelectedIndex];
        foreach (GoodsNode node in _GoodsList)
        {
            if (_CurrentType == GoodsType.All)
            {
                if (Array.IndexOf(_GoodsTypes, node.Config.type) > 0)
                {
                    _ContentList.Add(node);
                }
            }
            else if (node.Config.type == _CurrentType)
            {
                _ContentList.Add(node);
            }
        }
        Goods.SetData(_ContentList);
    }

    public void SetDetail(GoodsNode goods)
    {
        Details.SetDetail(goods);
    }

    void OnItemClick(UIGridItem item)
    {
        SetDetail((item as UIGoodsItem).GoodsData);
    }

    public void UpdateDetail()
    {
        if (Details.IsShow)
        {
            if (Details.Info == null)
            {
                Details.Hide();
            }
            else
            {
                GoodsNode goods = mySingleton<MyGoodsManager>.Instance.Get(Details.Info.Id);
                if (goods == null)
                {
                    Details.Hide();
                }
                else
                {
                    Details.SetDetail(goods);
                }
            }
        }
    }

    void OnTabChange(tk2dUIToggleButtonGroup group)
    {
        UpdateList();
    }

    protected override void _OnDisable()
    {
        base._OnDisable();
    }

    public override void Dispose()
    {
        Details.Reset();
        _GoodsList = new List<GoodsNode>();
        TabGroup.SelectedIndex = 0;
        base.Dispose();
        UpdateList();
        Goods.ManualUpdate();
    }

    public void UpdateGoodsModule()
    {
        if (!IsActived)
        {
            return;
        }
        RefreshList();
        UpdateList();
        UpdateDetail();
    }

    public TutorialActivatorID ActivatorID { get { return TutorialActivatorID.Backpack; } }

    public bool ActiveTutorialUI(TutorialConfig config, TutorialEvent e)
    {
        if (Goods.Items.Count > 0)
        {
            //装备教学
            TutorialTrigger_UI t = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            t.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[0]);
            foreach (UIGoodsItem item in Goods.Items)
            {
                if (item.GoodsData.Config.type == GoodsType.Consumable && item.GoodsData.Config.subtype == 11)
                {
                    t.UIItem = item.UIItem;
                    mySingleton<MyTutorialManager>.Instance.RegisterTrigger(t);
                    break;
                }
            }

            //装备教学的第二步
            t = mySingleton<MyTutorialManager>.Instance.CreateTrigger<TutorialTrigger_UI>(TutorialTriggerType.UI);
            t.TriggerConfig = mySingleton<MyTutorialManager>.Instance.GetTutorialTriggerConfig(config.items[1]);
            t.UIItem = Details.ButotnRight;
            mySingleton<MyTutorialManager>.Instance.RegisterTrigger(t);
        }
        else
        {
            mySingleton<MyTutorialManager>.Instance.FinishTutorial();
            return false;
        }
        return true;
    }

    public void DeactiveTutorialUI()
    {
    }
}
