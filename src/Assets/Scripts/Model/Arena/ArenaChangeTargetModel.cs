/*
 * Applies the server's reply to a request for new arena challenge targets. On result 1, setData
 * stores the first arena_state entry in the arena manager, and Update then asks the arena panel to
 * refresh its challenge targets. Any other code only shows its server notice.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaChangeTargetModel:Model
    {
        private proto.m_arena_change_target_toc message;

        public ArenaChangeTargetModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_change_target_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19008, message, 2);

            if(message.result==1)
            {
                // Only the first state entry is used, so a success reply must carry at least one;
                // otherwise the indexing throws.
                mySingleton<MyArenaManager>.Instance.SetArenaState(message.arena_state[0]);
            }
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                if((mySingleton<MyUIManager>.Instance.UI_Control != null) &&
			       (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null))
                {
                    UIBase uibase = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                    if (uibase != null)
                    {
                        UIArena arenaUI = uibase as UIArena;
                        if (arenaUI != null)
                        {
                            // This is skipped when UIArena is not the top UI, but the new state
                            // stays in the arena manager either way.
                            arenaUI.SetChallengeTargets(true);
                        }
                    }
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
