/*
 * Handles the server's notice that arena battle records changed. setData deserializes it and
 * immediately marks the arena manager dirty, and Update queues a new ArenaUpdateModel with the
 * model manager. The message contents are only logged, never read.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaBattleRecordUpdateModel:Model
    {
        private proto.m_arena_battle_record_update_toc message;

        public ArenaBattleRecordUpdateModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_battle_record_update_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19009, message, 2);

            mySingleton<MyArenaManager>.Instance.SetDirty();
        }

        public override bool Update()
        {
            mySingleton<MyModelManager>.Instance.AddModel(
                new ArenaUpdateModel(),
                false);

            return false;
        }
    }
}
