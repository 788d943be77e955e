/*
 * Loads the full chest list from the server into the chest manager as soon as the reply is
 * deserialized; the message is local to setData and not kept. Update then refreshes the chest
 * panel if it is the top UI of the current layer.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ChestInfoModel:Model
    {

        public ChestInfoModel()
        {

        }

        public override void setData(MemoryStream stream)
        {
            proto.m_goods_treasurebox_info_toc message = new proto.m_goods_treasurebox_info_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());
            myDebug.ProtoLog(13009,message,2);
            mySingleton<MyChestManager>.Instance.InitChestInfo(message.box_list);
        }

        public override bool Update()
        {
            UIChest chest = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop() as UIChest;
            if(chest != null)
            {
                chest.UpdateChests();
            }

            return false;
        }
    }
}
