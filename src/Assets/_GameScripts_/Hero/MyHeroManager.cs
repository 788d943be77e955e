/*
 * Holds the client's hero state: config tables loaded once from the "heroes" collection, the
 * player's owned heroes taken from server protos, formations per battle type, and attribute
 * callbacks per battle type. Initialize must run before any hero update, because creating a new
 * HeroInfo looks up HeroConfigMap by hero_tid and throws on a missing key. Each hero update marks
 * the cached merged list dirty and queues a Heroes track point. The detector registered by
 * InitTrackDetector then rebuilds that list through GetHeroList and checks material counts for
 * summoning and star-up. Updates that reveal newly unlocked skills are queued, and a popup is
 * shown once the city scene is loaded and no lower-layer UI is on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using model;
using UnityEngine;

public class MyHeroManager : mySingleton<MyHeroManager>
{

    public const int MAX_HERO_LEVEL = 100;
    /// <summary>
    /// Guard so the config tables are loaded by the first Initialize call only; later calls do
    /// nothing.
    /// </summary>
    private bool _Initialized = false;
    public readonly Dictionary<int, HeroInfo> HeroMap = new Dictionary<int, HeroInfo>();
    public readonly Dictionary<int, HeroConfig> HeroConfigMap = new Dictionary<int, HeroConfig>();
    /// <summary>
    /// Each array is indexed directly by level and sized MAX_HERO_LEVEL + 1, so levels 0 through
    /// 100 fit.
    /// </summary>
    public readonly Dictionary<HeroColor, HeroGrowthConfig[]> HeroGrowthConfigMap = new Dictionary<HeroColor, HeroGrowthConfig[]>();
    public readonly Dictionary<int, HeroStarUpgradeConfig> HeroStarConfigMap = new Dictionary<int, HeroStarUpgradeConfig>();
    public readonly Dictionary<int, MonsterConfig> MonsterConfigMap = new Dictionary<int, MonsterConfig>();
    /// <summary>
    /// Read by GetMonsterToHeroFightInfo when its type argument is anything other than 1.
    /// </summary>
    public readonly Dictionary<int, MonsterConfig> FirstMonsters = new Dictionary<int, MonsterConfig>();
    /// <summary>
    /// Keyed by the integer value of BattleType; SetHeroFormation stores the caller's array itself.
    /// </summary>
    public readonly Dictionary<int, int[]> HeroFormations = new Dictionary<int, int[]>();
    /// <summary>
    /// Receives one entry per hero update that unlocked at least one skill; this class only
    /// enqueues.
    /// </summary>
    public readonly Queue<HeroSkillUnlockData> SkillUnlockDataList = new Queue<HeroSkillUnlockData>();

    /// <summary>
    /// Merged list rebuilt by GetHeroList when _HeroChanged is set; every caller gets this same
    /// dictionary instance.
    /// </summary>
    private readonly Dictionary<int, HeroInfo> _HeroList = new Dictionary<int, HeroInfo>();
    private bool _HeroChanged = true;
    /// <summary>
    /// Number of UpdateSignal ticks the update handler skips before acting; reset to 2 whenever
    /// that handler is connected.
    /// </summary>
    private int _updateTimes = 2;

    /// <summary>
    /// One delegate per battle type; registering the same type again replaces the previous
    /// delegate.
    /// </summary>
    private readonly Dictionary<BattleType, HeroAttrDelegate> _heroAttrDelegates =
        new Dictionary<BattleType, HeroAttrDelegate>();

    private readonly Dictionary<BattleType, HeroAttrDelegate> _monsterAttrDelegates =
        new Dictionary<BattleType, HeroAttrDelegate>();

    public void Initialize()
    {
        if (!_Initialized)
        {
            // All five loaders read this one collection; within a table, a later entry with a
            // duplicate key overwrites an earlier one.
            HeroConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<HeroConfigCollection>("heroes");
            InitHeroConig(collection);
            InitMonsterConig(collection);
            InitHeroGrowthConfig(collection);
            InitHeroStarConfig(collection);
            InitFirstMonster(collection);
           
            _Initialized = true;
        }
    }

    private void InitFirstMonster(HeroConfigCollection collection)
    {
        foreach (MonsterConfig firstMonster in collection.FirstMonsterList)
        {
            FirstMonsters[firstMonster.id] = firstMonster;
        }
    }

    public void InitHeroStarConfig(HeroConfigCollection collection)
    {
        foreach (HeroStarUpgradeConfig heroStarUpgradeConfig in collection.HeroStarUpgradeConfigList)
        {
            HeroStarConfigMap[heroStarUpgradeConfig.star] = heroStarUpgradeConfig;
        }
    }

    public void InitHeroGrowthConfig(HeroConfigCollection collection)
    {
        // The null check forces a map lookup on the first entry even when its color is Purple.
        // After that, the map is only consulted when the color differs from the previous entry,
        // and existing arrays are reused, so entries need not be grouped by color. Each lv must
        // lie in 0..MAX_HERO_LEVEL or the store throws.
        HeroColor color = HeroColor.Purple;
        HeroGrowthConfig[] heroGrowthConfigs = null;
        foreach (HeroGrowthConfig heroGrowthConfig in collection.HeroGrowthConfigList)
        {
            if (heroGrowthConfig.color != color || heroGrowthConfigs == null)
            {
                color = heroGrowthConfig.color;
                if (!HeroGrowthConfigMap.TryGetValue(color, out heroGrowthConfigs))
                {
                    heroGrowthConfigs = new HeroGrowthConfig[MAX_HERO_LEVEL + 1];
                    HeroGrowthConfigMap[color] = heroGrowthConfigs;
                }
            }
            heroGrowthConfigs[heroGrowthConfig.lv] = heroGrowthConfig;
        }
    }

    public void InitHeroConig(HeroConfigCollection collection)
    {
        foreach (HeroConfig heroConfig in collection.HeroConfigList)
        {
            HeroConfigMap[heroConfig.id] = heroConfig;
        }
    }

    public void InitMonsterConig(HeroConfigCollection collection)
    {
        foreach (MonsterConfig monsterConfig in collection.MonsterConfigList)
        {
            MonsterConfigMap[monsterConfig.id] = monsterConfig;
        }
    }

    public void InitHeros(proto.m_hero_get_hero_list_toc list)
    {
        // Clearing first means every hero in the list is handled as new, so no skill unlocks are
        // detected for them.
        HeroMap.Clear();
        UpdateHeros(list.hero_list);
    }

    public void UpdateHeros(List<proto.p_hero> heroes)
    {
        foreach (proto.p_hero hero in heroes)
        {
            UpdateHero(hero);
        }
    }

    public HeroInfo UpdateHero(proto.p_hero hero)
    {
        HeroInfo info = null;
        if (HeroMap.TryGetValue(hero.id, out info))
        {
            #region Check if heroskills unlocked

            // Slots are compared only when both skill lists have the same length, and index 0 is
            // skipped. A slot whose skill_id goes from 0 to a positive id counts as unlocked, e.g.
            // old ids [5,0,0] and new ids [5,7,0] give unlockedSkills [7].
            if (info.heroData!=null && info.heroData.skills.Count == hero.skills.Count)
            {
                int skillcounts = info.heroData.skills.Count;
                HeroSkillUnlockData data = null;
                for (int s = 1; s < skillcounts; s++)
                {
                    proto.p_hero_skill old_skill = info.heroData.skills[s];
                    proto.p_hero_skill new_skill = hero.skills[s];
                    if (old_skill.skill_id == 0 && new_skill.skill_id > 0)
                    {
                        // One record per update: it is created and enqueued at the first unlock,
                        // and the display handler is connected only then. In the city scene the
                        // update handler is hooked at once with a two-tick delay; otherwise the
                        // code waits for a level load.
                        if(data==null)
                        {
                            data = new HeroSkillUnlockData();
                            data.unlockedSkills = new List<int>();
                            data.old_hero = info.heroData;
                            SkillUnlockDataList.Enqueue(data);
                            if(Application.loadedLevel == GameStart.CityScene)
                            {
                                _updateTimes = 2;
                                MySystemManager.Instance.UpdateSignal.Connect(ShowSkillUnlock);
                            }
                            else
                            {
                                MySystemManager.Instance.LevelLoadedSignal.Connect(ShowSkillUnlock);
                            }
                        }
                        data.heroInfo = info;
                        data.unlockedSkills.Add(new_skill.skill_id);
                    }
                }
            }
            #endregion

            // The previous proto stays reachable through old_hero in any unlock record created
            // above.
            info.heroData = hero;
            info.SetHeroDirty();
            info.SetEquipDirty();

        }
        else
        {
            info = new HeroInfo();
            info.id = hero.id;
            info.heroData = hero;
            // The indexer throws if hero_tid has no config entry.
            info.heroConfig = HeroConfigMap[hero.hero_tid];
            HeroMap[info.id] = info;
        }
        // Both branches invalidate the merged list and ask the track point system to re-run the
        // hero detector.
        _HeroChanged = true;
        mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.Heroes);
        return info;
    }

    private void ShowSkillUnlock(int level)
    {
        // Loads of other levels leave this handler on LevelLoadedSignal, so it runs again on the
        // next load.
        if(level == GameStart.CityScene)
        {
            _updateTimes = 2;
            MySystemManager.Instance.LevelLoadedSignal.Disconnect(ShowSkillUnlock);
            MySystemManager.Instance.UpdateSignal.Connect(ShowSkillUnlock);
        }
    }

    private void ShowSkillUnlock(params object[] parameters)
    {
        // Post-decrement skips two ticks: the counter reads 2, then 1, and the handler proceeds
        // when it reads 0, leaving -1.
        if(_updateTimes-- > 0)
        {
            return;
        }
        if (mySingleton<MyTutorialManager>.Instance.IsTutoring()) return;
        // While a tutorial runs, or the top UI sits below Layer_Pop, the handler returns and stays
        // connected, so it retries on each later tick.
        if (mySingleton<MyUIManager>.Instance.UI_Control != null
            && mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.NumUI > 0
            && mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop().Index < UILayerIndex.Layer_Pop)
            return;

        // Disconnecting before ShowUI makes the popup open once per connection.
        MySystemManager.Instance.UpdateSignal.Disconnect(ShowSkillUnlock);
        mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_HeroSkillUnlock);
    }

    public void InitHeroFormation(proto.m_hero_get_formation_toc list)
    {
        // An empty reply leaves the stored formations as they were.
        if (list.formation.Count > 0)
        {
            foreach (proto.p_hero_formation heroFormation in list.formation)
            {
                HeroFormations[heroFormation.type] = heroFormation.heroid.ToArray();
            }
        }
    }

    public void SetHeroFormation(BattleType type, int[] list)
    {
        HeroFormations[(int)type] = list;
    }

    public int[] GetFormation(BattleType type)
    {
        if (HeroFormations.ContainsKey((int)type))
        {
            return HeroFormations[(int)type];
        }
        else
        {
            // A missing formation yields a fresh array of five zeros, which is not stored.
            return new int[5];
        }
    }

    public Dictionary<int, HeroInfo> GetHeroList()
    {
        // Every configured hero appears once: under its negated config id while unowned, or under
        // its server id once owned. For config ids 1 and 2 and an owned hero 501 of config 2, the
        // keys become -1 and 501.
        if (_HeroChanged)
        {
            _HeroChanged = false;
            _HeroList.Clear();
            foreach (var configHero in HeroConfigMap)
            {
                HeroInfo info = new HeroInfo();
                info.id = -configHero.Value.id;
                info.heroConfig = configHero.Value;
                info.heroData = null;
                _HeroList.Add(info.id, info);
            }
            foreach (var newHero in HeroMap)
            {
                HeroInfo info = newHero.Value;

                // When two owned heroes share a config, the first removes the placeholder and the
                // second finds none to remove.
                if (_HeroList.ContainsKey(-info.heroConfig.id))
                {
                    _HeroList.Remove(-info.heroConfig.id);
                }
                _HeroList.Add(info.id, info);
            }

        }
        return _HeroList;
    }

    public HeroInfo getHeroInfo(int id)
    {
        HeroInfo info = null;
        HeroMap.TryGetValue(id, out info);
        return info;
    }

    public HeroConfig GetHeroConfig(int id)
    {
        HeroConfig info = null;
        HeroConfigMap.TryGetValue(id, out info);
        return info;
    }

    public HeroGrowthConfig GetGrowthConfig(HeroColor color, int lv)
    {
        HeroGrowthConfig config = null;
        HeroGrowthConfig[] configs;
        // Returns null for an unknown color, for lv at or above the array length, or for a level
        // with no entry.
        if (HeroGrowthConfigMap.TryGetValue(color, out configs))
        {
            if (lv < configs.Length)
            {
                config = configs[lv];
            }
        }
        return config;
    }

    public HeroStarUpgradeConfig GetUpgradeConfig(int star)
    {
        HeroStarUpgradeConfig config = null;
        HeroStarConfigMap.TryGetValue(star, out config);
        return config;
    }

    /// <summary>
    /// Builds a p_hero from monster config so monsters can enter battle through the same fight info
    /// as heroes. Type 1 reads MonsterConfigMap, any other type reads FirstMonsters, and a missing
    /// id throws.
    /// </summary>
    public HeroFightInfo GetMonsterToHeroFightInfo(int id, int type = 1)
    {
        MonsterConfig monster;
        if (type == 1)
        {
            monster = MonsterConfigMap[id];
        }
        else
        {
            monster = FirstMonsters[id];
        }


        proto.p_hero hero = new proto.p_hero();
        hero.id = id;
        hero.att_speed = monster.att_speed;
        hero.avatar = monster.icon;
        hero.color = (int)monster.color;
        hero.crit = monster.crit;
        hero.crit_avoid = monster.crit_avoid;
        hero.dodge = monster.dodge;
        hero.energy = 0;
        hero.energy_recover = monster.energy_recover;
        hero.exp = monster.exp;
        hero.exp_max = 10000;
        hero.hero_tid = 0;
        hero.hit = monster.hit;
        hero.hp = monster.hp;
        hero.hp_recover = monster.hp_recover;
        hero.level = monster.lv;
        hero.mag_att = monster.mag_att;
        hero.mag_break = monster.mag_break;
        hero.mag_def = monster.mag_def;
        hero.name = monster.name;
        hero.phy_att = monster.phy_att;
        hero.phy_break = monster.phy_break;
        hero.phy_def = monster.phy_def;
        hero.row = monster.row;
        hero.seq = monster.seq;
        hero.speed = monster.speed;
        // Overwrites the 0 assigned above, so hero_tid ends up holding the monster icon.
        hero.hero_tid = monster.icon;
        // mpMax is fixed at 1000, and sound_effect is split on commas into one entry per sound.
        return new HeroFightInfo()
        {
            icon = monster.icon,
            row = monster.row,
            id = id,
            heroData = hero,
            attType = monster.att_type,
            skills = monster.skills,
            hpMax = monster.hp,
            mpMax = 1000,
            initMp = monster.energy_init,
            boss_type = monster.boss_type,
            sounds = monster.sound_effect.Split(",".ToCharArray()),
            skill_first = monster.skill_first
        };
    }

    public void RegHeroAttrDelegate(BattleType type, HeroAttrDelegate func)
    {
        _heroAttrDelegates[type] = func;
    }

    public void RegMonsterAttrDelegate(BattleType type, HeroAttrDelegate func)
    {
        _monsterAttrDelegates[type] = func;
    }

    /// <summary>
    /// When no delegate is registered for the battle type, the result is the default value of
    /// p_hero_attr.
    /// </summary>
    public proto.p_hero_attr GetHeroAttr(BattleType type, int id)
    {
        var func = default(HeroAttrDelegate);
        var attr = default(proto.p_hero_attr);
        if (_heroAttrDelegates.TryGetValue(type, out func))
        {
            attr = func(id);
        }
        return attr;
    }

    public proto.p_hero_attr GetMonsterAttr(BattleType type, int id)
    {
        var func = default(HeroAttrDelegate);
        var attr = default(proto.p_hero_attr);
        if (_monsterAttrDelegates.TryGetValue(type, out func))
        {
            attr = func(id);
        }
        return attr;
    }

    public void InitTrackDetector()
    {
        mySingleton<MyTrackPointManager>.Instance.RegisterDetector(TrackPointType.Heroes, DetectHeroes);
    }

    /// <summary>
    /// Unowned entries (null heroData) get the summon check and owned ones the star-up check. A
    /// tutorial event is sent for each hero that qualifies, and a HeroUpdateModel is added whatever
    /// the result. Returns true when at least one hero qualifies.
    /// </summary>
    private bool DetectHeroes(int param)
    {
        bool bRes = false;
        var heros = GetHeroList();
        foreach(HeroInfo info in heros.Values)
        {
            if (info.heroData == null)
            {
                if(DetectHeroSummon(info))
                {
                    mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.HeroCanSummon, info.heroConfig.id);
                    bRes = true;
                }
            }
            else
            {
                if(DetectHeroUpgrade(info))
                {
                    mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.HeroCanStarUP, info.heroConfig.id);
                    bRes = true;
                }
            }
        }
        mySingleton<MyModelManager>.Instance.AddModel(new HeroUpdateModel());
        return bRes;
    }

    public bool DetectSkillUpgrade(HeroInfo info)
    {
        return false;
    }

    public bool DetectHeroUpgrade(HeroInfo info)
    {
        bool bRes = false;
        info.MaterialCurrent = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(info.heroConfig.star_goods);
        // The materials array is indexed by the current star: at star 2 with materials
        // [10,20,40,80], 40 is needed. When star reaches the array length, MaterialNeeded is set
        // to 0 and the result is false.
        if (info.heroData.star < info.heroConfig.materials.Length)
        {
            info.MaterialNeeded = info.heroConfig.materials[info.heroData.star];
            bRes = info.MaterialCurrent >= info.MaterialNeeded;
        }
        else
        {
            info.MaterialNeeded = 0;
        }
        return bRes;
    }

    public bool DetectHeroSummon(HeroInfo info)
    {
        bool bRes = false;
        info.MaterialCurrent = mySingleton<MyGoodsManager>.Instance.GetCountByTypeID(info.heroConfig.star_goods);
        // Uses the config's starting star minus one, so a hero that starts at star 1 needs
        // materials[0]; config star must be at least 1 and within the array.
        info.MaterialNeeded = info.heroConfig.materials[info.heroConfig.star - 1];
        bRes = info.MaterialCurrent >= info.MaterialNeeded;
        return bRes;
    }

    public delegate proto.p_hero_attr HeroAttrDelegate(int id);
}

/// <summary>
/// heroInfo is the live entry whose heroData already holds the new proto, while old_hero keeps the
/// proto from before the update.
/// </summary>
public class HeroSkillUnlockData : IGridDataHolder
{
    public HeroInfo heroInfo;
    public List<int> unlockedSkills;
    public proto.p_hero old_hero;
}
