/*
 * Protobuf contracts for the rename and avatar requests and for their shared reply, which carries
 * a result code and the changed player as a list.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    [ProtoContract]
    public class m_player_change_name_tos
    {
        [ProtoMember(1)] public string name;
    }

    [ProtoContract]
    public class m_player_change_avatar_tos
    {
        [ProtoMember(1)] public int avatar;
    }

    /// <summary>
    /// 11004 改名、11005 换头像：变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_player_change_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_player> player = new List<p_player>();
    }
}
