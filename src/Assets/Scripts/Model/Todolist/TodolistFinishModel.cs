/*
 * Handles the reply to claiming a daily activity reward. On success it queues the returned player
 * and asks the server for the backpack again; on failure it shows the server notice. The activity
 * list is not touched here.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 领取每日活动奖励（18002 的回复）：更新玩家和背包；新的活动列表由 18003 推送
    /// </summary>
    public class TodolistFinishModel : Model
    {
        private m_daily_activity_finish_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_daily_activity_finish_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(18002, message);

            // The player model is built only for a successful reply that carries a player.
            // Otherwise playerModel stays null and Update skips queuing it.
            if (message.result == 1 && message.player.Count > 0)
            {
                DC_MONEY_TYPE.DCStatGain("每日活动奖励", message.player[0]);
                playerModel = new GetPlayerInfoModel();
                playerModel.setData(message.player[0]);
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
