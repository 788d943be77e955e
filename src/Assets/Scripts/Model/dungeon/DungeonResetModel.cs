/*
 * Applies the server's reply to a dungeon reset. setData refreshes all dungeon states whatever the
 * result; on result 1 it also logs the spend and prepares a GetPlayerInfoModel from player[0].
 * Update stores the first state entry, refreshes the top UI if it is a dungeon module, and then
 * queues the player model. Any other result shows the server notice.
 */
using UnityEngine;
using System.IO;

namespace model {
    public class DungeonResetModel:Model
    {
        private proto.m_dungeon_reset_toc message;

        private GetPlayerInfoModel playerModel;

        public DungeonResetModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_dungeon_reset_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(14005, message, 2);

            mySingleton<MyDungeonManager>.Instance.InitState(message.dungeon_state);

            if(message.result == 1)
            {
                DC_MONEY_TYPE.DCStatLost("副本购买次数", message.player[0]);
                //金钱信息
                playerModel = new GetPlayerInfoModel();
                playerModel.setData(message.player[0]);
            }
        }

        public override bool Update()
        {
            if(message.result == 1)
            {
                // Writes the first returned state under its own dungeon_id, after InitState
                // already loaded the full list in setData.
                mySingleton<MyDungeonManager>.Instance.SetDungeonState(message.dungeon_state[0].dungeon_id, message.dungeon_state[0]);

                if((mySingleton<MyUIManager>.Instance.UI_Control != null) &&
                   (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null))
                {
                    IDungeonModule module = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as IDungeonModule;
                    if(module != null)
                    {
                        module.UpdateDungeonModule();
                    }
                }

                // Unlike the farm reply, the player update is queued here directly, right after
                // the dungeon UI refresh.
                mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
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
