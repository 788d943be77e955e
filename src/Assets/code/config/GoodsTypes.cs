using System.Collections.Generic;

/// <summary>
/// 物品类型（All 只用于背包页签）
/// </summary>
public enum GoodsType
{
	All = 0,
	Equip = 1,
	Fragments = 2,
	Consumable = 3,
	Scrolls = 4,
	SoulStones = 5,
	HeroCard = 6,
}

/// <summary>
/// 物品品质（颜色）
/// </summary>
public enum GoodsColor
{
	None = 0,
	White = 1,
	Green = 2,
	Blue = 3,
	Purple = 4,
	Orange = 5,
}

/// <summary>
/// 物品所在位置
/// </summary>
public enum GoodsLocation
{
	Backpack = 1,
}

/// <summary>
/// 装备子类型（物品配置的 subtype）
/// </summary>
public enum EquipType
{
	Weapon = 10,
	Armor = 11,
	Helmet = 12,
	Shoes = 13,
	Accessory = 14,
	Talisman = 15,
}

/// <summary>
/// 物品数据改变时需要刷新的界面
/// </summary>
public interface IGoodsModule
{
	void UpdateGoodsModule();
}

/// <summary>
/// goods 配置组
/// </summary>
public class GoodsConfigCollection
{
	public List<GoodsConfig> GoodsConfigList;
	public List<ComposeConfig> ComposeConfigList;
	public List<GoodsUpgradeConfig> GoodsUpgradeConfigList;
	public List<StrengthenNode> StrengthenConfigList;
}
