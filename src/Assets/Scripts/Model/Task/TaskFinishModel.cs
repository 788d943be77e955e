/*
 * Handles the reply to claiming a task reward. On success it queues the returned player and
 * re-requests the backpack; otherwise it shows the server notice. The task list itself is not
 * touched here.
 */
using System.IO;
using proto;

namespace model
{
    /// <summary>
    /// 领取任务奖励（15002 的回复）：更新玩家和背包；新的任务列表由 15003 推送
    /// </summary>
    public class TaskFinishModel : Model
    {
        private m_task_finish_toc message;
        private GetPlayerInfoModel playerModel;

        public override void setData(MemoryStream stream)
        {
            message = new m_task_finish_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(stream, message, message.GetType());
            myDebug.ProtoLog(15002, message);

            // A success reply with an empty player list still refreshes the backpack, but it
            // leaves playerModel null, so no player update is queued.
            if (message.result == 1 && message.player.Count > 0)
            {
                DC_MONEY_TYPE.DCStatGain("任务奖励", message.player[0]);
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
