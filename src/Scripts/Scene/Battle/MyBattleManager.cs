/*
 * Holds the state of the current battle and its combat rules. EnterBattleScene clears the damage
 * map and both hero lists, then shows a loading panel that runs a preload task built from
 * de-duplicated unit icon, effect and background lists. GetFirstBattleTask sets the first-battle
 * type, dungeon and units from config but only builds that task. CalculateDamage folds a skill's
 * effects into one number and kind using MyRandom, whose seed can be fixed so a replay repeats the
 * same rolls. ApplySkill hands that result to the target.
 */
using System.Collections;
using System.Collections.Generic;
using Misc.Core.Tasks;
using UnityEngine;
using proto;

/// <summary>
/// 战斗类型（与服务器的battle_type和布阵类型一致）
/// </summary>
public enum BattleType
{
    Kong = 0,
    Normal = 1,
    First = 2,
    Arena = 3,
    Tower = 4,
    ArenaChallenge = 5,
    ArenaRecord = 6,
    ArenaDefend = 7,
}

/// <summary>
/// 阵营：左边为己方，右边为敌方
/// </summary>
public enum BattleGroup
{
    Left = 1,
    Right = 2,
}

public enum BattleResult
{
    Fail = 0,
    Win = 1,
}

/// <summary>
/// 战斗背景是否左右翻转
/// </summary>
public enum BgRevert
{
    Off = 0,
    On = 1,
}

public enum DungeonStarType
{
    None = 0,
    One = 1,
    Two = 2,
    Three = 3,
}

/// <summary>
/// 战场站位：1-6为左边，7-12为右边；xinit为入场起点，x为站定位置
/// </summary>
[System.Serializable]
public class BattleFirstCoord
{
    public int id;
    public int xinit;
    public int x;
    public int y;
}

/// <summary>
/// 战斗用随机数（竞技场战报用同一种子重放）
/// </summary>
public static class MyRandom
{
    /// <summary>
    /// Shared by all battle rolls. SetSeed replaces the generator, so the same seed and the same
    /// call order give the same results.
    /// </summary>
    private static System.Random _random = new System.Random();

    public static void SetSeed(int seed)
    {
        _random = new System.Random(seed);
    }

    /// <summary>
    /// [min, max)
    /// </summary>
    public static int Range(int min, int max)
    {
        // An empty or reversed range returns min instead of calling Next; for example, Range(3, 3)
        // is 3.
        if (max <= min)
        {
            return min;
        }
        return _random.Next(min, max);
    }

    /// <summary>
    /// [min, max]
    /// </summary>
    public static float Range(float min, float max)
    {
        return min + (float)_random.NextDouble() * (max - min);
    }

    /// <summary>
    /// 按万分比判定是否发生（0及以下为必定发生）
    /// </summary>
    public static bool Hit(int rate)
    {
        // The rate is out of 10000. A rate of 2500 passes when the roll from 0 to 9999 is below
        // 2500, a quarter of the time; 10000 or more always passes.
        return rate <= 0 || Range(0, 10000) < rate;
    }
}

/// <summary>
/// 战斗管理器：当前战斗的类型、副本、双方单位、站位、掉落、伤害计算，以及进入战斗场景
/// </summary>
public class MyBattleManager : mySingleton<MyBattleManager>
{
    /// <summary>
    /// 战场宽度（单位x坐标在 ±ScreenHalfWidth 之内）
    /// </summary>
    public const float ScreenHalfWidth = 512f;

    /// <summary>
    /// 暴击伤害倍数
    /// </summary>
    public const float CritMultiple = 1.5f;

    /// <summary>
    /// 防御减伤系数：伤害 = 攻击 × K / (K + 有效防御)
    /// </summary>
    public const float DefenceFactor = 1000f;

    public BattleType battleType = BattleType.Kong;
    public int DungeonId;
    public int ArenaNum;
    public int AttOrDef;
    public int RandomSeed;
    /// <summary>
    /// Ids of the first battle's units, filled by GetFirstBattleTask.
    /// </summary>
    public int[] firstIds = new int[0];

    public List<Hero> leftHeros = new List<Hero>();
    public List<Hero> rightHeros = new List<Hero>();
    public List<p_hero> ArenaRecordList = new List<p_hero>();
    public List<p_hero> ArenaList = new List<p_hero>();

    /// <summary>
    /// Cleared whenever a battle is entered or the first battle is prepared.
    /// </summary>
    public readonly Dictionary<int, float> damageMap = new Dictionary<int, float>();

