/*
 * Applies shop replies. ShopInfoModel stores each shop from a shop-info reply in the shop manager,
 * then refreshes the topmost panel if it shows that shop; built without data and with only ShopID
 * set, it refreshes just that shop's panel. ShopChangeModel handles buy and refresh replies. On
 * success it stores the shops, records the money spent and wraps the changed player in a
 * GetPlayerInfoModel. Its Update hands that model on, requests the backpack after a purchase and
 * refreshes the affected shop panels; on failure it shows the server's notice.
 */
using System.Collections.Generic;
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 13005 商店信息：保存商店，刷新打开的对应商店界面。
    /// 商店消失时也用它（只设ShopID）刷新那个商店的界面。
    /// </summary>
    public class ShopInfoModel : Model
    {
        private m_goods_shop_info_toc message;

        public ShopID ShopID { get; set; }

        /// <summary>
        /// Shops are stored during decoding, so the manager already holds them when Update
        /// refreshes the panels.
        /// </summary>
        public override void setData(MemoryStream stream)
        {
            message = new m_goods_shop_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(13005, message);

            foreach (t_goods_shop_info shop in message.shop_info)
            {
                mySingleton<MyShopManager>.Instance.SetShopInfo(shop);
            }
        }

        public override bool Update()
        {
            // message is null only when setData was never called, which is the case where a caller
            // set ShopID alone.
            if (message == null)
            {
                UpdateShopModule(ShopID);
            }
            else
            {
                foreach (t_goods_shop_info shop in message.shop_info)
                {
                    UpdateShopModule((ShopID)shop.shop_id);
                }
            }
            return false;
        }

        /// <summary>
        /// 刷新打开的商店界面
        /// </summary>
        public static void UpdateShopModule(ShopID id)
        {
            // Only the top of the current layer is checked; a matching shop panel lower in the
            // layer is not refreshed.
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                IShopModule module = control.CurrentLayer.GetTop() as IShopModule;
                if (module != null && module.ShopID == id)
                {
                    module.UpdateShopModule();
                }
            }
        }
    }

    /// <summary>
    /// 13006 购买、13007 刷新的回复：商店的新状态，玩家和背包
    /// </summary>
    public class ShopChangeModel : Model
    {
        private readonly ushort _cmd;
        private m_goods_shop_change_toc message;
        private GetPlayerInfoModel playerModel;
        /// <summary>
        /// Ids of the shops stored in setData, kept so that Update refreshes exactly those panels.
        /// </summary>
        private readonly List<ShopID> _shops = new List<ShopID>();

        public ShopChangeModel(ushort cmd)
        {
            _cmd = cmd;
        }

        public override void setData(MemoryStream stream)
        {
            message = new m_goods_shop_change_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(_cmd, message);

            // Any result other than 1 stores nothing, and Update then shows the notice for that
            // result code.
            if (message.result == 1)
            {
                foreach (t_goods_shop_info shop in message.shop_info)
                {
                    mySingleton<MyShopManager>.Instance.SetShopInfo(shop);
                    _shops.Add((ShopID)shop.shop_id);
                }
                if (message.player.Count > 0)
                {
                    // The statistics run before the player is applied, so the difference against
                    // PlayerInfo is the amount spent. Only the first player in the list is used.
                    DC_MONEY_TYPE.DCStatLost(_cmd == (ushort)mypacket.PacketType.Goods_ShopBuy ? "商店购买" : "商店刷新", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                if (_cmd == (ushort)mypacket.PacketType.Goods_ShopBuy)
                {
                    mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
                }
                if (playerModel != null)
                {
                    // The player model is handed to the model manager rather than updated here.
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                foreach (ShopID id in _shops)
                {
                    ShopInfoModel.UpdateShopModule(id);
                }
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }
    }
}
