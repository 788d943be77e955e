using System.Collections.Generic;
using mypacket;
using proto;

namespace GameServer
{
    /// <summary>The player's data that the client asks for while it loads the town.</summary>
    static class Login
    {
        [Handles(PacketType.Hero_List)]
        static void HeroList(Session s)
        {
            m_hero_get_hero_list_toc reply = new m_hero_get_hero_list_toc();
            reply.hero_list.AddRange(s.State.heroes);
            s.Reply(PacketType.Hero_List, reply);
        }

        [Handles(PacketType.HeroGetFormation)]
        static void Formation(Session s)
        {
            m_hero_get_formation_toc reply = new m_hero_get_formation_toc();
            reply.formation.AddRange(s.State.formation);
            s.Reply(PacketType.HeroGetFormation, reply);
        }

        [Handles(PacketType.Goods_List)]
        static void GoodsList(Session s, m_goods_get_goods_list_tos request)
        {
            m_goods_get_goods_list_toc reply = new m_goods_get_goods_list_toc();
            reply.goods_list.AddRange(s.State.goods);
            s.Reply(PacketType.Goods_List, reply);
        }

        [Handles(PacketType.Dungeon_State)]
        static void DungeonState(Session s)
        {
            m_dungeon_state_toc reply = new m_dungeon_state_toc();
            reply.dungeon_state.AddRange(s.State.dungeons);
            s.Reply(PacketType.Dungeon_State, reply);
        }

        [Handles(PacketType.Dungeon_ChestState)]
        static void ChestState(Session s)
        {
            m_dungeon_treasure_state_toc reply = new m_dungeon_treasure_state_toc();
            reply.treasure_id_got.AddRange(s.State.chests_got);
            s.Reply(PacketType.Dungeon_ChestState, reply);
        }

        [Handles(PacketType.Mail_List)]
        static void MailList(Session s)
        {
            m_mail_list_toc reply = new m_mail_list_toc();
            reply.mail_list.AddRange(s.State.mails);
            s.Reply(PacketType.Mail_List, reply);
        }

        [Handles(PacketType.PlayerEnergyInfo)]
        static void EnergyInfo(Session s)
        {
            s.State.RegenEnergy();
            s.Reply(PacketType.PlayerEnergyInfo, new m_player_energy_info_toc { buy_times = s.State.energy_buy_times, last_refresh_time = s.State.energy_time });
        }
    }
}
