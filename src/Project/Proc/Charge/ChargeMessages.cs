/*
 * Protobuf contracts for charging: per-item buy counts, the charge state with its award states,
 * and replies for shop info, state, award claims, payment arrival and the first-charge gift.
 * MyChargeManager stores buy counts through SetShopBuyTimes and the state through SetChargeState,
 * and its ChargeItemState and FirstChargeStateDef enums read the state ints. The ProtoMember
 * numbers are wire tags and must not change.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 一个充值项已买的次数（0 次时有首充双倍）
    /// </summary>
    [ProtoContract]
    public class t_charge_shop_buy_times
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int times;
    }

    /// <summary>
    /// 11013 充值项的购买次数
    /// </summary>
    [ProtoContract]
    public class m_charge_shop_info_toc
    {
        [ProtoMember(1)] public List<t_charge_shop_buy_times> buy_times = new List<t_charge_shop_buy_times>();
    }

    /// <summary>
    /// 一个充值奖励的状态（MyChargeManager.ChargeItemState；不在列表里的为不可领）
    /// </summary>
    [ProtoContract]
    public class t_charge_award_state
    {
        [ProtoMember(1)] public int id;
        /// <summary>
        /// Cast to ChargeItemState: 0 unavailable, 1 available, 2 awarded.
        /// MyChargeManager.GetAwardState treats an id missing from the list as unavailable.
        /// </summary>
        [ProtoMember(2)] public int state;
    }

    /// <summary>
    /// 充值状态：累计充值、连续充值天数、累计和连续充值奖励的状态、今天的VIP礼包状态
    /// </summary>
    [ProtoContract]
    public class t_charge_state
    {
        [ProtoMember(1)] public int acc_charge;
        [ProtoMember(2)] public int cont_charge_times;
        [ProtoMember(3)] public List<t_charge_award_state> acc_awards = new List<t_charge_award_state>();
        [ProtoMember(4)] public List<t_charge_award_state> cont_awards = new List<t_charge_award_state>();
        /// <summary>
        /// Read as a ChargeItemState; DetectVipGift also needs a VIP level above 0.
        /// </summary>
        [ProtoMember(5)] public int vip_gift;
    }

    /// <summary>
    /// 11015 充值状态
    /// </summary>
    [ProtoContract]
    public class m_charge_state_toc
    {
        [ProtoMember(1)] public t_charge_state state;
    }

    [ProtoContract]
    public class m_charge_award_tos
    {
        [ProtoMember(1)] public int id;
    }

    /// <summary>
    /// 11010 VIP礼包、11016 累计充值奖励、11017 连续充值奖励：新的充值状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_charge_award_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int id;
        /// <summary>
        /// Decodes as null when the field is absent; MyChargeManager.SetChargeState ignores null
        /// and keeps the state it already has.
        /// </summary>
        [ProtoMember(3)] public t_charge_state state;
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
    }

    /// <summary>
    /// 11014 充值到账（由服务器在支付完成后推送）：充值项的购买次数、充值状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_charge_shop_buy_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<t_charge_shop_buy_times> buy_times = new List<t_charge_shop_buy_times>();
        /// <summary>
        /// Can be null, as in the award reply. SetShopBuyTimes clears every stored count before
        /// adding the listed ones, so any item missing from buy_times loses its count.
        /// </summary>
        [ProtoMember(3)] public t_charge_state state;
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
    }

    /// <summary>
    /// 11018 首充礼包的状态（MyChargeManager.FirstChargeStateDef）
    /// </summary>
    [ProtoContract]
    public class m_charge_first_state_toc
    {
        [ProtoMember(1)] public int state;
    }

    /// <summary>
    /// 11019 领取首充礼包：新的状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_charge_first_award_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int state;
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }
}
