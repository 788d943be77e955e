/*
 * Protobuf contracts for the tower climb. Each _tos message goes to the server and each _toc is a
 * reply. The replies carry result, which the handlers treat as success when it is 1. They also
 * carry the tower state (stage_index, stage_state, reset_times) and hp/energy lists as
 * p_hero_attr, which MyTowerManager stores. The ProtoMember numbers are the wire field tags, so
 * changing or reusing one breaks the encoding shared with the server.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 爬塔一层的守关队伍
    /// </summary>
    [ProtoContract]
    public class p_tower_team
    {
        [ProtoMember(1)] public int avatar;
        [ProtoMember(2)] public string nick;
        [ProtoMember(3)] public int level;
        /// <summary>
        /// Repeated fields start as empty lists, so an absent field deserializes to an empty list,
        /// not null.
        /// </summary>
        [ProtoMember(4)] public List<p_hero> hero_list = new List<p_hero>();
    }

    [ProtoContract]
    public class m_tower_team_info_tos
    {
        /// <summary>
        /// The 1-based floor whose defending team is asked for.
        /// </summary>
        [ProtoMember(1)] public int index;
    }

    [ProtoContract]
    public class m_tower_team_info_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int index;
        [ProtoMember(3)] public p_tower_team team;
        [ProtoMember(4)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();   //当前层敌人剩余的血和怒
    }

    [ProtoContract]
    public class m_tower_info_tos
    {
    }

    [ProtoContract]
    public class m_tower_info_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int stage_index;        //当前层（从1开始）
        [ProtoMember(3)] public int stage_state;        //1: 挑战 2: 开宝箱
        [ProtoMember(4)] public int reset_times;        //剩余重置次数
        [ProtoMember(5)] public List<p_hero_attr> hero_attr = new List<p_hero_attr>();    //己方英雄剩余的血和怒
        [ProtoMember(6)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();
    }

    [ProtoContract]
    public class m_tower_enter_tos
    {
        [ProtoMember(1)] public int dungeon_id;
        [ProtoMember(2)] public List<int> heros = new List<int>();
        [ProtoMember(3)] public int battle_type;
    }

    [ProtoContract]
    public class m_tower_enter_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int dungeon_id;
        [ProtoMember(3)] public int battle_type;
        [ProtoMember(4)] public p_tower_team team;
        [ProtoMember(5)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();
    }

    [ProtoContract]
    public class m_tower_battle_info_tos
    {
        /// <summary>
        /// Outcome of the fight plus what remains of each side, in the p_hero_attr shape that
        /// GetBattleAttr builds.
        /// </summary>
        [ProtoMember(1)] public int result;             //BattleResult
        [ProtoMember(2)] public List<p_hero_attr> hero_attr = new List<p_hero_attr>();
        [ProtoMember(3)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();
    }

    [ProtoContract]
    public class m_tower_battle_info_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int battle_result;      //1: 胜利
        [ProtoMember(3)] public int stage_index;
        [ProtoMember(4)] public int stage_state;
        [ProtoMember(5)] public int reset_times;
        [ProtoMember(6)] public List<p_hero_attr> hero_attr = new List<p_hero_attr>();
        [ProtoMember(7)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();
        /// <summary>
        /// The handlers apply only the first player record.
        /// </summary>
        [ProtoMember(8)] public List<p_player> player = new List<p_player>();
    }

    [ProtoContract]
    public class m_tower_open_chest_tos
    {
    }

    [ProtoContract]
    public class m_tower_open_chest_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// Parallel lists: entry i of goods_tid and of goods_num give one reward item and its
        /// count.
        /// </summary>
        [ProtoMember(2)] public List<int> goods_tid = new List<int>();
        [ProtoMember(3)] public List<int> goods_num = new List<int>();
        [ProtoMember(4)] public List<p_player> player = new List<p_player>();
        /// <summary>
        /// This reply has no reset_times, so the handler keeps the stored count.
        /// </summary>
        [ProtoMember(5)] public int stage_index;
        [ProtoMember(6)] public int stage_state;
    }

    [ProtoContract]
    public class m_tower_reset_tos
    {
    }

    [ProtoContract]
    public class m_tower_reset_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int stage_index;
        [ProtoMember(3)] public int stage_state;
        [ProtoMember(4)] public int reset_times;
        [ProtoMember(5)] public List<p_hero_attr> hero_attr = new List<p_hero_attr>();
        [ProtoMember(6)] public List<p_hero_attr> enemy_attr = new List<p_hero_attr>();
        [ProtoMember(7)] public List<p_player> player = new List<p_player>();
    }
}
