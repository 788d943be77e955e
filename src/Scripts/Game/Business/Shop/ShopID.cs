/// <summary>
/// 商店编号（与商店配置的id和服务器的shop_id一致）
/// </summary>
public enum ShopID
{
    Arena = 1,
    Tower = 2,
}

/// <summary>
/// 货币类型（与货币物品的id一致，也是货币图标 money_icon_N 的编号）
/// </summary>
public enum MoneyType
{
    Coin = 1,
    Gold = 2,
    TowerCoin = 3,
    ArenaCoin = 4,
}

/// <summary>
/// 商店界面（刷新时找到对应的界面）
/// </summary>
public interface IShopModule
{
    ShopID ShopID { get; }
    void UpdateShopModule();
}
