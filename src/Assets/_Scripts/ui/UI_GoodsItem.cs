/*
 * Draws one grid cell for an item: frame colour, icon, stack count, stars, a marker dot and
 * strengthen level, all from the item's config and state. DoSetData does all the drawing. It
 * returns early, leaving the cell as it was, when the data is not an item or has no config. A
 * click forwards the cell to the inherited OnClick handler and then redraws it.
 */
using UnityEngine;

public class UIGoodsItem : UIGridItem 
{
    public GameObject CornerMask;
    public tk2dSprite FragmentTag;
	public tk2dSprite Icon;
    public tk2dSprite Color;
	public tk2dTextMesh Count;
	public tk2dUIItem UIItem;
    public UIStars Stars;
    public tk2dSprite Toggle;
    public tk2dSprite TrackPoint;
    public tk2dTextMesh Strengthen;
    private GoodsNode _goods;
    string _colorPrefix;

	void Awake()
	{
		if(UIItem != null)
		{
            UIItem.OnClick+=OnGoodsClick;
		}
	}

	protected override void DoSetData(IGridDataHolder data)
	{
        _goods = data as GoodsNode;
        if (_goods == null)
        {
            return;
        }
        if (_goods.Config == null)
        {
            Debug.Log("物品配置不存在:" + _goods.TypeId);
            return;
        }

        // Fragments and soul stones use the fragment frame set and show the corner mask with their
        // own tag sprite. Hero cards and everything else use the equip frame set and hide the
        // mask.
        if (_goods.Config.type == GoodsType.Fragments)
        {
            _colorPrefix = "fragment_frame_";
            if (FragmentTag != null)
            {
                FragmentTag.SetSprite("fragment_tag");
            }
            if (CornerMask != null)
            {
                CornerMask.SetActive(true);
            }
        }
        else if (_goods.Config.type == GoodsType.SoulStones)
        {
            if (FragmentTag != null)
            {
                FragmentTag.SetSprite("equip_soulstone_tag");
            }
            _colorPrefix = "fragment_frame_";
            if (CornerMask != null)
            {
                CornerMask.SetActive(true);
            }
        }
        else if (_goods.Config.type == GoodsType.HeroCard)
        {
            _colorPrefix = "equip_frame_";
            if (CornerMask != null)
            {
                CornerMask.SetActive(false);
            }
        }
        else
        {
            _colorPrefix = "equip_frame_";
            if (CornerMask != null)
            {
                CornerMask.SetActive(false);
            }
        }

        // The frame sprite name is the prefix plus the numeric colour; for example, colour 3 on a
        // fragment gives fragment_frame_3.
        Color.SetSprite(_colorPrefix + (ushort)_goods.Config.color);
        //icon设置
        if (_goods.Config.type == GoodsType.SoulStones || _goods.Config.type == GoodsType.HeroCard)
        {
            // Soul stones and hero cards take their icon from the hero head atlas by bare icon
            // number at 0.8 scale. Other items use the goods atlas with an Item prefix at full
            // scale.
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(), string.Empty + _goods.Config.icon);
            Icon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }
        else
        {
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(), "Item" + _goods.Config.icon);
            Icon.transform.localScale = Vector3.one;
        }

        if (Count != null)
        {
            // A count is shown only for stacks above 1.
            if (_goods.Number > 1)
            {
                Count.text = _goods.Number.ToString();
                Count.gameObject.SetActive(true);
            }
            else
            {
                Count.gameObject.SetActive(false);
            }
        }

        if (Stars != null)
        {
            // Stars show Star minus 1 and hide when Star is 1 or less; for example, Star 3 shows 2
            // stars.
            Stars.SetValueWithoutAnimation(_goods.Star - 1);
			Stars.gameObject.SetActive(_goods.Star > 1);
        }

        if (TrackPoint != null)
        {
            // The marker flags a new equip, or a fragment whose recipe has max_count above 0.
            // Other types never show it.
            if (_goods.Config.type == GoodsType.Equip)
            {
                TrackPoint.gameObject.SetActive(mySingleton<MyGoodsManager>.Instance.IsNewEquip(_goods.Id));
            }
            else if (_goods.Config.type == GoodsType.Fragments)
            {
                ComposeConfig conf = mySingleton<MyGoodsManager>.Instance.GetComposeConfigByMaterialId(_goods.TypeId);
                TrackPoint.gameObject.SetActive(conf != null && conf.max_count > 0);
            }
            else
            {
                TrackPoint.gameObject.SetActive(false);
            }
        }

        if (Strengthen != null)
        {
            // A label such as +5 appears only for equips strengthened above 0.
            if (_goods.Config.type == GoodsType.Equip && _goods.Strengthen > 0)
            {
                Strengthen.text = "+" + _goods.Strengthen;
                Strengthen.gameObject.SetActive(true);
            }
            else
            {
                Strengthen.text = string.Empty;
                Strengthen.gameObject.SetActive(false);
            }
        }
	}

    public GoodsNode GoodsData
    {
        get { return _goods; }
    }

	/// <summary>
	/// The redraw runs only when a handler is attached, and after it, so the cell reflects any
	/// state the handler changed.
	/// </summary>
	void OnGoodsClick()
	{
		if(OnClick != null) 
		{
			OnClick(this);
			DoSetData(_goods);
		}
	}
}
