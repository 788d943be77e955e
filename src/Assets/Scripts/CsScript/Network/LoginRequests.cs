/*
 * Requests sent on entering the main city; each sends only a packet type, with no body, through
 * Net.Send.
 */
using mypacket;

namespace control
{
    /// <summary>
    /// 进入主城时取玩家的数据（回复的Model由各功能区映射）
    /// </summary>
    public partial class HeroController
    {
        public void GetHeroList()
        {
            // Packet types are ushort, the same width as the header's type field.
            Net.Send((ushort)PacketType.Hero_List);
        }

        public void GetFormation()
        {
            Net.Send((ushort)PacketType.HeroGetFormation);
        }
    }

    public partial class DungeonController
    {
        public void GetDungeonState()
        {
            Net.Send((ushort)PacketType.Dungeon_State);
        }

        public void GetChestState()
        {
            Net.Send((ushort)PacketType.Dungeon_ChestState);
        }
    }

    public partial class MailController
    {
        public void GetMailList()
        {
            Net.Send((ushort)PacketType.Mail_List);
        }
    }
}
