/*
 * Decodes the reply to buying more arena challenge attempts. Unlike the cooldown reset reply,
 * setData here applies arena state and player change only when result is 1, recording the spend
 * with DC_MONEY_TYPE and queuing a player info model. Update needs setData to have stored the
 * message, and it queues an ArenaUpdateModel on success or shows the server notice otherwise.
 */
using System.IO;
using UnityEngine;

namespace model {
    public class ArenaChallengeTimesResetModel:Model
    {
        private proto.m_arena_challenge_times_reset_toc message;

        public ArenaChallengeTimesResetModel()
        {
        }

        public override void setData(MemoryStream stream)
        {
            message = new proto.m_arena_challenge_times_reset_toc();
            mySingleton<MyNetManager>.Instance.serizlizer.Deserialize(
                stream, 
                message, 
                message.GetType());

            myDebug.ProtoLog(19005, message, 2);

            if(message.result==1)
            {
                // Each list is checked for entries because either may be empty even on success;
                // only the first entry of each is used.
                if(message.arena_state.Count>0)
                {
                    mySingleton<MyArenaManager>.Instance.SetArenaState(message.arena_state[0]);
                }

                if(message.player_change.Count>0)
                {
                    DC_MONEY_TYPE.DCStatLost("竞技场购买次数", message.player_change[0]);
                    GetPlayerInfoModel playerModel=new GetPlayerInfoModel();
                    playerModel.setData(message.player_change[0]);

                    mySingleton<MyModelManager>.Instance.AddModel(playerModel, false);
                }
            }
        }

        public override bool Update()
        {
            if(message.result==1)
            {
                mySingleton<MyModelManager>.Instance.AddModel(new ArenaUpdateModel(), false);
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
