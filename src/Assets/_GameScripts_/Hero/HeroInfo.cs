/*
 * Holds the hero enums, the hero config bundle and HeroInfo, which pairs a HeroConfig with the
 * server's p_hero record and soul-stone counts. HeroInfo caches two attribute sets that
 * MyAttributesManager computes from the p_hero record. Dirty flags decide when to recompute them:
 * they are set by replacing heroData or by calling SetHeroDirty or SetEquipDirty, and each is
 * cleared on the next read of its property.
 */
using System.Collections.Generic;

/// <summary>
/// 英雄品质（颜色）
/// </summary>
public enum HeroColor
{
    None = 0,
    White = 1,
    Green = 2,
    Blue = 3,
    Purple = 4,
    Orange = 5,
}

/// <summary>
/// 英雄职业图标（精灵名 hero_type_N）
/// </summary>
public enum HeroCareer
{
    /// <summary>
    /// The N in the sprite name is the numeric value, so Mage gives hero_type_3.
    /// </summary>
    None = 0,
    Warrior = 1,
    Archer = 2,
    Mage = 3,
    Assassin = 4,
    Priest = 5,
}

/// <summary>
/// 英雄数据改变时需要刷新的界面
/// </summary>
public interface IHeroModule
{
    void UpdateHeroModule();
}

/// <summary>
/// heroes 配置组
/// </summary>
public class HeroConfigCollection
{
    public List<HeroConfig> HeroConfigList;
    public List<MonsterConfig> MonsterConfigList;
    public List<MonsterConfig> FirstMonsterList;
    public List<HeroGrowthConfig> HeroGrowthConfigList;
    public List<HeroStarUpgradeConfig> HeroStarUpgradeConfigList;
}

/// <summary>
/// 英雄：配置 + 服务器数据（未收集的英雄 heroData 为空、id 为负的配置id）
/// </summary>
public class HeroInfo : IGridDataHolder
{
    public int id;
    public HeroConfig heroConfig;

    /// <summary>
    /// 已有的灵魂石数量
    /// </summary>
    public int MaterialCurrent;
    /// <summary>
    /// 召唤或升星需要的灵魂石数量
    /// </summary>
    public int MaterialNeeded;

    private proto.p_hero _heroData;
    private readonly AttributePairs _finalAttrs = new AttributePairs();
    private readonly AttributePairs _equipAttrs = new AttributePairs();
    /// <summary>
    /// Both flags start true, so the first read of each property computes its values.
    /// </summary>
    private bool _heroDirty = true;
    private bool _equipDirty = true;

    public proto.p_hero heroData
    {
        get { return _heroData; }
        set
        {
            // Replacing the record invalidates both caches. Changing fields of the same p_hero
            // object does not, so SetHeroDirty or SetEquipDirty has to be called in that case.
            _heroData = value;
            _heroDirty = true;
            _equipDirty = true;
        }
    }

    /// <summary>
    /// 英雄的最终属性（服务器算好的，含装备）
    /// </summary>
    public AttributePairs FinalAttrs
    {
        get
        {
            if (_heroDirty)
            {
                // The same AttributePairs instance is refilled each time, so a reference a caller
                // already holds sees the new arrays after the next read.
                _heroDirty = false;
                mySingleton<MyAttributesManager>.Instance.GetHeroValues(_heroData, out _finalAttrs.attr_type, out _finalAttrs.attr_value);
            }
            return _finalAttrs;
        }
    }

    /// <summary>
    /// 身上装备加的属性（与 FinalAttrs 同序）
    /// </summary>
    public AttributePairs EquipAttrs
    {
        get
        {
            if (_equipDirty)
            {
                _equipDirty = false;
                // Same caching as FinalAttrs, but with its own flag, so equipment values are
                // recomputed independently.
                mySingleton<MyAttributesManager>.Instance.GetEquipValues(_heroData, out _equipAttrs.attr_type, out _equipAttrs.attr_value);
            }
            return _equipAttrs;
        }
    }

    /// <summary>
    /// Forces FinalAttrs to recompute on its next read without touching the equipment cache.
    /// </summary>
    public void SetHeroDirty()
    {
        _heroDirty = true;
    }

    public void SetEquipDirty()
    {
        _equipDirty = true;
    }
}
