/*
 * Receives the arena ranking list and, during Update, passes rank_players to the rank panel
 * without storing it anywhere else.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaRankListModel:Model
    {
        private proto.m_arena_rank_list_toc message;

        public ArenaRankListModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_rank_list_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19011, message, 2);
        }

        public override bool Update()
        {
            if((mySingleton<MyUIManager>.Instance.UI_Control != null) &&
			   (mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer != null))
            {
                UIBase uibase = mySingleton<MyUIManager>.Instance.UI_Control.CurrentLayer.GetTop();
                // A null top UI gives null from the as cast, so this one check covers both an
                // empty layer and a different panel on top. In either case the list is dropped.
                UIArenaRank rankUI = uibase as UIArenaRank;
                if (rankUI != null)
                {
                    rankUI.SetRank(message.rank_players);
                }
            }

            return false;
        }
    }
}
