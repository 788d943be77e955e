/*
 * Handles the charge-related server replies. Each model's setData decodes its message and writes
 * the results into MyChargeManager, and its later Update acts on the UI, so setData must run first
 * or Update reads a null message. Replies with a result treat result == 1 as success: the returned
 * player is wrapped in a GetPlayerInfoModel and queued through MyModelManager. On failure the
 * server notice for the result code is shown. Every success path ends in ChargeUIRefresher, which
 * redraws whichever charge screens are open.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 刷新打开的充值界面和首充界面
    /// </summary>
    public static class ChargeUIRefresher
    {
        public static void Refresh()
        {
            // The charge screen is reached through its static instance, so it is refreshed even
            // when another view sits above it.
            if (UICharge.Instance != null)
            {
                UICharge.Instance.Refresh();
            }
            UIControl control = mySingleton<MyUIManager>.Instance.UI_Control;
            if (control != null && control.CurrentLayer != null)
            {
                // The first-charge screen, by contrast, is refreshed only when it is the topmost
                // view of the current layer.
                UICharge_First first = control.CurrentLayer.GetTop() as UICharge_First;
                if (first != null)
                {
                    first.Refresh();
                }
            }
        }
    }

    /// <summary>
    /// 11013 充值项的购买次数
    /// </summary>
    public class ChargeShopInfoModel : Model
    {
        private m_charge_shop_info_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_shop_info_toc();
            // Decodes into the fresh message object through the shared serializer, then logs it
            // under its command number.
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11013, message);
            // Only the buy counts change here; the charge state comes in through the other replies
            // in this file.
            mySingleton<MyChargeManager>.Instance.SetShopBuyTimes(message.buy_times);
        }

        public override bool Update()
        {
            ChargeUIRefresher.Refresh();
            return false;
        }
    }

    /// <summary>
    /// 11015 充值状态
    /// </summary>
    public class ChargeStateModel : Model
    {
        private m_charge_state_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_state_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11015, message);
            mySingleton<MyChargeManager>.Instance.SetChargeState(message.state);
        }

        public override bool Update()
        {
            ChargeUIRefresher.Refresh();
            return false;
        }
    }

    /// <summary>
    /// 11010 VIP礼包、11016 累计充值奖励、11017 连续充值奖励的回复：新的充值状态，玩家和背包
    /// </summary>
    public class ChargeAwardModel : Model
    {
        /// <summary>
        /// Used only for logging, so one class can serve several reply command numbers.
        /// </summary>
        private readonly ushort _cmd;
        private m_charge_award_toc message;
        private GetPlayerInfoModel playerModel;

        public ChargeAwardModel(ushort cmd)
        {
            _cmd = cmd;
        }

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_award_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(_cmd, message);

            // On failure nothing is stored and playerModel stays null, so Update only shows the
            // notice.
            if (message.result == 1)
            {
                mySingleton<MyChargeManager>.Instance.SetChargeState(message.state);
                // The player arrives as a list. An empty list leaves the player untouched, while
                // the charge state is still updated.
                if (message.player.Count > 0)
                {
                    DC_MONEY_TYPE.DCStatGain("充值奖励", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                // The backpack is requested again from the server, so its contents change only
                // when that separate reply arrives.
                mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
                if (playerModel != null)
                {
                    // The player change is queued as a separate model through MyModelManager
                    // rather than applied inside this update.
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                ChargeUIRefresher.Refresh();
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }
    }

    /// <summary>
    /// 11014 充值到账（支付完成后服务器推送）：购买次数、充值状态和玩家
    /// </summary>
    public class ChargeShopBuyModel : Model
    {
        private m_charge_shop_buy_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_shop_buy_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11014, message);

            if (message.result == 1)
            {
                // Buy counts and charge state are both replaced from this one reply.
                mySingleton<MyChargeManager>.Instance.SetShopBuyTimes(message.buy_times);
                mySingleton<MyChargeManager>.Instance.SetChargeState(message.state);
                if (message.player.Count > 0)
                {
                    DC_MONEY_TYPE.DCStatGain("充值", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            // The top tint is closed first, on success and failure alike, before the result is
            // handled.
            if (mySingleton<MyUIManager>.Instance.UI_TopTint != null)
            {
                mySingleton<MyUIManager>.Instance.UI_TopTint.Close();
            }
            if (message.result == 1)
            {
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                ChargeUIRefresher.Refresh();
            }
            else
            {
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }
            return false;
        }
    }

    /// <summary>
    /// 11018 首充礼包的状态
    /// </summary>
    public class ChargeFirstStateModel : Model
    {
        private m_charge_first_state_toc message;

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_first_state_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11018, message);
            // The integer state is cast straight to FirstChargeStateDef; a value with no matching
            // member is stored as it is.
            mySingleton<MyChargeManager>.Instance.FirstChargeState = (MyChargeManager.FirstChargeStateDef)message.state;
        }

        public override bool Update()
        {
            // Both the first-charge track point and the one for its button are queued for update
            // after the new state is stored.
            mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.FirstCharge);
            mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.FirstChargeButton);
            ChargeUIRefresher.Refresh();
            return false;
        }
    }

    /// <summary>
    /// 11019 领取首充礼包：新的状态，玩家和背包
    /// </summary>
    public class ChargeFirstAwardModel : Model
    {
        private m_charge_first_award_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_charge_first_award_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(11019, message);

            if (message.result == 1)
            {
                mySingleton<MyChargeManager>.Instance.FirstChargeState = (MyChargeManager.FirstChargeStateDef)message.state;
                if (message.player.Count > 0)
                {
                    DC_MONEY_TYPE.DCStatGain("首充礼包", message.player[0]);
                    playerModel = new GetPlayerInfoModel();
                    playerModel.setData(message.player[0]);
                }
            }
        }

        public override bool Update()
        {
            if (message.result == 1)
            {
                mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
                if (playerModel != null)
                {
                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
                // The same two track points as for the state reply are queued again, since the
                // claim has just changed FirstChargeState.
                mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.FirstCharge);
                mySingleton<MyTrackPointManager>.Instance.EnqueueType(TrackPointType.FirstChargeButton);
                ChargeUIRefresher.Refresh();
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
