/*
 * Applies the result of opening a treasure chest. On result 1, setData stores the first box_info
 * entry in the chest manager, logs the spend with the changed player data, and prepares a
 * GetPlayerInfoModel from player_change[0]. Update then queues that model, shows the draw result
 * on the chest-open panel and refreshes the chest list. A failed result only shows its server
 * notice.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ChestDrawModel:Model
    {
        private proto.m_goods_treasurebox_open_toc message;

        private GetPlayerInfoModel playerModel;

        public ChestDrawModel()
        {

        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_goods_treasurebox_open_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());
            myDebug.ProtoLog(13010,message,2);
            if(message.result == 1)
            {
                mySingleton<MyChestManager>.Instance.SetChestInfo(message.box_info[0]);
                DC_MONEY_TYPE.DCStatLost(string.Format("宝箱{0}抽取{1}次", message.box_id, message.times),
                                     message.player_change[0]);
                //开始加金钱
                playerModel = new GetPlayerInfoModel();
                playerModel.setData(message.player_change[0]);
            }

        }

        public override bool Update()
        {
            if(message.result == 1)
            {
                mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);

                // The chest-open panel is reused when it is already on top; otherwise a new one is
                // shown. Either way, SetChestResult receives the whole reply.
                UIChestOpen open = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as UIChestOpen;

                if(open == null)
                {
                    open = (UIChestOpen)mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_ChestOpen);
                }

                open.SetChestResult(message);

                // The top is read again after the open panel may have been shown, so UpdateChests
                // runs only if UIChest is still the top UI.
                UIChest chest = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as UIChest;

                if(chest != null)
                {
                    chest.UpdateChests();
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
