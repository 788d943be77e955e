/*
 * Applies the server's reply to a dungeon farm request. setData refreshes dungeon states before
 * checking the result. On result 1, it also logs the gain and prepares a GetPlayerInfoModel from
 * player[0]. Update then shows the farm result panel, stores the first dungeon's state and
 * requests the backpack goods list. A failed result only shows the server notice.
 */
using System.IO;
  
namespace model
{
    public class DungeonFarmModel:Model
    {
        private proto.m_dungeon_farm_toc message;

        private GetPlayerInfoModel playerModel;

        public DungeonFarmModel()
        {
            
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_dungeon_farm_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());
            myDebug.ProtoLog(14004,message,2);
            mySingleton<MyDungeonManager>.Instance.InitState(message.dungeon_state);

            if(message.result == 1)
            {
                DC_MONEY_TYPE.DCStatGain("副本掉落", message.player[0]);
                //金钱信息
                playerModel = new GetPlayerInfoModel();
                playerModel.setData(message.player[0]);
            }
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                UIDungeonFarmResult result=mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(
                    UIConfig.ui_DungeonFarmResult) as UIDungeonFarmResult;
                
                // The player info model is queued only when the result panel runs this callback,
                // not here in Update.
                result.SetResult(message, 
                () =>
                    {
                        mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                    }
                );

                mySingleton<MyDungeonManager>.Instance.SetDungeonState(message.dungeon_state[0].dungeon_id, message.dungeon_state[0]);

                mySingleton<MyNetManager>.Instance.goodsController.GetGoodsList(GoodsLocation.Backpack);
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
