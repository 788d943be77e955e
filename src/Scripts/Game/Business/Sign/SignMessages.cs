/*
 * Protobuf-net messages for the monthly sign-in. One is the state reply. The other is the sign
 * reply, which wraps the new state and the changed player in repeated fields that can arrive
 * empty.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 11008 本月签到状态：已签到天数、今天是否已签、今天的VIP奖励是否已领
    /// </summary>
    [ProtoContract]
    public class m_player_sign_state_toc
    {
        [ProtoMember(1)] public int month;
        [ProtoMember(2)] public int sign_times;
        /// <summary>
        /// has_sign and has_got_vip are sent as ints, not bools.
        /// </summary>
        [ProtoMember(3)] public int has_sign;
        [ProtoMember(4)] public int has_got_vip;
    }

    /// <summary>
    /// 11009 签到（或领取当天的VIP奖励）：新的签到状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_player_sign_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<m_player_sign_state_toc> sign_state = new List<m_player_sign_state_toc>();
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }
}
