using System.Collections.Generic;

/// <summary>
/// game 配置组：宝箱（转盘）规则
/// </summary>
public partial class GameConfigCollection
{
    /// <summary>
    /// Chest (wheel) rules. The field has no initializer, so it stays null until assigned.
    /// </summary>
    public List<ChestConfig> ChestConfigList;
}