    /// <summary>
    /// 本场战斗所有的掉落（按关卡和怪物）
    /// </summary>
    public List<p_dungeon_drops> DropList = new List<p_dungeon_drops>();

    /// <summary>
    /// 战场按x坐标分为6列，这是5条分界线
    /// </summary>
    public readonly float[] BattleAreas;

    private Dictionary<int, BattleFirstCoord> _coordMap;

    public MyBattleManager()
    {
        BattleAreas = new float[5];
        // Each column is 1024 / 6 ≈ 170.67 wide, so the lines fall at about -341.33, -170.67, 0,
        // 170.67 and 341.33.
        float column = ScreenHalfWidth * 2f / 6f;
        for (int i = 0; i < BattleAreas.Length; i++)
        {
            BattleAreas[i] = -ScreenHalfWidth + column * (i + 1);
        }
    }

    /// <summary>
    /// 站位表（dungeons配置的BattleFirstCoordList），以id为键
    /// </summary>
    public Dictionary<int, BattleFirstCoord> CoordMap
    {
        get
        {
            // Built once, on first access. If the dungeon config is missing, the empty map is kept
            // and never rebuilt; for a duplicate id, the last entry wins.
            if (_coordMap == null)
            {
                _coordMap = new Dictionary<int, BattleFirstCoord>();
                DungeonConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<DungeonConfigCollection>(MyDungeonManager.CollectionName);
                if (collection != null && collection.BattleFirstCoordList != null)
                {
                    foreach (BattleFirstCoord coord in collection.BattleFirstCoordList)
                    {
                        _coordMap[coord.id] = coord;
                    }
                }
            }
            return _coordMap;
        }
    }

    public DungeonInfo GetCurrentDungeon()
    {
        return mySingleton<MyDungeonManager>.Instance.GetDungeonInfo(DungeonId);
    }

    public List<Hero> GetHeroListByGroup(ushort group)
    {
        // Any group other than Left, including an invalid value, gets the right-side list.
        return group == (ushort)BattleGroup.Left ? leftHeros : rightHeros;
    }

    #region 掉落
    public void SetStageDrops(List<p_dungeon_drops> drops)
    {
        // Copies the list, so later changes to the caller's list don't reach DropList; null leaves
        // it empty.
        DropList = drops != null ? new List<p_dungeon_drops>(drops) : new List<p_dungeon_drops>();
    }

    /// <summary>
    /// 某一关卡的掉落
    /// </summary>
    public List<p_dungeon_drops> GetStageDrops(int stageId)
    {
        // A new list on each call; an unknown stage gives an empty one.
        List<p_dungeon_drops> list = new List<p_dungeon_drops>();
        foreach (p_dungeon_drops drop in DropList)
        {
            if (drop.stage_id == stageId)
            {
                list.Add(drop);
            }
        }
        return list;
    }
    #endregion

    #region 进入战斗
    /// <summary>
    /// 预加载单位、特效和背景资源后进入战斗场景
    /// </summary>
    public void EnterBattleScene(ArrayList icons, ArrayList effects, ArrayList scenes)
    {
        // Only the previous battle's damage and hero lists are cleared here; battleType and
        // DungeonId keep whatever was set before.
        damageMap.Clear();
        leftHeros.Clear();
        rightHeros.Clear();

        TaskQueue queue = new TaskQueue();
        queue.Add(CreatePreloadTask(icons, effects, scenes));

        UILoading loading = mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading;
        loading.LoadScene(GameStart.BattleScene, queue);
    }

    /// <summary>
    /// 新玩家的第一场战斗：左边是配置的首战单位（FirstMonsterList），副本由game配置first_dungeon指定
    /// </summary>
    public TaskBase GetFirstBattleTask()
    {
        battleType = BattleType.First;
        int dungeonId;
        // A missing or non-numeric first_dungeon leaves dungeonId at 0.
        int.TryParse(mySingleton<MyConfigManager>.Instance.GetGameConfig("first_dungeon"), out dungeonId);
        DungeonId = dungeonId;
        SetStageDrops(null);
        damageMap.Clear();
        leftHeros.Clear();
        rightHeros.Clear();

        ArrayList icons = new ArrayList();
        ArrayList effects = new ArrayList();
        ArrayList scenes = new ArrayList();

        List<int> ids = new List<int>();
        foreach (MonsterConfig monster in mySingleton<MyHeroManager>.Instance.FirstMonsters.Values)
        {
            ids.Add(monster.id);
            AddUnitResource(monster.icon, monster.effect_id, icons, effects);
        }
        firstIds = ids.ToArray();

        // When no dungeon is found, only the first units' resources are preloaded.
        DungeonInfo info = GetCurrentDungeon();
        if (info != null)
        {
            AddDungeonResources(info, icons, effects, scenes);
        }
        // Unlike EnterBattleScene, this only builds the preload task; running it is up to the
        // caller.
        return CreatePreloadTask(icons, effects, scenes);
    }

