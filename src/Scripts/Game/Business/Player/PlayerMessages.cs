/*
 * Protobuf-net message classes for the player record and the account check. p_player is what
 * PlayerInfo.SetData copies into the client's player singleton, and the same type also arrives
 * inside the shop, sign and task replies after a change. The ProtoMember numbers define the wire
 * format, not the field names, so renaming a field is harmless but renumbering one breaks the
 * exchange with the server.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    [ProtoContract]
    public class p_player
    {
        [ProtoMember(1)] public int id;
        /// <summary>
        /// When the name is absent on the wire it stays null, and PlayerInfo.SetData replaces that
        /// with an empty string.
        /// </summary>
        [ProtoMember(2)] public string name;
        [ProtoMember(3)] public int head;
        [ProtoMember(4)] public int level;
        [ProtoMember(5)] public int exp;
        [ProtoMember(6)] public int exp_max;
        [ProtoMember(7)] public int hero_level;
        [ProtoMember(8)] public int vip_level;
        [ProtoMember(9)] public int vip_exp;
        [ProtoMember(10)] public int coin;
        [ProtoMember(11)] public int gold;
        [ProtoMember(12)] public int coin_tower;
        [ProtoMember(13)] public int coin_arena;
        [ProtoMember(14)] public int energy;
        [ProtoMember(15)] public int energy_max;
        [ProtoMember(16)] public int skill_point;
        [ProtoMember(17)] public int skill_point_last_time;
        [ProtoMember(18)] public int month_card_end_time;
    }

    [ProtoContract]
    public class m_account_check_tos
    {
        [ProtoMember(1)] public string accid;
        [ProtoMember(2)] public int timestamp;
        [ProtoMember(3)] public string safecode;
        [ProtoMember(4)] public int relogin;
    }

    [ProtoContract]
    public class m_account_check_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int role_id;
    }

    [ProtoContract]
    public class m_player_get_info_toc
    {
        [ProtoMember(1)] public p_player player;
        [ProtoMember(2)] public int server_time;
    }
}
