/*
 * Defines the protobuf messages for treasure boxes and item composing, each request (_tos) paired
 * with its reply (_toc). Fields travel by ProtoMember number, so renumbering one breaks decoding
 * against the server. List fields start empty, so a reply without entries yields an empty list
 * rather than null.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 一个宝箱（转盘）的使用信息
    /// </summary>
    [ProtoContract]
    public class t_goods_treasurebox_info
    {
        [ProtoMember(1)] public int box_id;
        [ProtoMember(2)] public int free_now_times;     //今天已用的免费次数
        [ProtoMember(3)] public int free_next_time;     //下次可免费的服务器时间，0为现在
        [ProtoMember(4)] public int times;              //已抽取的总次数
    }

    /// <summary>
    /// 一种物品和数量
    /// </summary>
    [ProtoContract]
    public class p_goods_type_list
    {
        [ProtoMember(1)] public int goods_tid;
        [ProtoMember(2)] public int num;
    }

    /// <summary>
    /// Carries no fields; sending it is the whole request.
    /// </summary>
    [ProtoContract]
    public class m_goods_treasurebox_info_tos
    {
    }

    [ProtoContract]
    public class m_goods_treasurebox_info_toc
    {
        [ProtoMember(1)] public List<t_goods_treasurebox_info> box_list = new List<t_goods_treasurebox_info>();
    }

    [ProtoContract]
    public class m_goods_treasurebox_open_tos
    {
        /// <summary>
        /// The reply carries the same two fields, box_id and times, alongside result.
        /// </summary>
        [ProtoMember(1)] public int box_id;
        [ProtoMember(2)] public int times;
    }

    [ProtoContract]
    public class m_goods_treasurebox_open_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int box_id;
        [ProtoMember(3)] public int times;
        [ProtoMember(4)] public List<t_goods_treasurebox_info> box_info = new List<t_goods_treasurebox_info>();
        [ProtoMember(5)] public List<p_player> player_change = new List<p_player>();
        [ProtoMember(6)] public List<p_goods_type_list> goods_type_list = new List<p_goods_type_list>();
    }

    [ProtoContract]
    public class m_goods_compose_tos
    {
        [ProtoMember(1)] public int compose_id;
        [ProtoMember(2)] public int times;
    }

    [ProtoContract]
    public class m_goods_compose_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int compose_id;
        [ProtoMember(3)] public int goods_id;           //合成出的物品的唯一ID
        [ProtoMember(4)] public List<p_player> player_change = new List<p_player>();
    }
}
