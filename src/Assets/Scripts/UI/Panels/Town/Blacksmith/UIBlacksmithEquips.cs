/*
 * Popup that lists the player's equipment, skipping accessories and talismans, in a sorted grid.
 * Picking a cell passes its GoodsNode to EquipSelectCallback, or closes the popup if none is set.
 * Clicking any mask also closes it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIBlacksmithEquips: UIPopBase
{
    public Action<GoodsNode> EquipSelectCallback;
    public GridLayout Content;
    public GameObject UIMasks;

    readonly List<IGridDataHolder> _list=new List<IGridDataHolder>();
    protected override void _Awake()
    {
        base._Awake();
        tk2dUIItem[] _UIMasks = UIMasks.GetComponentsInChildren<tk2dUIItem>();
        for (int i = 0; i < _UIMasks.Length; i++)
        { 
            _UIMasks[i].OnClick += Close; 
            Debug.Log(_UIMasks[i].name);
        }
    }
    protected override void _OnActived()
    {
        base._OnActived();
        // The list field is reused, so each activation rebuilds it from the goods manager.
        _list.Clear();
        mySingleton<MyGoodsManager>.Instance.ForEach(AddEquips);
        _list.Sort(Comparar);

        Content.SetData(_list);
        // Removing before adding keeps one subscription across repeated activations.
        Content.OnItemClick -= OnContentItemClick;
        Content.OnItemClick += OnContentItemClick;
    }
    void OnContentItemClick(UIGridItem item)
    {
        if (EquipSelectCallback != null)
        {
            // The cast assumes every grid cell is a UIBlacksmithEquipItem.
            EquipSelectCallback((item as UIBlacksmithEquipItem).GoodsNode);
        }
        else
        {
            Close();
        }
        
    }
    void AddEquips(GoodsNode node)
    {
        //装备并不是饰品
        if (node.Config.type==GoodsType.Equip&&node.Config.subtype!=(int)EquipType.Accessory&&node.Config.subtype!=(int)EquipType.Talisman)
        {
            _list.Add(node);
        }
    }
    int Comparar(IGridDataHolder xx, IGridDataHolder yy)
    {
        GoodsNode x = xx as GoodsNode;
        GoodsNode y = yy as GoodsNode;
        // Equipped goods sort first: if x is unequipped and y is equipped, value is 2 - 1 = 1, so
        // y goes before x.
        int value = (y.LocateHero != null ? 2 : 1) - (x.LocateHero != null ? 2 : 1);
        // Equipped on different heroes, the higher-level hero's goods go first; goods on the same
        // hero fall through to TypeId, highest first.
        if (value == 0 && y.LocateHero != null && x.LocateHero != y.LocateHero)
        {
            value = y.LocateHero.heroData.level - x.LocateHero.heroData.level;
        }
        if (value == 0)
        {
            value = y.TypeId - x.TypeId;
        }
        return value;
    }
    public override void Dispose()
    {
        base.Dispose();
        Content.Clear();
        Content.ScrollableArea.Value = 0;
    }
   
}
