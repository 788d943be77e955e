/*
 * Decodes the arena challenge result and shows its outcome. setData stores the message and applies
 * the first arena state, if there is one, whatever the result code. Update later reads the stored
 * message to choose between the success screen, the failure screen or a server notice, so setData
 * must run first.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaChallengeResultModel:Model
    {
        private proto.m_arena_challenge_result_toc message;

        public ArenaChallengeResultModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_challenge_result_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19003, message, 2);

            // An empty arena_state list leaves the arena manager unchanged.
            if(message.arena_state.Count>0)
            {
                mySingleton<MyArenaManager>.Instance.SetArenaState(message.arena_state[0]);
            }
        }

        public override bool Update()
        {

            if(message.result==1)
            {
                if(message.battle_result==(int)BattleResult.Win)
                {
                    UIBattleSucc succUI=mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleSucc) as UIBattleSucc;
                    succUI.SetHeroes(mySingleton<MyHeroManager>.Instance.GetFormation(BattleType.ArenaChallenge));
                    // Arena wins pass the player's current level and zero for the other two
                    // counts.
                    succUI.SetDropCount(mySingleton<PlayerInfo>.Instance.level, 0, 0);
                }
                else
                {
                    mySingleton<MyUIManager>.Instance.UI_Control.ShowUI(UIConfig.ui_BattleFailed);
                }
            }
            else
            {
                // Any result other than 1 is turned into localized notice text by its code.
                mySingleton<MyUIManager>.Instance.UI_TextTint.Show(
                    mySingleton<MyLanguageManager>.Instance.GetServerNotice(message.result));
            }

            return false;
        }
    }
}
