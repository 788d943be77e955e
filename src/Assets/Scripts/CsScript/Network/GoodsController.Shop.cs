/*
 * Sends the shop requests: info, buy, and refresh, each keyed by shop id. ShopReplies is the third
 * step of GoodsController.Replies. Selling goods is sent and mapped with the other goods requests,
 * not here.
 */
using mypacket;
using model;

namespace control
{
    /// <summary>
    /// 商店：信息、购买、刷新
    /// </summary>
    public partial class GoodsController
    {
        public void GetShopInfo(int shopId)
        {
            Net.Send((ushort)PacketType.Goods_ShopInfo, new proto.m_goods_shop_info_tos { shop_id = shopId });
        }

        public void Shop_BuyGoods(int shopId, int shopGoodsId, int goodsTid)
        {
            // The shop id, the shop slot, and the goods type id are all sent, so the caller must
            // have all three from the shop info.
            Net.Send((ushort)PacketType.Goods_ShopBuy, new proto.m_goods_shop_buy_tos
            {
                shop_id = shopId,
                shop_goods_id = shopGoodsId,
                goods_tid = goodsTid
            });
        }

        public void Shop_Refresh(int shopId)
        {
            Net.Send((ushort)PacketType.Goods_ShopRefresh, new proto.m_goods_shop_refresh_tos { shop_id = shopId });
        }

        partial void ShopReplies(PacketType type, ref Model model)
        {
            // Buying and refreshing share one model class and are told apart only by the number
            // passed to its constructor.
            switch (type)
            {
                case PacketType.Goods_ShopInfo:
                    model = new ShopInfoModel();
                    break;
                case PacketType.Goods_ShopBuy:
                    model = new ShopChangeModel(13006);
                    break;
                case PacketType.Goods_ShopRefresh:
                    model = new ShopChangeModel(13007);
                    break;
            }
        }
    }
}
