/*
 * protobuf-net contracts for the arena messages: classes ending in _tos go to the server, _toc
 * classes come back, and p_ classes are shared structures. Each ProtoMember number is the field's
 * tag on the wire, so changing a number breaks compatibility with the server, while renaming a
 * field does not. List fields start out empty, so a message with no entries deserializes to an
 * empty list. That is why ArenaInfoModel can check arena_state.Count without a null check. Replies
 * that carry state put it in a list, and ArenaInfoModel reads only its first element.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace proto
{
    /// <summary>
    /// 竞技场里的一个玩家（挑战对手、排行榜）：名次、胜场、积分和防守阵容
    /// </summary>
    [ProtoContract]
    public class p_arena_player
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public string nick;
        [ProtoMember(3)] public int avatar;
        [ProtoMember(4)] public int level;
        [ProtoMember(5)] public int rank;
        [ProtoMember(6)] public int succ_times;
        [ProtoMember(7)] public int score;
        [ProtoMember(8)] public string guild_name;
        [ProtoMember(9)] public int battle_force;
        /// <summary>
        /// The defense lineup; stays empty when the server sends no heroes.
        /// </summary>
        [ProtoMember(10)] public List<p_hero> heroes = new List<p_hero>();
    }

    /// <summary>
    /// 自己的竞技场状态：名次、积分、胜场，今天剩余和最多的挑战次数，
    /// 可以再挑战的时间（冷却），重置冷却和购买次数的元宝花费，挑战对手
    /// </summary>
    [ProtoContract]
    public class p_arena_state
    {
        [ProtoMember(1)] public int rank;
        [ProtoMember(2)] public int score;
        [ProtoMember(3)] public int succ_times;
        [ProtoMember(4)] public int challenge_times;
        [ProtoMember(5)] public int challenge_max_times;
        [ProtoMember(6)] public int next_challenge_time;
        /// <summary>
        /// The two names differ by one letter. Following the order in the class summary, this one
        /// is the gold cost to clear the cooldown (19004).
        /// </summary>
        [ProtoMember(7)] public int time_reset_cost;
        /// <summary>
        /// The gold cost to buy more challenge attempts (19005).
        /// </summary>
        [ProtoMember(8)] public int times_reset_cost;
        [ProtoMember(9)] public List<p_arena_player> targets = new List<p_arena_player>();
    }

    /// <summary>
    /// 19001 竞技场信息：状态和防守英雄
    /// </summary>
    [ProtoContract]
    public class m_arena_info_toc
    {
        /// <summary>
        /// 1 means success; ArenaInfoModel shows any other value as a server notice.
        /// </summary>
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_arena_state> arena_state = new List<p_arena_state>();
        /// <summary>
        /// Handed to MyArenaManager.SetDefender.
        /// </summary>
        [ProtoMember(3)] public List<int> hero_ids = new List<int>();
    }

    /// <summary>
    /// Outgoing counterpart of 19002, carrying a target id and a list of hero ids.
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_tos
    {
        [ProtoMember(1)] public int target_id;
        [ProtoMember(2)] public List<int> hero_ids = new List<int>();
    }

    /// <summary>
    /// 19002 挑战：这次挑战的编号（胜利时随结果发回）、随机种子和对手的防守英雄
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// ArenaChallengeModel stores this on MyBattleManager.ArenaNum.
        /// </summary>
        [ProtoMember(2)] public int arena_num;
        /// <summary>
        /// Applied through MyRandom.SetSeed before the battle.
        /// </summary>
        [ProtoMember(3)] public int seed;
        /// <summary>
        /// Becomes MyBattleManager.ArenaList, whose hero_tid values pick the defenders' configs.
        /// </summary>
        [ProtoMember(4)] public List<p_hero> defender_heros = new List<p_hero>();
    }

    /// <summary>
    /// 挑战的结果：result 1 胜利，arena_num 是挑战的编号（失败时为0）
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_result_tos
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public int arena_num;
    }

    /// <summary>
    /// 19003 挑战结果：battle_result 1 胜利；新的竞技场状态
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_result_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// Separate from result: result is the request status, battle_result the outcome of the
        /// fight.
        /// </summary>
        [ProtoMember(2)] public int battle_result;
        [ProtoMember(3)] public List<p_arena_state> arena_state = new List<p_arena_state>();
    }

    /// <summary>
    /// 19004 重置挑战冷却：新的竞技场状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_time_reset_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_arena_state> arena_state = new List<p_arena_state>();
        [ProtoMember(3)] public List<p_player> player_change = new List<p_player>();
    }

    /// <summary>
    /// 19005 购买挑战次数：新的竞技场状态和变化后的玩家
    /// </summary>
    [ProtoContract]
    public class m_arena_challenge_times_reset_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_arena_state> arena_state = new List<p_arena_state>();
        [ProtoMember(3)] public List<p_player> player_change = new List<p_player>();
    }

    /// <summary>
    /// 一场竞技场战斗的记录：attacker_win 1 进攻方胜利，time 战斗时间
    /// </summary>
    [ProtoContract]
    public class p_arena_record
    {
        [ProtoMember(1)] public int id;
        [ProtoMember(2)] public int attacker_id;
        [ProtoMember(3)] public string attacker_nick;
        [ProtoMember(4)] public int attacker_avatar;
        [ProtoMember(5)] public int attacker_level;
        [ProtoMember(6)] public int defender_id;
        [ProtoMember(7)] public string defender_nick;
        [ProtoMember(8)] public int defender_avatar;
        [ProtoMember(9)] public int defender_level;
        [ProtoMember(10)] public int attacker_win;
        [ProtoMember(11)] public int time;
    }

    /// <summary>
    /// 19006 战斗记录列表
    /// </summary>
    [ProtoContract]
    public class m_arena_battle_record_list_toc
    {
        /// <summary>
        /// No result field; the message carries only the list.
        /// </summary>
        [ProtoMember(1)] public List<p_arena_record> battle_records = new List<p_arena_record>();
    }

    [ProtoContract]
    public class m_arena_battle_record_tos
    {
        /// <summary>
        /// Outgoing request carrying a single record id.
        /// </summary>
        [ProtoMember(1)] public int id;
    }

    /// <summary>
    /// 重放一场战斗所需：随机种子、进攻方和防守方的英雄
    /// </summary>
    [ProtoContract]
    public class p_battle_record
    {
        /// <summary>
        /// Same role as the seed in 19002, so a replay can repeat the battle's random rolls.
        /// </summary>
        [ProtoMember(1)] public int seed;
        [ProtoMember(2)] public int attacker_id;
        [ProtoMember(3)] public List<p_hero> attacker_heros = new List<p_hero>();
        [ProtoMember(4)] public List<p_hero> defender_heros = new List<p_hero>();
    }

    /// <summary>
    /// 19007 一场战斗的重放数据
    /// </summary>
    [ProtoContract]
    public class m_arena_battle_record_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_battle_record> battle_record = new List<p_battle_record>();
    }

    /// <summary>
    /// 19008 换一批对手：新的竞技场状态
    /// </summary>
    [ProtoContract]
    public class m_arena_change_target_toc
    {
        [ProtoMember(1)] public int result;
        [ProtoMember(2)] public List<p_arena_state> arena_state = new List<p_arena_state>();
    }

    /// <summary>
    /// 19009 有新的战斗记录（服务器推送，例如被别人挑战后）
    /// </summary>
    [ProtoContract]
    public class m_arena_battle_record_update_toc
    {
    }

    [ProtoContract]
    public class m_arena_change_defender_tos
    {
        /// <summary>
        /// The full list of heroes to set as defenders.
        /// </summary>
        [ProtoMember(1)] public List<int> hero_ids = new List<int>();
    }

    /// <summary>
    /// 19010 设置防守英雄：现在的防守英雄
    /// </summary>
    [ProtoContract]
    public class m_arena_change_defender_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// The defenders as they stand after the change.
        /// </summary>
        [ProtoMember(2)] public List<int> hero_ids = new List<int>();
    }

    /// <summary>
    /// 19011 排行榜
    /// </summary>
    [ProtoContract]
    public class m_arena_rank_list_toc
    {
        [ProtoMember(1)] public List<p_arena_player> rank_players = new List<p_arena_player>();
    }

    [ProtoContract]
    public class m_arena_rank_player_tos
    {
        /// <summary>
        /// Outgoing request carrying the id of one ranked player.
        /// </summary>
        [ProtoMember(1)] public int id;
    }

    /// <summary>
    /// 19012 排行榜上一个玩家的详情
    /// </summary>
    [ProtoContract]
    public class m_arena_rank_player_toc
    {
        [ProtoMember(1)] public int result;
        /// <summary>
        /// The player's details come wrapped in a list.
        /// </summary>
        [ProtoMember(2)] public List<p_arena_player> arena_rank_player = new List<p_arena_player>();
    }
}
