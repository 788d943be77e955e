using System.Collections.Generic;

/// <summary>
/// game 配置组：功能解锁
/// </summary>
public partial class GameConfigCollection
{
    /// <summary>
    /// Feature unlock rules. The field has no initializer, so it stays null until assigned.
    /// </summary>
    public List<FeatureConfig> FeatureConfigList;
}
