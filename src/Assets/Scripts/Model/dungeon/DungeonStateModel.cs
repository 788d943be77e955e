/*
 * Loads dungeon states pushed by the server into the dungeon manager during setData, then in
 * Update refreshes the UIs that show them.
 */
using UnityEngine;
using System.IO;

namespace model {
    public class DungeonStateModel:Model
    {
        private proto.m_dungeon_state_toc message;

        public DungeonStateModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_dungeon_state_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(14003, message, 2);

            mySingleton<MyDungeonManager>.Instance.InitState(message.dungeon_state);
        }

        public override bool Update()
        {
            // Walks every UI in the current layer, not only the top one, so a dungeon module open
            // beneath another panel is refreshed too.
            foreach(UIBase ui in mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetUIList())
            {
                if(ui is IDungeonModule)
                {
                    (ui as IDungeonModule).UpdateDungeonModule();
                }
            }

            return false;
        }
    }
}
