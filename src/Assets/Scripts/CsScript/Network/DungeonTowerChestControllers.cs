/*
 * Sends the requests for dungeons, the tower, and goods chests and composing, and maps each reply
 * packet type to a new model. Enter requests copy an optional hero list into the message.
 * FinishDungeon reads the current dungeon id from MyBattleManager. The tower result message splits
 * the units by battle group. Some reply types, such as dungeon state and chest state, have no send
 * method here and are only handled when they arrive.
 */
using System.Collections.Generic;
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 副本：进入、结束、扫荡、重置次数、章内宝箱
    /// </summary>
    public partial class DungeonController
    {
        public void EnterDungeonRequest(int dungeonId, BattleType type, int[] heroes)
        {
            proto.m_dungeon_enter_tos message = new proto.m_dungeon_enter_tos { dungeon_id = dungeonId, battle_type = (int)type };
            // A null hero list is allowed; nothing is added, and the message's heros field is sent
            // as it is.
            if (heroes != null)
            {
                message.heros.AddRange(heroes);
            }
            Net.Send((ushort)PacketType.Dungeon_Enter, message);
        }

        public void FinishDungeon(int result, int star)
        {
            // The dungeon id is not a parameter; it is read from MyBattleManager when this runs,
            // so call it before the battle manager moves to another dungeon.
            Net.Send((ushort)PacketType.Dungeon_Finish, new proto.m_dungeon_finish_tos
            {
                dungeon_id = mySingleton<MyBattleManager>.Instance.DungeonId,
                result = result,
                star = star
            });
        }

        public void FarmDungeon(int dungeonId, int times)
        {
            Net.Send((ushort)PacketType.Dungeon_Farm, new proto.m_dungeon_farm_tos { dungeon_id = dungeonId, times = times });
        }

        public void ResetTimes(int dungeonId)
        {
            Net.Send((ushort)PacketType.Dungeon_Reset, new proto.m_dungeon_reset_tos { dungeon_id = dungeonId });
        }

        public void ChestOpen(int chestId)
        {
            // The chest id goes into the message's treasure_id field.
            Net.Send((ushort)PacketType.Dungeon_ChestOpen, new proto.m_dungeon_treasure_open_tos { treasure_id = chestId });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            // Dungeon_State and Dungeon_ChestState are mapped although no method here sends them.
            switch (type)
            {
                case PacketType.Dungeon_Enter:
                    model = new FirstDungeonModel();
                    break;
                case PacketType.Dungeon_Finish:
                    model = new DungeonFinshModel();
                    break;
                case PacketType.Dungeon_State:
                    model = new DungeonStateModel();
                    break;
                case PacketType.Dungeon_Farm:
                    model = new DungeonFarmModel();
                    break;
                case PacketType.Dungeon_Reset:
                    model = new DungeonResetModel();
                    break;
                case PacketType.Dungeon_ChestState:
                    model = new DungeonChestStateModel();
                    break;
                case PacketType.Dungeon_ChestOpen:
                    model = new DungeonChestOpenModel();
                    break;
            }
        }
    }

    /// <summary>
    /// 爬塔：信息、守关队伍、进入战斗、战斗结果、宝箱、重置
    /// </summary>
    public partial class TowerController
    {
        public void GetTowerInfo()
        {
            // Sends an empty message object, while the argument-free methods in other controllers
            // send only the packet type.
            Net.Send((ushort)PacketType.Tower_Info, new proto.m_tower_info_tos());
        }

        public void GetTowerTeamInfo(int index)
        {
            Net.Send((ushort)PacketType.Tower_TeamInfo, new proto.m_tower_team_info_tos { index = index });
        }

        /// <summary>
        /// Takes the same data as EnterDungeonRequest, but here the hero array comes before the
        /// battle type.
        /// </summary>
        public void EnterTowerBattle(int dungeonId, int[] heroes, BattleType type)
        {
            proto.m_tower_enter_tos message = new proto.m_tower_enter_tos { dungeon_id = dungeonId, battle_type = (int)type };
            if (heroes != null)
            {
                message.heros.AddRange(heroes);
            }
            Net.Send((ushort)PacketType.Tower_Enter, message);
        }

        /// <summary>
        /// 战斗结果和双方各单位剩余的血和怒
        /// </summary>
        public void SendBattleResult(List<Hero> heroes, int result)
        {
            proto.m_tower_battle_info_tos message = new proto.m_tower_battle_info_tos { result = result };
            // heroes must not be null. Units keep their list order inside each side. A unit in
            // BattleGroup.Left goes to hero_attr, and a unit in any other group goes to
            // enemy_attr.
            foreach (Hero hero in heroes)
            {
                if (hero.group == (ushort)BattleGroup.Left)
                {
                    // Each unit's attributes come from MyTowerManager.GetBattleAttr.
                    message.hero_attr.Add(MyTowerManager.GetBattleAttr(hero));
                }
                else
                {
                    message.enemy_attr.Add(MyTowerManager.GetBattleAttr(hero));
                }
            }
            Net.Send((ushort)PacketType.Tower_Battle_Info, message);
        }

        public void OpenChest()
        {
            Net.Send((ushort)PacketType.Tower_Open_Chest, new proto.m_tower_open_chest_tos());
        }

        public void TowerReset()
        {
            Net.Send((ushort)PacketType.Tower_Reset, new proto.m_tower_reset_tos());
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            // Each of the six tower requests above has exactly one reply case.
            switch (type)
            {
                case PacketType.Tower_TeamInfo:
                    model = new TowerTeamInfoModel();
                    break;
                case PacketType.Tower_Info:
                    model = new TowerInfoModel();
                    break;
                case PacketType.Tower_Battle_Info:
                    model = new TowerBattleInfoModel();
                    break;
                case PacketType.Tower_Open_Chest:
                    model = new TowerOpenChestModel();
                    break;
                case PacketType.Tower_Reset:
                    model = new TowerResetModel();
                    break;
                case PacketType.Tower_Enter:
                    model = new TowerEnterModel();
                    break;
            }
        }
    }

    /// <summary>
    /// 物品：宝箱（转盘）信息和抽取、合成
    /// </summary>
    public partial class GoodsController
    {
        public void GetChestInfo()
        {
            Net.Send((ushort)PacketType.Chest_Info, new proto.m_goods_treasurebox_info_tos());
        }

        public void ChestDrawLottery(int boxId, int times)
        {
            // times is passed through unchecked; this class does not limit how many draws one
            // request asks for.
            Net.Send((ushort)PacketType.Chest_Draw, new proto.m_goods_treasurebox_open_tos { box_id = boxId, times = times });
        }

        public void GoodsCompose(ComposeConfig config, int times)
        {
            // config must not be null; only its compose_id is sent, and the rest of the config is
            // not used here.
            Net.Send((ushort)PacketType.Goods_Compose, new proto.m_goods_compose_tos { compose_id = config.compose_id, times = times });
        }

        partial void ChestAndComposeReplies(PacketType type, ref Model model)
        {
            // Called second by GoodsController.Replies, after GoodsReplies and before ShopReplies.
            switch (type)
            {
                case PacketType.Chest_Info:
                    model = new ChestInfoModel();
                    break;
                case PacketType.Chest_Draw:
                    model = new ChestDrawModel();
                    break;
                case PacketType.Goods_Compose:
                    model = new GoodsComposeModel();
                    break;
            }
        }
    }
}
