/*
 * Sends the arena requests to the server through Net.Send, one packet type per method, and picks
 * the model class for each arena reply. Requests that carry data build their proto message inline.
 * The methods with no arguments send only the packet type. Replies also maps
 * Arena_Battle_RecordUpdate, which no method in this class sends. The base Controller calls
 * Replies with each incoming packet type. The model built there is what reaches the rest of the
 * game, and it stays null for types not listed.
 */
using System.Collections.Generic;
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 竞技场：信息、挑战和结果、重置冷却和次数、战斗记录和重放、换对手、防守英雄、排行榜
    /// </summary>
    public partial class ArenaController
    {
        public void GetArenaInfo()
        {
            Net.Send((ushort)PacketType.Arena_Info);
        }

        public void Challenge(int targetId, int[] heroIds)
        {
            // heroIds must not be null: new List<int>(null) throws before anything is sent. The
            // list is a copy, so changing the array later does not change the message.
            Net.Send((ushort)PacketType.Arena_Challenge, new proto.m_arena_challenge_tos
            {
                target_id = targetId,
                hero_ids = new List<int>(heroIds)
            });
        }

        public void ChallengeResult(int result, int arenaNum)
        {
            // The result and arena number are passed through unchanged; this class does not check
            // them.
            Net.Send((ushort)PacketType.Arena_Challenge_Result, new proto.m_arena_challenge_result_tos
            {
                result = result,
                arena_num = arenaNum
            });
        }

        /// <summary>
        /// Two separate requests: this one resets the challenge cooldown, and ChallengeTimesReset
        /// below resets the challenge count.
        /// </summary>
        public void ChallengeTimeReset()
        {
            Net.Send((ushort)PacketType.Arena_Challenge_TimeReset);
        }

        public void ChallengeTimesReset()
        {
            Net.Send((ushort)PacketType.Arena_Challenge_TimesReset);
        }

        public void GetBattleRecordList()
        {
            Net.Send((ushort)PacketType.Arena_Battle_RecordList);
        }

        public void GetBattleRecord(int recordId)
        {
            // The record id goes into the message's id field; the server uses it to pick which
            // stored battle to return.
            Net.Send((ushort)PacketType.Arena_Battle_Record, new proto.m_arena_battle_record_tos { id = recordId });
        }

        public void ChangeTarget()
        {
            Net.Send((ushort)PacketType.Arena_Change_Target);
        }

        public void ChangeDefender(int[] heroIds)
        {
            // heroIds must not be null, for the same reason as in Challenge.
            Net.Send((ushort)PacketType.Arena_Change_Defender, new proto.m_arena_change_defender_tos
            {
                hero_ids = new List<int>(heroIds)
            });
        }

        public void GetRankList()
        {
            Net.Send((ushort)PacketType.Arena_RankList);
        }

        public void GetRankPlayer(int playerId)
        {
            // The player id is sent in the message's id field.
            Net.Send((ushort)PacketType.Arena_RankPlayer, new proto.m_arena_rank_player_tos { id = playerId });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            // Every arena packet type gets a new model. If the packet type is not listed, model is
            // left as the caller passed it.
            switch (type)
            {
                case PacketType.Arena_Info:
                    model = new ArenaInfoModel();
                    break;
                case PacketType.Arena_Challenge:
                    model = new ArenaChallengeModel();
                    break;
                case PacketType.Arena_Challenge_Result:
                    model = new ArenaChallengeResultModel();
                    break;
                case PacketType.Arena_Challenge_TimeReset:
                    model = new ArenaChallengeTimeResetModel();
                    break;
                case PacketType.Arena_Challenge_TimesReset:
                    model = new ArenaChallengeTimesResetModel();
                    break;
                case PacketType.Arena_Battle_RecordList:
                    model = new ArenaBattleRecordListModel();
                    break;
                case PacketType.Arena_Battle_Record:
                    model = new ArenaBattleRecordModel();
                    break;
                case PacketType.Arena_Change_Target:
                    model = new ArenaChangeTargetModel();
                    break;
                // This update packet has no matching send method here, so its model is built only
                // when the packet arrives unasked.
                case PacketType.Arena_Battle_RecordUpdate:
                    model = new ArenaBattleRecordUpdateModel();
                    break;
                case PacketType.Arena_Change_Defender:
                    model = new ArenaChangeDefenderModel();
                    break;
                case PacketType.Arena_RankList:
                    model = new ArenaRankListModel();
                    break;
                case PacketType.Arena_RankPlayer:
                    model = new ArenaRankPlayerModel();
                    break;
            }
        }
    }
}
