/*
 * Sends the player service requests: Midas, name and avatar, energy, sign-in, VIP gift, and the
 * charge shop and awards. Most requests carry only the packet type. ServicesReplies is the second
 * step of PlayerController.Replies. Several reply packets share one model class, and a number
 * passed to its constructor tells them apart. ChargeShopBuy is mapped without a send method in
 * this class.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 玩家：点金手、改名和头像、体力、签到、VIP礼包和充值
    /// </summary>
    public partial class PlayerController
    {
        public void GetMidasInfo()
        {
            Net.Send((ushort)PacketType.MidasInfo);
        }

        public void MidasClick()
        {
            Net.Send((ushort)PacketType.MidasClick);
        }

        public void ChangeName(string name)
        {
            // The name is sent as given; this method does not check it.
            Net.Send((ushort)PacketType.PlayerChangeName, new proto.m_player_change_name_tos { name = name });
        }

        public void ChangeAvatar(int avatar)
        {
            Net.Send((ushort)PacketType.PlayerChangeAvatar, new proto.m_player_change_avatar_tos { avatar = avatar });
        }

        public void GetEnergyInfo()
        {
            Net.Send((ushort)PacketType.PlayerEnergyInfo);
        }

        public void BuyEnergy()
        {
            Net.Send((ushort)PacketType.PlayerEnergyBuy);
        }

        public void GetSignInfo()
        {
            Net.Send((ushort)PacketType.PlayerSignInfo);
        }

        public void SignClick()
        {
            Net.Send((ushort)PacketType.PlayerSignClick);
        }

        public void GetVipGift()
        {
            Net.Send((ushort)PacketType.PlayerGetVipGift);
        }

        public void GetChargeShopInfo()
        {
            Net.Send((ushort)PacketType.ChargeShopInfo);
        }

        public void GetChargeState()
        {
            Net.Send((ushort)PacketType.ChargeState);
        }

        public void GetChargeAccAward(int id)
        {
            // Accumulated and consecutive charge awards use the same message type; only the packet
            // type differs.
            Net.Send((ushort)PacketType.ChargeAccAward, new proto.m_charge_award_tos { id = id });
        }

        public void GetChargeContAward(int id)
        {
            Net.Send((ushort)PacketType.ChargeContAward, new proto.m_charge_award_tos { id = id });
        }

        public void GetFirstChargeState()
        {
            Net.Send((ushort)PacketType.ChargeFirstState);
        }

        public void GetFirstChargeAward()
        {
            Net.Send((ushort)PacketType.ChargeGetFirstAward);
        }

        partial void ServicesReplies(PacketType type, ref Model model)
        {
            // Runs between PlayerInfoReplies and TutorialReplies, so a later step setting one of
            // these types would replace the model made here.
            switch (type)
            {
                case PacketType.MidasInfo:
                    model = new MidasInfoModel();
                    break;
                case PacketType.MidasClick:
                    model = new MidasClickModel();
                    break;
                case PacketType.PlayerChangeName:
                    // Name and avatar changes share PlayerProfileModel; only the constructor
                    // number differs.
                    model = new PlayerProfileModel(11004);
                    break;
                case PacketType.PlayerChangeAvatar:
                    model = new PlayerProfileModel(11005);
                    break;
                case PacketType.PlayerEnergyInfo:
                    model = new EnergyInfoModel();
                    break;
                case PacketType.PlayerEnergyBuy:
                    model = new EnergyBuyModel();
                    break;
                case PacketType.PlayerSignInfo:
                    model = new SignInfoModel();
                    break;
                case PacketType.PlayerSignClick:
                    model = new SignClickModel();
                    break;
                case PacketType.PlayerGetVipGift:
                    // The VIP gift and the two charge award replies share ChargeAwardModel, each
                    // with its own number.
                    model = new ChargeAwardModel(11010);
                    break;
                case PacketType.ChargeShopInfo:
                    model = new ChargeShopInfoModel();
                    break;
                // No method in this class sends ChargeShopBuy; its reply is still given a model.
                case PacketType.ChargeShopBuy:
                    model = new ChargeShopBuyModel();
                    break;
                case PacketType.ChargeState:
                    model = new ChargeStateModel();
                    break;
                case PacketType.ChargeAccAward:
                    model = new ChargeAwardModel(11016);
                    break;
                case PacketType.ChargeContAward:
                    model = new ChargeAwardModel(11017);
                    break;
                case PacketType.ChargeFirstState:
                    model = new ChargeFirstStateModel();
                    break;
                case PacketType.ChargeGetFirstAward:
                    model = new ChargeFirstAwardModel();
                    break;
            }
        }
    }
}
