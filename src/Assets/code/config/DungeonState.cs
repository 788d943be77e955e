/*
 * Data types for the dungeon map. Each DungeonState pairs a config with the server state and a
 * link to its chapter node, and each DungeonChapter is an ordered linked list of those states plus
 * its chest states.
 */
using System.Collections.Generic;

/// <summary>
/// 副本类型（DungeonInfo.type）：普通、精英、限时（按星期开放、分难度）、爬塔、竞技场
/// </summary>
public enum DungeonType
{
    None = 0,
    Normal = 1,
    Elite = 2,
    Activity = 3,
    Tower = 4,
    Arena = 5,
}

/// <summary>
/// 一个副本：配置、服务器给的状态（没有打过时为null）和所在的章
/// </summary>
public class DungeonState : IGridDataHolder
{
    public DungeonInfo dungeonConfig;
    public proto.p_dungeon_state dungeonState;
    public LinkedListNode<DungeonChapter> Chapter;
}

/// <summary>
/// 一章：按顺序的副本，章的类型、编号、开放等级（章内副本的最低等级）和章内宝箱
/// </summary>
public class DungeonChapter : LinkedList<DungeonState>
{
    public DungeonType Type;
    public int ChapterID;
    public int Level_Min;
    /// <summary>
    /// Keyed by chest config id; entries are created and then updated in place by
    /// MyDungeonManager.RefreshChests.
    /// </summary>
    public readonly Dictionary<int, DungeonChestState> ChestStates = new Dictionary<int, DungeonChestState>();
}

/// <summary>
/// 章内宝箱：已领取为Passed，条件达到为Current，否则Locked
/// </summary>
public class DungeonChestState
{
    public UIDungeonChapterNodeState state;
    public DungeonChestConfig config;
}
