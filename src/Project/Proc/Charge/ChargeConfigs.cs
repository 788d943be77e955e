/*
 * Serializable rows of the charge configuration: shop items, cumulative and consecutive charge
 * rewards, VIP levels with their privileges and description lines, and gift packs. MyChargeManager
 * copies them in once from the "game" collection.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 充值项：product_id 是计费SDK的商品号，month_card_day 非0的是月卡，is_double 非0的首次购买双倍
/// </summary>
[Serializable]
public class ChargeShopConfig
{
    public int id;
    public string product_id;
    public string name;
    public string desc;
    public string double_desc;
    public int icon;
    public int price;
    public int is_double;
    public int month_card_day;
}

/// <summary>
/// 累计充值奖励
/// </summary>
[Serializable]
public class ChargeAccConfig
{
    public int id;
    public string name;
    public int[] goods_tid;
    public int[] goods_num;
}

/// <summary>
/// 连续充值奖励：连续充值 day 天可领
/// </summary>
[Serializable]
public class ChargeContConfig
{
    public int id;
    public int day;
    public int[] goods_tid;
    public int[] goods_num;
}

/// <summary>
/// VIP等级：达到的VIP经验（累计充值）和各项特权（非0为开放）
/// </summary>
[Serializable]
public class VipConfig
{
    public int level;
    /// <summary>
    /// MyChargeManager keys VIP rows by level and takes the highest level as the max.
    /// GetVipConfigForFunc finds these int fields by name through reflection, so renaming one or
    /// changing its type breaks those lookups.
    /// </summary>
    public int exp;
    public int buy_power_times;
    public int can_sweep;
    public int can_sweep_multi;
    public int reset_dungeon_times;
    public int stren_one_action;
}

/// <summary>
/// VIP等级的特权说明（每行一条，"null" 为空行）
/// </summary>
[Serializable]
public class VipDescConfig
{
    public int level;
    public List<string> desc;
}

/// <summary>
/// 礼包（如首充礼包）的物品
/// </summary>
[Serializable]
public class GiftConfig
{
    public int id;
    public int[] goods_id;
    public int[] goods_num;
}
