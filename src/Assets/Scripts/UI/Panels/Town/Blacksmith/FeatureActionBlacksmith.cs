/// <summary>
/// 铁匠铺的两项功能：功能解锁配置（game 的 FeatureConfigList）里它们的 id，
/// 解锁时教学事件 FeatureEnabled 的参数就是这个 id
/// </summary>
public enum FeatureActionBlacksmith
{
    Strengthen = 101,
    Upgrade = 102,
}
