/// <summary>
/// 显示用物品节点的编号（不是背包里的物品，与其他奖励显示用的编号 1 相同）
/// </summary>
public static class GoodsNodeType
{
    public const int Default = 1;
}

/// <summary>
/// 物品图标的数量显示方式（传给 GoodsNode 的星级参数，与其他奖励显示用的 1 相同）
/// </summary>
public enum CountType
{
    Cost = 1,
}
