/*
 * Defines the protobuf messages for dungeons: entering, finishing, farming, resetting and opening
 * treasures, each request (_tos) paired with its reply (_toc), plus the state and drop records
 * they share. Fields travel by ProtoMember number, so those numbers must match the server. List
 * fields start empty, so a reply without entries decodes to an empty list instead of null. Several
 * replies carry dungeon_state and player as lists, so a reader must check Count before taking an
 * entry.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 一个副本的状态（打过的副本才有）
    /// </summary>
    [ProtoContract]
    public class p_dungeon_state
    {
        [ProtoMember(1)] public int dungeon_id;
        [ProtoMember(2)] public int star;               //最好星级
        [ProtoMember(3)] public int times;              //已进入次数（含各次重置前的）
        [ProtoMember(4)] public int reset;              //已重置次数
        [ProtoMember(5)] public int last_finish_time;   //上次完成的服务器时间
    }

    /// <summary>
    /// 一个掉落：关卡、掉落它的怪物（0为这一波最后）、物品和数量
    /// </summary>
    [ProtoContract]
    public class p_dungeon_drops
    {
        [ProtoMember(1)] public int goods_tid;
        [ProtoMember(2)] public int num;
        [ProtoMember(3)] public int mon_id;
        [ProtoMember(4)] public int stage_id;
    }

    /// <summary>
    /// 扫荡的一次：经验、金币和掉落
    /// </summary>
    [ProtoContract]
    public class p_dungeon_dungeon_drops
    {
        [ProtoMember(1)] public int exp;
        [ProtoMember(2)] public int coin;
        [ProtoMember(3)] public List<p_dungeon_drops> drops = new List<p_dungeon_drops>();
    }

    [ProtoContract]
    public class m_dungeon_enter_tos
    {
        [ProtoMember(1)] public int dungeon_id;
        [ProtoMember(2)] public int battle_type;
        [ProtoMember(3)] public List<int> heros = new List<int>();
    }

    [ProtoContract]
    public class m_dungeon_enter_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int dungeon_id;
        [ProtoMember(3)] public int battle_type;
        /// <summary>
        /// Drops arrive in the enter reply, each tagged with its stage_id and mon_id.
        /// </summary>
        [ProtoMember(4)] public List<p_dungeon_drops> drops = new List<p_dungeon_drops>();
        [ProtoMember(5)] public List<p_player> player = new List<p_player>();
        [ProtoMember(6)] public List<p_dungeon_state> dungeon_state = new List<p_dungeon_state>();
    }

    [ProtoContract]
    public class m_dungeon_finish_tos
    {
        [ProtoMember(1)] public int dungeon_id;
        [ProtoMember(2)] public int result;             //BattleResult
        [ProtoMember(3)] public int star;
    }

    [ProtoContract]
    public class m_dungeon_finish_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int battle_result;      //1: 胜利
        [ProtoMember(3)] public List<p_dungeon_state> dungeon_state = new List<p_dungeon_state>();
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
        [ProtoMember(5)] public int team_exp;
        /// <summary>
        /// heros holds full p_hero records, unlike the plain ints sent in the enter request.
        /// </summary>
        [ProtoMember(6)] public List<p_hero> heros = new List<p_hero>();
    }

    [ProtoContract]
    public class m_dungeon_state_toc
    {
        /// <summary>
        /// A push of state records only; a dungeon with no record here has not been played.
        /// </summary>
        [ProtoMember(1)] public List<p_dungeon_state> dungeon_state = new List<p_dungeon_state>();
    }

    [ProtoContract]
    public class m_dungeon_farm_tos
    {
        [ProtoMember(1)] public int dungeon_id;
        [ProtoMember(2)] public int times;
    }

    [ProtoContract]
    public class m_dungeon_farm_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_dungeon_state> dungeon_state = new List<p_dungeon_state>();
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
        /// <summary>
        /// Holds one p_dungeon_dungeon_drops per run, each with its own exp, coin and drops.
        /// drops_extra is a single flat list beside them.
        /// </summary>
        [ProtoMember(4)] public List<p_dungeon_dungeon_drops> drops = new List<p_dungeon_dungeon_drops>();
        [ProtoMember(5)] public List<p_dungeon_drops> drops_extra = new List<p_dungeon_drops>();
    }

    [ProtoContract]
    public class m_dungeon_reset_tos
    {
        /// <summary>
        /// Only the dungeon id is sent; the reply returns state and player lists.
        /// </summary>
        [ProtoMember(1)] public int dungeon_id;
    }

    [ProtoContract]
    public class m_dungeon_reset_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_dungeon_state> dungeon_state = new List<p_dungeon_state>();
        [ProtoMember(3)] public List<p_player> player = new List<p_player>();
    }

    [ProtoContract]
    public class m_dungeon_treasure_state_toc
    {
        /// <summary>
        /// The full list of ids, which the open reply sends again in its own treasure_id_got.
        /// </summary>
        [ProtoMember(1)] public List<int> treasure_id_got = new List<int>();
    }

    [ProtoContract]
    public class m_dungeon_treasure_open_tos
    {
        [ProtoMember(1)] public int treasure_id;
    }

    [ProtoContract]
    public class m_dungeon_treasure_open_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int treasure_id;
        [ProtoMember(3)] public List<int> treasure_id_got = new List<int>();
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
    }
}
