/*
 * Holds the client state of the tower climb between server replies: current floor and state,
 * resets left, each floor's defending team, and the remaining HP and energy of own heroes and
 * current-floor enemies. The constructor registers GetHeroAttr and GetEnemyAttr with the hero
 * manager under BattleType.Tower, so formation and battle code read these values through the hero
 * manager. The tower models fill this state through SetTowerInfo, SetTeam, SetHeroAttrs and
 * SetEnemyAttrs. Floor info is built lazily from the dungeon manager's Tower dungeons, where list
 * position i is floor i+1.
 */
using System.Collections.Generic;
using proto;

/// <summary>
/// 爬塔的一层：层号（从1开始）、这一层的副本配置和守关队伍
/// </summary>
public class TowerStageInfo : ITipData
{
    public int index;
    public DungeonInfo config;
    public p_tower_team team;
}

/// <summary>
/// 爬塔管理器：当前层和状态、剩余重置次数、每层的守关队伍，以及层与层之间保留的
/// 己方英雄和当前层敌人的剩余血量（通过MyHeroManager的Tower属性查询提供给布阵和战斗）。
/// 塔的各层是dungeons配置里类型为Tower的副本，按顺序为第1、2……层。
/// </summary>
public class MyTowerManager : mySingleton<MyTowerManager>
{
    /// <summary>
    /// 当前层（从1开始）
    /// </summary>
    public int StageIndex = 1;
    /// <summary>
    /// 1: 挑战当前层 2: 当前层已通过，可开宝箱
    /// </summary>
    public int StageState = 1;
    public int ResetTimes;

    /// <summary>
    /// Keyed by p_hero_attr.id. A missing id makes the getters return null.
    /// </summary>
    private readonly Dictionary<int, p_hero_attr> _heroAttrs = new Dictionary<int, p_hero_attr>();
    private readonly Dictionary<int, p_hero_attr> _enemyAttrs = new Dictionary<int, p_hero_attr>();
    /// <summary>
    /// Cache of floors by their 1-based index. An entry lives on once created, so a team stored on
    /// it stays until it is overwritten.
    /// </summary>
    private readonly Dictionary<int, TowerStageInfo> _stages = new Dictionary<int, TowerStageInfo>();

    public MyTowerManager()
    {
        mySingleton<MyHeroManager>.Instance.RegHeroAttrDelegate(BattleType.Tower, GetHeroAttr);
        mySingleton<MyHeroManager>.Instance.RegMonsterAttrDelegate(BattleType.Tower, GetEnemyAttr);
    }

    public p_hero_attr GetHeroAttr(int heroId)
    {
        p_hero_attr attr;
        _heroAttrs.TryGetValue(heroId, out attr);
        return attr;
    }

    public p_hero_attr GetEnemyAttr(int heroId)
    {
        p_hero_attr attr;
        _enemyAttrs.TryGetValue(heroId, out attr);
        return attr;
    }

    /// <summary>
    /// 第index层（没有这一层时为null）
    /// </summary>
    public TowerStageInfo GetStageInfo(int index)
    {
        TowerStageInfo info;
        if (_stages.TryGetValue(index, out info))
        {
            return info;
        }
        List<DungeonState> floors = mySingleton<MyDungeonManager>.Instance.GetDungeons(DungeonType.Tower);
        // An index out of range returns null and is not cached. With 10 tower dungeons, both 0 and
        // 11 give null.
        if (index < 1 || index > floors.Count)
        {
            return null;
        }
        info = new TowerStageInfo { index = index, config = floors[index - 1].dungeonConfig };
        _stages[index] = info;
        return info;
    }

    public TowerStageInfo GetStageInfoByDungeonID(int dungeonId)
    {
        List<DungeonState> floors = mySingleton<MyDungeonManager>.Instance.GetDungeons(DungeonType.Tower);
        for (int i = 0; i < floors.Count; i++)
        {
            if (floors[i].dungeonConfig.id == dungeonId)
            {
                // Goes through GetStageInfo, so the cached object and its team come back rather
                // than a new object.
                return GetStageInfo(i + 1);
            }
        }
        return null;
    }

    public void SetTowerInfo(int stageIndex, int stageState, int resetTimes)
    {
        StageIndex = stageIndex;
        StageState = stageState;
        ResetTimes = resetTimes;
    }

    /// <summary>
    /// 某一层的守关队伍
    /// </summary>
    public TowerStageInfo SetTeam(int index, p_tower_team team)
    {
        TowerStageInfo info = GetStageInfo(index);
        if (info != null)
        {
            info.team = team;
        }
        return info;
    }

    public void SetHeroAttrs(List<p_hero_attr> attrs)
    {
        SetAttrs(_heroAttrs, attrs);
    }

    public void SetEnemyAttrs(List<p_hero_attr> attrs)
    {
        SetAttrs(_enemyAttrs, attrs);
    }

    private static void SetAttrs(Dictionary<int, p_hero_attr> map, List<p_hero_attr> attrs)
    {
        // Each call replaces the whole map. A null list leaves it empty, and for a duplicate id
        // the later entry wins.
        map.Clear();
        if (attrs == null)
        {
            return;
        }
        foreach (p_hero_attr attr in attrs)
        {
            map[attr.id] = attr;
        }
    }

    /// <summary>
    /// 战斗结束时各单位剩余的血和怒
    /// </summary>
    public static p_hero_attr GetBattleAttr(Hero hero)
    {
        // Dead units report 0 HP and 0 energy, whatever their last values were.
        return new p_hero_attr { id = hero.id, hp = hero.IsDy ? 0 : hero.Hp, energy = hero.IsDy ? 0 : hero.Mp };
    }

    /// <summary>
    /// 打开的爬塔界面（没有时为null）
    /// </summary>
    public static UITower GetTowerUI()
    {
        UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
        if (control == null || control.CurrentLayer == null)
        {
            return null;
        }
        // Searches only the current layer and returns the first UITower it finds.
        foreach (UIBase ui in control.CurrentLayer.GetUIList())
        {
            if (ui is UITower)
            {
                return ui as UITower;
            }
        }
        return null;
    }
}
