/*
 * Shows a tooltip for one ranked arena player from the server's reply. setData only deserializes.
 * On result 1, Update passes the first arena_rank_player entry to the rank panel; any other result
 * shows the server notice for that code.
 */
using System;
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaRankPlayerModel:Model
    {
        private proto.m_arena_rank_player_toc message;

        public ArenaRankPlayerModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_rank_player_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19012, message, 2);
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                if((mySingleton<MyUIManager>.Instance.UI_Control != null) &&
                   (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null))
                {
                    UIBase uibase = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                    // The rank panel is matched by its Name against UIConfig.ui_ArenaRank rather
                    // than by type. The as cast below therefore relies on the panel with that name
                    // being a UIArenaRank.
                    if (UIConfig.ui_ArenaRank.Equals(uibase.Name))
                    {
                        UIArenaRank rankUI = uibase as UIArenaRank;
                        rankUI.ShowPlayerTip(message.arena_rank_player[0]);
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
