/*
 * Defines the records for skills, skill levels, effects and unlocks, and a singleton that indexes
 * them from the "skills" config collection. Initialize links each level record to its skill and
 * effects, and the lookup and battle methods call it first. The manager also refills the player's
 * skill points from server time. In battle it chooses skill targets by side, distance or health
 * ratio, checks whether an enemy is within trigger range, and creates buffs for state effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能类型（SkillConfig.type）
/// </summary>
public enum SkillType
{
    Single = 1,         //单体
    Aoe = 2,            //群体
    Arrows = 3,         //弓箭
    ArrowRain = 4,      //箭雨
    Cannon = 5,         //投石
    Shockwave = 6,      //震荡波（不判断距离）
    Clocked = 7,        //旋转
    AOE = 8,            //全屏（不判断距离）
    Passive = 9,        //被动
    Halo = 11,          //光环
    Opening = 12,       //开场技能
    Trigger = 14,       //碰撞触发
}

/// <summary>
/// 技能效果的生效方式（SkillConfig.effect_sxfs）
/// </summary>
public enum SkillEffectType
{
    SameTime = 0,       //同时生效
    OneByOne = 1,       //依次生效
    SameTimeNTimes = 2, //同时生效N次
}

/// <summary>
/// 技能配置
/// </summary>
[Serializable]
public class SkillConfig
{
    public int id;
    public string name;
    public int icon;
    public string desc;
    public int type;                //SkillType
    public int is_big;              //2: 有冷却的技能
    public float cd;                //冷却时间（秒）
    public int cont_skill;          //连续技能数量
    public float att_area_region;   //攻击距离
    public int hurt_type;           //1: 物理 2: 技能
    public int target_again_find;   //1: 命中时重新寻找目标
    public int target_num;          //目标数量，0为全部
    public int skill_break;         //造成最大血量的百分比以上的伤害时打断受击者
    public int baodian;             //爆点效果 1或2
    public int obj;                 //目标：1敌方 2己方 3自己
    public int attack_interval;     //效果间隔（毫秒）
    public int special_effects;     //1: 特效跟随施放者
    public int effect_sxfs;         //SkillEffectType
    public int att_times;           //同时生效N次的次数
    public int skill_class;         //弓箭的种类
}

/// <summary>
/// 技能效果：伤害、治疗、减怒或状态
/// </summary>
[Serializable]
public class EffectConfigInfo
{
    public const int TYPE_DAMAGE = 1;
    public const int TYPE_HEAL = 2;
    public const int TYPE_SUBMP = 3;
    public const int TYPE_STATE = 4;

    public int eff_id;
    public int type;
    public int state;   //State（类型为状态时）
    public int value;   //伤害、治疗为攻击力百分比；状态为参数
    public int add;     //固定值
    public int rate;    //触发几率（万分比），0为必定
    public int time;    //持续时间（毫秒）
    public int param;   //额外参数：属性类型、跳数间隔（毫秒）、高度
}

/// <summary>
/// 技能等级配置：技能升级链（next_id）、升级要求，以及解析后的技能配置和效果
/// </summary>
[Serializable]
public class SkillLvConfigInfo
{
    public int id;
    public int skill_id;
    public int lv;
    public int next_id;
    public int player_lv;
    public int coin;
    public int add_state_id;
    public int[] effect_ids;

    [NonSerialized]
    public SkillConfig config;
    [NonSerialized]
    public EffectConfigInfo add_state;
    [NonSerialized]
    public List<EffectConfigInfo> effects;
}

/// <summary>
/// 技能位的解锁条件
/// </summary>
[Serializable]
public class SkillUnlockConfig
{
    public int slot;
    public int player_lv;
    public int hero_lv;
}

/// <summary>
/// skills 配置组
/// </summary>
public class SkillConfigCollection
{
    public List<SkillConfig> SkillConfigList;
    public List<SkillLvConfigInfo> SkillLvConfigList;
    public List<EffectConfigInfo> EffectConfigList;
    public List<SkillUnlockConfig> SkillUnlockConfigList;
}

/// <summary>
/// 技能管理器：技能配置、技能点恢复、战斗中的目标选择和状态创建
/// </summary>
public class MySkillManager : mySingleton<MySkillManager>
{
    public const string CollectionName = "skills";

    private bool _initialized;
    private readonly Dictionary<int, SkillConfig> _skills = new Dictionary<int, SkillConfig>();
    private readonly Dictionary<int, SkillLvConfigInfo> _skillLvs = new Dictionary<int, SkillLvConfigInfo>();
    private readonly Dictionary<int, EffectConfigInfo> _effects = new Dictionary<int, EffectConfigInfo>();
    private readonly Dictionary<int, SkillUnlockConfig> _unlocks = new Dictionary<int, SkillUnlockConfig>();

    public void Initialize()
    {
        // _initialized is set only after a collection is found, so calls made before the config is
        // available return early and try again on the next call.
        if (_initialized)
        {
            return;
        }
        SkillConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<SkillConfigCollection>(CollectionName);
        if (collection == null)
        {
            return;
        }
        _initialized = true;
        // Skills and effects are indexed before the level records because each level record looks
        // both of them up below; when an id repeats, the last entry is kept.
        if (collection.SkillConfigList != null)
        {
            foreach (SkillConfig config in collection.SkillConfigList)
            {
                _skills[config.id] = config;
            }
        }
        if (collection.EffectConfigList != null)
        {
            foreach (EffectConfigInfo effect in collection.EffectConfigList)
            {
                _effects[effect.eff_id] = effect;
            }
        }
        if (collection.SkillUnlockConfigList != null)
        {
            foreach (SkillUnlockConfig unlock in collection.SkillUnlockConfigList)
            {
                _unlocks[unlock.slot] = unlock;
            }
        }
        if (collection.SkillLvConfigList != null)
        {
            foreach (SkillLvConfigInfo info in collection.SkillLvConfigList)
            {
                SkillConfig config;
                if (!_skills.TryGetValue(info.skill_id, out config))
                {
                    // A level whose skill id is unknown gets a placeholder config with only its id
                    // set, so info.config is never null. Its other fields are zero, which
                    // FindSkillTarget treats as an enemy-targeting skill with zero range.
                    config = new SkillConfig { id = info.skill_id };
                }
                info.config = config;
                // add_state falls back to an empty effect, and effect ids with no config are
                // skipped, so the effects list holds only known effects.
                info.add_state = GetEffectConfig(info.add_state_id) ?? new EffectConfigInfo();
                info.effects = new List<EffectConfigInfo>();
                if (info.effect_ids != null)
                {
                    foreach (int effectId in info.effect_ids)
                    {
                        EffectConfigInfo effect = GetEffectConfig(effectId);
                        if (effect != null)
                        {
                            info.effects.Add(effect);
                        }
                    }
                }
                _skillLvs[info.id] = info;
            }
        }
    }

    public SkillLvConfigInfo GetSkillConfig(int id)
    {
        Initialize();
        SkillLvConfigInfo info;
        _skillLvs.TryGetValue(id, out info);
        return info;
    }

    /// <summary>
    /// Unlike the other lookups, this one does not call Initialize, so it finds nothing until
    /// Initialize has loaded the collection.
    /// </summary>
    public EffectConfigInfo GetEffectConfig(int effId)
    {
        EffectConfigInfo info;
        _effects.TryGetValue(effId, out info);
        return info;
    }

    #region 技能点
    /// <summary>
    /// 技能点恢复间隔（秒），game配置skill_point_interval
    /// </summary>
    public int SKILL_POINT_INTERVAL
    {
        // The value is read from the game config on every access, and a missing or non-numeric
        // value gives 300.
        get { return GetGameConfigInt("skill_point_interval", 300); }
    }

    /// <summary>
    /// 技能点上限，game配置skill_point_max
    /// </summary>
    public int MAX_SKILL_POINT
    {
        get { return GetGameConfigInt("skill_point_max", 10); }
    }

    private static int GetGameConfigInt(string key, int defaultValue)
    {
        int value;
        if (int.TryParse(mySingleton<MyConfigManager>.Instance.GetGameConfig(key), out value))
        {
            return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// 按服务器时间恢复技能点（每个间隔恢复一点，直到上限）
    /// </summary>
    public void UpdateSkillPoint()
    {
        PlayerInfo player = mySingleton<PlayerInfo>.Instance;
        int interval = SKILL_POINT_INTERVAL;
        int max = MAX_SKILL_POINT;
        if (interval <= 0)
        {
            return;
        }
        // While the player is at the cap, the timestamp keeps moving to the current time, so
        // regeneration starts a full interval after points drop below the cap.
        if (player.skill_point >= max)
        {
            player.skill_point_last_time = ServerTime.Time;
            return;
        }
        int passed = ServerTime.Time - player.skill_point_last_time;
        if (passed >= interval)
        {
            // Whole elapsed intervals are added, limited by the cap. For example, with an interval
            // of 300 and a max of 10: 7 points and 700 s passed give 2 intervals and 9 points, and
            // the last time moves forward by 600, so the leftover 100 s count toward the next
            // point. If the cap is reached, the time resets to the current time.
            int points = passed / interval;
            int add = Mathf.Min(points, max - player.skill_point);
            player.skill_point += add;
            player.skill_point_last_time = player.skill_point >= max
                ? ServerTime.Time
                : player.skill_point_last_time + points * interval;
        }
    }

    /// <summary>
    /// 技能位（从1开始）解锁需要的玩家等级和英雄等级
    /// </summary>
    public void GetSkillUnlockConfig(int slot, out int playerLevel, out int heroLevel)
    {
        Initialize();
        SkillUnlockConfig config;
        if (_unlocks.TryGetValue(slot, out config))
        {
            playerLevel = config.player_lv;
            heroLevel = config.hero_lv;
        }
        else
        {
            // A slot with no config needs level 0 for both.
            playerLevel = 0;
            heroLevel = 0;
        }
    }
    #endregion

    #region 战斗
    /// <summary>
    /// 技能的目标：obj为1时是group的对方（敌人，隐身的不算），2时是group自己一方，3时是施放者自己。
    /// 敌人按距离由近到远，己方按剩余血量比例由低到高，取target_num个（0为全部）。
    /// </summary>
    public ArrayList FindSkillTarget(Hero hero, int skillId, int group)
    {
        ArrayList result = new ArrayList();
        SkillLvConfigInfo info = GetSkillConfig(skillId);
        if (hero == null || info == null)
        {
            return result;
        }
        SkillConfig config = info.config;
        // obj 3 targets only the caster, and only while the caster is alive.
        if (config.obj == 3)
        {
            if (!hero.IsDy)
            {
                result.Add(hero);
            }
            return result;
        }

        // Any obj value other than 2 or 3, including 0, selects the opposite side, and a group
        // that is not Left maps to Left.
        bool enemy = config.obj != 2;
        int side = enemy ? (group == (int)BattleGroup.Left ? (int)BattleGroup.Right : (int)BattleGroup.Left) : group;
        List<Hero> pool = mySingleton<MyBattleManager>.Instance.GetHeroListByGroup((ushort)side);

        List<Hero> candidates = new List<Hero>();
        foreach (Hero unit in pool)
        {
            if (unit == null || unit.IsDy)
            {
                continue;
            }
            // Disappeared units are skipped only when they are enemies; allies in that state can
            // still be chosen.
            if (enemy && unit.IsDisappear())
            {
                continue;
            }
            candidates.Add(unit);
        }

        Vector3 position = hero.DefaultPosition;
        if (enemy)
        {
            // Enemies are sorted by horizontal distance and allies by remaining hp ratio, lowest
            // first. List.Sort is not stable, so ties may come out in any order.
            candidates.Sort((a, b) => Mathf.Abs(a.DefaultPosition.x - position.x).CompareTo(Mathf.Abs(b.DefaultPosition.x - position.x)));
        }
        else
        {
            candidates.Sort((a, b) => HpRate(a).CompareTo(HpRate(b)));
        }

        int count = config.target_num > 0 ? Mathf.Min(config.target_num, candidates.Count) : candidates.Count;
        // Example with a range of 200: when target_num is 2 and the nearest enemies are 250 and
        // 300 away, the first is still taken and the loop stops at the second. When target_num is
        // 0, the enemy at 250 fails at once and nothing is returned. Allies are never checked
        // against the range.
        for (int i = 0; i < count; i++)
        {
            //多个敌人只取攻击距离内的；最近的一个总在，施放者按它走位；范围技能(target_num为0)只取距离内的
            if ((i > 0 || config.target_num == 0) && enemy && Mathf.Abs(candidates[i].DefaultPosition.x - position.x) > config.att_area_region)
            {
                break;
            }
            result.Add(candidates[i]);
        }
        return result;
    }

    private static float HpRate(Hero hero)
    {
        int max = hero.heroFightInfo.hpMax;
        // Hp divided by hpMax, so 300 of 1200 gives 0.25; a max of zero or less is treated as full
        // health.
        return max > 0 ? (float)hero.Hp / max : 1f;
    }

    /// <summary>
    /// 碰撞触发技能：有敌人进入技能的攻击距离
    /// </summary>
    public bool FindTriggerTarget(Hero hero, int skillId)
    {
        SkillLvConfigInfo info = GetSkillConfig(skillId);
        if (hero == null || info == null || hero.IsDy)
        {
            return false;
        }
        // This uses the hero's own group with no charm swap, unlike CurrentGroup in the skill
        // effects.
        ushort side = hero.group == (ushort)BattleGroup.Left ? (ushort)BattleGroup.Right : (ushort)BattleGroup.Left;
        foreach (Hero unit in mySingleton<MyBattleManager>.Instance.GetHeroListByGroup(side))
        {
            if (unit == null || unit.IsDy || unit.IsDisappear())
            {
                continue;
            }
            // Returns true as soon as any living enemy that has not disappeared is within
            // att_area_region horizontally, the boundary included.
            if (Mathf.Abs(unit.DefaultPosition.x - hero.DefaultPosition.x) <= info.config.att_area_region)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 按效果编号创建状态（效果不是状态时为null）
    /// </summary>
    public IBuff CraeateBuff(int effId)
    {
        Initialize();
        EffectConfigInfo effect = GetEffectConfig(effId);
        // Unknown ids and effects whose state is zero or negative give null; every other effect
        // gives a new Buff.
        if (effect == null || effect.state <= 0)
        {
            return null;
        }
        return new Buff();
    }
    #endregion
}
