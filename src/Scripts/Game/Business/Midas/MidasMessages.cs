/*
 * Protobuf contracts for the server's midas and energy replies: daily use counts with their caps,
 * coins gained and the multiplier, energy buy counts and refresh time, and the changed player. The
 * ProtoMember numbers are wire tags, so reordering or reusing them breaks decoding.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 11002 点金手：今天已用次数和上限
    /// </summary>
    [ProtoContract]
    public class m_player_midas_info_toc
    {
        [ProtoMember(1)] public int midas_times;
        [ProtoMember(2)] public int midas_max_times;
    }

    /// <summary>
    /// 11003 使用点金手：得到的金币和暴击倍数，次数和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_player_midas_click_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int midas_times;
        [ProtoMember(3)] public int midas_max_times;
        [ProtoMember(4)] public int coin;
        [ProtoMember(5)] public int multiple;
        /// <summary>
        /// May be empty; check Count before reading the first player.
        /// </summary>
        [ProtoMember(6)] public List<p_player> player = new List<p_player>();
    }

    /// <summary>
    /// 11006 体力：今天的购买次数和上次恢复体力的时间
    /// </summary>
    [ProtoContract]
    public class m_player_energy_info_toc
    {
        [ProtoMember(1)] public int buy_times;
        [ProtoMember(2)] public int last_refresh_time;
    }

    /// <summary>
    /// 11007 购买体力：新的购买次数和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_player_energy_buy_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int buy_times;
        [ProtoMember(3)] public int last_refresh_time;
        /// <summary>
        /// May be empty as well; check Count before use.
        /// </summary>
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
    }
}
