/*
 * Protobuf-net messages for shops. There is a request for a shop's info, a buy request and a
 * refresh request. The replies carry shop states as a list of t_goods_shop_info, each holding its
 * goods. The change reply after a purchase or refresh also carries the updated player as a list of
 * p_player.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 商店：下次刷新时间、消失时间（0 不消失）、今天的刷新次数和下次刷新的花费、货物
    /// </summary>
    [ProtoContract]
    public class t_goods_shop_info
    {
        [ProtoMember(1)] public int shop_id;
        [ProtoMember(2)] public int refresh_time;
        [ProtoMember(3)] public int disappear_time;
        [ProtoMember(4)] public int refresh_times;
        [ProtoMember(5)] public int refresh_cost;
        /// <summary>
        /// Starts as an empty list, so a shop with no goods on the wire decodes to an empty list
        /// and not to null. protobuf-net appends the decoded items to this existing list.
        /// </summary>
        [ProtoMember(6)] public List<p_shop_goods> shop_goods = new List<p_shop_goods>();
    }

    /// <summary>
    /// 商店的一件货物：num 剩余可买数量，price_type 货币类型（MoneyType）
    /// </summary>
    [ProtoContract]
    public class p_shop_goods
    {
        [ProtoMember(1)] public int shop_goods_id;
        [ProtoMember(2)] public int goods_tid;
        [ProtoMember(3)] public int num;
        [ProtoMember(4)] public int price;
        /// <summary>
        /// A plain int holding a MoneyType number, so a currency number the enum does not know
        /// still decodes. Compare it with (int)MoneyType values.
        /// </summary>
        [ProtoMember(5)] public int price_type;
    }

    [ProtoContract]
    public class m_goods_shop_info_tos
    {
        [ProtoMember(1)] public int shop_id;
    }

    /// <summary>
    /// 13005 商店信息
    /// </summary>
    [ProtoContract]
    public class m_goods_shop_info_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<t_goods_shop_info> shop_info = new List<t_goods_shop_info>();
    }

    [ProtoContract]
    public class m_goods_shop_buy_tos
    {
        [ProtoMember(1)] public int shop_id;
        [ProtoMember(2)] public int shop_goods_id;
        [ProtoMember(3)] public int goods_tid;
    }

    [ProtoContract]
    public class m_goods_shop_refresh_tos
    {
        [ProtoMember(1)] public int shop_id;
    }

    /// <summary>
    /// 13006 购买、13007 刷新：商店的新状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_goods_shop_change_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<t_goods_shop_info> shop_info = new List<t_goods_shop_info>();
        /// <summary>
        /// This is a repeated field, so it can arrive empty. Check the count before taking the
        /// first entry.
        /// </summary>
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }
}