    private BattlePreloadTask CreatePreloadTask(ArrayList icons, ArrayList effects, ArrayList scenes)
    {
        BattlePreloadTask task = new BattlePreloadTask();
        // Null lists become empty ones, so the task never holds a null list.
        task.Heros = icons ?? new ArrayList();
        task.Effects = effects ?? new ArrayList();
        task.Bgs = scenes ?? new ArrayList();
        return task;
    }

    /// <summary>
    /// 副本各关的背景和怪物资源
    /// </summary>
    public void AddDungeonResources(DungeonInfo info, ArrayList icons, ArrayList effects, ArrayList scenes)
    {
        foreach (int stageId in info.stages)
        {
            BattleStage stage = mySingleton<MyDungeonManager>.Instance.GetBattleStage(stageId);
            if (stage == null)
            {
                continue;
            }
            // Each background is added once, even when several stages share it.
            if (!scenes.Contains(stage.scene))
            {
                scenes.Add(stage.scene);
            }
            foreach (string text in mySingleton<MyDungeonManager>.Instance.GetMonList(stageId))
            {
                int monsterId;
                MonsterConfig monster;
                // Monster entries are text; non-numeric ids, ids of 0 or less and ids missing from
                // the monster config are skipped.
                if (int.TryParse(text, out monsterId) && monsterId > 0
                    && mySingleton<MyHeroManager>.Instance.MonsterConfigMap.TryGetValue(monsterId, out monster))
                {
                    AddUnitResource(monster.icon, monster.effect_id, icons, effects);
                }
            }
        }
    }

    /// <summary>
    /// 单位的动画资源和它的技能特效资源（effect_id为逗号分隔的特效编号，"null"表示没有）
    /// </summary>
    public void AddUnitResource(int icon, string effectIds, ArrayList icons, ArrayList effects)
    {
        if (!icons.Contains(icon))
        {
            icons.Add(icon);
        }
        // The icon is always added. An empty string or the literal "null" means no effects; for
        // example, "12,0,x,12,7" adds 12 and 7 once each and skips 0 and the non-number.
        if (string.IsNullOrEmpty(effectIds) || effectIds == "null")
        {
            return;
        }
        foreach (string text in effectIds.Split(','))
        {
            int id;
            if (int.TryParse(text, out id) && id != 0 && !effects.Contains(id))
            {
                effects.Add(id);
            }
        }
    }
    #endregion

