/*
 * Receives the arena battle record list from the server and hands it to the record panel. setData
 * deserializes the reply into the message field, and a later Update pushes its battle_records to
 * the UI. The list is not stored anywhere else.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaBattleRecordListModel:Model
    {
        private proto.m_arena_battle_record_list_toc message;

        public ArenaBattleRecordListModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_battle_record_list_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19006, message, 2);
        }

        public override bool Update()
        {
            if((mySingleton<MyUIManager>.Instance.UI_Control != null) &&
			   (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null))
            {
                UIBase uibase = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                if (uibase != null)
                {
                    UIArenaRecord recordUI = uibase as UIArenaRecord;
                    if (recordUI != null)
                    {
                        // This runs only when UIArenaRecord is the top UI of the current layer;
                        // otherwise the received list is dropped.
                        recordUI.SetRecord(message.battle_records);
                    }
                }
            }

            return false;
        }
    }
}
