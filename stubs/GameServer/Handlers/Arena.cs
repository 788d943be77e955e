using System;
using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>The arena against the seeded players: the three ranked just above the player are the targets; a won
    /// challenge of a better-ranked target swaps the ranks; each challenge takes one of the day's tries and starts a
    /// cooldown; both can be reset for gold (the cost grows with the day's resets); every battle is kept for replay.</summary>
    public static class Arena
    {
        static void Ready(State st)
        {
            st.NewDay();
            if (st.arena_times < 0)
                st.arena_times = st.arena_max_times;
            if (st.arena_rank == 0)
                st.arena_rank = st.arena_rivals.Count + 1;
            foreach (p_arena_player rival in st.arena_rivals)
                if (rival.battle_force == 0)
                {
                    foreach (p_hero hero in rival.heroes)
                        rival.battle_force += st.RefreshHero(hero).battle_force;
                }
        }

        static List<p_hero> Heroes(State st, List<int> ids)
        {
            List<p_hero> list = new List<p_hero>();
            foreach (int id in ids)
                if (st.Hero(id) != null)
                    list.Add(st.Hero(id));
            return list;
        }

        public static p_arena_player Me(State st)
        {
            p_arena_player me = new p_arena_player { id = st.player.id, nick = st.player.name, avatar = st.player.head, level = st.player.level,
                rank = st.arena_rank, succ_times = st.arena_wins, score = st.arena_score };
            me.heroes.AddRange(Heroes(st, st.arena_defenders));
            foreach (p_hero h in me.heroes)
                me.battle_force += h.battle_force;
            return me;
        }

        static List<p_arena_player> Ranking(State st)
        {
            List<p_arena_player> all = new List<p_arena_player>(st.arena_rivals);
            all.Add(Me(st));
            all.Sort((a, b) => a.rank - b.rank);
            return all;
        }

        /// <summary>Three targets among the players ranked above (below, for the first), starting at the changing offset.</summary>
        public static p_arena_state StateOf(State st)
        {
            Ready(st);
            p_arena_state state = new p_arena_state { rank = st.arena_rank, score = st.arena_score, succ_times = st.arena_wins,
                challenge_times = st.arena_times, challenge_max_times = st.arena_max_times, next_challenge_time = st.arena_next_time,
                time_reset_cost = 10 * (st.arena_time_resets + 1), times_reset_cost = 50 * (st.arena_times_resets + 1) };
            List<p_arena_player> above = st.arena_rivals.FindAll(r => r.rank < st.arena_rank);
            if (above.Count == 0)
                above = new List<p_arena_player>(st.arena_rivals);
            above.Sort((a, b) => b.rank - a.rank);
            for (int i = 0; i < Math.Min(3, above.Count); i++)
                state.targets.Add(above[(st.arena_offset + i) % above.Count]);
            return state;
        }

        [Handles(PacketType.Arena_Info)]
        static void Info(Session s)
        {
            m_arena_info_toc reply = new m_arena_info_toc { result = 1 };
            reply.arena_state.Add(StateOf(s.State));
            reply.hero_ids.AddRange(s.State.arena_defenders);
            s.Reply(PacketType.Arena_Info, reply);
        }

        [Handles(PacketType.Arena_Change_Defender)]
        static void ChangeDefender(Session s, m_arena_change_defender_tos request)
        {
            List<int> ids = request.hero_ids.FindAll(id => s.State.Hero(id) != null);
            m_arena_change_defender_toc reply = new m_arena_change_defender_toc { result = ids.Count > 0 ? 1 : 0 };
            if (reply.result == 1)
            {
                s.State.arena_defenders.Clear();
                s.State.arena_defenders.AddRange(ids);
            }
            reply.hero_ids.AddRange(s.State.arena_defenders);
            s.Reply(PacketType.Arena_Change_Defender, reply);
        }

        [Handles(PacketType.Arena_Change_Target)]
        static void ChangeTarget(Session s)
        {
            s.State.arena_offset++;
            m_arena_change_target_toc reply = new m_arena_change_target_toc { result = 1 };
            reply.arena_state.Add(StateOf(s.State));
            s.Reply(PacketType.Arena_Change_Target, reply);
        }

        [Handles(PacketType.Arena_Challenge)]
        static void Challenge(Session s, m_arena_challenge_tos request)
        {
            State st = s.State;
            p_arena_state state = StateOf(st);
            p_arena_player target = state.targets.Find(t => t.id == request.target_id);
            m_arena_challenge_toc reply = new m_arena_challenge_toc();
            if (target == null || Heroes(st, request.hero_ids).Count == 0)
                reply.result = 0;
            else if (st.arena_times <= 0)
                reply.result = 6;
            else if (st.arena_next_time > State.Now)
                reply.result = 0;
            else
            {
                st.arena_times--;
                st.arena_next_time = State.Now + st.arena_cooldown;
                st.arena_num++;
                st.arena_target = target.id;
                st.arena_seed = st.Random.Next(1, 1000000);
                st.arena_attackers = new List<int>(request.hero_ids);
                st.Count("arena");
                reply.result = 1;
                reply.arena_num = st.arena_num;
                reply.seed = st.arena_seed;
                reply.defender_heros.AddRange(target.heroes);
            }
            s.Reply(PacketType.Arena_Challenge, reply);
        }

        [Handles(PacketType.Arena_Challenge_Result)]
        static void Result(Session s, m_arena_challenge_result_tos request)
        {
            State st = s.State;
            p_arena_player target = st.arena_target == 0 ? null : st.arena_rivals.Find(r => r.id == st.arena_target);
            m_arena_challenge_result_toc reply = new m_arena_challenge_result_toc();
            if (target == null || (request.result == 1 && request.arena_num != st.arena_num))
                reply.result = 0;
            else
            {
                bool win = request.result == 1;
                int oldRank = st.arena_rank;
                if (win)
                {
                    st.arena_wins++;
                    st.arena_score += st.arena_win_score;
                    if (target.rank < st.arena_rank)
                    {
                        st.arena_rank = target.rank;
                        target.rank = oldRank;
                    }
                }
                p_arena_player me = Me(st);
                ArenaRecord record = new ArenaRecord
                {
                    info = new p_arena_record { id = st.arena_records.Count + 1, attacker_id = me.id, attacker_nick = me.nick, attacker_avatar = me.avatar,
                        attacker_level = me.level, defender_id = target.id, defender_nick = target.nick, defender_avatar = target.avatar,
                        defender_level = target.level, attacker_win = win ? 1 : 0, time = State.Now },
                    battle = new p_battle_record { seed = st.arena_seed, attacker_id = me.id },
                };
                // copies: a hero levelled after the fight keeps its old record in the replay
                record.battle.attacker_heros.AddRange(Heroes(st, st.arena_attackers).ConvertAll(h => ProtoBuf.Serializer.DeepClone(h)));
                record.battle.defender_heros.AddRange(target.heroes.ConvertAll(h => ProtoBuf.Serializer.DeepClone(h)));
                st.arena_records.Insert(0, record);
                st.arena_target = 0;
                reply.result = 1;
                reply.battle_result = win ? 1 : 0;
                if (win && st.arena_rank < oldRank && st.arena_rank <= 3)
                    Notices.System(s.Host, 3, st.player.name, st.arena_rank.ToString());
            }
            reply.arena_state.Add(StateOf(st));
            s.Reply(PacketType.Arena_Challenge_Result, reply);
            if (reply.result == 1)
                s.Reply(PacketType.Arena_Battle_RecordUpdate, new m_arena_battle_record_update_toc());
        }

        [Handles(PacketType.Arena_Challenge_TimeReset)]
        static void TimeReset(Session s)
        {
            State st = s.State;
            p_arena_state state = StateOf(st);
            m_arena_challenge_time_reset_toc reply = new m_arena_challenge_time_reset_toc();
            if (st.arena_next_time <= State.Now)
                reply.result = 0;
            else if (!st.Pay(2, state.time_reset_cost))
                reply.result = 3;
            else
            {
                st.arena_next_time = 0;
                st.arena_time_resets++;
                reply.result = 1;
                reply.player_change.Add(st.player);
            }
            reply.arena_state.Add(StateOf(st));
            s.Reply(PacketType.Arena_Challenge_TimeReset, reply);
        }

        [Handles(PacketType.Arena_Challenge_TimesReset)]
        static void TimesReset(Session s)
        {
            State st = s.State;
            p_arena_state state = StateOf(st);
            m_arena_challenge_times_reset_toc reply = new m_arena_challenge_times_reset_toc();
            if (st.arena_times > 0)
                reply.result = 0;
            else if (!st.Pay(2, state.times_reset_cost))
                reply.result = 3;
            else
            {
                st.arena_times = st.arena_max_times;
                st.arena_times_resets++;
                reply.result = 1;
                reply.player_change.Add(st.player);
            }
            reply.arena_state.Add(StateOf(st));
            s.Reply(PacketType.Arena_Challenge_TimesReset, reply);
        }

        [Handles(PacketType.Arena_Battle_RecordList)]
        static void RecordList(Session s)
        {
            m_arena_battle_record_list_toc reply = new m_arena_battle_record_list_toc();
            foreach (ArenaRecord r in s.State.arena_records)
                reply.battle_records.Add(r.info);
            s.Reply(PacketType.Arena_Battle_RecordList, reply);
        }

        [Handles(PacketType.Arena_Battle_Record)]
        static void Record(Session s, m_arena_battle_record_tos request)
        {
            ArenaRecord r = s.State.arena_records.Find(x => x.info.id == request.id);
            m_arena_battle_record_toc reply = new m_arena_battle_record_toc { result = r != null ? 1 : 0 };
            if (r != null)
                reply.battle_record.Add(r.battle);
            s.Reply(PacketType.Arena_Battle_Record, reply);
        }

        [Handles(PacketType.Arena_RankList)]
        static void RankList(Session s)
        {
            Ready(s.State);
            m_arena_rank_list_toc reply = new m_arena_rank_list_toc();
            reply.rank_players.AddRange(Ranking(s.State));
            s.Reply(PacketType.Arena_RankList, reply);
        }

        [Handles(PacketType.Arena_RankPlayer)]
        static void RankPlayer(Session s, m_arena_rank_player_tos request)
        {
            Ready(s.State);
            p_arena_player player = Ranking(s.State).Find(p => p.id == request.id);
            m_arena_rank_player_toc reply = new m_arena_rank_player_toc { result = player != null ? 1 : 0 };
            if (player != null)
                reply.arena_rank_player.Add(player);
            s.Reply(PacketType.Arena_RankPlayer, reply);
        }
    }
}
