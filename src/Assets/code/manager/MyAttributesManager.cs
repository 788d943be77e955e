/*
 * Holds attribute arithmetic and lookups for heroes and equipment. AttributePairs keeps two
 * parallel arrays of attribute type and value, and it supports scaling them and merging them by
 * type. MyAttributesManager lazily indexes the star-upgrade and strengthen rules from the goods
 * config collection under a packed long key. It also reads hero stats as types 1..13, sums the
 * FinalAttrs of equipped goods onto that list, and formats attribute names through the language
 * table.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 属性对：属性类型和数值同序排列
/// </summary>
public class AttributePairs
{
	public int[] attr_type = new int[0];
	public int[] attr_value = new int[0];

	/// <summary>
	/// 所有数值乘以定点倍率：value * multiple / 10^digits；原值为正时结果至少为min
	/// </summary>
	public void Multiple(int multiple, int digits, int min)
	{
		if (attr_value == null)
			return;
		// divisor is 10^digits, so digits 3 gives 1000. With multiple 1500, a value of 200 becomes
		// 200*1500/1000 = 300, and the long math keeps value*multiple from overflowing int.
		long divisor = 1;
		for (int i = 0; i < digits; i++)
			divisor *= 10;
		for (int i = 0; i < attr_value.Length; i++)
		{
			int value = attr_value[i];
			// Zero and negative values are left as they are, so min only lifts positive values
			// that scale down below it.
			if (value <= 0)
				continue;
			int result = (int)((long)value * multiple / divisor);
			attr_value[i] = Math.Max(min, result);
		}
	}

	/// <summary>
	/// 按属性类型累加另一组属性（本组没有的类型追加在后面）
	/// </summary>
	public void Add(AttributePairs other)
	{
		if (other == null || other.attr_type == null || other.attr_value == null)
			return;
		if (attr_type == null)
			attr_type = new int[0];
		if (attr_value == null)
			attr_value = new int[attr_type.Length];
		// The loop stops at the shorter of the other set's two arrays, so an unpaired trailing
		// type or value is ignored.
		for (int i = 0; i < other.attr_type.Length && i < other.attr_value.Length; i++)
		{
			int type = other.attr_type[i];
			if (type <= 0)
				continue;
			int index = Array.IndexOf(attr_type, type);
			if (index < 0)
			{
				// A type this set lacks is appended to the end of both arrays, so existing entries
				// keep their positions.
				index = attr_type.Length;
				Array.Resize(ref attr_type, index + 1);
				Array.Resize(ref attr_value, index + 1);
				attr_type[index] = type;
			}
			attr_value[index] += other.attr_value[i];
		}
	}
}

/// <summary>
/// 装备升星规则：升到 star 星需要的经验 num、花费的金币 consume_value，
/// 以及该星级属性的倍率 multiple（千分比，1000 为一倍）
/// </summary>
[Serializable]
public class GoodsUpgradeConfig
{
	public GoodsColor color;
	public int star;
	public int num;
	public int consume_value;
	public int multiple;
}

/// <summary>
/// 装备强化规则：某子类型、某品质的装备强化到 level 级花费的金币 coin，
/// 以及该级时基础属性的加成 rate（千分比，累计）
/// </summary>
[Serializable]
public class StrengthenNode
{
	public int subtype;
	public GoodsColor color;
	public int level;
	public int coin;
	public int rate;
}

/// <summary>
/// 属性管理器：属性名称和数值的描述，英雄和装备的属性计算
/// </summary>
public class MyAttributesManager : mySingleton<MyAttributesManager>
{
	/// <summary>
	/// 英雄属性的类型（1起），与 p_hero 的字段对应
	/// </summary>
	private static readonly Func<proto.p_hero, int>[] _heroAttrGetters = new Func<proto.p_hero, int>[]
	{
		null,
		h => h.hp,
		h => h.phy_att,
		h => h.mag_att,
		h => h.phy_def,
		h => h.mag_def,
		h => h.phy_break,
		h => h.mag_break,
		h => h.crit,
		h => h.crit_avoid,
		h => h.dodge,
		h => h.hit,
		h => h.hp_recover,
		h => h.energy_recover,
	};

	private bool _initialized = false;
	private readonly Dictionary<long, GoodsUpgradeConfig> _upgradeConfigs = new Dictionary<long, GoodsUpgradeConfig>();
	private readonly Dictionary<long, StrengthenNode> _strengthenNodes = new Dictionary<long, StrengthenNode>();

	public void Initialize()
	{
		// _initialized is set before the collection is fetched, so if the collection is missing
		// the maps stay empty and lookups return null without trying again.
		if (_initialized)
			return;
		_initialized = true;
		GoodsConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<GoodsConfigCollection>("goods");
		if (collection == null)
			return;
		if (collection.GoodsUpgradeConfigList != null)
		{
			foreach (GoodsUpgradeConfig config in collection.GoodsUpgradeConfigList)
			{
				// Upgrade rules ignore subtype and use 0 in the key; a later entry with the same
				// color and star replaces an earlier one.
				_upgradeConfigs[Key(0, (int)config.color, config.star)] = config;
			}
		}
		if (collection.StrengthenConfigList != null)
		{
			foreach (StrengthenNode node in collection.StrengthenConfigList)
			{
				_strengthenNodes[Key(node.subtype, (int)node.color, node.level)] = node;
			}
		}
	}

	private static long Key(int subtype, int color, int level)
	{
		// Packs subtype above bit 40, color (16 bits) at bit 24 and level (24 bits) at the bottom.
		// For example, subtype 10, color 3 and level 5 give (10<<40)|(3<<24)|5.
		return ((long)subtype << 40) | ((long)(color & 0xffff) << 24) | (uint)(level & 0xffffff);
	}

	/// <summary>
	/// 装备升到 star 星的规则（没有则为空）
	/// </summary>
	public GoodsUpgradeConfig GetGoodsUpgradeConfig(GoodsColor color, int star)
	{
		Initialize();
		GoodsUpgradeConfig config = null;
		_upgradeConfigs.TryGetValue(Key(0, (int)color, star), out config);
		return config;
	}

	/// <summary>
	/// 装备强化到 level 级的规则（没有则为空）
	/// </summary>
	public StrengthenNode GetStrengthenNode(int subtype, GoodsColor color, int level)
	{
		Initialize();
		StrengthenNode node = null;
		_strengthenNodes.TryGetValue(Key(subtype, (int)color, level), out node);
		return node;
	}

	/// <summary>
	/// 装备强化加的属性，与物品配置的 attr_type 同序
	/// </summary>
	public void GetStrengthenValues(GoodsNode goods, out int[] types, out int[] values)
	{
		GoodsConfig config = goods.Config;
		types = config.attr_type != null ? config.attr_type.ToArray() : new int[0];
		values = new int[types.Length];
		// Strengthen 0 or a missing rule leaves every value at 0, while the types still match the
		// config.
		StrengthenNode node = goods.Strengthen > 0 ? GetStrengthenNode(config.subtype, config.color, goods.Strengthen) : null;
		if (node == null || config.attr_value == null)
			return;
		for (int i = 0; i < values.Length && i < config.attr_value.Count; i++)
		{
			if (types[i] > 0 && config.attr_value[i] > 0)
			{
				// The bonus is the base value times rate per thousand, with a floor of 1. A base
				// of 120 at rate 250 gives 30; a base of 3 at rate 100 gives 0.3, which becomes 1.
				values[i] = Math.Max(1, (int)((long)config.attr_value[i] * node.rate / 1000));
			}
		}
	}

	/// <summary>
	/// 英雄的各项属性（类型 1..N）
	/// </summary>
	public void GetHeroValues(proto.p_hero hero, out int[] types, out int[] values)
	{
		// Slot 0 of the getter table is null, so types run 1..13 and a null hero yields all zeros.
		int count = _heroAttrGetters.Length - 1;
		types = new int[count];
		values = new int[count];
		for (int i = 0; i < count; i++)
		{
			types[i] = i + 1;
			values[i] = hero != null ? _heroAttrGetters[i + 1](hero) : 0;
		}
	}

	/// <summary>
	/// 英雄身上装备加的属性，与 GetHeroValues 同序
	/// </summary>
	public void GetEquipValues(proto.p_hero hero, out int[] types, out int[] values)
	{
		AttributePairs sum = new AttributePairs();
		// Starting from the zeroed hero type list keeps types 1..13 in GetHeroValues order;
		// equipment types outside that range are appended after them.
		GetHeroValues(null, out sum.attr_type, out sum.attr_value);
		if (hero != null && hero.equips != null)
		{
			foreach (proto.p_hero_equip equip in hero.equips)
			{
				// Empty slots (id 0 or less) and goods not found in MyGoodsManager add nothing.
				if (equip == null || equip.id <= 0)
					continue;
				GoodsNode goods = mySingleton<MyGoodsManager>.Instance.Get(equip.id);
				if (goods != null && goods.Config != null)
				{
					sum.Add(goods.FinalAttrs);
				}
			}
		}
		types = sum.attr_type;
		values = sum.attr_value;
	}

	/// <summary>
	/// 属性名称（语言表 attr_类型）
	/// </summary>
	public string DescribeAttribute(int type)
	{
		return mySingleton<MyLanguageManager>.Instance.GetSysText("attr_" + type);
	}

	/// <summary>
	/// 按格式描述属性：{0} 名称，{1} 数值
	/// </summary>
	public string DescribeAttribute(int type, int value, string format)
	{
		return string.Format(format, DescribeAttribute(type), DescribeAttributeValue(type, value));
	}

	/// <summary>
	/// 按格式描述属性：{0} 名称，{1} 数值，{2} 附加值
	/// </summary>
	public string DescribeAttribute(int type, string value, int append, string format)
	{
		return string.Format(format, DescribeAttribute(type), value, DescribeAttributeValue(type, append));
	}

	/// <summary>
	/// 属性数值的文字
	/// </summary>
	public string DescribeAttributeValue(int type, int value)
	{
		return value.ToString();
	}
}