    #region 伤害计算
    /// <summary>
    /// 计算一次技能效果：
    /// 伤害效果 = 攻击 × 百分比 + 固定值，再按有效防御（防御 - 破甲）减免，有暴击和闪避；
    /// 治疗效果 = 攻击 × 百分比 + 固定值；减怒效果 = 数值 + 固定值；
    /// 状态效果按几率命中，放进buffs交给受击者。没有配置效果的技能按100%攻击造成伤害。
    /// </summary>
    public int CalculateDamage(Hero attacker, Hero defender, SkillLvConfigInfo skill, List<EffectConfigInfo> effects,
        out GameUtility.DamageType damageType, out ArrayList buffs)
    {
        damageType = GameUtility.DamageType.Damage;
        buffs = new ArrayList();

        p_hero atk = attacker.heroFightInfo.heroData;
        p_hero def = defender.heroFightInfo.heroData;
        // Hurt type 2 selects magic attack, defence and break; a missing skill or config, or any
        // other type, counts as physical.
        bool physical = skill == null || skill.config == null || skill.config.hurt_type != 2;

        bool hasDamage = false;
        bool hasHeal = false;
        bool hasSubMp = false;
        float damage = 0f;
        float heal = 0f;
        int subMp = 0;

        if (effects == null || effects.Count == 0)
        {
            // With no effects, the skill deals plain 100% attack damage through the defence
            // formula.
            hasDamage = true;
            damage = Hurt(atk, def, physical, 100, 0);
        }
        else
        {
            foreach (EffectConfigInfo effect in effects)
            {
                if (effect == null)
                {
                    continue;
                }
                switch (effect.type)
                {
                    case EffectConfigInfo.TYPE_DAMAGE:
                        hasDamage = true;
                        // Each damage effect is reduced by defence on its own, and the results are
                        // summed.
                        damage += Hurt(atk, def, physical, effect.value, effect.add);
                        break;
                    case EffectConfigInfo.TYPE_HEAL:
                        hasHeal = true;
                        // Healing uses the same attack stat as damage but ignores defence; for
                        // example, attack 200 with value 50 and add 10 heals 110.
                        heal += Attack(atk, physical) * effect.value / 100f + effect.add;
                        break;
                    case EffectConfigInfo.TYPE_SUBMP:
                        hasSubMp = true;
                        subMp += effect.value + effect.add;
                        break;
                    default:
                        // Any other type is a status effect. It is kept when it has an id and its
                        // roll out of 10000 passes; a rate of 0 or less always applies.
                        if (effect.eff_id > 0 && MyRandom.Hit(effect.rate))
                        {
                            buffs.Add(effect);
                        }
                        break;
                }
            }
        }

        // When any damage effect exists it decides the result, even if heal or mana effects were
        // also summed; their totals are not returned.
        if (hasDamage)
        {
            // Dodge chance is dodge minus hit out of 10000, capped at 50%; for example, dodge 3000
            // and hit 1000 gives 20%. A dodge returns 0 and drops every status effect rolled
            // above.
            float dodgeRate = Mathf.Clamp((def.dodge - atk.hit) / 10000f, 0f, 0.5f);
            if (dodgeRate > 0f && MyRandom.Range(0f, 1f) < dodgeRate)
            {
                damageType = GameUtility.DamageType.Dodge;
                buffs.Clear();
                return 0;
            }
            // Crit chance is crit minus crit_avoid out of 10000, clamped to 0–100%; a crit
            // multiplies the summed damage by 1.5.
            float critRate = Mathf.Clamp((atk.crit - def.crit_avoid) / 10000f, 0f, 1f);
            if (critRate > 0f && MyRandom.Range(0f, 1f) < critRate)
            {
                damage *= CritMultiple;
            }
            // Applies a ±5% spread, then rounds to the nearest integer with a floor of 1, so a hit
            // that isn't dodged always deals at least 1; for example, 99.6 becomes 100.
            damage *= MyRandom.Range(0.95f, 1.05f);
            return Mathf.Max(1, Mathf.FloorToInt(damage + 0.5f));
        }
        if (hasHeal)
        {
            damageType = GameUtility.DamageType.Heal;
            // Rounded to the nearest integer and never below 0.
            return Mathf.Max(0, Mathf.FloorToInt(heal + 0.5f));
        }
        if (hasSubMp)
        {
            damageType = GameUtility.DamageType.SubMp;
            return Mathf.Max(0, subMp);
        }
        // With only status effects, the type stays Damage, the value is 0, and buffs carries the
        // effects that were rolled.
        return 0;
    }

    private static float Attack(p_hero atk, bool physical)
    {
        return physical ? atk.phy_att : atk.mag_att;
    }

    /// <summary>
    /// Raw attack is scaled by percent and add, then multiplied by 1000 / (1000 + defence after
    /// break, floored at 0). For example, attack 400 at 150% against defence 600 with break 100
    /// gives 600 × 1000 / 1500 = 400.
    /// </summary>
    private static float Hurt(p_hero atk, p_hero def, bool physical, int percent, int add)
    {
        float attack = Attack(atk, physical) * percent / 100f + add;
        int defence = physical ? def.phy_def - atk.phy_break : def.mag_def - atk.mag_break;
        defence = Mathf.Max(0, defence);
        return attack * DefenceFactor / (DefenceFactor + defence);
    }

    /// <summary>
    /// 对一个目标立即结算一次技能（投射物、箭雨等特效命中时用）
    /// </summary>
    public void ApplySkill(Hero attacker, Hero target, SkillLvConfigInfo skill, List<EffectConfigInfo> effects)
    {
        // Does nothing when the attacker or target is missing, or when IsDy is true for the
        // target.
        if (attacker == null || target == null || target.IsDy)
        {
            return;
        }
        GameUtility.DamageType damageType;
        ArrayList buffs;
        int damage = CalculateDamage(attacker, target, skill, effects, out damageType, out buffs);
        // The target applies the number, its kind and the rolled buffs itself through
        // ReceiveAttack.
        target.ReceiveAttack(damage, attacker, damageType, skill, buffs);
    }
    #endregion
}
