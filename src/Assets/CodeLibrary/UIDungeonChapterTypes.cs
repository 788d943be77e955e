/// <summary>
/// 章节地图上节点的种类：骨头（普通关）和钥匙（关键关，显示星级）
/// </summary>
public enum UIDungeonChapterNodeType
{
    Bone,
    Key,
}

/// <summary>
/// None is the first value, so a state field that was never set reads as None rather than Locked.
/// </summary>
public enum UIDungeonChapterNodeState
{
    None,
    Locked,
    Current,
    Passed,
}

/// <summary>
/// 章内宝箱的种类：小宝箱在Chest_0之前，Chest_0及以后为大宝箱（可预览奖励）
/// </summary>
public enum DungeonChapterChestType
{
    Mini = 0,
    Chest_0 = 1,
    Chest_1 = 2,
    Chest_2 = 3,
}

public enum UIDungeonMiniStarType
{
    Normal,
}
