/*
 * Adds to the partial game config group the lists for Midas, shop, sign-in, energy purchase,
 * charge, VIP and gift rules, and adds the notice templates to the system group; these are plain
 * public fields, so a list that was never set is null.
 */
using System.Collections.Generic;

/// <summary>
/// game 配置组：点金手、商店、签到、体力购买、充值和VIP、礼包
/// </summary>
public partial class GameConfigCollection
{
    public List<MidasConfig> MidasConfigList;
    /// <summary>
    /// 点金手得到的金币，按角色等级（第 lv-1 项）
    /// </summary>
    public int[] MidasCoinConfigList;
    public List<ShopConfig> ShopConfigList;
    public List<SignConfig> SignConfigList;
    public List<EnergyBuyRule> BuyEnergyCost;
    public List<ChargeShopConfig> ChargeShopConfigList;
    public List<ChargeAccConfig> ChargeAccConfigList;
    public List<ChargeContConfig> ChargeContConfigList;
    public List<VipConfig> VipConfigList;
    public List<VipDescConfig> VipDescConfigList;
    public List<GiftConfig> GiftConfigList;
}

/// <summary>
/// system 配置组：游戏公告的模板
/// </summary>
public partial class SystemConfigCollection
{
    public List<SystemNoticeConfig> SystemNoticeConfigList;
}
