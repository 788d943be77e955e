/*
 * Indexes the dungeons config collection into lookups by id and into per-type chains of chapters,
 * where each chapter is a linked list of DungeonState nodes. Server progress and claimed chests
 * are then layered on top. Navigation (current, next, unlock checks and drop search) walks those
 * chains in chapter-number and config order. Every public method calls Initialize first, and every
 * state change ends in RefreshChests, so each chapter's chest states stay in step with dungeon
 * stars and claimed ids. Progress lives on the DungeonState objects themselves, so nodes handed
 * out earlier reflect later updates.
 */
using System.Collections.Generic;
using proto;

/// <summary>
/// dungeons 配置组
/// </summary>
public class DungeonConfigCollection
{
    public List<DungeonInfo> DungeonInfoList;
    public List<BattleStage> BattleStageList;
    public List<DungeonChestConfig> DungeonChestConfigList;
    public List<BattleFirstCoord> BattleFirstCoordList;
}

/// <summary>
/// 副本管理器：副本、关卡和章内宝箱的配置，服务器给的副本状态，
/// 按类型和章组织的副本（DungeonChapter），当前和下一个副本，掉落查询
/// </summary>
public class MyDungeonManager : mySingleton<MyDungeonManager>
{
    public const string CollectionName = "dungeons";

    private bool _initialized;
    private readonly Dictionary<int, LinkedListNode<DungeonState>> _dungeons = new Dictionary<int, LinkedListNode<DungeonState>>();
    private readonly Dictionary<int, DungeonInfo> _dungeonInfos = new Dictionary<int, DungeonInfo>();
    private readonly Dictionary<DungeonType, LinkedList<DungeonChapter>> _chapters = new Dictionary<DungeonType, LinkedList<DungeonChapter>>();
    private readonly Dictionary<int, BattleStage> _stages = new Dictionary<int, BattleStage>();
    private readonly Dictionary<int, DungeonChestConfig> _chests = new Dictionary<int, DungeonChestConfig>();
    private readonly HashSet<int> _chestsGot = new HashSet<int>();

    public void Initialize()
    {
        if (_initialized)
        {
            return;
        }
        DungeonConfigCollection collection = mySingleton<MyConfigManager>.Instance.GetCollection<DungeonConfigCollection>(CollectionName);
        if (collection == null)
        {
            // A missing collection leaves _initialized false, so the next call tries to load it
            // again.
            return;
        }
        // This is set before building, so the Get* calls inside RefreshChests, which call
        // Initialize, return at once instead of rebuilding.
        _initialized = true;

        if (collection.BattleStageList != null)
        {
            foreach (BattleStage stage in collection.BattleStageList)
            {
                _stages[stage.id] = stage;
            }
        }
        if (collection.DungeonChestConfigList != null)
        {
            foreach (DungeonChestConfig chest in collection.DungeonChestConfigList)
            {
                _chests[chest.id] = chest;
            }
        }

        // 按类型、章分组（章按编号，章内按配置顺序）
        SortedDictionary<int, DungeonChapter> chapters;
        Dictionary<DungeonType, SortedDictionary<int, DungeonChapter>> grouped = new Dictionary<DungeonType, SortedDictionary<int, DungeonChapter>>();
        if (collection.DungeonInfoList != null)
        {
            foreach (DungeonInfo info in collection.DungeonInfoList)
            {
                _dungeonInfos[info.id] = info;
                if (!grouped.TryGetValue(info.type, out chapters))
                {
                    chapters = new SortedDictionary<int, DungeonChapter>();
                    grouped[info.type] = chapters;
                }
                DungeonChapter chapter;
                if (!chapters.TryGetValue(info.chapter, out chapter))
                {
                    // Level_Min starts at the first dungeon's level and drops to the lowest lv
                    // seen in the chapter; for example, levels 12, 10 and 15 give 10.
                    chapter = new DungeonChapter { Type = info.type, ChapterID = info.chapter, Level_Min = info.lv };
                    chapters[info.chapter] = chapter;
                }
                if (info.lv < chapter.Level_Min)
                {
                    chapter.Level_Min = info.lv;
                }
                DungeonState state = new DungeonState { dungeonConfig = info };
                // AddLast keeps config order within the chapter, and the returned node is what id
                // lookups hand back.
                _dungeons[info.id] = chapter.AddLast(state);
            }
        }
        foreach (KeyValuePair<DungeonType, SortedDictionary<int, DungeonChapter>> pair in grouped)
        {
            LinkedList<DungeonChapter> list = new LinkedList<DungeonChapter>();
            foreach (DungeonChapter chapter in pair.Value.Values)
            {
                LinkedListNode<DungeonChapter> node = list.AddLast(chapter);
                foreach (DungeonState state in chapter)
                {
                    // Back-links are set only here, once each chapter has its own node in the
                    // type's list.
                    state.Chapter = node;
                }
            }
            _chapters[pair.Key] = list;
        }
        // Runs at the end so that chest states exist before any server state arrives.
        RefreshChests();
    }

