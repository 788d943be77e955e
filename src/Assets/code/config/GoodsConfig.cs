/*
 * Holds the goods item type definition and GoodsNode, one owned item instance. A node resolves its
 * GoodsConfig lazily through MyGoodsManager. It derives three attribute sets on demand: base
 * values come from the config, strengthen values come from MyAttributesManager, and both are
 * scaled by the star/colour upgrade multiple. Dirty flags cache each set until Init or the
 * SetDirty methods clear the cache, and final attributes are rebuilt from the other two.
 */
using System;
using System.Collections.Generic;
using proto;

/// <summary>
/// 物品配置的数据
/// </summary>
public class GoodsJSONData
{
	public List<GoodsConfig> goods;
}

[System.Serializable]
public class GoodsConfig : ITipData, IGridDataHolder
{
	public int id; //<Minimum="1">物品唯一ID</Minimum>
	public string name; //<MinLength="1">物品名称</MinLength>
	public GoodsColor color; //<EnumValue="GoodsColor">物品品质</EnumValue>
	public GoodsType type; //<EnumValue="GoodsType">物品类型</EnumValue>
	public int subtype; //<EnumValue="SubType">物品子类型</EnumValue>
	public int icon; //<Minimum="1">图片id</Minimum>
	public string desc; //<MinLength="1">功能描述</MinLength>
	public List<int> attr_type;
	public List<int> attr_value; //<MinLength="1">属性加成</MinLength>
	public int other_data; //<Minimum="-1">extraConfig,if type=6,this means hero_id</Minimum>
	public int is_sell; //<RegularExpression="0|1">0:不可以卖,1:可以卖</RegularExpression>
	public int sell_type; //<RegularExpression="1|2|3">cointype:1,coin|2,hongbao|3,hcoin</RegularExpression>
	public int price; //<Minimum="0">price</Minimum>
	public int lv; //<Minimum="0">support coin compose default:0</Minimum>
	public int exp;
	public int max_overlap; //<Minimum="0">装备用来表示可用个数 其他表示堆叠上限</Minimum>
	public string attr_desc;
}

public class GoodsNode : IGridDataHolder
{
	public int Id;
	public int TypeId;
	public int Number;
	public int Strengthen;
	public int Star;
	public int Exp;
    public int HeroID;

    private GoodsConfig _Config;
	/// <summary>
	/// Each attribute set has a matching dirty flag below; all start dirty, so the first property
	/// read computes them.
	/// </summary>
	private AttributePairs _strengthenedAttrs = new AttributePairs();
	private AttributePairs _baseAttrs = new AttributePairs();
	private AttributePairs _finalAttrs = new AttributePairs();

	private bool _stren_attr_dirty = true;
	private bool _final_attr_dirty = true;
	private bool _base_attr_dirty = true;

    public HeroInfo LocateHero
    {
        get
        {
            return mySingleton<MyHeroManager>.Instance.getHeroInfo(HeroID);
        }
    }

	private void MakeStrens()
	{
		if (_stren_attr_dirty)
		{
			// The flag is cleared before computing, so a call made during the computation sees the
			// cached set and does not recompute.
			_stren_attr_dirty = false;
			mySingleton<MyAttributesManager>.Instance.GetStrengthenValues(this, out _strengthenedAttrs.attr_type, out _strengthenedAttrs.attr_value); 
			var goodsUpgradeConfig = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(Config.color, Star);
			_strengthenedAttrs.Multiple(goodsUpgradeConfig.multiple, 3, 1);
		}
	}

	private void MakeBase()
	{
		if (_base_attr_dirty)
		{
			_base_attr_dirty = false;
			// ToArray copies the config lists, so the in-place Multiple below scales only this
			// node's values and leaves the shared config untouched.
			_baseAttrs.attr_type = Config.attr_type.ToArray(); 
			_baseAttrs.attr_value = Config.attr_value.ToArray(); 
			var goodsUpgradeConfig = mySingleton<MyAttributesManager>.Instance.GetGoodsUpgradeConfig(Config.color, Star);
			_baseAttrs.Multiple(goodsUpgradeConfig.multiple, 3, 1);
		}
	}

    private void MakeFinals()
    {
        if (_final_attr_dirty)
        {
            _final_attr_dirty = false;
			// Base and strengthen are refreshed first, because the final set is built from their
			// current values.
			MakeBase();
			MakeStrens();
            // The type array is shared with the base set, but the values are cloned, so the Add
            // below does not change BaseAttrs.
            _finalAttrs.attr_type = _baseAttrs.attr_type;
            _finalAttrs.attr_value = _baseAttrs.attr_value.Clone() as int[];
			_finalAttrs.Add(_strengthenedAttrs);
        }
    }

	public AttributePairs StrengthenedAttrs
	{
		get
		{
			MakeStrens();
			return _strengthenedAttrs;
		}
	}
	public AttributePairs FinalAttrs
	{
		get
		{
			MakeFinals();
			return _finalAttrs;
		}
	}

	public AttributePairs BaseAttrs
    {
        get
        {
            MakeBase();
            return _baseAttrs;
        }
    }

	/// <summary>
	/// 如果装备属性依赖于strengthen属性,则必须调用此接口来wm告属性发生变化。
	/// </summary>
	public void SetStrengthenDirty()
	{
		// Base values do not depend on strengthen, so only the strengthen and final caches are
		// invalidated here.
		_stren_attr_dirty = true;
		_final_attr_dirty = true;
	}
	public void SetBaseDirty()
	{
		_stren_attr_dirty = true;
		_final_attr_dirty = true;
		_base_attr_dirty = true;
	}

	public GoodsConfig Config
	{
		get
		{
			// A null lookup result is not cached, so an unknown TypeId is looked up again on every
			// access.
			if (null == _Config)
			{
				_Config = mySingleton<MyGoodsManager>.Instance.GetGoodsConfig(TypeId);
			}
			return _Config;
		}
		set
		{
			_Config = value;
		}
	}

	public GoodsNode Clone()
	{
		// The clone shares the same GoodsConfig reference and copies the value fields into a fresh
		// node.
		return new GoodsNode().Init(Id, TypeId, Number, Strengthen, Star, Exp, Config, HeroID);
	}

	public GoodsNode Init(int id, int type_id, int number, int strengthen, int star, int exp, GoodsConfig config, int hero_id = -1)
	{
		// Every cache is marked dirty so that a reused or updated node recomputes its attributes
		// from the new star and config.
		_stren_attr_dirty = true;
		_base_attr_dirty = true;
        _final_attr_dirty = true;

		Id = id;
		TypeId = type_id;
		Number = number;
		Strengthen = strengthen;
		Star = star;
		_Config = config;
		Exp = exp;
        // The default of -1 leaves the existing HeroID in place; any value of 0 or more overwrites
        // it.
        if(hero_id >= 0)
            HeroID = hero_id;
		return this;
	}
}
