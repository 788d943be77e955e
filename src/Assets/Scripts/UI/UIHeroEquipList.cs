/*
 * UIHeroEquipDetail shows one goods node's name, description, price, stack count, attributes and
 * an equip or unequip button. UIHeroEquipList is a popup that lists goods not worn by any hero,
 * filtered by the subtype of the selected tab, with a list panel and a detail panel that slide in.
 * The static Instance is set while the popup is active, and the detail button reads Hero through
 * it. Goods changes arrive through UpdateGoodsModule, which rebuilds the list and then refreshes
 * the detail or slides it out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

public class UIHeroEquip : UIGridItem
{

}

public class UIHeroEquipDetail : MonoBehaviour
{
    public TextMesh Name;
    public UIGoodsItem GoodsIcon;
    public TextMesh Count;
    public TextMesh Property;
    public tk2dSlicedSprite PropertyBg;
    public TextMesh Desc;
    public TextMesh Price;

    public TextMesh ButtonText;
    public tk2dUIItem Button;

    GoodsNode _Info;

    void Awake()
    {
        Button.OnClick += OnButtonClick;
    }

    void OnButtonClick()
    {
        if (_Info == null)
        {
            return;
        }

        // A node with no LocateHero is unworn, so the button equips it on the popup's hero;
        // otherwise it removes it.
        if (_Info.LocateHero == null)
        {
            mySingleton<MyNetManager>.Instance.heroController.EquipOn(_Info.Id, UIHeroEquipList.Instance.Hero.id); 
        }
        else 
        {
            mySingleton<MyNetManager>.Instance.heroController.EquipOff(_Info.Id, UIHeroEquipList.Instance.Hero.id);
        }
    }

    public void SetDetail(GoodsNode info)
    {
        _Info = info;
        UpdateInfo();
    }

    void UpdateInfo()
    {
        if (_Info == null)
        {
            return;
        }

        Name.text = StringUtil.WarpWord( _Info.Config.name, 18);
        Desc.text = StringUtil.WarpWord(Regex.Unescape(_Info.Config.desc), 31);
        Price.text = _Info.Config.price.ToString();
        // The count line appears only for stackable goods (max_overlap above 1).
        Count.text = _Info.Config.max_overlap > 1 ? string.Format(mySingleton<MyLanguageManager>.Instance.GetSysText("backpack_count"), _Info.Number) : string.Empty;

        GoodsIcon.SetData(_Info);

        if (_Info.LocateHero == null)
        {
            ButtonText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("heroequip_on");
			// Viewing an unworn item clears its new-equip mark.
			mySingleton<MyGoodsManager>.Instance.RemoveNewEquip(_Info.Id);
        }
        else 
        {
            ButtonText.text = mySingleton<MyLanguageManager>.Instance.GetSysText("heroequip_off");
        }


        int attrcount = 0;
        string attrcontent = string.Empty;
        if (_Info.Config.type == GoodsType.Equip)
		{
	        var list = _Info.Config.attr_type;
	        int len = list.Count;
	        var typelist = _Info.FinalAttrs.attr_type;
	        var vallist = _Info.FinalAttrs.attr_value;
	        string model = "{0}+{1}";
	        // Walks the config's attribute types and reads values from FinalAttrs at the same
	        // index; types of 0 or below are skipped.
	        for (int i = 0; i < len; i++)
	        {
	            int type = list[i];
	            if (type > 0)
	            {
	                attrcount++;
					attrcontent += mySingleton<MyAttributesManager>.Instance.DescribeAttribute(type, vallist[i], model);
	                if (i < len - 1)
	                {
	                    attrcontent += '\n';
	                }
	            }
	        }
		}
		
        Property.text = attrcontent;

        // Background height is twice the text's downward offset plus 26 per attribute. For
        // example, y = -20 with 3 attributes gives 40 + 78 = 118.
        PropertyBg.dimensions = new Vector2(PropertyBg.dimensions.x, -Property.transform.localPosition.y * 2 + attrcount * 26);
    }

    public GoodsNode Info
    {
        get
        {
            return _Info;
        }
    }
}

public class UIHeroEquipList : UIPopBase, IGoodsModule
{
    public static UIHeroEquipList Instance;

    public tk2dUIToggleButtonGroup TabGroup;
    public GridLayout Goods;

    public UIHeroEquipDetail Details;

    public UIMoving MovingDetail;
    public UIMoving MovingList;

    public HeroInfo Hero;

    public tk2dUIItem ListMaskTop;
    public tk2dUIItem ListMaskBottom;

    ushort _CurrentType = 0;
    List<GoodsNode> _GoodsList = new List<GoodsNode>();

    /// <summary>
    /// The tab index maps to an equip subtype, so tab 0 is subtype 10 and tab 5 is subtype 15.
    /// </summary>
    readonly ushort[] _EquipSubTypes = { 10, 11, 12, 13, 14, 15 };

    protected override void _Awake()
    {
        base._Awake();
        MovingDetail.Hide();
        MovingList.Hide();

        TabGroup.OnChange += OnTabChange;

        Goods.OnItemClick += OnItemClick;

        ListMaskTop.OnClick += Close;
        ListMaskBottom.OnClick += Close;
    }

    protected override void _OnActived()
    {
        base._OnActived();
        // Each activation rebuilds list and detail from current goods. Deactivation clears
        // Instance only if it still points here.
        Instance = this;

        RefreshList();
        UpdateList();
        UpdateDetail();
    }

    protected override void _OnDeactived()
    {
        base._OnDeactived();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void RefreshList()
    {
        _GoodsList.Clear();
        mySingleton<MyGoodsManager>.Instance.ForEach(node =>
        {
            if (node.LocateHero == null)
            {
                // Worn goods are excluded, so the list offers only items that can be equipped.
                _GoodsList.Add(node);
            }
        });
        _GoodsList.Sort(SortComparar);
    }

    private int SortComparar(IGridDataHolder x, IGridDataHolder y)
    {
		GoodsNode gx = x as GoodsNode;
		GoodsNode gy = y as GoodsNode;
		// Sorts by TypeId in descending order; for example, 300 comes before 200.
		int ret = gy.TypeId - gx.TypeId;
		return ret;
    }

    List<IGridDataHolder> _ContentList = new List<IGridDataHolder>();
    public void UpdateList()
    {
        _ContentList.Clear();
        // Needs a selected tab, because SelectedIndex indexes _EquipSubTypes directly.
        _CurrentType = _EquipSubTypes[TabGroup.SelectedIndex];
        foreach (GoodsNode node in _GoodsList)
        {
            if (node.Config.type == GoodsType.Equip && node.Config.subtype == _CurrentType)
            {
                // Keeps only equipment whose subtype matches the tab.
                _ContentList.Add(node);
            }
        }
        Goods.SetData(_ContentList);
    }

    public void SetDetail(GoodsNode goods)
    {
        // A null node clears the detail without sliding the panel in.
        if (goods != null)
        {
            ShowDetail();
        }
        Details.SetDetail(goods);
    }

    public void UpdateDetail()
    {
        if (MovingDetail.IsShow)
        {
            if (Details.Info == null)
            {
                MovingDetail.Hide();
            }
            else
            {
                // Re-fetches by id. If the manager no longer has the node, the detail slides to x
                // = -1000, hides, and is cleared.
                GoodsNode node = mySingleton<MyGoodsManager>.Instance.Get(Details.Info.Id);
                if (node == null)
                {
                    Vector3 target = MovingDetail.transform.localPosition;
                    target.x = -1000;
                    MovingDetail.MoveTo(target, MovingDetail.Hide, MovingDetail.transform.localPosition);
                    Details.SetDetail(null);
                }
                else 
                {
                    Details.SetDetail(node);
                }
            }
        }
    }

    public void ShowDetail()
    {
        // The detail slides in from x = -1000 while active, or moves straight to its origin
        // otherwise. In both cases the list is shown if it is not already.
        if (!MovingDetail.IsShow)
        {
            Vector3 pos = MovingDetail.transform.localPosition;
            pos.x = -1000;
            if (IsActived)
            {
                if (MovingList.IsShow)
                {
                    MovingDetail.MoveTo(MovingDetail.OriginPosition, null, pos);
                    MovingDetail.Show();
                }
                else
                {
                    MovingDetail.MoveTo(MovingDetail.OriginPosition, null, pos);
                    MovingDetail.Show();
                    ShowList();
                }
            }
            else
            {
                MovingDetail.MoveTo(MovingDetail.OriginPosition);
                MovingDetail.Show();
                ShowList();
            }
        }
    }

    public void ShowList()
    {
        if (!MovingList.IsShow)
        {
            if (IsActived)
            {
                // Next to the detail, the list slides from x = 1000 to its origin; on its own, it
                // moves to the center (zero).
                if (MovingDetail.IsShow)
                {
                    Vector3 pos = MovingList.transform.localPosition;
                    pos.x = 1000;
                    MovingList.MoveTo(MovingList.OriginPosition, null, pos);
                    MovingList.Show();
                }
                else 
                {
                    MovingList.MoveTo(Vector3.zero);
                    MovingList.Show();
                }
            }
            else
            {
                MovingList.MoveTo(MovingList.OriginPosition);
                MovingList.Show();
            }
        }
    }

    public void SwitchToEquipSubType(ushort subtype)
    {
        // Array.IndexOf returns -1 for a subtype missing from the table.
        TabGroup.SelectedIndex = Array.IndexOf(_EquipSubTypes, subtype);
    }

    public override void Dispose()
    {
        // Resets to tab 0 with an empty goods list. The UpdateList call then feeds the grid an
        // empty list, clearing it.
        _GoodsList = new List<GoodsNode>();
        TabGroup.SelectedIndex = 0;
        MovingDetail.Hide();
        MovingList.Hide();
        Details.SetDetail(null);
        base.Dispose();
        UpdateList();
        Goods.ManualUpdate();
    }

    void OnItemClick(UIGridItem item)
    {
        UIHeroEquipListItem ii = item as UIHeroEquipListItem;
        SetDetail(ii.GoodsData);
    }

    void OnTabChange(tk2dUIToggleButtonGroup group)
    {
        UpdateList();
    }

    protected override void _OnDisable()
    {
        base._OnDisable();
    }

    #region IGoodsModule Members

    public void UpdateGoodsModule()
    {
        // Updates are ignored while inactive, since _OnActived rebuilds everything on the next
        // open.
        if (!IsActived)
        {
            return;
        }
        RefreshList();
        UpdateList();
        UpdateDetail();
    }

    #endregion
}
