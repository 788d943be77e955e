/*
 * Applies the server's reply to a change of the defender lineup. setData stores hero_ids as the
 * defender list before the result is checked, so the list is set even when the change fails.
 * Update queues an ArenaUpdateModel on result 1 and otherwise shows the server notice for the
 * code.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaChangeDefenderModel:Model
    {
        private proto.m_arena_change_defender_toc message;

        public ArenaChangeDefenderModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_change_defender_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19010, message, 2);

            mySingleton<MyArenaManager>.Instance.SetDefender(message.hero_ids);
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                mySingleton<MyModelManager>.Instance.AddModel(
                    new ArenaUpdateModel(),
                    false);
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
