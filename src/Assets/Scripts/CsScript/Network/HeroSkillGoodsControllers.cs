/*
 * Sends the hero, hero skill, and goods requests, and maps each reply packet type to a new model.
 * Some requests are built inside the method. Others, such as star upgrades, take a message the
 * caller has already filled. HeroController also maps the hero list and formation packets, which
 * this class never sends. The goods part is the first step of GoodsController.Replies.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 英雄：装备、升星、英雄卡
    /// </summary>
    public partial class HeroController
    {
        public void EquipOn(int goodsId, int heroId)
        {
            Net.Send((ushort)PacketType.HeroEquipOn, new proto.m_hero_equip_tos { goods_id = goodsId, hero_id = heroId });
        }

        public void EquipOff(int goodsId, int heroId)
        {
            Net.Send((ushort)PacketType.HeroEquipOff, new proto.m_hero_unequip_tos { goods_id = goodsId, hero_id = heroId });
        }

        /// <summary>
        /// The caller builds and fills the whole message; this method only sends it.
        /// </summary>
        public void UpgradeStar(proto.m_hero_upgrade_star_tos message)
        {
            Net.Send((ushort)PacketType.HeroUpgradeStar, message);
        }

        public void HeroCardUse(int goodsId, int typeId)
        {
            // typeId is sent in the goods_tid field beside the goods id.
            Net.Send((ushort)PacketType.HeroUseCard, new proto.m_hero_use_card_tos { goods_id = goodsId, goods_tid = typeId });
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            // Hero_List and HeroGetFormation have no send method in this class, so only their
            // arrival creates these models.
            switch (type)
            {
                case PacketType.Hero_List:
                    model = new HeroListModel();
                    break;
                case PacketType.HeroGetFormation:
                    model = new HeroFormationModel();
                    break;
                case PacketType.HeroEquipOn:
                    model = new HeroEquipOnModel();
                    break;
                case PacketType.HeroEquipOff:
                    model = new HeroEquipOffModel();
                    break;
                case PacketType.HeroUpgradeStar:
                    model = new HeroUpgradeStarModel();
                    break;
                case PacketType.HeroUseCard:
                    model = new HeroCardModel();
                    break;
            }
        }
    }

    /// <summary>
    /// 英雄技能：升级、买技能点
    /// </summary>
    public partial class SkillController
    {
        public void UpgradeHeroSkill(int heroId, int skillId)
        {
            Net.Send((ushort)PacketType.HeroUpgradeSkill, new proto.m_hero_upgrade_skill_tos { hero_id = heroId, skill_id = skillId });
        }

        public void BuyHeroSkillPoint()
        {
            Net.Send((ushort)PacketType.HeroBuySkillPoint);
        }

        protected override void Replies(PacketType type, ref Model model)
        {
            switch (type)
            {
                case PacketType.HeroUpgradeSkill:
                    model = new HeroUpgradeSkillModel();
                    break;
                case PacketType.HeroBuySkillPoint:
                    model = new HeroBuySkillPointModel();
                    break;
            }
        }
    }

    /// <summary>
    /// 物品：列表、使用、出售、强化、升星（宝箱和合成在另一个分部里）
    /// </summary>
    public partial class GoodsController
    {
        public void GetGoodsList(GoodsLocation location)
        {
            // The location is sent as its int value.
            Net.Send((ushort)PacketType.Goods_List, new proto.m_goods_get_goods_list_tos { location = (int)location });
        }

        public void UseGoodsConsumables(int goodsId, int num)
        {
            proto.m_goods_use_tos message = new proto.m_goods_use_tos();
            // Uses one entry with hero_id 0. It goes through the overload below, so the same
            // empty-list check applies.
            message.goods_list.Add(new proto.t_goods_use_one { goods_id = goodsId, hero_id = 0, num = num });
            UseGoodsConsumables(message);
        }

        public void UseGoodsConsumables(proto.m_goods_use_tos message)
        {
            // An empty list sends no packet at all, so no Goods_UseConsumables reply follows such
            // a call.
            if (message.goods_list.Count == 0)
            {
                return;
            }
            Net.Send((ushort)PacketType.Goods_UseConsumables, message);
        }

        public void Shop_Sell(int goodsId, int num)
        {
            // The sell reply is mapped in GoodsReplies below, not with the other shop replies.
            Net.Send((ushort)PacketType.Goods_ShopSell, new proto.m_goods_shop_sell_tos { goods_id = goodsId, num = num });
        }

        public void GoodsStrengthen(int goodsId, int level)
        {
            Net.Send((ushort)PacketType.Goods_Strengthen, new proto.m_goods_strengthen_tos { goods_id = goodsId, level = level });
        }

        public void GoodsUpgrade(proto.m_goods_upgrade_star_tos message)
        {
            Net.Send((ushort)PacketType.Goods_Upgrade, message);
        }

        partial void GoodsReplies(PacketType type, ref Model model)
        {
            // Runs first in GoodsController.Replies; its cases do not overlap with the chest,
            // compose, or shop cases.
            switch (type)
            {
                case PacketType.Goods_List:
                    model = new GoodsListModel();
                    break;
                case PacketType.Goods_UseConsumables:
                    model = new GoodsUseModel();
                    break;
                case PacketType.Goods_Strengthen:
                    model = new EquipStrengthenModel();
                    break;
                case PacketType.Goods_Upgrade:
                    model = new EquipUpgradeModel();
                    break;
                case PacketType.Goods_ShopSell:
                    model = new GoodsSellModel();
                    break;
            }
        }
    }
}
