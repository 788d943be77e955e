/*
 * Plain configuration records for heroes, monsters, hero level growth and hero star upgrades. Each
 * of the four list classes wraps one List field of entries. The [Serializable] entry classes hold
 * only public fields and have no behaviour of their own.
 */
using System;
using System.Collections.Generic;

public class HeroConfigList
{
    public List<HeroConfig> heros;
}

public class MonsterConfigList
{
    public List<MonsterConfig> mons;
}

public class HeroGrowthList
{
    public List<HeroGrowthConfig> rules;
}

public class HeroStarUpgradeList
{
    public List<HeroStarUpgradeConfig> rules;
}

/// <summary>
/// Each entry pairs a star level with a MoneyType and an integer amount.
/// </summary>
[Serializable]
public class HeroStarUpgradeConfig
{
    public int star;
    public MoneyType type;
    public int value;
}

/// <summary>
/// One row per level and HeroColor, giving the exp, hp and att values for that combination.
/// </summary>
[Serializable]
public class HeroGrowthConfig
{
    public int lv;
    public int exp;
    public HeroColor color;
    public int hp;
    public int att;
}

/// <summary>
/// Carries most of the same combat stat fields as HeroConfig, plus lv, exp, boss_type, drop_id and
/// energy_init. It declares no members for IGridDataHolder.
/// </summary>
[Serializable]
public class MonsterConfig : IGridDataHolder
{
    public int id;
    public string name;
    public int icon;
    public int lv;
    public int exp;
    public int seq;
    public HeroColor color;
    public int row;
    public int hp;
    public int phy_att;
    public int mag_att;
    public int phy_def;
    public int mag_def;
    public int phy_break;
    public int mag_break;
    public int crit;
    public int crit_avoid;
    public int dodge;
    public int hit;
    public int hp_recover;
    public int energy_recover;
    public int att_speed;
    /// <summary>
    /// 1: 普通怪 2：精英怪（属于Boss）3： 大Boss（属于Boss）
    /// 对应MonsterBossType里面的
    /// </summary>
    public int boss_type;		//    1: 普通怪 2：精英怪（属于Boss）3： 大Boss（属于Boss）
    public int speed;
    public int drop_id;
    public int[] skills;
    public int att_type;
    public int star_goods;
    public int star;
    public int skill_first;
    public string effect_id;
    public string sound_effect;
    public int energy_init;
    public string desc;
}

[Serializable]
public class HeroConfig
{
    public int id;
    public string name;
    public int icon;
    public int career;
    public HeroCareer cicon;
    public int seq;
    public HeroColor color;
    public int row;
    public int hp;
    public int phy_att;
    public int mag_att;
    public int phy_def;
    public int mag_def;
    public int phy_break;
    public int mag_break;
    public int crit;
    public int crit_avoid;
    public int dodge;
    public int hit;
    public int hp_recover;
    public int energy_recover;
    public int att_speed;
    public int speed;
    public int[] skills;
    public int att_type;
    public int star;
    public int star_goods;
    public int[] materials;
    public string desc;
    public string desc2;
    public int skill_first;
    public string effect_id;
    public string sound_effect;
}