    #region 配置
    public DungeonInfo GetDungeonInfo(int id)
    {
        Initialize();
        DungeonInfo info;
        _dungeonInfos.TryGetValue(id, out info);
        return info;
    }

    public LinkedListNode<DungeonState> GetDungeonState(int id)
    {
        Initialize();
        LinkedListNode<DungeonState> node;
        _dungeons.TryGetValue(id, out node);
        return node;
    }

    public BattleStage GetBattleStage(int id)
    {
        Initialize();
        BattleStage stage;
        _stages.TryGetValue(id, out stage);
        return stage;
    }

    /// <summary>
    /// 关卡的怪物编号（0为空位）
    /// </summary>
    public string[] GetMonList(int stageId)
    {
        BattleStage stage = GetBattleStage(stageId);
        if (stage == null || string.IsNullOrEmpty(stage.mon_list))
        {
            return new string[0];
        }
        // Splits on commas without trimming; a missing stage or an empty mon_list gives an empty
        // array.
        return stage.mon_list.Split(',');
    }

    public DungeonChestConfig GetChestConfig(int id)
    {
        Initialize();
        DungeonChestConfig config;
        _chests.TryGetValue(id, out config);
        return config;
    }
    #endregion

    #region 章
    public LinkedListNode<DungeonChapter> GetChapter(int chapterId, DungeonType type)
    {
        Initialize();
        LinkedList<DungeonChapter> list;
        if (_chapters.TryGetValue(type, out list))
        {
            // A linear walk of the type's chapters that returns null when the type or chapter
            // number is unknown.
            for (LinkedListNode<DungeonChapter> node = list.First; node != null; node = node.Next)
            {
                if (node.Value.ChapterID == chapterId)
                {
                    return node;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 下一个要打的副本：按顺序第一个没打过的副本，它的前置副本都打过时；没有时为null
    /// </summary>
    public LinkedListNode<DungeonState> GetDungeonNext(DungeonType type)
    {
        Initialize();
        LinkedList<DungeonChapter> list;
        if (!_chapters.TryGetValue(type, out list))
        {
            return null;
        }
        foreach (DungeonChapter chapter in list)
        {
            for (LinkedListNode<DungeonState> node = chapter.First; node != null; node = node.Next)
            {
                if (node.Value.dungeonState == null)
                {
                    // Stops at the first unplayed dungeon: if its prerequisites are not met, it
                    // returns null rather than looking further.
                    return IsUnlocked(node.Value.dungeonConfig) ? node : null;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 当前副本：按顺序最后一个打过的副本；都没打过时为第一个副本
    /// </summary>
    public LinkedListNode<DungeonState> GetDungeonCurrent(DungeonType type)
    {
        Initialize();
        LinkedList<DungeonChapter> list;
        if (!_chapters.TryGetValue(type, out list) || list.First == null)
        {
            return null;
        }
        LinkedListNode<DungeonState> current = null;
        foreach (DungeonChapter chapter in list)
        {
            for (LinkedListNode<DungeonState> node = chapter.First; node != null; node = node.Next)
            {
                if (node.Value.dungeonState != null)
                {
                    // The variable keeps being overwritten, so the last played dungeon in order
                    // wins even if earlier ones were skipped.
                    current = node;
                }
            }
        }
        // When nothing has been played yet, this falls back to the first dungeon of the first
        // chapter. Chapters are never empty, because each one is created by adding a dungeon.
        return current ?? list.First.Value.First;
    }

    private bool IsUnlocked(DungeonInfo info)
    {
        return IsPassed(info.pre_dungeon) && IsPassed(info.pre_dungeon2);
    }

    private bool IsPassed(int dungeonId)
    {
        // No prerequisite (0 or below) counts as passed.
        if (dungeonId <= 0)
        {
            return true;
        }
        LinkedListNode<DungeonState> node = GetDungeonState(dungeonId);
        // A prerequisite id missing from the config also counts as passed; otherwise the dungeon
        // needs a server state.
        return node == null || node.Value.dungeonState != null;
    }

    /// <summary>
    /// 一种类型的全部副本（按章和章内顺序）
    /// </summary>
    public List<DungeonState> GetDungeons(DungeonType type)
    {
        Initialize();
        List<DungeonState> result = new List<DungeonState>();
        LinkedList<DungeonChapter> list;
        if (_chapters.TryGetValue(type, out list))
        {
            foreach (DungeonChapter chapter in list)
            {
                // Returns a new list, but the DungeonState objects are shared, so edits to them
                // change the manager's data.
                result.AddRange(chapter);
            }
        }
        return result;
    }

    /// <summary>
    /// 掉落这个物品的普通和精英副本
    /// </summary>
    public List<DungeonState> GetDropQuery(int goodsTid)
    {
        Initialize();
        List<DungeonState> result = new List<DungeonState>();
        // Only Normal and Elite dungeons are searched, and a dungeon appears once however many
        // times the goods id is in its drops.
        foreach (DungeonType type in new DungeonType[] { DungeonType.Normal, DungeonType.Elite })
        {
            LinkedList<DungeonChapter> list;
            if (!_chapters.TryGetValue(type, out list))
            {
                continue;
            }
            foreach (DungeonChapter chapter in list)
            {
                foreach (DungeonState state in chapter)
                {
                    if (state.dungeonConfig.drops != null && System.Array.IndexOf(state.dungeonConfig.drops, goodsTid) >= 0)
                    {
                        result.Add(state);
                    }
                }
            }
        }
        return result;
    }
    #endregion

    #region 状态
    /// <summary>
    /// 服务器给的副本状态（只更新给出的副本）
    /// </summary>
    public void InitState(List<p_dungeon_state> states)
    {
        Initialize();
        if (states != null)
        {
            foreach (p_dungeon_state state in states)
            {
                // SetState skips the chest refresh so that a batch refreshes only once at the end;
                // dungeons not in the list keep their previous state.
                SetState(state);
            }
        }
        RefreshChests();
    }

    public void SetDungeonState(int dungeonId, p_dungeon_state state)
    {
        Initialize();
        // Unknown ids are ignored, and passing a null state clears the dungeon's progress.
        LinkedListNode<DungeonState> node = GetDungeonState(dungeonId);
        if (node != null)
        {
            node.Value.dungeonState = state;
        }
        RefreshChests();
    }

    private void SetState(p_dungeon_state state)
    {
        LinkedListNode<DungeonState> node = GetDungeonState(state.dungeon_id);
        if (node != null)
        {
            node.Value.dungeonState = state;
        }
    }

    /// <summary>
    /// 已领取的章内宝箱
    /// </summary>
    public void SetChestGetted(List<int> ids)
    {
        Initialize();
        if (ids != null)
        {
            foreach (int id in ids)
            {
                // Claimed ids accumulate across calls and are never removed here.
                _chestsGot.Add(id);
            }
        }
        RefreshChests();
    }

    /// <summary>
    /// 章内宝箱：已领取为Passed；所列副本都打过且星级达到star时为Current；否则Locked
    /// </summary>
    private void RefreshChests()
    {
        foreach (DungeonChestConfig config in _chests.Values)
        {
            LinkedListNode<DungeonChapter> chapter = GetChapter(config.chapter, config.type);
            if (chapter == null)
            {
                // A chest whose chapter is not in the config gets no state.
                continue;
            }
            DungeonChestState chest;
            if (!chapter.Value.ChestStates.TryGetValue(config.id, out chest))
            {
                // States are created once and then updated in place, so UI that holds a
                // DungeonChestState sees later changes.
                chest = new DungeonChestState { config = config };
                chapter.Value.ChestStates[config.id] = chest;
            }
            // A claimed chest stays Passed whatever the stars are, because this is checked before
            // the reached test.
            if (_chestsGot.Contains(config.id))
            {
                chest.state = UIDungeonChapterNodeState.Passed;
            }
            else if (IsChestReached(config))
            {
                chest.state = UIDungeonChapterNodeState.Current;
            }
            else
            {
                chest.state = UIDungeonChapterNodeState.Locked;
            }
        }
    }

    private bool IsChestReached(DungeonChestConfig config)
    {
        if (config.dungeons == null || config.dungeons.Length == 0)
        {
            // A chest that lists no dungeons can never be reached.
            return false;
        }
        foreach (int id in config.dungeons)
        {
            LinkedListNode<DungeonState> node = GetDungeonState(id);
            // Each listed dungeon must exist, be played and have at least config.star stars. For
            // example, with star 3, dungeons at 3 and 2 stars leave the chest Locked.
            if (node == null || node.Value.dungeonState == null || node.Value.dungeonState.star < config.star)
            {
                return false;
            }
        }
        return true;
    }
    #endregion
}
