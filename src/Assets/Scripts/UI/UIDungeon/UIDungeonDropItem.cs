/*
 * Shows one dungeon drop as a grid cell. DoSetData takes a GoodsConfig, picks the frame and tag
 * sprites by goods type, and loads the icon from the hero-head or goods atlas. It then hands the
 * same config to a tip popup. GetTips creates that tip on first use, parents it to this cell and
 * registers it with UIItem in Awake, so later DoSetData calls reuse the one instance.
 */
using UnityEngine;

public class UIDungeonDropItem : UIGridItem
{
	public GameObject CornerMask;
	public tk2dSprite FragmentTag;
	public tk2dSprite Icon;
	public tk2dSprite Color;
	public tk2dTextMesh Count;
	public tk2dUIItem UIItem;
	
	private GoodsConfig _goods;
	private string _colorPrefix = string.Empty;
	private GoodsTips _tips;
	
	void Awake()
	{
		GetTips().Register(UIItem);
	}
	
	private GoodsTips GetTips()
	{
		if (_tips == null)
		{
			_tips = UIFactory.Instance.CreateTipInstance<GoodsTips>(TipsType.tip_Goods);
			_tips.transform.parent = transform;
			_tips.transform.localPosition = new Vector3(0, 45);
		}
		return _tips;
	}
	
	protected override void DoSetData (IGridDataHolder data)
	{
		// A holder that is not a GoodsConfig leaves _goods null, so the cell is shown but keeps
		// its previous sprites and tip data.
		_goods = data as GoodsConfig;
		gameObject.SetActive(true);
		if (_goods == null)
		{
			return;
		}
		if (_goods.type == GoodsType.Fragments)
		{
			_colorPrefix = "fragment_frame_";
			FragmentTag.SetSprite("fragment_tag");
			CornerMask.gameObject.SetActive(true);
		}
		else if (_goods.type == GoodsType.SoulStones)
		{
            FragmentTag.SetSprite("equip_soulstone_tag");
            _colorPrefix = "fragment_frame_";
			CornerMask.gameObject.SetActive(true);
		}
		else
		{
			_colorPrefix = "equip_frame_";
			CornerMask.gameObject.SetActive(false);
		}
		// The frame name is the prefix plus the numeric color, e.g. a fragment whose color casts
		// to 3 gives fragment_frame_3.
		Color.SetSprite(_colorPrefix + (ushort)_goods.color);
		if (_goods.type == GoodsType.SoulStones)
		{
            Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetHeroHeadAtlas(),"" + _goods.icon);
            Icon.transform.localScale = new Vector3(0.77f, 0.77f, 1f);
		}
		else
		{
			Icon.SetSprite(mySingleton<MyResourceManager>.Instance.GetGoodsAtlas(),
				"Item" + _goods.icon);
			Icon.transform.localScale = Vector3.one;
		}
		if (Count != null)
		{
			Count.gameObject.SetActive(false);
		}
		GetTips().SetData(_goods);
	}
	
	public GoodsConfig GoodsConfig
	{
		get
		{
			return _goods;
		}
	}
}
