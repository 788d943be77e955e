/*
 * Grid cell for one goods entry: its data, when a GoodsNode, drives the goods icon and shows the
 * hero icon only for a nonzero HeroID; tk2d clicks are forwarded through the inherited OnClick
 * with this cell.
 */
using UnityEngine;
using proto;

public class UIBlacksmithEquipItem : UIGridItem
{
    public tk2dUIItem UIItem;
    public tk2dSprite HeroIcon;
    public UIGoodsItem Icon;
    GoodsNode _goods;
    void Awake()
    {
        UIItem.OnClick += OnItemClick;
    }
    void OnItemClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    public GoodsNode GoodsNode
    {
        get { return _goods; }
    }
    protected override void DoSetData(IGridDataHolder data)
    {
        base.DoSetData(data);
        // Data that is not a GoodsNode leaves _goods null and the icons as they were.
        _goods = data as GoodsNode;
        if (_goods == null)
        {
            return;
        }
        Icon.SetData(_goods);
        if (_goods.HeroID == 0)
        {
            HeroIcon.gameObject.SetActive(false);
        }
        else
        {
            HeroIcon.gameObject.SetActive(true);
        }

    }
}
